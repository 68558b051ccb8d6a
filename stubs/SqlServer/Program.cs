// Stand-in for SQL Server, which can't be had on these machines: a small server speaking the part
// of TDS 7.4 that Mono's System.Data.SqlClient uses (PRELOGIN without encryption, LOGIN7, SQL
// batches and RPC calls), over an SQLite database built at start from schema.sql and seed.sql.
// Batches run on SQLite as sent, with the T-SQL forms the page uses made to work; the RPC
// PerformanceReportCommCurrency is computed by Procedure.cs. Results go back as NVARCHAR columns.
// Usage: SqlServer <port>   (listens on 127.0.0.1)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

static class Program
{
    const int PacketSize = 4096;
    static readonly object DbLock = new object();
    static SqliteConnection Db;

    static void Main(string[] args)
    {
        // The database lives only in memory and is rebuilt from the two scripts at each start, so
        // changes are lost when the process ends, unlike SQL Server, which keeps them.
        Db = new SqliteConnection("Data Source=:memory:");
        Db.Open();
        // getdate here gives the local time as text, where SQL Server gives a datetime value.
        Db.CreateFunction("getdate", () => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
        Db.CreateFunction("month", (string date) => date == null ? (int?)null : DateTime.Parse(date, CultureInfo.InvariantCulture).Month);
        Db.CreateFunction("year", (string date) => date == null ? (int?)null : DateTime.Parse(date, CultureInfo.InvariantCulture).Year);
        string folder = AppContext.BaseDirectory;
        foreach (string script in new[] { "schema.sql", "seed.sql" })
            using (var cmd = new SqliteCommand(File.ReadAllText(Path.Combine(folder, script)), Db))
                cmd.ExecuteNonQuery();

        var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + args[0]);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    static void Serve(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            try
            {
                while (true)
                {
                    int type;
                    byte[] body = ReadMessage(stream, out type);
                    if (body == null)
                        return;
                    var reply = new MemoryStream();
                    if (type == 0x12)
                        WritePreLogin(reply);
                    else if (type == 0x10)
                        WriteLoginAck(reply);
                    else if (type == 0x01)
                        RunBatch(reply, body);
                    else if (type == 0x03)
                        RunRpc(reply, body);
                    else
                        return;
                    Send(stream, reply.ToArray());
                }
            }
            catch (Exception e)
            {
                // A failure only goes to the console and closes the connection, with no error
                // token to the client, unlike SQL Server.
                Console.Error.WriteLine(e.Message);
            }
        }
    }

    // A message is the bodies of its packets, up to the one whose status has bit 0x01.
    static byte[] ReadMessage(Stream stream, out int type)
    {
        var body = new MemoryStream();
        type = 0;
        while (true)
        {
            byte[] header = ReadExactly(stream, 8);
            if (header == null)
                return null;
            type = header[0];
            int length = (header[2] << 8) | header[3];
            body.Write(ReadExactly(stream, length - 8));
            if ((header[1] & 0x01) != 0)
                return body.ToArray();
        }
    }

    static byte[] ReadExactly(Stream stream, int count)
    {
        byte[] buffer = new byte[count];
        int read = 0;
        while (read < count)
        {
            int n = stream.Read(buffer, read, count - read);
            if (n == 0)
                return null;
            read += n;
        }
        return buffer;
    }

    static void Send(Stream stream, byte[] data)
    {
        int offset = 0;
        byte packetId = 1;
        do
        {
            int size = Math.Min(PacketSize - 8, data.Length - offset);
            bool last = offset + size == data.Length;
            byte[] packet = new byte[size + 8];
            packet[0] = 0x04;
            packet[1] = (byte)(last ? 0x01 : 0x00);
            packet[2] = (byte)((size + 8) >> 8);
            packet[3] = (byte)(size + 8);
            packet[6] = packetId++;
            Array.Copy(data, offset, packet, 8, size);
            stream.Write(packet, 0, packet.Length);
            offset += size;
        } while (offset < data.Length);
    }

    static void WritePreLogin(MemoryStream reply)
    {
        // Options VERSION, ENCRYPTION (2: not supported), INSTOPT, THREADID (empty) and MARS, then their data.
        byte[][] data = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
        int offset = data.Length * 5 + 1;
        for (int i = 0; i < data.Length; i++)
        {
            reply.WriteByte((byte)i);
            reply.WriteByte((byte)(offset >> 8));
            reply.WriteByte((byte)offset);
            reply.WriteByte(0);
            reply.WriteByte((byte)data[i].Length);
            offset += data[i].Length;
        }
        reply.WriteByte(0xFF);
        foreach (byte[] option in data)
            reply.Write(option);
    }

    static void WriteLoginAck(MemoryStream reply)
    {
        // The login body is never read, so any user, password or database is accepted, unlike SQL
        // Server, which checks them.
        var ack = new MemoryStream();
        ack.WriteByte(1);
        ack.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        WriteBVarChar(ack, "SQL Server stand-in");
        ack.Write(new byte[] { 15, 0, 0x07, 0xD0 });
        WriteToken(reply, 0xAD, ack.ToArray());
        // The current database is always reported as master, where SQL Server reports the database
        // the login asked for.
        WriteEnvChange(reply, 1, "Broker", "master");
        WriteEnvChange(reply, 4, PacketSize.ToString(), PacketSize.ToString());
        // Collation: LCID 0x0409, flags, sort id 52; without it SqlClient fails on string parameters.
        WriteToken(reply, 0xE3, new byte[] { 7, 5, 0x09, 0x04, 0xD0, 0x00, 0x34, 0 });
        WriteDone(reply, 0xFD, 0, 0);
    }

    static void WriteEnvChange(MemoryStream reply, byte type, string newValue, string oldValue)
    {
        var change = new MemoryStream();
        change.WriteByte(type);
        WriteBVarChar(change, newValue);
        WriteBVarChar(change, oldValue);
        WriteToken(reply, 0xE3, change.ToArray());
    }

    static void WriteToken(MemoryStream reply, byte token, byte[] data)
    {
        reply.WriteByte(token);
        reply.Write(BitConverter.GetBytes((ushort)data.Length));
        reply.Write(data);
    }

    static void WriteBVarChar(Stream stream, string text)
    {
        stream.WriteByte((byte)text.Length);
        stream.Write(Encoding.Unicode.GetBytes(text));
    }

    static void WriteDone(MemoryStream reply, byte token, ushort status, long rowCount)
    {
        reply.WriteByte(token);
        reply.Write(BitConverter.GetBytes(status));
        reply.Write(BitConverter.GetBytes((ushort)0));
        reply.Write(BitConverter.GetBytes(rowCount));
    }

    static void WriteError(MemoryStream reply, string message)
    {
        var error = new MemoryStream();
        // Every error has number 50000, state 1 and class 16, where SQL Server sends the number
        // and severity of the actual error.
        error.Write(BitConverter.GetBytes(50000));
        error.WriteByte(1);
        error.WriteByte(16);
        error.Write(BitConverter.GetBytes((ushort)message.Length));
        error.Write(Encoding.Unicode.GetBytes(message));
        WriteBVarChar(error, "stand-in");
        WriteBVarChar(error, "");
        error.Write(BitConverter.GetBytes(1));
        WriteToken(reply, 0xAA, error.ToArray());
        WriteDone(reply, 0xFD, 0x02, 0);
    }

    // A result set: every column NVARCHAR, NULL as TDS NULL.
    static void WriteResult(MemoryStream reply, List<string> columns, List<string[]> rows)
    {
        reply.WriteByte(0x81);
        reply.Write(BitConverter.GetBytes((ushort)columns.Count));
        foreach (string column in columns)
        {
            reply.Write(new byte[] { 0, 0, 0, 0, 0x01, 0x00, 0xE7 });
            reply.Write(BitConverter.GetBytes((ushort)8000));
            reply.Write(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 });
            WriteBVarChar(reply, column);
        }
        foreach (string[] row in rows)
        {
            reply.WriteByte(0xD1);
            foreach (string value in row)
            {
                if (value == null)
                {
                    reply.Write(BitConverter.GetBytes((ushort)0xFFFF));
                    continue;
                }
                byte[] bytes = Encoding.Unicode.GetBytes(value);
                reply.Write(BitConverter.GetBytes((ushort)bytes.Length));
                reply.Write(bytes);
            }
        }
    }

    static void RunBatch(MemoryStream reply, byte[] body)
    {
        int headers = BitConverter.ToInt32(body, 0);
        string sql = Encoding.Unicode.GetString(body, headers, body.Length - headers);
        // T-SQL forms SQLite lacks: [name] brackets, "top N" and isnull(), which SQLite reads as its own operator.
        sql = Regex.Replace(sql, @"\[(\w+)\]", "$1");
        sql = Regex.Replace(sql, @"\bisnull\(", "ifnull(", RegexOptions.IgnoreCase);
        // Only the first "top N" is rewritten, with its LIMIT added at the end of the batch, so
        // TOP in a subquery or a later statement does not act as in SQL Server.
        Match top = Regex.Match(sql, @"\btop\s+(\d+)\b", RegexOptions.IgnoreCase);
        if (top.Success)
            sql = sql.Remove(top.Index, top.Length) + " LIMIT " + top.Groups[1].Value;
        try
        {
            var columns = new List<string>();
            var rows = new List<string[]>();
            lock (DbLock)
                using (var cmd = new SqliteCommand(sql, Db))
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                        columns.Add(reader.GetName(i));
                    while (reader.Read())
                    {
                        string[] row = new string[reader.FieldCount];
                        for (int i = 0; i < row.Length; i++)
                            row[i] = reader.IsDBNull(i) ? null : Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture);
                        rows.Add(row);
                    }
                }
            if (columns.Count > 0)
                WriteResult(reply, columns, rows);
            // Statements that return no rows, such as updates, report a count of 0, where SQL
            // Server reports the rows affected.
            WriteDone(reply, 0xFD, 0x10, rows.Count);
        }
        catch (SqliteException e)
        {
            WriteError(reply, e.Message);
        }
    }

    static void RunRpc(MemoryStream reply, byte[] body)
    {
        int at = BitConverter.ToInt32(body, 0);
        int nameLength = BitConverter.ToUInt16(body, at);
        string procedure = Encoding.Unicode.GetString(body, at + 2, nameLength * 2).Trim('[', ']');
        at += 2 + nameLength * 2 + 2;
        var parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        while (at < body.Length)
        {
            string name = Encoding.Unicode.GetString(body, at + 1, body[at] * 2);
            at += 1 + body[at] * 2 + 1;
            parameters[name] = ReadValue(body, ref at);
        }
        // Any other procedure name gives an error, where SQL Server would run whichever stored
        // procedure the database holds.
        if (!procedure.Equals("PerformanceReportCommCurrency", StringComparison.OrdinalIgnoreCase))
        {
            WriteError(reply, "Could not find stored procedure '" + procedure + "'.");
            return;
        }
        try
        {
            List<string> columns;
            List<string[]> rows;
            lock (DbLock)
                rows = Procedure.Run(Db, parameters, out columns);
            WriteResult(reply, columns, rows);
            WriteDone(reply, 0xFF, 0x11, rows.Count);
            reply.WriteByte(0x79);
            reply.Write(BitConverter.GetBytes(0));
            WriteDone(reply, 0xFE, 0, 0);
        }
        catch (Exception e) when (e is SqliteException || e is FormatException || e is KeyNotFoundException)
        {
            WriteError(reply, e.Message);
        }
    }

    // A parameter's TYPE_INFO and value: NVARCHAR (also as PLP for nvarchar(max)) and DATETIMN.
    static object ReadValue(byte[] body, ref int at)
    {
        byte type = body[at++];
        if (type == 0xE7)
        {
            int maxLength = BitConverter.ToUInt16(body, at);
            at += 2 + 5;
            if (maxLength != 0xFFFF)
            {
                int length = BitConverter.ToUInt16(body, at);
                at += 2;
                if (length == 0xFFFF)
                    return null;
                at += length;
                return Encoding.Unicode.GetString(body, at - length, length);
            }
            long total = BitConverter.ToInt64(body, at);
            at += 8;
            if (total == -1)
                return null;
            var text = new MemoryStream();
            for (int chunk = BitConverter.ToInt32(body, at); chunk != 0; chunk = BitConverter.ToInt32(body, at))
            {
                text.Write(body, at + 4, chunk);
                at += 4 + chunk;
            }
            at += 4;
            return Encoding.Unicode.GetString(text.ToArray());
        }
        if (type == 0x6F)
        {
            int length = body[at + 1];
            at += 2 + length;
            if (length == 0)
                return null;
            int days = BitConverter.ToInt32(body, at - 8);
            uint ticks = BitConverter.ToUInt32(body, at - 4);
            return new DateTime(1900, 1, 1).AddDays(days).AddMilliseconds(ticks * 10.0 / 3.0);
        }
        // Other parameter types, such as int or bit, throw here, and RunRpc does not catch this,
        // so Serve drops the connection, unlike SQL Server, which accepts them.
        throw new NotSupportedException("TDS type 0x" + type.ToString("X2"));
    }
}
