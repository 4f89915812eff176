# Stand-in for SQL Server: speaks TDS to Mono's SqlClient and runs the statements on a SQLite file.
import socketserver, sqlite3, struct, sys
from datetime import datetime, timedelta

EPOCH = datetime(1900, 1, 1)
COLLATION = b'\x09\x04\xd0\x00\x34'
TYPES = {int: b'\x26\x04', datetime: b'\x6f\x08', str: b'\xe7\x40\x1f' + COLLATION}
sqlite3.register_converter('datetime', sqlite3.converters['TIMESTAMP'])
db = sqlite3.connect(sys.argv[1], detect_types=sqlite3.PARSE_DECLTYPES, check_same_thread=False, isolation_level=None)


def cell(value):
    if type(value) is int:
        return struct.pack('<Bi', 4, value)
    if type(value) is datetime:
        since = value - EPOCH
        return struct.pack('<BiI', 8, since.days, since.seconds * 300 + since.microseconds * 3 // 10000)
    raw = value.encode('utf-16le')
    return struct.pack('<H', len(raw)) + raw


def parameters(data, pos):
    found = []
    while pos < len(data):
        end = pos + 3 + data[pos] * 2
        name, kind = data[pos + 3:end - 2].decode('utf-16le'), data[end - 1]
        pos, size = (end + 9, struct.unpack_from('<H', data, end + 7)[0]) if kind == 0xE7 else (end + 2, data[end + 1])
        raw = data[pos:pos + size]
        value = raw.decode('utf-16le') if kind == 0xE7 else int.from_bytes(raw, 'little', signed=True)
        if kind == 0x6F:
            days, ticks = struct.unpack('<iI', raw)
            value = EPOCH + timedelta(days, ticks / 300)
        found.append((name, value))
        pos += size
    return found


def run(kind, data):
    pos = struct.unpack_from('<I', data)[0]
    found = parameters(data, pos + 6) if kind == 3 else [('', data[pos:].decode('utf-16le'))]
    cursor = db.execute(found[0][1], dict(found[2:]))
    rows = cursor.fetchall()
    answer = b''
    if cursor.description:
        answer = b'\x81' + struct.pack('<H', len(cursor.description))
        for (name, *_), value in zip(cursor.description, rows[0] if rows else cursor.description):
            answer += b'\0\0\0\0\x01\0' + TYPES.get(type(value), TYPES[str]) + bytes([len(name)]) + name.encode('utf-16le')
        for row in rows:
            answer += b'\xd1' + b''.join(map(cell, row))
    return answer + struct.pack('<BHHq', 0xFD, 0x10, 0, max(len(rows), cursor.rowcount))


class Connection(socketserver.StreamRequestHandler):
    def handle(self):
        while head := self.rfile.read(8):
            data = self.rfile.read(struct.unpack('>H', head[2:4])[0] - 8)
            answer = {0x12: b'\0\0\x0b\0\x06\x01\0\x11\0\x01\xff\x0f\0\0\0\0\0\x02',
                      0x10: b'\xe3\x08\0\x07\x05' + COLLATION + b'\0\xad\x0a\0\x01\x74\0\0\x04\0\x0f\0\0\0\xfd' + bytes(12)}.get(head[0]) or run(head[0], data)
            while answer:
                part, answer = answer[:4088], answer[4088:]
                self.wfile.write(struct.pack('>BBHI', 4, not answer, len(part) + 8, 256) + part)


socketserver.ThreadingTCPServer(('127.0.0.1', int(sys.argv[2])), Connection).serve_forever()
