#!/usr/bin/python3
"""Stand-in for a centre's camera: an RTSP server that serves a live H.264 test pattern at the
path "/" on the address and port it is given. Usage: camera.py ADDRESS PORT"""
import signal
import sys

import gi
gi.require_version("Gst", "1.0")
gi.require_version("GstRtspServer", "1.0")
from gi.repository import GLib, Gst, GstRtspServer

Gst.init(None)
server = GstRtspServer.RTSPServer(address=sys.argv[1], service=sys.argv[2])
factory = GstRtspServer.RTSPMediaFactory()
factory.set_launch("( videotestsrc is-live=true ! video/x-raw,width=640,height=360,framerate=15/1"
                   " ! x264enc tune=zerolatency speed-preset=ultrafast key-int-max=30 ! rtph264pay name=pay0 pt=96 )")
factory.set_shared(True)
server.get_mount_points().add_factory("/", factory)
server.attach(None)
loop = GLib.MainLoop()
for sig in (signal.SIGINT, signal.SIGTERM):
    GLib.unix_signal_add(GLib.PRIORITY_DEFAULT, sig, loop.quit)
print(f"[camera] rtsp://{sys.argv[1]}:{sys.argv[2]}/", flush=True)
loop.run()
