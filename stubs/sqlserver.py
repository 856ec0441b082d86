#!/usr/bin/env python3
"""Stand-in for SQL Server (not to be had here): a TDS server on localhost:1433 for Mono's SqlClient, unencrypted,
that runs the statements sent through sp_executesql on SQLite. Usage: sqlserver.py SCHEMA.sql DATABASE.db"""
import os, socketserver, sqlite3, struct, sys

schema, path = sys.argv[1:]
if not os.path.exists(path):
    sqlite3.connect(path).executescript(open(schema).read())
PRELOGIN = bytes.fromhex('00000b000601001100 01ff 0e0000000000 02')  # version 14, encryption not supported
# LOGINACK for TDS 7.4, then the default collation that SqlClient writes its strings with
LOGIN = bytes.fromhex('ad1400 01 74000004 05') + 'stubs'.encode('utf-16-le') + bytes.fromhex('0e000000 e30800 07 050904d00034 00')


def done(status=0, count=0):
    return struct.pack('<BHHQ', 0xFD, status, 0, count)


def parameters(data):
    pos = struct.unpack_from('<I', data)[0]  # past ALL_HEADERS
    size = struct.unpack_from('<H', data, pos)[0]
    pos += 4 + (2 if size == 0xFFFF else 2 * size)  # procedure id or name, then option flags
    while pos < len(data):
        size = 2 * data[pos]
        name, pos = data[pos + 1:pos + 1 + size].decode('utf-16-le'), pos + 2 + size  # past the status byte
        kind, pos = data[pos], pos + 1
        if kind == 0x26:  # INTN
            size, pos = data[pos + 1], pos + 2
            value = int.from_bytes(data[pos:pos + size], 'little', signed=True)
        elif kind == 0xE7 and data[pos:pos + 2] == b'\xff\xff':  # NVARCHAR(MAX): chunks up to an empty one
            value, pos = b'', pos + 15
            while data[pos:pos + 4] != bytes(4):
                size, pos = struct.unpack_from('<I', data, pos)[0], pos + 4
                value, pos = value + data[pos:pos + size], pos + size
            value, size = value.decode('utf-16-le'), 4
        elif kind == 0xE7:  # NVARCHAR
            size, pos = struct.unpack_from('<H', data, pos + 7)[0], pos + 9
            value = data[pos:pos + size].decode('utf-16-le')
        else:
            raise ValueError('parameter type 0x%02X' % kind)
        pos += size
        yield name, value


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
            if kind == 0x12:
                reply = PRELOGIN
            elif kind == 0x10:
                reply = LOGIN + done()
            elif kind == 0x03:  # RPC: sp_executesql with the statement, the declarations and the values
                values = list(parameters(data))
                args = dict((name[1:], value) for name, value in values[2:])
                print(values[0][1], args, flush=True)
                reply = done(0x10, db.execute(values[0][1], args).rowcount)
            else:
                raise ValueError('packet type 0x%02X' % kind)
            self.wfile.write(struct.pack('>BBHHBB', 4, 1, len(reply) + 8, 0, 1, 0) + reply)


socketserver.ThreadingTCPServer.allow_reuse_address = True
socketserver.ThreadingTCPServer(('localhost', 1433), Connection).serve_forever()
