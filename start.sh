#!/usr/bin/env bash
# Starts the game server stand-in and the host together. The host reads its typed commands from
# stdin; the client's log goes to run/client.log and the server's to run/server.log.
# Usage: ./start.sh [persistentDataFolder]   (default run/persistent; reuse it to play on)
set -e
cd "$(dirname "$0")"
dotnet build -nologo -v q Swordman.slnx >/dev/null
mkdir -p run
mono stubs/Server/bin/Debug/net48/Server.exe >run/server.log 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
sleep 1
mono examples/Host/bin/Debug/net48/Host.exe "${1:-run/persistent}" 2>>run/client.log
