#!/usr/bin/env bash
# Stand-in for the product's certificates, which are not in the repository: makes self-signed development
# certificates (PFX, password "transit") for the gateway (with the serial number that 003 Gateway/Consts.cs names),
# each adapter and the terminal stand-in, and writes each beside its program's config/config.json as
# certificate.pfx with allowed_clients.txt and allowed_servers.txt (serial numbers, one a line).
set -euo pipefail
root=$(cd "$(dirname "$0")/../.." && pwd)
work=$(mktemp -d); trap 'rm -rf "$work"' EXIT
gateway_serial=$(grep -oP 'GATEWAY_CERTIFICATE_SERIAL_NUMBER = "\K[0-9A-F]+' \
  "$root/CYRIBEX.TransitAgent.Common/src/Gateway/Consts.cs")

declare -A dirs=(
  [gateway]=CYRIBEX.TransitAgent.Gateway.Service
  [ixrarix]=CYRIBEX.TransitAgent.Integration.IxraRix.Middleware
  [raiffeisen]=CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware
  [garderen]=CYRIBEX.TransitAgent.Integration.GardeRen.Middleware
  [terminal]=stubs/Terminal
)
declare -A serials
for name in "${!dirs[@]}"; do
  if [ "$name" = gateway ]; then serial=$gateway_serial; else serial=$(openssl rand -hex 20 | tr a-f A-F | sed 's/^./1/'); fi
  serials[$name]=$serial
  openssl req -x509 -newkey rsa:2048 -nodes -days 825 -subj "/CN=transit-$name" -set_serial "0x$serial" \
    -addext "subjectAltName=DNS:localhost,IP:127.0.0.1" -addext "extendedKeyUsage=serverAuth,clientAuth" \
    -keyout "$work/$name.key" -out "$work/$name.crt" 2>/dev/null
done
for name in "${!dirs[@]}"; do
  out="$root/${dirs[$name]}/config"; mkdir -p "$out"
  openssl pkcs12 -export -passout pass:transit -inkey "$work/$name.key" -in "$work/$name.crt" -out "$out/certificate.pfx"
  case $name in
    gateway) clients="${serials[terminal]} ${serials[ixrarix]} ${serials[raiffeisen]} ${serials[garderen]}"
             servers="${serials[ixrarix]} ${serials[raiffeisen]} ${serials[garderen]}" ;;
    terminal) clients=""; servers="${serials[gateway]}" ;;
    *) clients="${serials[gateway]}"; servers="${serials[gateway]}" ;;
  esac
  printf '%s\n' $clients > "$out/allowed_clients.txt"
  printf '%s\n' $servers > "$out/allowed_servers.txt"
done
echo "development certificates written beside each config/config.json"
