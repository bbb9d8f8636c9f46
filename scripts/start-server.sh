#!/usr/bin/env bash
# Starts the server (https://localhost:5001) with its local stand-ins, all under /tmp/telbezo:
# the Vault stand-in (127.0.0.1:8200), moto_server for S3 (127.0.0.1:5000, bucket "deploy"),
# a bare git repository of stubs/config, a NuGet folder feed with the sample product packages and
# the worker package, and a local CA with a localhost certificate (as root also in the system
# trust store). Writes /tmp/telbezo/worker.env for scripts/start-worker.sh.
set -euo pipefail
ROOT=$(cd "$(dirname "$0")/.." && pwd)
RUN=/tmp/telbezo
VAULT=http://127.0.0.1:8200
# The stand-ins of an earlier start end by the process ids it recorded
for f in "$RUN"/pids/*.pid; do [ -f "$f" ] && kill "$(cat "$f")" 2>/dev/null || true; done
rm -rf "$RUN/tls" "$RUN/packages" "$RUN/gitrepos" "$RUN/feed" "$RUN/deploy-config.git" "$RUN/deploy-config"
mkdir -p "$RUN"/{tls,logs,packages,temp,gitrepos,feed,pids}

dotnet build "$ROOT/TelbezoDeploy.slnx" --nologo -v q

# TLS: a local CA and a localhost server certificate
cd "$RUN/tls"
openssl req -x509 -newkey rsa:2048 -nodes -keyout ca.key -out ca.pem -days 30 -subj "/CN=Telbezo Local CA" 2>/dev/null
openssl req -newkey rsa:2048 -nodes -keyout server.key -out server.csr -subj "/CN=localhost" 2>/dev/null
printf "subjectAltName=DNS:localhost,IP:127.0.0.1\nbasicConstraints=CA:FALSE\nextendedKeyUsage=serverAuth\n" > ext.cnf
openssl x509 -req -in server.csr -CA ca.pem -CAkey ca.key -CAcreateserial -out server.pem -days 30 -extfile ext.cnf 2>/dev/null
openssl pkcs12 -export -in server.pem -inkey server.key -out server.pfx -passout pass: 2>/dev/null
# As root, the CA goes into the system trust store too, for the workers that run through sudo
if [ "$(id -u)" = 0 ]; then
  cp ca.pem /usr/local/share/ca-certificates/telbezo-local-ca.crt && update-ca-certificates >/dev/null 2>&1
fi

# Vault stand-in and S3 (moto)
nohup dotnet "$ROOT/stubs/VaultStub/bin/Debug/net10.0/VaultStub.dll" --RootToken dev-root --urls "$VAULT" > "$RUN/logs/vault.log" 2>&1 &
echo $! > "$RUN/pids/vault.pid"
nohup moto_server -H 127.0.0.1 -p 5000 > "$RUN/logs/moto.log" 2>&1 &
echo $! > "$RUN/pids/moto.pid"
for _ in $(seq 60); do curl -sf -H "X-Vault-Token: dev-root" "$VAULT/v1/sys/auth" >/dev/null && curl -sf http://127.0.0.1:5000 >/dev/null && break; sleep 0.5; done
AWS_ACCESS_KEY_ID=testing AWS_SECRET_ACCESS_KEY=testing AWS_DEFAULT_REGION=us-east-1 \
  aws --endpoint-url http://127.0.0.1:5000 s3 mb s3://deploy >/dev/null
# Sample Velopack feed and asset (stubs/velopack) for the worker's /worker/vpk endpoints, as VpkProduct.Care
for f in "$ROOT"/stubs/velopack/releases.*.json "$ROOT"/stubs/velopack/*.nupkg; do
  AWS_ACCESS_KEY_ID=testing AWS_SECRET_ACCESS_KEY=testing AWS_DEFAULT_REGION=us-east-1 \
    aws --endpoint-url http://127.0.0.1:5000 s3 cp "$f" "s3://deploy/Care/$(basename "$f")" >/dev/null
done

# The sample client in Vault: entity, AppRole, secrets, and a first token for the worker
json() { python3 -c "import json,sys; d=json.load(sys.stdin); print(eval('d'+sys.argv[1]))" "$1"; }
v() { curl -sf -H "X-Vault-Token: dev-root" "$@"; }
C=client1
v -X POST -d "{\"name\":\"$C\"}" $VAULT/v1/identity/entity >/dev/null
ENTITY_ID=$(v $VAULT/v1/identity/entity/name/$C | json "['data']['id']")
v -X POST -d '{"policies":["deployment-client-policy"]}' $VAULT/v1/auth/approle/role/$C-role >/dev/null
ROLE_ID=$(v $VAULT/v1/auth/approle/role/$C-role/role-id | json "['data']['role_id']")
SECRET_ID=$(v -X POST $VAULT/v1/auth/approle/role/$C-role/secret-id | json "['data']['secret_id']")
ACCESSOR=$(v $VAULT/v1/sys/auth | json "['approle/']['accessor']")
v -X POST -d "{\"name\":\"$ROLE_ID\",\"canonical_id\":\"$ENTITY_ID\",\"mount_accessor\":\"$ACCESSOR\"}" $VAULT/v1/identity/entity-alias >/dev/null
v -X POST -d '{"data":{"ApiKey":"sample-api-key"}}' $VAULT/v1/deploy/data/$C >/dev/null
TOKEN=$(curl -sf -X POST -d "{\"role_id\":\"$ROLE_ID\",\"secret_id\":\"$SECRET_ID\"}" $VAULT/v1/auth/approle/login | json "['auth']['client_token']")
echo "WORKER_TOKEN=$TOKEN" > "$RUN/worker.env"

# The deploy configuration as a git repository (edit $RUN/deploy-config, commit, push, POST /webhook)
git init -q --bare -b main "$RUN/deploy-config.git"
git clone -q "$RUN/deploy-config.git" "$RUN/deploy-config" 2>/dev/null
cp -r "$ROOT/stubs/config/." "$RUN/deploy-config/"
git -C "$RUN/deploy-config" add -A
git -C "$RUN/deploy-config" -c user.name=deploy -c user.email=deploy@localhost commit -qm "sample configuration"
git -C "$RUN/deploy-config" push -q origin main

# The NuGet folder feed with the sample products (sample-x64 in SAMPLE_VERSION, default 1.0.0) and
# the worker product: the built worker with its Deploy tool, and stubs/worker-product over it
python3 - "$ROOT" "$RUN/feed" "${SAMPLE_VERSION:-1.0.0}" <<'PY'
import os, sys, zipfile
root, feed, sample_version = sys.argv[1:4]
def files(folder):  # name in the package -> path
  return {os.path.relpath(os.path.join(d, n), folder): os.path.join(d, n) for d, _, ns in os.walk(folder) for n in ns}
sample = files(os.path.join(root, "stubs/sample-product")) | {"Deploy/Deploy": os.path.join(root, "stubs/Deploy/Deploy")}
worker = files(os.path.join(root, "Telbezo.Deploy.Worker/bin/Debug/net10.0")) | files(os.path.join(root, "stubs/worker-product"))
for pid, version, content in (("sample-x64", sample_version, sample), ("webapp-x64", "1.0.0", sample), ("traefik-x64", "1.0.0", sample),
                              ("Telbezo.Deploy.Worker-x64", "1.0.0", worker)):
  nuspec = f'<?xml version="1.0"?><package><metadata><id>{pid}</id><version>{version}</version><authors>sample</authors><description>Sample product</description></metadata></package>'
  with zipfile.ZipFile(os.path.join(feed, f"{pid}.{version}.nupkg"), "w") as z:
    z.writestr(f"{pid}.nuspec", nuspec)
    for name, path in content.items():
      z.write(path, name)
PY

cd "$ROOT/Telbezo.Deploy"
exec dotnet bin/Debug/net10.0/Telbezo.Deploy.dll
