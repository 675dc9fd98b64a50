#!/usr/bin/env bash
# Starts the directory stand-in: slapd on ldap://127.0.0.1:${LDAP_PORT:-3389} with a fresh copy of
# seed.ldif in ${LDAP_DIR:-/tmp/userconfig-ldap}. Stops one started earlier from the same folder.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
dir=${LDAP_DIR:-/tmp/userconfig-ldap}
[ -f "$dir/slapd.pid" ] && kill "$(cat "$dir/slapd.pid")" 2>/dev/null && sleep 0.5
rm -rf "$dir" && mkdir -p "$dir"
sed -e "s|@DIR@|$dir|g" -e "s|@STUBS@|$here|g" "$here/slapd.conf" > "$dir/slapd.conf"
slapadd -q -f "$dir/slapd.conf" -l "$here/seed.ldif"
slapd -f "$dir/slapd.conf" -h "ldap://127.0.0.1:${LDAP_PORT:-3389}/"
for i in $(seq 50); do [ -f "$dir/slapd.pid" ] && break; sleep 0.1; done
