#!/usr/bin/env bash
# Starts the stand-in servers and the resource server on 127.0.0.1, runs the Player, stops them all.
# Usage: ./start.sh [seconds]   (default 60; the Player stops earlier when the app quits)
set -euo pipefail
cd "$(dirname "$0")"
here=$(pwd)
VERSION_PORT=${VERSION_PORT:-8688}
GAME_PORT=${GAME_PORT:-9000}
HTTP_PORT=${HTTP_PORT:-8000}
BIG_VERSION=${BIG_VERSION:-1}
PERSISTENT=${PERSISTENT:-$here/persistent}

dotnet build stubs/Servers -v q -nologo >/dev/null
dotnet build Player -v q -nologo >/dev/null
dotnet stubs/Servers/bin/Debug/net10.0/Servers.dll --root "$here/UpdateServer" --version-port "$VERSION_PORT" \
    --big-version "$BIG_VERSION" --game-port "$GAME_PORT" &
servers=$!
python3 -m http.server "$HTTP_PORT" --bind 127.0.0.1 --directory "$here/UpdateServer" >/dev/null 2>&1 &
http=$!
trap 'kill $servers $http 2>/dev/null || true' EXIT
sleep 1
dotnet Player/bin/Debug/net10.0/Player.dll --root "$here" --persistent "$PERSISTENT" \
    --version-server "127.0.0.1:$VERSION_PORT" --resource-url "http://127.0.0.1:$HTTP_PORT/" --time-limit "${1:-60}"
