#!/usr/bin/env bash
# Builds DownloadContentKit, lays out the web root as SharePoint serves the solution and serves it
# with mono-fastcgi-server4 behind nginx on 127.0.0.1:$PORT (8080 unless set).
#   bash run.sh start [SITE_FILE]   serves the site file (a copy of stubs/site.xml unless given) until stopped
#   bash run.sh test                serves a scratch site file and runs the tests against it
set -euo pipefail
[ -z "${2:-}" ] || set -- "$1" "$(readlink -f "$2")"
cd "$(dirname "$0")"
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-$((PORT + 1))}
OUT=$PWD/.site
ROOT=$OUT/root
TEMPLATES="$ROOT/_CONTROLTEMPLATES/DownloadContentKit"

build() {
  dotnet build tests/DownloadContentKit.Tests.csproj -nologo -v q
  rm -rf "$OUT" && mkdir -p "$ROOT/bin" "$ROOT/_layouts" "$TEMPLATES/Admin Download Library" "$TEMPLATES/Download Content"
  cp src/bin/Debug/net48/*.dll "$ROOT/bin/"
  (cd src/Layouts && find . -name '*.aspx' -exec cp --parents {} "$ROOT/_layouts/" \;)
  cp -r src/Images "$ROOT/_layouts/images"
  cp src/Admin_Download_Library/Admin_Download_LibraryUserControl.ascx "$TEMPLATES/Admin Download Library/Admin Download LibraryUserControl.ascx"
  cp src/Download_Content/Download_ContentUserControl.ascx "$TEMPLATES/Download Content/Download ContentUserControl.ascx"
  cp stubs/default.aspx "$ROOT/"
}

serve() {
  sed "s|@SITEFILE@|$1|" stubs/web.config > "$ROOT/web.config"
  cat > "$OUT/nginx.conf" <<CONF
daemon off;
pid $OUT/nginx.pid;
events {}
http {
  access_log off;
  server {
    listen 127.0.0.1:$PORT;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME $ROOT\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
    }
  }
}
CONF
  fastcgi-mono-server4 --applications=/:"$ROOT" --socket=tcp:127.0.0.1:$FCGI_PORT > "$OUT/fastcgi.log" 2>&1 &
  FASTCGI=$!
  nginx -p "$OUT" -e "$OUT/nginx.log" -c "$OUT/nginx.conf" &
  NGINX=$!
  trap 'kill $NGINX $FASTCGI 2>/dev/null' EXIT
  for _ in $(seq 120); do
    [ "$(curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$PORT/default.aspx")" = 200 ] && break
    sleep 1
  done
  echo "Serving $1 on http://127.0.0.1:$PORT/"
  for page in _layouts/DownloadLibrary/Download_Library.aspx _layouts/DownloadContent/Download_Content.aspx \
      _layouts/ArchiveDownload/Download.aspx _layouts/DownloadMultipleDocuments/DownloadZip.aspx default.aspx; do
    echo "  http://127.0.0.1:$PORT/$page"
  done
}

case "${1:-}" in
  start)
    build
    [ -n "${2:-}" ] || cp stubs/site.xml "$OUT/site.xml"
    serve "${2:-$OUT/site.xml}"
    wait $FASTCGI
    ;;
  test)
    build
    cp stubs/site.xml "$OUT/site.xml"
    serve "$OUT/site.xml"
    SITE_URL="http://127.0.0.1:$PORT" SITE_FILE="$OUT/site.xml" dotnet test tests/DownloadContentKit.Tests.csproj --no-build -nologo
    ;;
  *)
    echo "usage: bash run.sh start [SITE_FILE] | test" >&2
    exit 2
    ;;
esac
