#!/bin/sh
# A directory for the example host on this machine (there is no Active Directory here): OpenLDAP's
# slapd (Debian package slapd) serving users.ldif on ldap://localhost:PORT/, anonymous reads,
# its database in DIR, loaded afresh at each start. Runs in the foreground until stopped.
# Usage: start.sh DIR PORT
set -e
here=$(cd "$(dirname "$0")" && pwd)
rm -rf "$1/db" && mkdir -p "$1/db"
cat > "$1/slapd.conf" <<CONF
include /etc/ldap/schema/core.schema
include $here/ad.schema
pidfile $1/slapd.pid
modulepath /usr/lib/ldap
moduleload back_mdb
database mdb
suffix "DC=example,DC=com"
directory $1/db
access to * by * read
CONF
/usr/sbin/slapadd -q -f "$1/slapd.conf" -l "$here/users.ldif"
exec /usr/sbin/slapd -f "$1/slapd.conf" -h "ldap://localhost:$2/" -d 0
