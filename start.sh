#!/usr/bin/env bash
# Starts the backend stand-in, then the Device (the phone's screen and touch) on the app.
set -euo pipefail
cd "$(dirname "$0")"
PORT="${PORT:-5080}"
export API_BASE_URL="http://127.0.0.1:$PORT/api/"
dotnet build stubs/Device/Device.csproj -v q -nologo >/dev/null
dotnet build stubs/Server/Server.csproj -v q -nologo >/dev/null
dotnet stubs/Server/bin/Debug/net10.0/Server.dll --urls "http://127.0.0.1:$PORT" > "${SERVER_LOG:-/tmp/student-server.log}" 2>&1 &
SERVER=$!
trap 'kill $SERVER 2>/dev/null' EXIT
for _ in $(seq 50); do curl -s "http://127.0.0.1:$PORT/api/time" >/dev/null && break; sleep 0.2; done
dotnet stubs/Device/bin/Debug/net10.0/Device.dll
