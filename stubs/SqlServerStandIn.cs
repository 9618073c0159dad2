// Stand-in for SQL Server, which can't be had here. It speaks TDS to System.Data.SqlClient on 127.0.0.1
// (../shared/tds-notes.md) and runs each batch and each sp_executesql call on SQLite through Mono.Data.Sqlite,
// after rewriting the few T-SQL forms that src/ and src/CarRental.sql use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

public class SqlServerStandIn
{
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };   // SQL_Latin1_General_CP1_CI_AS
    readonly string dbFile;

    /// <summary>Makes a fresh database in dbFile from the T-SQL schema.</summary>
    public SqlServerStandIn(string dbFile, string schemaFile)
    {
        this.dbFile = dbFile;
        SqliteFunction.RegisterFunction(typeof(Convert103));
        File.Delete(dbFile);
        using (var db = Open())
            Exec(db, Rewrite(File.ReadAllText(schemaFile)));
    }

    SqliteConnection Open()
    {
        var db = new SqliteConnection("Data Source=" + dbFile);
        db.Open();
        return db;
    }

    static void Exec(SqliteConnection db, string sql)
    {
        using (var cmd = new SqliteCommand(sql, db))
            cmd.ExecuteNonQuery();
    }

    /// <summary>T-SQL to SQLite, outside string literals only.</summary>
    static string Rewrite(string sql)
    {
        var literals = new List<string>();
        sql = Regex.Replace(sql, "'(?:[^']|'')*'", m => { literals.Add(m.Value); return "\u0001" + (literals.Count - 1) + "\u0002"; });
        var ignoreCase = RegexOptions.IgnoreCase | RegexOptions.Multiline;
        sql = Regex.Replace(sql, @"\bCONVERT\s*\(\s*smalldatetime\s*,([^,()]+),\s*103\s*\)", "convert103($1)", ignoreCase);
        sql = Regex.Replace(sql, @"\bIDENT_CURRENT\s*\(([^()]+)\)", "(select seq from sqlite_sequence where name = $1 collate nocase)", ignoreCase);
        sql = Regex.Replace(sql, @"\bISNULL\s*\(", "ifnull(", ignoreCase);
        // Only a + beside a string literal becomes ||; a + between two string columns stays
        // SQLite's numeric addition, where T-SQL joins the two strings.
        sql = Regex.Replace(sql, @"(?<=\u0002\s*)\+|\+(?=\s*\u0001)", "||");
        sql = Regex.Replace(sql, @"\bint\s+identity\s*\(\s*1\s*,\s*1\s*\)\s+primary\s+key", "integer primary key autoincrement", ignoreCase);
        sql = Regex.Replace(sql, @"\bvarchar\s*\(\s*\d+\s*\)", "$0 collate nocase", ignoreCase);
        sql = Regex.Replace(sql, @"^\s*GO\s*$", ";", ignoreCase);
        return Regex.Replace(sql, "\u0001(\\d+)\u0002", m => literals[int.Parse(m.Groups[1].Value)]);
    }

    /// <summary>CONVERT(smalldatetime, x, 103): dd/mm/yyyy text to a date that sorts, or SQL Server's error.</summary>
    [SqliteFunction(Name = "convert103", Arguments = 1, FuncType = FunctionType.Scalar)]
    class Convert103 : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            DateTime date;
            if (args[0] is DBNull) return null;
            if (DateTime.TryParseExact(Convert.ToString(args[0]).Trim(), "d/M/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return date.ToString("yyyy-MM-dd");
            return new Exception("Conversion failed when converting date and/or time from character string.");
        }
    }

    public void Serve(TcpClient client)
    {
        using (client)
        using (var db = Open())
        {
            var stream = client.GetStream();
            bool inTransaction = false, reset;
            byte type;
            byte[] message;
            try
            {
                while ((message = Receive(stream, out type, out reset)) != null)
                {
                    if (reset && inTransaction) Exec(db, "ROLLBACK");
                    inTransaction &= !reset;
                    var rd = new BinaryReader(new MemoryStream(message));
                    var reply = new MemoryStream();
                    var w = new BinaryWriter(reply);
                    if (type == 0x12)
                        w.Write(new byte[] { 0, 0, 26, 0, 6, 1, 0, 32, 0, 1, 2, 0, 33, 0, 1, 3, 0, 34, 0, 0, 4, 0, 34, 0, 1, 0xFF,
                                             14, 0, 0, 0, 0, 0, 2, 0, 0 });
                    else if (type == 0x10)
                        Login(w);
                    else
                    {
                        rd.BaseStream.Position = rd.ReadInt32();   // past ALL_HEADERS
                        if (type == 0x01)
                        {
                            Run(db, w, Encoding.Unicode.GetString(rd.ReadBytes(message.Length)), new SqliteParameter[0], 0xFD);
                            reply.GetBuffer()[reply.Length - 12] &= 0xFE;   // the last DONE: no more results
                        }
                        else if (type == 0x03)
                            Rpc(db, rd, w);
                        else if (type == 0x0E)
                        {
                            int request = rd.ReadUInt16();   // 5 begin, 7 commit, 8 rollback
                            if (request == 5 || inTransaction) Exec(db, request == 5 ? "BEGIN" : request == 7 ? "COMMIT" : "ROLLBACK");
                            inTransaction = request == 5;
                            var id = new byte[] { 8, 1, 0, 0, 0, 0, 0, 0, 0 };
                            if (request == 5) Env(w, 8, id, new byte[] { 0 });
                            else Env(w, (byte)(request == 7 ? 9 : 10), new byte[] { 0 }, id);
                            Done(w, 0xFD, 0, 0, 0);
                        }
                    }
                    Send(stream, reply.ToArray());
                }
            }
            catch (Exception)   // the client is gone, or sent what this stand-in does not read: drop the connection
            {
            }
        }
    }

    static byte[] Receive(Stream stream, out byte type, out bool reset)
    {
        var message = new MemoryStream();
        var head = new byte[8];
        type = 0;
        reset = false;
        for (bool first = true; first || (head[1] & 1) == 0; first = false)
        {
            if (!ReadFull(stream, head)) return null;
            if (first) { type = head[0]; reset = (head[1] & 0x08) != 0; }
            var body = new byte[(head[2] << 8 | head[3]) - 8];
            if (!ReadFull(stream, body)) return null;
            message.Write(body, 0, body.Length);
        }
        return message.ToArray();
    }

    static bool ReadFull(Stream stream, byte[] buffer)
    {
        for (int got = 0, n; got < buffer.Length; got += n)
            if ((n = stream.Read(buffer, got, buffer.Length - got)) <= 0) return false;
        return true;
    }

    static void Send(Stream stream, byte[] data)
    {
        int at = 0;
        do
        {
            int n = Math.Min(4088, data.Length - at);
            var packet = new byte[n + 8];
            packet[0] = 4;
            packet[1] = (byte)(at + n == data.Length ? 1 : 0);
            packet[2] = (byte)((n + 8) >> 8);
            packet[3] = (byte)(n + 8);
            packet[6] = 1;
            Buffer.BlockCopy(data, at, packet, 8, n);
            stream.Write(packet, 0, packet.Length);
            at += n;
        } while (at < data.Length);
    }

    static byte[] BVarChar(string s)
    {
        return new[] { (byte)s.Length }.Concat(Encoding.Unicode.GetBytes(s)).ToArray();
    }

    static void Env(BinaryWriter w, byte type, byte[] newValue, byte[] oldValue)
    {
        w.Write((byte)0xE3);
        w.Write((ushort)(1 + newValue.Length + oldValue.Length));
        w.Write(type);
        w.Write(newValue);
        w.Write(oldValue);
    }

    static void Done(BinaryWriter w, byte token, ushort status, ushort command, long count)
    {
        w.Write(token);
        w.Write(status);
        w.Write(command);
        w.Write(count);
    }

    /// <summary>
    /// Accepts every user name and password and always switches to CarRental, where SQL Server
    /// checks the credentials and refuses a bad login with error 18456.
    /// </summary>
    static void Login(BinaryWriter w)
    {
        Env(w, 1, BVarChar("CarRental"), BVarChar("master"));
        var ack = new byte[] { 1, 0x74, 0, 0, 4 }.Concat(BVarChar("SQL Server stand-in")).Concat(new byte[] { 14, 0, 0, 0 }).ToArray();
        w.Write((byte)0xAD);
        w.Write((ushort)ack.Length);
        w.Write(ack);
        Env(w, 4, BVarChar("4096"), BVarChar("4096"));
        Env(w, 7, new byte[] { 5 }.Concat(Collation).ToArray(), new byte[] { 0 });
        Done(w, 0xFD, 0, 0, 0);
    }

    static void Error(BinaryWriter w, int number, string message)
    {
        var body = new MemoryStream();
        var b = new BinaryWriter(body);
        b.Write(number);
        b.Write((byte)1);
        b.Write((byte)16);
        b.Write((ushort)message.Length);
        b.Write(Encoding.Unicode.GetBytes(message));
        b.Write(BVarChar("127.0.0.1"));
        b.Write((byte)0);
        b.Write(1);
        w.Write((byte)0xAA);
        w.Write((ushort)body.Length);
        w.Write(body.ToArray());
    }

    void Rpc(SqliteConnection db, BinaryReader rd, BinaryWriter w)
    {
        int length = rd.ReadUInt16();
        string procedure = length == 0xFFFF ? (rd.ReadUInt16() == 10 ? "sp_executesql" : "")
                                            : Encoding.Unicode.GetString(rd.ReadBytes(length * 2));
        rd.ReadUInt16();   // option flags
        var values = new List<SqliteParameter>();
        while (rd.BaseStream.Position < rd.BaseStream.Length)
        {
            string name = Encoding.Unicode.GetString(rd.ReadBytes(rd.ReadByte() * 2));
            rd.ReadByte();   // status
            values.Add(new SqliteParameter(name, ReadValue(rd)));
        }
        // Only sp_executesql runs; any other procedure name gets error 2812, which SQL Server
        // gives only for a procedure that does not exist.
        if (string.Equals(procedure, "sp_executesql", StringComparison.OrdinalIgnoreCase))
            Run(db, w, (string)values[0].Value, values.Skip(2).ToArray(), 0xFF);
        else
            Error(w, 2812, "Could not find stored procedure '" + procedure + "'.");
        w.Write((byte)0x79);
        w.Write(0);
        Done(w, 0xFE, 0, 0, 0);
    }

    static object ReadValue(BinaryReader rd)
    {
        byte type = rd.ReadByte();
        if (type == 0x26 || type == 0x68)
        {
            rd.ReadByte();
            var b = rd.ReadBytes(rd.ReadByte());
            if (b.Length == 0) return DBNull.Value;
            if (type == 0x68) return b[0] != 0;
            return b.Length == 1 ? b[0] : b.Length == 2 ? BitConverter.ToInt16(b, 0) : b.Length == 4 ? BitConverter.ToInt32(b, 0) : BitConverter.ToInt64(b, 0);
        }
        // A parameter of any type but int-n, bit-n and the four character types, such as datetime
        // or decimal, throws here and drops the connection, where SQL Server accepts it.
        if (type != 0xE7 && type != 0xEF && type != 0xA7 && type != 0xAF)
            throw new NotSupportedException("parameter type 0x" + type.ToString("X2"));
        rd.ReadBytes(7);   // max length, collation
        int n = rd.ReadUInt16();
        if (n == 0xFFFF) return DBNull.Value;
        return (type >= 0xE7 ? Encoding.Unicode : Encoding.GetEncoding(28591)).GetString(rd.ReadBytes(n));
    }

    /// <summary>Runs one batch; each result and the statement's end are closed by a DONE of the given token.</summary>
    static void Run(SqliteConnection db, BinaryWriter reply, string sql, SqliteParameter[] values, byte done)
    {
        var result = new MemoryStream();
        var w = new BinaryWriter(result);
        try
        {
            using (var cmd = new SqliteCommand(Rewrite(sql), db))
            {
                cmd.Parameters.AddRange(values);
                using (var r = cmd.ExecuteReader())
                {
                    bool selected = false;
                    do
                    {
                        if (r.FieldCount == 0) continue;
                        WriteResult(w, r, done);
                        selected = true;
                    } while (r.NextResult());
                    if (!selected)
                    {
                        string verb = sql.TrimStart().Split(' ', '\t', '\r', '\n')[0].ToLowerInvariant();
                        Done(w, done, 0x11, (ushort)(verb == "insert" ? 0xC3 : verb == "delete" ? 0xC4 : 0xC5), r.RecordsAffected);
                    }
                }
            }
        }
        catch (Exception e)
        {
            // On an error the result sets already written for this batch are thrown away, where
            // SQL Server would already have sent them to the client.
            result.SetLength(0);
            // Every error goes out as number 50000, severity 16, with the SQLite message, not the
            // number and text SQL Server gives for the same fault.
            Error(w, 50000, e.Message.Substring(e.Message.IndexOf('\n') + 1));
            Done(w, done, 0x03, 0, 0);
        }
        reply.Write(result.ToArray());
    }

    static void WriteResult(BinaryWriter w, SqliteDataReader r, byte done)
    {
        var rows = new List<object[]>();
        while (r.Read())
        {
            var row = new object[r.FieldCount];
            r.GetValues(row);
            rows.Add(row);
        }
        var types = new byte[r.FieldCount];   // int-n, bit-n, date or nvarchar
        var sizes = new byte[r.FieldCount];
        w.Write((byte)0x81);
        w.Write((ushort)r.FieldCount);
        for (int i = 0; i < r.FieldCount; i++)
        {
            string declared = r.GetDataTypeName(i).ToLowerInvariant();
            var values = rows.Select(row => row[i]).Where(v => !(v is DBNull)).ToList();
            bool integer = declared.Contains("int") || declared == "" && values.Count > 0 && values.All(v => v is long);
            // Every column goes out as int, bigint, bit, date or nvarchar, so a real or decimal
            // value reaches the client as a string, and every column is marked nullable.
            types[i] = integer ? (byte)0x26 : declared == "bit" ? (byte)0x68 : declared == "date" ? (byte)0x28 : (byte)0xE7;
            sizes[i] = (byte)(!integer ? 1 : values.All(v => Convert.ToInt64(v) == (int)Convert.ToInt64(v)) ? 4 : 8);
            w.Write(0);
            w.Write((ushort)1);   // nullable
            w.Write(types[i]);
            if (types[i] == 0xE7) { w.Write((ushort)8000); w.Write(Collation); }
            else if (types[i] != 0x28) w.Write(sizes[i]);
            w.Write(BVarChar(r.GetName(i)));
        }
        foreach (var row in rows)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < row.Length; i++)
            {
                if (row[i] is DBNull)
                    w.Write(types[i] == 0xE7 ? new byte[] { 0xFF, 0xFF } : new byte[] { 0 });
                else if (types[i] == 0x26)
                {
                    w.Write(sizes[i]);
                    if (sizes[i] == 4) w.Write(Convert.ToInt32(row[i])); else w.Write(Convert.ToInt64(row[i]));
                }
                else if (types[i] == 0x68)
                    w.Write(new[] { (byte)1, Convert.ToByte(row[i]) });
                else if (types[i] == 0x28)
                {
                    int days = (Convert.ToDateTime(row[i], CultureInfo.InvariantCulture) - DateTime.MinValue).Days;
                    w.Write(new[] { (byte)3, (byte)days, (byte)(days >> 8), (byte)(days >> 16) });
                }
                else
                {
                    var text = Encoding.Unicode.GetBytes(Convert.ToString(row[i], CultureInfo.InvariantCulture));
                    w.Write((ushort)text.Length);
                    w.Write(text);
                }
            }
        }
        Done(w, done, 0x11, 0xC1, rows.Count);
    }
}
