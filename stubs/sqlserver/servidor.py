#!/usr/bin/env python3
# Plain SQL Server stand-in for tests and the example: speaks just enough TDS for Mono's
# SqlClient and hands each statement to SQLite; not a database server.
#
# Use:  python3 stubs/sqlserver/servidor.py [port=14330] [sqlite-file]
# Without a file, a temporary SQLite database is used for the run (shared by all connections,
# deleted at exit). Connection string: "Data Source=127.0.0.1,14330;Initial Catalog=teste;
# User ID=sa;Password=x;" (any user and password are accepted; no encryption).
# Translated, and only this: @@IDENTITY -> last_insert_rowid(), ISNULL( -> IFNULL(.
# Python 3 standard library only.

import datetime
import decimal
import os
import re
import shutil
import signal
import socketserver
import sqlite3
import struct
import sys
import tempfile
import threading
import uuid

BASE = datetime.datetime(1900, 1, 1)
COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])  # Latin1_General_CI_AS (code page 1252)
MORE, ERROR, COUNT, ATTN = 0x01, 0x02, 0x10, 0x20
DONE, DONEPROC, DONEINPROC = 0xFD, 0xFE, 0xFF
CURCMD = {'SELECT': 0xC1, 'INSERT': 0xC3, 'DELETE': 0xC4, 'UPDATE': 0xC5}


# ---- SQLite: declared column types become .NET types (via sqlite3 converters) ----

class Int4(int):
    """Value of a column declared INT/INTEGER/SMALLINT/TINYINT (sent as int, not bigint)."""


def _converter(parse):
    def convert(raw):
        text = raw.decode('utf-8', 'replace')
        try:
            return parse(text.strip())
        except (ValueError, ArithmeticError):
            return text
    return convert


for _name in ('DATETIME', 'SMALLDATETIME', 'DATETIME2', 'DATE', 'TIMESTAMP'):
    sqlite3.register_converter(_name, _converter(
        lambda s: datetime.datetime.fromisoformat(s).replace(tzinfo=None)))
for _name in ('DECIMAL', 'NUMERIC', 'MONEY', 'SMALLMONEY'):
    sqlite3.register_converter(_name, _converter(decimal.Decimal))
for _name in ('INT', 'INTEGER', 'SMALLINT', 'TINYINT'):
    sqlite3.register_converter(_name, _converter(lambda s: Int4(int(s))))


class Params(dict):
    """Parameters by name without '@', looked up case-insensitively as SQL Server does."""
    def __getitem__(self, key):
        return dict.__getitem__(self, key.lower())


RE_IDENTITY = re.compile(r'@@IDENTITY\b', re.I)
RE_ISNULL = re.compile(r'\bISNULL\s*\(', re.I)


def statements(sql):
    """Splits a batch into statements (SQLite runs one at a time)."""
    found, start = [], 0
    for i, ch in enumerate(sql):
        if ch == ';' and sqlite3.complete_statement(sql[start:i + 1]):
            found.append(sql[start:i + 1])
            start = i + 1
    found.append(sql[start:])
    return [s.strip() for s in found if s.strip().strip(';').strip()]


def sql_text(dt):
    return dt.strftime('%Y-%m-%d %H:%M:%S.') + '%03d' % (dt.microsecond // 1000)


# ---- TDS: reading requests ----

class Reader:
    def __init__(self, data, pos=0):
        self.data, self.pos = data, pos

    def take(self, n):
        if self.pos + n > len(self.data):
            raise ValueError('truncated TDS message')
        self.pos += n
        return self.data[self.pos - n:self.pos]

    def u8(self):
        return self.take(1)[0]

    def u16(self):
        return struct.unpack('<H', self.take(2))[0]

    def u32(self):
        return struct.unpack('<I', self.take(4))[0]

    def bvarchar(self):
        return self.take(2 * self.u8()).decode('utf-16-le')

    def name(self):
        """Transaction name: its length byte counts bytes, not characters."""
        return self.take(self.u8()).decode('utf-16-le')

    def plp(self):
        if struct.unpack('<Q', self.take(8))[0] == 0xFFFFFFFFFFFFFFFF:
            return None
        parts = []
        while True:
            n = self.u32()
            if n == 0:
                return b''.join(parts)
            parts.append(self.take(n))

    def skip_all_headers(self):
        self.pos += struct.unpack('<I', self.data[self.pos:self.pos + 4])[0]

    def value(self):
        """TYPE_INFO followed by a value, as in RPC parameters; gives a SQLite value."""
        t = self.u8()
        fixed = {0x1F: 0, 0x30: 1, 0x32: 1, 0x34: 2, 0x38: 4, 0x7F: 8, 0x3B: 4, 0x3E: 8,
                 0x7A: 4, 0x3C: 8, 0x3A: 4, 0x3D: 8}
        if t in fixed:
            kind = {0x30: 0x26, 0x32: 0x68, 0x34: 0x26, 0x38: 0x26, 0x7F: 0x26, 0x3B: 0x6D,
                    0x3E: 0x6D, 0x7A: 0x6E, 0x3C: 0x6E, 0x3A: 0x6F, 0x3D: 0x6F}.get(t)
            return scalar(kind, self.take(fixed[t])) if fixed[t] else None
        if t in (0x26, 0x68, 0x6D, 0x6E, 0x6F, 0x24):     # INTN BITN FLTN MONEYN DATETIMN GUID
            self.u8()
            return scalar(t, self.take(self.u8()))
        if t in (0x6A, 0x6C):                               # DECIMALN NUMERICN
            _, _, scale = self.take(3)
            raw = self.take(self.u8())
            if not raw:
                return None
            number = decimal.Decimal(int.from_bytes(raw[1:], 'little')).scaleb(-scale)
            return number_value(number if raw[0] else -number)
        if t == 0x28:                                       # DATEN
            raw = self.take(self.u8())
            return (datetime.date(1, 1, 1) + datetime.timedelta(
                int.from_bytes(raw, 'little'))).isoformat() if raw else None
        if t == 0x2A:                                       # DATETIME2N
            scale = self.u8()
            raw = self.take(self.u8())
            if not raw:
                return None
            units = int.from_bytes(raw[:-3], 'little') * 10 ** (7 - scale)
            return sql_text(datetime.datetime(1, 1, 1) + datetime.timedelta(
                days=int.from_bytes(raw[-3:], 'little'), microseconds=units // 10))
        if t in (0xA7, 0xAF, 0xE7, 0xEF, 0xA5, 0xAD):     # (N)VARCHAR (N)CHAR VARBINARY BINARY
            maxlen = self.u16()
            if t not in (0xA5, 0xAD):
                self.take(5)
            if maxlen == 0xFFFF:
                raw = self.plp()
            else:
                n = self.u16()
                raw = None if n == 0xFFFF else self.take(n)
        elif t in (0x23, 0x63, 0x22):                       # TEXT NTEXT IMAGE
            self.u32()
            if t != 0x22:
                self.take(5)
            n = self.u32()
            raw = None if n == 0xFFFFFFFF else self.take(n)
        else:
            raise ValueError('parameter type 0x%02X is not supported by this stand-in' % t)
        if raw is None or t in (0xA5, 0xAD, 0x22):
            return raw
        if t in (0xE7, 0xEF, 0x63):
            return raw.decode('utf-16-le')
        return raw.decode('cp1252', 'replace')


def number_value(number):
    return int(number) if number == number.to_integral_value() else float(number)


def scalar(kind, raw):
    """Fixed-size value of a nullable type (INTN, BITN, FLTN, MONEYN, DATETIMN, GUID)."""
    n = len(raw)
    if n == 0:
        return None
    if kind in (0x26, 0x68):
        return int.from_bytes(raw, 'little', signed=n > 1)
    if kind == 0x6D:
        return struct.unpack('<f' if n == 4 else '<d', raw)[0]
    if kind == 0x6E:
        cents = struct.unpack('<i', raw)[0] if n == 4 else \
            (struct.unpack('<i', raw[:4])[0] << 32) | struct.unpack('<I', raw[4:])[0]
        return number_value(decimal.Decimal(cents).scaleb(-4))
    if kind == 0x6F:
        if n == 4:
            days, minutes = struct.unpack('<HH', raw)
            return sql_text(BASE + datetime.timedelta(days=days, minutes=minutes))
        days, ticks = struct.unpack('<iI', raw)
        return sql_text(BASE + datetime.timedelta(days=days, milliseconds=round(ticks * 10 / 3)))
    return str(uuid.UUID(bytes_le=bytes(raw)))


# ---- TDS: writing answers ----

def bvarchar(text):
    raw = text.encode('utf-16-le')
    return bytes([len(raw) // 2]) + raw


def done(token, status, cmd=0, count=0):
    return struct.pack('<BHHQ', token, status, cmd, count)


def envchange(kind, new, old):
    body = bytes([kind]) + new + old
    return struct.pack('<BH', 0xE3, len(body)) + body


def error(message, number=50000, severity=16):
    raw = message.encode('utf-16-le')
    body = (struct.pack('<iBBH', number, 1, severity, len(raw) // 2) + raw +
            bvarchar('servidor.py') + bvarchar('') + struct.pack('<i', 1))
    return struct.pack('<BH', 0xAA, len(body)) + body


def column_type(values):
    """Chooses the TDS type of a result column from its non-null values."""
    values = [v for v in values if v is not None]
    kinds = {type(v) for v in values}
    if not values:
        return 'str', False
    if kinds <= {datetime.datetime}:
        return 'dt', 0
    if kinds <= {Int4}:
        return ('int4' if all(-2 ** 31 <= v < 2 ** 31 for v in values) else 'int8'), 0
    if kinds <= {Int4, int}:
        return 'int8', 0
    if decimal.Decimal in kinds and kinds <= {Int4, int, decimal.Decimal} and \
            all(isinstance(v, int) or v.is_finite() for v in values):
        scale = max(0, min(38, max(-v.as_tuple().exponent for v in values
                                   if isinstance(v, decimal.Decimal))))
        if all(abs(v) < 10 ** (38 - scale) for v in values):
            return 'dec', scale
    if kinds <= {Int4, int, float, decimal.Decimal}:
        return 'flt', 0
    if kinds <= {bytes}:
        return 'bin', any(len(v) > 8000 for v in values)
    return 'str', any(len(str(v)) > 4000 for v in values)


def type_info(kind, extra):
    if kind in ('str', 'bin'):
        size = struct.pack('<H', 0xFFFF if extra else 8000)
        return b'\xE7' + size + COLLATION if kind == 'str' else b'\xA5' + size
    return {'dt': b'\x6F\x08', 'int4': b'\x26\x04', 'int8': b'\x26\x08', 'flt': b'\x6D\x08',
            'dec': bytes([0x6A, 17, 38, extra])}[kind]


def encode(kind, extra, v):
    if kind in ('str', 'bin'):
        if v is None:
            return b'\xFF' * (8 if extra else 2)
        raw = v if kind == 'bin' else str(v).encode('utf-16-le')
        if not extra:
            return struct.pack('<H', len(raw)) + raw
        return struct.pack('<Q', len(raw)) + (struct.pack('<I', len(raw)) + raw if raw else b'') + \
            b'\0\0\0\0'
    if v is None:
        return b'\x00'
    if kind == 'dt':
        delta = v - BASE
        ticks = round((delta.seconds * 1000 + delta.microseconds / 1000) * 0.3)
        return b'\x08' + struct.pack('<iI', delta.days, min(ticks, 300 * 86400 - 1))
    if kind == 'int4':
        return b'\x04' + struct.pack('<i', v)
    if kind == 'int8':
        return b'\x08' + struct.pack('<q', v)
    if kind == 'flt':
        return b'\x08' + struct.pack('<d', float(v))
    n = int(decimal.Decimal(v).scaleb(extra).to_integral_value())
    return bytes([17, 1 if n >= 0 else 0]) + abs(n).to_bytes(16, 'little')


def result_set(description, rows):
    columns = [column_type([row[i] for row in rows]) for i in range(len(description))]
    out = [struct.pack('<BH', 0x81, len(columns))]
    for (kind, extra), d in zip(columns, description):
        out.append(struct.pack('<IH', 0, 0x0009) + type_info(kind, extra) + bvarchar(d[0][:128]))
    for row in rows:
        out.append(b'\xD1' + b''.join(encode(k, e, v) for (k, e), v in zip(columns, row)))
    return out


# ---- one client connection ----

class Session(socketserver.BaseRequestHandler):
    counter = transactions = 0
    lock = threading.Lock()

    def setup(self):
        with Session.lock:
            Session.counter += 1
            self.id = Session.counter
        self.packet_size = 4096
        self.tran = 0
        self.db = sqlite3.connect(DATABASE, timeout=30, isolation_level=None,
                                  detect_types=sqlite3.PARSE_DECLTYPES)

    def finish(self):
        self.db.close()

    def log(self, text):
        print('[%d] %s' % (self.id, text), flush=True)

    def receive(self):
        kind, status, payload = None, 0, []
        while True:
            header = self.exactly(8)
            if header is None:
                return None
            length = struct.unpack('>H', header[2:4])[0]
            if kind is None:
                kind, status = header[0], header[1]
            payload.append(self.exactly(length - 8) or b'')
            if header[1] & 0x01:
                return kind, status, b''.join(payload)

    def exactly(self, n):
        data = b''
        while len(data) < n:
            part = self.request.recv(n - len(data))
            if not part:
                return None
            data += part
        return data

    def send(self, tokens, kind=0x04):
        data = b''.join(tokens)
        size = self.packet_size - 8
        chunks = [data[i:i + size] for i in range(0, len(data), size)] or [b'']
        for number, chunk in enumerate(chunks, 1):
            last = 1 if number == len(chunks) else 0
            self.request.sendall(struct.pack('>BBHHBB', kind, last, len(chunk) + 8, 0,
                                             number % 256, 0) + chunk)

    def handle(self):
        try:
            while True:
                message = self.receive()
                if message is None:
                    return
                kind, status, payload = message
                if status & 0x18 and self.db.in_transaction:     # pooled connection reset
                    self.db.execute('ROLLBACK')
                    self.tran = 0
                handler = {0x12: self.prelogin, 0x10: self.login, 0x01: self.batch,
                           0x03: self.rpc, 0x0E: self.transaction,
                           0x06: lambda p: [done(DONE, ATTN)]}.get(kind)
                if handler is None:
                    self.send([error('TDS packet type %d is not supported' % kind),
                               done(DONE, ERROR)])
                else:
                    try:
                        tokens = handler(payload)
                    except (ValueError, IndexError, struct.error) as e:
                        self.log('bad request: %s' % e)
                        tokens = [error('bad request: %s' % e), done(DONE, ERROR)]
                    self.send(tokens)
        except OSError as e:
            self.log('connection closed: %s' % e)

    def prelogin(self, payload):
        options = [(0, bytes([11, 0, 0x0C, 0x38, 0, 0])),  # version 11.0.3128
                   (1, b'\x02'),                           # ENCRYPT_NOT_SUP
                   (2, b'\x00'), (4, b'\x00')]             # instance ok, no MARS
        offset, head, body = 5 * len(options) + 1, b'', b''
        for token, data in options:
            head += struct.pack('>BHH', token, offset + len(body), len(data))
            body += data
        return [head + b'\xFF' + body]

    def login(self, payload):
        self.packet_size = max(512, min(32767, struct.unpack('<I', payload[8:12])[0] or 4096))
        start, chars = struct.unpack('<HH', payload[68:72])
        database = payload[start:start + 2 * chars].decode('utf-16-le') or 'master'
        ack = b'\x01\x74\x00\x00\x04' + bvarchar('Microsoft SQL Server') + bytes([11, 0, 0x0C, 0x38])
        size = bvarchar(str(self.packet_size))
        return [envchange(1, bvarchar(database), bvarchar('master')),
                envchange(7, b'\x05' + COLLATION, b'\x00'),
                envchange(4, size, size),
                struct.pack('<BH', 0xAD, len(ack)) + ack,
                done(DONE, 0)]

    def batch(self, payload):
        reader = Reader(payload)
        reader.skip_all_headers()
        sql = payload[reader.pos:].decode('utf-16-le')
        tokens, failed = self.run(sql, (), DONE)
        last = tokens.pop()                                 # the batch's last DONE: no MORE bit
        status = struct.unpack('<H', last[1:3])[0] & ~MORE
        return tokens + [last[:1] + struct.pack('<H', status) + last[3:]]

    def rpc(self, payload):
        reader = Reader(payload)
        reader.skip_all_headers()
        n = reader.u16()
        if n == 0xFFFF:                                     # procedure by number
            number = reader.u16()
            name = 'sp_executesql' if number == 10 else 'procedure #%d' % number
        else:
            name = reader.take(2 * n).decode('utf-16-le')
        reader.u16()
        values = []
        while reader.pos < len(payload) and payload[reader.pos] not in (0x80, 0xFF):
            param = reader.bvarchar()
            reader.u8()
            values.append((param, reader.value()))
        if name.lower().split('.')[-1] != 'sp_executesql' or not values:
            self.log('RPC %s refused' % name)
            tokens, failed = [error('stored procedures (%s) are not supported by this stand-in'
                                    % name)], True
        else:
            params = Params((p.lstrip('@').lower(), v) for p, v in values[2:])
            tokens, failed = self.run(values[0][1] or '', params, DONEINPROC)
        return tokens + [b'\x79\x00\x00\x00\x00', done(DONEPROC, ERROR if failed else 0)]

    def run(self, sql, params, token):
        """Runs each statement of the text; gives the answer tokens and whether one failed."""
        tokens = []
        for statement in statements(sql):
            statement = RE_ISNULL.sub('IFNULL(', RE_IDENTITY.sub('last_insert_rowid()', statement))
            self.log(statement + ('   ' + shown(params) if params else ''))
            try:
                cursor = self.db.execute(statement, params)
                if cursor.description:
                    rows = cursor.fetchall()
                    tokens += result_set(cursor.description, rows)
                    tokens.append(done(token, MORE | COUNT, 0xC1, len(rows)))
                else:
                    cmd = CURCMD.get(statement.split(None, 1)[0].upper(), 0)
                    counted = cursor.rowcount >= 0              # -1 unless INSERT/UPDATE/DELETE
                    tokens.append(done(token, MORE | (COUNT if counted else 0), cmd,
                                       max(cursor.rowcount, 0)))
            except Exception as e:
                self.log('error: %s' % e)
                return tokens + [error(str(e)), done(token, MORE | ERROR)], True
        return tokens or [done(token, MORE)], False

    def transaction(self, payload):
        reader = Reader(payload)
        reader.skip_all_headers()
        request = reader.u16()
        tokens = []
        try:
            if request == 5:                                  # begin
                reader.u8()
                self.begin(tokens, reader.name())
            elif request in (7, 8):                           # commit, rollback
                name = reader.name()
                if request == 8 and name and self.rollback_to(name):
                    return [done(DONE, 0)]
                self.log('COMMIT' if request == 7 else 'ROLLBACK')
                if self.db.in_transaction:
                    self.db.execute('COMMIT' if request == 7 else 'ROLLBACK')
                tokens.append(envchange(9 if request == 7 else 10, b'\x00',
                                        b'\x08' + struct.pack('<Q', self.tran)))
                self.tran = 0
                if reader.pos < len(payload) and reader.u8() & 1:
                    reader.u8()
                    self.begin(tokens, reader.name())
            elif request == 9:                                # save point
                name = reader.name()
                self.log('SAVEPOINT ' + name)
                self.db.execute('SAVEPOINT "%s"' % name.replace('"', '""'))
        except sqlite3.Error as e:
            self.log('error: %s' % e)
            return tokens + [error(str(e)), done(DONE, ERROR)]
        return tokens + [done(DONE, 0)]

    def begin(self, tokens, name):
        self.log('BEGIN TRANSACTION ' + name)
        self.db.execute('BEGIN')
        with Session.lock:
            Session.transactions += 1
            self.tran = Session.transactions
        tokens.append(envchange(8, b'\x08' + struct.pack('<Q', self.tran), b'\x00'))

    def rollback_to(self, name):
        try:
            self.db.execute('ROLLBACK TO "%s"' % name.replace('"', '""'))
        except sqlite3.Error:
            return False
        self.log('ROLLBACK TO ' + name)
        return True


def shown(params):
    def short(v):
        if isinstance(v, bytes):
            return '<%d bytes>' % len(v)
        return repr(v) if len(repr(v)) <= 60 else repr(v)[:50] + '...(%d chars)' % len(v)
    return ', '.join('@%s=%s' % (k, short(v)) for k, v in params.items())


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


if __name__ == '__main__':
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 14330
    folder = None
    if len(sys.argv) > 2 and sys.argv[2] != ':memory:':
        DATABASE = sys.argv[2]
    else:
        folder = tempfile.mkdtemp(prefix='sqlserver-stand-in-')
        DATABASE = os.path.join(folder, 'dados.db')
    signal.signal(signal.SIGTERM, lambda *a: sys.exit(0))
    server = Server(('127.0.0.1', port), Session)
    print('SQL Server stand-in on 127.0.0.1,%d; SQLite database: %s' %
          (port, DATABASE if folder is None else 'temporary, for this run'), flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass
    finally:
        server.server_close()
        if folder:
            shutil.rmtree(folder, ignore_errors=True)
