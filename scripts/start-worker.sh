#!/usr/bin/env bash
# Starts a worker for the sample client "client1" against the server of scripts/start-server.sh.
# The worker runs from /tmp/telbezo/worker/app, so its products land beside it in /tmp/telbezo/worker;
# it trusts the local CA through SSL_CERT_FILE and logs in with the token start-server.sh wrote.
set -euo pipefail
ROOT=$(cd "$(dirname "$0")/.." && pwd)
RUN=/tmp/telbezo
source "$RUN/worker.env"
dotnet build "$ROOT/004_TelbezoDeployWorker/TelbezoDeploy.Worker.csproj" --nologo -v q
mkdir -p "$RUN/worker/app"
cp -r "$ROOT/004_TelbezoDeployWorker/bin/Debug/net10.0/." "$RUN/worker/app/"
cd "$RUN/worker/app"
export SSL_CERT_FILE="$RUN/tls/ca.pem"
exec dotnet Telbezo.Deploy.Worker.dll --Worker:Path="$RUN/worker" --Worker:ServerAddress=https://localhost:5001 \
  --Worker:Token="$WORKER_TOKEN" --Worker:Url=http://127.0.0.1:5090 "$@"
