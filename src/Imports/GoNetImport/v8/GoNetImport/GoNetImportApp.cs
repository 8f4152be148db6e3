/*
 * Base for a console import from a source SQL Server database into the GoNet SQLite database: a
 * subclass supplies the queries and per-row handlers, and Execute drives them. Execute reads
 * GoNetImport.json from the working directory, checks the source connection and stops after OnTest
 * when "test" is an argument. Otherwise it imports warehouses, products and stock levels, in that
 * order, in one SQLite transaction. MagazynyIdx and TowaryIdx carry source ids to GoNet IDs
 * between these stages.
 */
using System.Data;
using GoNetCommon.DB;
using GoNetCommon.DynamicForm;
using GoNetCommon.Json;
using GoNetConsole;

namespace GoNetImport;

public class KonfImport {
  public string Serwer { get; set; }
  public string Sciezka { get; set; }
  public string Login { get; set; }
  public string Haslo { get; set; }
  public string Magazyndef { get; set; }
  public string Magazynwzorzec { get; set; }
}

public class Ustawienia {
  public string GoNet { get; set; }
  public KonfImport Konfimport { get; set; }
  public OpcjeGImp Opcjegimp { get; set; }
}

public class ImportStat {
  public string Nazwa;
  public int Dodane, Zmienione, Pominiete;
  public override string ToString() => $"{Nazwa}: dodane {Dodane}, zmienione {Zmienione}, niezapisane {Pominiete}";
}
public class ImportStat2 : ImportStat { }
public class ImportStat3 : ImportStat { }
public class ImportStat4 : ImportStat { }
/// <summary>
/// Add records a stock row that was not written and counts it as skipped; ToString prints the
/// summary followed by one such line per row, e.g. " - kod 9: towar 108 ...".
/// </summary>
public class MagStat : ImportStat {
  readonly List<string> niezapisane = [];
  public void Add(int kod, int idTowaruFK, string skrot, string magazyn, decimal ilosc, int idTowaru) {
    niezapisane.Add($" - kod {kod}: towar {idTowaruFK} \"{skrot}\" (id GoNet {idTowaru}), magazyn {magazyn}, ilość {ilosc}");
    Pominiete++;
  }
  public override string ToString() => string.Join(Environment.NewLine, [base.ToString(), .. niezapisane]);
}

public abstract class GoNetImportApp {
  public Log L = new();
  public SqlDb FKDB;
  public GoNetDb DB;
  public KonfImport konfimport;
  public OpcjeGImp opcjegimp;
  public Indeks MagazynyIdx = [];
  public Indeks TowaryIdx = [];
  public string IdMagazynowFK => string.Join(",", MagazynyIdx.Keys);
  /// <summary>
  /// This is a field rather than a local, so products imported on demand by ImportujTowary count in
  /// the same totals.
  /// </summary>
  readonly ImportStat2 statTowary = new() { Nazwa = "Towary" };

  public void Execute() {
    try {
      L.Info($"Import {SystemOut} -> GoNet");
      var ustawienia = JsonPlik.Wczytaj<Ustawienia>("GoNetImport.json");
      konfimport = ustawienia.Konfimport;
      opcjegimp = ustawienia.Opcjegimp;
      L.Info("Konfiguracja importu:");
      OnLogKonfimport();
      // Execute never assigns FKDB itself, so it has to be set and connected by the time Importuj
      // runs; a failed check ends with exit code 1.
      if (!OnTestConnectionFK()) {
        Environment.ExitCode = 1;
        return;
      }
      // Skip(1) drops the program path; this branch returns before the SQLite database is created.
      if (Environment.GetCommandLineArgs().Skip(1).Contains("test")) {
        OnTest();
        return;
      }

      DB = new GoNetDb(ustawienia.GoNet, IdSystemOut);
      var statMagazyny = new ImportStat { Nazwa = "Magazyny" };
      var statStany = new MagStat { Nazwa = "Stany magazynowe" };
      // An exception before Commit leaves the transaction uncommitted, and disposing it rolls back
      // all imported rows.
      using var t = DB.BeginTransaction();
      L.Info("Import magazynów ...");
      Importuj(MagazynySQL, r => OnImportujMagazyn(t, r, statMagazyny));
      if (opcjegimp.ImpTowary) {
        L.Info("Import towarów ...");
        Importuj(TowarySQL(0), r => OnImportujTowar(t, r, statTowary));
      }
      if (opcjegimp.ImportStanyM) {
        L.Info("Import stanów magazynowych ...");
        Importuj(StanyMagazynoweSQL, r => OnImportujStanMagazynowy(t, r, statStany));
      }
      t.Commit();
      L.Info("");
      L.Info(statMagazyny.ToString());
      L.Info(statTowary.ToString());
      L.Info(statStany.ToString());
    } catch (Exception e) {
      // Any failure, e.g. a missing GoNetImport.json, is printed with the error prefix and sets
      // exit code 1.
      L.Error(e.Message);
      Environment.ExitCode = 1;
    }
  }

  /// <summary>
  /// The whole result is loaded into memory first, then the handler is called once per row in query
  /// order.
  /// </summary>
  void Importuj(string sql, Action<DataRow> importuj) {
    FKDB.GetDataTable(sql, out var t);
    foreach (DataRow r in t.Rows) importuj(r);
  }

  /// <summary>
  /// TowarySQL(idFK) is queried only when TowaryIdx lacks the id; if the handler adds no entry, the
  /// result is 0 and a later call queries again.
  /// </summary>
  public int ImportujTowary(int idFK, IDbTransaction t) {
    if (!TowaryIdx.ContainsKey(idFK)) Importuj(TowarySQL(idFK), r => OnImportujTowar(t, r, statTowary));
    return TowaryIdx.Get(idFK);
  }

  public abstract string SystemOut { get; }
  public abstract int IdSystemOut { get; }
  public abstract void OnLogKonfimport();
  public abstract void OnTest();
  public abstract bool OnTestConnectionFK();
  public abstract void OnImportujMagazyn(IDbTransaction t, DataRow r, ImportStat s);
  public abstract int OnImportujTowar(IDbTransaction t, DataRow r, ImportStat2 s);
  public abstract int OnImportujStanMagazynowy(IDbTransaction t, DataRow r, MagStat s);
  public abstract void OnImportujDokumentMagazynowy(IDbTransaction t, DataRow r, ImportStat3 s);
  public abstract void OnImportujDokumentyMagazynowePozycja(IDbTransaction t, DataRow r, ImportStat2 s);
  public abstract void OnImportujFakture(IDbTransaction t, DataRow r, ImportStat2 s);
  public abstract void OnImportujFakturyPozycja(IDbTransaction t, DataRow r, ImportStat2 s);
  public abstract void OnImportujFakturyWplata(IDbTransaction t, DataRow r, ImportStat2 s);
  public abstract int OnImportujKontrahenta(IDbTransaction t, DataRow r, ImportStat4 s);
  public abstract void OnImportujZdjecieIOpisTowaru(IDbTransaction t, DataRow r, ImportStat s);
  public abstract string MagazynySQL { get; }
  public abstract string TowarySQL(int id);
  public abstract string StanyMagazynoweSQL { get; }
  public abstract string TowaryIdSQL { get; }
  public abstract string ZdjeciaIOpisyTowaruSQL { get; }
  public abstract string KontrahenciSQL(int id);
  public abstract string KontrahenciIdSQL { get; }
  public abstract string SumaWplatSQL { get; }
  public abstract string FakturySQL { get; }
  public abstract string FakturyPozycjeSQL { get; }
  public abstract string FakturyWplatySQL { get; }
  public abstract string FakturyIdSQL { get; }
  public abstract string DokumentyMagazynoweSQL { get; }
  public abstract string DokumentyMagazynowePozycjeSQL { get; }
  public abstract string DokumentyMagazynoweIdSQL { get; }
}
