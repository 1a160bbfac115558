# Stand-in for the game's content server (content-server.example:8080), which can't be had here.
# It serves files from a data folder by URL path: /production/version/android (the version JSON)
# and /production/bundle/android/<bundleName> (one placeholder file per bundle); anything else is 404.
# The game keeps its fixed address and reaches this server as an HTTP proxy, so the request target
# may be absolute (GET http://content-server.example:8080/... HTTP/1.1); the host part is ignored.
#
# Run:   python3 stubs/ContentServer/server.py [--port 8765] [--data DIR] [--delay S] [--delay-path PREFIX] [--until-stdin-closes]
# Game:  http_proxy=http://127.0.0.1:8765 dotnet run --project example
# --port 0 picks a free port. Prints "ready on 127.0.0.1:PORT" (flushed) once it accepts requests.
# --delay S holds each request whose path starts with --delay-path (default: all) S seconds before
# answering, so a test can see a server that does not answer.
# --until-stdin-closes stops the server once its stdin closes, so one that a test run started goes
# with that run even if the run dies.
import argparse
import os
import sys
import threading
import time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import unquote, urlsplit

HERE = os.path.dirname(os.path.abspath(__file__))


def main():
    parser = argparse.ArgumentParser(description="Stand-in for the game's content server.")
    parser.add_argument("--port", type=int, default=8765)
    parser.add_argument("--data", default=os.path.join(HERE, "data"))
    parser.add_argument("--delay", type=float, default=0.0)
    parser.add_argument("--delay-path", default="/")
    parser.add_argument("--until-stdin-closes", action="store_true")
    args = parser.parse_args()
    root = os.path.realpath(args.data)

    class Handler(BaseHTTPRequestHandler):
        def do_GET(self):
            path = unquote(urlsplit(self.path).path) or "/"
            if args.delay > 0 and path.startswith(args.delay_path):
                time.sleep(args.delay)
            file = os.path.realpath(os.path.join(root, path.lstrip("/")))
            if not file.startswith(root + os.sep) or not os.path.isfile(file):
                self.send_error(404, "Not Found")
                return
            with open(file, "rb") as f:
                body = f.read()
            self.send_response(200)
            self.send_header("Content-Type", "application/json" if "/version/" in path else "application/octet-stream")
            self.send_header("Content-Length", str(len(body)))
            self.end_headers()
            self.wfile.write(body)

        def log_message(self, fmt, *a):
            sys.stderr.write("content-server: " + (fmt % a) + "\n")

    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    server.daemon_threads = True
    if args.until_stdin_closes:
        threading.Thread(target=lambda: (sys.stdin.read(), os._exit(0)), daemon=True).start()
    print("ready on 127.0.0.1:%d" % server.server_address[1], flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass
    finally:
        server.server_close()


if __name__ == "__main__":
    main()
