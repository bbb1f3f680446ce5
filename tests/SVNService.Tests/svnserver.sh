#!/bin/bash
# Test helper: a real https SVN server on localhost (Debian apache2 + libapache2-mod-svn).
#   svnserver.sh start DIR PORT PASSWORD [REPO...]   serve https://localhost:PORT/svn/REPO (default fenreVia),
#                                                  user MAPUSER with PASSWORD, repositories made by svnadmin
#   svnserver.sh stop DIR                          stop the server started in DIR (its own pid file)
# DIR/ca.pem is the certificate authority that signed the server certificate (CN=localhost).
# SVNSERVER_HTTP=1 serves plain http instead (to make working copies that are relocated to https).
set -e
cmd=$1; dir=$2
if [ "$cmd" = stop ]; then
  [ -f "$dir/httpd.pid" ] && apache2 -f "$dir/httpd.conf" -k stop || true
  for i in $(seq 50); do [ -f "$dir/httpd.pid" ] || exit 0; sleep 0.1; done
  exit 0
fi
port=$3; password=$4; shift 4
repos=("$@"); [ ${#repos[@]} -eq 0 ] && repos=(fenreVia)
mkdir -p "$dir/repos"
dir=$(cd "$dir" && pwd); chmod 755 "$dir"
if [ ! -f "$dir/server.pem" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=Test SVN CA" \
    -keyout "$dir/ca.key" -out "$dir/ca.pem" 2>/dev/null
  openssl req -newkey rsa:2048 -nodes -subj "/CN=localhost" -keyout "$dir/server.key" -out "$dir/server.csr" 2>/dev/null
  printf 'subjectAltName=DNS:localhost,IP:127.0.0.1\n' > "$dir/san.ext"
  openssl x509 -req -in "$dir/server.csr" -CA "$dir/ca.pem" -CAkey "$dir/ca.key" -CAcreateserial -days 3650 \
    -extfile "$dir/san.ext" -out "$dir/server.pem" 2>/dev/null
fi
htpasswd -cbB "$dir/htpasswd" MAPUSER "$password" 2>/dev/null
for r in "${repos[@]}"; do [ -d "$dir/repos/$r" ] || svnadmin create "$dir/repos/$r"; done
[ "$(id -u)" = 0 ] && chown -R www-data:www-data "$dir/repos"
m=/usr/lib/apache2/modules
cat > "$dir/httpd.conf" <<EOF
ServerRoot "$dir"
ServerName localhost
Listen 127.0.0.1:$port
PidFile "$dir/httpd.pid"
DefaultRuntimeDir "$dir"
Mutex file:$dir default
ErrorLog "$dir/error.log"
User www-data
Group www-data
LoadModule mpm_event_module $m/mod_mpm_event.so
LoadModule authn_core_module $m/mod_authn_core.so
LoadModule authn_file_module $m/mod_authn_file.so
LoadModule authz_core_module $m/mod_authz_core.so
LoadModule authz_user_module $m/mod_authz_user.so
LoadModule auth_basic_module $m/mod_auth_basic.so
LoadModule socache_shmcb_module $m/mod_socache_shmcb.so
LoadModule ssl_module $m/mod_ssl.so
LoadModule dav_module $m/mod_dav.so
LoadModule dav_svn_module $m/mod_dav_svn.so
${SVNSERVER_HTTP:+#}SSLEngine on
${SVNSERVER_HTTP:+#}SSLSessionCache "shmcb:$dir/ssl_scache(512000)"
${SVNSERVER_HTTP:+#}SSLCertificateFile "$dir/server.pem"
${SVNSERVER_HTTP:+#}SSLCertificateKeyFile "$dir/server.key"
<Location /svn>
  DAV svn
  SVNParentPath "$dir/repos"
  AuthType Basic
  AuthName "Subversion"
  AuthUserFile "$dir/htpasswd"
  Require valid-user
</Location>
EOF
apache2 -f "$dir/httpd.conf" -k start
for i in $(seq 100); do
  (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && exit 0
  sleep 0.1
done
cat "$dir/error.log" >&2
exit 1
