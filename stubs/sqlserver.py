#!/usr/bin/env python3
"""Stand-in for SQL Server, where none can be had: a TDS listener on 127.0.0.1:1433 that runs each
query it is sent on an SQLite database built from the .sql files named on its command line, and
answers with the real rows. Any login is taken; no encryption. Usage: sqlserver.py FILE.sql..."""
import datetime, socketserver, sqlite3, struct, sys

sqlite3.register_converter("BIT", lambda v: v != b"0")
sqlite3.register_converter("DATETIME", lambda v: datetime.datetime.fromisoformat(v.decode()))
db = sqlite3.connect(":memory:", check_same_thread=False, detect_types=sqlite3.PARSE_DECLTYPES)
for name in sys.argv[1:]:
    db.executescript(open(name).read())

COLLATION = bytes.fromhex("0904d00034")  # Latin1_General_CI_AS
NVARCHAR, INTN, BITN, DATETIMN = 0xE7, 0x26, 0x68, 0x6F


def token(kind, body):
    return struct.pack("<BH", kind, len(body)) + body


def b_varchar(text):
    return bytes([len(text)]) + text.encode("utf-16-le")


def done(status, count=0):
    return struct.pack("<BHHQ", 0xFD, status, 0xC1, count)


PRELOGIN = bytes([0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 10, 0, 0, 0, 0, 0, 2])  # VERSION; ENCRYPTION: not supported
LOGIN = (token(0xE3, b"\x07\x05" + COLLATION + b"\x00")
         + token(0xAD, b"\x01" + bytes.fromhex("74000004") + b_varchar("sqlserver.py") + bytes(4))
         + done(0))


def column_type(values):
    """The first set value's TDS type."""
    sample = next((v for v in values if v is not None), "")
    if isinstance(sample, bool):
        return bytes([BITN, 1])
    if isinstance(sample, int):
        return bytes([INTN, 4])
    if isinstance(sample, datetime.datetime):
        return bytes([DATETIMN, 8])
    return struct.pack("<BH", NVARCHAR, 8000) + COLLATION


def cell(kind, value):
    if value is None:
        return b"\xFF\xFF" if kind == NVARCHAR else b"\x00"
    if kind == NVARCHAR:
        text = str(value).encode("utf-16-le")
        return struct.pack("<H", len(text)) + text
    if kind == DATETIMN:
        since = value - datetime.datetime(1900, 1, 1)
        return struct.pack("<BiI", 8, since.days, round((since.seconds + since.microseconds / 1e6) * 300))
    return struct.pack("<Bi", 4, value) if kind == INTN else bytes([1, value])


def results(sql, params):
    try:
        cursor = db.execute(sql, params)
        rows = cursor.fetchall()
    except sqlite3.Error as error:
        message = str(error).encode("utf-16-le")
        return token(0xAA, struct.pack("<iBBH", 50000, 1, 16, len(message) // 2) + message + b"\x00\x00" + struct.pack("<i", 1)) + done(2)
    types = [column_type([row[i] for row in rows]) for i in range(len(cursor.description))]
    answer = struct.pack("<BH", 0x81, len(types))
    for info, description in zip(types, cursor.description):
        answer += struct.pack("<IH", 0, 0x09) + info + b_varchar(description[0])
    for row in rows:
        answer += b"\xD1" + b"".join(cell(info[0], value) for info, value in zip(types, row))
    return answer + done(0x10, len(rows))


def rpc(data, pos):
    """sp_executesql's statement and named values."""
    pos += 6  # proc id 10, option flags
    values = []
    while pos < len(data):
        name = data[pos + 1:pos + 1 + 2 * data[pos]].decode("utf-16-le")
        pos += 2 + 2 * data[pos]
        kind = data[pos]
        if kind == NVARCHAR:
            size = struct.unpack_from("<H", data, pos + 8)[0]
            value = None if size == 0xFFFF else data[pos + 10:pos + 10 + size].decode("utf-16-le")
            pos += 10 + (0 if value is None else size)
        else:
            size = data[pos + 2]
            value = int.from_bytes(data[pos + 3:pos + 3 + size], "little", signed=True) if size else None
            pos += 3 + size
        values.append((name.lstrip("@"), value))
    return values[0][1], dict(values[2:])


class Session(socketserver.StreamRequestHandler):
    def handle(self):
        message = b""
        while True:
            header = self.rfile.read(8)
            if len(header) < 8:
                return
            kind, status, length = struct.unpack(">BBH", header[:4])
            message += self.rfile.read(length - 8)
            if not status & 1:
                continue
            if kind == 0x12:
                self.send(PRELOGIN)
            elif kind == 0x10:
                self.send(LOGIN)
            elif kind == 0x01:
                self.send(results(message[struct.unpack_from("<I", message)[0]:].decode("utf-16-le"), {}))
            elif kind == 0x03:
                self.send(results(*rpc(message, struct.unpack_from("<I", message)[0])))
            message = b""

    def send(self, data):
        for start in range(0, len(data), 4088):
            chunk = data[start:start + 4088]
            last = start + 4088 >= len(data)
            self.request.sendall(struct.pack(">BBHHBB", 4, last, len(chunk) + 8, 0, 1, 0) + chunk)


socketserver.ThreadingTCPServer.allow_reuse_address = True
socketserver.ThreadingTCPServer(("127.0.0.1", 1433), Session).serve_forever()
