#!/usr/bin/env bash
# Starts a worker for the sample client "client1" against the server of scripts/start-server.sh.
# The worker is installed like a product (an artifact-named folder registered with its Deploy tool)
# in the products folder of its client, /tmp/telbezo/worker/client1, where its products land beside
# it. It runs as the Deploy stand-in's service: the stand-in starts it (run.sh of
# stubs/worker-product) at --target install, so restart, stop and a newer install act on it; its
# state is in /tmp/telbezo/worker/.deploy-standin, and this script shows the service's log. The
# worker trusts the local CA through SSL_CERT_FILE and logs in with the token start-server.sh wrote.
set -euo pipefail
ROOT=$(cd "$(dirname "$0")/.." && pwd)
RUN=/tmp/telbezo
source "$RUN/worker.env"
dotnet build "$ROOT/Telbezo.Deploy.Worker/Telbezo.Deploy.Worker.csproj" --nologo -v q
APP="$RUN/worker/client1/Telbezo.Deploy.Worker-x64-1.0.0"
LOG="$RUN/worker/.deploy-standin/logs/Telbezo.Deploy.Worker-x64.log"
mkdir -p "$RUN/worker/.deploy-standin/logs" "$APP"
[ -x "$APP/Deploy/Deploy" ] && "$APP/Deploy/Deploy" --target stop > /dev/null 2>&1 || true
cp -r "$ROOT/Telbezo.Deploy.Worker/bin/Debug/net10.0/." "$ROOT/stubs/worker-product/run.sh" "$APP/"
cd "$APP"
# The worker's settings sit beside it, so a worker it starts itself (StartWorkerCommand) has them too.
cat > appsettings.Production.json <<JSON
{ "Worker": { "Path": "$RUN/worker", "ServerAddress": "https://localhost:5001", "Token": "$WORKER_TOKEN", "Url": "http://127.0.0.1:5090" } }
JSON
export SSL_CERT_FILE="$RUN/tls/ca.pem"
touch "$LOG"
LINES=$(wc -l < "$LOG")
./Deploy/Deploy --target install > /dev/null
exec tail -n +$((LINES + 1)) -F "$LOG"
