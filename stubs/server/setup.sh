#!/usr/bin/env bash
# Sets this machine up for the server stand-in and starts it, as root; safe to run twice.
# - makes a certificate authority and a certificate for slides.example and releases.example in
#   stubs/server/cert (openssl; nothing committed), and trusts the authority system-wide with
#   update-ca-certificates, which with ca-certificates-mono also feeds Mono's store (a new
#   name each time, as Mono keeps an authority it has seen under its name);
# - maps both names to 127.0.0.1 in /etc/hosts;
# - builds and starts the server on 127.0.0.1:443 in the background (log: cert/server.log),
#   and waits until it answers.
set -euo pipefail
cd "$(dirname "$0")"
feed=https://releases.example/releases.xml
grep -q ' slides.example' /etc/hosts || echo '127.0.0.1 slides.example releases.example' >> /etc/hosts
trusted=/usr/local/share/ca-certificates/conferences-stand-in.crt
if [ ! -f cert/server.crt ]; then
  mkdir -p cert
  openssl req -x509 -newkey rsa:2048 -nodes -days 365 -subj "/CN=Conferences stand-in CA $(date +%s)" \
    -keyout cert/ca.key -out cert/ca.crt 2>/dev/null
  openssl req -newkey rsa:2048 -nodes -subj "/CN=slides.example" -keyout cert/server.key -out cert/server.csr 2>/dev/null
  printf 'subjectAltName=DNS:slides.example,DNS:releases.example\n' > cert/san.ext
  openssl x509 -req -in cert/server.csr -CA cert/ca.crt -CAkey cert/ca.key -CAcreateserial -days 365 \
    -extfile cert/san.ext -out cert/server.crt 2>/dev/null
fi
# Another checkout may have put its own authority there since.
if ! cmp -s cert/ca.crt "$trusted"; then
  cp cert/ca.crt "$trusted"
  update-ca-certificates >/dev/null
fi
curl -sf "$feed" >/dev/null && exit 0
dotnet build -v q -nologo server.csproj >/dev/null
nohup dotnet bin/Debug/net10.0/server.dll "$PWD/cert/server.crt" "$PWD/cert/server.key" > cert/server.log 2>&1 &
for _ in $(seq 60); do curl -sf "$feed" >/dev/null && exit 0; sleep 1; done
echo "the server stand-in did not answer; see stubs/server/cert/server.log" >&2
exit 1
