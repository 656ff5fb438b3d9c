// SQL Server stand-in: a small TDS server (MS-TDS) on 127.0.0.1 that hands every request to MariaDB through MySqlConnector.
// Setting: listen port = first argument, else TDS_PORT, else 1433; MariaDB at MARIADB_HOST:MARIADB_PORT (127.0.0.1:3306).
// It logs one line per error to stderr and is otherwise quiet.
using System.Net;
using System.Net.Sockets;
using System.Text;
using MySqlConnector;

namespace SqlServerStandIn;

static class Program
{
    static async Task Main(string[] args)
    {
        int port = int.Parse(args.FirstOrDefault() ?? Environment.GetEnvironmentVariable("TDS_PORT") ?? "1433");
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start(100);
        int next = 50;
        while (true)
        {
            var client = await listener.AcceptTcpClientAsync();
            var session = new Session(client, Interlocked.Increment(ref next));
            _ = Task.Run(session.RunAsync);
        }
    }
}

/// <summary>One client connection: PRELOGIN, LOGIN7, then requests until the client goes away.</summary>
sealed class Session(TcpClient client, int spid)
{
    readonly NetworkStream net = client.GetStream();
    int packetSize = 4096;
    MySqlConnection? db;
    Requests? requests;

    sealed record Message(byte Type, byte Status, byte[] Payload);

    public async Task RunAsync()
    {
        client.NoDelay = true;
        try
        {
            var msg = await ReadMessageAsync();
            if (msg?.Type == T.PreLogin) { await SendAsync(PreLoginAnswer()); msg = await ReadMessageAsync(); }
            if (msg?.Type != T.Login7 || !await LoginAsync(msg.Payload)) return;
            var next = ReadMessageAsync();
            while (true)
            {
                msg = await next;
                if (msg == null) return;
                if (msg.Type == T.Attention) { next = ReadMessageAsync(); await SendAttentionAck(); continue; }
                var work = HandleAsync(msg);
                next = ReadMessageAsync();
                if (await Task.WhenAny(work, next) == next && !work.IsCompleted)
                {
                    // Only ATTENTION may come while a request runs (or the client went away): cancel the command.
                    try { requests!.Current?.Cancel(); } catch { }
                    try { await work; } catch { }
                    msg = await next;
                    if (msg == null) return;
                    next = ReadMessageAsync();
                    await SendAttentionAck();
                    continue;
                }
                await SendAsync(await work);
            }
        }
        catch (Exception e) when (e is IOException or SocketException or ObjectDisposedException) { }
        catch (Exception e) { Console.Error.WriteLine($"{DateTime.Now:HH:mm:ss} spid {spid}: session failed: {e.GetType().Name}: {e.Message}"); }
        finally
        {
            if (db != null) await db.DisposeAsync();
            client.Dispose();
        }
    }

    Task SendAttentionAck()
    {
        var o = new TdsBuffer();
        o.Done(T.Done, T.Attn, 0, 0);
        return SendAsync(o.ToArray());
    }

    async Task<byte[]> HandleAsync(Message msg)
    {
        var o = new TdsBuffer();
        // Both reset bits are handled alike. SQL Server keeps an open transaction for
        // RESETCONNECTIONSKIPTRAN (0x10) and ends it only for RESETCONNECTION (0x08).
        if ((msg.Status & 0x18) != 0) // RESETCONNECTION / RESETCONNECTIONSKIPTRAN: a pooled connection is reused
        {
            if (db!.State == System.Data.ConnectionState.Open) await db.ResetConnectionAsync();
            o.EnvChange(18, "", "");
        }
        if (db!.State != System.Data.ConnectionState.Open)
        {
            try { await db.CloseAsync(); await db.OpenAsync(); }
            catch (Exception e)
            {
                o.Error(50000, 16, e.Message);
                o.Done(T.Done, T.DoneError, 0, 0);
                Console.Error.WriteLine($"{DateTime.Now:HH:mm:ss} spid {spid}: cannot reopen MariaDB: {e.Message}");
                return o.ToArray();
            }
        }
        byte[] answer = msg.Type switch
        {
            T.SqlBatch => await requests!.BatchAsync(msg.Payload),
            T.Rpc => await requests!.RpcAsync(msg.Payload),
            T.TransMgr => await requests!.TransactionAsync(msg.Payload),
            _ => Unsupported(msg.Type),
        };
        o.Bytes(answer);
        return o.ToArray();
    }

    byte[] Unsupported(byte type)
    {
        var o = new TdsBuffer();
        // Message types other than batch, RPC and transaction manager get this error here, among
        // them bulk load (type 7), which SQL Server accepts.
        o.Error(50000, 16, $"The SQL Server stand-in does not handle TDS messages of type {type}.");
        o.Done(T.Done, T.DoneError, 0, 0);
        Console.Error.WriteLine($"{DateTime.Now:HH:mm:ss} spid {spid}: unsupported TDS message type {type}");
        return o.ToArray();
    }

    /// <summary>PRELOGIN answer: VERSION 11.0, ENCRYPTION = NOT_SUP, INSTOPT ok, MARS off.</summary>
    static byte[] PreLoginAnswer()
    {
        (byte Token, byte[] Data)[] options = [(0, [11, 0, 0, 0, 0, 0]), (1, [2]), (2, [0]), (4, [0])];
        // The answer offers no TLS: ENCRYPTION is NOT_SUP, so the login, password included, and
        // all later traffic go unencrypted, whereas SQL Server supports encryption and can demand
        // it. MARS is answered as off, while SQL Server offers it.
        var o = new TdsBuffer();
        int offset = options.Length * 5 + 1;
        foreach (var (token, data) in options)
        {
            o.U8(token); o.U8(offset >> 8); o.U8(offset); o.U8(0); o.U8(data.Length); // offset, length: big-endian
            offset += data.Length;
        }
        o.U8(0xFF);
        foreach (var (_, data) in options) o.Bytes(data);
        return o.ToArray();
    }

    /// <summary>LOGIN7: opens MariaDB with the login's user, password and database.</summary>
    async Task<bool> LoginAsync(byte[] p)
    {
        string Str(int at, bool password = false)
        {
            int off = BitConverter.ToUInt16(p, at), len = BitConverter.ToUInt16(p, at + 2) * 2;
            var b = p.AsSpan(off, len).ToArray();
            if (password) // undo the obfuscation: XOR 0xA5, then swap the nibbles
                for (int i = 0; i < b.Length; i++) { int x = b[i] ^ 0xA5; b[i] = (byte)((x << 4 | x >> 4) & 0xFF); }
            return Encoding.Unicode.GetString(b);
        }
        // Only the user name, password, database and packet size are read from LOGIN7. Integrated
        // (SSPI) authentication, which SQL Server accepts, is not handled.
        int requested = BitConverter.ToInt32(p, 8);
        string user = Str(40);
        string password = Str(44, true), database = Str(68);
        var cs = new MySqlConnectionStringBuilder
        {
            Server = Environment.GetEnvironmentVariable("MARIADB_HOST") ?? "127.0.0.1",
            Port = uint.Parse(Environment.GetEnvironmentVariable("MARIADB_PORT") ?? "3306"),
            UserID = user, Password = password, Database = database,
            SslMode = MySqlSslMode.None, AllowUserVariables = true, GuidFormat = MySqlGuidFormat.None,
            ConvertZeroDateTime = true, DefaultCommandTimeout = 0, CharacterSet = "utf8mb4",
        };
        var o = new TdsBuffer();
        try
        {
            db = new MySqlConnection(cs.ConnectionString);
            await db.OpenAsync();
        }
        catch (Exception e)
        {
            Console.Error.WriteLine($"{DateTime.Now:HH:mm:ss} spid {spid}: login failed for '{user}' (database '{database}'): {e.Message}");
            o.Error(18456, 14, $"Login failed for user '{user}'.");
            o.Done(T.Done, T.DoneError, 0, 0);
            await SendAsync(o.ToArray());
            return false;
        }
        requests = new Requests(db, spid);
        packetSize = requested is >= 512 and <= 32767 ? requested : 4096;
        if (database != "") o.EnvChange(1, db.Database, "master");
        o.EnvChangeBytes(7, T.Collation);
        o.LoginAck();
        o.EnvChange(4, packetSize.ToString(), "4096");
        o.Done(T.Done, 0, 0, 0);
        await SendAsync(o.ToArray());
        return true;
    }

    /// <summary>Reads one message: its packets up to the one with the EOM status bit. Null when the client has gone.</summary>
    async Task<Message?> ReadMessageAsync()
    {
        var payload = new MemoryStream();
        var header = new byte[8];
        byte type = 0, status = 0;
        for (bool first = true; ; first = false)
        {
            try { await net.ReadExactlyAsync(header); }
            catch (EndOfStreamException) { return null; }
            int length = header[2] << 8 | header[3];
            if (first) { type = header[0]; status = header[1]; }
            var body = new byte[Math.Max(length - 8, 0)];
            await net.ReadExactlyAsync(body);
            payload.Write(body);
            if ((header[1] & 1) != 0) return new Message(type, status, payload.ToArray());
        }
    }

    /// <summary>Sends a reply message in packets of the negotiated size.</summary>
    async Task SendAsync(byte[] payload)
    {
        int chunk = packetSize - 8, id = 1;
        var buf = new MemoryStream();
        for (int at = 0; at < payload.Length || at == 0; at += chunk)
        {
            int n = Math.Min(chunk, payload.Length - at);
            bool last = at + n >= payload.Length;
            buf.Write([T.Reply, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), (byte)(spid >> 8), (byte)spid, (byte)id++, 0]);
            buf.Write(payload, at, n);
            if (last) break;
        }
        await net.WriteAsync(buf.ToArray());
    }
}
