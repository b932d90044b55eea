#!/usr/bin/env bash
# ./run.sh start  builds, then serves the site on http://127.0.0.1:8080 (Ctrl-C stops everything)
# ./run.sh test   builds, serves a copy of the site on free ports, runs the tests, stops everything
set -euo pipefail
ROOT="$(cd "$(dirname "$0")" && pwd)"
MODE="${1:-start}"
export MONO_IOMAP=all
WORK="$(mktemp -d)"
PIDS=()
cleanup() { for p in "${PIDS[@]}"; do kill "$p" 2>/dev/null || true; done; wait 2>/dev/null || true; rm -rf "$WORK"; }
trap cleanup EXIT
trap 'exit 130' INT TERM
free_port() { python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])'; }

dotnet build "$ROOT/RenriZa.sln" -nologo -v q -clp:ErrorsOnly

WEB="$ROOT/src/RenriZa"; PORT=8080; SHM_PORT=8731; FCGI_PORT=$(free_port); MAIL_DIR=/tmp/renriza-mail
if [ "$MODE" = test ]; then
  PORT=$(free_port); SHM_PORT=$(free_port); MAIL_DIR="$WORK/mail"
  cp -r "$WEB" "$WORK/web"; WEB="$WORK/web"
  sed -i "s#127.0.0.1:8731/#127.0.0.1:$SHM_PORT/#; s#/tmp/renriza-mail#$MAIL_DIR#" "$WEB/Web.config"
fi
mkdir -p "$MAIL_DIR"
sed "s#127.0.0.1:8080/#127.0.0.1:$PORT/#g" "$ROOT/stubs/ServiceHostManager/settings.xml" > "$WORK/shm-settings.xml"
mono "$ROOT/stubs/ServiceHostManager/bin/Debug/net48/ServiceHostManager.exe" "$SHM_PORT" "$WORK/shm-settings.xml" > "$WORK/shm.log" 2>&1 & PIDS+=($!)
fastcgi-mono-server4 --applications=/:"$WEB" --socket=tcp:127.0.0.1:$FCGI_PORT > "$WORK/fastcgi.log" 2>&1 & PIDS+=($!)
cat > "$WORK/nginx.conf" <<CONF
pid $WORK/nginx.pid;
error_log $WORK/nginx-error.log;
events {}
http {
  access_log off;
  client_body_temp_path $WORK; fastcgi_temp_path $WORK; proxy_temp_path $WORK; uwsgi_temp_path $WORK; scgi_temp_path $WORK;
  server {
    listen 127.0.0.1:$PORT;
    root $WEB;
    location / {
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
nginx -c "$WORK/nginx.conf" -g 'daemon off;' & PIDS+=($!)
for i in $(seq 1 120); do
  code=$(curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$PORT/Login.aspx" || true)
  [ "$code" = 200 ] && break; sleep 1
done
echo "Site on http://127.0.0.1:$PORT/ (Login.aspx answered $code); e-mails land in $MAIL_DIR"

if [ "$MODE" = test ]; then
  RUNNER=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
  set +e
  MAIL_DIR="$MAIL_DIR" SITE_URL="http://127.0.0.1:$PORT" SHM_URL="http://127.0.0.1:$SHM_PORT/ServiceConfiguration" mono "$RUNNER" "$ROOT/tests/RenriZa.Tests/bin/Debug/net48/RenriZa.Tests.dll" -noappdomain | tee "$WORK/xunit.log"
  status=${PIPESTATUS[0]}
  set -e
  summary=$(grep -E "Total: [0-9]+" "$WORK/xunit.log" | tail -1)
  total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$summary"); failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$summary")
  errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$summary"); skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$summary")
  [ "$status" -ne 0 ] && { echo "--- fastcgi log"; tail -50 "$WORK/fastcgi.log"; }
  echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
  exit "$status"
fi
wait
