#!/usr/bin/env python3
"""Stand-in for SQL Server (not to be had here): a TDS server on localhost:1433 for Mono's SqlClient, unencrypted,
that runs what it sends through sp_executesql on SQLite. Usage: sqlserver.py SCHEMA.sql DATABASE.db"""
import os, socketserver, sqlite3, struct, sys

schema, path = sys.argv[1:]
if not os.path.exists(path):
    sqlite3.connect(path).executescript(open(schema).read())
DONE = bytes.fromhex('fd') + bytes(12)
REPLIES = {
    0x12: bytes.fromhex('00000b000601001100 01ff 0e0000000000 02'),  # PRELOGIN: version 14, no encryption
    # LOGIN7: LOGINACK for TDS 7.4, then the collation that SqlClient writes its strings with
    0x10: bytes.fromhex('ad1400 01 74000004 05') + 'stubs'.encode('utf-16-le') + bytes.fromhex('0e000000 e30800 07 050904d00034 00') + DONE,
}


def execute(db, data):
    """Runs an RPC call of sp_executesql: its statement, declarations, then its INTN and NVARCHAR values."""
    pos, values = struct.unpack_from('<I', data)[0] + 6, []  # past ALL_HEADERS, the procedure's id and flags
    while pos < len(data):
        size = 2 * data[pos]
        name, kind = data[pos + 1:pos + 1 + size].decode('utf-16-le'), data[pos + 2 + size]
        pos += 3 + size
        if kind == 0x26:
            size, pos = data[pos + 1], pos + 2
            values.append((name, int.from_bytes(data[pos:pos + size], 'little', signed=True)))
        elif kind == 0xE7 and data[pos:pos + 2] == b'\xff\xff':  # NVARCHAR(MAX): chunks up to an empty one
            value, pos = b'', pos + 15
            while data[pos:pos + 4] != bytes(4):
                size = struct.unpack_from('<I', data, pos)[0]
                value, pos = value + data[pos + 4:pos + 4 + size], pos + 4 + size
            values.append((name, value.decode('utf-16-le')))
            size = 4
        elif kind == 0xE7:
            size, pos = struct.unpack_from('<H', data, pos + 7)[0], pos + 9
            values.append((name, data[pos:pos + size].decode('utf-16-le')))
        else:
            raise ValueError(kind)
        pos += size
    args = dict((name[1:], value) for name, value in values[2:])
    print(values[0][1], args, flush=True)
    return struct.pack('<BHHQ', 0xFD, 0x10, 0, db.execute(values[0][1], args).rowcount)  # DONE with its row count


class Connection(socketserver.StreamRequestHandler):
    def handle(self):
        db = sqlite3.connect(path, isolation_level=None)
        while True:
            status, data = 0, b''
            while not status & 1:  # up to the message's last packet
                head = self.rfile.read(8)
                if len(head) < 8:
                    return
                kind, status, size = struct.unpack('>BBH4x', head)
                data += self.rfile.read(size - 8)
            reply = REPLIES[kind] if kind in REPLIES else execute(db, data)
            self.wfile.write(struct.pack('>BBHHBB', 4, 1, len(reply) + 8, 0, 1, 0) + reply)


socketserver.ThreadingTCPServer.allow_reuse_address = True
socketserver.ThreadingTCPServer(('localhost', 1433), Connection).serve_forever()
