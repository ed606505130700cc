# Sourced: starts the built SQL Server stand-in on a free port with a fresh data folder, exports
# REFSQL_SQL_SERVER (the setting the tests and the example read) and stops it when the shell exits.
STANDIN_PORT=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
STANDIN_DATA=$(mktemp -d)
mono "$(dirname "${BASH_SOURCE[0]}")/bin/Debug/net48/SqlServerStandIn.exe" "$STANDIN_PORT" "$STANDIN_DATA" > "$STANDIN_DATA.log" 2>&1 &
STANDIN_PID=$!
trap 'kill $STANDIN_PID 2>/dev/null; rm -rf "$STANDIN_DATA" "$STANDIN_DATA.log"' EXIT
for i in $(seq 1 100); do (echo > "/dev/tcp/127.0.0.1/$STANDIN_PORT") 2>/dev/null && break; sleep 0.1; done
export REFSQL_SQL_SERVER="127.0.0.1,$STANDIN_PORT"
