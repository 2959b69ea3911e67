// Stands in for Microsoft SQL Server (TDS) for the project's database layer: one client connection
// speaking TDS 7.4 (PRELOGIN without encryption, LOGIN7, SQL batches, RPC sp_executesql, transaction
// manager requests), each statement run on SQLite after rewriting the T-SQL the project's SQL uses;
// a statement that names [Log] runs on the session's log connection, outside its transaction.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// Serves one client connection by reading TDS messages, building each reply as a stream of
    /// tokens in memory, and cutting it into packets only once the whole reply is ready. Every
    /// statement runs on the session's SQLite connection, or on its log connection when the text
    /// names [Log]. Login opens both connections, and each later request relies on them. Begin,
    /// commit and rollback requests act on the main connection, and a pooled-connection reset rolls
    /// back any transaction left open. A failing statement's partial results are dropped, and an
    /// ERROR token is sent in their place.
    /// </summary>
    internal class TdsSession
    {
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };   // Latin1_General_CI_AS
        private static readonly DateTime Epoch1900 = new DateTime(1900, 1, 1);
        private static readonly Regex LogTable = new Regex(@"\[Log\]", RegexOptions.IgnoreCase);
        private static long _lastTransactionId;

        private readonly Server _server;
        private readonly Stream _stream;
        private SqliteConnection _db;
        private SqliteConnection _log;
        private int _packetSize = 4096;
        private long _transactionId;

        public TdsSession(Server server, Stream stream)
        {
            _server = server;
            _stream = stream;
        }

        public void Run()
        {
            try
            {
                byte type;
                byte status;
                byte[] message;
                while ((message = ReadMessage(out type, out status)) != null)
                {
                    // The reset flag here only rolls back an open transaction; SQL Server also
                    // resets the rest of the session's state, such as SET options and temporary
                    // tables.
                    if ((status & 0x08) != 0 && _transactionId != 0)
                    {
                        // a connection reused from the client's pool starts without the old transaction
                        Run("ROLLBACK");
                        _transactionId = 0;
                    }
                    MemoryStream output = new MemoryStream();
                    BinaryWriter w = new BinaryWriter(output);
                    int packetSize = _packetSize;
                    switch (type)
                    {
                        case 18: PreLogin(w); break;
                        case 16: packetSize = Login(message, w); break;
                        case 1: Batch(message, w); break;
                        case 3: Rpc(message, w); break;
                        case 14: TransactionRequest(message, w); break;
                        // Attention gets a DONE with its attention bit set and nothing is
                        // cancelled, since each request has already run to its end before the next
                        // message is read; SQL Server stops the batch that is running.
                        case 6: Done(w, 0xFD, 0x20, 0, 0); break;   // attention: acknowledged
                        default: return;
                    }
                    Send(output.ToArray());
                    _packetSize = packetSize;
                }
            }
            finally
            {
                if (_db != null)
                {
                    _db.Dispose();   // SQLite rolls back a transaction left open
                    _log.Dispose();
                }
            }
        }

        private byte[] ReadMessage(out byte type, out byte status)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            status = 0;
            while (true)
            {
                if (!ReadFull(header))
                {
                    return null;
                }
                if (message.Length == 0)
                {
                    type = header[0];
                    status = header[1];
                }
                byte[] body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadFull(body))
                {
                    return null;
                }
                message.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0)
                {
                    return message.ToArray();
                }
            }
        }

        private bool ReadFull(byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = _stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }

        private void Send(byte[] data)
        {
            int offset = 0;
            byte packetId = 1;
            do
            {
                int n = Math.Min(_packetSize - 8, data.Length - offset);
                byte[] packet = new byte[n + 8];
                packet[0] = 4;
                packet[1] = (byte)(offset + n == data.Length ? 1 : 0);
                packet[2] = (byte)((n + 8) >> 8);
                packet[3] = (byte)(n + 8);
                packet[6] = packetId++;
                Buffer.BlockCopy(data, offset, packet, 8, n);
                _stream.Write(packet, 0, packet.Length);
                offset += n;
            }
            while (offset < data.Length);
        }

        private void PreLogin(BinaryWriter w)
        {
            // options VERSION, ENCRYPTION (2 = not supported), INSTOPT, MARS; then their data
            byte[][] options = { new byte[] { 0, 11, 0, 0x08, 0x34, 0, 0 }, new byte[] { 1, 2 }, new byte[] { 2, 0 }, new byte[] { 4, 0 } };
            int offset = options.Length * 5 + 1;
            foreach (byte[] option in options)
            {
                w.Write(option[0]);
                WriteBigEndian(w, offset);
                WriteBigEndian(w, option.Length - 1);
                offset += option.Length - 1;
            }
            w.Write((byte)0xFF);
            foreach (byte[] option in options)
            {
                w.Write(option, 1, option.Length - 1);
            }
        }

        /// <summary>
        /// The user name and password in LOGIN7 are never read, so any login is accepted, and every
        /// database name opens the same SQLite file; SQL Server checks the login and switches to
        /// the named database.
        /// </summary>
        private int Login(byte[] message, BinaryWriter w)
        {
            int packetSize = BitConverter.ToInt32(message, 8);
            string database = Encoding.Unicode.GetString(message, BitConverter.ToUInt16(message, 68), BitConverter.ToUInt16(message, 70) * 2);
            _db = _server.OpenDatabase();
            _log = _server.OpenLog();

            EnvChange(w, 1, BVarChar(database.Length > 0 ? database : "master"), BVarChar("master"));
            byte[] collation = new byte[6];
            collation[0] = 5;
            Buffer.BlockCopy(Collation, 0, collation, 1, 5);
            EnvChange(w, 7, collation, new byte[1]);
            EnvChange(w, 4, BVarChar(packetSize.ToString(CultureInfo.InvariantCulture)), BVarChar(_packetSize.ToString(CultureInfo.InvariantCulture)));

            MemoryStream ack = new MemoryStream();
            BinaryWriter a = new BinaryWriter(ack);
            a.Write((byte)1);                                   // interface: T-SQL
            a.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });     // TDS 7.4
            a.Write(BVarChar("SqlServerStandIn"));
            a.Write(new byte[] { 11, 0, 0x08, 0x34 });          // 11.0.2100
            Token(w, 0xAD, ack.ToArray());
            Done(w, 0xFD, 0, 0, 0);
            return packetSize;
        }

        private void Batch(byte[] message, BinaryWriter w)
        {
            int offset = BitConverter.ToInt32(message, 0);      // past ALL_HEADERS
            Execute(w, Encoding.Unicode.GetString(message, offset, message.Length - offset), new List<SqliteParameter>(), false);
        }

        private void Rpc(byte[] message, BinaryWriter w)
        {
            int p = BitConverter.ToInt32(message, 0);
            int nameLength = BitConverter.ToUInt16(message, p);
            p += 2;
            string procedure;
            if (nameLength == 0xFFFF)
            {
                procedure = BitConverter.ToUInt16(message, p) == 10 ? "sp_executesql" : "#" + BitConverter.ToUInt16(message, p);
                p += 2;
            }
            else
            {
                procedure = Encoding.Unicode.GetString(message, p, nameLength * 2);
                p += nameLength * 2;
            }
            p += 2;                                             // option flags
            string sql = null;
            List<SqliteParameter> parameters = new List<SqliteParameter>();
            try
            {
                for (int index = 0; p < message.Length; index++)
                {
                    string name = Encoding.Unicode.GetString(message, p + 1, message[p] * 2);
                    p += 1 + message[p] * 2 + 1;                // name, status flags
                    object value = ReadValue(message, ref p);
                    if (index == 0)
                    {
                        sql = value as string;                  // @stmt; index 1 is the declaration list
                    }
                    else if (index > 1)
                    {
                        parameters.Add(new SqliteParameter(name, value));
                    }
                }
                // Only sp_executesql is served; any other procedure gets an error in place of
                // running, and output parameters are never sent back, where SQL Server runs the
                // procedure and returns them.
                if (!string.Equals(procedure, "sp_executesql", StringComparison.OrdinalIgnoreCase) || sql == null)
                {
                    throw new NotSupportedException("Could not find stored procedure '" + procedure + "'.");
                }
            }
            catch (Exception e)
            {
                Error(w, e.Message, 0xFE);
                return;
            }
            Execute(w, sql, parameters, true);
        }

        private void TransactionRequest(byte[] message, BinaryWriter w)
        {
            int request = BitConverter.ToUInt16(message, BitConverter.ToInt32(message, 0));
            try
            {
                switch (request)
                {
                    // Begin, commit and rollback are the only requests served, and the isolation
                    // level carried in a begin request is ignored; SQL Server applies that level
                    // and also serves other requests, such as save points.
                    case 5:
                        Run("BEGIN IMMEDIATE");
                        _transactionId = ++_lastTransactionId;
                        EnvChange(w, 8, Descriptor(_transactionId), new byte[1]);
                        break;
                    case 7:
                        Run("COMMIT");
                        EnvChange(w, 9, new byte[1], Descriptor(_transactionId));
                        _transactionId = 0;
                        break;
                    case 8:
                        Run("ROLLBACK");
                        EnvChange(w, 10, new byte[1], Descriptor(_transactionId));
                        _transactionId = 0;
                        break;
                    default:
                        throw new NotSupportedException("Transaction request " + request + " is not supported.");
                }
            }
            catch (Exception e)
            {
                Error(w, e.Message, 0xFD);
                return;
            }
            Done(w, 0xFD, 0, 0, 0);
        }

        private void Run(string sql)
        {
            using (SqliteCommand command = _db.CreateCommand())
            {
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs the statement and writes each result as COLMETADATA, ROWs and DONE (DONEINPROC inside an RPC),
        /// with the row count of a SELECT or the rows an INSERT / UPDATE / DELETE changed.
        /// </summary>
        private void Execute(BinaryWriter w, string sql, List<SqliteParameter> parameters, bool rpc)
        {
            byte done = rpc ? (byte)0xFF : (byte)0xFD;
            MemoryStream results = new MemoryStream();
            BinaryWriter r = new BinaryWriter(results);
            try
            {
                // Because [Log] statements run on the separate log connection, a log row written
                // inside a client transaction is kept when that transaction rolls back; in SQL
                // Server it would roll back with the rest.
                using (SqliteCommand command = (LogTable.IsMatch(sql) ? _log : _db).CreateCommand())
                {
                    command.CommandText = Rewrite(sql);
                    foreach (SqliteParameter parameter in parameters)
                    {
                        command.Parameters.Add(parameter);
                    }
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        do
                        {
                            if (reader.FieldCount == 0)
                            {
                                Done(r, done, 0x11, 0xC5, Math.Max(reader.RecordsAffected, 0));
                                continue;
                            }
                            List<object[]> rows = new List<object[]>();
                            while (reader.Read())
                            {
                                object[] row = new object[reader.FieldCount];
                                reader.GetValues(row);
                                rows.Add(row);
                            }
                            char[] kinds = new char[reader.FieldCount];
                            for (int i = 0; i < kinds.Length; i++)
                            {
                                kinds[i] = Kind(reader.GetDataTypeName(i), rows.Count > 0 ? rows[0][i] : null);
                            }
                            WriteResult(r, reader, kinds, rows);
                            Done(r, done, 0x11, 0xC1, rows.Count);
                        }
                        while (reader.NextResult());
                    }
                }
            }
            catch (Exception e)
            {
                Error(w, e.Message, rpc ? (byte)0xFE : (byte)0xFD);
                return;
            }
            w.Write(results.ToArray());
            if (rpc)
            {
                w.Write((byte)0x79);                            // RETURNSTATUS 0
                w.Write(0);
            }
            Done(w, rpc ? (byte)0xFE : (byte)0xFD, 0, 0, 0);
        }

        /// <summary>
        /// The T-SQL in the project's SQL that SQLite reads otherwise: "SELECT TOP (n) ..." and a number run
        /// into the next word ("... = 5ORDER BY"); [brackets] SQLite reads as they are.
        /// </summary>
        internal static string Rewrite(string sql)
        {
            string[] parts = sql.Split('\'');
            for (int i = 0; i < parts.Length; i += 2)
            {
                parts[i] = Regex.Replace(parts[i], @"\b(\d+)([A-Za-z_])", "$1 $2");
            }
            sql = string.Join("'", parts);
            Match top = Regex.Match(sql, @"^\s*select\s+top\s*\(?\s*(\d+)\s*\)?", RegexOptions.IgnoreCase);
            if (top.Success)
            {
                sql = "SELECT " + sql.Substring(top.Length).TrimEnd(' ', '\t', '\r', '\n', ';') + " LIMIT " + top.Groups[1].Value;
            }
            return sql;
        }

        /// <summary>The SQL Server type a column is sent as: from its declared type, else from its value.</summary>
        private static char Kind(string declared, object sample)
        {
            string t = (declared ?? string.Empty).ToUpperInvariant();
            if (t.Contains("BIGINT")) return 'L';
            if (t.Contains("INT")) return 'I';
            if (t.Contains("BIT") || t.Contains("BOOL")) return 'B';
            if (t.Contains("DATE") || t.Contains("TIME")) return 'D';
            if (t.Contains("BINARY") || t.Contains("IMAGE") || t.Contains("BLOB")) return 'X';
            if (t.Contains("CHAR") || t.Contains("TEXT")) return 'S';
            if (t.Contains("REAL") || t.Contains("FLOA") || t.Contains("DOUB")) return 'F';
            if (sample is long || sample is int) return 'I';
            if (sample is double) return 'F';
            if (sample is byte[]) return 'X';
            if (sample is DateTime) return 'D';
            return 'S';
        }

        private static void WriteResult(BinaryWriter w, SqliteDataReader reader, char[] kinds, List<object[]> rows)
        {
            w.Write((byte)0x81);                                // COLMETADATA
            w.Write((ushort)kinds.Length);
            for (int i = 0; i < kinds.Length; i++)
            {
                w.Write(0);                                     // user type
                w.Write((ushort)1);                             // nullable
                switch (kinds[i])
                {
                    case 'I': w.Write(new byte[] { 0x26, 4 }); break;
                    case 'L': w.Write(new byte[] { 0x26, 8 }); break;
                    case 'B': w.Write(new byte[] { 0x68, 1 }); break;
                    case 'D': w.Write(new byte[] { 0x6F, 8 }); break;
                    case 'F': w.Write(new byte[] { 0x6D, 8 }); break;
                    case 'X': w.Write((byte)0xA5); w.Write((ushort)0xFFFF); break;
                    default: w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(Collation); break;
                }
                w.Write(BVarChar(reader.GetName(i)));
            }
            foreach (object[] row in rows)
            {
                w.Write((byte)0xD1);                            // ROW
                for (int i = 0; i < kinds.Length; i++)
                {
                    object v = row[i];
                    if (v == null || v is DBNull)
                    {
                        if (kinds[i] == 'S' || kinds[i] == 'X') w.Write(ulong.MaxValue);
                        else w.Write((byte)0);
                        continue;
                    }
                    switch (kinds[i])
                    {
                        case 'I': w.Write((byte)4); w.Write(Convert.ToInt32(v, CultureInfo.InvariantCulture)); break;
                        case 'L': w.Write((byte)8); w.Write(Convert.ToInt64(v, CultureInfo.InvariantCulture)); break;
                        case 'B': w.Write((byte)1); w.Write(Convert.ToBoolean(v, CultureInfo.InvariantCulture)); break;
                        case 'F': w.Write((byte)8); w.Write(Convert.ToDouble(v, CultureInfo.InvariantCulture)); break;
                        case 'D': w.Write((byte)8); WriteDateTime(w, v is DateTime ? (DateTime)v : DateTime.Parse(v.ToString(), CultureInfo.InvariantCulture)); break;
                        case 'X': WritePlp(w, v as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture))); break;
                        default: WritePlp(w, Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture))); break;
                    }
                }
            }
        }

        private static void WriteDateTime(BinaryWriter w, DateTime value)
        {
            long ticks = value.Ticks - Epoch1900.Ticks;
            int days = (int)Math.Floor(ticks / (double)TimeSpan.TicksPerDay);
            long time = (long)Math.Round((ticks - days * TimeSpan.TicksPerDay) * 3 / 100000.0);   // 1/300 s
            if (time >= 300L * 86400)
            {
                days++;
                time = 0;
            }
            w.Write(days);
            w.Write((uint)time);
        }

        private static void WritePlp(BinaryWriter w, byte[] data)
        {
            w.Write((ulong)data.Length);
            if (data.Length > 0)
            {
                w.Write(data.Length);
                w.Write(data);
            }
            w.Write(0);
        }

        /// <summary>One RPC parameter value (TYPE_INFO and value) as SQLite stores it; dates as sortable text.</summary>
        private static object ReadValue(byte[] m, ref int p)
        {
            byte type = m[p++];
            switch (type)
            {
                case 0x26:                                      // INTN
                case 0x68:                                      // BITN
                case 0x6D:                                      // FLTN
                case 0x6F:                                      // DATETIMN
                {
                    int length = m[p + 1];
                    int s = p + 2;
                    p = s + length;
                    if (length == 0) return DBNull.Value;
                    switch (type)
                    {
                        case 0x26: return length == 8 ? BitConverter.ToInt64(m, s) : length == 4 ? BitConverter.ToInt32(m, s) : length == 2 ? BitConverter.ToInt16(m, s) : (long)m[s];
                        case 0x68: return m[s] != 0 ? 1 : 0;
                        case 0x6D: return length == 8 ? BitConverter.ToDouble(m, s) : BitConverter.ToSingle(m, s);
                        default:
                            if (length == 4) return DateText(Epoch1900.AddDays(BitConverter.ToUInt16(m, s)).AddMinutes(BitConverter.ToUInt16(m, s + 2)));
                            return DateText(Epoch1900.AddDays(BitConverter.ToInt32(m, s)).AddTicks((long)Math.Round(BitConverter.ToUInt32(m, s + 4) * 100000.0 / 3)));
                    }
                }
                case 0x2A:                                      // DATETIME2N
                {
                    int scale = m[p];
                    int length = m[p + 1];
                    int s = p + 2;
                    p = s + length;
                    if (length == 0) return DBNull.Value;
                    long time = 0;
                    for (int i = length - 4; i >= 0; i--) time = (time << 8) | m[s + i];
                    int days = m[s + length - 3] | (m[s + length - 2] << 8) | (m[s + length - 1] << 16);
                    for (int i = scale; i < 7; i++) time *= 10;
                    return DateText(new DateTime(days * TimeSpan.TicksPerDay + time));
                }
                case 0xE7:                                      // NVARCHAR
                case 0xEF:                                      // NCHAR
                case 0xA7:                                      // VARCHAR
                case 0xAF:                                      // CHAR
                case 0xA5:                                      // VARBINARY
                case 0xAD:                                      // BINARY
                {
                    int max = BitConverter.ToUInt16(m, p);
                    p += type == 0xA5 || type == 0xAD ? 2 : 7;  // character types carry a collation
                    byte[] data = null;
                    if (max == 0xFFFF)
                    {
                        if (BitConverter.ToUInt64(m, p) != ulong.MaxValue)
                        {
                            MemoryStream plp = new MemoryStream();
                            p += 8;
                            for (int n; (n = BitConverter.ToInt32(m, p)) != 0; p += n)
                            {
                                p += 4;
                                plp.Write(m, p, n);
                            }
                            data = plp.ToArray();
                        }
                        p += 4;
                    }
                    else
                    {
                        int length = BitConverter.ToUInt16(m, p);
                        p += 2;
                        if (length != 0xFFFF)
                        {
                            data = new byte[length];
                            Buffer.BlockCopy(m, p, data, 0, length);
                            p += length;
                        }
                    }
                    if (data == null) return DBNull.Value;
                    if (type == 0xE7 || type == 0xEF) return Encoding.Unicode.GetString(data);
                    if (type == 0xA7 || type == 0xAF) return Encoding.GetEncoding(1252).GetString(data);
                    return data;
                }
            }
            throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported.");
        }

        private static string DateText(DateTime value)
        {
            return value.ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture);
        }

        private static void Error(BinaryWriter w, string message, byte doneToken)
        {
            if (message.Length > 4000) message = message.Substring(0, 4000);
            MemoryStream body = new MemoryStream();
            BinaryWriter b = new BinaryWriter(body);
            // Every failure goes out with this same number, state and class, whatever the SQLite
            // error was; SQL Server gives each error its own number and severity.
            b.Write(50000);                                     // number
            b.Write((byte)1);                                   // state
            b.Write((byte)16);                                  // class: the client throws SqlException
            b.Write((ushort)message.Length);
            b.Write(Encoding.Unicode.GetBytes(message));
            b.Write(BVarChar("SqlServerStandIn"));
            b.Write(BVarChar(string.Empty));
            b.Write(1);                                         // line
            Token(w, 0xAA, body.ToArray());
            Done(w, doneToken, 0x02, 0, 0);
        }

        private static void Done(BinaryWriter w, byte token, ushort status, ushort command, long count)
        {
            w.Write(token);
            w.Write(status);
            w.Write(command);
            w.Write(count);
        }

        private static void EnvChange(BinaryWriter w, byte type, byte[] newValue, byte[] oldValue)
        {
            byte[] body = new byte[1 + newValue.Length + oldValue.Length];
            body[0] = type;
            Buffer.BlockCopy(newValue, 0, body, 1, newValue.Length);
            Buffer.BlockCopy(oldValue, 0, body, 1 + newValue.Length, oldValue.Length);
            Token(w, 0xE3, body);
        }

        private static void Token(BinaryWriter w, byte token, byte[] body)
        {
            w.Write(token);
            w.Write((ushort)body.Length);
            w.Write(body);
        }

        private static byte[] Descriptor(long transactionId)
        {
            byte[] value = new byte[9];
            value[0] = 8;
            Buffer.BlockCopy(BitConverter.GetBytes(transactionId), 0, value, 1, 8);
            return value;
        }

        private static byte[] BVarChar(string s)
        {
            byte[] value = new byte[1 + s.Length * 2];
            value[0] = (byte)s.Length;
            Encoding.Unicode.GetBytes(s, 0, s.Length, value, 1);
            return value;
        }

        private static void WriteBigEndian(BinaryWriter w, int value)
        {
            w.Write((byte)(value >> 8));
            w.Write((byte)value);
        }
    }
}
