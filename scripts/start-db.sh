#!/bin/bash
# Starts PostgreSQL (socket in /tmp, port $PG_PORT) with the database "renrato", creating it and
# its schema on the first run, and the SQL Server stand-in on 127.0.0.1:$TDS_PORT in front of it.
# "start-db.sh --reset" creates the schema anew.
set -eu
cd "$(dirname "$0")/.."
PG_PORT=${PG_PORT:-54329}
TDS_PORT=${TDS_PORT:-14330}
PGDATA=${PGDATA:-/tmp/renrato-pg}
DB=004_renrato/src/renrato/db
as_pg() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }
psql_db() { as_pg psql -q -v ON_ERROR_STOP=1 -h /tmp -p "$PG_PORT" -U postgres "$@"; }

if [ ! -f "$PGDATA/PG_VERSION" ]; then
  mkdir -p "$PGDATA" && { [ "$(id -u)" != 0 ] || chown postgres "$PGDATA"; }
  as_pg initdb -D "$PGDATA" -U postgres --auth=trust -E UTF8 >/dev/null
fi
if ! as_pg pg_ctl -D "$PGDATA" status >/dev/null 2>&1; then
  as_pg pg_ctl -D "$PGDATA" -w -l "$PGDATA/log" -o "-p $PG_PORT -k /tmp -c listen_addresses=''" start >/dev/null
fi
if ! psql_db -d renrato -c "select 1 from asyuser limit 1" >/dev/null 2>&1 || [ "${1:-}" = --reset ]; then
  psql_db -d postgres -tc "select 1 from pg_database where datname='renrato'" | grep -q 1 || psql_db -d postgres -c "create database renrato"
  psql_db -d renrato -f "$DB/schema.sql" >/dev/null
  psql_db -d renrato -f "$DB/data.sql" >/dev/null
fi

if ! (exec 3<>/dev/tcp/127.0.0.1/$TDS_PORT) 2>/dev/null; then
  dotnet build stubs/SqlServer -v q -nologo >/dev/null
  nohup dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll "$TDS_PORT" \
    "Host=/tmp;Port=$PG_PORT;Username=postgres;Database=renrato;Pooling=false" >/tmp/sqlserver-standin.log 2>&1 &
  for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/$TDS_PORT) 2>/dev/null && break; sleep 0.2; done
fi
echo "PostgreSQL on port $PG_PORT, SQL Server stand-in on 127.0.0.1:$TDS_PORT"
