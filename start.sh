#!/usr/bin/env bash
# Starts NetTG on 127.0.0.1: builds when needed, makes the sample test file when it is missing,
# and serves the web root with fastcgi-mono-server4 behind nginx until it is stopped.
# Usage: ./start.sh [PORT] [WEBROOT]   (or PORT= and WEBROOT= in the environment)
set -eu
here="$(cd "$(dirname "$0")" && pwd)"
port="${1:-${PORT:-8080}}"
root="$(cd "${2:-${WEBROOT:-$here/src}}" && pwd)"

dll="$here/src/bin/NetTG.dll"
if [ ! -f "$dll" ] || [ -n "$(find "$here/src" "$here/stubs" -name '*.cs' -newer "$dll")" ]; then
    dotnet build "$here/src/NetTG.csproj" -nologo -v q
fi
[ -f "$root/App_Data/wintg.mdb" ] || sqlite3 "$root/App_Data/wintg.mdb" < "$root/App_Data/wintg.sql"

run="$(mktemp -d -t nettg-run.XXXXXX)"
sed -e "s|@PORT@|$port|g" -e "s|@ROOT@|$root|g" -e "s|@RUN@|$run|g" "$here/nginx.conf" > "$run/nginx.conf"
export MONO_IOMAP=all
fastcgi-mono-server4 /applications=/:"$root" /socket=unix:"$run/fcgi.sock" &
fcgi=$!
nginx -p "$run" -c "$run/nginx.conf" &
web=$!
trap 'kill $fcgi $web 2>/dev/null; wait; rm -rf "$run"' EXIT
trap 'exit 0' INT TERM
echo "NetTG serves $root at http://127.0.0.1:$port/"
wait
