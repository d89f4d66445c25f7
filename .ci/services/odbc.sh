#!/usr/bin/env bash
# PostgreSQL on 127.0.0.1:5432 reached through unixODBC, for the ODBC connector's tests: system DSN
# "DrareNoTest" (/etc/odbc.ini) on database drareno, user drareno/drareno, table invoices.
set -euo pipefail
export DEBIAN_FRONTEND=noninteractive
if ! command -v odbcinst >/dev/null || ! [ -f /usr/lib/*/odbc/psqlodbcw.so ] 2>/dev/null || ! command -v pg_ctlcluster >/dev/null; then
  apt-get update -qq
  apt-get install -y -qq unixodbc odbc-postgresql postgresql >/dev/null
fi
ver=$(ls /etc/postgresql | sort -n | tail -1)
conf=/etc/postgresql/$ver/main/postgresql.conf
grep -q "^listen_addresses = '127.0.0.1'" $conf || echo "listen_addresses = '127.0.0.1'" >> $conf
pg_ctlcluster $ver main status >/dev/null 2>&1 || pg_ctlcluster $ver main start
for i in $(seq 30); do pg_isready -h 127.0.0.1 -q && break; sleep 1; done
su postgres -c "psql -q -tc \"SELECT 1 FROM pg_roles WHERE rolname='drareno'\" | grep -q 1 || psql -q -c \"CREATE ROLE drareno LOGIN PASSWORD 'drareno'\""
su postgres -c "psql -q -tc \"SELECT 1 FROM pg_database WHERE datname='drareno'\" | grep -q 1 || psql -q -c 'CREATE DATABASE drareno OWNER drareno'"
PGPASSWORD=drareno psql -q -h 127.0.0.1 -U drareno drareno -c \
  "CREATE TABLE IF NOT EXISTS invoices (number varchar(20), customer varchar(80), amount varchar(20), document bytea)"
driver=$(ls /usr/lib/*/odbc/psqlodbcw.so | head -1)
grep -q '^\[PostgreSQL Unicode\]' /etc/odbcinst.ini 2>/dev/null || printf '[PostgreSQL Unicode]\nDriver=%s\n' "$driver" >> /etc/odbcinst.ini
grep -q '^\[DrareNoTest\]' /etc/odbc.ini 2>/dev/null || cat >> /etc/odbc.ini <<INI
[DrareNoTest]
Driver=PostgreSQL Unicode
Servername=127.0.0.1
Port=5432
Database=drareno
INI
