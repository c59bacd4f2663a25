#!/usr/bin/env bash
# Stands in for the app's DNS and public certificates: points the host names that src/ uses (and the
# chat server's) at this machine and makes a trusted local CA and a certificate for the stub server.
# Run as root; running it again changes nothing.
set -euo pipefail
cd "$(dirname "$0")/.."

hosts="$(grep -rhoE 'https://[A-Za-z0-9.-]+' --include='*.cs' src | sed 's#^https://##' | sort -u) danmu.valdara.com"
for h in $hosts; do
    grep -qxF "127.0.0.1 $h" /etc/hosts || echo "127.0.0.1 $h" >> /etc/hosts
done

if ! command -v openssl >/dev/null || ! command -v update-ca-certificates >/dev/null; then
    apt-get update && apt-get install -y openssl ca-certificates
fi

cert=stubs/Server/cert
mkdir -p "$cert"
if [ ! -f "$cert/server.pfx" ]; then
    san=$(printf 'DNS:%s,' $hosts)
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=Valdara stub CA" \
        -keyout "$cert/ca.key" -out "$cert/ca.crt"
    openssl req -newkey rsa:2048 -nodes -subj "/CN=Valdara stub server" \
        -keyout "$cert/server.key" -out "$cert/server.csr"
    openssl x509 -req -days 825 -in "$cert/server.csr" -CA "$cert/ca.crt" -CAkey "$cert/ca.key" -CAcreateserial \
        -extfile <(printf 'subjectAltName=%s\nextendedKeyUsage=serverAuth\n' "${san%,}") -out "$cert/server.crt"
    openssl pkcs12 -export -passout pass: -inkey "$cert/server.key" -in "$cert/server.crt" -out "$cert/server.pfx"
fi
cp "$cert/ca.crt" /usr/local/share/ca-certificates/valdara-stub-ca.crt
update-ca-certificates
