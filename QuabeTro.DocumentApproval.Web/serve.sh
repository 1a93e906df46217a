#!/usr/bin/env bash
# Serves this folder as the Document Approval site on http://127.0.0.1:${PORT:-8080}/ with nginx in
# front of fastcgi-mono-server4 (Debian's xsp4 does not start on this Mono). "serve.sh stop" stops both.
set -eu
SITE="$(cd "$(dirname "$0")" && pwd)"
PORT="${PORT:-8080}"
RUN="${TMPDIR:-/tmp}/docapproval-$PORT"
if [ "${1:-start}" = stop ]; then
	[ -f "$RUN/nginx.pid" ] && kill "$(cat "$RUN/nginx.pid")" 2>/dev/null || true
	[ -f "$RUN/fastcgi.pid" ] && kill "$(cat "$RUN/fastcgi.pid")" 2>/dev/null || true
	exit 0
fi
mkdir -p "$RUN"
cat > "$RUN/nginx.conf" <<CONF
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
	access_log off;
	client_body_temp_path $RUN;
	fastcgi_temp_path $RUN;
	proxy_temp_path $RUN;
	uwsgi_temp_path $RUN;
	scgi_temp_path $RUN;
	server {
		listen 127.0.0.1:$PORT;
		root $SITE;
		location / {
			include /etc/nginx/fastcgi_params;
			fastcgi_index Default.aspx;
			fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
			fastcgi_param PATH_INFO "";
			fastcgi_pass 127.0.0.1:$((PORT + 1));
		}
	}
}
CONF
MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:$((PORT + 1)) > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
nginx -c "$RUN/nginx.conf"
echo "Document Approval: http://127.0.0.1:$PORT/ (users alice, bob: Author; rita: Reviewer; password = user name)"
