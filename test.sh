#!/bin/bash
# Builds src/ and the tests, then runs the tests under Mono; the last line is "N passed, N failed".
set -o pipefail
cd "$(dirname "$0")"
PACKAGES="${NUGET_PACKAGES:-$HOME/.nuget/packages}"
dotnet build tests/refSql.Tests -nologo -v q || exit 1
OUT=$(mktemp)
mono "$PACKAGES/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/refSql.Tests/bin/Debug/net48/refSql.Tests.dll -noappdomain | tee "$OUT"
RC=$?
# "Total: 5, Errors: 0, Failed: 1, Skipped: 0" -> "4 passed, 1 failed"
grep -o "Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*" "$OUT" | tail -1 |
  awk -F'[:,] *' '{ printf "%d passed, %d failed\n", $2 - $4 - $6 - $8, $4 + $6 }'
rm -f "$OUT"
exit $RC
