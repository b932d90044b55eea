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

# site NAME PORT SHM_PORT [SHM_SETTINGS]: the Service Host Manager stand-in (none without settings) and FastCGI for one copy of the web root,
# and its nginx server block (in test mode the web root is copied, so its Web.config can name its own ports).
SERVERS=""
site() {
  local web="$ROOT/src/RenriZa" fcgi; fcgi=$(free_port)
  if [ "$MODE" = test ]; then
    web="$WORK/$1"; cp -r "$ROOT/src/RenriZa" "$web"
    sed -i "s#127.0.0.1:8731/#127.0.0.1:$3/#; s#/tmp/renriza-mail#$MAIL_DIR#" "$web/Web.config"
  fi
  if [ -n "${4:-}" ]; then
    sed "s#127.0.0.1:8080/#127.0.0.1:$2/#g; s#>8080<#>$2<#" "$4" > "$WORK/$1-shm.xml"
    mono "$ROOT/stubs/ServiceHostManager/bin/Debug/net48/ServiceHostManager.exe" "$3" "$WORK/$1-shm.xml" > "$WORK/$1-shm.log" 2>&1 & PIDS+=($!)
  fi
  fastcgi-mono-server4 --applications=/:"$web" --socket=tcp:127.0.0.1:$fcgi > "$WORK/$1-fastcgi.log" 2>&1 & PIDS+=($!)
  SERVERS="$SERVERS
  server {
    listen 127.0.0.1:$2;
    root $web;
    location / {
      fastcgi_pass 127.0.0.1:$fcgi;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO \"\";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }"
}
wait_for() {
  for i in $(seq 1 120); do
    code=$(curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$1/Login.aspx" || true)
    [ "$code" = 200 ] && break; sleep 1
  done
}

PORT=8080; SHM_PORT=8731; MAIL_DIR=/tmp/renriza-mail
[ "$MODE" = test ] && { PORT=$(free_port); SHM_PORT=$(free_port); MAIL_DIR="$WORK/mail"; }
mkdir -p "$MAIL_DIR"
site web "$PORT" "$SHM_PORT" "$ROOT/stubs/ServiceHostManager/settings.xml"
# The test run adds a multi-instance site (instances Primary and Second) for the instance selection,
# and a site whose Service Host Manager is not running.
if [ "$MODE" = test ]; then
  PORT2=$(free_port); site multi "$PORT2" "$(free_port)" "$ROOT/stubs/ServiceHostManager/settings-multi.xml"
  PORT3=$(free_port); site noshm "$PORT3" "$(free_port)"
fi
cat > "$WORK/nginx.conf" <<CONF
pid $WORK/nginx.pid;
error_log $WORK/nginx-error.log;
events {}
http {
  access_log off;
  client_body_temp_path $WORK; fastcgi_temp_path $WORK; proxy_temp_path $WORK; uwsgi_temp_path $WORK; scgi_temp_path $WORK;
$SERVERS
}
CONF
nginx -c "$WORK/nginx.conf" -g 'daemon off;' & PIDS+=($!)
wait_for "$PORT"
echo "Site on http://127.0.0.1:$PORT/ (Login.aspx answered $code); e-mails land in $MAIL_DIR"

if [ "$MODE" = test ]; then
  RUNNER=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
  set +e
  wait_for "$PORT2"
  MAIL_DIR="$MAIL_DIR" MULTI_SITE_URL="http://127.0.0.1:$PORT2" NO_SHM_SITE_URL="http://127.0.0.1:$PORT3" SITE_URL="http://127.0.0.1:$PORT" SHM_URL="http://127.0.0.1:$SHM_PORT/ServiceConfiguration" mono "$RUNNER" "$ROOT/tests/RenriZa.Tests/bin/Debug/net48/RenriZa.Tests.dll" -noappdomain -parallel none | tee "$WORK/xunit.log"
  status=${PIPESTATUS[0]}
  set -e
  summary=$(grep -E "Total: [0-9]+" "$WORK/xunit.log" | tail -1)
  total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$summary"); failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$summary")
  errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$summary"); skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$summary")
  [ "$status" -ne 0 ] && { echo "--- fastcgi log"; tail -n 50 "$WORK/web-fastcgi.log" "$WORK/multi-fastcgi.log"; }
  echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
  exit "$status"
fi
wait
