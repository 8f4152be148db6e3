// Stand-in for the SIMPLE.ERP SQL Server: speaks enough TDS for Microsoft.Data.SqlClient
// (PRELOGIN, LOGIN7, SQL batch) and runs each query on SQLite, with the tables in a database attached as dbo.
// Arguments: the SQL script that creates and fills the dbo tables, and the port (127.0.0.1 only).
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

var db = new SqliteConnection("Data Source=:memory:");
db.Open();
using (var cmd = db.CreateCommand()) {
  cmd.CommandText = "attach database ':memory:' as dbo;\n" + File.ReadAllText(args[0]);
  cmd.ExecuteNonQuery();
}
var serwer = new TcpListener(IPAddress.Loopback, int.Parse(args[1]));
serwer.Start();
Console.WriteLine($"Stand-in for the Simple SQL Server (TDS on SQLite) listening on 127.0.0.1:{args[1]}");
while (true) {
  var klient = serwer.AcceptTcpClient();
  new Thread(() => Obsluz(klient)) { IsBackground = true }.Start();
}

void Obsluz(TcpClient klient) {
  using var s = klient.GetStream();
  try {
    while (true) {
      var (typ, dane) = Czytaj(s);
      // Any LOGIN7 packet is acknowledged without checking the user or password, unlike SQL
      // Server, which refuses credentials it cannot verify.
      if (typ == 0x12) Wyslij(s, [0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 16, 0, 0x10, 0, 0, 0, 2]);
      else if (typ == 0x10) Wyslij(s, Odpowiedz(w => LoginAck(w)));
      else if (typ == 0x01) Wyslij(s, Odpowiedz(w => Zapytanie(w, Encoding.Unicode.GetString(dane[BitConverter.ToInt32(dane)..]))));
    }
  } catch (Exception) {
  }
}

static (byte typ, byte[] dane) Czytaj(Stream s) {
  var dane = new MemoryStream();
  var naglowek = new byte[8];
  do {
    s.ReadExactly(naglowek);
    var czesc = new byte[(naglowek[2] << 8 | naglowek[3]) - 8];
    s.ReadExactly(czesc);
    dane.Write(czesc);
  } while ((naglowek[1] & 1) == 0);
  return (naglowek[0], dane.ToArray());
}

static void Wyslij(Stream s, byte[] dane) {
  byte nr = 1;
  for (var i = 0; ; i += 4088) {
    var n = Math.Min(4088, dane.Length - i);
    var ostatni = i + n >= dane.Length;
    s.Write([4, (byte)(ostatni ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, nr++, 0]);
    s.Write(dane, i, n);
    if (ostatni) return;
  }
}

static byte[] Odpowiedz(Action<BinaryWriter> pisz) {
  var m = new MemoryStream();
  pisz(new BinaryWriter(m));
  return m.ToArray();
}

static void Tekst(BinaryWriter w, string s) {
  w.Write((byte)s.Length);
  w.Write(Encoding.Unicode.GetBytes(s));
}

static void Done(BinaryWriter w, ushort status, long wiersze) {
  w.Write((byte)0xFD);
  w.Write(status);
  w.Write((ushort)0xC1);
  w.Write(wiersze);
}

static void LoginAck(BinaryWriter w) {
  w.Write((byte)0xAD);
  w.Write((ushort)(1 + 4 + 1 + 12 + 4));
  w.Write((byte)1);
  w.Write([0x74, 0, 0, 4]);
  Tekst(w, "Simple");
  w.Write([16, 0, 0x10, 0]);
  Done(w, 0, 0);
}

void Zapytanie(BinaryWriter w, string sql) {
  var wyniki = new MemoryStream();
  var wr = new BinaryWriter(wyniki);
  long wiersze = 0;
  try {
    lock (db) {
      using var cmd = db.CreateCommand();
      cmd.CommandText = Top(sql);
      using var r = cmd.ExecuteReader();
      if (r.FieldCount > 0) {
        wr.Write((byte)0x81);
        wr.Write((ushort)r.FieldCount);
        for (var i = 0; i < r.FieldCount; i++) {
          wr.Write(0);
          wr.Write((ushort)1);
          wr.Write([0xE7, 0x40, 0x1F, 9, 4, 0xD0, 0, 0x34]);
          Tekst(wr, r.GetName(i));
        }
      }
      for (; r.Read(); wiersze++) {
        wr.Write((byte)0xD1);
        for (var i = 0; i < r.FieldCount; i++) {
          // Every value is sent as UTF-16 text made with the invariant culture, whereas SQL Server
          // sends each column in its own type.
          var b = r.IsDBNull(i) ? null : Encoding.Unicode.GetBytes(Convert.ToString(r.GetValue(i), CultureInfo.InvariantCulture));
          wr.Write((ushort)(b?.Length ?? 0xFFFF));
          wr.Write(b ?? []);
        }
      }
    }
  } catch (SqliteException e) {
    var tekst = Encoding.Unicode.GetBytes(e.Message);
    w.Write((byte)0xAA);
    w.Write((ushort)(14 + tekst.Length));
    w.Write(50000);
    w.Write([1, 16]);
    w.Write((ushort)e.Message.Length);
    w.Write(tekst);
    w.Write([0, 0, 0, 0, 0, 0]);
    Done(w, 2, 0);
    return;
  }
  w.Write(wyniki.ToArray());
  Done(w, 0x10, wiersze);
}

// Only select top n is rewritten, into SQLite's limit; any other SQL Server syntax reaches SQLite
// unchanged.
static string Top(string sql) {
  for (Match m; (m = Regex.Match(sql, @"select\s+top\s+(\d+)\s", RegexOptions.IgnoreCase)).Success;) {
    int i = m.Index + m.Length, glebokosc = 0;
    for (; i < sql.Length && glebokosc >= 0; i++) glebokosc += sql[i] == '(' ? 1 : sql[i] == ')' ? -1 : 0;
    var koniec = glebokosc < 0 ? i - 1 : sql.Length;
    sql = sql[..m.Index] + "select " + sql[(m.Index + m.Length)..koniec] + " limit " + m.Groups[1].Value + " " + sql[koniec..];
  }
  return sql;
}
