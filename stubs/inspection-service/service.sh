#!/usr/bin/env bash
# Stand-in for the online inspection service (see Program.cs): starts it on 127.0.0.1:PORT with
# its state in DATAFILE, or stops it.
#   bash stubs/inspection-service/service.sh start DATAFILE [PORT]   # default port 5080
#   bash stubs/inspection-service/service.sh stop
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
pidfile=$here/bin/service.pid

case "${1:-}" in
start)
    data=$(realpath "$2")
    port=${3:-5080}
    dotnet build "$here" -o "$here/bin" -v q -nologo -clp:ErrorsOnly >/dev/null
    nohup dotnet "$here/bin/InspectionService.dll" --urls "http://127.0.0.1:$port" --data "$data" \
        > "$here/bin/service.log" 2>&1 &
    echo $! > "$pidfile"
    for _ in $(seq 100); do grep -q 'Now listening' "$here/bin/service.log" && break; sleep 0.2; done
    echo "Inspection service stand-in: BraneZaServerAddress=http://127.0.0.1:$port/ (data $data)"
    ;;
stop)
    if [ -f "$pidfile" ]; then
        pid=$(cat "$pidfile")
        kill "$pid" 2>/dev/null || true
        # ASP.NET Core shuts down gracefully; wait so that the port is free again.
        for _ in $(seq 100); do kill -0 "$pid" 2>/dev/null || break; sleep 0.2; done
        rm -f "$pidfile"
    fi
    ;;
*)
    echo "usage: $0 start DATAFILE [PORT] | stop" >&2
    exit 2
    ;;
esac
