#!/usr/bin/env bash
# Builds everything and runs all tests (under Mono, in a virtual X display).
set -eo pipefail
cd "$(dirname "$0")"
dotnet build SigNETPro.slnx -c Release -nologo -v q
export MONO_IOMAP=all
xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/bin/Release/net48/Tests.dll -parallel none -noshadow -noappdomain "$@"
