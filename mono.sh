#!/usr/bin/env bash
# Installs Mono from Debian where it is missing: start.sh and test.sh run it first.
set -e
if ! command -v mono >/dev/null; then
  $( [ "$(id -u)" = 0 ] || echo sudo ) apt-get update
  $( [ "$(id -u)" = 0 ] || echo sudo ) apt-get install -y mono-devel
fi
