#!/bin/sh
# IIS stand-in for the web apps: Mono's FastCGI server behind nginx on 127.0.0.1.
#   serve.sh APPDIR PORT   start in the background, return once the app answers on PORT
#   serve.sh stop PORT     stop both processes
# The FastCGI server listens on 127.0.0.1:PORT+10000; pids and logs go to ${TMPDIR:-/tmp}/webhost-PORT.
if [ "$1" = stop ]; then
    tmp=${TMPDIR:-/tmp}/webhost-$2
    kill $(cat "$tmp/pids") 2>/dev/null
    rm -f "$tmp/pids"
    exit 0
fi
root=$(cd "$1" && pwd) || exit 1
port=$2 fcgi=$(($2 + 10000)) tmp=${TMPDIR:-/tmp}/webhost-$2
mkdir -p "$tmp"
sed -e "s|@TMP@|$tmp|g" -e "s|@PORT@|$port|g" -e "s|@FCGI@|$fcgi|g" -e "s|@ROOT@|$root|g" \
    "$(dirname "$0")/nginx.conf.in" > "$tmp/nginx.conf"
(cd "$root" && exec mono /usr/lib/mono/4.5/fastcgi-mono-server4.exe /applications=/:. \
    /socket=tcp:127.0.0.1:$fcgi > "$tmp/mono.log" 2>&1) &
echo $! > "$tmp/pids"
nginx -e "$tmp/error.log" -c "$tmp/nginx.conf" > "$tmp/nginx.log" 2>&1 &
echo $! >> "$tmp/pids"
# Wait until nginx answers with something other than "bad gateway" (the first hit also warms the app).
for i in $(seq 90); do
    case $(curl -s -o /dev/null -m 60 -w '%{http_code}' "http://127.0.0.1:$port/") in
        000|502|504) sleep 1 ;;
        *) exit 0 ;;
    esac
done
echo "webhost: no answer on port $port, see $tmp" >&2
"$0" stop "$port"
exit 1
