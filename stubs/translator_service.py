#!/usr/bin/env python3
"""Stand-in for the translator web service (http://translator-service.example/v5/translator.asmx),
which can't be had here. It answers the SOAP 1.1 calls of lanteNex.Translator.Translator and hands
the work on to Debian packages: apertium translates, espeak-ng speaks, iso-codes names the languages.

Usage: translator_service.py PORT -- listens on 127.0.0.1:PORT; the program reaches it through
http_proxy=http://127.0.0.1:PORT, so each request line carries the service's full URL.
"""
import http.server
import json
import os
import re
import shutil
import signal
import subprocess
import sys
import tempfile
import urllib.parse
import uuid
import xml.etree.ElementTree as ET
from xml.sax.saxutils import escape

NS = 'http://translator-service.example/v5/'
SOAP_NS = 'http://schemas.xmlsoap.org/soap/envelope/'
ISO_639 = '/usr/share/iso-codes/json/iso_639-2.json'
SERVICES = ['BING', 'GOOGLE']  # both are served by the same engine
SOUND_DIR = tempfile.mkdtemp(prefix='translator-sound-')


class Fault(Exception):
    pass


def languages_by_code():
    """Two-letter code -> (three-letter code, English name) from iso-codes."""
    with open(ISO_639) as f:
        entries = json.load(f)['639-2']
    return {e['alpha_2']: (e['alpha_3'], e['name'].split(';')[0]) for e in entries if 'alpha_2' in e}


def installed_pairs():
    """(from, to) two-letter codes -> the apertium mode that translates them."""
    alpha2 = {alpha3: code for code, (alpha3, _) in languages_by_code().items()}
    modes = subprocess.run(['apertium', '-l'], capture_output=True, text=True).stdout.split()
    pairs = {}
    for mode in modes:
        m = re.fullmatch(r'([a-z]{3})-([a-z]{3})', mode)
        if m and m.group(1) in alpha2 and m.group(2) in alpha2:
            pairs[(alpha2[m.group(1)], alpha2[m.group(2)])] = mode
    return pairs


def apertium(mode, text, mark_unknown=False):
    args = ['apertium', mode] if mark_unknown else ['apertium', '-u', mode]
    done = subprocess.run(args, input=text, capture_output=True, text=True)
    if done.returncode != 0:
        raise Fault(done.stderr.strip() or 'apertium failed')
    return done.stdout.strip()


def languages_for_translate_locale(service):
    return sorted({code for pair in installed_pairs() for code in pair})


def languages_for_translate_name(service, locale, languages):
    names = languages_by_code()
    return [names[code][1] if code in names else code for code in languages]


def translate_array(service, texts, source, target):
    pairs = installed_pairs()
    if not source:
        # Auto Detect: the source whose pair into the target leaves the fewest unknown words.
        candidates = [pair for pair in pairs if pair[1] == target]
        if not candidates:
            raise Fault('No installed language pair translates into "%s".' % target)
        source = min(candidates, key=lambda pair: sum(
            apertium(pairs[pair], text, True).count('*') for text in texts))[0]
    mode = pairs.get((source, target))
    if mode is None:
        raise Fault('The language pair "%s" to "%s" is not supported.' % (source, target))
    return [apertium(mode, text.strip()) for text in texts]


def speak(service, text, lang, base_url):
    name = uuid.uuid4().hex + '.wav'
    args = ['espeak-ng', '-w', os.path.join(SOUND_DIR, name)]
    if lang:
        args += ['-v', lang]
    done = subprocess.run(args + ['--', text], capture_output=True, text=True)
    if done.returncode != 0:
        raise Fault(done.stderr.strip() or 'espeak-ng failed')
    return base_url + 'sound/' + name


def envelope(body):
    return ('<?xml version="1.0" encoding="utf-8"?>'
            '<soap:Envelope xmlns:soap="%s"><soap:Body>%s</soap:Body></soap:Envelope>' % (SOAP_NS, body))


def result_xml(method, result):
    if isinstance(result, list):
        inner = ''.join('<string>%s</string>' % escape(item) for item in result)
    else:
        inner = escape(result)
    return envelope('<{0}Response xmlns="{1}"><{0}Result>{2}</{0}Result></{0}Response>'.format(method, NS, inner))


class Handler(http.server.BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def url(self):
        url = urllib.parse.urlsplit(self.path)
        return url.netloc or self.headers.get('Host', ''), url.path

    def reply(self, status, content_type, data):
        self.send_response(status)
        self.send_header('Content-Type', content_type)
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        host, path = self.url()
        m = re.fullmatch(r'/v5/sound/([0-9a-f]{32}\.wav)', path)
        if not m or not os.path.exists(os.path.join(SOUND_DIR, m.group(1))):
            self.reply(404, 'text/plain', b'not found')
            return
        with open(os.path.join(SOUND_DIR, m.group(1)), 'rb') as f:
            self.reply(200, 'audio/wav', f.read())

    def do_POST(self):
        host, path = self.url()
        request = self.rfile.read(int(self.headers.get('Content-Length', 0)))
        if path != '/v5/translator.asmx':
            self.reply(404, 'text/plain', b'not found')
            return
        try:
            body = ET.fromstring(request).find('{%s}Body' % SOAP_NS)
            call = body[0]
            method = call.tag.split('}')[-1]
            args = {}
            for param in call:
                name = param.tag.split('}')[-1]
                if name in ('texts', 'languages'):
                    args[name] = [item.text or '' for item in param.findall('{%s}string' % NS)]
                else:
                    args[name] = param.text or ''
            if method == 'Services':
                result = SERVICES
            elif method == 'LanguagesForTranslateLocale':
                result = languages_for_translate_locale(args.get('service'))
            elif method == 'LanguagesForTranslateName':
                result = languages_for_translate_name(args.get('service'), args.get('locale'),
                                                      args.get('languages') or [])
            elif method == 'TranslateArray':
                result = translate_array(args.get('service'), args.get('texts') or [], args.get('from', ''),
                                         args.get('to', ''))
            elif method == 'Speak':
                result = speak(args.get('service'), args.get('text', ''), args.get('lang', ''),
                               'http://%s/v5/' % host)
            else:
                raise Fault('Unknown method "%s".' % method)
            self.reply(200, 'text/xml; charset=utf-8', result_xml(method, result).encode('utf-8'))
        except Exception as error:
            fault = envelope('<soap:Fault><faultcode>soap:Server</faultcode><faultstring>%s</faultstring>'
                             '</soap:Fault>' % escape(str(error)))
            self.reply(500, 'text/xml; charset=utf-8', fault.encode('utf-8'))


if __name__ == '__main__':
    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
    server = http.server.ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1])), Handler)
    try:
        server.serve_forever()
    finally:
        shutil.rmtree(SOUND_DIR, ignore_errors=True)
