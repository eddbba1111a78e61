#!/usr/bin/env bash
# Installs Mono where it is missing, builds, starts the stand-in server, runs the tests, stops it.
set -e
cd "$(dirname "$0")"
./mono.sh
dotnet build tests/Tests.csproj -nologo -v q
store=$(mktemp -d)
coproc SERVER { MIXTUBE_SERVER_FILE="$store/server.json" exec python3 stubs/servers.py; }
trap 'kill $SERVER_PID; rm -rf "$store"' EXIT
read -r proxy <&"${SERVER[0]}"
UNITY_WWW_PROXY="$proxy" dotnet test tests/Tests.csproj --no-build -nologo "$@"
