#!/bin/bash
# Builds the ERP site and serves it on http://127.0.0.1:$SITE_PORT/ through nginx and
# fastcgi-mono-server4; the database and the SQL Server stand-in are started first.
set -eu
cd "$(dirname "$0")/.."
SITE_PORT=${SITE_PORT:-8080}
FASTCGI_PORT=${FASTCGI_PORT:-9000}
SITE=$PWD/004_renrato/src/renrato
bash scripts/start-db.sh
dotnet build "$SITE/renrato.csproj" -v q -nologo >/dev/null
if ! (exec 3<>/dev/tcp/127.0.0.1/$FASTCGI_PORT) 2>/dev/null; then
  MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:$FASTCGI_PORT >/tmp/renrato-fastcgi.log 2>&1 &
  for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/$FASTCGI_PORT) 2>/dev/null && break; sleep 0.2; done
fi
sed -e "s#@SITE@#$SITE#" -e "s#@PORT@#$SITE_PORT#" -e "s#@FASTCGI@#$FASTCGI_PORT#" 004_renrato/host/nginx.conf > /tmp/renrato-nginx.conf
if [ -f /tmp/renrato-nginx.pid ] && kill -0 "$(cat /tmp/renrato-nginx.pid)" 2>/dev/null; then nginx -c /tmp/renrato-nginx.conf -s reload; else nginx -c /tmp/renrato-nginx.conf; fi
echo "ERP site on http://127.0.0.1:$SITE_PORT/"
