#!/usr/bin/env bash
# Starts the site's server and the socket relay (stand-ins), then the exhibition editor in the Player,
# which takes its commands on standard input. Usage: stubs/start-editor.sh [page argument] [Player options]
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
bin=bin/Debug/net10.0
port=${PORT:-5000}
for p in Player ExhibitionServer SocketRelay; do dotnet build "$here/$p" -nologo -v q > /dev/null; done
dotnet "$here/ExhibitionServer/$bin/ExhibitionServer.dll" --urls "http://127.0.0.1:$port" --data "$here/ExhibitionServer/data" --web "$here/Player/web" > /dev/null &
server=$!
dotnet "$here/SocketRelay/$bin/SocketRelay.dll" > /dev/null &
relay=$!
trap 'kill $server $relay 2> /dev/null' EXIT
until curl -s "http://127.0.0.1:$port/exhibition/load/none" > /dev/null; do sleep 0.2; done
cd "$here/Player/web"
dotnet "../$bin/Player.dll" --site "http://127.0.0.1:$port" --arg "${1:-exhibition/edit/demo}" "${@:2}"
