#!/usr/bin/env bash
# Builds everything and runs all tests (under Mono, in a virtual X display), with the SQL Server
# stand-in serving a fresh database on the port TechnicalServices.xml names.
set -eo pipefail
cd "$(dirname "$0")"
dotnet build SigNETPro.slnx -c Release -nologo -v q
export MONO_IOMAP=all
db=$(mktemp -d)
mono stubs/SqlServerStandIn/bin/Release/net48/SqlServerStandIn.exe 14330 "$db/signetpro.db" \
  Elnevex.SigNETPro.TechnicalServices/DatabaseManager/schema.sql > "$db/standin.log" 2>&1 &
standin=$!
trap 'kill $standin 2>/dev/null; rm -rf "$db"' EXIT
for i in $(seq 150); do grep -q listening "$db/standin.log" && break; sleep 0.2; done
grep -q listening "$db/standin.log" || { cat "$db/standin.log"; exit 1; }
xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/bin/Release/net48/Tests.dll -parallel none -noshadow -noappdomain "$@"
