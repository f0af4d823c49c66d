#!/usr/bin/env bash
# Builds the game, the stand-in server and the tests, then runs the tests under Mono in Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/Tests.csproj -nologo -v q
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
out=$(mktemp)
set +e
xvfb-run -a mono "$runner" tests/bin/Debug/net48/Tests.dll -noshadow | tee "$out"
rc=${PIPESTATUS[0]}
set -e
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\).*/\1 \2 \3/p' "$out" | while read -r t e f; do
	echo "$((t - e - f)) passed, $((e + f)) failed"
done
exit "$rc"
