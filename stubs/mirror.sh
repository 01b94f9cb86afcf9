#!/bin/bash
# Stand-in for the two mirrors and for www.google.com, run as root: serves the stand-in release
# (Lanotalium.cs, built into a real git repository) as example-user/Lanotalium.Release.x64.git and
# .x86.git over HTTPS (mirror.py) inside a network namespace whose hosts file points github.com,
# gitee.com and www.google.com at 127.0.0.1, and runs the given command there.
# Usage: stubs/mirror.sh COMMAND [ARGS...]
set -e
stubs=$(cd "$(dirname "$0")" && pwd)
srv=$stubs/srv
ns=lanotalium-mirror
if [ ! -d "$srv/example-user/Lanotalium.Release.x64.git" ]; then
  rm -rf "$srv" && mkdir -p "$srv/release/Lanotalium"
  mcs -out:"$srv/release/Lanotalium/Lanotalium.exe" "$stubs/Lanotalium.cs"
  echo "# Lanotalium release (stand-in)" > "$srv/release/README.md"
  git -C "$srv/release" init -q
  git -C "$srv/release" add -A
  git -C "$srv/release" -c user.name=Mirror -c user.email=mirror@localhost commit -qm Release
  for arch in x64 x86; do
    git clone -q --bare "$srv/release" "$srv/example-user/Lanotalium.Release.$arch.git"
  done
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=github.com \
    -addext subjectAltName=DNS:github.com,DNS:gitee.com -keyout "$srv/key.pem" -out "$srv/cert.pem" 2>/dev/null
fi
ip netns list | grep -qw "$ns" || ip netns add "$ns"
mkdir -p "/etc/netns/$ns"
printf '127.0.0.1 localhost github.com gitee.com www.google.com\n::1 localhost\n' > "/etc/netns/$ns/hosts"
ip netns exec "$ns" ip link set lo up
ip netns exec "$ns" python3 "$stubs/mirror.py" "$srv" "$srv/cert.pem" "$srv/key.pem" &
server=$!
trap 'kill $server' EXIT
until ip netns exec "$ns" bash -c 'echo > /dev/tcp/127.0.0.1/443' 2>/dev/null; do kill -0 $server; sleep 0.2; done
ip netns exec "$ns" env SSL_CERT_FILE="$srv/cert.pem" "$@"
