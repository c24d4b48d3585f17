#!/usr/bin/env bash
# ./run.sh test: builds the program, the SQL Server stand-in and the tests, starts the stand-in on its
# own port with a fresh database file, runs the tests under mono and xvfb-run, then stops the stand-in.
# ./run.sh start: builds the program and the stand-in, starts the stand-in on 127.0.0.1,1433 with the
# database file daroo.db, then the program (under xvfb-run where there is no display).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Daroo.csproj
dotnet build stubs/SqlServerStandIn
if [ "${1:-}" = test ]
then
    port=14330
    database=tests/bin/test.db
    rm -f "$database"
    dotnet build tests
else
    port=1433
    database=daroo.db
fi
dotnet stubs/SqlServerStandIn/bin/Debug/net10.0/SqlServerStandIn.dll "$port" "$database" &
standin=$!
trap 'kill $standin' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do kill -0 $standin; sleep 0.2; done
if [ "${1:-}" = test ]
then
    packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
    xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/Daroo.Tests.dll -parallel none
elif [ -n "${DISPLAY:-}" ]
then
    mono bin/Debug/net48/Daroo.exe
else
    xvfb-run -a mono bin/Debug/net48/Daroo.exe
fi
