#!/usr/bin/env bash
# Starts the back-end stand-in (stubs/IxviroApi) and the app in the phone stand-in (stubs/MauiHost)
# against it, the technician portal's host name mapped to it; the phone reads commands from standard
# input. Extra arguments go to MauiHost.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build stubs/MauiHost/MauiHost.csproj -v q -nologo >/dev/null
dotnet build stubs/IxviroApi/IxviroApi.csproj -v q -nologo >/dev/null
data=$(mktemp -d)
dotnet stubs/IxviroApi/bin/Debug/net10.0/IxviroApi.dll --urls http://127.0.0.1:5080 --IxviroApi:DataFolder "$data/api" >"$data/api.log" 2>&1 &
api=$!
trap 'kill $api 2>/dev/null' EXIT
until curl -s -o /dev/null http://127.0.0.1:5080/api/MobileVersion; do
  kill -0 $api 2>/dev/null || { cat "$data/api.log"; exit 1; }
  sleep 0.3
done
dotnet stubs/MauiHost/bin/Debug/net10.0/MauiHost.dll --data "$data/phone" --env Local \
  --host tech.fieldservice.example=http://127.0.0.1:5080/ "$@"
