#!/usr/bin/env python3
"""Stand-in for the part of the POS web application that WebPrinter calls: a plain HTTP server on
127.0.0.1 (port 8350, or the first argument) that holds print jobs in memory.

POST /printjobs       queues the job in the body and answers {"id": n}
GET  /printjobs       answers the jobs not yet done, as a JSON array
POST /printjobs/done  with {"id": n} marks job n done
"""
import json
import sys
import threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

jobs = {}
done = set()
lock = threading.Lock()


class Handler(BaseHTTPRequestHandler):
    def answer(self, status, value):
        body = json.dumps(value).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        if self.path != "/printjobs":
            return self.answer(404, {"error": "not found"})
        with lock:
            self.answer(200, [job for id, job in jobs.items() if id not in done])

    def do_POST(self):
        try:
            body = json.loads(self.rfile.read(int(self.headers.get("Content-Length", 0))))
        except ValueError:
            return self.answer(400, {"error": "the body is not JSON"})
        if not isinstance(body, dict):
            return self.answer(400, {"error": "the body is not a JSON object"})
        with lock:
            if self.path == "/printjobs":
                body["id"] = len(jobs) + 1
                jobs[body["id"]] = body
                return self.answer(200, {"id": body["id"]})
            if self.path == "/printjobs/done" and body.get("id") in jobs:
                done.add(body["id"])
                return self.answer(200, {"id": body["id"]})
        self.answer(404, {"error": "no such job"})


ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8350), Handler).serve_forever()
