// Stand-in for SQL Server: speaks the part of TDS 7.4 that ExportXML's SqlClient calls use, on
// 127.0.0.1, and runs each statement on a SQLite database, created from the schema when new.
// Usage: SqlServer PORT DATABASE SCHEMA.SQL
using Microsoft.Data.Sqlite;
using System.Net;
using System.Net.Sockets;
using System.Text;

byte[] collation = [0x09, 0x04, 0xD0, 0x00, 0x34];
string connectionString = new SqliteConnectionStringBuilder { DataSource = args[1] }.ToString();
if (!File.Exists(args[1]))
    Execute(File.ReadAllText(args[2]), []);

// Only the loopback address is listened on, and each connection gets its own thread with no cap,
// whereas SQL Server can take remote clients.
TcpListener listener = new(IPAddress.Loopback, int.Parse(args[0]));
listener.Start();
while (true)
{
    TcpClient client = listener.AcceptTcpClient();
    new Thread(() => Serve(client)).Start();
}

void Serve(TcpClient client)
{
    using NetworkStream stream = client.GetStream();
    // A packet or parameter type the stub does not handle throws IOException and ends the
    // connection with no reply, whereas SQL Server would answer with an error.
    try
    {
        while (true)
        {
            (byte type, byte[] request) = ReadRequest(stream);
            byte[] reply = type switch
            {
                0x12 => [0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 15, 0, 0x07, 0xD0, 0, 0, 0x02],
                0x10 => LoginReply(),
                0x01 => Batch(request),
                0x03 => Rpc(request),
                _ => throw new IOException($"TDS packet type 0x{type:X2} is not handled"),
            };
            WriteReply(stream, reply);
        }
    }
    catch (Exception e) when (e is IOException or EndOfStreamException)
    {
    }
    client.Close();
}

(byte, byte[]) ReadRequest(Stream stream)
{
    MemoryStream payload = new();
    byte[] header = new byte[8];
    do
    {
        stream.ReadExactly(header);
        byte[] body = new byte[(header[2] << 8 | header[3]) - 8];
        stream.ReadExactly(body);
        payload.Write(body);
    } while ((header[1] & 0x01) == 0);
    return (header[0], payload.ToArray());
}

void WriteReply(Stream stream, byte[] reply)
{
    const int size = 4096 - 8;
    byte id = 1;
    for (int offset = 0; offset == 0 || offset < reply.Length; offset += size)
    {
        int length = Math.Min(size, reply.Length - offset);
        bool last = offset + length == reply.Length;
        stream.Write([0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, id++, 0]);
        stream.Write(reply, offset, length);
    }
}

byte[] LoginReply()
{
    return Tokens(w =>
    {
        Token(w, 0xAD, Tokens(t =>
        {
            t.Write((byte)1);
            t.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            BVarChar(t, "SQLite");
            t.Write(new byte[] { 15, 0, 0, 0 });
        }));
        Token(w, 0xE3, [7, 5, .. collation, 0]);
        Done(w, 0, 0);
    });
}

byte[] Batch(byte[] request)
{
    int headers = BitConverter.ToInt32(request);
    return Execute(Encoding.Unicode.GetString(request, headers, request.Length - headers), []);
}

// An RPC is sp_executesql: the statement, the declarations of its parameters, then their values.
byte[] Rpc(byte[] request)
{
    BinaryReader r = new(new MemoryStream(request));
    r.ReadBytes(r.ReadInt32() - 4);
    ushort name = r.ReadUInt16();
    r.ReadBytes(name == 0xFFFF ? 2 : name * 2);
    r.ReadUInt16();
    List<(string, object)> values = [];
    while (r.BaseStream.Position < r.BaseStream.Length)
    {
        string parameter = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
        r.ReadByte();
        values.Add((parameter, ReadValue(r)));
    }
    return Execute((string)values[0].Item2, values.Skip(2));
}

object ReadValue(BinaryReader r)
{
    byte type = r.ReadByte();
    if (type == 0x26)
    {
        r.ReadByte();
        byte[] v = r.ReadBytes(r.ReadByte());
        return v.Length switch { 0 => null, 1 => (long)v[0], 2 => (long)BitConverter.ToInt16(v), 4 => (long)BitConverter.ToInt32(v), _ => BitConverter.ToInt64(v) };
    }
    if (type != 0xE7)
        throw new IOException($"TDS type 0x{type:X2} is not handled");
    ushort max = r.ReadUInt16();
    r.ReadBytes(5);
    if (max != 0xFFFF)
    {
        ushort length = r.ReadUInt16();
        return length == 0xFFFF ? null : Encoding.Unicode.GetString(r.ReadBytes(length));
    }
    if (r.ReadUInt64() == ulong.MaxValue)
        return null;
    MemoryStream text = new();
    for (int chunk; (chunk = r.ReadInt32()) > 0;)
        text.Write(r.ReadBytes(chunk));
    return Encoding.Unicode.GetString(text.ToArray());
}

// Each result set goes as nullable bigint columns where every value is an integer, else as
// nvarchar(max); a statement that SQLite refuses goes back as an error with SQLite's message.
byte[] Execute(string sql, IEnumerable<(string, object)> parameters)
{
    return Tokens(w =>
    {
        try
        {
            using SqliteConnection db = new(connectionString);
            db.Open();
            using SqliteCommand command = new(sql, db);
            foreach ((string name, object value) in parameters)
                command.Parameters.AddWithValue(name, value ?? DBNull.Value);
            using SqliteDataReader reader = command.ExecuteReader();
            do
            {
                if (reader.FieldCount == 0)
                    continue;
                List<object[]> rows = [];
                while (reader.Read())
                {
                    object[] row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
                bool[] integer = [.. Enumerable.Range(0, reader.FieldCount).Select(i => rows.All(row => row[i] is long or DBNull))];
                w.Write((byte)0x81);
                w.Write((ushort)reader.FieldCount);
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    w.Write(0u);
                    w.Write((ushort)0x0001);
                    w.Write(integer[i] ? [0x26, 8] : [0xE7, 0xFF, 0xFF, .. collation]);
                    BVarChar(w, reader.GetName(i));
                }
                foreach (object[] row in rows)
                {
                    w.Write((byte)0xD1);
                    for (int i = 0; i < row.Length; i++)
                        WriteValue(w, integer[i], row[i]);
                }
                Done(w, 0x11, rows.Count);
            } while (reader.NextResult());
            Done(w, (ushort)(reader.RecordsAffected < 0 ? 0 : 0x10), Math.Max(0, reader.RecordsAffected));
        }
        catch (SqliteException e)
        {
            Token(w, 0xAA, Tokens(t =>
            {
                // The error number sent is SQLite's error code, not a SQL Server error number.
                t.Write(e.SqliteErrorCode);
                t.Write((byte)1);
                t.Write((byte)16);
                t.Write((ushort)e.Message.Length);
                t.Write(Encoding.Unicode.GetBytes(e.Message));
                BVarChar(t, "SQLite");
                BVarChar(t, "");
                t.Write(1);
            }));
            Done(w, 0x02, 0);
        }
    });
}

void WriteValue(BinaryWriter w, bool integer, object value)
{
    if (integer)
    {
        w.Write((byte)(value is long ? 8 : 0));
        if (value is long number)
            w.Write(number);
        return;
    }
    if (value is DBNull)
    {
        w.Write(ulong.MaxValue);
        return;
    }
    byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
    w.Write((ulong)text.Length);
    if (text.Length > 0)
    {
        w.Write(text.Length);
        w.Write(text);
    }
    w.Write(0);
}

void Done(BinaryWriter w, ushort status, long count)
{
    w.Write((byte)0xFD);
    w.Write(status);
    w.Write((ushort)0);
    w.Write(count);
}

void Token(BinaryWriter w, byte token, byte[] body)
{
    w.Write(token);
    w.Write((ushort)body.Length);
    w.Write(body);
}

void BVarChar(BinaryWriter w, string text)
{
    w.Write((byte)text.Length);
    w.Write(Encoding.Unicode.GetBytes(text));
}

byte[] Tokens(Action<BinaryWriter> write)
{
    MemoryStream buffer = new();
    using (BinaryWriter w = new(buffer))
        write(w);
    return buffer.ToArray();
}
