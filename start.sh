#!/bin/bash
# Serves ROOT (default src/) with fastcgi-mono-server4 behind nginx on 127.0.0.1:PORT (default 8080),
# the Mono server on PORT+1. The PIDs of both go to RUN/pids (default .run/pids).
set -e
cd "$(dirname "$0")"
ROOT=$(realpath "${ROOT:-src}") PORT=${PORT:-8080} RUN=$(realpath -m "${RUN:-.run}")
PKGS="mono-devel mono-fastcgi-server4 libmono-sqlite4.0-cil nginx-light locales sqlite3 curl"
dpkg -s $PKGS >/dev/null 2>&1 || { apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y $PKGS; }
# The page's home host reads uploads with Encoding.Default = GBK
locale -a | grep -qi '^zh_CN.gbk$' || localedef -i zh_CN -f GBK zh_CN.GBK
[ -f "$ROOT/App_Data/mail.db" ] || sqlite3 "$ROOT/App_Data/mail.db" < "$ROOT/App_Data/schema.sql"
mkdir -p "$RUN"
cat > "$RUN/nginx.conf" <<CONF
daemon off; user root; pid $RUN/nginx.pid; error_log $RUN/error.log;
events {}
http {
  access_log off; client_max_body_size 20m; client_body_temp_path $RUN/body; fastcgi_temp_path $RUN/fastcgi;
  server {
    listen 127.0.0.1:$PORT; root $ROOT;
    location / {
      include /etc/nginx/fastcgi_params; fastcgi_buffering off; fastcgi_pass 127.0.0.1:$((PORT + 1));
      fastcgi_param PATH_INFO ""; fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
LANG=zh_CN.GBK LC_ALL=zh_CN.GBK fastcgi-mono-server4 /applications=/:"$ROOT" /socket=tcp:127.0.0.1:$((PORT + 1)) > "$RUN/mono.log" 2>&1 &
echo $! > "$RUN/pids"
nginx -e "$RUN/error.log" -c "$RUN/nginx.conf" -p "$RUN" &
echo $! >> "$RUN/pids"
# The first request compiles the site
for i in $(seq 120); do curl -sf -o /dev/null "http://127.0.0.1:$PORT/Login.aspx" && break; sleep 1; done
echo "Mail list: http://127.0.0.1:$PORT/manage/Mail.aspx (sign in: admin / admin888); stop: kill \$(cat $RUN/pids)"
