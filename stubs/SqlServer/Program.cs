// Stand-in for SQL Server, for MessageCenter's development and tests (SQL Server can't be had
// here). A small TDS 7.4 server on loopback that answers System.Data.SqlClient (Mono's) and keeps
// the data in one SQLite file; Microsoft.Data.Sqlite does all SQL work, after the T-SQL forms
// the project sends are rewritten for SQLite (see Translate). Not a general SQL Server.
// Usage: dotnet SqlServer.dll [--port 1433] [--db FILE] [--init SCRIPT.sql]
//   --init runs a T-SQL script (batches split on GO lines) when the database file is new.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

static class Program
{
    static string connStr;
    static readonly object Gate = new();
    static readonly byte[] Coll = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
    const RegexOptions I = RegexOptions.IgnoreCase;

    static int Main(string[] args)
    {
        int port = 1433;
        string db = "MessageCenter.db", init = null;
        for (int i = 0; i < args.Length; i += 2)
        {
            string v = i + 1 < args.Length ? args[i + 1] : null;
            if (v != null && args[i] == "--port") port = int.Parse(v);
            else if (v != null && args[i] == "--db") db = v;
            else if (v != null && args[i] == "--init") init = v;
            else { Console.Error.WriteLine("usage: SqlServer [--port N] [--db FILE] [--init SCRIPT.sql]"); return 2; }
        }
        bool fresh = !File.Exists(db) || new FileInfo(db).Length == 0;
        connStr = new SqliteConnectionStringBuilder { DataSource = db, Pooling = false }.ToString();
        if (fresh && init != null)
        {
            try
            {
                using var c = Open();
                using var tx = c.BeginTransaction();
                foreach (var batch in Regex.Split(File.ReadAllText(init), @"^\s*GO\s*$", RegexOptions.Multiline | I))
                    foreach (var st in Translate(batch))
                        new SqliteCommand(st, c, tx).ExecuteNonQuery();
                tx.Commit();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("init failed: " + e.Message);
                File.Delete(db);
                return 1;
            }
        }
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"listening on 127.0.0.1:{port}");
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    static SqliteConnection Open()
    {
        var c = new SqliteConnection(connStr);
        c.Open();
        return c;
    }

    // ---- TDS ----

    static void Serve(TcpClient client)
    {
        using var _ = client;
        client.NoDelay = true;
        using var conn = Open();
        var s = client.GetStream();
        int size = 4096;
        try
        {
            while (true)
            {
                var msg = Read(s, out int type);
                var o = new MemoryStream();
                var w = new BinaryWriter(o);
                try
                {
                    switch (type)
                    {
                        // Encryption is never offered, so a client that requires it cannot
                        // connect, whereas SQL Server can negotiate TLS.
                        case 0x12: // PRELOGIN: VERSION 15.0, ENCRYPTION = NOT_SUP, INSTOPT 0, MARS off
                            w.Write(new byte[] { 0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF,
                                15, 0, 7, 0xD0, 0, 0, 2, 0, 0 });
                            break;
                        // Login ignores user name and password and accepts any database name,
                        // whereas SQL Server authenticates the login and rejects a database that
                        // does not exist.
                        case 0x10: size = Login(msg, w); break;
                        case 1: Batch(conn, Encoding.Unicode.GetString(msg, Skip(msg), msg.Length - Skip(msg)), null, w); break;
                        case 3: Rpc(conn, msg, w); break;
                        case 6: Done(w, 0x20, 0, 0); break; // ATTENTION
                        default: throw new NotSupportedException($"TDS packet type {type} not supported");
                    }
                }
                catch (Exception e) when (e is not IOException)
                {
                    o.SetLength(0);
                    Error(w, e.Message);
                    Done(w, 2, 0, 0);
                }
                w.Flush();
                Send(s, o.ToArray(), size);
            }
        }
        catch (Exception) { } // connection closed or unreadable: drop it
    }

    // one client message (it may span several packets; the last has status bit EOM)
    static byte[] Read(Stream s, out int type)
    {
        var m = new MemoryStream();
        var h = new byte[8];
        do
        {
            s.ReadExactly(h);
            type = h[0];
            var p = new byte[(h[2] << 8 | h[3]) - 8];
            s.ReadExactly(p);
            m.Write(p);
        } while ((h[1] & 1) == 0);
        return m.ToArray();
    }

    // a tabular-result message, split into packets of the negotiated size
    static void Send(Stream s, byte[] data, int size)
    {
        var o = new MemoryStream();
        int chunk = size - 8, id = 1;
        for (int off = 0; ; off += chunk)
        {
            int n = Math.Min(chunk, data.Length - off);
            bool last = off + n >= data.Length;
            o.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, (byte)id++, 0 });
            o.Write(data, off, n);
            if (last) break;
        }
        s.Write(o.GetBuffer(), 0, (int)o.Length);
    }

    // length of ALL_HEADERS at the start of batch and RPC requests
    static int Skip(byte[] m)
    {
        int n = m.Length >= 4 ? BitConverter.ToInt32(m, 0) : 0;
        return n >= 4 && n <= m.Length ? n : 0;
    }

    static int Login(byte[] m, BinaryWriter w)
    {
        int size = BitConverter.ToInt32(m, 8);
        if (size < 512 || size > 32767) size = 4096;
        string db = Encoding.Unicode.GetString(m, BitConverter.ToUInt16(m, 68), BitConverter.ToUInt16(m, 70) * 2);
        Env(w, 1, db == "" ? "master" : db, "master");
        w.Write(new byte[] { 0xE3, 8, 0, 7, 5 }); w.Write(Coll); w.Write((byte)0);
        Env(w, 2, "us_english", "");
        Env(w, 4, size.ToString(), "4096");
        const string prog = "Microsoft SQL Server";
        w.Write((byte)0xAD); w.Write((ushort)(10 + 2 * prog.Length));
        w.Write(new byte[] { 1, 0x74, 0, 0, 4 }); BVar(w, prog); w.Write(new byte[] { 15, 0, 7, 0xD0 });
        Done(w, 0, 0, 0);
        return size;
    }

    static void Env(BinaryWriter w, byte type, string nv, string ov)
    {
        w.Write((byte)0xE3); w.Write((ushort)(3 + 2 * (nv.Length + ov.Length))); w.Write(type);
        BVar(w, nv); BVar(w, ov);
    }

    static void BVar(BinaryWriter w, string s)
    {
        w.Write((byte)s.Length); w.Write(Encoding.Unicode.GetBytes(s));
    }

    static void Done(BinaryWriter w, int status, int cmd, long count)
    {
        w.Write((byte)0xFD); w.Write((ushort)status); w.Write((ushort)cmd); w.Write(count);
    }

    static void Error(BinaryWriter w, string msg)
    {
        const string srv = "SqlServer-stand-in";
        if (msg.Length > 2000) msg = msg[..2000];
        w.Write((byte)0xAA); w.Write((ushort)(14 + 2 * (msg.Length + srv.Length)));
        // Every error goes out as number 50000, severity 16, state 1, whereas SQL Server sends the
        // number and severity of the actual error.
        w.Write(50000); w.Write((byte)1); w.Write((byte)16);
        w.Write((ushort)msg.Length); w.Write(Encoding.Unicode.GetBytes(msg));
        BVar(w, srv); BVar(w, ""); w.Write(1);
    }

    // RPC: sp_executesql @stmt, @params, @p1... (other procedures are not supported)
    static void Rpc(SqliteConnection c, byte[] m, BinaryWriter w)
    {
        var r = new BinaryReader(new MemoryStream(m));
        r.BaseStream.Position = Skip(m);
        int n = r.ReadUInt16();
        string proc = n == 0xFFFF ? (r.ReadUInt16() == 10 ? "sp_executesql" : "?") : Str(r.ReadBytes(n * 2));
        r.ReadUInt16();
        var ps = new List<(string, object)>();
        while (r.BaseStream.Position < m.Length)
        {
            string name = Str(r.ReadBytes(r.ReadByte() * 2));
            r.ReadByte();
            ps.Add((name, Value(r)));
        }
        if (!proc.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase) || ps.Count == 0 || ps[0].Item2 is not string sql)
            throw new NotSupportedException($"RPC {proc} not supported (only sp_executesql)");
        // The @params declaration is skipped and never checked against the values; SQL Server
        // rejects parameters that do not match it.
        Batch(c, sql, ps.Skip(2).ToList(), w);
    }

    static string Str(byte[] b) => Encoding.Unicode.GetString(b);

    // one RPC parameter value: TYPE_INFO then the value
    static object Value(BinaryReader r)
    {
        byte t = r.ReadByte();
        switch (t)
        {
            case 0x26: // INTN
                {
                    r.ReadByte();
                    var b = r.ReadBytes(r.ReadByte());
                    if (b.Length == 0) return null;
                    return b.Length switch { 1 => b[0], 2 => BitConverter.ToInt16(b), 4 => BitConverter.ToInt32(b), _ => BitConverter.ToInt64(b) };
                }
            case 0xE7: // NVARCHAR (also NVARCHAR(MAX), PLP)
                {
                    int max = r.ReadUInt16();
                    r.ReadBytes(5);
                    byte[] d;
                    if (max == 0xFFFF)
                    {
                        if (r.ReadUInt64() == ulong.MaxValue) return null;
                        var ms = new MemoryStream();
                        for (int k; (k = r.ReadInt32()) != 0;) ms.Write(r.ReadBytes(k));
                        d = ms.ToArray();
                    }
                    else
                    {
                        int len = r.ReadUInt16();
                        if (len == 0xFFFF) return null;
                        d = r.ReadBytes(len);
                    }
                    return Str(d);
                }
            case 0x63: // NTEXT
                {
                    r.ReadInt32(); r.ReadBytes(5);
                    int len = r.ReadInt32();
                    if (len == -1) return null;
                    var d = r.ReadBytes(len);
                    return Str(d);
                }
            default: throw new NotSupportedException($"parameter type 0x{t:X2} not supported");
        }
    }

    // Runs a T-SQL batch and writes its results; an error ends the batch with ERROR and DONE_ERROR.
    static void Batch(SqliteConnection c, string sql, List<(string, object)> ps, BinaryWriter w)
    {
        try
        {
            // One lock serializes all batches across all connections, while SQL Server runs
            // sessions concurrently.
            lock (Gate)
                foreach (var st in Translate(sql))
                {
                    using var cmd = new SqliteCommand(st, c);
                    foreach (var (n, v) in ps ?? new()) cmd.Parameters.AddWithValue(n, v ?? DBNull.Value);
                    using var rd = cmd.ExecuteReader();
                    if (rd.FieldCount == 0)
                    {
                        bool dml = Regex.IsMatch(st, @"^\s*(insert|update|delete|replace)\b", I);
                        Done(w, dml ? 0x11 : 1, dml ? 0xC3 : 0, dml ? rd.RecordsAffected : 0);
                    }
                    else Results(rd, w);
                }
            Done(w, 0, 0, 0);
        }
        catch (Exception e)
        {
            // The first failing statement ends the batch, with earlier statements already applied;
            // SQL Server carries on after many statement-level errors.
            Error(w, e.Message);
            Done(w, 2, 0, 0);
        }
    }

    // COLMETADATA, ROWs and DONE for one result set. Column types come from the values
    // (integers INT or BIGINT, the rest NVARCHAR(4000), or NVARCHAR(MAX) when longer);
    // a column without values is INT when declared int, else NVARCHAR.
    static void Results(SqliteDataReader rd, BinaryWriter w)
    {
        int n = rd.FieldCount;
        var rows = new List<object[]>();
        while (rd.Read()) { var a = new object[n]; rd.GetValues(a); rows.Add(a); }
        var kind = new char[n];
        w.Write((byte)0x81); w.Write((ushort)n);
        for (int i = 0; i < n; i++)
        {
            var vals = rows.Select(x => x[i]).Where(v => v is not DBNull).ToList();
            string decl = "";
            try { decl = rd.GetDataTypeName(i); } catch (Exception) { }
            // Dates and fractional numbers therefore reach the client as NVARCHAR text, not the
            // datetime or numeric types SQL Server would send.
            kind[i] = vals.Count == 0 ? (decl.Contains("int", StringComparison.OrdinalIgnoreCase) ? 'i' : 's')
                : vals.All(v => v is long) ? (vals.All(v => (long)v == (int)(long)v) ? 'i' : 'l')
                : vals.Any(v => v is string x && x.Length > 4000 || v is byte[]) ? 'm' : 's';
            w.Write(0); w.Write((ushort)1); // user type, flags: nullable
            switch (kind[i])
            {
                case 'i': w.Write((byte)0x26); w.Write((byte)4); break;
                case 'l': w.Write((byte)0x26); w.Write((byte)8); break;
                default: w.Write((byte)0xE7); w.Write((ushort)(kind[i] == 's' ? 8000 : 0xFFFF)); w.Write(Coll); break;
            }
            string name = rd.GetName(i);
            BVar(w, name.Length > 128 ? name[..128] : name);
        }
        foreach (var row in rows)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < n; i++)
            {
                object v = row[i];
                bool nul = v is DBNull;
                switch (kind[i])
                {
                    case 'i': w.Write((byte)(nul ? 0 : 4)); if (!nul) w.Write((int)(long)v); break;
                    case 'l': w.Write((byte)(nul ? 0 : 8)); if (!nul) w.Write((long)v); break;
                    default:
                        // Blobs are sent as hex text rather than as varbinary.
                        var b = nul ? null : Encoding.Unicode.GetBytes(v is byte[] x ? Convert.ToHexString(x) : Convert.ToString(v, CultureInfo.InvariantCulture));
                        if (kind[i] == 's') { w.Write((ushort)(nul ? 0xFFFF : b.Length)); if (!nul) w.Write(b); }
                        else if (nul) w.Write(ulong.MaxValue);
                        else { w.Write((ulong)b.Length); if (b.Length > 0) { w.Write(b.Length); w.Write(b); } w.Write(0); }
                        break;
                }
            }
        }
        Done(w, 0x11, 0xC1, rows.Count);
    }

    // ---- T-SQL -> SQLite ----

    // Rewrites a batch into SQLite statements. String literals are set aside first (each becomes
    // 'k') so nothing in them is touched, and put back at the end.
    static List<string> Translate(string sql)
    {
        var lits = new List<string>();
        string s = Regex.Replace(sql, @"(?:(?<!\w)[Nn])?'(?:[^']|'')*'|--[^\n]*|/\*[\s\S]*?\*/", m =>
        {
            if (m.Value[0] != '\'' && m.Value[1] != '\'') return " "; // comment
            lits.Add(m.Value.TrimStart('N', 'n'));
            return $"'{lits.Count - 1}'";
        });
        // This yields local time as text to whole seconds, unlike getdate, which returns a
        // datetime with fractional seconds.
        const string now = "datetime('now','localtime')";
        s = Regex.Replace(s, @"\bscope_identity\s*\(\s*\)|@@identity\b", "last_insert_rowid()", I);
        s = Regex.Replace(s, @"\bint\s+identity\s*\(\s*\d+\s*,\s*\d+\s*\)(\s+not\s+null)?\s+primary\s+key\b", "integer primary key autoincrement", I);
        s = Regex.Replace(s, @"\bdefault\s*(\(\s*)?getdate\s*\(\s*\)(?(1)\s*\))", $"default ({now})", I);
        // The style argument of convert is dropped: the result is always the first N characters of
        // that text, whereas SQL Server formats by style.
        s = Regex.Replace(s, @"\bconvert\s*\(\s*n?(?:var)?char\s*\(\s*(\d+)\s*\)\s*,\s*getdate\s*\(\s*\)\s*(?:,\s*\d+\s*)?\)", $"substr({now},1,$1)", I);
        s = Regex.Replace(s, @"\bgetdate\s*\(\s*\)", now, I);
        s = Regex.Replace(s, @"\bsubstring\s*\(", "substr(", I);

        // select [distinct] top N ... -> select [distinct] ... limit N, at the end of that select
        // (before the ')' closing its subquery); one followed by union etc. becomes a subquery
        var tops = Regex.Matches(s, @"\bselect(\s+distinct)?\s+top\s*\(?\s*(\d+)(?:\s*\))?", I);
        for (int k = tops.Count - 1; k >= 0; k--)
        {
            var m = tops[k];
            int e = End(s, m.Index + m.Length, false, "union", "except", "intersect");
            string body = "select" + m.Groups[1].Value + s[(m.Index + m.Length)..e].TrimEnd() + " limit " + m.Groups[2].Value;
            if (e < s.Length && char.IsLetter(s[e])) body = "select * from (" + body + ")";
            s = s[..m.Index] + body + " " + s[e..];
        }

        // alias=expr in select lists -> expr as alias
        var sels = Regex.Matches(s, @"\bselect(\s+(distinct|all)\b)?", I);
        for (int k = sels.Count - 1; k >= 0; k--)
        {
            for (int i = sels[k].Index + sels[k].Length; ; )
            {
                int e = End(s, i, true, "from", "where", "union", "except", "intersect", "group", "order", "having", "into", "limit");
                var a = Regex.Match(s[i..e], @"^(\s*)([A-Za-z_]\w*)\s*=(?!=)\s*([\s\S]*?)(\s*)$");
                if (a.Success)
                {
                    string item = a.Groups[1].Value + a.Groups[3].Value + " as " + a.Groups[2].Value + a.Groups[4].Value;
                    s = s[..i] + item + s[e..];
                    e = i + item.Length;
                }
                if (e >= s.Length || s[e] != ',') break;
                i = e + 1;
            }
        }

        var list = new List<string>();
        foreach (var st in s.Split(';'))
        {
            if (st.Trim() == "") continue;
            list.Add(Regex.Replace(st.Trim(), @"'(\d+)'", m => lits[int.Parse(m.Groups[1].Value)]));
        }
        return list;
    }

    // Where the clause starting at i ends: at a ')' closing an enclosing '(' , a ';', a stop word
    // outside parentheses, or (when comma) a ',' outside parentheses.
    static int End(string s, int i, bool comma, params string[] stops)
    {
        for (int d = 0; i < s.Length; i++)
        {
            char c = s[i];
            if (c == '(') d++;
            else if (c == ')') { if (d-- == 0) return i; }
            else if (d == 0 && (c == ';' || comma && c == ',')) return i;
            else if (char.IsLetter(c) && (i == 0 || !(char.IsLetterOrDigit(s[i - 1]) || s[i - 1] is '_' or '@' or '#' or '.')))
            {
                string word = Regex.Match(s[i..], @"^\w+").Value;
                if (d == 0 && stops.Contains(word.ToLowerInvariant())) return i;
                i += word.Length - 1;
            }
        }
        return s.Length;
    }
}
