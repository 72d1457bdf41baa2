#!/usr/bin/env python3
# SQL Server 的替身（stand-in）：这里没有 SQL Server，这个小小的 TDS 7.4 服务器代替它。
# 它在内存中的 SQLite 数据库上执行命名的 SQL 文件（先是架构），然后回答 Mono 的 SqlClient：
# 登录、SQL 批处理、带 nvarchar 参数的 sp_executesql、Int32/DateTime/String 结果集、行数与错误。
# 用法: python3 stubs/tds.py 文件.sql ...
import datetime, re, socket, sqlite3, struct, sys, threading

COLLATION = b'\x09\x04\xd0\x00\x34'
db = sqlite3.connect(':memory:', check_same_thread=False, isolation_level=None)
lock = threading.Lock()


def bvarchar(s):
    return bytes([len(s)]) + s.encode('utf-16-le')


def token(kind, body):
    return bytes([kind]) + struct.pack('<H', len(body)) + body


def done(kind, status, count=0):
    return struct.pack('<BHHQ', kind, status, 0, count)


def error(message):
    body = struct.pack('<iBB', 50000, 1, 16) + struct.pack('<H', len(message)) + message.encode('utf-16-le')
    return token(0xAA, body + bvarchar('') + bvarchar('') + struct.pack('<i', 0))


def translate(sql):
    """把 T-SQL 的架构写法换成 SQLite 的"""
    sql = re.sub(r'\bint\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)', 'INTEGER', sql, flags=re.I)
    sql = re.sub(r'\(\s*max\s*\)', '', sql, flags=re.I)
    return re.sub(r'\bgetdate\(\)', "(datetime('now','localtime'))", sql, flags=re.I)


def column_types():
    """各表的列名与声明类型"""
    types = {}
    for (table,) in db.execute("SELECT name FROM sqlite_master WHERE type='table'").fetchall():
        for row in db.execute('PRAGMA table_info(%s)' % table):
            types[row[1].lower()] = row[2].lower()
    return types


def encode(value, kind):
    if kind == 'int':
        return b'\x00' if value is None else struct.pack('<Bi', 4, int(value))
    if kind == 'datetime':
        if value is None:
            return b'\x00'
        t = datetime.datetime.fromisoformat(str(value))
        seconds = t.hour * 3600 + t.minute * 60 + t.second + t.microsecond / 1e6
        return struct.pack('<Bii', 8, (t.date() - datetime.date(1900, 1, 1)).days, round(seconds * 300))
    if value is None:
        return b'\xff' * 8
    data = str(value).encode('utf-16-le')
    return struct.pack('<QI', len(data), len(data)) + data + b'\x00' * 4 if data else b'\x00' * 12


def execute(sql, params, final):
    """执行一条语句，回答结果集（若有）与行数"""
    with lock:
        try:
            cur = db.execute(sql, params)
            rows = cur.fetchall()
        except sqlite3.Error as e:
            return error(str(e)) + done(final, 0x02)
        if cur.description is None:
            return done(final, 0x10, max(cur.rowcount, 0))
        types, kinds, meta = column_types(), [], b''
        for i, col in enumerate(cur.description):
            kind = types.get(col[0].lower()) or ('int' if rows and all(type(r[i]) is int for r in rows) else '')
            kind = 'int' if 'int' in kind else 'datetime' if 'date' in kind else 'nvarchar'
            kinds.append(kind)
            info = {'int': b'\x26\x04', 'datetime': b'\x6f\x08'}.get(kind, b'\xe7\xff\xff' + COLLATION)
            meta += struct.pack('<IH', 0, 1) + info + bvarchar(col[0])
        out = b'\x81' + struct.pack('<H', len(kinds)) + meta
        for r in rows:
            out += b'\xd1' + b''.join(encode(v, k) for v, k in zip(r, kinds))
        return out + done(final, 0x10, len(rows))


def read_nvarchar(data, pos):
    """读一个 nvarchar 参数的 TYPE_INFO 与值（含 nvarchar(max) 的 PLP 值）"""
    if data[pos] != 0xE7:
        raise ValueError('unsupported parameter type 0x%02x' % data[pos])
    maxlen, = struct.unpack_from('<H', data, pos + 1)
    pos += 8
    if maxlen != 0xFFFF:
        size, = struct.unpack_from('<H', data, pos)
        if size == 0xFFFF:
            return None, pos + 2
        return data[pos + 2:pos + 2 + size].decode('utf-16-le'), pos + 2 + size
    total, = struct.unpack_from('<Q', data, pos)
    pos += 8
    if total == 0xFFFFFFFFFFFFFFFF:
        return None, pos
    value = b''
    while True:
        size, = struct.unpack_from('<I', data, pos)
        value += data[pos + 4:pos + 4 + size]
        pos += 4 + size
        if size == 0:
            return value.decode('utf-16-le'), pos


def rpc(data):
    """sp_executesql：第一个参数是语句，第二个是声明，其余是值"""
    pos = struct.unpack_from('<I', data)[0] + 6
    values = []
    while pos < len(data):
        n = data[pos]
        name = data[pos + 1:pos + 1 + 2 * n].decode('utf-16-le')
        value, pos = read_nvarchar(data, pos + 2 + 2 * n)
        values.append((name.lstrip('@'), value))
    return execute(values[0][1], dict(values[2:]), 0xFE)


def login():
    ack = token(0xAD, b'\x01\x74\x00\x00\x04' + bvarchar('stand-in') + b'\x01\x00\x00\x00')
    size = token(0xE3, b'\x04' + bvarchar('4096') + bvarchar('4096'))
    collation = token(0xE3, b'\x07\x05' + COLLATION + b'\x00')
    return ack + size + collation + done(0xFD, 0)


def prelogin():
    options = [(0, b'\x0e\x00\x00\x00\x00\x00'), (1, b'\x02'), (2, b'\x00'), (3, b'\x00' * 4), (4, b'\x00')]
    head, body, offset = b'', b'', 5 * len(options) + 1
    for kind, value in options:
        head += struct.pack('>BHH', kind, offset + len(body), len(value))
        body += value
    return head + b'\xff' + body


def serve(sock):
    with sock:
        while True:
            message = b''
            while True:
                header = sock.recv(8, socket.MSG_WAITALL)
                if len(header) < 8:
                    return
                kind, status, length = struct.unpack('>BBH', header[:4])
                message += sock.recv(length - 8, socket.MSG_WAITALL) if length > 8 else b''
                if status & 0x01:
                    break
            try:
                if kind == 0x12:
                    answer = prelogin()
                elif kind == 0x10:
                    answer = login()
                elif kind == 0x01:
                    text = message[struct.unpack_from('<I', message)[0]:].decode('utf-16-le')
                    answer = execute(text, {}, 0xFD)
                elif kind == 0x03:
                    answer = rpc(message)
                else:
                    answer = done(0xFD, 0x20)
            except (ValueError, IndexError, struct.error) as e:
                answer = error(str(e)) + done(0xFD, 0x02)
            for n, start in enumerate(range(0, len(answer), 4088)):
                chunk = answer[start:start + 4088]
                last = start + 4088 >= len(answer)
                sock.sendall(struct.pack('>BBHHBB', 0x04, int(last), len(chunk) + 8, 0, (n + 1) % 256, 0) + chunk)


def main(args):
    for name in args:
        with open(name, encoding='utf-8') as f:
            db.executescript(translate(f.read()))
    server = socket.create_server(('127.0.0.1', 1433))
    print('tds stand-in listening on 127.0.0.1:1433', flush=True)
    while True:
        threading.Thread(target=serve, args=(server.accept()[0],), daemon=True).start()


if __name__ == '__main__':
    main(sys.argv[1:])
