#!/usr/bin/env bash
# Stand-in for the IND310 terminal's database (ODBC DSN Sabre310): with Debian's PostgreSQL
# running (and unixodbc, odbc-postgresql installed), creates the role and database the program's
# connection string names (UID root, DATABASE Sabre), the tables its SQL names
# (TerminalDataManager.OdbcTables.cs, TerminalDataManager.ReadWriteAll.cs), and the DSN Sabre310 in ~/.odbc.ini. Installs nothing.
set -e
psql_() { su postgres -c "psql -q -v ON_ERROR_STOP=1 $*"; }
psql_ "-tc \"SELECT 1 FROM pg_roles WHERE rolname='root'\"" | grep -q 1 || psql_ "-c \"CREATE ROLE root LOGIN PASSWORD 'YOUR_PASSWORD'\""
psql_ "-tc \"SELECT 1 FROM pg_database WHERE datname='Sabre'\"" | grep -q 1 || psql_ "-c 'CREATE DATABASE \"Sabre\" OWNER root'"
PGPASSWORD=YOUR_PASSWORD psql -q -h 127.0.0.1 -U root -d Sabre -v ON_ERROR_STOP=1 <<'SQL'
CREATE TABLE IF NOT EXISTS fcaltest (id integer PRIMARY KEY, testload double precision, tolerance double precision, scale integer);
-- The cal-test rows are read as CALTEST and written to fcaltest: caltest is a view of fcaltest.
DO $$ BEGIN IF EXISTS (SELECT 1 FROM pg_tables WHERE tablename = 'caltest') THEN DROP TABLE caltest; END IF; END $$;
CREATE OR REPLACE VIEW caltest AS SELECT id, testload, tolerance, scale FROM fcaltest;
CREATE TABLE IF NOT EXISTS a1 (id integer PRIMARY KEY, customerid varchar(20), description1 varchar(50), total varchar(12));
CREATE TABLE IF NOT EXISTS a2 (id integer PRIMARY KEY, destinationid varchar(20), description1 varchar(50), total varchar(12));
CREATE TABLE IF NOT EXISTS a3 (id integer PRIMARY KEY, productid varchar(20), description1 varchar(50), total varchar(12));
CREATE TABLE IF NOT EXISTS a4 (id integer PRIMARY KEY, subjectid varchar(20), description1 varchar(50), total varchar(12));
CREATE TABLE IF NOT EXISTS findex (indexid integer PRIMARY KEY, vehicleid integer, a1id integer, a2id integer, a3id integer, total varchar(12));
CREATE TABLE IF NOT EXISTS ftare (id integer PRIMARY KEY, vehicleid varchar(20), description varchar(50), tare numeric(15), unit varchar(5), savedate date, savetime time, total varchar(12));
CREATE TABLE IF NOT EXISTS ftemptare (id integer PRIMARY KEY, vehicleid varchar(20), description varchar(50), tare numeric(15), unit varchar(5), savedate date, savetime time, a1 varchar(50), a2 varchar(50), a3 varchar(50), a4 varchar(50));
CREATE TABLE IF NOT EXISTS falibi (transcount integer, gross numeric(15,3), tare numeric(15,3), net numeric(15,3), taretype varchar(5), unit varchar(5), savedate date, savetime time);
CREATE TABLE IF NOT EXISTS fmaintenancelog (username varchar(20), happendate date, happentime time, scale integer, action varchar(50));
SQL
grep -q '^\[Sabre310\]' ~/.odbc.ini 2>/dev/null || cat >> ~/.odbc.ini <<'INI'
[Sabre310]
Driver = PostgreSQL Unicode
Servername = 127.0.0.1
Port = 5432
Database = Sabre
INI
