/*
 * Connects the GoNetImport pipeline to a SQL Server source database. It supplies the SQL text for
 * warehouses, products and stock levels, plus per-row callbacks that pass each DataRow's columns
 * to the DB import helpers. OnTestConnectionFK builds and connects the SqlDb held in FKDB, and
 * OnTest reads through that connection. The product, stock and duplicate-check queries share one
 * group-resolution subquery. They also share the group id filter built from
 * konfimport.Magazynwzorzec. Documents, invoices, customers and photos have empty handlers and
 * empty SQL.
 */
using System;
using System.Data;
using System.Linq;

using GoNetCommon;
using GoNetCommon.DynamicForm;
using GoNetCommon.DB;
using GoNetCommon.Json;

using GoNetImport;

namespace LanviRel;

public class LanviRelApp : GoNetImportApp {
  public override string SystemOut => "Simple";
  public override int IdSystemOut => 13;
  public override void OnLogKonfimport() {
    L.Info($" - baza danych {SystemOut}: {konfimport.Serwer} {konfimport.Sciezka}");
    L.Info(" - import towarów: " + (opcjegimp.ImpTowary ? "TAK" : "NIE"));
    L.Info(" - import stanów magazynowych: " + (opcjegimp.ImportStanyM ? "TAK" : "NIE"));
    L.Info(" - kody magazynów do importu: \"" + konfimport.Magazyndef + "\"");
    // Magazynwzorzec holds product group ids, not warehouse data; GrupyIdSQL turns it into the IN
    // list used by the product, stock and duplicate queries.
    L.Info(" - id grup do importu: \"" + konfimport.Magazynwzorzec + "\"");
    L.Info(" - konfiguracja cen: " + opcjegimp.KonfiguracjaCen);
    L.Info("");
  }
  /// <summary>
  /// Prints four diagnostics: price types next to the GoNet price name that opcjegimp.NazwaCeny
  /// gives for each id, all warehouses, all classes directly under class 1, and duplicate short
  /// names. Each list prints only when its query returned a positive count.
  /// </summary>
  public override void OnTest() {
    L?.Info("Testy integracji ....");
    L?.Info("");

    L?.Info("Pobieranie grup cenowych ...");
    if (FKDB.GetDictionary<int, string>(CenySQL, out var idNazwyCen) > 0) {
      
      L.Info(" Id => Cena FK => Cena GoNet");

			foreach (int id in idNazwyCen.Keys) {
        L.Info($" {id} => {idNazwyCen[id]} => {opcjegimp.NazwaCeny(id)}");
			}
    }
    L?.Info("");

    L?.Info("Lista wszystkich magazynów ...");
    if (FKDB.GetDictionary<int, string>(MagSQL, out var magazynyAll) > 0) {

      L.Info(" Id => Magazyn FK");

      foreach (int id in magazynyAll.Keys) {
        L.Info($" {id} => {magazynyAll[id]}");
      }
    }
    L?.Info("");

    L?.Info("Lista wszystkich klas wytworów ...");
    if (FKDB.GetDictionary<int, string>(KlasySQL, out var klasyWytworowAll) > 0) {

      L.Info(" Id => Klasa wytworu FK");

      foreach (int id in klasyWytworowAll.Keys) {
        L.Info($" {id} => {klasyWytworowAll[id]}");
      }
    }
    L?.Info("");

    L?.Info("Unikalność skrótów nazw towaru ...");
    // GetDataTable returns the row count. Each row here is one normalized short name that occurs
    // at least twice, so the error reports how many names collide rather than how many products.
    var c = FKDB.GetDataTable(TowaryDubleSQL, out var duble);
    if (c > 0) {
      L.Error($"Znaleziono powtórzenia {c} skrótów towarów (bez względu na wielkość znaków)!");

      L.Debug("Skrót;Ilość");
      foreach (DataRow tr in duble.Rows) {
        L.Debug($"{tr["SKROTNAZWY"]};{tr["Cnt"]}");
      }
    }
    L?.Info("");
  }

  /// <summary>
  /// Replaces any earlier FKDB with a new SqlDb built from the konfimport settings, with Sciezka
  /// used as the database name. It returns false after logging when Connect fails; otherwise it
  /// logs the server version.
  /// </summary>
  public override bool OnTestConnectionFK() {
    
    L.Info("Łączenie z bazą danych " + SystemOut + " ...");    
    FKDB = new SqlDb {
      Host = konfimport.Serwer,
      Name = konfimport.Sciezka,
      User = konfimport.Login,
      Pass = konfimport.Haslo,
      L = L
    };

    if (!FKDB.Connect()) {
      L.Error("Nie udało się połączyć z bazą danych " + SystemOut + "!");
      return false;
    }

    L.Info("Wersja serwera: " + FKDB.GetServerVersion());
    L.Info("");

    return true;
  }
  /// <summary>
  /// Columns ID, KOD and NAZWA come from MagazynySQL; MagazynyIdx is passed along so later stock
  /// rows can map the source warehouse id.
  /// </summary>
  public override void OnImportujMagazyn(IDbTransaction t, DataRow r, ImportStat s)
    => DB.ImportujMagazyn(t, MagazynyIdx, s, r.Get<int>("ID"), r.Get<string>("KOD"), r.Get<string>("NAZWA"));
  public override int OnImportujTowar(IDbTransaction t, DataRow r, ImportStat2 s) {
    
    // Null VAT becomes empty before trimming; a numeric rate such as "23" becomes "23%", while a
    // text code such as "zw" is left as is.
    var vat = (r.Field<string>("VAT") ?? "").Trim();
    if (vat.IsDigitsOnly()) vat += "%";

    // Columns come from TowarySQL in the order the helper expects. The empty strings and the 0
    // fill fields this source does not provide.
    return DB.ImportujTowarSkrot(
      t,
      TowaryIdx,
      s,
      r.Get<int>("ID"),
      r.Get<string>("SKROTNAZWY"),
      r.Get<string>("NAZWA"),
      "", "", "", "", "",
      r.Get<decimal>("CENA0"),
      r.Get<decimal>("CENA1"),
      r.Get<decimal>("CENA2"),
      r.Get<decimal>("CENA3"),
      r.Get<decimal>("CENA4"),
      r.Get<decimal>("CENAZAKUPU"),
      r.Get<decimal>("ILOSC"),
      0,
      r.Get<int>("IDRODZAJ"),
      r.Get<string>("GRUPA"),
      r.Get<string>("PODGRUPA"),
      "",
      vat,
      r.Field<string>("JM"),
      r.Field<string>("MODYFIKATOR"),
      "");
  }
  /// <summary>
  /// Stock rows come from StanyMagazynoweSQL. The product is passed through ImportujTowary first so
  /// it exists locally, and the source warehouse id is looked up in MagazynyIdx filled by
  /// OnImportujMagazyn. Only when both ids are positive is the stock written. Otherwise the row is
  /// recorded in s with code 9, uppercased names and the quantity, and -1 is returned.
  /// </summary>
  public override int OnImportujStanMagazynowy(IDbTransaction t, DataRow r, MagStat s) {
    
    // Stays -1 for rows that are only recorded as skipped.
    int idStanu = -1;
    
    var idTowaru = ImportujTowary(r.Get<int>("IDTOWARU"), t);
    var idMagazynu = MagazynyIdx.Get(r.Get<int>("IDMAGAZYNU"));
    
    if (idTowaru > 0 && idMagazynu > 0 ) {
      idStanu = DB.ImportujStanMagazynowySkrot(
      t,
      s,
      idTowaru,
      r.Get<string>("SKROTNAZWY"),
      r.Get<int>("IDTOWARU"),
      idMagazynu,
      r.Get<decimal>("ILOSC"),
      decimal.Zero,
      "",
      r.Get<string>("MAGAZYN"));
    } else {
      s.Add(9, r.Get<int>("IDTOWARU"), r.Get<string>("SKROTNAZWY").ToUpper(), r.Get<string>("MAGAZYN").ToUpper(), r.Get<decimal>("ILOSC"), idTowaru);
    }

    return idStanu;
  }
  /// <summary>
  /// Documents, invoices, payments, customers and product photos are not imported from this source:
  /// these handlers do nothing, and the customer handler returns -1.
  /// </summary>
  public override void OnImportujDokumentMagazynowy(IDbTransaction t, DataRow r, ImportStat3 s) {
  }
  public override void OnImportujDokumentyMagazynowePozycja(IDbTransaction t, DataRow r, ImportStat2 s) {
  }
  public override void OnImportujFakture(IDbTransaction t, DataRow r, ImportStat2 s) {
  }
  public override void OnImportujFakturyPozycja(IDbTransaction t, DataRow r, ImportStat2 s) {
  }
  public override void OnImportujFakturyWplata(IDbTransaction t, DataRow r, ImportStat2 s) {
  }
  public override int OnImportujKontrahenta(IDbTransaction t, DataRow r, ImportStat4 s) {
    return -1;
  }
  public override void OnImportujZdjecieIOpisTowaru(IDbTransaction t, DataRow r, ImportStat s) {
  }

  /// <summary>
  /// Keeps only digits, commas and whitespace from the configured group list, so "280, 395;x"
  /// becomes "280, 395" before it is placed inside the SQL IN (...).
  /// </summary>
  string GrupyIdSQL => new string((konfimport.Magazynwzorzec ?? "").Where(ch => char.IsDigit(ch) || ch == ',' || char.IsWhiteSpace(ch)).ToArray());

  /// <summary>
  /// Price type ids and names, read only by OnTest to show how each maps to a GoNet price.
  /// </summary>
  public string CenySQL => /*sql*/ @"
select
  rc.rodzcen_id ID,
  rc.nazwa NAZWA
from dbo.rodzcen rc
order by rc.nazwa
";

  /// <summary>
  /// Lists every warehouse regardless of Magazyndef, for the OnTest listing.
  /// </summary>
  public string MagSQL => /*sql*/ @"
select
  m.magazyn_id ID,
  m.magazyn_ids KOD -- 4
from dbo.magazyn m
order by m.magazyn_ids
";
  /// <summary>
  /// Classes whose parent link is class 1, which are the same top-level groups the kw1 subquery
  /// resolves products to. The GROUP BY drops repeats when a class has several strklaswytw rows.
  /// </summary>
  public string KlasySQL => /*sql*/ @"
select
  kw.klaswytw_id ID,
  kw.klaswytw_idn NAZWA
from dbo.strklaswytw skw
join dbo.klaswytw kw on kw.klaswytw_id = skw.klaswytw_id
where skw.kla_klaswytw_id = 1
group by kw.klaswytw_id, kw.klaswytw_idn
";

  /// <summary>
  /// With Magazyndef blank, all warehouses are imported; otherwise only those whose codes appear in
  /// Utils.StringList.InList's rendering of it.
  /// </summary>
  public override string MagazynySQL => /*sql*/ @"
select 
  m.magazyn_id ID,
  m.magazyn_ids KOD, -- 4
  m.nazwa NAZWA -- 40
from dbo.magazyn m
" + (string.IsNullOrWhiteSpace(konfimport.Magazyndef) ? "" : "WHERE m.magazyn_ids IN (" + Utils.StringList.InList(konfimport.Magazyndef) + ")") + @"
order by m.magazyn_ids
";

  /// <summary>
  /// Same joins and filters as TowarySQL, but grouped by the normalized short name with COUNT &gt;
  /// 1. CR and LF are stripped, then the name is trimmed and uppercased, so "ab-1\r\n" and "AB-1"
  /// count as one name.
  /// </summary>
  public string TowaryDubleSQL => /*sql*/ @"
select
  UPPER(TRIM(REPLACE(REPLACE(w.wytwor_idm, CHAR(13), ''), CHAR(10), ''))) as SKROTNAZWY, -- 20
  COUNT(*) CNT
from dbo.wytwor w
left join dbo.vatstaw vat on vat.vatstaw_id = w.vatstaw_id
left join dbo.jm jm on jm.jm_id = w.jmbazowa
left join dbo.klaswytw kw1 on kw1.klaswytw_id = (
    select 
      COALESCE(k9.kla_klaswytw_id, k8.kla_klaswytw_id, k7.kla_klaswytw_id, k6.kla_klaswytw_id, k5.kla_klaswytw_id, k4.kla_klaswytw_id, k3.kla_klaswytw_id, k2.kla_klaswytw_id, k1.kla_klaswytw_id, wytw.klaswytw_id) x
    from dbo.wytwor wytw
    left join dbo.strklaswytw k1 on k1.klaswytw_id = wytw.klaswytw_id and k1.kla_klaswytw_id <> 1
    left join dbo.strklaswytw k2 on k2.klaswytw_id = k1.kla_klaswytw_id and k2.kla_klaswytw_id <> 1
    left join dbo.strklaswytw k3 on k3.klaswytw_id = k2.kla_klaswytw_id and k3.kla_klaswytw_id <> 1
    left join dbo.strklaswytw k4 on k4.klaswytw_id = k3.kla_klaswytw_id and k4.kla_klaswytw_id <> 1
    left join dbo.strklaswytw k5 on k5.klaswytw_id = k4.kla_klaswytw_id and k5.kla_klaswytw_id <> 1
    left join dbo.strklaswytw k6 on k6.klaswytw_id = k5.kla_klaswytw_id and k6.kla_klaswytw_id <> 1
    left join dbo.strklaswytw k7 on k7.klaswytw_id = k6.kla_klaswytw_id and k7.kla_klaswytw_id <> 1
    left join dbo.strklaswytw k8 on k8.klaswytw_id = k7.kla_klaswytw_id and k8.kla_klaswytw_id <> 1
    left join dbo.strklaswytw k9 on k9.klaswytw_id = k8.kla_klaswytw_id and k9.kla_klaswytw_id <> 1
    where wytw.wytwor_id = w.wytwor_id )
left join dbo.klaswytw kw2 on kw2.klaswytw_id = w.klaswytw_id
left join dbo.towar tw on tw.wytwor_id = w.wytwor_id
left join dbo.usluga us on us.wytwor_id = w.wytwor_id
where kw1.klaswytw_id in (" + GrupyIdSQL + @") -- (280, 395, 33, 256, 368)
  and exists (select 1 from dbo.rejwytw where dbo.rejwytw.wytwor_id = w.wytwor_id)
GROUP BY UPPER(TRIM(REPLACE(REPLACE(w.wytwor_idm, CHAR(13), ''), CHAR(10), '')))
HAVING COUNT(*) > 1
";

  /// <summary>
  /// The kw1 subquery walks parent links from the product's class through k1..k9, and each join
  /// succeeds only while the parent is not 1. COALESCE then takes the deepest ancestor reached,
  /// which is the one just under class 1. Example: class 50 with parent 20, whose parent is 1. k1
  /// gives 20, k2 fails, and the result is 20. A class whose parent is 1 resolves to itself. Chains
  /// deeper than nine stop at the ninth ancestor.
  /// </summary>
  public override string TowarySQL(int id) => 
  /*sql*/ @"
select

  w.wytwor_id as ID,

  UPPER(TRIM(REPLACE(REPLACE(w.wytwor_idm, CHAR(13), ''), CHAR(10), ''))) as SKROTNAZWY, -- 20

  w.nazwa as NAZWA, -- 40
  " + (opcjegimp.CenaDetal <= 0 ? "0.0 AS CENA0," : @"coalesce(
  ( select top 1 cp.kwota
    from dbo.cenapoz cp
    join dbo.cenanagl cn on cn.cenanagl_id = cp.cenanagl_id and cn.wytwor_id = w.wytwor_id
    where cn.rodzcen_id = " + opcjegimp.CenaDetal + @" -- 2
      and cn.datawaznod <= CURRENT_TIMESTAMP
    order by cn.datawaznod desc ), 0.0) as CENA0,") + @"
  " + (opcjegimp.CenaA <= 0 ? "0.0 AS CENA1," : @"coalesce(
  ( select top 1 cp.kwota
    from dbo.cenapoz cp
    join dbo.cenanagl cn on cn.cenanagl_id = cp.cenanagl_id and cn.wytwor_id = w.wytwor_id
    where cn.rodzcen_id = " + opcjegimp.CenaA + @" -- 1
      and cn.datawaznod <= CURRENT_TIMESTAMP
    order by cn.datawaznod desc ), 0.0) as CENA1,") + @"
  " + (opcjegimp.CenaB <= 0 ? "0.0 AS CENA2," : @"coalesce(
  ( select top 1 cp.kwota
    from dbo.cenapoz cp
    join dbo.cenanagl cn on cn.cenanagl_id = cp.cenanagl_id and cn.wytwor_id = w.wytwor_id
    where cn.rodzcen_id = " + opcjegimp.CenaB + @"
      and cn.datawaznod <= CURRENT_TIMESTAMP
    order by cn.datawaznod desc ), 0.0) as CENA2,") + @"
  " + (opcjegimp.CenaC <= 0 ? "0.0 AS CENA3," : @"coalesce(
  ( select top 1 cp.kwota
    from dbo.cenapoz cp
    join dbo.cenanagl cn on cn.cenanagl_id = cp.cenanagl_id and cn.wytwor_id = w.wytwor_id
    where cn.rodzcen_id = " + opcjegimp.CenaC + @"
      and cn.datawaznod <= CURRENT_TIMESTAMP
    order by cn.datawaznod desc ), 0.0) as CENA3,") + @"
  " + (opcjegimp.CenaD <= 0 ? "0.0 AS CENA4," : @"coalesce(
  ( select top 1 cp.kwota
    from dbo.cenapoz cp
    join dbo.cenanagl cn on cn.cenanagl_id = cp.cenanagl_id and cn.wytwor_id = w.wytwor_id
    where cn.rodzcen_id = " + opcjegimp.CenaD + @" 
      and cn.datawaznod <= CURRENT_TIMESTAMP
    order by cn.datawaznod desc ), 0.0) as CENA4,") + @"
  " + (opcjegimp.CenaZakup <= 0 ? "0.0 AS CENAZAKUPU," : @"coalesce(
  ( select top 1 cp.kwota
    from dbo.cenapoz cp
    join dbo.cenanagl cn on cn.cenanagl_id = cp.cenanagl_id and cn.wytwor_id = w.wytwor_id
    where cn.rodzcen_id = " + opcjegimp.CenaZakup + @" 
      and cn.datawaznod <= CURRENT_TIMESTAMP
    order by cn.datawaznod desc ), 0.0) as CENAZAKUPU,") + @"
  coalesce(
    (select sum(tm.ilsum_qoh) from dbo.towmag tm where tm.wytwor_id = w.wytwor_id and tm.magazyn_id in (" + IdMagazynowFK + @")), 0.0) as ILOSC,
  
   case when kw2.typwytw = 0 then
	case tw.rodzaj 
	  when 0 then 0 -- W SIMPLU: TOWAR
	  when 1 then 0 -- W SIMPLU: ŚRODEK TRWAŁY
	  when 2 then 4 -- W SIMPLU: OPAKOWANIE
	end
  else
    case us.rodzaj
	  when 0 then 1 -- W SIMPLU: USŁUGA
	  when 1 then 1 -- W SIMPLU: AKTYWA
	end
  end as IDRODZAJ,
  
  kw1.klaswytw_idn as GRUPA, -- 15
  
  kw2.klaswytw_idn as PODGRUPA, -- 15
  
  vat.vatstaw_ids as VAT,
  
  jm.jm_idn as JM, -- 15
  
  coalesce(w.uwagi, '') as MODYFIKATOR -- blob

from dbo.wytwor w
left join dbo.vatstaw vat on vat.vatstaw_id = w.vatstaw_id
left join dbo.jm jm on jm.jm_id = w.jmbazowa
left join dbo.klaswytw kw1 on kw1.klaswytw_id = (
    select 
      COALESCE(k9.kla_klaswytw_id, k8.kla_klaswytw_id, k7.kla_klaswytw_id, k6.kla_klaswytw_id, k5.kla_klaswytw_id, k4.kla_klaswytw_id, k3.kla_klaswytw_id, k2.kla_klaswytw_id, k1.kla_klaswytw_id, wytw.klaswytw_id) x
    from dbo.wytwor wytw
    left join dbo.strklaswytw k1 on k1.klaswytw_id = wytw.klaswytw_id and k1.kla_klaswytw_id <> 1
    left join dbo.strklaswytw k2 on k2.klaswytw_id = k1.kla_klaswytw_id and k2.kla_klaswytw_id <> 1
    left join dbo.strklaswytw k3 on k3.klaswytw_id = k2.kla_klaswytw_id and k3.kla_klaswytw_id <> 1
    left join dbo.strklaswytw k4 on k4.klaswytw_id = k3.kla_klaswytw_id and k4.kla_klaswytw_id <> 1
    left join dbo.strklaswytw k5 on k5.klaswytw_id = k4.kla_klaswytw_id and k5.kla_klaswytw_id <> 1
    left join dbo.strklaswytw k6 on k6.klaswytw_id = k5.kla_klaswytw_id and k6.kla_klaswytw_id <> 1
    left join dbo.strklaswytw k7 on k7.klaswytw_id = k6.kla_klaswytw_id and k7.kla_klaswytw_id <> 1
    left join dbo.strklaswytw k8 on k8.klaswytw_id = k7.kla_klaswytw_id and k8.kla_klaswytw_id <> 1
    left join dbo.strklaswytw k9 on k9.klaswytw_id = k8.kla_klaswytw_id and k9.kla_klaswytw_id <> 1
    where wytw.wytwor_id = w.wytwor_id )
left join dbo.klaswytw kw2 on kw2.klaswytw_id = w.klaswytw_id
left join dbo.towar tw on tw.wytwor_id = w.wytwor_id
left join dbo.usluga us on us.wytwor_id = w.wytwor_id
where kw1.klaswytw_id in (" + GrupyIdSQL + @") -- (280, 395, 33, 256, 368)
  and exists (select 1 from dbo.rejwytw where dbo.rejwytw.wytwor_id = w.wytwor_id)
";

  /// <summary>
  /// Sums stock per product and warehouse, limited to the IdMagazynowFK warehouses and to the same
  /// group and rejwytw filters as the product query. Only positive totals are kept. Rows are
  /// ordered by warehouse, then product, and each feeds OnImportujStanMagazynowy.
  /// </summary>
  public override string StanyMagazynoweSQL => /*sql*/ @"
select
  tm.wytwor_id IDTOWARU,
  UPPER(TRIM(REPLACE(REPLACE(w.wytwor_idm, CHAR(13), ''), CHAR(10), ''))) SKROTNAZWY, -- 20
  tm.magazyn_id IDMAGAZYNU,
  m.magazyn_ids MAGAZYN, -- 4
  sum(tm.ilsum_qoh) ILOSC
from dbo.towmag tm
join dbo.wytwor w on w.wytwor_id = tm.wytwor_id
join dbo.magazyn m on m.magazyn_id = tm.magazyn_id
left join dbo.klaswytw kw1 on kw1.klaswytw_id = (
    select 
      COALESCE(k9.kla_klaswytw_id, k8.kla_klaswytw_id, k7.kla_klaswytw_id, k6.kla_klaswytw_id, k5.kla_klaswytw_id, k4.kla_klaswytw_id, k3.kla_klaswytw_id, k2.kla_klaswytw_id, k1.kla_klaswytw_id, wytw.klaswytw_id) x
    from dbo.wytwor wytw
    left join dbo.strklaswytw k1 on k1.klaswytw_id = wytw.klaswytw_id and k1.kla_klaswytw_id <> 1
    left join dbo.strklaswytw k2 on k2.klaswytw_id = k1.kla_klaswytw_id and k2.kla_klaswytw_id <> 1
    left join dbo.strklaswytw k3 on k3.klaswytw_id = k2.kla_klaswytw_id and k3.kla_klaswytw_id <> 1
    left join dbo.strklaswytw k4 on k4.klaswytw_id = k3.kla_klaswytw_id and k4.kla_klaswytw_id <> 1
    left join dbo.strklaswytw k5 on k5.klaswytw_id = k4.kla_klaswytw_id and k5.kla_klaswytw_id <> 1
    left join dbo.strklaswytw k6 on k6.klaswytw_id = k5.kla_klaswytw_id and k6.kla_klaswytw_id <> 1
    left join dbo.strklaswytw k7 on k7.klaswytw_id = k6.kla_klaswytw_id and k7.kla_klaswytw_id <> 1
    left join dbo.strklaswytw k8 on k8.klaswytw_id = k7.kla_klaswytw_id and k8.kla_klaswytw_id <> 1
    left join dbo.strklaswytw k9 on k9.klaswytw_id = k8.kla_klaswytw_id and k9.kla_klaswytw_id <> 1
    where wytw.wytwor_id = w.wytwor_id )
where tm.magazyn_id in (" + IdMagazynowFK + @")
  and kw1.klaswytw_id in (" + GrupyIdSQL + @") -- (280, 395, 33, 256, 368)
  and exists (select 1 from dbo.rejwytw where dbo.rejwytw.wytwor_id = w.wytwor_id)
group by tm.wytwor_id, w.wytwor_idm, tm.magazyn_id, m.magazyn_ids
having sum(ilsum_qoh) > 0
order by tm.magazyn_id, tm.wytwor_id
";
  /// <summary>
  /// Empty SQL for every section this source does not import, matching the empty handlers above.
  /// </summary>
  public override string TowaryIdSQL => string.Empty;
  public override string ZdjeciaIOpisyTowaruSQL => string.Empty;
  public override string KontrahenciSQL(int id) => string.Empty;
  public override string KontrahenciIdSQL => string.Empty;
  public override string SumaWplatSQL => string.Empty;
  public override string FakturySQL => string.Empty;
  public override string FakturyPozycjeSQL => string.Empty;
  public override string FakturyWplatySQL => string.Empty;
  public override string FakturyIdSQL => string.Empty;
  public override string DokumentyMagazynoweSQL => string.Empty;
  public override string DokumentyMagazynowePozycjeSQL => string.Empty;
  public override string DokumentyMagazynoweIdSQL => string.Empty;
}
