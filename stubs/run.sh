#!/usr/bin/env bash
# Starts the proxy on this machine, in a private network and mount namespace where the seeded
# camera's address (192.168.0.3) and every .example host name are this machine, served by the
# stand-ins camera.py and servers.py. Arguments go to the proxy; by default:
#   --mode client-memory --id AABBCCDDEEFF --ffmpeg /usr/bin/ffmpeg
# Ctrl+C or SIGTERM stops the proxy (which kills its encoders), then the stand-ins.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
proxy=$root/002_CamStreamProxy/bin/Debug/net10.0/CamStreamProxy

if [ "${1:-}" = "--inside" ]; then
    work=$2; shift 2
    ip link set lo up
    ip addr add 192.168.0.3/32 dev lo
    mount --bind "$work/hosts" /etc/hosts
    setsid /usr/bin/python3 "$root/stubs/camera.py" 192.168.0.3 554 & camera=$!
    setsid /usr/bin/python3 "$root/stubs/servers.py" "$work/cert.pem" "$work/key.pem" cam-demo-test-cam-01 & servers=$!
    sleep 2
    SSL_CERT_FILE=$work/cert.pem setsid "$proxy" "$@" & app=$!
    trap 'kill -TERM $app 2>/dev/null || true' INT TERM
    while kill -0 $app 2>/dev/null; do wait $app || true; done
    kill $camera $servers 2>/dev/null || true
    wait
    exit 0
fi

[ $# -gt 0 ] || set -- --mode client-memory --id AABBCCDDEEFF --ffmpeg /usr/bin/ffmpeg
missing=""
for p in python3-gi gir1.2-gst-rtsp-server-1.0 gstreamer1.0-plugins-base gstreamer1.0-plugins-good gstreamer1.0-plugins-ugly ffmpeg; do
    dpkg -s $p >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
    apt-get update -q && DEBIAN_FRONTEND=noninteractive apt-get install -y -q $missing
fi
dotnet build "$root/002_CamStreamProxy" -v q -nologo

work=$(mktemp -d)
trap 'rm -rf "$work"' EXIT
hosts=$(grep -ohE '[a-z0-9.-]+\.example' "$root/002_CamStreamProxy/src/CamStreamProxy/Vars.cs" "$root/001_Common/src/InMemoryDbContext.cs" "$root/001_Common/src/Utility.cs" | sort -u)
{ echo "127.0.0.1 localhost"; for h in $hosts; do echo "127.0.0.1 $h"; done; } > "$work/hosts"
openssl req -x509 -newkey rsa:2048 -nodes -days 2 -subj "/CN=stand-in" -keyout "$work/key.pem" -out "$work/cert.pem" \
    -addext "subjectAltName=$(for h in $hosts; do printf 'DNS:%s,' $h; done | sed 's/,$//')" 2>/dev/null
unshare -n -m "$0" --inside "$work" "$@" &
inside=$!
trap 'kill -TERM $inside 2>/dev/null || true' INT TERM
while kill -0 $inside 2>/dev/null; do wait $inside || true; done
