#!/usr/bin/env bash
# Installs Mono where it is missing, builds MixTube, starts the stand-in server and runs the player: type its commands (README).
set -e
cd "$(dirname "$0")"
./mono.sh </dev/null >&2
dotnet build player/Player.csproj -v q -nologo >&2
coproc SERVER { exec python3 stubs/servers.py; }
trap 'kill $SERVER_PID' EXIT
read -r proxy <&"${SERVER[0]}"
UNITY_WWW_PROXY="$proxy" mono player/bin/Debug/net48/Player.exe 2>>"${MIXTUBE_LOG:-/dev/null}"
