"""Stand-in for the mail server that sendlog talks to, on Debian's aiosmtpd.

Listens on 127.0.0.1:587, requires STARTTLS (TLS 1.0 allowed, as Mono's SmtpClient offers only
that), advertises AUTH and accepts the login, and stores each message in a Maildir with
X-Envelope-From, X-Envelope-To (every recipient, Bcc included) and X-Auth-Login headers in front.
Usage: /usr/bin/python3 smtpd.py CERT KEY MAILDIR
"""
import mailbox
import signal
import ssl
import sys

from aiosmtpd.controller import Controller
from aiosmtpd.smtp import AuthResult


class Handler:
    def __init__(self, maildir):
        self.maildir = mailbox.Maildir(maildir)

    async def handle_DATA(self, server, session, envelope):
        headers = "X-Envelope-From: %s\r\nX-Envelope-To: %s\r\nX-Auth-Login: %s\r\n" % (
            envelope.mail_from, ", ".join(envelope.rcpt_tos), session.auth_data)
        self.maildir.add(headers.encode() + envelope.original_content)
        return "250 Message accepted for delivery"


def authenticate(server, session, envelope, mechanism, auth_data):
    return AuthResult(success=True, auth_data=auth_data.login.decode())


cert, key, maildir = sys.argv[1:4]
context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.minimum_version = ssl.TLSVersion.TLSv1
context.set_ciphers("DEFAULT:@SECLEVEL=0")
context.load_cert_chain(cert, key)
controller = Controller(Handler(maildir), hostname="127.0.0.1", port=587, tls_context=context,
                        require_starttls=True, authenticator=authenticate)
controller.start()
print("mail stand-in: storing messages in " + maildir, flush=True)
signal.pause()
