#!/bin/bash
# Runs examples/IQAPSVNService against a local https SVN server made by tests/SVNService.Tests/svnserver.sh.
#   bash examples/IQAPSVNService/run.sh [PORT]      (default port 8443; needs root for the password file)
set -e
root=$(cd "$(dirname "$0")/../.." && pwd)
port=${1:-8443}
dir=$(mktemp -d); chmod 755 "$dir"   # apache runs as www-data
# The client's password file (Mono's CommonApplicationData is /usr/share; the backslashes are part of the name).
pwfile='/usr/share/ELVIVIA\iQAppPortal\Data\Client\iQAppPortal.txt'
[ -f "$pwfile" ] || printf '0\n1\n2\n3\nsvn:%s\n' "$(openssl rand -hex 4)" > "$pwfile"
password=$(sed -n 5p "$pwfile"); password=${password: -8}
bash "$root/tests/SVNService.Tests/svnserver.sh" start "$dir/server" "$port" "$password" fenreVia
trap 'bash "$root/tests/SVNService.Tests/svnserver.sh" stop "$dir/server"; rm -rf "$dir"' EXIT
# svn on this machine trusts the server's certificate authority (the client refuses unknown certificates).
mkdir -p "$dir/home/.subversion"
printf '[global]\nssl-authority-files = %s\n' "$dir/server/ca.pem" > "$dir/home/.subversion/servers"
dotnet build -v q -nologo "$root/examples/IQAPSVNService/SVNServiceExample.csproj" >/dev/null
HOME="$dir/home" mono "$root/examples/IQAPSVNService/bin/Debug/net48/SVNServiceExample.exe" localhost "$port" "$dir/wc"
