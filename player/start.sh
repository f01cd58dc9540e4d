#!/usr/bin/env bash
# Starts the Driver on the engine stand-in with sample data: builds, makes the data, serves the update
# server's files on a free port of 127.0.0.1 (requests logged in $WORK/server.log), writes the dev file and runs player/.
#   bash player/start.sh [--no-server] [--loaddll] [--no-update] [--sdk RESULT]
# The persistent data stays in $WORK (default /tmp/unity-client-run) between runs.
set -euo pipefail
cd "$(dirname "$0")/.."
WORK=${WORK:-/tmp/unity-client-run}
SERVE=1
if [ "${1:-}" = "--no-server" ]; then SERVE=0; shift; fi
dotnet build player/Player.csproj -c Release -v q -nologo
BIN=player/bin/Release/net10.0
python3 stubs/make_sample_data.py "$BIN/Assembly-CSharp.dll" "$WORK" 1.0 v1
PORT=$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
if [ $SERVE = 1 ]; then
    python3 -m http.server "$PORT" --bind 127.0.0.1 --directory "$WORK/server" >"$WORK/server.log" 2>&1 &
    SERVER=$!
    trap 'kill $SERVER' EXIT
    for _ in $(seq 50); do (echo > /dev/tcp/127.0.0.1/$PORT) 2>/dev/null && break; sleep 0.1; done
fi
mkdir -p "$WORK/persistent"
echo "{\"updateroot\": \"http://127.0.0.1:$PORT\"}" > "$WORK/persistent/dev"
dotnet "$BIN/player.dll" "$WORK/persistent" "$WORK/StreamingAssets" 1.0 "$@"
