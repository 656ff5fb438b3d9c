// SQL Server stand-in (a TDS server that hands requests to MariaDB): SQL batches and RPCs, run on MariaDB.
using System.Data.Common;
using MySqlConnector;

namespace SqlServerStandIn;

/// <summary>An error the stand-in itself raises with a SQL Server error number.</summary>
sealed class SqlError(int number, string message) : Exception(message)
{
    public int Number { get; } = number;
}

/// <summary>Runs the requests of one client session on its MariaDB connection and writes the TDS answers.</summary>
sealed class Requests(MySqlConnection db, int spid)
{
    /// <summary>The MariaDB command running now (for ATTENTION to cancel).</summary>
    public volatile MySqlCommand? Current;

    public async Task<byte[]> BatchAsync(byte[] payload)
    {
        var r = new TdsReader(payload);
        r.SkipAllHeaders();
        string text = r.Ucs2((payload.Length - r.Pos) / 2);
        var o = new TdsBuffer();
        await Guard(o, text, T.Done, "", () => RunTextAsync(o, TSql.Translate(text), [], inProc: false));
        return o.ToArray();
    }

    public async Task<byte[]> RpcAsync(byte[] payload)
    {
        var r = new TdsReader(payload);
        r.SkipAllHeaders();
        var o = new TdsBuffer();
        while (!r.AtEnd)
        {
            string name;
            var ps = new List<RpcParam>();
            try
            {
                int nameLen = r.U16();
                name = nameLen == 0xFFFF ? ProcIdName(r.U16()) : r.Ucs2(nameLen);
                r.U16(); // option flags
                while (!r.AtEnd && r.Peek is not (0xFF or 0xFE or 0x80)) ps.Add(RpcParam.Read(r));
            }
            catch (Exception e) // a request the stand-in cannot read: answer it with an error and skip the rest
            {
                await Guard(o, "RPC request", T.DoneProc, "", () => Task.FromException(e));
                break;
            }
            bool more = !r.AtEnd;
            if (more) r.U8(); // batch separator
            int doneMore = more ? T.More : 0;
            await Guard(o, name, T.DoneProc, name, async () =>
            {
                if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                {
                    if (ps.Count == 0 || ps[0].Value is not string stmt) throw new SqlError(50000, "sp_executesql without @stmt");
                    // Parameters after @stmt and @params are bound as inputs only and no
                    // RETURNVALUE follows, whereas SQL Server sends back the OUTPUT parameters of
                    // sp_executesql.
                    await RunTextAsync(o, TSql.Translate(stmt), ps.Skip(2).ToList(), inProc: true);
                    o.ReturnStatus(0);
                }
                else await CallAsync(o, name, ps);
                o.Done(T.DoneProc, doneMore, 0, 0);
            }, doneMore);
        }
        return o.ToArray();
    }

    /// <summary>Transaction manager request (SqlTransaction): begins, commits or rolls back a MariaDB transaction,
    /// answered with the ENVCHANGE that carries the transaction descriptor.</summary>
    public async Task<byte[]> TransactionAsync(byte[] payload)
    {
        var r = new TdsReader(payload);
        r.SkipAllHeaders();
        int type = r.U16();
        var o = new TdsBuffer();
        await Guard(o, "transaction request", T.Done, "", async () =>
        {
            // Only begin (5), commit (7) and rollback (8) are handled, and the isolation level and
            // name in a begin request are not read. SQL Server also handles promotion (6) and save
            // points (9).
            string sql = type switch { 5 => "START TRANSACTION", 7 => "COMMIT", 8 => "ROLLBACK",
                _ => throw new SqlError(50000, $"The SQL Server stand-in does not handle transaction requests of type {type}.") };
            await using (var cmd = new MySqlCommand(sql, db)) await cmd.ExecuteNonQueryAsync();
            if (type == 5) o.EnvChangeBytes(8, BitConverter.GetBytes(++transaction));
            else o.EnvChangeBytes(type == 7 ? 9 : 10, [], BitConverter.GetBytes(transaction));
            o.Done(T.Done, 0, 0, 0);
        });
        return o.ToArray();
    }

    /// <summary>The descriptor of the session's last transaction.</summary>
    long transaction;

    /// <summary>
    /// Only ProcID 10 is known here, and any other id gives error 2812. SQL Server also runs the
    /// other ProcIDs, such as 11 (sp_prepare) and 12 (sp_execute).
    /// </summary>
    static string ProcIdName(int id) => id == 10 ? "sp_executesql" : throw new SqlError(2812, $"Could not find stored procedure with ProcID {id}.");

    /// <summary>Runs work; on an error drops a half-written token and ends the request with ERROR and DONE(error).</summary>
    async Task Guard(TdsBuffer o, string what, byte doneToken, string proc, Func<Task> work, int doneMore = 0)
    {
        try { await work(); }
        catch (Exception e)
        {
            (int number, string msg) = e switch
            {
                MySqlException m => (m.Number switch { 1062 => 2627, 1451 or 1452 => 547, _ => 50000 }, m.Message),
                SqlError s => (s.Number, s.Message),
                _ => (50000, $"{e.GetType().Name}: {e.Message}"),
            };
            if (partial >= 0) { o.Truncate(partial); partial = -1; } // drop a half-written token
            o.Error(number, 16, msg, proc);
            o.Done(doneToken, T.DoneError | doneMore, 0, 0);
            string oneLine = (what.Length > 200 ? what[..200] : what).ReplaceLineEndings(" ");
            Console.Error.WriteLine($"{DateTime.Now:HH:mm:ss} spid {spid}: error {number} ({msg.ReplaceLineEndings(" ")}) in: {oneLine}");
        }
    }

    /// <summary>Where a ROW or RETURNVALUE token being written began (-1: none).</summary>
    int partial = -1;

    /// <summary>Runs SQL text (with bound @parameters); each result set becomes COLMETADATA, ROWs and a DONE.</summary>
    async Task RunTextAsync(TdsBuffer o, string sql, List<RpcParam> ps, bool inProc)
    {
        await using var cmd = new MySqlCommand(sql, db);
        foreach (var p in ps) cmd.Parameters.AddWithValue(p.Name.StartsWith('@') ? p.Name : "@" + p.Name, p.Value ?? DBNull.Value);
        byte done = inProc ? T.DoneInProc : T.Done;
        long? pending = null;
        Current = cmd;
        try
        {
            await using var rd = await cmd.ExecuteReaderAsync();
            do
            {
                if (rd.FieldCount == 0) continue;
                if (pending != null) o.Done(done, T.More | T.Count, T.CmdSelect, pending.Value);
                pending = await WriteResultSetAsync(o, rd);
            } while (await rd.NextResultAsync());
            await rd.CloseAsync();
            if (pending != null) o.Done(done, (inProc ? T.More : 0) | T.Count, T.CmdSelect, pending.Value);
            else o.Done(done, (inProc ? T.More : 0) | (rd.RecordsAffected >= 0 ? T.Count : 0), T.CmdUpdate, rd.RecordsAffected);
        }
        finally { Current = null; }
    }

    /// <summary>Calls a MariaDB procedure: parameters by name, OUT/INOUT ones through user variables that come
    /// back as RETURNVALUE tokens under the caller's names.</summary>
    async Task CallAsync(TdsBuffer o, string rpcName, List<RpcParam> ps)
    {
        string proc = ProcName(rpcName);
        var decl = await DeclaredParamsAsync(proc);
        static string Key(string n) => n.StartsWith('@') ? n[1..] : n;
        var sent = new Dictionary<string, RpcParam>(StringComparer.OrdinalIgnoreCase);
        foreach (var p in ps)
        {
            if (!decl.Any(d => d.Name.Equals(Key(p.Name), StringComparison.OrdinalIgnoreCase)))
                throw new SqlError(8145, $"{p.Name} is not a parameter for procedure {proc}.");
            sent[Key(p.Name)] = p;
        }
        await using var cmd = new MySqlCommand { Connection = db };
        var args = new List<string>();
        var sets = new List<string>();
        var outs = new List<(string Var, RpcParam P)>();
        for (int i = 0; i < decl.Count; i++)
        {
            var (name, mode) = decl[i];
            sent.TryGetValue(name, out var p);
            bool given = p != null && !p.IsDefault;
            if (given) cmd.Parameters.AddWithValue("@p" + i, p!.Value ?? DBNull.Value);
            if (mode == "IN")
            {
                if (p is { IsOutput: true })
                    throw new SqlError(8162, $"The formal parameter \"@{name}\" was not declared as an OUTPUT parameter, but the actual parameter passed in requested output.");
                args.Add(given ? "@p" + i : "NULL");
                continue;
            }
            string v = "@_standin_out" + i;
            args.Add(v);
            if (mode == "INOUT") sets.Add($"{v} = {(given ? "@p" + i : "NULL")}");
            if (p is { IsOutput: true }) outs.Add((v, p));
        }
        Current = cmd;
        try
        {
            if (sets.Count > 0) { cmd.CommandText = "SET " + string.Join(", ", sets); await cmd.ExecuteNonQueryAsync(); }
            cmd.CommandText = $"CALL `{proc.Replace("`", "``")}`({string.Join(", ", args)})";
            long affected;
            await using (var rd = await cmd.ExecuteReaderAsync())
            {
                do
                {
                    if (rd.FieldCount == 0) continue;
                    long rows = await WriteResultSetAsync(o, rd);
                    o.Done(T.DoneInProc, T.More | T.Count, T.CmdSelect, rows);
                } while (await rd.NextResultAsync());
                await rd.CloseAsync();
                affected = rd.RecordsAffected;
            }
            if (affected > 0) o.Done(T.DoneInProc, T.More | T.Count, T.CmdUpdate, affected);
            var values = new object?[outs.Count];
            if (outs.Count > 0)
            {
                cmd.Parameters.Clear();
                cmd.CommandText = "SELECT " + string.Join(", ", outs.Select(x => x.Var));
                await using var rd = await cmd.ExecuteReaderAsync();
                await rd.ReadAsync();
                for (int i = 0; i < outs.Count; i++) values[i] = rd.IsDBNull(i) ? null : outs[i].P.Fit(rd.GetValue(i));
            }
            // The return status is always 0, since the CALL yields none. SQL Server sends the
            // value of the procedure's RETURN statement.
            o.ReturnStatus(0);
            for (int i = 0; i < outs.Count; i++)
            {
                var p = outs[i].P;
                partial = o.Length;
                o.ReturnValue(ps.IndexOf(p), p.Name.StartsWith('@') ? p.Name : "@" + p.Name, p.OutputType(values[i]), values[i]);
                partial = -1;
            }
        }
        finally { Current = null; }
    }

    /// <summary>[dbo].[NAME], dbo.NAME, [NAME] → NAME.</summary>
    static string ProcName(string name)
    {
        var parts = name.Split('.').Select(s => s.Trim().Trim('[', ']', '"', '`')).ToList();
        if (parts.Count > 1 && parts[^2].Equals("dbo", StringComparison.OrdinalIgnoreCase)) parts.RemoveAt(parts.Count - 2);
        return string.Join(".", parts);
    }

    /// <summary>The procedure's parameters (name, IN/OUT/INOUT) in declaration order, from information_schema.</summary>
    async Task<List<(string Name, string Mode)>> DeclaredParamsAsync(string proc)
    {
        await using var cmd = new MySqlCommand(
            "SELECT PARAMETER_NAME, PARAMETER_MODE FROM information_schema.PARAMETERS WHERE SPECIFIC_SCHEMA = DATABASE() " +
            "AND SPECIFIC_NAME = @n AND ROUTINE_TYPE = 'PROCEDURE' ORDER BY ORDINAL_POSITION", db);
        cmd.Parameters.AddWithValue("@n", proc);
        var list = new List<(string, string)>();
        await using (var rd = await cmd.ExecuteReaderAsync())
            while (await rd.ReadAsync()) list.Add((rd.GetString(0), rd.GetString(1).ToUpperInvariant()));
        if (list.Count > 0) return list;
        cmd.CommandText = "SELECT COUNT(*) FROM information_schema.ROUTINES WHERE ROUTINE_SCHEMA = DATABASE() " +
            "AND ROUTINE_NAME = @n AND ROUTINE_TYPE = 'PROCEDURE'";
        if (Convert.ToInt64(await cmd.ExecuteScalarAsync()) == 0) throw new SqlError(2812, $"Could not find stored procedure '{proc}'.");
        return list;
    }

    /// <summary>Writes COLMETADATA and one ROW per row of the current result set; returns the row count.</summary>
    async Task<long> WriteResultSetAsync(TdsBuffer o, MySqlDataReader rd)
    {
        var cols = rd.GetColumnSchema().Select(c => new Column(c.ColumnName, MapType((MySqlDbColumn)c))).ToList();
        o.ColMetadata(cols);
        long rows = 0;
        var values = new object[cols.Count];
        while (await rd.ReadAsync())
        {
            rd.GetValues(values);
            partial = o.Length;
            o.U8(T.Row);
            for (int i = 0; i < cols.Count; i++) cols[i].Type.WriteValue(o, values[i]);
            partial = -1;
            rows++;
        }
        return rows;
    }

    /// <summary>The SQL Server type that matches a MariaDB column's type.</summary>
    static TdsType MapType(MySqlDbColumn c)
    {
        long size = c.ColumnSize ?? 0;
        return c.ProviderType switch
        {
            MySqlDbType.Bool => TdsType.Bit,
            MySqlDbType.Bit => size == 1 ? TdsType.Bit : TdsType.Int(8),
            MySqlDbType.UByte => TdsType.Int(1),
            MySqlDbType.Byte or MySqlDbType.Int16 or MySqlDbType.Year => TdsType.Int(2),
            MySqlDbType.UInt16 or MySqlDbType.Int24 or MySqlDbType.UInt24 or MySqlDbType.Int32 => TdsType.Int(4),
            MySqlDbType.UInt32 or MySqlDbType.Int64 => TdsType.Int(8),
            MySqlDbType.UInt64 => TdsType.Decimal(20, 0),
            MySqlDbType.Decimal or MySqlDbType.NewDecimal => TdsType.Decimal(c.NumericPrecision ?? 38, c.NumericScale ?? 0),
            MySqlDbType.Float => new TdsType(T.FltN, 4),
            MySqlDbType.Double => new TdsType(T.FltN, 8),
            MySqlDbType.Date or MySqlDbType.Newdate => TdsType.Date,
            MySqlDbType.DateTime or MySqlDbType.Timestamp => TdsType.DateTime,
            MySqlDbType.Time => new TdsType(T.TimeN, 0, 0, 7),
            MySqlDbType.TinyBlob or MySqlDbType.Blob or MySqlDbType.MediumBlob or MySqlDbType.LongBlob
                or MySqlDbType.Binary or MySqlDbType.VarBinary or MySqlDbType.Geometry => TdsType.VarBinary(size),
            _ => TdsType.NVarChar(size),
        };
    }
}
