#!/usr/bin/env bash
# Starts the game server stand-in (unless it already runs) and the host. The host reads its typed
# commands from stdin; the client's log goes to run/client.log, the server's to run/server.log.
# The stand-in keeps its accounts in memory, so it stays up after the host quits: a second launch
# plays on with the same account. Stop it with: kill $(cat run/server.pid)
# Usage: ./start.sh [persistentDataFolder]   (default run/persistent; reuse it to play on)
set -e
cd "$(dirname "$0")"
dotnet build -nologo -v q Swordman.slnx >/dev/null
mkdir -p run
if ! { [ -f run/server.pid ] && kill -0 "$(cat run/server.pid)" 2>/dev/null; }; then
    nohup mono stubs/Server/bin/Debug/net48/Server.exe >run/server.log 2>&1 &
    echo $! >run/server.pid
    sleep 1
fi
mono examples/Host/bin/Debug/net48/Host.exe "${1:-run/persistent}" 2>>run/client.log
