#!/bin/bash
# Builds the site and serves it on http://127.0.0.1:$PORT/ (8080 unless set) until stopped:
# Mono's FastCGI server runs the site in src/, and nginx hands it the requests; both listen on 127.0.0.1 only.
set -e
cd "$(dirname "$0")"
./install.sh
dotnet build src
PORT=${PORT:-8080}
FASTCGI_PORT=${FASTCGI_PORT:-9000}
run=$(mktemp -d)
cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
  access_log $run/access.log;
  client_body_temp_path $run/body;
  fastcgi_temp_path $run/fastcgi;
  server {
    listen 127.0.0.1:$PORT;
    root $PWD/src;
    # Mono's FastCGI server would turn / into /index.html before the routes see it.
    location = / { rewrite ^ /Install last; }
    location / {
      include /etc/nginx/fastcgi.conf;
      fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
    }
  }
}
CONF
fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:$FASTCGI_PORT &
trap "kill $!" EXIT
echo "Serving http://127.0.0.1:$PORT/"
nginx -c "$run/nginx.conf"
