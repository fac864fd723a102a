#!/usr/bin/env bash
# Installs what a new machine lacks (mono and a virtual display for WinForms), builds the parts,
# the stand-ins, the start and the tests, and runs the tests under xvfb-run.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || ! command -v xauth >/dev/null; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete xvfb xauth
fi
dotnet build tests/Tests.csproj -nologo -v q
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
log=$(mktemp)
xvfb-run -a mono "${packages%/}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/Dorrinex.Tests.dll -noshadow | tee "$log"
# the plain closing line: N passed, N failed
awk '/Total: /{gsub(",",""); print $3-$5-$7-$9 " passed, " $5+$7 " failed"}' "$log"
