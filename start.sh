#!/usr/bin/env bash
# 启动网站：SQL Server 的替身 stubs/tds.py（先执行架构，再执行参数中给出的 SQL 文件）、
# src/ 上的 fastcgi-mono-server4，以及前面的 nginx（http://127.0.0.1:8080/）；结束时三者一同停止。
# 用法: ./start.sh [数据.sql ...]
cd "$(dirname "$0")" || exit 1
run=$(mktemp -d)
trap 'exit' INT TERM
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$run"' EXIT
python3 stubs/tds.py src/App_Data/YX.sql "$@" &
fastcgi-mono-server4 /applications=/:src /socket=tcp:127.0.0.1:9000 &
cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log stderr;
events {}
http {
    access_log off;
    client_body_temp_path $run/body;
    fastcgi_temp_path $run/fastcgi;
    proxy_temp_path $run/proxy;
    uwsgi_temp_path $run/uwsgi;
    scgi_temp_path $run/scgi;
    server {
        listen 127.0.0.1:8080;
        root $PWD/src;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
CONF
nginx -p "$run" -e stderr -c "$run/nginx.conf" &
wait
