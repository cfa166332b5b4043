#!/usr/bin/env bash
# Starts the program: the game-server stand-in on 127.0.0.1, then the host example against it.
# Lines typed on standard input drive the host (tap PATH, type PATH TEXT, screen, quit).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build host/Host.csproj -nologo -v:q >/dev/null
dotnet build stubs/GameServer/GameServer.csproj -nologo -v:q >/dev/null
hash=${PACKAGE_HASH:-00112233445566778899aabbccddeeff}   # the package hash the server accepts, and the host's
mkdir -p data
rm -f data/server.log
mono stubs/GameServer/bin/Debug/net48/GameServer.exe --https-port 8443 --tcp-port 9001 --udp-port 9002 \
  --cert-path data/server.cer --state-path data/state.json --new-tutorial ${NEW_TUTORIAL:-yyyyyyyyyyyy} --package-hash $hash > data/server.log 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until grep -q ready data/server.log 2>/dev/null; do sleep 0.2; done
MONO_IOMAP=all mono host/bin/Debug/net48/Host.exe --data data/client --server https://127.0.0.1:8443/ --cert data/server.cer --package-hash $hash
