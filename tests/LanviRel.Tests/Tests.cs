using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using GoNetCommon;
using Microsoft.Data.Sqlite;
using Xunit;

public sealed class SimpleStandIn : IDisposable {
  public readonly int Port = WolnyPort();
  readonly Process proces;
  public SimpleStandIn() {
    proces = LanviRelTests.Start("SimpleSql.dll", null, Path.Combine(AppContext.BaseDirectory, "simple.sql"), Port.ToString());
    proces.StandardOutput.ReadLine();
  }
  /// <summary>
  /// Port 0 lets the system pick a free loopback port, which is released again before it is
  /// returned.
  /// </summary>
  public static int WolnyPort() {
    var l = new TcpListener(IPAddress.Loopback, 0);
    l.Start();
    var port = ((IPEndPoint)l.LocalEndpoint).Port;
    l.Stop();
    return port;
  }
  public void Dispose() => proces.Kill();
}

public class LanviRelTests(SimpleStandIn simple) : IClassFixture<SimpleStandIn> {
  /// <summary>
  /// A null katalog becomes an empty WorkingDirectory, which starts the process in the current
  /// directory.
  /// </summary>
  public static Process Start(string dll, string katalog, params string[] argumenty)
    => Process.Start(new ProcessStartInfo("dotnet", [Path.Combine(AppContext.BaseDirectory, dll), .. argumenty]) {
      WorkingDirectory = katalog ?? "", RedirectStandardOutput = true
    });

  static (string wyjscie, int kod) LanviRel(string katalog, params string[] argumenty) {
    var p = Start("LanviRel.dll", katalog, argumenty);
    // Reading all output before WaitForExit keeps the child from blocking on a full stdout pipe.
    var wyjscie = p.StandardOutput.ReadToEnd();
    p.WaitForExit();
    return (wyjscie, p.ExitCode);
  }

  static string Katalog(int port) {
    var katalog = Directory.CreateTempSubdirectory().FullName;
    // With $$, single braces stay JSON and only {{port}} is substituted; GoNet.db is a relative
    // path, so it lands in the temporary directory.
    File.WriteAllText(Path.Combine(katalog, "GoNetImport.json"), $$"""
      { "GoNet": "Data Source=GoNet.db",
        "Konfimport": { "Serwer": "127.0.0.1,{{port}}", "Sciezka": "SIMPLE", "Login": "t", "Haslo": "t",
                        "Magazyndef": "MG01, MG02", "Magazynwzorzec": "280, 395" },
        "Opcjegimp": { "ImpTowary": true, "ImportStanyM": true, "CenaDetal": 2, "CenaA": 1 } }
      """);
    return katalog;
  }

  [Fact]
  public void TestListujeCenyMagazynyKlasyIPowtorzoneSkroty() {
    var (wyjscie, kod) = LanviRel(Katalog(simple.Port), "test");
    Assert.Equal(0, kod);
    foreach (var linia in new[] { "Wersja serwera: 16.00.4096", " 2 => Detaliczna => CENA0", " 1 => Hurtowa => CENA1",
      " 3 => Internetowa => -", " 12 => MG03", " 280 => NARZEDZIA", " 500 => BIURO", "Znaleziono powtórzenia 1 skrótów", "MLOTEK;2" })
      Assert.Contains(linia, wyjscie);
    Assert.DoesNotContain(" 281 => ", wyjscie);
  }

  [Fact]
  public void ImportZapisujeMagazynyTowaryIStany() {
    var katalog = Katalog(simple.Port);
    var (wyjscie, kod) = LanviRel(katalog);
    Assert.Equal(0, kod);
    Assert.Contains("kod 9: towar 108", wyjscie);
    // Pooling=False makes the file close together with this connection.
    using var db = new SqliteConnection($"Data Source={katalog}/GoNet.db;Pooling=False");
    db.Open();
    string Wartosc(string sql) {
      using var cmd = db.CreateCommand();
      cmd.CommandText = sql;
      return Convert.ToString(cmd.ExecuteScalar());
    }
    Assert.Equal("MG01,MG02", Wartosc("select group_concat(KOD) from (select KOD from MAGAZYNY where IDSYSTEMU = 13 order by KOD)"));
    Assert.Equal("KLUCZ 0 0 6 0 NARZEDZIA ELEKTRONARZEDZIA 23% szt ;MLOTEK 0 0 0 0 NARZEDZIA NARZEDZIA 23% szt ;"
      + "MONTAZ 0 0 0 1 USLUGI USLUGI zw godz ;PALETA 0 0 0 4 NARZEDZIA NARZEDZIA  szt ;"
      + "WKR-01 120.5 90 8 0 NARZEDZIA ELEKTRONARZEDZIA 23% szt Z ładowarką",
      Wartosc("select group_concat(x, ';') from (select concat_ws(' ', SKROT, CENA0, CENA1, ILOSC, IDRODZAJU, GRUPA, PODGRUPA, VAT, JM, UWAGI) x from TOWARY order by SKROT)"));
    const string stany = "select group_concat(x, ';') from (select concat_ws(' ', t.SKROT, m.KOD, s.ILOSC) x from STANYMAG s "
      + "join TOWARY t on t.ID = s.IDTOWARU join MAGAZYNY m on m.ID = s.IDMAGAZYNU order by m.KOD, t.SKROT)";
    Assert.Equal("MLOTEK MG01 2;WKR-01 MG01 5;KLUCZ MG02 6;WKR-01 MG02 3", Wartosc(stany));

    // A second import over the same database must leave the row counts unchanged, showing that
    // rows are updated rather than added again.
    Assert.Equal(0, LanviRel(katalog).kod);
    Assert.Equal("2 5 4", Wartosc("select (select count(*) from MAGAZYNY) || ' ' || (select count(*) from TOWARY) || ' ' || (select count(*) from STANYMAG)"));
    Assert.Equal("MLOTEK MG01 2;WKR-01 MG01 5;KLUCZ MG02 6;WKR-01 MG02 3", Wartosc(stany));
  }

  [Fact]
  public void BrakPolaczeniaLubUstawienKonczySieBledem() {
    // Nothing listens on a free port, so the connection check fails; the empty directory used
    // below has no GoNetImport.json.
    var (wyjscie, kod) = LanviRel(Katalog(SimpleStandIn.WolnyPort()));
    Assert.Contains("Nie udało się połączyć z bazą danych Simple!", wyjscie);
    Assert.NotEqual(0, kod);
    (wyjscie, kod) = LanviRel(Directory.CreateTempSubdirectory().FullName);
    Assert.Contains("BŁĄD: ", wyjscie);
    Assert.NotEqual(0, kod);
  }

  [Fact]
  public void InListCytujeKodyMagazynow()
    => Assert.Equal("'MG01','O''K'", Utils.StringList.InList(" MG01, ,O'K "));
}
