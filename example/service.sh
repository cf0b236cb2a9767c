#!/usr/bin/env bash
# Runs the service here under mono-service with the example settings (braneza.ini) against the
# three stand-ins, loaded with the example data (eve.sql, inspection-service.json).
#   bash example/service.sh start   # builds, starts the stand-ins and the service
#   bash example/service.sh stop    # SIGTERM to the service (OnStop), then stops the stand-ins
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
bin=$root/003_BraneZaConnectorService/bin/Debug/net48
export MONO_IOMAP=all

case "${1:-}" in
start)
    dotnet build "$root/BraneZaConnector.slnx" -v q -nologo -clp:ErrorsOnly
    dotnet build "$root/stubs/printer" -o "$root/stubs/printer/bin" -v q -nologo -clp:ErrorsOnly
    # A fresh run: the example settings with the printer stand-in's full path, no history yet.
    sed "s|@ROOT@|$root|" "$root/example/braneza.ini" > "$bin/braneza.ini"
    rm -rf "$bin/braneza.db" "$bin/archive" "$bin/BraneZaConnectorService.exe.log"
    bash "$root/stubs/eve/eve.sh" start
    bash "$root/stubs/eve/eve.sh" sql "$root/example/eve.sql"
    mkdir -p "$root/example/data"
    cp "$root/example/inspection-service.json" "$root/example/data/"
    bash "$root/stubs/inspection-service/service.sh" start "$root/example/data/inspection-service.json" 5080
    mono-service -l:"$bin/service.lock" -d:"$bin" "$bin/BraneZaConnectorService.exe"
    echo "Service started: log $bin/BraneZaConnectorService.exe.log, history $bin/braneza.db,"
    echo "archive $bin/archive, spool stubs/printer/bin/spool, service data example/data/inspection-service.json"
    ;;
stop)
    [ -f "$bin/service.lock" ] && kill -TERM "$(cat "$bin/service.lock")" 2>/dev/null || true
    sleep 2
    bash "$root/stubs/inspection-service/service.sh" stop
    bash "$root/stubs/eve/eve.sh" stop
    ;;
*)
    echo "usage: $0 start|stop" >&2
    exit 2
    ;;
esac
