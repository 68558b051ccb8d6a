#!/usr/bin/env bash
# Builds the page, starts it with its stand-ins (start.sh), runs the tests against it and stops it.
cd "$(dirname "$0")"
./start.sh || { ./start.sh stop; exit 1; }
dotnet test tests/Tests.csproj
rc=$?
./start.sh stop
exit $rc
