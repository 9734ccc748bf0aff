#!/usr/bin/env python3
"""Stand-in for the activation (licence) server that NormeVia posts to. It always refuses:
every POST is answered with the base64 of "INVALID ACTIVATION CODE", and the decoded DATA that
it received is printed. Usage: activation_server.py PORT (binds to 127.0.0.1 only); NormeVia
reaches it through http_proxy=http://127.0.0.1:PORT."""
import base64
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get('Content-Length', 0))).decode('ascii')
        data = body.split('DATA=', 1)[-1]
        print('DATA: ' + base64.b64decode(data).decode('ascii', 'replace'), flush=True)
        reply = base64.b64encode(b'INVALID ACTIVATION CODE')
        self.send_response(200)
        self.send_header('Content-Length', str(len(reply)))
        self.end_headers()
        self.wfile.write(reply)


HTTPServer(('127.0.0.1', int(sys.argv[1])), Handler).serve_forever()
