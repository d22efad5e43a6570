"""Stands in for TheMovieDB's search API (GET /3/search/movie), answering from a JSON file of films.

Also answers requests sent to it as an HTTP proxy (absolute URL in the request line).
Usage: python3 tmdb_server.py [--port 8765] [--movies tmdb_movies.json]
"""
import argparse
import json
import os
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

MOVIES = []


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        print(self.requestline, flush=True)
        url = urlsplit(self.path)
        if url.path != "/3/search/movie":
            self.send_error(404)
            return
        query = parse_qs(url.query).get("query", [""])[0].casefold()
        results = [m for m in MOVIES
                   if query in m.get("title", "").casefold() or query in m.get("original_title", "").casefold()]
        body = json.dumps({"page": 1, "results": results, "total_pages": 1,
                           "total_results": len(results)}).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, format, *args):
        pass


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--port", type=int, default=8765)
    parser.add_argument("--movies", default=os.path.join(os.path.dirname(os.path.abspath(__file__)), "tmdb_movies.json"))
    args = parser.parse_args()
    with open(args.movies, encoding="utf-8") as f:
        MOVIES.extend(json.load(f))
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    print(f"TheMovieDB-Stand-in auf Port {args.port}, {len(MOVIES)} Filme", flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
