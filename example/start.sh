#!/usr/bin/env bash
# Serves the example site at http://127.0.0.1:$PORT/ (8080 unless PORT says another): Mono's
# ASP.NET FastCGI server on 127.0.0.1:$FASTCGI_PORT (9000) behind nginx. Installs what it needs
# from Debian when missing, builds the assembly into the site's bin/, and stops both servers
# when it is stopped.
set -euo pipefail
site=$(cd "$(dirname "$0")" && pwd)
PORT=${PORT:-8080}
FASTCGI_PORT=${FASTCGI_PORT:-9000}

if ! dpkg -s mono-complete libgdiplus mono-fastcgi-server4 nginx-light >/dev/null 2>&1; then
	apt-get update
	DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete libgdiplus mono-fastcgi-server4 nginx-light
fi
dotnet build "$site/../src/BotVerify.csproj" -c Release -o "$site/bin"

run=$(mktemp -d)
sed -e "s|@PORT@|$PORT|; s|@FASTCGI_PORT@|$FASTCGI_PORT|; s|@SITE@|$site|; s|@RUN@|$run|" "$site/nginx.conf" > "$run/nginx.conf"
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$run"' EXIT
trap 'exit 0' INT TERM
fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:"$FASTCGI_PORT" &
nginx -p "$run" -c "$run/nginx.conf" -g "daemon off;" &
echo "Serving http://127.0.0.1:$PORT/"
wait
