#!/usr/bin/env python3
"""Stand-in for the insurer's agent portal, which can't be reached from here.

Usage: portal.py PORT DATAFILE

Serves, over HTTPS on 127.0.0.1:PORT, the pages that URLclass.cs requests: login, policy
search, the policy tracker (behind a captcha for agents and CLIAs), policy details, lapsed
policies, birthday reminders and a CLIA's agency list. Every answer is computed from the
JSON data file (users, agencies, policies; an optional "today" fixes the date) and the
request. Tables have the line shape that agentlogic.cs reads. Each captcha code is also
printed to standard output, for tests and tries. A certificate for localhost is made with
openssl where none is there, and trusted for Mono with cert-sync --user.
"""
import datetime
import http.server
import json
import os
import random
import secrets
import ssl
import struct
import subprocess
import sys
import urllib.parse

HERE = os.path.dirname(os.path.abspath(__file__))
CERT = os.path.join(HERE, "localhost.crt")
KEY = os.path.join(HERE, "localhost.key")
PAGE_ROWS = 10
MAX_PAGES = 52
LISTINGS = {"AgentsPoliciesSearch": "search", "AgentPolicyTracker": "tracker",
            "AgentLapsedPolicies": "lapsed", "AgentBirthdayList": "birthday"}
EMPTY = {"search": "No Record Found", "birthday": "No Record Found",
         "tracker": "No policies found for the given condition",
         "lapsed": "There are no lapsed policies under this agency code."}
HEADINGS = {"search": ["S.No", "Policy No", "Plan", "Sum Assured", "Mode", "DOC"],
            "tracker": ["S.No", "Policy No", "Name", "Plan", "Term", "Sum Assured", "Premium", "FUP", "DOC", "Mode"],
            "lapsed": ["S.No", "Policy No", "Name", "Premium", "FUP", "Mode", "Total Premium", "Lost Commission", "DOC"],
            "birthday": ["S.No", "Name", "Date of Birth", "Policy No"]}
# 3x5 digit glyphs for the captcha image, a row of three pixels a string
DIGITS = ["111101101101111", "010110010010111", "111001111100111", "111001111001111", "101101111001001",
          "111100111001111", "111100111101111", "111001001001001", "111101111101111", "111101111001111"]

data = {}
sessions = {}


def day(text):
    return datetime.datetime.strptime(text, "%d/%m/%Y").date()


def today():
    return day(data["today"]) if data.get("today") else datetime.date.today()


def row(kind, p):
    if kind == "search":
        return [p["number"], p["plan"], p["sum_assured"], p["mode"], p["doc"]]
    if kind == "tracker":
        return [p["number"], p["name"], p["plan"], p["term"], p["sum_assured"], p["premium"], p["fup"], p["doc"], p["mode"]]
    if kind == "lapsed":
        return [p["number"], p["name"], p["premium"], p["fup"], p["mode"], p["total_premium"], p["lost_commission"], p["doc"]]
    return [p["name"], p["dob"], p["number"]]


def next_birthday(dob, now):
    for year in (now.year, now.year + 1):
        try:
            birthday = dob.replace(year=year)
        except ValueError:  # 29 February outside a leap year
            birthday = datetime.date(year, 3, 1)
        if birthday >= now:
            return birthday


def listing(session, kind, form):
    """The rows of one listing for this session's agencies, found by the query's own rule."""
    policies = [p for p in data["policies"] if p["agency"] in scope(session)]
    if kind == "search":
        low, high = day(field(form, "fromDOC")), day(field(form, "toDOC"))
        found = [p for p in policies if low <= day(p["doc"]) <= high]
    elif kind == "tracker":
        low, high = day(field(form, "FUPFromDate")), day(field(form, "FUPToDate"))
        found = sorted((p for p in policies if low <= day(p["fup"]) <= high), key=lambda p: day(p["fup"]))
    elif kind == "lapsed":
        found = [p for p in policies if p.get("lapsed")]
    else:  # birthdays today and in the six days after it
        now = today()
        found = [p for p in policies if (next_birthday(day(p["dob"]), now) - now).days < 7]
    return [row(kind, p) for p in found][:PAGE_ROWS * MAX_PAGES]


def scope(session):
    user = session["user"]
    if user["role"] == "clia" and session.get("agency"):
        return [session["agency"]]
    return user["agencies"]


def field(form, name):
    """A form value by the end of its name, as the portlets prefix every field."""
    for key, values in form.items():
        if key.endswith("{actionForm." + name + "}") or key.endswith(name):
            return values[0].strip()
    return ""


def table(kind, rows, first):
    lines = ['<table class="displayTable" width="100%">',
             '<tr class="tableHeadingBG">' + "".join("<th>%s</th>" % h for h in HEADINGS[kind]) + "</tr>"]
    for number, cells in enumerate(rows, first):
        lines.append("<tr>")
        if kind == "tracker":
            lines.append('<td><input type="radio" name="Agent_policy_tracker_portletpolicyNo" value="%s"></td>' % cells[0])
        for cell in [number] + cells:
            lines.append('<td><span class="displayTableData">%s</span></td>' % cell)
        lines.append("</tr>")
    lines.append("</table>")
    return "\n".join(lines)


def page_count(rows):
    return max(1, -(-len(rows) // PAGE_ROWS))


def page_of(session, kind):
    state = session["listings"][kind]
    rows, page = state["rows"], state["page"]
    pages = page_count(rows)
    shown = rows[(page - 1) * PAGE_ROWS:page * PAGE_ROWS]
    return table(kind, shown, (page - 1) * PAGE_ROWS + 1) + "\n<div>Page %d of %d</div>" % (page, pages)


def agency_list(session):
    lines = ['<table width="600">',
             '<tr style="background-color=;background-color:#000066;color:#ffff99;font-family:Arial,Courier;font-size:9pt;"><td>Agency Code</td>',
             '<td align="center">Name</td>', "<td>App. Date</td>", "<td>Branch Code</td>", "<td>Club Code</td>",
             " <td>License Exp Date</td></tr>"]
    for agency in data["agencies"]:
        if agency["code"] in session["user"]["agencies"]:
            lines += ["<tr>", '<td><a href="#"><span>%s</span></a></td>' % agency["code"]]
            lines += ["<td>%s</td>" % agency[k] for k in ("name", "app_date", "branch", "club", "licence_expiry")]
            lines.append("</tr>")
    lines.append("</table>")
    return "\n".join(lines)


def captcha_image(code):
    """A 24-bit BMP with the code drawn in black on white."""
    scale, width, height = 4, 16 * len(code) + 8, 28
    pixels = [[255] * width for _ in range(height)]
    for n, digit in enumerate(code):
        for cell, bit in enumerate(DIGITS[int(digit)]):
            if bit == "1":
                for y in range(scale):
                    for x in range(scale):
                        pixels[4 + (cell // 3) * scale + y][8 + n * 16 + (cell % 3) * scale + x] = 0
    stride = (width * 3 + 3) & ~3
    body = b"".join(bytes(v for v in pixels[y] for _ in range(3)).ljust(stride, b"\0") for y in reversed(range(height)))
    return (b"BM" + struct.pack("<IHHI", 54 + len(body), 0, 0, 54)
            + struct.pack("<IiiHHIIiiII", 40, width, height, 1, 24, 0, len(body), 2835, 2835, 0, 0) + body)


class Portal(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        self.answer({})

    def do_POST(self):
        length = int(self.headers.get("Content-Length") or 0)
        self.answer(urllib.parse.parse_qs(self.rfile.read(length).decode("utf-8"), keep_blank_values=True))

    def answer(self, form):
        url = urllib.parse.urlsplit(self.path)
        query = urllib.parse.parse_qs(url.query, keep_blank_values=True)
        if url.path == "/LICEPS/login":
            return self.login(form)
        session = sessions.get(self.cookie())
        if session is None:
            return self.send(401, "<html><body>Session expired. Please log in again.</body></html>")
        if url.path == "/LICEPS/Captcha.jpeg":
            session["captcha"] = "".join(random.choice("0123456789") for _ in range(5))
            print("captcha " + session["captcha"], flush=True)
            return self.send(200, captcha_image(session["captcha"]), "image/bmp")
        action = (query.get(field(query, "_windowLabel") + "_actionOverride") or [""])[0].rsplit("/", 2)
        pagechange = field(query, "_pagechange") or field(query, "_pageLabel")
        if action[-1] in ("pageSelector", "PageSelector"):
            kind = LISTINGS[action[-2]]
            state = session["listings"][kind]
            state["page"] = min(page_count(state["rows"]), state["page"] + 1 if field(form, "pageSelect") == "N" else int(field(form, "goToPage")))
            return self.page(page_of(session, kind))
        if action[-1] == "getPoliciesForAgent":
            needs_captcha = "captchaNo" in "".join(form)
            if needs_captcha and field(form, "captchaNo") != session.pop("captcha", None):
                return self.page('<div class="error">Invalid captcha key entered</div>')
            return self.show(session, "tracker", form)
        if action[-1] == "getAgencyCode":
            return self.show(session, "search", form)
        if action[-1] == "showPolicyDetails":
            number = field(form, "policyNo")
            policy = next((p for p in data["policies"] if p["number"] == number and p["agency"] in scope(session)), None)
            if policy is None:
                return self.page("<div>No Record Found</div>")
            return self.page("<table>" + "".join("<tr><td>%s</td><td>%s</td></tr>" % kv for kv in policy.items()) + "</table>")
        if action[-1] == "getAgentDetails":
            code = field(query, "agCode")
            if code not in session["user"]["agencies"]:
                return self.page('<div class="error">Agency %s is not under this CLIA</div>' % code)
            session["agency"] = code
            return self.page("<div>Agency %s selected</div>" % code)
        if "Lapsed" in pagechange:
            return self.show(session, "lapsed", form)
        if pagechange == "AgtPolHolderBirthdayReminder":
            return self.show(session, "birthday", form)
        if pagechange == "CLIA_Agent_Select":
            return self.page(agency_list(session))
        return self.page("<form><h3>%s</h3></form>" % (pagechange or "Home"))

    def login(self, form):
        user = next((u for u in data["users"] if u["id"] == field(form, "userid")), None)
        if user is None or user["password"] != field(form, "password"):
            return self.send(401, "<html><body>Invalid user id or password</body></html>")
        token = secrets.token_hex(16)
        sessions[token] = {"user": user, "listings": {}}
        return self.send(200, "<html><body>Welcome %s</body></html>" % user["id"], cookie=token)

    def show(self, session, kind, form):
        rows = listing(session, kind, form)
        if not rows:
            return self.page("<div>%s</div>" % EMPTY[kind])
        session["listings"][kind] = {"rows": rows, "page": 1}
        return self.page(page_of(session, kind))

    def cookie(self):
        for part in (self.headers.get("Cookie") or "").split(";"):
            name, _, value = part.strip().partition("=")
            if name == "JSESSIONID":
                return value
        return None

    def page(self, body):
        self.send(200, "<html><body>\n%s\n</body></html>" % body)

    def send(self, status, body, kind="text/html; charset=utf-8", cookie=None):
        body = body.encode("utf-8") if isinstance(body, str) else body
        self.send_response(status)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(body)))
        if cookie:
            self.send_header("Set-Cookie", "JSESSIONID=%s; Path=/" % cookie)
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, format, *args):
        sys.stderr.write("%s\n" % (format % args))


def main():
    port, datafile = int(sys.argv[1]), sys.argv[2]
    with open(datafile, encoding="utf-8") as f:
        data.update(json.load(f))
    if not os.path.exists(CERT):
        subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-days", "3650", "-subj", "/CN=localhost",
                        "-addext", "subjectAltName=DNS:localhost,IP:127.0.0.1", "-keyout", KEY, "-out", CERT],
                       check=True, stdout=subprocess.DEVNULL, stderr=subprocess.DEVNULL)
    # Twice: where the store trusts the localhost certificate of another clone, the first pass
    # writes this one under the same file name and then removes that file with the old one.
    for _ in range(2):
        subprocess.run(["cert-sync", "--quiet", "--user", CERT], check=True, stdout=subprocess.DEVNULL)
    server = http.server.ThreadingHTTPServer(("127.0.0.1", port), Portal)
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(CERT, KEY)
    server.socket = context.wrap_socket(server.socket, server_side=True)
    print("portal listening on %d" % port, flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
