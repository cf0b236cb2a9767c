#!/usr/bin/env bash
# Builds the three parts and runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build BraneZaConnector.slnx
dotnet test tests/BraneZa.Tests.csproj --no-build
