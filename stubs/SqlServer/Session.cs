// Stands in for SQL Server, to run and test this project here: one client's TDS conversation, its SQL run on SQLite.
using System.Globalization;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

class Session(Stream stream, string dataFolder, string user, string password)
{
    // VERSION 9.0, ENCRYPTION not supported, INSTOPT 0, MARS off.
    static readonly byte[] PreLoginResponse = { 0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF, 9, 0, 5, 0x77, 0, 0, 2, 0, 0 };
    static readonly byte[] Collation = { 9, 4, 0xD0, 0, 0x34 };
    const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;

    string database;
    SqliteConnection connection;
    byte packetId;

    public void Run()
    {
        try
        {
            while (true)
            {
                byte type;
                byte[] message = Receive(out type);
                int headers = BitConverter.ToInt32(message, 0);
                if (type == 0x12)
                    Send(PreLoginResponse);
                else if (type == 0x10 && !Login(message))
                    break;
                else if (type == 0x01)
                    Send(Execute(Encoding.Unicode.GetString(message, headers, message.Length - headers), new Dictionary<string, object>(), false));
                else if (type == 0x03)
                    Send(Rpc(message, headers));
            }
        }
        catch (IOException)
        {
            connection?.Dispose();
        }
    }

    byte[] Receive(out byte type)
    {
        MemoryStream message = new MemoryStream();
        byte[] header = new byte[8];
        do
        {
            stream.ReadExactly(header);
            byte[] payload = new byte[(header[2] << 8 | header[3]) - 8];
            stream.ReadExactly(payload);
            message.Write(payload);
        } while ((header[1] & 1) == 0);
        type = header[0];
        return message.ToArray();
    }

    void Send(byte[] data)
    {
        int offset = 0;
        do
        {
            int size = Math.Min(4088, data.Length - offset);
            stream.Write(new byte[] { 4, (byte)(offset + size == data.Length ? 1 : 0), (byte)((size + 8) >> 8), (byte)(size + 8), 0, 0, ++packetId, 0 });
            stream.Write(data, offset, size);
            offset += size;
        } while (offset < data.Length);
    }

    static string Field(byte[] login, int at)
    {
        return Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, at), BitConverter.ToUInt16(login, at + 2) * 2);
    }

    bool Login(byte[] login)
    {
        int start = BitConverter.ToUInt16(login, 44);
        for (int i = start; i < start + BitConverter.ToUInt16(login, 46) * 2; i++)
            login[i] = (byte)((login[i] ^ 0xA5) << 4 | (login[i] ^ 0xA5) >> 4);
        MemoryStream result = new MemoryStream();
        BinaryWriter w = new BinaryWriter(result);
        if (Field(login, 40) != user || Field(login, 44) != password)
        {
            Error(w, 18456, 14, "Login failed for user '" + Field(login, 40) + "'.");
            DoneToken(w, Done, 2, 0);
            Send(result.ToArray());
            return false;
        }
        database = Field(login, 68) == "" ? "master" : Field(login, 68);
        // Microsoft.Data.Sqlite creates a missing file by default, so an unknown database name
        // here yields a new empty database, where SQL Server would refuse the login.
        connection = new SqliteConnection("Pooling=False;Data Source=" + Path.Combine(dataFolder, database + ".db"));
        connection.Open();
        connection.CreateFunction("DB_NAME", () => database);
        // These views list only primary keys, with constraint names made up as PK_ plus the table
        // name and schema dbo for every table. SQL Server's views also hold unique, foreign key
        // and check constraints and real schemas.
        new SqliteCommand(@"CREATE TEMP TABLE sysdatabases (name, dbid, crdate);
CREATE TEMP VIEW INFORMATION_SCHEMA_TABLES AS SELECT DB_NAME() AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, name AS TABLE_NAME,
  CASE type WHEN 'view' THEN 'VIEW' ELSE 'BASE TABLE' END AS TABLE_TYPE FROM main.sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite%';
CREATE TEMP VIEW INFORMATION_SCHEMA_KEY_COLUMN_USAGE AS SELECT 'PK_' || m.name AS CONSTRAINT_NAME, m.name AS TABLE_NAME, p.name AS COLUMN_NAME,
  p.pk AS ORDINAL_POSITION FROM main.sqlite_master m, pragma_table_info(m.name) p WHERE m.type = 'table' AND p.pk > 0;
CREATE TEMP VIEW INFORMATION_SCHEMA_TABLE_CONSTRAINTS AS SELECT DISTINCT CONSTRAINT_NAME, TABLE_NAME, 'PRIMARY KEY' AS CONSTRAINT_TYPE
  FROM temp.INFORMATION_SCHEMA_KEY_COLUMN_USAGE;", connection).ExecuteNonQuery();

        Token(w, 0xE3, t => { t.Write((byte)1); VarChar(t, database); VarChar(t, "master"); });
        Token(w, 0xE3, t => { t.Write((byte)7); t.Write((byte)5); t.Write(Collation); t.Write((byte)0); });
        Token(w, 0xAD, t => { t.Write((byte)1); t.Write(new byte[] { 0x72, 9, 0, 2 }); VarChar(t, "SQL Server stand-in"); t.Write(new byte[] { 9, 0, 5, 0x77 }); });
        DoneToken(w, Done, 0, 0);
        Send(result.ToArray());
        return true;
    }

    // sp_executesql: the statement, the declarations, then NVARCHAR parameters, each a value or NULL.
    byte[] Rpc(byte[] m, int p)
    {
        p += BitConverter.ToUInt16(m, p) == 0xFFFF ? 6 : 4 + BitConverter.ToUInt16(m, p) * 2;
        List<string> names = new List<string>();
        List<object> values = new List<object>();
        while (p < m.Length)
        {
            names.Add(Encoding.Unicode.GetString(m, p + 1, m[p] * 2));
            p += m[p] * 2 + 12;
            int length = BitConverter.ToUInt16(m, p - 2);
            values.Add(length == 0xFFFF ? DBNull.Value : Encoding.Unicode.GetString(m, p, length));
            p += length % 0xFFFF;
        }
        return Execute((string)values[0], names.Skip(2).Zip(values.Skip(2)).ToDictionary(), true);
    }

    byte[] Execute(string sql, Dictionary<string, object> parameters, bool rpc)
    {
        MemoryStream result = new MemoryStream();
        BinaryWriter w = new BinaryWriter(result);
        try
        {
            if (sql.Contains("master..sysdatabases"))
                FillDatabases();
            // Only these two names are rewritten and the rest runs as SQLite SQL, so T-SQL that
            // SQLite cannot parse fails here even where SQL Server would run it.
            SqliteCommand command = new SqliteCommand(sql.Replace("master..sysdatabases", "temp.sysdatabases").Replace("INFORMATION_SCHEMA.", "temp.INFORMATION_SCHEMA_"), connection);
            foreach (KeyValuePair<string, object> parameter in parameters)
                command.Parameters.AddWithValue(parameter.Key, parameter.Value);
            using SqliteDataReader reader = command.ExecuteReader();
            do
            {
                if (reader.FieldCount > 0)
                    WriteResult(w, reader, rpc);
            } while (reader.NextResult());
            DoneToken(w, rpc ? DoneProc : Done, reader.RecordsAffected < 0 ? 0 : 0x10, Math.Max(reader.RecordsAffected, 0));
        }
        catch (SqliteException e)
        {
            result.SetLength(0);
            // Every SQLite error comes back as number 50000, severity 16, not the number SQL
            // Server would give.
            Error(w, 50000, 16, e.Message);
            DoneToken(w, rpc ? DoneProc : Done, 2, 0);
        }
        return result.ToArray();
    }

    void FillDatabases()
    {
        new SqliteCommand("DELETE FROM temp.sysdatabases", connection).ExecuteNonQuery();
        // The database list is rebuilt from the .db files in the data folder, sorted by name, with
        // only name, dbid and crdate, unlike SQL Server's system table.
        string[] files = Directory.GetFiles(dataFolder, "*.db").Order().ToArray();
        for (int i = 0; i < files.Length; i++)
        {
            SqliteCommand insert = new SqliteCommand("INSERT INTO temp.sysdatabases VALUES (@name, @dbid, @crdate)", connection);
            insert.Parameters.AddWithValue("@name", Path.GetFileNameWithoutExtension(files[i]));
            insert.Parameters.AddWithValue("@dbid", i + 1);
            insert.Parameters.AddWithValue("@crdate", File.GetCreationTime(files[i]));
            insert.ExecuteNonQuery();
        }
    }

    // Columns are bigint, float, varbinary(max) or nvarchar(max), by their first non-NULL value.
    static void WriteResult(BinaryWriter w, SqliteDataReader reader, bool rpc)
    {
        List<object[]> rows = new List<object[]>();
        while (reader.Read())
        {
            object[] row = new object[reader.FieldCount];
            reader.GetValues(row);
            rows.Add(row);
        }
        byte[] types = new byte[reader.FieldCount];
        w.Write((byte)0x81);
        w.Write((ushort)types.Length);
        for (int c = 0; c < types.Length; c++)
        {
            object sample = rows.Select(r => r[c]).FirstOrDefault(v => v != DBNull.Value);
            // A column with no non-NULL value is reported as nvarchar(max), whatever its declared
            // type, unlike SQL Server.
            types[c] = sample is long ? (byte)0x26 : sample is double ? (byte)0x6D : sample is byte[] ? (byte)0xA5 : (byte)0xE7;
            w.Write(0);
            w.Write((ushort)1);
            w.Write(types[c]);
            w.Write(types[c] < 0xA5 ? new byte[] { 8 } : types[c] == 0xA5 ? new byte[] { 0xFF, 0xFF } : new byte[] { 0xFF, 0xFF, 9, 4, 0xD0, 0, 0x34 });
            VarChar(w, reader.GetName(c));
        }
        foreach (object[] row in rows)
        {
            w.Write((byte)0xD1);
            for (int c = 0; c < types.Length; c++)
            {
                if (types[c] < 0xA5)
                    w.Write((byte)(row[c] == DBNull.Value ? 0 : 8));
                if (row[c] == DBNull.Value && types[c] >= 0xA5)
                    w.Write(ulong.MaxValue);
                else if (row[c] == DBNull.Value)
                    continue;
                else if (types[c] == 0x26)
                    w.Write(Convert.ToInt64(row[c], CultureInfo.InvariantCulture));
                else if (types[c] == 0x6D)
                    w.Write(Convert.ToDouble(row[c], CultureInfo.InvariantCulture));
                else
                {
                    byte[] data = row[c] as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(row[c], CultureInfo.InvariantCulture));
                    w.Write((ulong)data.Length);
                    w.Write(data.Length);
                    w.Write(data);
                    if (data.Length > 0)
                        w.Write(0);
                }
            }
        }
        DoneToken(w, rpc ? DoneInProc : Done, 0x11, rows.Count);
    }

    static void Token(BinaryWriter w, byte token, Action<BinaryWriter> body)
    {
        MemoryStream content = new MemoryStream();
        body(new BinaryWriter(content));
        w.Write(token);
        w.Write((ushort)content.Length);
        w.Write(content.ToArray());
    }

    static void VarChar(BinaryWriter w, string text)
    {
        w.Write((byte)text.Length);
        w.Write(Encoding.Unicode.GetBytes(text));
    }

    static void Error(BinaryWriter w, int number, byte severity, string message)
    {
        Token(w, 0xAA, t =>
        {
            t.Write(number);
            t.Write((byte)1);
            t.Write(severity);
            t.Write((ushort)message.Length);
            t.Write(Encoding.Unicode.GetBytes(message));
            VarChar(t, "");
            VarChar(t, "");
            t.Write(1);
        });
    }

    static void DoneToken(BinaryWriter w, byte token, int status, long count)
    {
        w.Write(token);
        w.Write((ushort)status);
        w.Write((ushort)0);
        w.Write(count);
    }
}
