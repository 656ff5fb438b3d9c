#!/bin/bash
# Starts and stops Swift Express's web services on 127.0.0.1: MariaDB (the SWIFT database, loaded afresh
# from db/), the SQL Server stand-in (stubs/SqlServer), fastcgi-mono-server4 and nginx.
#   bash run.sh start   build, start everything; services at http://127.0.0.1:$WEB_PORT/NAME.asmx
#   bash run.sh stop    stop what start started
#   bash run.sh test    build, start, run the tests (tests/), stop
#   bash run.sh db      start MariaDB if it is not running and load db/ afresh
set -e
cd "$(dirname "$0")"
ROOT=$PWD
RUN=$ROOT/.run
WEB_PORT=${WEB_PORT:-8091}
FCGI_PORT=${FCGI_PORT:-9091}
export TDS_PORT=${TDS_PORT:-1433}
mkdir -p "$RUN/tmp"

db() {
    if ! mysqladmin ping >/dev/null 2>&1; then
        (service mariadb start || service mysql start) >/dev/null 2>&1 || (mysqld_safe >/dev/null 2>&1 &)
        for i in $(seq 60); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
        touch "$RUN/mariadb.started"
    fi
    mysql -e "DROP DATABASE IF EXISTS SWIFT; CREATE DATABASE SWIFT CHARACTER SET utf8mb4;
        CREATE USER IF NOT EXISTS 'swift'@'localhost' IDENTIFIED BY 'swift';
        CREATE USER IF NOT EXISTS 'swift'@'127.0.0.1' IDENTIFIED BY 'swift';
        GRANT ALL ON SWIFT.* TO 'swift'@'localhost'; GRANT ALL ON SWIFT.* TO 'swift'@'127.0.0.1';"
    for f in db/*.sql; do
        [ -e "$f" ] || continue
        mysql SWIFT < "$f" || { echo "error loading $f" >&2; return 1; }
    done
}

build() {
    dotnet build web/SwiftExpressWS.csproj -nologo -v q
    dotnet build stubs/SqlServer/SqlServer.csproj -nologo -v q -o "$RUN/sqlserver"
}

wait_for() {
    for i in $(seq 120); do curl -sf -o /dev/null "$1" && return 0; sleep 1; done
    echo "no answer from $1" >&2; return 1
}

start() {
    build
    db
    nohup dotnet "$RUN/sqlserver/SqlServer.dll" >"$RUN/sqlserver.log" 2>&1 &
    echo $! > "$RUN/sqlserver.pid"
    nohup fastcgi-mono-server4 /applications=/:"$ROOT/web" /socket=tcp:127.0.0.1:$FCGI_PORT \
        >"$RUN/fastcgi.log" 2>&1 &
    echo $! > "$RUN/fastcgi.pid"
    cat > "$RUN/nginx.conf" <<CONF
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { }
http {
    access_log off;
    client_body_temp_path $RUN/tmp/body;
    fastcgi_temp_path $RUN/tmp/fastcgi;
    proxy_temp_path $RUN/tmp/proxy;
    uwsgi_temp_path $RUN/tmp/uwsgi;
    scgi_temp_path $RUN/tmp/scgi;
    server {
        listen 127.0.0.1:$WEB_PORT;
        root $ROOT/web;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
        }
    }
}
CONF
    nginx -c "$RUN/nginx.conf" -p "$RUN"
    wait_for "http://127.0.0.1:$WEB_PORT/SwiftExpressWSVehicle.asmx?wsdl"
    echo "Swift Express web services: http://127.0.0.1:$WEB_PORT/NAME.asmx"
}

stop() {
    [ -f "$RUN/nginx.pid" ] && nginx -c "$RUN/nginx.conf" -p "$RUN" -s stop 2>/dev/null || true
    for p in fastcgi sqlserver; do
        [ -f "$RUN/$p.pid" ] && kill "$(cat "$RUN/$p.pid")" 2>/dev/null || true
        rm -f "$RUN/$p.pid"
    done
    pkill -f "fastcgi-mono-server4.exe /applications=/:$ROOT/web" 2>/dev/null || true
    if [ -f "$RUN/mariadb.started" ]; then
        (service mariadb stop || mysqladmin shutdown) >/dev/null 2>&1 || true
        rm -f "$RUN/mariadb.started"
    fi
}

case "$1" in
    start) start ;;
    stop) stop ;;
    db) db ;;
    test)
        trap stop EXIT
        start
        dotnet test tests/SwiftExpress.Tests.csproj -nologo
        ;;
    *) echo "usage: bash run.sh start|stop|test|db" >&2; exit 2 ;;
esac
