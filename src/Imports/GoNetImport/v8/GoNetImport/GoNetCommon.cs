/*
 * Shared helpers: console logging, conversion of database values, quoting of code lists for SQL,
 * reading settings from JSON, and mapping configured price ids onto the TOWARY price columns.
 */
using System.Data;
using System.Globalization;
using System.Text.Json;

namespace GoNetConsole {
  public class Log {
    public void Info(string s) => Console.WriteLine(s);
    public void Error(string s) => Console.WriteLine("BŁĄD: " + s);
    public void Debug(string s) => Console.WriteLine(s);
  }
}

namespace GoNetCommon {
  public static class Rozszerzenia {
    /// <summary>
    /// DBNull gives default(T), which is 0 for numbers and null for strings; other values go
    /// through Convert.ChangeType with the invariant culture.
    /// </summary>
    public static T Konwertuj<T>(object v) => v is DBNull ? default : (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
    public static T Get<T>(this DataRow r, string kolumna) => Konwertuj<T>(r[kolumna]);
    public static bool IsDigitsOnly(this string s) => s.Length > 0 && s.All(char.IsDigit);
  }

  public static class Utils {
    public static class StringList {
      /// <summary>
      /// Items are trimmed, empty ones dropped and single quotes doubled: " MG01, ,O'K " gives
      /// 'MG01','O''K'.
      /// </summary>
      public static string InList(string lista) => string.Join(",", lista
        .Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries)
        .Select(s => "'" + s.Replace("'", "''") + "'"));
    }
  }
}

namespace GoNetCommon.Json {
  public static class JsonPlik {
    public static T Wczytaj<T>(string plik) => JsonSerializer.Deserialize<T>(File.ReadAllText(plik));
  }
}

namespace GoNetCommon.DynamicForm {
  public class OpcjeGImp {
    public bool ImpTowary { get; set; }
    public bool ImportStanyM { get; set; }
    public int CenaDetal { get; set; }
    public int CenaA { get; set; }
    public int CenaB { get; set; }
    public int CenaC { get; set; }
    public int CenaD { get; set; }
    public int CenaZakup { get; set; }

    (int id, string cena)[] Ceny => [(CenaDetal, "CENA0"), (CenaA, "CENA1"), (CenaB, "CENA2"), (CenaC, "CENA3"), (CenaD, "CENA4"), (CenaZakup, "CENAZAKUPU")];
    /// <summary>
    /// Several slots may hold the same id: with only CenaDetal=2 and CenaA=1 set, NazwaCeny(2) is
    /// CENA0, NazwaCeny(3) is "-" and NazwaCeny(0) lists CENA2, CENA3, CENA4, CENAZAKUPU.
    /// </summary>
    public string NazwaCeny(int id) {
      var ceny = Ceny.Where(c => c.id == id).Select(c => c.cena).ToList();
      return ceny.Count > 0 ? string.Join(", ", ceny) : "-";
    }
    public string KonfiguracjaCen => string.Join(", ", Ceny.Select(c => $"{c.cena}={c.id}"));
  }
}
