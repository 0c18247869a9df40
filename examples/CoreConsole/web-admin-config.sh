#!/usr/bin/env bash
# Writes WEB_ADMIN.config, the one-time web console admin the core reads at its first start:
# the user name, and the salted SHA-256 of the password, both secured values encrypted the way
# WELVALIA.Utilities.CryptoHelper reads them (AES-256-CBC, Base64 of IV + cipher text).
# Usage: web-admin-config.sh USER PASSWORD [PROGRAM_DATA_FOLDER]
set -euo pipefail
user=$1 password=$2
dir=${3:-"/usr/share/SOLVEREN Secure Authentication"}
key=$(printf '0%.0s' $(seq 64))   # CryptoHelper's key (32 zero bytes)

encrypt() {
    local iv; iv=$(openssl rand -hex 16)
    { printf "$(printf %s "$iv" | sed 's/../\\x&/g')"; printf %s "$1" | openssl enc -aes-256-cbc -K "$key" -iv "$iv"; } | base64 -w0
}

salt=$(openssl rand -base64 16)
hash=$(printf %s "$password.ALRILIX.$salt" | sha256sum | cut -d' ' -f1 | tr a-f A-F)
mkdir -p "$dir"
cat > "$dir/WEB_ADMIN.config" <<XML
<?xml version="1.0" encoding="utf-8"?>
<configuration>
  <appSettings>
    <add key="WebConsoleUser" value="$user" />
    <add key="WebConsolePassword" value="$(encrypt "$hash")" />
    <add key="WebConsolePasswordSalt" value="$(encrypt "$salt")" />
  </appSettings>
</configuration>
XML
echo "Wrote $dir/WEB_ADMIN.config"
