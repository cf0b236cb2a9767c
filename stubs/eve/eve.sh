#!/usr/bin/env bash
# Stand-in for the shop's Eve SQL Server database: a PostgreSQL cluster of its own (data in
# stubs/eve/data, unix socket only) with the Eve tables, psqlODBC registered in unixODBC as
# "ODBC Driver 17 for SQL Server", and the proxy (proxy/) on 127.0.0.1:5432 that turns Eve's two
# T-SQL forms into PostgreSQL.
#   bash stubs/eve/eve.sh start    # data source localhost, database Eve, login eve / eve
#   bash stubs/eve/eve.sh stop
#   bash stubs/eve/eve.sh sql FILE   # runs FILE in database Eve as login eve
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
data=$here/data
socket=$data/run
pg=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)
driver="ODBC Driver 17 for SQL Server"
as_postgres() { runuser -u postgres -- "$@"; }

case "${1:-}" in
start)
    if [ ! -d "$data/cluster" ]; then
        mkdir -p "$data/cluster" "$socket"
        chown -R postgres "$data"
        as_postgres "$pg/initdb" -D "$data/cluster" -U postgres --auth=trust >/dev/null
        fresh=1
    fi
    as_postgres "$pg/pg_ctl" -D "$data/cluster" -l "$data/postgres.log" -w \
        -o "-c listen_addresses='' -c unix_socket_directories='$socket' -p 5433" start >/dev/null
    if [ -n "${fresh:-}" ]; then
        psql() { as_postgres "$pg/psql" -h "$socket" -p 5433 -v ON_ERROR_STOP=1 -q "$@"; }
        psql -U postgres -c "CREATE ROLE eve LOGIN PASSWORD 'eve'" \
            -c "CREATE ROLE \"$(id -un)\" LOGIN IN ROLE eve" -c 'CREATE DATABASE "Eve" OWNER eve'
        psql -U eve -d Eve -f "$here/schema.sql"
    fi
    printf '[%s]\nDescription=PostgreSQL standing in for SQL Server\nDriver=%s\n' "$driver" \
        "$(dpkg -L odbc-postgresql | grep '/psqlodbcw.so$')" > "$data/odbcinst.ini"
    odbcinst -i -d -f "$data/odbcinst.ini" >/dev/null
    dotnet build "$here/proxy" -o "$here/bin" -v q -nologo -clp:ErrorsOnly >/dev/null
    nohup dotnet "$here/bin/EveProxy.dll" 5432 "$socket/.s.PGSQL.5433" > "$data/proxy.log" 2>&1 &
    echo $! > "$data/proxy.pid"
    for _ in $(seq 50); do grep -q 'Eve proxy' "$data/proxy.log" && break; sleep 0.2; done
    echo "Eve stand-in: SERVER=localhost;DATABASE=Eve;UID=eve;PWD=eve (driver \"$driver\")"
    ;;
sql)
    as_postgres "$pg/psql" -h "$socket" -p 5433 -U eve -d Eve -v ON_ERROR_STOP=1 -q -f - < "$2"
    ;;
stop)
    [ -f "$data/proxy.pid" ] && kill "$(cat "$data/proxy.pid")" 2>/dev/null || true
    rm -f "$data/proxy.pid"
    as_postgres "$pg/pg_ctl" -D "$data/cluster" -m fast -w stop >/dev/null 2>&1 || true
    ;;
*)
    echo "usage: $0 start|stop|sql FILE" >&2
    exit 2
    ;;
esac
