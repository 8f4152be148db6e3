-- Sample SIMPLE.ERP database for the stand-in: the dbo tables that LanviRel reads.
create table dbo.rodzcen (rodzcen_id int, nazwa text);
create table dbo.magazyn (magazyn_id int, magazyn_ids text, nazwa text);
create table dbo.klaswytw (klaswytw_id int, klaswytw_idn text, typwytw int);
create table dbo.strklaswytw (klaswytw_id int, kla_klaswytw_id int);
create table dbo.wytwor (wytwor_id int, wytwor_idm text, nazwa text, vatstaw_id int, jmbazowa int, klaswytw_id int, uwagi text);
create table dbo.vatstaw (vatstaw_id int, vatstaw_ids text);
create table dbo.jm (jm_id int, jm_idn text);
create table dbo.towar (wytwor_id int, rodzaj int);
create table dbo.usluga (wytwor_id int, rodzaj int);
create table dbo.rejwytw (wytwor_id int);
create table dbo.cenanagl (cenanagl_id int, wytwor_id int, rodzcen_id int, datawaznod text);
create table dbo.cenapoz (cenanagl_id int, kwota numeric);
create table dbo.towmag (wytwor_id int, magazyn_id int, ilsum_qoh numeric);

insert into dbo.rodzcen values (1, 'Hurtowa'), (2, 'Detaliczna'), (3, 'Internetowa');
insert into dbo.magazyn values (10, 'MG01', 'Magazyn główny'), (11, 'MG02', 'Sklep'), (12, 'MG03', 'Magazyn komisowy');
insert into dbo.klaswytw values (1, 'WSZYSTKIE', 0), (280, 'NARZEDZIA', 0), (281, 'ELEKTRONARZEDZIA', 0), (395, 'USLUGI', 1), (500, 'BIURO', 0);
insert into dbo.strklaswytw values (280, 1), (281, 280), (395, 1), (500, 1);
insert into dbo.vatstaw values (1, '23'), (2, 'zw');
insert into dbo.jm values (1, 'szt'), (2, 'godz');
insert into dbo.wytwor values
  (100, 'wkr-01', 'Wkrętarka akumulatorowa', 1, 1, 281, 'Z ładowarką'),
  (101, 'mlotek', 'Młotek 300 g', 1, 1, 280, null),
  (102, 'MLOTEK', 'Młotek 500 g', 1, 1, 280, null),
  (103, 'MONTAZ', 'Montaż', 2, 2, 395, null),
  (104, 'PALETA', 'Paleta EUR', null, 1, 280, null),
  (105, 'SEGREGATOR', 'Segregator A4', 1, 1, 500, null),
  (106, 'BEZREJ', 'Towar bez rejestru', 1, 1, 280, null),
  (107, 'KLUCZ' || char(13) || char(10), 'Klucz płaski 10', 1, 1, 281, null),
  (108, '', 'Towar bez skrótu', 1, 1, 280, null);
insert into dbo.towar values (100, 0), (101, 0), (102, 0), (104, 2), (105, 0), (106, 0), (107, 0), (108, 0);
insert into dbo.usluga values (103, 0);
insert into dbo.rejwytw values (100), (101), (102), (103), (104), (105), (107), (108);
insert into dbo.cenanagl values
  (1, 100, 2, '2020-01-01 00:00:00'), (2, 100, 2, '2024-06-01 00:00:00'), (3, 100, 2, '2099-01-01 00:00:00'),
  (4, 100, 1, '2024-01-01 00:00:00'), (5, 101, 2, '2023-01-01 00:00:00');
insert into dbo.cenapoz values (1, 100.00), (2, 120.50), (3, 999.00), (4, 90.00), (5, 25.00);
insert into dbo.towmag values
  (100, 10, 5), (100, 11, 3), (100, 12, 7), (101, 10, 2), (104, 11, 0), (105, 10, 1), (106, 10, 9), (107, 11, 6), (108, 10, 4);
