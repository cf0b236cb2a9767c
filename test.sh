#!/usr/bin/env bash
# Builds the three parts, starts the stand-ins, runs the tests under Mono and stops the stand-ins.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build BraneZaConnector.slnx
bash stubs/eve/eve.sh start
trap 'bash stubs/eve/eve.sh stop' EXIT
dotnet test tests/BraneZa.Tests.csproj --no-build
