-- The ERP site's database, for PostgreSQL (reached through the SQL Server stand-in).
drop schema if exists public cascade;
create schema public;

-- system: users, vendors, language tags, document numbers, approval workflow
create table asyuser (userno varchar(20) primary key, lname varchar(100));
create table aacvend (vendno varchar(20) primary key, vendname varchar(100));
create table asylangtag (module varchar(10), tagname varchar(50), tagtext varchar(200), primary key (module, tagname));
create table asyseqno (seqkey varchar(30), seqdate date, lastno int not null, primary key (seqkey, seqdate));
create table asyflow (funcno varchar(30), stepno int, dotype varchar(30), primary key (funcno, stepno));
create table asyalert (refno varchar(40), funcno varchar(30), reffld varchar(30), dotype varchar(30), refby varchar(20),
  refcreateby varchar(20), remark varchar(200), createdt timestamp default localtimestamp);

-- basic data: groups, machines, partners and their members
create table apsgroup (groupno varchar(20) primary key, groupname varchar(100), remark varchar(200));
create table apsmachine (macno varchar(20) primary key, macname varchar(100), groupno varchar(20), remark varchar(200));
create table apsmachinetables (tblname varchar(50), unitname varchar(50));
create table abajizhong (jzno varchar(20) primary key, jzdesc varchar(100));
create table apepersdocu (pers_no varchar(20) primary key, lastname varchar(100));
create table apspartnerh (partner varchar(20) primary key, partname varchar(100), jzno varchar(20), remark varchar(200),
  createby varchar(20), createdt timestamp default localtimestamp, lasteditby varchar(20), lasteditdt timestamp default localtimestamp);
create table apspartneri (partner varchar(20), pers_no varchar(20));
create table abaapstype (apstype varchar(20) primary key, apstypedesc varchar(100));

-- factory log by month, vendor log by vendor and month
create table apsfaclogh (yearno varchar(4), monthno varchar(2), dodt timestamp, doby varchar(20), totaldays float8, remark varchar(200),
  createby varchar(20), createdt timestamp default localtimestamp, lasteditby varchar(20), lasteditdt timestamp default localtimestamp,
  dook smallint default 0, primary key (yearno, monthno));
create table apsfacloghist (yearno varchar(4), monthno varchar(2), dodt timestamp, doby varchar(20), dotype varchar(30), remark varchar(200));
create table apsfaclogi (seqno uuid primary key default gen_random_uuid(), yearno varchar(4), monthno varchar(2), sortno int, daysum float8,
  remark varchar(200), sdate timestamp, edate timestamp, createby varchar(20), createdt timestamp default localtimestamp,
  lasteditby varchar(20), lasteditdt timestamp default localtimestamp);
create table apsvendlogh (vendno varchar(20), yearno varchar(4), monthno varchar(2), dodt timestamp, doby varchar(20), totaldays float8,
  persum float8, remark varchar(200), createby varchar(20), createdt timestamp default localtimestamp, lasteditby varchar(20),
  lasteditdt timestamp default localtimestamp, dook smallint default 0, primary key (vendno, yearno, monthno));
create table apsvendloghist (vendno varchar(20), yearno varchar(4), monthno varchar(2), dodt timestamp, doby varchar(20), dotype varchar(30), remark varchar(200));
create table apsvendlogi (seqno uuid primary key default gen_random_uuid(), vendno varchar(20), yearno varchar(4), monthno varchar(2),
  sortno int, daysum float8, remark varchar(200), sdate timestamp, edate timestamp, createby varchar(20),
  createdt timestamp default localtimestamp, lasteditby varchar(20), lasteditdt timestamp default localtimestamp);
create table apsfaclogday (dodate date primary key, facdays float8, venddays float8);

-- production assessment
create table apsprodassessh (passetno varchar(20) primary key, dodt timestamp, doby varchar(20), sdate timestamp, edate timestamp,
  remark varchar(200), note1 varchar(200), dook smallint default 0, createby varchar(20), createdt timestamp default localtimestamp,
  lasteditby varchar(20), lasteditdt timestamp default localtimestamp);
create table apsprodassesshist (passetno varchar(20), dodt timestamp, doby varchar(20), dotype varchar(30), remark varchar(200));
create table apsprodassessi (seqno uuid primary key default gen_random_uuid(), passetno varchar(20), vendno varchar(20), sortno int,
  chanass float8, assqty float8, remark varchar(200), createby varchar(20), createdt timestamp default localtimestamp,
  lasteditby varchar(20), lasteditdt timestamp default localtimestamp);
create table apsprodassessitype (seqno uuid primary key default gen_random_uuid(), passetno varchar(20), vendno varchar(20),
  oseqno varchar(40) default '', sortno int, apstype varchar(20), pssum float8);

-- vendor allocation sets
create table apsvendpsseth (pssetno varchar(20) primary key, dodt timestamp, doby varchar(20), pstot float8, pertot float8, fytot float8,
  devtot float8, othtot float8, sdate timestamp, edate timestamp, remark varchar(200), note1 varchar(200), dook smallint default 0,
  createby varchar(20), createdt timestamp default localtimestamp, lasteditby varchar(20), lasteditdt timestamp default localtimestamp);
create table apsvendpssethist (pssetno varchar(20), dodt timestamp, doby varchar(20), dotype varchar(30), remark varchar(200));
create table apsvendpsseti (seqno uuid primary key default gen_random_uuid(), pssetno varchar(20), vendno varchar(20), sortno int,
  pssum float8, persum float8, fysum float8, devsum float8, othsum float8, ifset char(1) default 'N', remark varchar(200),
  createby varchar(20), createdt timestamp default localtimestamp, lasteditby varchar(20), lasteditdt timestamp default localtimestamp);
create table apsvendpssetitype (seqno uuid primary key default gen_random_uuid(), pssetno varchar(20), vendno varchar(20), sortno int,
  apstype varchar(20), pssum float8, oseqno varchar(40) default '', createby varchar(20), createdt timestamp default localtimestamp,
  lasteditby varchar(20), lasteditdt timestamp default localtimestamp);

-- Daily summary: for each day from fromdate to todate, the factory's and the vendors' logged days
-- whose period covers it; kept in apsfaclogday and returned.
create function apsfaclog_sp(fromdate varchar, todate varchar)
  returns table (dodate date, facdays float8, venddays float8) language plpgsql as $$
begin
  delete from apsfaclogday a where a.dodate between fromdate::date and todate::date;
  insert into apsfaclogday (dodate, facdays, venddays)
    select d::date,
      coalesce((select sum(i.daysum) from apsfaclogi i where d::date between i.sdate::date and i.edate::date), 0),
      coalesce((select sum(v.daysum) from apsvendlogi v where d::date between v.sdate::date and v.edate::date), 0)
    from generate_series(fromdate::date, todate::date, interval '1 day') d;
  return query select a.dodate, a.facdays, a.venddays from apsfaclogday a
    where a.dodate between fromdate::date and todate::date order by a.dodate;
end $$;
