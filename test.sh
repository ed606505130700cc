#!/bin/bash
# Builds src/, the SQL Server stand-in, the example and the tests, starts the stand-in on a free port with a
# fresh data folder, runs the tests under Mono and stops it; the last line is "N passed, N failed".
set -o pipefail
cd "$(dirname "$0")"
PACKAGES="${NUGET_PACKAGES:-$HOME/.nuget/packages}"
dotnet build stubs/SqlServerStandIn -nologo -v q || exit 1
dotnet build example -nologo -v q || exit 1
dotnet build tests/refSql.Tests -nologo -v q || exit 1
source stubs/SqlServerStandIn/start.sh
OUT=$(mktemp)
mono "$PACKAGES/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/refSql.Tests/bin/Debug/net48/refSql.Tests.dll -noappdomain | tee "$OUT"
RC=$?
# "Total: 5, Errors: 0, Failed: 1, Skipped: 0" -> "4 passed, 1 failed"
grep -o "Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*" "$OUT" | tail -1 |
  awk -F'[:,] *' '{ printf "%d passed, %d failed\n", $2 - $4 - $6 - $8, $4 + $6 }'
rm -f "$OUT"
exit $RC
