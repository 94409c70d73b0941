#!/bin/bash
# Builds, starts the SQL Server stand-in (stubs/SqlServer) on port 1433 with the schema when it
# isn't running, then runs MessageCenter under Mono from its own folder.
cd "$(dirname "$0")"
dotnet build MessageCenter.sln || exit 1
up() { (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null; }
if ! up; then
  dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll --port 1433 --db messagecenter.db --init src/MessageCenter/MessageCenter.sql &
  for i in $(seq 100); do up && break; sleep 0.2; done
fi
cd src/MessageCenter/bin/Debug/net48 && exec mono MessageCenter.exe
