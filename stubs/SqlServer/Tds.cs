// SQL Server stand-in (a TDS server that hands requests to MariaDB): TDS tokens, data types and their encoding.
using System.Globalization;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

/// <summary>Constants of MS-TDS used here.</summary>
static class T
{
    // Packet types
    public const byte SqlBatch = 1, Rpc = 3, Reply = 4, Attention = 6, TransMgr = 14, Login7 = 16, PreLogin = 18;
    // Tokens
    public const byte ColMetadata = 0x81, Row = 0xD1, Error = 0xAA, LoginAck = 0xAD, EnvChange = 0xE3,
        ReturnStatus = 0x79, ReturnValue = 0xAC, Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
    // DONE status bits
    public const int More = 0x1, DoneError = 0x2, Count = 0x10, Attn = 0x20;
    // DONE CurCmd values
    public const int CmdSelect = 0xC1, CmdUpdate = 0xC5;
    // Types (TYPE_INFO ids)
    public const byte IntN = 0x26, BitN = 0x68, FltN = 0x6D, DecimalN = 0x6A, NumericN = 0x6C, DateTimeN = 0x6F,
        DateN = 0x28, TimeN = 0x29, DateTime2N = 0x2A, DateTimeOffsetN = 0x2B, NVarChar = 0xE7, VarBinary = 0xA5;
    /// <summary>Latin1_General_CI_AS (LCID 0x0409, sort id 52, code page 1252).</summary>
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    public static readonly Encoding Ansi;
    static T()
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        Ansi = Encoding.GetEncoding(1252);
    }
}

/// <summary>A growing little-endian byte buffer that token writers append to.</summary>
sealed class TdsBuffer
{
    readonly MemoryStream s = new();
    public int Length => (int)s.Length;
    public void Truncate(int length) => s.SetLength(length);
    public byte[] ToArray() => s.ToArray();
    public void U8(int v) => s.WriteByte((byte)v);
    public void U16(int v) { U8(v); U8(v >> 8); }
    public void U32(long v) { U16((int)v); U16((int)(v >> 16)); }
    public void U64(ulong v) { U32((long)(v & 0xFFFFFFFF)); U32((long)(v >> 32)); }
    public void Bytes(ReadOnlySpan<byte> b) => s.Write(b);
    public void Ucs2(string v) => Bytes(Encoding.Unicode.GetBytes(v));
    public void BVarChar(string v) { v = v.Length > 255 ? v[..255] : v; U8(v.Length); Ucs2(v); }
    public void UsVarChar(string v) { v = v.Length > 32767 ? v[..32767] : v; U16(v.Length); Ucs2(v); }

    public void Done(byte token, int status, int curCmd, long rows) { U8(token); U16(status); U16(curCmd); U64((ulong)Math.Max(rows, 0)); }

    public void Error(int number, byte cls, string message, string proc = "")
    {
        message = message.Length > 2000 ? message[..2000] : message;
        const string server = "SqlServerStandIn";
        U8(T.Error);
        U16(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + Math.Min(proc.Length, 255) * 2 + 4);
        // State is always 1 and the line number always 1, while SQL Server sends the error's own
        // state and the line where it occurred.
        U32(number); U8(1); U8(cls); UsVarChar(message); BVarChar(server); BVarChar(proc); U32(1);
    }

    public void EnvChange(int type, string newValue, string oldValue)
    {
        U8(T.EnvChange); U16(1 + 1 + newValue.Length * 2 + 1 + oldValue.Length * 2);
        U8(type); BVarChar(newValue); BVarChar(oldValue);
    }

    public void EnvChangeBytes(int type, byte[] newValue, byte[]? oldValue = null)
    {
        oldValue ??= [];
        U8(T.EnvChange); U16(1 + 1 + newValue.Length + 1 + oldValue.Length); U8(type);
        U8(newValue.Length); Bytes(newValue); U8(oldValue.Length); Bytes(oldValue);
    }

    public void LoginAck()
    {
        const string prog = "SQL Server stand-in";
        U8(T.LoginAck); U16(1 + 4 + 1 + prog.Length * 2 + 4);
        U8(1); Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 }); // interface SQL, TDS 7.4 (sent high byte first)
        BVarChar(prog); Bytes(new byte[] { 11, 0, 0, 0 });   // version 11.0.0.0
    }

    public void ColMetadata(IReadOnlyList<Column> cols)
    {
        U8(T.ColMetadata); U16(cols.Count);
        // Every column is flagged nullable: SqlClient reads a non-nullable column in the fixed-length form (INT4, ...).
        foreach (var c in cols) { U32(0); U16(1); c.Type.WriteTypeInfo(this); BVarChar(c.Name); }
    }

    public void ReturnValue(int ordinal, string name, TdsType type, object? value)
    {
        U8(T.ReturnValue); U16(ordinal); BVarChar(name); U8(1); U32(0); U16(1);
        type.WriteTypeInfo(this); type.WriteValue(this, value);
    }

    public void ReturnStatus(int value) { U8(T.ReturnStatus); U32(value); }
}

/// <summary>Reads a client message (little-endian) from a position.</summary>
sealed class TdsReader(byte[] p, int pos = 0)
{
    public int Pos = pos;
    public bool AtEnd => Pos >= p.Length;
    public byte Peek => p[Pos];
    public byte U8() => p[Pos++];
    public int U16() { int v = p[Pos] | p[Pos + 1] << 8; Pos += 2; return v; }
    public uint U32() { uint v = BitConverter.ToUInt32(p, Pos); Pos += 4; return v; }
    public ulong U64() { ulong v = BitConverter.ToUInt64(p, Pos); Pos += 8; return v; }
    public byte[] Bytes(int n) { var b = p.AsSpan(Pos, n).ToArray(); Pos += n; return b; }
    public string Ucs2(int chars) { var s = Encoding.Unicode.GetString(p, Pos, chars * 2); Pos += chars * 2; return s; }
    public string BVarChar() => Ucs2(U8());
    public string UsVarChar() => Ucs2(U16());
    public void SkipAllHeaders() { if (p.Length - Pos >= 4) Pos += (int)U32(); }

    /// <summary>Reads a PLP value (chunks up to a zero terminator); null for PLP NULL.</summary>
    public byte[]? Plp()
    {
        if (U64() == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        for (uint n; (n = U32()) != 0;) ms.Write(Bytes((int)n));
        return ms.ToArray();
    }
}

/// <summary>A result column: name and TDS type.</summary>
sealed record Column(string Name, TdsType Type);

/// <summary>A TDS data type as it is written in TYPE_INFO, with its value encoding; Len is the byte size of
/// INTN/FLTN/DATETIMN, or the max byte length of NVARCHAR/VARBINARY (0xFFFF = MAX, sent as PLP).</summary>
sealed record TdsType(byte Id, int Len = 0, byte Prec = 0, byte Scale = 0)
{
    public const int Max = 0xFFFF;
    public static TdsType Int(int size) => new(T.IntN, size);
    public static readonly TdsType Bit = new(T.BitN, 1), Date = new(T.DateN), DateTime = new(T.DateTimeN, 8);
    public static TdsType NVarChar(long chars) => new(T.NVarChar, chars is > 0 and <= 4000 ? (int)chars * 2 : Max);
    public static TdsType VarBinary(long bytes) => new(T.VarBinary, bytes is > 0 and <= 8000 ? (int)bytes : Max);
    public static TdsType Decimal(int prec, int scale)
    {
        prec = Math.Clamp(prec, 1, 38);
        return new(T.DecimalN, 17, (byte)prec, (byte)Math.Clamp(scale, 0, prec));
    }

    public void WriteTypeInfo(TdsBuffer b)
    {
        b.U8(Id);
        switch (Id)
        {
            case T.IntN or T.BitN or T.FltN or T.DateTimeN: b.U8(Len); break;
            case T.DecimalN or T.NumericN: b.U8(17); b.U8(Prec); b.U8(Scale); break;
            case T.TimeN or T.DateTime2N: b.U8(Scale); break;
            case T.NVarChar: b.U16(Len); b.Bytes(T.Collation); break;
            case T.VarBinary: b.U16(Len); break;
        }
    }

    public void WriteValue(TdsBuffer b, object? v)
    {
        if (v is DBNull) v = null;
        switch (Id)
        {
            case T.IntN:
                if (v == null) { b.U8(0); break; }
                long n = v is string si ? long.Parse(si.Trim(), CultureInfo.InvariantCulture) : Convert.ToInt64(v, CultureInfo.InvariantCulture);
                b.U8(Len);
                switch (Len)
                {
                    case 1: b.U8(checked((byte)n)); break;
                    case 2: b.U16(checked((short)n)); break;
                    case 4: b.U32(checked((int)n)); break;
                    default: b.U64((ulong)n); break;
                }
                break;
            case T.BitN:
                if (v == null) { b.U8(0); break; }
                b.U8(1); b.U8(ToBool(v) ? 1 : 0); break;
            case T.FltN:
                if (v == null) { b.U8(0); break; }
                double d = Convert.ToDouble(v, CultureInfo.InvariantCulture);
                b.U8(Len);
                b.Bytes(Len == 4 ? BitConverter.GetBytes((float)d) : BitConverter.GetBytes(d));
                break;
            case T.DecimalN or T.NumericN:
                if (v == null) { b.U8(0); break; }
                WriteDecimal(b, Convert.ToDecimal(v, CultureInfo.InvariantCulture), Scale); break;
            case T.DateN:
                if (v == null) { b.U8(0); break; }
                b.U8(3); WriteDays(b, ToDateTime(v)); break;
            case T.DateTimeN:
                if (v == null) { b.U8(0); break; }
                var dt = ToDateTime(v);
                // A datetime before 1753 is sent as 1753-01-01 00:00, its time dropped, rather
                // than failing. SQL Server's datetime cannot hold dates before 1753 at all.
                if (dt.Year < 1753) dt = new System.DateTime(1753, 1, 1);
                long t300 = (long)Math.Round(dt.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                int days = (dt.Date - new System.DateTime(1900, 1, 1)).Days;
                if (t300 >= 300L * 86400) { days++; t300 = 0; }
                b.U8(8); b.U32(days); b.U32(t300); break;
            case T.TimeN:
                if (v == null) { b.U8(0); break; }
                var ts = v is TimeSpan tv ? tv : TimeSpan.Parse(Convert.ToString(v, CultureInfo.InvariantCulture)!, CultureInfo.InvariantCulture);
                if (ts < TimeSpan.Zero || ts.Days > 0) throw new InvalidCastException($"TIME value {ts} is outside 00:00-24:00");
                b.U8(TimeLength); WriteTime(b, ts.Ticks); break;
            case T.DateTime2N:
                if (v == null) { b.U8(0); break; }
                var d2 = ToDateTime(v);
                b.U8(TimeLength + 3); WriteTime(b, d2.TimeOfDay.Ticks); WriteDays(b, d2); break;
            case T.NVarChar:
                WriteBytes(b, v == null ? null : Encoding.Unicode.GetBytes(ToText(v))); break;
            case T.VarBinary:
                WriteBytes(b, v == null ? null : v as byte[] ?? Encoding.UTF8.GetBytes(ToText(v))); break;
            default: throw new NotSupportedException($"type 0x{Id:X2}");
        }
    }

    int TimeLength => Scale <= 2 ? 3 : Scale <= 4 ? 4 : 5;

    void WriteTime(TdsBuffer b, long ticks)
    {
        ulong units = (ulong)(ticks / (long)Math.Pow(10, 7 - Scale));
        for (int i = 0; i < TimeLength; i++) b.U8((int)(units >> (8 * i)));
    }

    static void WriteDays(TdsBuffer b, System.DateTime dt)
    {
        int days = (dt.Date - System.DateTime.MinValue).Days;
        b.U8(days); b.U8(days >> 8); b.U8(days >> 16);
    }

    void WriteBytes(TdsBuffer b, byte[]? data)
    {
        if (Len != Max)
        {
            if (data == null) { b.U16(0xFFFF); return; }
            // SqlClient takes a value longer than the declared length (MariaDB's sizes of expressions are estimates).
            if (data.Length >= 0xFFFF) throw new InvalidCastException($"value of {data.Length} bytes is too long for a {Len}-byte column");
            b.U16(data.Length); b.Bytes(data); return;
        }
        if (data == null) { b.U64(ulong.MaxValue); return; }
        b.U64((ulong)data.Length);
        if (data.Length > 0) { b.U32(data.Length); b.Bytes(data); }
        b.U32(0);
    }

    static void WriteDecimal(TdsBuffer b, decimal v, int scale)
    {
        v = Math.Round(v, Math.Min(scale, 28), MidpointRounding.AwayFromZero);
        int[] bits = decimal.GetBits(v);
        int vScale = (bits[3] >> 16) & 0xFF;
        var m = new BigInteger((uint)bits[0]) | new BigInteger((uint)bits[1]) << 32 | new BigInteger((uint)bits[2]) << 64;
        if (vScale < scale) m *= BigInteger.Pow(10, scale - vScale);
        else if (vScale > scale) m /= BigInteger.Pow(10, vScale - scale);
        var mag = new byte[16];
        m.ToByteArray(isUnsigned: true).AsSpan().CopyTo(mag);
        b.U8(17); b.U8(bits[3] < 0 && !m.IsZero ? 0 : 1); b.Bytes(mag);
    }

    static bool ToBool(object v) => v switch
    {
        bool x => x,
        string s => s.Trim() is "1" || s.Trim().Equals("true", StringComparison.OrdinalIgnoreCase),
        _ => Convert.ToDouble(v, CultureInfo.InvariantCulture) != 0,
    };

    static System.DateTime ToDateTime(object v) => v switch
    {
        System.DateTime x => x,
        DateTimeOffset x => x.DateTime,
        DateOnly x => x.ToDateTime(TimeOnly.MinValue),
        _ => System.DateTime.Parse(ToText(v), CultureInfo.InvariantCulture),
    };

    public static string ToText(object v) => v switch
    {
        string s => s,
        byte[] bytes => Encoding.UTF8.GetString(bytes),
        System.DateTime x => x.TimeOfDay == TimeSpan.Zero ? x.ToString("yyyy-MM-dd") : x.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF"),
        bool x => x ? "1" : "0",
        _ => Convert.ToString(v, CultureInfo.InvariantCulture) ?? "",
    };
}

/// <summary>A parameter of an RPC request: name, status flags, the type it was sent as and its value.</summary>
sealed class RpcParam
{
    public string Name = "";
    public byte Status;
    public byte TypeId;
    public int MaxLen;
    public byte Prec, Scale;
    public object? Value;
    public bool IsOutput => (Status & 1) != 0;
    public bool IsDefault => (Status & 2) != 0;

    /// <summary>An OUTPUT text value cut to the length the caller declared, as SQL Server assigns it to the parameter.</summary>
    public object? Fit(object? value)
    {
        int chars = TypeId is 0xE7 or 0xEF ? MaxLen / 2 : TypeId is 0xA7 or 0xAF ? MaxLen : int.MaxValue;
        return MaxLen != 0xFFFF && value != null && TdsType.ToText(value) is var s && s.Length > chars ? s[..chars] : value;
    }

    /// <summary>The type an OUTPUT value goes back in: the caller's own type (strings as NVARCHAR).</summary>
    public TdsType OutputType(object? value) => TypeId switch
    {
        0x26 => TdsType.Int(MaxLen), 0x30 => TdsType.Int(1), 0x34 => TdsType.Int(2), 0x38 => TdsType.Int(4), 0x7F => TdsType.Int(8),
        0x68 or 0x32 => TdsType.Bit,
        0x6D => new TdsType(T.FltN, MaxLen), 0x3B => new TdsType(T.FltN, 4), 0x3E => new TdsType(T.FltN, 8),
        0x6A or 0x6C or 0x37 or 0x3F => TdsType.Decimal(Prec, Scale),
        0x6E or 0x3C or 0x7A => TdsType.Decimal(19, 4),
        0x6F or 0x3D or 0x3A => TdsType.DateTime,
        T.DateN => TdsType.Date,
        T.TimeN => new TdsType(T.TimeN, 0, 0, Scale),
        T.DateTime2N or T.DateTimeOffsetN => new TdsType(T.DateTime2N, 0, 0, Scale),
        0xA5 or 0xAD or 0x22 => TdsType.VarBinary(value is byte[] b ? b.Length : 8000),
        _ => TdsType.NVarChar(value == null ? 4000 : Math.Max(TdsType.ToText(value).Length, 4000)),
    };

    /// <summary>Reads one parameter (name, status, TYPE_INFO, value) of an RPC request.</summary>
    public static RpcParam Read(TdsReader r)
    {
        var p = new RpcParam { Name = r.BVarChar(), Status = r.U8(), TypeId = r.U8() };
        byte t = p.TypeId;
        switch (t)
        {
            case 0x1F: break; // NULLTYPE
            case 0x30: p.Value = (int)r.U8(); break;
            case 0x32: p.Value = r.U8() != 0; break;
            case 0x34: p.Value = (short)r.U16(); break;
            case 0x38: p.Value = (int)r.U32(); break;
            case 0x7F: p.Value = (long)r.U64(); break;
            case 0x3B: p.Value = BitConverter.ToSingle(r.Bytes(4)); break;
            case 0x3E: p.Value = BitConverter.ToDouble(r.Bytes(8)); break;
            case 0x3D: p.Value = Fixed(r, 0x6F, 8); break;
            case 0x3A: p.Value = Fixed(r, 0x6F, 4); break;
            case 0x3C: p.Value = Fixed(r, 0x6E, 8); break;
            case 0x7A: p.Value = Fixed(r, 0x6E, 4); break;
            case 0x26 or 0x68 or 0x6D or 0x6E or 0x6F or 0x24:
                p.MaxLen = r.U8(); { int n = r.U8(); p.Value = n == 0 ? null : Fixed(r, t, n); } break;
            case 0x6A or 0x6C or 0x37 or 0x3F:
                p.MaxLen = r.U8(); p.Prec = r.U8(); p.Scale = r.U8();
                { int n = r.U8(); p.Value = n == 0 ? null : ReadDecimal(r, n, p.Scale); } break;
            case T.DateN:
                { int n = r.U8(); p.Value = n == 0 ? null : ReadDays(r); } break;
            case T.TimeN or T.DateTime2N or T.DateTimeOffsetN:
                {
                    p.Scale = r.U8(); int n = r.U8(); if (n == 0) break;
                    int tl = p.Scale <= 2 ? 3 : p.Scale <= 4 ? 4 : 5;
                    ulong units = 0;
                    for (int i = 0; i < tl; i++) units |= (ulong)r.U8() << (8 * i);
                    var time = new TimeSpan((long)units * (long)Math.Pow(10, 7 - p.Scale));
                    if (t == T.TimeN) { p.Value = time; break; }
                    var dt = ReadDays(r) + time;
                    // Adding the offset to the UTC date and time gives the local date and time,
                    // and the offset itself is then dropped, so the value goes on as a plain
                    // DateTime. SQL Server keeps a datetimeoffset together with its offset.
                    if (t == T.DateTimeOffsetN) dt = dt.AddMinutes((short)r.U16());
                    p.Value = dt;
                } break;
            case 0xE7 or 0xEF or 0xA7 or 0xAF or 0xA5 or 0xAD:
                {
                    p.MaxLen = r.U16();
                    bool unicode = t is 0xE7 or 0xEF, binary = t is 0xA5 or 0xAD;
                    // The collation bytes are skipped, and non-Unicode text is always decoded with
                    // code page 1252 (T.Ansi). SQL Server uses the code page of the collation sent
                    // with the value.
                    if (!binary) r.Bytes(5); // collation
                    byte[]? data;
                    if (p.MaxLen == 0xFFFF) data = r.Plp();
                    else { int n = r.U16(); data = n == 0xFFFF ? null : r.Bytes(n); }
                    p.Value = data == null ? null : binary ? data : unicode ? Encoding.Unicode.GetString(data) : T.Ansi.GetString(data);
                } break;
            case 0x63 or 0x23 or 0x22: // NTEXT, TEXT, IMAGE
                {
                    p.MaxLen = (int)r.U32();
                    if (t != 0x22) r.Bytes(5);
                    uint n = r.U32();
                    byte[]? data = n == uint.MaxValue ? null : r.Bytes((int)n);
                    p.Value = data == null ? null : t == 0x22 ? data : t == 0x63 ? Encoding.Unicode.GetString(data) : T.Ansi.GetString(data);
                } break;
            case 0xF1: // XML
                {
                    if (r.U8() == 1) { r.BVarChar(); r.BVarChar(); r.UsVarChar(); }
                    var data = r.Plp();
                    p.Value = data == null ? null : Encoding.Unicode.GetString(data).TrimStart('\uFEFF');
                } break;
            // Table-valued (0xF3), sql_variant (0x62) and UDT (0xF0) parameters, among others, end
            // up here and fail the whole request, while SQL Server accepts them.
            default: throw new NotSupportedException($"parameter {p.Name}: TDS type 0x{t:X2} is not supported by the stand-in");
        }
        return p;
    }

    /// <summary>Reads the n value bytes of a fixed-size or BYTELEN type (INTN, BITN, FLTN, MONEYN, DATETIMN, GUID).</summary>
    static object Fixed(TdsReader r, byte t, int n)
    {
        switch (t)
        {
            case 0x26: return n switch { 1 => (int)r.U8(), 2 => (short)r.U16(), 4 => (int)r.U32(), _ => (object)(long)r.U64() };
            case 0x68: return r.U8() != 0;
            case 0x6D: return n == 4 ? BitConverter.ToSingle(r.Bytes(4)) : BitConverter.ToDouble(r.Bytes(8));
            case 0x6E:
                long money = n == 4 ? (int)r.U32() : (long)((ulong)r.U32() << 32 | r.U32());
                return money / 10000m;
            case 0x6F:
                if (n == 4) return new System.DateTime(1900, 1, 1).AddDays(r.U16()).AddMinutes(r.U16());
                int days = (int)r.U32(); uint t300 = r.U32();
                return new System.DateTime(1900, 1, 1).AddDays(days).AddTicks((long)Math.Round(t300 * (TimeSpan.TicksPerSecond / 300.0)));
            case 0x24: return new Guid(r.Bytes(16)).ToString();
            default: throw new NotSupportedException($"TDS type 0x{t:X2}");
        }
    }

    static System.DateTime ReadDays(TdsReader r) => System.DateTime.MinValue.AddDays(r.U8() | r.U8() << 8 | r.U8() << 16);

    static object ReadDecimal(TdsReader r, int n, int scale)
    {
        bool positive = r.U8() == 1;
        var m = new BigInteger(r.Bytes(n - 1), isUnsigned: true);
        if (m < BigInteger.One << 96 && scale <= 28)
        {
            var mag = new byte[12];
            m.ToByteArray(isUnsigned: true).AsSpan().CopyTo(mag);
            return new decimal(BitConverter.ToInt32(mag, 0), BitConverter.ToInt32(mag, 4), BitConverter.ToInt32(mag, 8), !positive, (byte)scale);
        }
        // A value too large for decimal, or with a scale above 28, becomes a double and loses
        // digits. SQL Server keeps up to 38 exact digits.
        return (positive ? 1 : -1) * (double)m / Math.Pow(10, scale);
    }
}
