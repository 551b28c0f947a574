#!/usr/bin/env bash
# Starts EldaRa under Mono: builds it if needed and starts the back-office stand-in
# (stubs/backoffice) on localhost:44336 unless something already answers there.
set -e
cd "$(dirname "$0")"
dotnet build EldaRa/EldaRa.csproj -nologo -v q >/dev/null
if ! (exec 3<>/dev/tcp/127.0.0.1/44336) 2>/dev/null; then
  python3 stubs/backoffice/servidor.py 44336 >> backoffice.log 2>&1 &
  sleep 1
fi
export MONO_IOMAP=all
if [ -n "${DISPLAY:-}" ]; then exec mono EldaRa/bin/Debug/net48/EldaRa.exe
else exec xvfb-run -a mono EldaRa/bin/Debug/net48/EldaRa.exe; fi
