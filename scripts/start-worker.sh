#!/usr/bin/env bash
# Starts a worker for the sample client "client1" against the server of scripts/start-server.sh.
# The worker is installed like a product (an artifact-named folder registered with its Deploy tool)
# in the products folder of its client, /tmp/telbezo/worker/client1, where its products land beside
# it; the Deploy stand-in keeps its state in /tmp/telbezo/worker/.deploy-standin. It trusts the
# local CA through SSL_CERT_FILE and logs in with the token start-server.sh wrote.
set -euo pipefail
ROOT=$(cd "$(dirname "$0")/.." && pwd)
RUN=/tmp/telbezo
source "$RUN/worker.env"
dotnet build "$ROOT/004_TelbezoDeployWorker/TelbezoDeploy.Worker.csproj" --nologo -v q
APP="$RUN/worker/client1/Telbezo.Deploy.Worker-x64-1.0.0"
mkdir -p "$RUN/worker/.deploy-standin" "$APP"
cp -r "$ROOT/004_TelbezoDeployWorker/bin/Debug/net10.0/." "$APP/"
cd "$APP"
./Deploy/Deploy --target install > /dev/null
# The worker's settings sit beside it, so a worker it starts itself (StartWorkerCommand) has them too.
cat > appsettings.Production.json <<JSON
{ "Worker": { "Path": "$RUN/worker", "ServerAddress": "https://localhost:5001", "Token": "$WORKER_TOKEN", "Url": "http://127.0.0.1:5090" } }
JSON
export SSL_CERT_FILE="$RUN/tls/ca.pem"
exec ./Telbezo.Deploy.Worker "$@"
