#!/usr/bin/env bash
# Builds the launcher and its stand-ins, starts the LB stand-in on this machine and then the launcher
# (WW, or MU when the first argument is MU) from the build folder, which is its run folder.
set -e
cd "$(dirname "$0")/../src"
dotnet build -nologo -v q
cd bin/Debug
mono LBServer.exe >> LBServer.log 2>&1 &
LB=$!
trap 'kill $LB 2>/dev/null' EXIT
sleep 1
MONO_IOMAP=all mono OLTLauncher.exe "$@"
