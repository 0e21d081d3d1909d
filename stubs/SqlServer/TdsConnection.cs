/*
 * Stand-in for SQL Server's TDS endpoint: one client connection. It speaks the part of TDS 7.x that
 * Mono's System.Data.SqlClient uses (PRELOGIN without encryption, LOGIN7, SQL batches, RPC, BULK LOAD,
 * transaction manager requests, attention) and hands the work to a SqliteSession.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace Torderel.Framework.Data.SqlServerStandIn
{
    internal class TdsConnection
    {
        const int SelectCmd = 0xC1, DmlCmd = 0xC5;
        const int DoneMore = 1, DoneError = 2, DoneCount = 0x10, DoneAttn = 0x20;

        readonly TcpClient _client;
        readonly NetworkStream _net;
        readonly MemoryStream _out = new MemoryStream();
        readonly BinaryWriter _w;
        int _packetSize = 4096;
        SqliteSession _session;
        string _database, _bulkTable;
        long _tranId, _tranCount;

        class RpcParam { public string Name; public byte Status; public TdsType Type; public object Value; }

        public TdsConnection(TcpClient client)
        {
            _client = client;
            _client.NoDelay = true;
            _net = client.GetStream();
            _w = new BinaryWriter(_out);
        }

        public void Run()
        {
            try
            {
                byte type, status;
                byte[] msg;
                while ((msg = ReadMessage(out type, out status)) != null && Handle(type, status, new TdsReader(msg)))
                {
                }
            }
            catch (Exception)
            {
                // A closed or broken connection, or a message this endpoint cannot read: the connection ends.
            }
            finally
            {
                if (_session != null)
                    _session.Dispose();
                _client.Close();
            }
        }

        // One request message; false ends the connection.
        bool Handle(byte type, byte status, TdsReader r)
        {
            if (type == 0x12)
            {
                // PRELOGIN: VERSION 11.0.2100, ENCRYPTION = not supported.
                _w.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 11, 0, 0x08, 0x34, 0, 0, 2 });
                Send();
                return true;
            }
            if (type == 0x10)
                return Login(r.Data);
            if (_session == null)
                return false;
            if (type == 6)
            {
                // Attention: every request is already answered in full, so only acknowledge it.
                Done(0xFD, DoneAttn, 0, 0);
                Send();
                return true;
            }
            try
            {
                if ((status & 0x08) != 0)
                {
                    // Reset connection (a pooled connection taken again): start a fresh session.
                    _session.Dispose();
                    _session = null;
                    _session = new SqliteSession(_database);
                }
                switch (type)
                {
                    case 1: SqlBatch(r); break;
                    case 3: Rpc(r); break;
                    case 7: BulkLoad(r); break;
                    case 14: Transaction(r); break;
                    // Only these four message types are served; any other, such as an SSPI login
                    // message, gets an error reply instead of SQL Server's handling, and the
                    // connection stays open.
                    default: throw new NotSupportedException("TDS message type " + type + " is not supported.");
                }
            }
            catch (Exception e)
            {
                // Output already collected for the failed request is dropped. Every failure is
                // reported as error 50000, severity 16, the number SQL Server uses for ad hoc
                // RAISERROR text, not the server's own number for that fault.
                _out.SetLength(0);
                Error(50000, 16, e.Message);
                Done(0xFD, DoneError, 0, 0);
            }
            Send();
            return _session != null;
        }

        bool Login(byte[] b)
        {
            // Only the TDS version, packet size and database name are taken from LOGIN7. User name
            // and password are never read, so any credentials log in once the database opens,
            // where SQL Server would authenticate them.
            uint version = BitConverter.ToUInt32(b, 4);
            int packetSize = Math.Min(Math.Max(BitConverter.ToInt32(b, 8), 512), 32767);
            _database = LoginField(b, 68);
            try
            {
                _session = new SqliteSession(_database);
            }
            catch (Exception)
            {
                Error(4060, 11, "Cannot open database \"" + _database + "\" requested by the login. The login failed.");
                Done(0xFD, DoneError, 0, 0);
                Send();
                return false;
            }
            EnvChange(1, _database, "master");
            Token(0xE3, t => { t.Write((byte)7); t.Write((byte)5); t.Write(TdsType.Collation); t.Write((byte)0); });
            EnvChange(2, "us_english", "");
            Token(0xAD, t =>
            {
                t.Write((byte)1);
                t.Write(new[] { (byte)(version >> 24), (byte)(version >> 16), (byte)(version >> 8), (byte)version });
                BVar(t, "Microsoft SQL Server");
                t.Write(new byte[] { 11, 0, 0x08, 0x34 });
            });
            EnvChange(4, packetSize.ToString(CultureInfo.InvariantCulture), _packetSize.ToString(CultureInfo.InvariantCulture));
            Done(0xFD, 0, 0, 0);
            Send();
            _packetSize = packetSize;
            return true;
        }

        static string LoginField(byte[] b, int at)
        {
            return Encoding.Unicode.GetString(b, BitConverter.ToUInt16(b, at), 2 * BitConverter.ToUInt16(b, at + 2));
        }

        void SqlBatch(TdsReader r)
        {
            r.SkipAllHeaders();
            string sql = r.Unicode((r.Data.Length - r.Pos) / 2);
            string trimmed = sql.TrimStart();
            if (trimmed.StartsWith("insert bulk", StringComparison.OrdinalIgnoreCase))
            {
                // SqlBulkCopy: remember the table; the rows follow in a BULK LOAD message.
                string s = trimmed.Substring(11).TrimStart();
                int i = 0;
                for (int depth = 0; i < s.Length && (s[i] != '(' || depth > 0); i++)
                    depth += s[i] == '[' ? 1 : s[i] == ']' ? -1 : 0;
                // Only the table name is kept. The columns, types and options declared in INSERT
                // BULK are not used; column names come from the COLMETADATA of the later BULK LOAD
                // message instead.
                _bulkTable = s.Substring(0, i).Trim();
                Done(0xFD, 0, 0, 0);
                return;
            }
            SendResults(_session.ExecuteBatch(sql, null), false);
        }

        void Rpc(TdsReader r)
        {
            r.SkipAllHeaders();
            while (r.More)
            {
                int nameLength = r.UShort();
                string name = nameLength != 0xFFFF ? r.Unicode(nameLength) : r.UShort() == 10 ? "sp_executesql"
                    : throw new NotSupportedException("Only sp_executesql is supported among the special procedures.");
                r.UShort(); // option flags
                var ps = new List<RpcParam>();
                while (r.More && r.Data[r.Pos] != 0xFF)
                {
                    var p = new RpcParam { Name = r.Unicode(r.Byte()), Status = r.Byte(), Type = TdsType.Read(r) };
                    p.Value = p.Type.ReadValue(r);
                    ps.Add(p);
                }
                if (r.More)
                    r.Pos++; // batch separator: another RPC follows
                BatchResult res;
                if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                {
                    string stmt = Convert.ToString(ps[0].Value, CultureInfo.InvariantCulture);
                    var args = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    // The second sp_executesql argument, the parameter declaration list, is
                    // skipped, so arguments are bound by name with whatever type the client sent.
                    // SQL Server types them from that list.
                    for (int i = 2; i < ps.Count; i++)
                        args[ps[i].Name] = ps[i].Value;
                    res = _session.ExecuteBatch(stmt, args);
                }
                else
                {
                    res = _session.ExecuteProcedure(name, ps.ConvertAll(p =>
                        new SqlProcParameter { Name = p.Name, Value = p.Value, IsOutput = (p.Status & 1) != 0 }));
                }
                SendResults(res, true);
                for (int i = 0; i < ps.Count; i++)
                {
                    if ((ps[i].Status & 1) == 0)
                        continue;
                    object value;
                    if (!res.OutputValues.TryGetValue(ps[i].Name, out value))
                        value = ps[i].Value;
                    _w.Write((byte)0xAC); // RETURNVALUE
                    _w.Write((ushort)i);
                    BVar(_w, ps[i].Name);
                    _w.Write((byte)1); // output parameter
                    _w.Write(0u); // user type
                    _w.Write((ushort)1); // nullable
                    ps[i].Type.Write(_w);
                    ps[i].Type.WriteValue(_w, value);
                }
                _w.Write((byte)0x79); // RETURNSTATUS
                _w.Write(res.ReturnStatus);
                Done(0xFE, (res.Error != null ? DoneError : 0) | (r.More ? DoneMore : 0), 0, 0);
            }
        }

        // Statement outcomes (DONE, or DONEINPROC inside an RPC) and the error.
        void SendResults(BatchResult res, bool rpc)
        {
            bool browse = _session.NoBrowseTable;
            byte done = rpc ? (byte)0xFF : (byte)0xFD;
            for (int i = 0; i < res.Outcomes.Count; i++)
            {
                StatementOutcome o = res.Outcomes[i];
                bool last = !rpc && res.Error == null && i == res.Outcomes.Count - 1;
                if (o.ResultSet != null && o.ResultSet.Columns.Count > 0)
                {
                    ResultSet(o.ResultSet, browse);
                    Done(done, DoneCount | (last ? 0 : DoneMore), SelectCmd, o.ResultSet.Rows.Count);
                }
                else
                {
                    Done(done, (o.RowsAffected >= 0 ? DoneCount : 0) | (last ? 0 : DoneMore), o.RowsAffected >= 0 ? DmlCmd : 0, Math.Max(o.RowsAffected, 0));
                }
            }
            if (res.Error != null)
                Error(50000, 16, res.Error);
            if (!rpc && (res.Error != null || res.Outcomes.Count == 0))
                Done(0xFD, res.Error != null ? DoneError : 0, 0, 0);
        }

        void ResultSet(SqlResultSet rs, bool browse)
        {
            int n = rs.Columns.Count;
            var types = new TdsType[n];
            _w.Write((byte)0x81);
            _w.Write((ushort)n);
            for (int i = 0; i < n; i++)
            {
                SqlColumn c = rs.Columns[i];
                // A NOT NULL column is sent with a fixed-length type; a stray NULL would not fit there.
                bool nullable = c.Nullable || rs.Rows.Exists(row => row[i] == null || row[i] is DBNull);
                types[i] = TdsType.ForColumn(c, nullable);
                _w.Write(0u); // user type
                _w.Write((ushort)((nullable ? 1 : 0) | (c.Identity ? 0x10 : c.BaseTable != null ? 0x08 : 0)));
                types[i].Write(_w);
                BVar(_w, c.Name);
            }
            if (browse)
                BrowseInfo(rs.Columns);
            foreach (object[] row in rs.Rows)
            {
                _w.Write((byte)0xD1);
                for (int i = 0; i < n; i++)
                    types[i].WriteValue(_w, row[i]);
            }
        }

        // TABNAME and COLINFO: base table, base column, key and expression flags (browse mode).
        void BrowseInfo(List<SqlColumn> cols)
        {
            var tables = new List<string>();
            Func<SqlColumn, string> key = c => (c.BaseSchema ?? "") + "\u0001" + c.BaseTable;
            foreach (SqlColumn c in cols)
                if (c.BaseTable != null && !tables.Contains(key(c)))
                    tables.Add(key(c));
            Token(0xA4, t =>
            {
                foreach (string table in tables)
                {
                    string[] parts = table.Split('\u0001');
                    t.Write((byte)(parts[0].Length > 0 ? 2 : 1));
                    if (parts[0].Length > 0)
                        UsVar(t, parts[0]);
                    UsVar(t, parts[1]);
                }
            });
            Token(0xA5, t =>
            {
                for (int i = 0; i < cols.Count; i++)
                {
                    SqlColumn c = cols[i];
                    int table = c.BaseTable == null ? 0 : tables.IndexOf(key(c)) + 1;
                    string baseColumn = c.BaseColumn ?? c.Name;
                    bool different = table > 0 && baseColumn != c.Name;
                    t.Write((byte)(i + 1));
                    t.Write((byte)table);
                    t.Write((byte)((table == 0 ? 0x04 : 0) | (c.IsKey ? 0x08 : 0) | (different ? 0x20 : 0)));
                    if (different)
                        BVar(t, baseColumn);
                }
            });
        }

        void BulkLoad(TdsReader r)
        {
            if (_bulkTable == null)
                throw new InvalidOperationException("BULK LOAD without INSERT BULK.");
            var names = new List<string>();
            var types = new List<TdsType>();
            var rows = new List<object[]>();
            for (byte token; r.More && (token = r.Byte()) != 0xFD;)
            {
                if (token == 0x81)
                {
                    for (int i = r.UShort(); i > 0; i--)
                    {
                        r.UInt(); // user type
                        r.UShort(); // flags
                        types.Add(TdsType.Read(r));
                        names.Add(r.Unicode(r.Byte()));
                    }
                }
                else if (token == 0xD1)
                {
                    var row = new object[types.Count];
                    for (int i = 0; i < row.Length; i++)
                        row[i] = types[i].ReadValue(r);
                    rows.Add(row);
                }
                else
                {
                    throw new NotSupportedException("Unexpected token " + token + " in BULK LOAD.");
                }
            }
            int count = _session.BulkInsert(_bulkTable, names, rows);
            Done(0xFD, DoneCount, DmlCmd, count);
        }

        // Transaction manager request: begin, commit or roll back a local transaction.
        void Transaction(TdsReader r)
        {
            r.SkipAllHeaders();
            int request = r.UShort();
            // Only begin, commit and roll back do anything. Any other request type, such as a
            // savepoint, just gets a plain DONE. The isolation level and transaction name sent
            // with a begin are not read.
            string sql = request == 5 ? "BEGIN TRANSACTION" : request == 7 ? "COMMIT TRANSACTION" : request == 8 ? "ROLLBACK TRANSACTION" : null;
            if (sql != null)
            {
                BatchResult res = _session.ExecuteBatch(sql, null);
                if (res.Error != null)
                    throw new InvalidOperationException(res.Error);
                long newId = request == 5 ? ++_tranCount : 0, oldId = _tranId;
                _tranId = newId;
                Token(0xE3, t =>
                {
                    t.Write((byte)(request == 5 ? 8 : request + 2));
                    foreach (long id in new[] { newId, oldId })
                    {
                        t.Write((byte)(id == 0 ? 0 : 8));
                        if (id != 0)
                            t.Write(id);
                    }
                });
            }
            Done(0xFD, 0, 0, 0);
        }

        // ---- token writers ----

        void Token(byte token, Action<BinaryWriter> body)
        {
            var ms = new MemoryStream();
            body(new BinaryWriter(ms));
            _w.Write(token);
            _w.Write((ushort)ms.Length);
            _w.Write(ms.ToArray());
        }

        void Done(byte token, int status, int cmd, long count)
        {
            _w.Write(token);
            _w.Write((ushort)status);
            _w.Write((ushort)cmd);
            _w.Write(count);
        }

        void Error(int number, byte severity, string message)
        {
            message = message ?? "";
            if (message.Length > 4000)
                message = message.Substring(0, 4000);
            Token(0xAA, t =>
            {
                t.Write(number);
                t.Write((byte)1); // state
                t.Write(severity);
                UsVar(t, message);
                BVar(t, "127.0.0.1");
                BVar(t, "");
                t.Write(1); // line
            });
        }

        void EnvChange(byte type, string newValue, string oldValue)
        {
            Token(0xE3, t => { t.Write(type); BVar(t, newValue); BVar(t, oldValue); });
        }

        static void BVar(BinaryWriter w, string s)
        {
            w.Write((byte)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }

        static void UsVar(BinaryWriter w, string s)
        {
            w.Write((ushort)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }

        // ---- packets ----

        byte[] ReadMessage(out byte type, out byte status)
        {
            var body = new MemoryStream();
            var header = new byte[8];
            type = status = 0;
            for (bool first = true; ; first = false)
            {
                if (!ReadFull(header))
                    return null;
                if (first)
                {
                    type = header[0];
                    status = header[1];
                }
                var payload = new byte[(header[2] << 8 | header[3]) - 8];
                if (!ReadFull(payload))
                    return null;
                body.Write(payload, 0, payload.Length);
                if ((header[1] & 1) != 0)
                    return body.ToArray();
            }
        }

        bool ReadFull(byte[] b)
        {
            for (int at = 0, n; at < b.Length; at += n)
                if ((n = _net.Read(b, at, b.Length - at)) <= 0)
                    return false;
            return true;
        }

        // Sends the collected tokens as one tabular-result message, split into packets.
        void Send()
        {
            byte[] data = _out.ToArray();
            _out.SetLength(0);
            var packets = new MemoryStream();
            int chunk = _packetSize - 8;
            byte id = 1;
            for (int at = 0; at == 0 || at < data.Length; at += chunk)
            {
                int n = Math.Min(chunk, data.Length - at);
                bool last = at + n >= data.Length;
                // Every packet carries SPID 51 and window 0, where SQL Server puts the session's
                // own SPID. The packet number restarts at 1 for each message and wraps as a byte.
                packets.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 51, id++, 0 }, 0, 8);
                packets.Write(data, at, n);
            }
            _net.Write(packets.GetBuffer(), 0, (int)packets.Length);
        }
    }

    /// <summary>Reads little-endian TDS data from a whole message.</summary>
    internal class TdsReader
    {
        public readonly byte[] Data;
        public int Pos;

        public TdsReader(byte[] data) { Data = data; }

        public bool More { get { return Pos < Data.Length; } }
        public byte Byte() { return Data[Pos++]; }
        public ushort UShort() { Pos += 2; return BitConverter.ToUInt16(Data, Pos - 2); }
        public uint UInt() { Pos += 4; return BitConverter.ToUInt32(Data, Pos - 4); }
        public ulong ULong() { Pos += 8; return BitConverter.ToUInt64(Data, Pos - 8); }
        public string Unicode(int chars) { return Encoding.Unicode.GetString(Bytes(chars * 2)); }
        public void SkipAllHeaders() { Pos += (int)BitConverter.ToUInt32(Data, Pos); }

        public byte[] Bytes(int n)
        {
            var b = new byte[n];
            Buffer.BlockCopy(Data, Pos, b, 0, n);
            Pos += n;
            return b;
        }
    }

    /// <summary>A TDS TYPE_INFO (the wire type of a column or parameter) and its value encoding.</summary>
    internal class TdsType
    {
        /// <summary>SQL_Latin1_General_CP1_CI_AS.</summary>
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        /// <summary>
        /// Char and varchar data are always decoded and encoded as code page 1252. The collation
        /// bytes a client sends are skipped, whereas SQL Server follows that collation's code page.
        /// </summary>
        static readonly Encoding Ansi = Encoding.GetEncoding(1252);

        public byte Type;
        public int MaxLen;
        public byte Precision, Scale;

        static int FixedLength(byte t)
        {
            switch (t)
            {
                case 0x30: case 0x32: return 1;     // tinyint, bit
                case 0x34: return 2;                // smallint
                case 0x38: case 0x3B: return 4;     // int, real
                case 0x3D: case 0x3E: case 0x7F: return 8; // datetime, float, bigint
                default: return -1;
            }
        }

        static bool ShortLength(byte t) { return t == 0xE7 || t == 0xEF || t == 0xA7 || t == 0xAF || t == 0xA5 || t == 0xAD; }
        static bool HasCollation(byte t) { return t == 0xE7 || t == 0xEF || t == 0xA7 || t == 0xAF; }
        bool IsPlp { get { return ShortLength(Type) && MaxLen == 0xFFFF; } }

        /// <summary>The wire type for a result column: nullable types, or the fixed ones for NOT NULL.</summary>
        public static TdsType ForColumn(SqlColumn c, bool nullable)
        {
            switch ((c.SqlType ?? "").ToLowerInvariant())
            {
                case "int": return Make(nullable ? 0x26 : 0x38, 4);
                case "smallint": return Make(nullable ? 0x26 : 0x34, 2);
                case "tinyint": return Make(nullable ? 0x26 : 0x30, 1);
                case "bigint": return Make(nullable ? 0x26 : 0x7F, 8);
                case "bit": return Make(nullable ? 0x68 : 0x32, 1);
                case "float": return Make(nullable ? 0x6D : 0x3E, 8);
                case "real": return Make(nullable ? 0x6D : 0x3B, 4);
                case "datetime": return Make(nullable ? 0x6F : 0x3D, 8);
                case "decimal":
                case "numeric":
                    // Decimal is always described with length 17, and with precision 18 when the
                    // column reports 0. SQL Server sends 5, 9, 13 or 17 according to the column's
                    // precision.
                    return new TdsType { Type = 0x6A, MaxLen = 17, Precision = c.Precision == 0 ? (byte)18 : c.Precision, Scale = c.Scale };
                default:
                    // Any type not named above, such as varchar, varbinary, date, datetime2 or
                    // uniqueidentifier, is described as nvarchar. A length over 4000, or a
                    // negative one, becomes nvarchar(max). SQL Server keeps each column's own
                    // type.
                    return Make(0xE7, c.Length < 0 || c.Length > 4000 ? 0xFFFF : Math.Max(c.Length, 1) * 2);
            }
        }

        static TdsType Make(int type, int maxLen) { return new TdsType { Type = (byte)type, MaxLen = maxLen }; }

        public static TdsType Read(TdsReader r)
        {
            var t = new TdsType { Type = r.Byte() };
            t.MaxLen = FixedLength(t.Type);
            if (t.MaxLen >= 0)
                return t;
            if (ShortLength(t.Type))
            {
                t.MaxLen = r.UShort();
                if (HasCollation(t.Type))
                    r.Bytes(5);
                return t;
            }
            // Parameter and bulk types outside this list, including money, uniqueidentifier, date,
            // datetime2, text and xml, are refused here, though SQL Server accepts them.
            if (t.Type != 0x26 && t.Type != 0x68 && t.Type != 0x6D && t.Type != 0x6F && t.Type != 0x6A && t.Type != 0x6C)
                throw new NotSupportedException("TDS data type 0x" + t.Type.ToString("X2") + " is not supported.");
            t.MaxLen = r.Byte(); // INTN, BITN, FLTN, DATETIMN, DECIMALN, NUMERICN
            if (t.Type == 0x6A || t.Type == 0x6C)
            {
                t.Precision = r.Byte();
                t.Scale = r.Byte();
            }
            return t;
        }

        public void Write(BinaryWriter w)
        {
            w.Write(Type);
            if (FixedLength(Type) >= 0)
                return;
            if (ShortLength(Type))
                w.Write((ushort)MaxLen);
            else
                w.Write((byte)MaxLen);
            if (Type == 0x6A || Type == 0x6C)
            {
                w.Write(Precision);
                w.Write(Scale);
            }
            if (HasCollation(Type))
                w.Write(Collation);
        }

        public object ReadValue(TdsReader r)
        {
            int length;
            if (IsPlp)
            {
                if (r.ULong() == ulong.MaxValue)
                    return DBNull.Value;
                var ms = new MemoryStream();
                for (uint n; (n = r.UInt()) != 0;)
                    ms.Write(r.Bytes((int)n), 0, (int)n);
                return Decode(ms.ToArray());
            }
            if (FixedLength(Type) >= 0)
                length = FixedLength(Type);
            else if (ShortLength(Type))
                length = r.UShort();
            else
                length = r.Byte();
            if (length == 0xFFFF && ShortLength(Type) || length == 0 && !ShortLength(Type))
                return DBNull.Value;
            return Decode(r.Bytes(length));
        }

        object Decode(byte[] b)
        {
            switch (Type)
            {
                case 0xE7: case 0xEF: return Encoding.Unicode.GetString(b);
                case 0xA7: case 0xAF: return Ansi.GetString(b);
                case 0xA5: case 0xAD: return b;
                case 0x32: case 0x68: return b[0] != 0;
                case 0x3B: case 0x3E: case 0x6D:
                    return b.Length == 4 ? (object)BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
                case 0x30: case 0x34: case 0x38: case 0x7F: case 0x26:
                    return b.Length == 1 ? b[0] : b.Length == 2 ? BitConverter.ToInt16(b, 0)
                        : b.Length == 4 ? BitConverter.ToInt32(b, 0) : (object)BitConverter.ToInt64(b, 0);
                case 0x3D: case 0x6F:
                    if (b.Length != 8)
                        throw new NotSupportedException("smalldatetime is not supported.");
                    return new SqlDateTime(BitConverter.ToInt32(b, 0), BitConverter.ToInt32(b, 4)).Value;
                case 0x6A: case 0x6C:
                    var data = new int[4];
                    Buffer.BlockCopy(b, 1, data, 0, b.Length - 1);
                    return new SqlDecimal(Precision, Scale, b[0] == 1, data).Value;
                default: throw new NotSupportedException("TDS data type 0x" + Type.ToString("X2") + " is not supported.");
            }
        }

        public void WriteValue(BinaryWriter w, object v)
        {
            bool isNull = v == null || v is DBNull;
            if (IsPlp)
            {
                if (isNull)
                {
                    w.Write(ulong.MaxValue);
                    return;
                }
                byte[] plp = Encode(v);
                w.Write((ulong)plp.Length);
                if (plp.Length > 0)
                {
                    w.Write(plp.Length);
                    w.Write(plp);
                }
                w.Write(0);
                return;
            }
            byte[] b = isNull ? null : Encode(v);
            if (ShortLength(Type))
                w.Write((ushort)(isNull ? 0xFFFF : b.Length));
            else if (FixedLength(Type) < 0)
                w.Write((byte)(isNull ? 0 : b.Length));
            else if (isNull)
                throw new InvalidOperationException("NULL value in a NOT NULL column.");
            if (!isNull)
                w.Write(b);
        }

        byte[] Encode(object v)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            switch (Type)
            {
                case 0xE7: case 0xEF: return Encoding.Unicode.GetBytes(Convert.ToString(v, inv));
                case 0xA7: case 0xAF: return Ansi.GetBytes(Convert.ToString(v, inv));
                case 0xA5: case 0xAD: return (byte[])v;
                case 0x32: case 0x68: return new[] { (byte)(Convert.ToBoolean(v, inv) ? 1 : 0) };
                case 0x3B: case 0x3E: case 0x6D:
                    return MaxLen == 4 ? BitConverter.GetBytes(Convert.ToSingle(v, inv)) : BitConverter.GetBytes(Convert.ToDouble(v, inv));
                case 0x30: case 0x34: case 0x38: case 0x7F: case 0x26:
                    var n = new byte[MaxLen];
                    Buffer.BlockCopy(BitConverter.GetBytes(Convert.ToInt64(v, inv)), 0, n, 0, MaxLen);
                    return n;
                case 0x3D: case 0x6F:
                    var sd = new SqlDateTime(Convert.ToDateTime(v, inv));
                    var d8 = new byte[8];
                    BitConverter.GetBytes(sd.DayTicks).CopyTo(d8, 0);
                    BitConverter.GetBytes(sd.TimeTicks).CopyTo(d8, 4);
                    return d8;
                case 0x6A: case 0x6C:
                    SqlDecimal dec = SqlDecimal.ConvertToPrecScale(new SqlDecimal(Convert.ToDecimal(v, inv)), Precision, Scale);
                    var d17 = new byte[17];
                    d17[0] = (byte)(dec.IsPositive ? 1 : 0);
                    Buffer.BlockCopy(dec.Data, 0, d17, 1, 16);
                    return d17;
                default: throw new NotSupportedException("TDS data type 0x" + Type.ToString("X2") + " is not supported.");
            }
        }
    }
}
