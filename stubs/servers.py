# Stand-in for every outside server of MixTube: its playlist server, YouTube,
# Google, Bing, Discogs and the lyrics sites. The app reaches it through
# UNITY_WWW_PROXY: each request arrives as plain HTTP/1.0 with the absolute URL
# (scheme turned to http) in the request line, so we dispatch on its host.
# Every answer is computed from catalog.json and from what was stored: the accounts and the
# playlists are kept in the JSON file MIXTUBE_SERVER_FILE (by default ~/.mixtube-server.json).
# Usage: python3 stubs/servers.py [PORT]   (prints http://127.0.0.1:PORT)
import html
import json
import os
import re
import secrets
import string
import struct
import sys
import threading
import time
import zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

with open(os.path.join(os.path.dirname(os.path.abspath(__file__)), "catalog.json"), encoding="utf-8") as f:
    CATALOG = json.load(f)
VIDEOS = {v["id"]: v for v in CATALOG["videos"]}
ARTISTS = {a["id"]: a for a in CATALOG["artists"]}
ALBUMS = {al["id"]: al for a in CATALOG["artists"] for al in a["albums"]}

STORE = os.environ.get("MIXTUBE_SERVER_FILE") or os.path.expanduser("~/.mixtube-server.json")
SAVED = {"users": {}, "playlists": [], "next_id": 1}
if os.path.exists(STORE):
    with open(STORE, encoding="utf-8") as f:
        SAVED = json.load(f)
USERS = SAVED["users"]  # username -> password
SESSIONS = {}   # sessionid -> (username, csrf token)
PLAYLISTS = {pl["id"]: pl for pl in SAVED["playlists"]}  # id -> playlist dict
LOCK = threading.Lock()


def save():
    """Writes the accounts, the playlists and the next id; called with LOCK held."""
    SAVED["playlists"] = list(PLAYLISTS.values())
    with open(STORE + ".tmp", "w", encoding="utf-8") as f:
        json.dump(SAVED, f)
    os.replace(STORE + ".tmp", STORE)


def words(text):
    return re.findall(r"\w+", text.lower())


def lyrics_link(entry):
    artist, track = entry["title"].split(" - ", 1)
    if entry["site"] == "mtv":
        return "http://testicanzoni.mtv.it/testi-%s/testo-%s" % (
            "-".join(words(artist)), "-".join(words(track)))
    return "https://genius.com/%s-%s-lyrics" % (
        "-".join(w.capitalize() for w in words(artist)), "-".join(words(track)))


def lyrics_matching(q):
    qwords = set(words(q))
    return [e for e in CATALOG["lyrics"] if set(words(e["title"])) <= qwords]


def png(width, height, path):
    c = zlib.crc32(path.encode())
    rgb = bytes([c & 255, (c >> 8) & 255, (c >> 16) & 255])
    raw = (b"\x00" + rgb * width) * height

    def chunk(kind, data):
        return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data))
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", width, height, 8, 2, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(raw)) + chunk(b"IEND", b""))


def wav(seconds, rate):
    n = seconds * rate
    return struct.pack("<4sI4s4sIHHIIHH4sI", b"RIFF", 36 + n, b"WAVE", b"fmt ", 16, 1, 1,
                       rate, rate, 1, 8, b"data", n) + b"\x80" * n


def page(body):
    return "<!doctype html><html><body>" + body + "</body></html>"


class Handler(BaseHTTPRequestHandler):
    def log_message(self, *args):
        pass

    def send(self, code, body=b"", ctype="application/json", cookies=()):
        if isinstance(body, str):
            body = body.encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(body)))
        for c in cookies:
            self.send_header("Set-Cookie", c)
        self.end_headers()
        self.wfile.write(body)

    def send_json(self, obj, code=200, cookies=()):
        self.send(code, json.dumps(obj), cookies=cookies)

    def send_html(self, text):
        self.send(200, text, "text/html; charset=utf-8")

    def do_GET(self):
        self.dispatch()

    def do_POST(self):
        self.dispatch()

    def dispatch(self):
        # an answer takes as long as over the internet: the app's info dialog drops a message
        # that comes while it opens (0.5 s), so an instant "NO RESULT" would never be seen
        time.sleep(0.4)
        url = urlsplit(self.path)
        host = url.hostname or urlsplit("//" + self.headers.get("Host", "")).hostname or ""
        self.query = parse_qs(url.query, keep_blank_values=True)
        self.form = {}
        if self.command == "POST":
            length = int(self.headers.get("Content-Length") or 0)
            data = self.rfile.read(length).decode("utf-8", "replace")
            self.form = {k: v[0] for k, v in parse_qs(data, keep_blank_values=True).items()}
        handler = HOSTS.get(host)
        if handler is None or handler(self, url.path) is False:
            self.send(404)

    def arg(self, name, default=""):
        return self.query.get(name, [default])[0]

    # ---- playlist server -------------------------------------------------
    def session(self):
        cookies = {}
        for part in self.headers.get("Cookie", "").split(";"):
            k, _, v = part.strip().partition("=")
            cookies[k.strip()] = v.strip()
        return SESSIONS.get(cookies.get("sessionid", ""))

    def login_answer(self, username, extra):
        sid, token = secrets.token_hex(16), secrets.token_hex(16)
        SESSIONS[sid] = (username, token)
        self.send_json(dict({"csrfmiddlewaretoken": token}, **extra),
                       cookies=["csrftoken=%s; Path=/" % token, "sessionid=%s; Path=/" % sid])

    def playlist_server(self, path):
        parts = [p for p in path.split("/") if p]
        if parts[:2] != ["api", "v1"]:
            return False
        parts = parts[2:]
        if parts == ["signup"] and self.command == "POST":
            name = self.form.get("username", "").strip()
            if not name or name in USERS:
                return self.send(200)
            pw = "".join(secrets.choice(string.ascii_letters + string.digits) for _ in range(8))
            with LOCK:
                USERS[name] = pw
                save()
            return self.login_answer(name, {"password": pw})
        if parts == ["login"] and self.command == "POST":
            name, pw = self.form.get("username", ""), self.form.get("password", "")
            if name not in USERS or USERS[name] != pw:
                return self.send(200)
            return self.login_answer(name, {})
        if len(parts) == 4 and parts[:2] == ["playlist", "last"]:
            n, p = int(parts[2]), int(parts[3])
            public = sorted((pl for pl in PLAYLISTS.values() if pl["pubblica"]), key=lambda pl: -pl["id"])
            return self.send_json({"csrfmiddlewaretoken": "", "playlists": public[(p - 1) * n:p * n]})
        if parts != ["playlist"]:
            return False
        sess = self.session()
        if sess is None:
            return self.send(403)
        user, token = sess
        if self.command == "GET":
            mine = [pl for pl in sorted(PLAYLISTS.values(), key=lambda pl: pl["id"]) if pl["proprietario"] == user]
            return self.send_json({"csrfmiddlewaretoken": token, "playlists": mine})
        f = self.form
        pid = f.get("id", "").strip()
        if pid:
            pl = PLAYLISTS.get(int(pid)) if pid.isdigit() else None
            if pl is None or pl["proprietario"] != user:
                return self.send(404)
            if "delete" in f:
                with LOCK:
                    del PLAYLISTS[pl["id"]]
                    save()
                return self.send_json(dict({"id": pl["id"]}, **pl))
        else:
            with LOCK:
                pl = {"id": SAVED["next_id"], "proprietario": user}
                SAVED["next_id"] += 1
        tempo = f.get("tempointro", "").strip().replace(",", ".")
        fields = {"pubblica": 1 if f.get("pubblica") == "1" else 0,
                  "intro": 1 if f.get("intro") == "1" else 0,
                  "tempointro": float(tempo) if tempo else 0.0,
                  "blob": f.get("blob", ""), "nome": f.get("nome", ""), "guid": f.get("guid", ""),
                  "proprietario": user, "id": pl["id"]}
        with LOCK:
            pl.clear()
            pl.update(fields)
            PLAYLISTS[pl["id"]] = pl
            save()
        self.send_json(dict({"id": pl["id"]}, **pl))

    # ---- YouTube and Google ------------------------------------------------
    def youtube_api(self, path):
        if path != "/youtube/v3/search":
            return False
        q = words(self.arg("q"))
        items = [{"id": {"kind": "youtube#video", "videoId": v["id"]},
                  "snippet": {"title": v["title"], "thumbnails": {"high": {
                      "url": "https://i.ytimg.com/vi/%s/hqdefault.jpg" % v["id"]}}}}
                 for v in CATALOG["videos"] if all(w in v["title"].lower() for w in q)]
        self.send_json({"items": items})

    def suggest(self, path):
        if path != "/complete/search":
            return False
        q = self.arg("q")
        titles = [v["title"] for v in CATALOG["videos"] if q.lower() in v["title"].lower()][:8]
        self.send(200, json.dumps([q, titles], separators=(",", ":")))

    def youtube(self, path):
        v = VIDEOS.get(self.arg("video_id"))
        if path != "/get_video_info" or v is None:
            return False
        formats = [{"quality": q, "url": "https://redirector.googlevideo.com/videoplayback?id=%s&quality=%d"
                    % (v["id"], q)} for q in (144, 360, 480)]
        self.send_json({"video_id": v["id"], "title": v["title"], "length_seconds": v["seconds"],
                        "formats": formats})

    def videoplayback(self, path):
        v = VIDEOS.get(self.arg("id"))
        if path != "/videoplayback" or v is None:
            return False
        self.send(200, wav(v["seconds"], int(self.arg("quality", "360")) * 20), "audio/wav")

    def ytimg(self, path):
        self.send(200, png(120, 90, path), "image/png")

    def discogs_img(self, path):
        self.send(200, png(150, 150, path), "image/png")

    # ---- Discogs -----------------------------------------------------------
    def discogs(self, path):
        parts = [p for p in path.split("/") if p]
        if parts == ["database", "search"]:
            q = words(self.arg("q"))
            return self.send_json({"results": [
                {"id": a["id"], "title": a["name"], "resource_url": "https://api.discogs.com/artists/%d" % a["id"],
                 "thumb": "https://i.discogs.com/artists/%d.png" % a["id"]}
                for a in CATALOG["artists"] if all(w in a["name"].lower() for w in q)]})
        key = int(parts[1]) if len(parts) >= 2 and parts[1].isdigit() else None
        if len(parts) == 3 and parts[0] == "artists" and parts[2] == "releases" and key in ARTISTS:
            return self.send_json({"releases": [
                {"id": al["id"], "title": al["title"], "resource_url": "https://api.discogs.com/releases/%d" % al["id"],
                 "thumb": "https://i.discogs.com/releases/%d.png" % al["id"]}
                for al in ARTISTS[key]["albums"]]})
        if len(parts) == 2 and parts[0] == "releases" and key in ALBUMS:
            al = ALBUMS[key]
            return self.send_json({"id": al["id"], "title": al["title"], "tracklist": [
                {"position": str(i), "title": t} for i, t in enumerate(al["tracks"], 1)]})
        self.send_json({"message": "Resource not found."}, 404)

    # ---- search engines and lyrics sites -------------------------------------
    def google(self, path):
        if path != "/search":
            return False
        links = "".join('<div class="g"><a href="/url?q=%s&amp;sa=U&amp;ved=0ah">%s</a></div>'
                        % (lyrics_link(e), html.escape(e["title"]))
                        for e in lyrics_matching(self.arg("q")) if e["site"] == "mtv")
        self.send_html(page(links))

    def bing(self, path):
        if path != "/search":
            return False
        links = "".join('<li class="b_algo"><h2><a href="%s">%s</a></h2></li>' % (lyrics_link(e), html.escape(e["title"]))
                        for e in lyrics_matching(self.arg("q")))
        self.send_html(page('<ol id="b_results">' + links + "</ol>"))

    def lyrics_page(self, path):
        host = urlsplit(self.path).hostname or self.headers.get("Host", "").split(":")[0]
        for e in CATALOG["lyrics"]:
            link = urlsplit(lyrics_link(e))
            if link.hostname == host and link.path == path:
                title = "<h1>%s</h1>" % html.escape(e["title"])
                if e["site"] == "mtv":
                    return self.send_html(page(title + "<blockquote>" + "<br />\n".join(e["lines"]) + "</blockquote>"))
                return self.send_html(page(title + '<div class="lyrics"><!--sse--><p>' + "<br>\n".join(e["lines"])
                                           + "</p><!--/sse--></div>"))
        return False


HOSTS = {
    "playlist-server.example": Handler.playlist_server,
    "www.googleapis.com": Handler.youtube_api,
    "suggestqueries.google.com": Handler.suggest,
    "www.youtube.com": Handler.youtube,
    "redirector.googlevideo.com": Handler.videoplayback,
    "i.ytimg.com": Handler.ytimg,
    "i.discogs.com": Handler.discogs_img,
    "api.discogs.com": Handler.discogs,
    "www.google.it": Handler.google,
    "www.bing.com": Handler.bing,
    "testicanzoni.mtv.it": Handler.lyrics_page,
    "genius.com": Handler.lyrics_page,
}

if __name__ == "__main__":
    server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 0), Handler)
    print("http://127.0.0.1:%d" % server.server_address[1], flush=True)
    server.serve_forever()
