#!/usr/bin/env bash
# Builds GenericNet, the CX3 stand-in and the tests, then runs every test under Mono.
set -eo pipefail
cd "$(dirname "$0")/.."
root=$(pwd)
gcc -shared -fPIC -o stubs/ptyshim/ptyshim.so stubs/ptyshim/ptyshim.c -ldl
for project in stubs/cx3-simulator/cx3-simulator.csproj tests/GenericNet.Tests/GenericNet.Tests.csproj; do
    dotnet build "$project" -c Release -nologo > /tmp/genericnet-build.log 2>&1 || { cat /tmp/genericnet-build.log; exit 1; }
done
cd tests/GenericNet.Tests/bin/Release/net48
set +e
LD_PRELOAD="$root/stubs/ptyshim/ptyshim.so" MONO_IOMAP=all timeout 1800 mono GenericNet.Tests.exe "$@" | tee /tmp/genericnet-tests.log
code=${PIPESTATUS[0]}
set -e
line=$(grep -E "Total: [0-9]+" /tmp/genericnet-tests.log | tail -1)
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$line")
bad=$(( $(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$line") + $(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$line") ))
skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$line")
echo "$(( total - bad - skipped )) passed, $bad failed"
[ "$code" -eq 0 ] && [ "$bad" -eq 0 ] && [ "$total" -gt 0 ]
