// SQL Server stand-in for tests/dev only -- NOT SQL Server. It speaks enough TDS 7.4 for Mono's
// System.Data.SqlClient and hands each T-SQL statement, rewritten, to PostgreSQL (see Sql.cs, Setup.cs).
//
// Build:  cd stubs/sqlserver && dotnet build -c Release
// Run:    dotnet stubs/sqlserver/bin/Release/net10.0/SqlServerStandIn.dll 14330
// Env:    SQLSTANDIN_PG      base Npgsql connection string (default Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres)
//         SQLSTANDIN_SCHEMA  path of db/schema.sql (default: found by walking up from the working dir and the dll)
//         SQLSTANDIN_DBS     databases prepared at start (default oa,oa_priverio)
//         SQLSTANDIN_RESET=1 drop and recreate those databases at start
//         SQLSTANDIN_LOG=1   log every statement and its PostgreSQL rewrite to stdout
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

static class Program
{
    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 14330;
        foreach (var db in (Environment.GetEnvironmentVariable("SQLSTANDIN_DBS") ?? "oa,oa_priverio").Split(',', StringSplitOptions.RemoveEmptyEntries))
        {
            try { Databases.Ensure(db.Trim(), Environment.GetEnvironmentVariable("SQLSTANDIN_RESET") == "1"); }
            catch (Exception e) { Console.Error.WriteLine($"stand-in: cannot prepare database {db}: {e.Message}"); }
        }
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"SQL Server stand-in (PostgreSQL behind it) listening on 127.0.0.1:{port}");
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => new TdsConnection(client).Run()) { IsBackground = true }.Start();
        }
    }
}

/// <summary>Builds a stream of TDS tokens (the payload of a tabular-result message).</summary>
class TokenWriter
{
    public readonly MemoryStream Ms = new();
    public readonly BinaryWriter W;
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
    public bool Log;
    public TokenWriter() { W = new BinaryWriter(Ms, Encoding.Unicode); }

    public void BVarchar(string s) { s ??= ""; W.Write((byte)s.Length); W.Write(Encoding.Unicode.GetBytes(s)); }
    public void UsVarchar(string s) { s ??= ""; W.Write((ushort)s.Length); W.Write(Encoding.Unicode.GetBytes(s)); }

    public void EnvChange(byte type, string newV, string oldV)
    {
        var b = new TokenWriter(); b.W.Write(type); b.BVarchar(newV); b.BVarchar(oldV);
        Raw(0xE3, b);
    }
    public void EnvChangeBytes(byte type, byte[] newV, byte[] oldV)
    {
        var b = new TokenWriter(); b.W.Write(type);
        b.W.Write((byte)newV.Length); b.W.Write(newV); b.W.Write((byte)oldV.Length); b.W.Write(oldV);
        Raw(0xE3, b);
    }
    void Raw(byte token, TokenWriter body)
    {
        W.Write(token); W.Write((ushort)body.Ms.Length); W.Write(body.Ms.ToArray());
    }
    public void LoginAck()
    {
        var b = new TokenWriter();
        b.W.Write((byte)1); b.W.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        b.BVarchar("Microsoft SQL Server"); b.W.Write(new byte[] { 15, 0, 0x07, 0xD0 });
        Raw(0xAD, b);
    }
    public void Info(byte token, int number, byte cls, string msg)
    {
        var b = new TokenWriter();
        b.W.Write(number); b.W.Write((byte)1); b.W.Write(cls); b.UsVarchar(msg); b.BVarchar("standin"); b.BVarchar(""); b.W.Write(1);
        Raw(token, b);
    }
    public void Error(string msg, int number = 50000)
    {
        Info(0xAA, number, 16, msg);
    }
    public const ushort More = 0x1, Err = 0x2, Count = 0x10, Attn = 0x20;
    public void Done(byte token, ushort status, ushort curCmd, long count)
    {
        W.Write(token); W.Write(status); W.Write(curCmd); W.Write(count);
    }
    public void ReturnStatus(int v) { W.Write((byte)0x79); W.Write(v); }

    // ---- result sets ----
    public enum CT { NVarChar, Int2, Int4, Int8, Bit, Decimal, Float8, Float4, DateTime, Guid, VarBinary }
    public record Col(string Name, CT Type, byte Scale = 0);

    public void ColMetadata(IList<Col> cols)
    {
        W.Write((byte)0x81); W.Write((ushort)cols.Count);
        foreach (var c in cols)
        {
            W.Write(0u); W.Write((ushort)0x0001); // user type, flags: nullable
            switch (c.Type)
            {
                case CT.NVarChar: W.Write((byte)0xE7); W.Write((ushort)0xFFFF); W.Write(Collation); break;
                case CT.Int2: W.Write((byte)0x26); W.Write((byte)2); break;
                case CT.Int4: W.Write((byte)0x26); W.Write((byte)4); break;
                case CT.Int8: W.Write((byte)0x26); W.Write((byte)8); break;
                case CT.Bit: W.Write((byte)0x68); W.Write((byte)1); break;
                case CT.Decimal: W.Write((byte)0x6A); W.Write((byte)17); W.Write((byte)38); W.Write(c.Scale); break;
                case CT.Float8: W.Write((byte)0x6D); W.Write((byte)8); break;
                case CT.Float4: W.Write((byte)0x6D); W.Write((byte)4); break;
                case CT.DateTime: W.Write((byte)0x6F); W.Write((byte)8); break;
                case CT.Guid: W.Write((byte)0x24); W.Write((byte)16); break;
                case CT.VarBinary: W.Write((byte)0xA5); W.Write((ushort)0xFFFF); break;
            }
            BVarchar(c.Name);
        }
    }

    public void Row(IList<Col> cols, object[] vals)
    {
        W.Write((byte)0xD1);
        for (int i = 0; i < cols.Count; i++)
        {
            object v = vals[i] is DBNull ? null : vals[i];
            switch (cols[i].Type)
            {
                case CT.NVarChar: Plp(v == null ? null : Encoding.Unicode.GetBytes(Str(v))); break;
                case CT.VarBinary: Plp((byte[])v); break;
                case CT.Int2: if (v == null) W.Write((byte)0); else { W.Write((byte)2); W.Write(Convert.ToInt16(v)); } break;
                case CT.Int4: if (v == null) W.Write((byte)0); else { W.Write((byte)4); W.Write(Convert.ToInt32(v)); } break;
                case CT.Int8: if (v == null) W.Write((byte)0); else { W.Write((byte)8); W.Write(Convert.ToInt64(v)); } break;
                case CT.Bit: if (v == null) W.Write((byte)0); else { W.Write((byte)1); W.Write((byte)(Convert.ToBoolean(v) ? 1 : 0)); } break;
                case CT.Float8: if (v == null) W.Write((byte)0); else { W.Write((byte)8); W.Write(Convert.ToDouble(v)); } break;
                case CT.Float4: if (v == null) W.Write((byte)0); else { W.Write((byte)4); W.Write(Convert.ToSingle(v)); } break;
                case CT.Guid: if (v == null) W.Write((byte)0); else { W.Write((byte)16); W.Write(((Guid)v).ToByteArray()); } break;
                case CT.DateTime:
                    if (v == null) { W.Write((byte)0); break; }
                    var d = (DateTime)v;
                    if (d < new DateTime(1753, 1, 1)) d = new DateTime(1753, 1, 1);
                    if (d > new DateTime(9999, 12, 31, 23, 59, 59)) d = new DateTime(9999, 12, 31, 23, 59, 59);
                    int days = (int)(d.Date - new DateTime(1900, 1, 1)).TotalDays;
                    long ticks = (long)Math.Round(d.TimeOfDay.Ticks / 10000.0 * 0.3);
                    if (ticks >= 300L * 86400) { ticks = 0; days++; }
                    W.Write((byte)8); W.Write(days); W.Write((uint)ticks); break;
                case CT.Decimal:
                    if (v == null) { W.Write((byte)0); break; }
                    var m = Convert.ToDecimal(v);
                    var big = new BigInteger(Math.Round(m * Pow10(cols[i].Scale)));
                    W.Write((byte)17); W.Write((byte)(big.Sign < 0 ? 0 : 1));
                    var mag = BigInteger.Abs(big).ToByteArray(isUnsigned: true, isBigEndian: false);
                    var buf = new byte[16]; Array.Copy(mag, buf, Math.Min(16, mag.Length)); W.Write(buf); break;
            }
        }
    }
    static decimal Pow10(int n) { decimal r = 1; for (int i = 0; i < n; i++) r *= 10; return r; }
    public static string Str(object v) => v switch
    {
        string s => s,
        DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.fff"),
        IFormattable f => f.ToString(null, System.Globalization.CultureInfo.InvariantCulture),
        _ => v.ToString()
    };
    void Plp(byte[] b)
    {
        if (b == null) { W.Write(ulong.MaxValue); return; }
        W.Write((ulong)b.Length);
        if (b.Length > 0) { W.Write((uint)b.Length); W.Write(b); }
        W.Write(0u);
    }
}

/// <summary>One client connection: reads TDS messages and answers them.</summary>
class TdsConnection
{
    readonly TcpClient client;
    readonly NetworkStream s;
    int packetSize = 4096;
    Session session;
    long txCounter;

    public TdsConnection(TcpClient c) { client = c; s = c.GetStream(); }

    readonly System.Collections.Concurrent.BlockingCollection<(byte, byte, byte[])> inbox = new();
    readonly object busyLock = new();
    bool busy, attention;

    /// <summary>A reader thread queues the client's messages; an ATTENTION that comes while a request runs
    /// cancels the PostgreSQL command and the request is answered with DONE(ATTN) alone.</summary>
    void ReadLoop()
    {
        try
        {
            while (true)
            {
                var m = ReadMessage();
                if (m.Item3 == null) break;
                if (m.Item1 == 0x06 && Session.LogOn) Console.WriteLine("attention received");
                if (m.Item1 == 0x06)
                    lock (busyLock) if (busy) { attention = true; session?.Cancel(); continue; }
                inbox.Add(m);
            }
        }
        catch (Exception) { }
        inbox.CompleteAdding();
    }

    public void Run()
    {
        new Thread(ReadLoop) { IsBackground = true }.Start();
        try
        {
            foreach (var (type, status, data) in inbox.GetConsumingEnumerable())
            {
                switch (type)
                {
                    case 0x12: Send(PreLoginResponse()); break;
                    case 0x10: Login(data); break;
                    case 0x06: { var w = new TokenWriter(); w.Done(0xFD, TokenWriter.Attn, 0, 0); Send(w); break; }
                    case 0x01: case 0x03: case 0x0E:
                        if ((status & 0x18) != 0) session?.Reset();
                        var tw = new TokenWriter { Log = Session.LogOn };
                        lock (busyLock) { busy = true; attention = false; }
                        try
                        {
                            if (session == null) throw new Exception("not logged in");
                            session.Cancelled = false;
                            if (type == 0x01) SqlBatch(data, tw);
                            else if (type == 0x03) Rpc(data, tw);
                            else TransactionRequest(data, tw);
                        }
                        catch (Exception e)
                        {
                            tw.Error(e.Message); tw.Done(0xFD, TokenWriter.Err, 0, 0);
                        }
                        lock (busyLock)
                        {
                            busy = false;
                            if (attention) { tw = new TokenWriter(); tw.Done(0xFD, TokenWriter.Attn, 0, 0); attention = false; }
                        }
                        Send(tw);
                        break;
                    default:
                        Console.Error.WriteLine($"stand-in: unsupported TDS message type 0x{type:X2}");
                        return;
                }
            }
        }
        catch (IOException) { }
        catch (Exception e) { Console.Error.WriteLine("stand-in: connection error: " + e); }
        finally { session?.Dispose(); client.Close(); }
    }

    (byte, byte, byte[]) ReadMessage()
    {
        var ms = new MemoryStream();
        byte type = 0, status;
        var hdr = new byte[8];
        do
        {
            if (!ReadExact(hdr, 8)) return (0, 0, null);
            type = hdr[0]; status = hdr[1];
            int len = (hdr[2] << 8) | hdr[3];
            var body = new byte[len - 8];
            if (!ReadExact(body, body.Length)) return (0, 0, null);
            ms.Write(body);
        } while ((status & 0x01) == 0);
        return (type, hdr[1], ms.ToArray());
    }

    bool ReadExact(byte[] b, int n)
    {
        int off = 0;
        while (off < n) { int r = s.Read(b, off, n - off); if (r <= 0) return false; off += r; }
        return true;
    }

    void Send(TokenWriter w) => Send(w.Ms.ToArray());
    void Send(byte[] payload)
    {
        int max = packetSize - 8, off = 0; byte id = 1;
        var outMs = new MemoryStream();
        do
        {
            int n = Math.Min(max, payload.Length - off);
            bool last = off + n >= payload.Length;
            outMs.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 51, id++, 0 });
            outMs.Write(payload, off, n);
            off += n;
        } while (off < payload.Length);
        s.Write(outMs.ToArray());
    }

    static byte[] PreLoginResponse()
    {
        // options: VERSION(6), ENCRYPTION(1) = ENCRYPT_NOT_SUP, INSTOPT(1), THREADID(0), MARS(1)
        var opts = new (byte tok, byte[] data)[] {
            (0, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (3, Array.Empty<byte>()), (4, new byte[] { 0 }) };
        var ms = new MemoryStream();
        int off = opts.Length * 5 + 1;
        foreach (var (tok, data) in opts) { ms.WriteByte(tok); ms.WriteByte((byte)(off >> 8)); ms.WriteByte((byte)off); ms.WriteByte(0); ms.WriteByte((byte)data.Length); off += data.Length; }
        ms.WriteByte(0xFF);
        foreach (var (_, data) in opts) ms.Write(data);
        return ms.ToArray();
    }

    void Login(byte[] d)
    {
        int reqSize = BitConverter.ToInt32(d, 8);
        string Field(int at) { int o = BitConverter.ToUInt16(d, at), n = BitConverter.ToUInt16(d, at + 2); return Encoding.Unicode.GetString(d, o, n * 2); }
        string db = Field(68);
        if (string.IsNullOrEmpty(db)) db = "oa";
        var w = new TokenWriter();
        try
        {
            session = new Session(db);
        }
        catch (Exception e)
        {
            w.Info(0xAA, 18456, 14, $"Login failed (stand-in could not open PostgreSQL database '{db.ToLowerInvariant()}'): {e.Message}");
            w.Done(0xFD, TokenWriter.Err, 0, 0);
            Send(w);
            return;
        }
        if (reqSize >= 512 && reqSize <= 32767) packetSize = reqSize;
        w.EnvChange(1, db, "master");
        w.EnvChangeBytes(7, TokenWriter.Collation, Array.Empty<byte>());
        w.EnvChange(2, "us_english", "");
        w.LoginAck();
        w.EnvChange(4, packetSize.ToString(), packetSize.ToString());
        w.Done(0xFD, 0, 0, 0);
        Send(w);
    }

    static int SkipAllHeaders(byte[] d) => d.Length >= 4 ? BitConverter.ToInt32(d, 0) : 0;

    void SqlBatch(byte[] d, TokenWriter w)
    {
        int off = SkipAllHeaders(d);
        string sql = Encoding.Unicode.GetString(d, off, d.Length - off);
        new Executor(session, w, false, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)).RunBatch(sql);
    }

    void Rpc(byte[] d, TokenWriter w)
    {
        var r = new BinaryReader(new MemoryStream(d), Encoding.Unicode);
        r.BaseStream.Position = SkipAllHeaders(d);
        ushort nameLen = r.ReadUInt16();
        string proc = nameLen == 0xFFFF ? (r.ReadUInt16() == 10 ? "sp_executesql" : "proc#") : Encoding.Unicode.GetString(r.ReadBytes(nameLen * 2));
        r.ReadUInt16(); // option flags
        var ps = new List<(string name, object value)>();
        while (r.BaseStream.Position < d.Length)
        {
            byte peek = d[r.BaseStream.Position];
            if (peek == 0x80 || peek == 0xFF || peek == 0xFE) break;
            string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
            r.ReadByte(); // status flags
            ps.Add((name, ParamReader.Read(r)));
        }
        if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || ps.Count == 0)
            throw new Exception($"Could not find stored procedure '{proc}'. (the SQL Server stand-in only runs sp_executesql)");
        var vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        for (int i = 2; i < ps.Count; i++) vars[ps[i].name.StartsWith('@') ? ps[i].name : "@" + ps[i].name] = ps[i].value;
        new Executor(session, w, true, vars).RunBatch(ps[0].value as string ?? "");
        w.ReturnStatus(0);
        w.Done(0xFE, 0, 0xE0, 0);
    }

    void TransactionRequest(byte[] d, TokenWriter w)
    {
        int off = SkipAllHeaders(d);
        ushort req = BitConverter.ToUInt16(d, off);
        byte[] Desc(long v) => BitConverter.GetBytes(v);
        switch (req)
        {
            case 5: // begin
                session.Begin();
                w.EnvChangeBytes(8, Desc(++txCounter), Array.Empty<byte>());
                break;
            case 7: case 8: // commit / rollback (with optional begin of a new one)
                if (req == 7) session.Commit(); else session.Rollback();
                w.EnvChangeBytes((byte)(req == 7 ? 9 : 10), Array.Empty<byte>(), Desc(txCounter));
                int nameLen = d[off + 2];
                int flagsAt = off + 3 + nameLen * 2;
                if (flagsAt < d.Length && (d[flagsAt] & 1) != 0)
                {
                    session.Begin();
                    w.EnvChangeBytes(8, Desc(++txCounter), Array.Empty<byte>());
                }
                break;
            case 9: break; // save point: accepted, not kept
            default: throw new Exception($"transaction manager request {req} not supported by the stand-in");
        }
        w.Done(0xFD, 0, 0, 0);
    }
}

/// <summary>Reads one RPC parameter (TYPE_INFO + value) into a .NET value.</summary>
static class ParamReader
{
    static readonly DateTime Base1900 = new(1900, 1, 1);

    public static object Read(BinaryReader r)
    {
        byte t = r.ReadByte();
        switch (t)
        {
            case 0x30: return (int)r.ReadByte();
            case 0x32: return r.ReadByte() != 0;
            case 0x34: return r.ReadInt16();
            case 0x38: return r.ReadInt32();
            case 0x7F: return r.ReadInt64();
            case 0x3E: return r.ReadDouble();
            case 0x3B: return r.ReadSingle();
            case 0x3D: return Base1900.AddDays(r.ReadInt32()).AddMilliseconds(r.ReadUInt32() / 0.3);
            case 0x3A: return Base1900.AddDays(r.ReadUInt16()).AddMinutes(r.ReadUInt16());
            case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                {
                    r.ReadByte(); int len = r.ReadByte();
                    if (len == 0) return null;
                    switch (t)
                    {
                        case 0x26: return len switch { 1 => (int)r.ReadByte(), 2 => (object)r.ReadInt16(), 4 => r.ReadInt32(), _ => r.ReadInt64() };
                        case 0x68: return r.ReadByte() != 0;
                        case 0x6D: return len == 4 ? (double)r.ReadSingle() : r.ReadDouble();
                        case 0x6E: if (len == 4) return r.ReadInt32() / 10000m; { long hi = r.ReadInt32(); long lo = r.ReadUInt32(); return ((hi << 32) | lo) / 10000m; }
                        case 0x6F: if (len == 4) return Base1900.AddDays(r.ReadUInt16()).AddMinutes(r.ReadUInt16());
                            return Base1900.AddDays(r.ReadInt32()).AddMilliseconds(Math.Round(r.ReadUInt32() / 0.3));
                        default: return new Guid(r.ReadBytes(16));
                    }
                }
            case 0x6A: case 0x6C:
                {
                    r.ReadByte(); r.ReadByte(); int scale = r.ReadByte(); int len = r.ReadByte();
                    if (len == 0) return null;
                    bool pos = r.ReadByte() == 1;
                    var mag = new BigInteger(r.ReadBytes(len - 1), isUnsigned: true);
                    var v = (decimal)mag; for (int i = 0; i < scale; i++) v /= 10;
                    return pos ? v : -v;
                }
            case 0x28: { int len = r.ReadByte(); if (len == 0) return null; var b = r.ReadBytes(3); return new DateTime(1, 1, 1).AddDays(b[0] | b[1] << 8 | b[2] << 16); }
            case 0x29: case 0x2A: case 0x2B:
                {
                    int scale = r.ReadByte(); int len = r.ReadByte(); if (len == 0) return null;
                    int tlen = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
                    var tb = r.ReadBytes(tlen); long tv = 0; for (int i = tlen - 1; i >= 0; i--) tv = tv << 8 | tb[i];
                    for (int i = scale; i < 7; i++) tv *= 10;
                    if (t == 0x29) return new TimeSpan(tv);
                    var b = r.ReadBytes(3); var dt = new DateTime(1, 1, 1).AddDays(b[0] | b[1] << 8 | b[2] << 16).AddTicks(tv);
                    if (t == 0x2B) { short offMin = r.ReadInt16(); dt = dt.AddMinutes(offMin); }
                    return dt;
                }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                {
                    ushort max = r.ReadUInt16();
                    bool text = t != 0xA5 && t != 0xAD;
                    if (text) r.ReadBytes(5);
                    byte[] b;
                    if (max == 0xFFFF) b = ReadPlp(r);
                    else { ushort len = r.ReadUInt16(); b = len == 0xFFFF ? null : r.ReadBytes(len); }
                    if (b == null) return null;
                    if (!text) return b;
                    return t == 0xE7 || t == 0xEF ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
                }
            case 0x63: case 0x23: case 0x22:
                {
                    r.ReadInt32();
                    if (t != 0x22) r.ReadBytes(5);
                    int len = r.ReadInt32();
                    if (len < 0) return null;
                    var b = r.ReadBytes(len);
                    return t == 0x63 ? Encoding.Unicode.GetString(b) : t == 0x23 ? Encoding.Latin1.GetString(b) : b;
                }
            default: throw new Exception($"parameter type 0x{t:X2} not supported by the SQL Server stand-in");
        }
    }

    static byte[] ReadPlp(BinaryReader r)
    {
        ulong total = r.ReadUInt64();
        if (total == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        while (true) { uint n = r.ReadUInt32(); if (n == 0) break; ms.Write(r.ReadBytes((int)n)); }
        return ms.ToArray();
    }
}
