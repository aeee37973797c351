# Stand-in for the router, a device: a small HTTP server on 127.0.0.1 that asks for Basic
# credentials and answers every GET with the status page read anew from a file, so that a run
# can change the address on it.
# Usage: python3 stubs/router.py PORT USER PASSWORD PAGEFILE
import base64, sys
from http.server import BaseHTTPRequestHandler, HTTPServer

port, user, password, page = int(sys.argv[1]), sys.argv[2], sys.argv[3], sys.argv[4]
expected = "Basic " + base64.b64encode((user + ":" + password).encode()).decode()

class Router(BaseHTTPRequestHandler):
    def do_GET(self):
        if self.headers.get("Authorization") != expected:
            self.send_response(401)
            self.send_header("WWW-Authenticate", 'Basic realm="router"')
            self.send_header("Content-Length", "0")
            self.end_headers()
            return
        with open(page, "rb") as f:
            body = f.read()
        self.send_response(200)
        self.send_header("Content-Type", "text/html")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

HTTPServer(("127.0.0.1", port), Router).serve_forever()
