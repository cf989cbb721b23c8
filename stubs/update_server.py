#!/usr/bin/env python3
"""Stand-in for the maker's update server, which can't be had here.

It answers every GET with the newest version it is given, as plain text with no newline,
which is what Garvidex's CheckUpdates compares with its own file version.

    python3 stubs/update_server.py 1.0.0.0 [port]     # default port 8765, on 127.0.0.1 only

Point the program at it with the UpdatesUrl setting in Garvidex.exe.config:
    http://127.0.0.1:8765/api/getversion/
"""
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer

VERSION = sys.argv[1] if len(sys.argv) > 1 else "1.0.0.0"
PORT = int(sys.argv[2]) if len(sys.argv) > 2 else 8765


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        body = VERSION.encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "text/plain; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    HTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
