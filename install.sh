#!/bin/bash
# Installs with apt-get the Debian packages that the site, its server and its tests need, when missing.
packages="mono-devel libmono-system-web-mvc3.0-cil libmono-system-web-razor2.0-cil libmono-system-web-webpages2.0-cil
  libmono-system-web-webpages-razor2.0-cil libmono-microsoft-web-infrastructure1.0-cil mono-fastcgi-server4 nginx-light"
missing=$(for p in $packages; do dpkg-query -W -f='${Status}' "$p" 2>/dev/null | grep -q 'ok installed' || echo "$p"; done)
if [ -n "$missing" ]; then
  apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi
