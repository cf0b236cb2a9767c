#!/usr/bin/env bash
# Builds the three parts, starts the stand-ins, runs the tests under Mono and stops the stand-ins.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build BraneZaConnector.slnx
dotnet build stubs/printer -o stubs/printer/bin -v q -nologo -clp:ErrorsOnly
export INSPECTION_SERVICE_DATA=$PWD/tests/bin/inspection-service.json
cp tests/data/inspection-service.json "$INSPECTION_SERVICE_DATA"
bash stubs/eve/eve.sh start
trap 'bash stubs/eve/eve.sh stop; bash stubs/inspection-service/service.sh stop' EXIT
bash stubs/inspection-service/service.sh start "$INSPECTION_SERVICE_DATA" 5080
dotnet test tests/BraneZa.Tests.csproj --no-build
