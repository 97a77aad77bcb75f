#!/usr/bin/env bash
# Builds the module and the host stand-in, lays out the site in site/ and serves it with
# fastcgi-mono-server4 behind nginx on 127.0.0.1 until stopped (Ctrl+C stops both).
#   bash start.sh [port]          default port 8080
#   SITE=/some/dir bash start.sh  lay out and serve another folder (the tests do this)
#   NOBUILD=1 bash start.sh       skip the build (the tests, which have built everything)
set -euo pipefail
cd "$(dirname "$0")"
root=$(pwd)
port=${1:-8080}
fcgi=$((port + 1000))
site=${SITE:-$root/site}
module=$site/DesktopModules/NorteNor_xBlog

[ -n "${NOBUILD:-}" ] || dotnet build xBlog.slnx -v q -nologo >/dev/null

mkdir -p "$site/bin" "$site/App_Data/Install" "$site/App_Data/Mail" "$site/Portals/0" "$module"
cp -r stubs/DotNetNuke/Site/* "$site/"
sed -i "s#{MailFolder}#$site/App_Data/Mail#" "$site/web.config"
cp stubs/DotNetNuke/Install/Host.SqlDataProvider "$site/App_Data/Install/"
cp src/bin/Debug/net48/*.dll stubs/SqlServer/bin/Debug/net48/SqlServer.StandIn.dll "$site/bin/"
# The module's markup and resource files: everything in src/ but code, build files and outputs.
(cd src && find . -type f ! -name '*.cs' ! -name '*.csproj' ! -path './bin/*' ! -path './obj/*' \
  -exec cp --parents {} "$module/" \;)
# jQuery, the jsSocials share bar and the jQuery Bar Rating widget come from npm, fetched once into node_modules/.
flock "${TMPDIR:-/tmp}/xblog-npm.lock" bash -c '[ -f node_modules/jquery-bar-rating/dist/jquery.barrating.min.js ] ||
  npm install --prefix . --no-save --no-package-lock --silent jquery@3.7.1 jssocials@1.5.0 jquery-bar-rating@1.2.2 >/dev/null'
mkdir -p "$module/Resource/js" "$module/Resource/plugins/jssocials" "$module/Resource/plugins/jquery-bar-rating"
cp node_modules/jquery/dist/jquery.min.js "$module/Resource/js/"
cp node_modules/jssocials/dist/jssocials.min.js node_modules/jssocials/dist/*.css "$module/Resource/plugins/jssocials/"
cp node_modules/jquery-bar-rating/dist/jquery.barrating.min.js node_modules/jquery-bar-rating/dist/themes/css-stars.css "$module/Resource/plugins/jquery-bar-rating/"

conf=$(mktemp -d)
chmod 755 "$conf"  # the nginx worker (not root) keeps large request bodies (uploads) under it
cat > "$conf/nginx.conf" <<CONF
worker_processes 1;
pid $conf/nginx.pid;
error_log $conf/error.log;
daemon off;
events { worker_connections 64; }
http {
  access_log off;
  client_max_body_size 50m;
  client_body_temp_path $conf/body;
  fastcgi_temp_path $conf/fastcgi;
  proxy_temp_path $conf/proxy;
  uwsgi_temp_path $conf/uwsgi;
  scgi_temp_path $conf/scgi;
  server {
    listen 127.0.0.1:$port;
    root $site;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_index Default.aspx;
      fastcgi_pass 127.0.0.1:$fcgi;
    }
  }
}
CONF
export MONO_IOMAP=all
fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$fcgi > "$site/App_Data/fastcgi.log" 2>&1 &
mono_pid=$!
nginx -c "$conf/nginx.conf" &
nginx_pid=$!
trap 'kill $mono_pid $nginx_pid 2>/dev/null; wait 2>/dev/null; rm -rf "$conf"' EXIT INT TERM
echo "Serving http://127.0.0.1:$port/ (Ctrl+C stops)"
wait
