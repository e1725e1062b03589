#!/usr/bin/env bash
# Starts the web side on this machine after a build (see README.md): the RTM stand-in with a working
# copy of its sample project, fastcgi-mono-server4 with the sites, and nginx on 127.0.0.1:8080 in
# front of them. Everything runs in the foreground from the run folder; Ctrl-C stops it all.
#
# Environment (optional): RUN_DIR (default /tmp/nordemex-run), HTTP_PORT (8080), FCGI_PORT (9000),
# RTM_PORT (10777), GEN_PORT (10779). Delete the run folder to start again from the sample project.
set -euo pipefail
ROOT=$(cd "$(dirname "$0")" && pwd)
RUN=$(mkdir -p "${RUN_DIR:-/tmp/nordemex-run}" && cd "${RUN_DIR:-/tmp/nordemex-run}" && pwd)
HTTP_PORT=${HTTP_PORT:-8080}
FCGI_PORT=${FCGI_PORT:-9000}
RTM_PORT=${RTM_PORT:-10777}
GEN_PORT=${GEN_PORT:-10779}

RTM_EXE=$(find "$ROOT/stubs/RtmServer/bin" -name RtmServer.exe 2>/dev/null | head -n 1)
[ -n "$RTM_EXE" ] && [ -f "$ROOT/src/WebPortal/bin/WebPortal.dll" ] || { echo "build first: dotnet build Nordemex.sln && dotnet test Nordemex.sln --no-build" >&2; exit 1; }

# Working copies: the project the stand-in serves (kept between runs) and the sites (fresh each run;
# the stand-in writes generated web reports into the portal's folder).
[ -d "$RUN/project" ] || cp -a "$ROOT/stubs/RtmServer/SampleProject" "$RUN/project"
REPORTS="$RUN/project/Reports"
copy_site() { rm -rf "$2"; mkdir -p "$2"; tar -C "$1" --exclude=./obj -cf - . | tar -C "$2" -xf -; }
copy_site "$ROOT/src/WebPortal" "$RUN/portal"
sed -i "s|127.0.0.1:10777|127.0.0.1:$RTM_PORT|" "$RUN/portal/Web.config"
copy_site "$ROOT/src/MobilePortal" "$RUN/mobile"
sed -i "s|127.0.0.1:10777|127.0.0.1:$RTM_PORT|" "$RUN/mobile/Web.config"
# the lexicon data source "DR Lexicon Web" for the sites: $RUN/odbc/LexiconWeb.db, exports ODBCINI
. "$ROOT/scripts/lexicon-odbc.sh" "$RUN/odbc"

# Applications served by fastcgi-mono-server4, as "virtual path:folder". Another site is a copy_site
# line above and one more entry here (e.g. "/mobile:$RUN/mobile"): nginx passes every path but files/
# to the server, which maps it to its application.
APPS=("/:$RUN/portal" "/mobile:$RUN/mobile")

mkdir -p "$RUN/nginx/tmp"
cat > "$RUN/nginx/nginx.conf" <<EOF
daemon off;
worker_processes 1;
pid $RUN/nginx/nginx.pid;
error_log $RUN/nginx/error.log;
events { worker_connections 256; }
http {
    include /etc/nginx/mime.types;
    access_log $RUN/nginx/access.log;
    # as large as the portal accepts (httpRuntime maxRequestLength, Mono's default 4096 KB)
    client_max_body_size 4m;
    client_body_temp_path $RUN/nginx/tmp/body;
    fastcgi_temp_path $RUN/nginx/tmp/fastcgi;
    proxy_temp_path $RUN/nginx/tmp/proxy;
    uwsgi_temp_path $RUN/nginx/tmp/uwsgi;
    scgi_temp_path $RUN/nginx/tmp/scgi;
    server {
        listen 127.0.0.1:$HTTP_PORT;
        root $RUN/portal;
        index Default.aspx;
        # assemblies and build output are not content
        location ~ /(bin|obj)(/|\$) { return 404; }
        # generated report files (filereport.aspx frames files/<name>, WebAPI links ../files/<name>)
        location /files/ { alias $REPORTS/; }
        location / {
            fastcgi_split_path_info ^(.+?\.(?:svc|asmx|aspx|ashx|axd))(/.*)\$;
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO \$fastcgi_path_info;
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
        }
    }
}
EOF

PIDS=()
stop_all() { trap - EXIT INT TERM; for p in "${PIDS[@]}"; do kill "$p" 2>/dev/null || true; done; wait 2>/dev/null || true; }
trap stop_all EXIT
trap 'exit 130' INT TERM

mono "$RTM_EXE" "$RUN/project" "$RTM_PORT" "$GEN_PORT" "$RUN/portal" > "$RUN/rtm.log" 2>&1 &
PIDS+=($!)
fastcgi-mono-server4 "--applications=$(IFS=,; echo "${APPS[*]}")" "--socket=tcp:127.0.0.1:$FCGI_PORT" > "$RUN/fastcgi.log" 2>&1 &
PIDS+=($!)
nginx -p "$RUN/nginx" -c "$RUN/nginx/nginx.conf" &
PIDS+=($!)

echo "portal: http://127.0.0.1:$HTTP_PORT/  (logs in $RUN; Ctrl-C stops)"
echo "mobile services: http://127.0.0.1:$HTTP_PORT/mobile/WebAPI/<Global|Report|Session|WebCmd|Lexicon>.svc/<operation>"
wait -n "${PIDS[@]}" || true
echo "a server stopped; see the logs in $RUN" >&2
exit 1
