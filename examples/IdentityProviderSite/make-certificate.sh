#!/bin/bash
# Makes a self-signed certificate with its private key in the "My" certificate store of the user
# running it (Mono's store, under ~/.config/.mono or $XDG_CONFIG_HOME/.mono) and sets its
# thumbprint in the site's web.config for the identity provider's four certificate settings.
# Usage: make-certificate.sh [SITE_DIR]
set -e
site=${1:-$(dirname "$0")}
tmp=$(mktemp -d)
# Mono's certmgr stores the certificate without its private key when a private key number is
# shorter than its size (a leading zero byte): such a key is made again.
short_numbers() {
  openssl rsa -in "$1" -noout -text 2>/dev/null | awk '
    /^[a-zA-Z]/ { if (name) print name, n; name = $1; n = 0; next }
    { n += gsub(/[0-9a-f][0-9a-f]/, "") }
    END { print name, n }' |
    awk '($1 == "privateExponent:" && $2 < 256) || ($1 ~ /^(exponent1|exponent2|coefficient):$/ && $2 < 128)'
}
while :; do
  openssl req -x509 -newkey rsa:2048 -nodes -keyout "$tmp/key.pem" -out "$tmp/cert.pem" -days 365 -subj "/CN=Identity Provider" 2>/dev/null
  [ -z "$(short_numbers "$tmp/key.pem")" ] && break
done
# Mono reads PKCS#12 only with the older encryption (SHA-1, 3DES).
openssl pkcs12 -export -in "$tmp/cert.pem" -inkey "$tmp/key.pem" -out "$tmp/cert.pfx" -passout pass:idp \
  -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1
certmgr -add -c -p idp My "$tmp/cert.pfx" >/dev/null
thumbprint=$(openssl x509 -in "$tmp/cert.pem" -noout -fingerprint -sha1 | cut -d= -f2 | tr -d :)
sed -i -E "s/(key=\"AlrilixIdentityProvider_[A-Za-z]+_[A-Za-z]+CertificateHash\" value=\")[^\"]*/\1$thumbprint/" "$site/web.config"
rm -rf "$tmp"
echo "$thumbprint"
