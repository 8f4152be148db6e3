/*
 * Writes warehouses, products and stock levels into a SQLite database, and wraps the SQL Server
 * connection they are read from. SqlDb returns query results as a DataTable or as a two-column
 * dictionary. GoNetDb creates its tables on construction. Each Importuj method passes column/value
 * pairs to Zapisz, which finds an existing row by the leading key pairs and either updates it or
 * inserts a new one. Indeks carries source ids to the new IDs, so later rows can refer to earlier
 * ones.
 */
using System.Data;
using GoNetConsole;
using GoNetImport;
using Microsoft.Data.SqlClient;
using Microsoft.Data.Sqlite;

namespace GoNetCommon.DB;

/// <summary>
/// Get gives 0 for a source id that has not been imported, e.g. Get(281) when only 280 was added.
/// </summary>
public class Indeks : Dictionary<int, int> {
  public int Get(int idFK) => TryGetValue(idFK, out var id) ? id : 0;
}

public class SqlDb {
  public string Host { get; set; }
  public string Name { get; set; }
  public string User { get; set; }
  public string Pass { get; set; }
  public Log L { get; set; }
  SqlConnection polaczenie;

  /// <summary>
  /// A failure is logged through L, if it is set, and returned as false instead of thrown; the
  /// other methods need a successful Connect first.
  /// </summary>
  public bool Connect() {
    try {
      polaczenie = new SqlConnection(new SqlConnectionStringBuilder {
        DataSource = Host, InitialCatalog = Name, UserID = User, Password = Pass, Encrypt = false
      }.ConnectionString);
      polaczenie.Open();
      return true;
    } catch (Exception e) {
      L?.Error(e.Message);
      return false;
    }
  }
  public string GetServerVersion() => polaczenie.ServerVersion;
  public int GetDataTable(string sql, out DataTable t) {
    using var cmd = new SqlCommand(sql, polaczenie);
    using var r = cmd.ExecuteReader();
    t = new DataTable();
    t.Load(r);
    return t.Rows.Count;
  }
  /// <summary>
  /// Column 0 becomes the key and column 1 the value, each converted by Konwertuj, so a DBNull key
  /// becomes default(K); a repeated key makes ToDictionary throw.
  /// </summary>
  public int GetDictionary<K, V>(string sql, out Dictionary<K, V> d) {
    GetDataTable(sql, out var t);
    d = t.Rows.Cast<DataRow>().ToDictionary(r => Rozszerzenia.Konwertuj<K>(r[0]), r => Rozszerzenia.Konwertuj<V>(r[1]));
    return d.Count;
  }
}

public class GoNetDb {
  readonly SqliteConnection polaczenie;
  readonly int idSystemu;

  public GoNetDb(string connectionString, int idSystemu) {
    this.idSystemu = idSystemu;
    polaczenie = new SqliteConnection(connectionString);
    polaczenie.Open();
    Wykonaj(null, @"
create table if not exists MAGAZYNY (ID integer primary key, IDSYSTEMU int, IDFK int, KOD text, NAZWA text);
create table if not exists TOWARY (ID integer primary key, IDSYSTEMU int, IDFK int, SKROT text, NAZWA text,
  NAZWADLUGA text, KODKRESKOWY text, KODPRODUCENTA text, PKWIU text, PRODUCENT text,
  CENA0 numeric, CENA1 numeric, CENA2 numeric, CENA3 numeric, CENA4 numeric, CENAZAKUPU numeric,
  ILOSC numeric, STANMINIMALNY numeric, IDRODZAJU int, GRUPA text, PODGRUPA text, MARKA text, VAT text, JM text, UWAGI text, OPIS text);
create table if not exists STANYMAG (ID integer primary key, IDSYSTEMU int, IDTOWARU int, SKROT text, IDTOWARUFK int,
  IDMAGAZYNU int, ILOSC numeric, REZERWACJA numeric, LOKALIZACJA text, MAGAZYN text);", []);
  }

  public IDbTransaction BeginTransaction() => polaczenie.BeginTransaction();

  /// <summary>
  /// Rows are matched on IDSYSTEMU and IDFK, the first two pairs, and the resulting ID is stored in
  /// idx under idFK.
  /// </summary>
  public int ImportujMagazyn(IDbTransaction t, Indeks idx, ImportStat s, int idFK, string kod, string nazwa)
    => idx[idFK] = Zapisz(t, s, "MAGAZYNY", 2, ("IDSYSTEMU", idSystemu), ("IDFK", idFK), ("KOD", kod), ("NAZWA", nazwa));

  public int ImportujTowarSkrot(IDbTransaction t, Indeks idx, ImportStat s, int idFK, string skrot, string nazwa,
    string nazwaDluga, string kodKreskowy, string kodProducenta, string pkwiu, string producent,
    decimal cena0, decimal cena1, decimal cena2, decimal cena3, decimal cena4, decimal cenaZakupu,
    decimal ilosc, decimal stanMinimalny, int idRodzaju, string grupa, string podgrupa, string marka,
    string vat, string jm, string uwagi, string opis) {
    // An empty code counts as skipped and gives -1 without touching idx; otherwise the match is on
    // SKROT alone, so two source products with the same code share one row.
    if (string.IsNullOrEmpty(skrot)) {
      s.Pominiete++;
      return -1;
    }
    return idx[idFK] = Zapisz(t, s, "TOWARY", 1, ("SKROT", skrot), ("IDSYSTEMU", idSystemu), ("IDFK", idFK), ("NAZWA", nazwa),
      ("NAZWADLUGA", nazwaDluga), ("KODKRESKOWY", kodKreskowy), ("KODPRODUCENTA", kodProducenta), ("PKWIU", pkwiu), ("PRODUCENT", producent),
      ("CENA0", cena0), ("CENA1", cena1), ("CENA2", cena2), ("CENA3", cena3), ("CENA4", cena4), ("CENAZAKUPU", cenaZakupu),
      ("ILOSC", ilosc), ("STANMINIMALNY", stanMinimalny), ("IDRODZAJU", idRodzaju), ("GRUPA", grupa), ("PODGRUPA", podgrupa),
      ("MARKA", marka), ("VAT", vat), ("JM", jm), ("UWAGI", uwagi), ("OPIS", opis));
  }

  public int ImportujStanMagazynowySkrot(IDbTransaction t, ImportStat s, int idTowaru, string skrot, int idTowaruFK,
    int idMagazynu, decimal ilosc, decimal rezerwacja, string lokalizacja, string magazyn)
    => Zapisz(t, s, "STANYMAG", 2, ("IDTOWARU", idTowaru), ("IDMAGAZYNU", idMagazynu), ("IDSYSTEMU", idSystemu), ("SKROT", skrot),
      ("IDTOWARUFK", idTowaruFK), ("ILOSC", ilosc), ("REZERWACJA", rezerwacja), ("LOKALIZACJA", lokalizacja), ("MAGAZYN", magazyn));

  /// <summary>
  /// With klucze 2 for MAGAZYNY the lookup is: select ID from MAGAZYNY where IDSYSTEMU = $IDSYSTEMU
  /// and IDFK = $IDFK. When no row matches, the result is null, which Convert.ToInt32 turns into 0,
  /// so the insert branch runs.
  /// </summary>
  int Zapisz(IDbTransaction t, ImportStat s, string tabela, int klucze, params (string kolumna, object wartosc)[] p) {
    var id = Convert.ToInt32(Wykonaj(t, $"select ID from {tabela} where " + string.Join(" and ", p.Take(klucze).Select(x => $"{x.kolumna} = ${x.kolumna}")), p));
    if (id > 0) {
      Wykonaj(t, $"update {tabela} set " + string.Join(", ", p.Select(x => $"{x.kolumna} = ${x.kolumna}")) + $" where ID = {id}", p);
      s.Zmienione++;
      return id;
    }
    s.Dodane++;
    return Convert.ToInt32(Wykonaj(t, $"insert into {tabela} ({string.Join(", ", p.Select(x => x.kolumna))}) values ("
      + string.Join(", ", p.Select(x => "$" + x.kolumna)) + "); select last_insert_rowid()", p));
  }

  /// <summary>
  /// Null values are sent as DBNull; t may be null, as in the constructor, but otherwise must come
  /// from this object's BeginTransaction.
  /// </summary>
  object Wykonaj(IDbTransaction t, string sql, (string kolumna, object wartosc)[] p) {
    using var cmd = polaczenie.CreateCommand();
    cmd.Transaction = (SqliteTransaction)t;
    cmd.CommandText = sql;
    foreach (var x in p) cmd.Parameters.AddWithValue("$" + x.kolumna, x.wartosc ?? DBNull.Value);
    return cmd.ExecuteScalar();
  }
}
