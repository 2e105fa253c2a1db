#!/usr/bin/env bash
# Starts the display client in the Player; it connects to the socket relay that start-editor.sh runs.
# Usage: stubs/start-display.sh [Player options]
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
dotnet build "$here/Player" -nologo -v q > /dev/null
cd "$here/Player/web"
dotnet ../bin/Debug/net10.0/Player.dll --scene display "$@"
