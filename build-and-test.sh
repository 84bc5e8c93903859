#!/usr/bin/env bash
# Builds every project and runs the tests under Mono, with the online service stand-in running
# on http://localhost:5080 for the length of the test run.
set -euo pipefail
cd "$(dirname "$0")"

if ! command -v mono >/dev/null 2>&1; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete
fi

dotnet build ElvaRia.sln

dotnet stubs/OnlineService/bin/Debug/net10.0/OnlineService.dll --urls http://localhost:5080 > "${TMPDIR:-/tmp}/online-service.log" 2>&1 &
service_pid=$!
trap 'kill "$service_pid" 2>/dev/null || true' EXIT
for _ in $(seq 1 60); do
  if (exec 3<>/dev/tcp/127.0.0.1/5080) 2>/dev/null; then break; fi
  sleep 1
done

dotnet test ElvaRia.sln --no-build
