#!/usr/bin/env python3
# Stand-in for a NetApp storage system's ONTAP API (ZAPI), which can't be had here: answers the sensor's three
# APIs from a JSON file. Usage: python3 stubs/ontap.py DATA.json PORT [PEM]; with a PEM (certificate and key) HTTPS.
import base64, json, ssl, sys
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import escape

NS = '{http://www.netapp.com/filer/admin}'
data = json.load(open(sys.argv[1]))


def tags(values):
    return ''.join('<%s>%s</%s>' % (k, escape(str(v)), k) for k, v in values.items())


def answer(name, uuid):
    if name == 'system-get-version':
        version = tags(dict(zip(['generation', 'major', 'minor'], data['version'])))
        return '<version-tuple><system-version-tuple>%s</system-version-tuple></version-tuple>' % version
    if name == 'system-get-ontapi-version':
        return tags(dict(zip(['major-version', 'minor-version'], data['ontapi'])))
    if name == 'perf-object-get-instances' and uuid in data['lifs']:
        counters = ''.join('<counter-data>%s</counter-data>' % tags({'name': k, 'value': v}) for k, v in data['lifs'][uuid].items())
        return '<instances><instance-data><uuid>%s</uuid><counters>%s</counters></instance-data></instances>' % (escape(uuid), counters)
    return None


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers['Content-Length']))
        if self.headers['Authorization'] != 'Basic ' + base64.b64encode(data['login'].encode()).decode():
            self.send_response(401)
            self.send_header('Content-Length', '0')
            self.end_headers()
            return
        api = ET.fromstring(body)[0]
        name, uuid = api.tag.replace(NS, ''), api.findtext('%sinstance-uuids/%sinstance-uuid' % (NS, NS))
        results = answer(name, uuid)
        if results is None:
            results = '<results status="failed" reason="%s" errno="13005"/>' % escape('No such API or LIF: %s %s' % (name, uuid or ''), {'"': '&quot;'})
        else:
            results = '<results status="passed">%s</results>' % results
        reply = ('<netapp version="1.0" xmlns="%s">%s</netapp>' % (NS.strip('{}'), results)).encode()
        self.send_response(200)
        self.send_header('Content-Type', 'text/xml')
        self.send_header('Content-Length', str(len(reply)))
        self.end_headers()
        self.wfile.write(reply)


server = ThreadingHTTPServer(('127.0.0.1', int(sys.argv[2])), Handler)
if len(sys.argv) > 3:
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(sys.argv[3])
    server.socket = context.wrap_socket(server.socket, server_side=True, do_handshake_on_connect=False)
server.serve_forever()
