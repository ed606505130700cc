#!/bin/bash
# Builds the SQL Server stand-in and the example, starts the stand-in and runs the example on it.
cd "$(dirname "$0")"
dotnet build stubs/SqlServerStandIn -nologo -v q || exit 1
dotnet build example -nologo -v q || exit 1
source stubs/SqlServerStandIn/start.sh
mono example/bin/Debug/net48/refSql.Example.exe
