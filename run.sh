#!/usr/bin/env bash
# bash run.sh test: installs what is missing, starts the server stand-in (stubs/server),
# builds everything and runs the tests.
# bash run.sh start: the same install, server stand-in and build, then PowerPoint's stand-in
# with the add-in.
set -euo pipefail
cd "$(dirname "$0")"
packages="mono-devel libmono-system-windows-forms4.0-cil ca-certificates-mono xvfb xauth openssl curl"
if ! dpkg -s $packages >/dev/null 2>&1; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y $packages
fi
display() { if [ -n "${DISPLAY:-}" ]; then "$@"; else xvfb-run -a -s "-screen 0 1280x800x24" "$@"; fi; }
bash stubs/server/setup.sh
case "${1:-test}" in
  test)
    dotnet build tests/tests.csproj
    runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
    status=0
    display mono "$runner" tests/bin/Debug/net48/tests.dll -noshadow | tee tests/bin/results.txt || status=$?
    sed -nE 's/.*Total: ([0-9]+), Errors: ([0-9]+), Failed: ([0-9]+), Skipped: ([0-9]+).*/\1 \2 \3 \4/p' tests/bin/results.txt |
      { read -r total errors failed skipped; echo "$((total - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"; }
    exit $status ;;
  start)
    dotnet build stubs/PowerPoint/PowerPoint.csproj
    display mono stubs/PowerPoint/bin/Debug/net48/PowerPoint.exe ;;
  *) echo "usage: bash run.sh test|start" >&2; exit 2 ;;
esac
