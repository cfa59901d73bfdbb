#!/usr/bin/python3
"""Stand-in for the servers the proxy talks to, all on 127.0.0.1:
- HTTPS on 443 with the given certificate: the API server's health PUT
  /admin/center/stream-proxy-health/<centre> (printed with its token and the time), and the media
  server's GET .../paths/get/<path> (200 with the path's source while a publisher is connected, 404
  otherwise);
- the media server's RTSP ingest on 8554, taking publishers (ANNOUNCE/RECORD) on each given path;
- the log server: GELF messages on UDP 12201, printed.
Usage: servers.py CERT KEY PATH [PATH ...]"""
import datetime
import json
import signal
import socket
import ssl
import sys
import threading
import uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

import gi
gi.require_version("Gst", "1.0")
gi.require_version("GstRtspServer", "1.0")
from gi.repository import GLib, Gst, GstRtspServer

cert, key, paths = sys.argv[1], sys.argv[2], sys.argv[3:]
publishers = {}


def log(line):
    print(f"[servers][{datetime.datetime.now():%H:%M:%S}] {line}", flush=True)


class Https(BaseHTTPRequestHandler):
    def do_PUT(self):
        self.rfile.read(int(self.headers.get("Content-Length") or 0))
        parts = self.path.strip("/").split("/")
        if parts[:3] == ["admin", "center", "stream-proxy-health"] and len(parts) == 4:
            log(f"health of centre {parts[3]}, token {self.headers.get('Authorization', '').removeprefix('Bearer ')}")
            self.reply(200, {})
        else:
            self.reply(404, {})

    def do_GET(self):
        name = self.path.rstrip("/").split("/")[-1]
        if "/paths/get/" in self.path and name in publishers:
            self.reply(200, {"name": name, "source": {"type": "rtspSession", "id": publishers[name]}})
        else:
            self.reply(404, {"error": "path not found"})

    def reply(self, status, body):
        data = json.dumps(body).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, *args):
        pass


def serve_https():
    httpd = ThreadingHTTPServer(("127.0.0.1", 443), Https)
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(cert, key)
    httpd.socket = context.wrap_socket(httpd.socket, server_side=True)
    httpd.serve_forever()


def serve_gelf():
    sock = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
    sock.bind(("127.0.0.1", 12201))
    while True:
        log("GELF " + sock.recv(65535).decode(errors="replace"))


def on_media(factory, media, path):
    publishers[path] = str(uuid.uuid4())
    log(f"publisher on {path}")
    media.connect("unprepared", lambda m: (publishers.pop(path, None), log(f"publisher left {path}")))


Gst.init(None)
ingest = GstRtspServer.RTSPServer(address="127.0.0.1", service="8554")
for path in paths:
    factory = GstRtspServer.RTSPMediaFactory()
    factory.set_transport_mode(GstRtspServer.RTSPTransportMode.RECORD)
    factory.set_launch("( rtph264depay name=depay0 ! fakesink sync=false async=false )")
    factory.connect("media-configure", on_media, path)
    ingest.get_mount_points().add_factory("/" + path, factory)
ingest.attach(None)
for target in (serve_https, serve_gelf):
    threading.Thread(target=target, daemon=True).start()
loop = GLib.MainLoop()
for sig in (signal.SIGINT, signal.SIGTERM):
    GLib.unix_signal_add(GLib.PRIORITY_DEFAULT, sig, loop.quit)
log(f"HTTPS 443, RTSP ingest 8554 ({', '.join(paths)}), GELF UDP 12201")
loop.run()
