#!/usr/bin/env bash
# Builds and runs the example of the three Valdenor libraries under Mono, starting the SQL Server
# stand-in (stubs/sqlserver) on 127.0.0.1:14330 unless something already answers there.
set -e
cd "$(dirname "$0")/../.."
dotnet build examples/ValdenorExemplo/ValdenorExemplo.csproj -nologo -v q >/dev/null
if ! (exec 3<>/dev/tcp/127.0.0.1/14330) 2>/dev/null; then
  python3 stubs/sqlserver/servidor.py 14330 >> examples/ValdenorExemplo/bin/sqlserver.log 2>&1 &
  servidor=$!
  trap 'kill $servidor' EXIT
  for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/14330) 2>/dev/null && break; sleep 0.1; done
fi
mono examples/ValdenorExemplo/bin/Debug/net48/ValdenorExemplo.exe
