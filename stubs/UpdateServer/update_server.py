#!/usr/bin/env python3
"""Stand-in for the update server and the error-report receiver of the camera programs.

Serves GET /version.txt (the newest version, from the file given by --version-file or the
--version text) and stores each POST /reports body as a numbered file in --reports.
Usage: update_server.py [--port 8765] [--version 2.5.0] [--reports DIR]
"""
import argparse, os, pathlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=8765)
    parser.add_argument("--version", default="2.5.0")
    parser.add_argument("--reports", default=os.path.join(os.environ.get("TMPDIR", "/tmp"), "mars-reports"))
    args = parser.parse_args()
    reports = pathlib.Path(args.reports)
    reports.mkdir(parents=True, exist_ok=True)

    class Handler(BaseHTTPRequestHandler):
        def answer(self, code, body=b""):
            self.send_response(code)
            self.send_header("Content-Length", str(len(body)))
            self.end_headers()
            self.wfile.write(body)

        def do_GET(self):
            if self.path == "/version.txt":
                self.answer(200, args.version.encode())
            else:
                self.answer(404)

        def do_POST(self):
            if self.path != "/reports":
                return self.answer(404)
            body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
            number = len(list(reports.glob("report-*.txt"))) + 1
            (reports / f"report-{number}.txt").write_bytes(body)
            self.answer(201, f"report-{number}".encode())

    ThreadingHTTPServer(("127.0.0.1", args.port), Handler).serve_forever()

if __name__ == "__main__":
    main()
