#!/usr/bin/env bash
# Builds the page and starts everything it needs on this machine: the SQL Server stand-in, the
# Mono FastCGI server and nginx in front of it. "./start.sh stop" stops them again.
set -e
cd "$(dirname "$0")"
ROOT=$PWD
RUN=$ROOT/.run
PORT=${PORT:-8088}
FASTCGI_PORT=${FASTCGI_PORT:-9123}
SQL_PORT=$(grep -o '127.0.0.1,[0-9]*' Web.config | cut -d, -f2)

stop() {
    for pid in "$RUN"/*.pid; do
        [ -f "$pid" ] && kill "$(cat "$pid")" 2>/dev/null || true
        rm -f "$pid"
    done
}
stop
[ "$1" = stop ] && exit 0

dotnet build -v q -nologo src/PortfolioPerformanceCommCurrency.csproj
dotnet build -v q -nologo stubs/SqlServer/SqlServer.csproj -o "$RUN/sqlserver"
mkdir -p "$RUN/nginx"

dotnet "$RUN/sqlserver/SqlServer.dll" "$SQL_PORT" > "$RUN/sqlserver.log" 2>&1 &
echo $! > "$RUN/sqlserver.pid"
export MONO_IOMAP=all
fastcgi-mono-server4 --applications=/:"$ROOT" --socket=tcp:127.0.0.1:$FASTCGI_PORT > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
cat > "$RUN/nginx.conf" <<CONF
daemon off;
pid $RUN/nginx/nginx.pid;
error_log $RUN/nginx/error.log;
events {}
http {
    access_log off;
    client_body_temp_path $RUN/nginx/body;
    fastcgi_temp_path $RUN/nginx/fastcgi;
    proxy_temp_path $RUN/nginx/proxy;
    scgi_temp_path $RUN/nginx/scgi;
    uwsgi_temp_path $RUN/nginx/uwsgi;
    server {
        listen 127.0.0.1:$PORT;
        root $ROOT;
        location / {
            fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
        }
    }
}
CONF
nginx -c "$RUN/nginx.conf" > "$RUN/nginx.log" 2>&1 &
echo $! > "$RUN/nginx.pid"

# The first request compiles the markup, which takes a few seconds.
for i in $(seq 1 60); do
    if curl -sf -o /dev/null "http://127.0.0.1:$PORT/src/PortfolioPerformanceCommCurrency.aspx"; then
        echo "Open http://127.0.0.1:$PORT/stubs/Login.aspx (signs in and opens the report)"
        exit 0
    fi
    sleep 1
done
echo "The page did not answer; see $RUN/*.log" >&2
exit 1
