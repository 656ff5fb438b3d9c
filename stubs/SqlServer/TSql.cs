// SQL Server stand-in (a TDS server that hands requests to MariaDB): the few T-SQL forms the web services send, in MariaDB's dialect.
using System.Text;

namespace SqlServerStandIn;

/// <summary>Rewrites T-SQL text for MariaDB: [name] quoting becomes backticks, the dbo. prefix goes,
/// EXEC[UTE] proc [args] becomes CALL proc(args), and 'a' + @X + 'b' becomes CONCAT('a', @X, 'b').
/// @NAME parameters stay as they are (MySqlConnector binds them by name).</summary>
static class TSql
{
    enum K { Space, Str, Ident, Word, Param, Num, Other }
    readonly record struct Tok(K Kind, string Text);

    public static string Translate(string sql)
    {
        var toks = Lex(sql);
        // dbo. prefix
        for (int i = toks.Count - 2; i >= 0; i--)
            if ((toks[i].Kind == K.Word || toks[i].Kind == K.Ident) && toks[i].Text.Trim('`').Equals("dbo", StringComparison.OrdinalIgnoreCase)
                && toks[i + 1].Text == "." && i + 2 < toks.Count && toks[i + 2].Kind is K.Word or K.Ident)
                toks.RemoveRange(i, 2);
        Concat(toks);
        var sb = new StringBuilder();
        foreach (var stmt in Split(toks)) sb.Append(Exec(stmt));
        return sb.ToString();
    }

    /// <summary>operand + operand [+ operand...] with a string literal among the operands becomes CONCAT(...).</summary>
    static void Concat(List<Tok> toks)
    {
        var sig = Enumerable.Range(0, toks.Count).Where(i => toks[i].Kind != K.Space).ToList();
        static bool Operand(Tok t) => t.Kind is K.Str or K.Param or K.Word or K.Ident or K.Num;
        for (int s = 1; s + 1 < sig.Count; s++)
        {
            if (toks[sig[s]].Text != "+" || !Operand(toks[sig[s - 1]]) || !Operand(toks[sig[s + 1]])) continue;
            int start = s - 1, end = s + 1;
            while (end + 2 < sig.Count && toks[sig[end + 1]].Text == "+" && Operand(toks[sig[end + 2]])) end += 2;
            var operands = Enumerable.Range(0, (end - start) / 2 + 1).Select(k => toks[sig[start + 2 * k]]).ToList();
            // Only chains that include a string literal become CONCAT. So @A + @B, with two string
            // parameters, stays as +, which MariaDB evaluates as numeric addition, unlike SQL
            // Server, which concatenates the strings.
            if (operands.Any(o => o.Kind == K.Str))
            {
                int first = sig[start], last = sig[end];
                toks.RemoveRange(first, last - first + 1);
                toks.Insert(first, new Tok(K.Other, "CONCAT(" + string.Join(", ", operands.Select(o => o.Text)) + ")"));
                sig = Enumerable.Range(0, toks.Count).Where(i => toks[i].Kind != K.Space).ToList();
                s = start;
            }
            else s = end - 1;
        }
    }

    static IEnumerable<List<Tok>> Split(List<Tok> toks)
    {
        var cur = new List<Tok>();
        foreach (var t in toks)
        {
            cur.Add(t);
            if (t.Text == ";") { yield return cur; cur = new List<Tok>(); }
        }
        if (cur.Count > 0) yield return cur;
    }

    /// <summary>EXEC[UTE] name [arg, ...] → CALL name(arg, ...); any other statement is joined unchanged.</summary>
    static string Exec(List<Tok> stmt)
    {
        var sig = stmt.Select((t, i) => (t, i)).Where(x => x.t.Kind != K.Space).ToList();
        if (sig.Count < 2 || sig[0].t.Kind != K.Word || !(sig[0].t.Text.Equals("EXEC", StringComparison.OrdinalIgnoreCase)
            || sig[0].t.Text.Equals("EXECUTE", StringComparison.OrdinalIgnoreCase)))
            return string.Concat(stmt.Select(t => t.Text));
        int i = sig[1].i + 1;
        string name = sig[1].t.Text;
        while (i + 1 < stmt.Count && stmt[i].Text == "." && stmt[i + 1].Kind is K.Word or K.Ident) { name += "." + stmt[i + 1].Text; i += 2; }
        var rest = stmt.Skip(i).ToList();
        bool semi = rest.Count > 0 && rest[^1].Text == ";";
        if (semi) rest.RemoveAt(rest.Count - 1);
        // Arguments are copied as written, so a named argument such as @p = 1 becomes a comparison
        // inside CALL, unlike SQL Server, which binds it to the parameter by name.
        return $"CALL {name}({string.Concat(rest.Select(t => t.Text)).Trim()})" + (semi ? ";" : "");
    }

    static List<Tok> Lex(string s)
    {
        var toks = new List<Tok>();
        int i = 0;
        while (i < s.Length)
        {
            char c = s[i];
            int start = i;
            if (char.IsWhiteSpace(c)) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; toks.Add(new(K.Space, s[start..i])); }
            else if (c == '-' && i + 1 < s.Length && s[i + 1] == '-') { while (i < s.Length && s[i] != '\n') i++; toks.Add(new(K.Space, " ")); }
            else if (c == '/' && i + 1 < s.Length && s[i + 1] == '*')
            {
                int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal);
                i = e < 0 ? s.Length : e + 2; toks.Add(new(K.Space, " "));
            }
            else if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < s.Length && s[i + 1] == '\''))
            {
                i = s.IndexOf('\'', i) + 1;
                while (i < s.Length) { if (s[i] == '\'') { if (i + 1 < s.Length && s[i + 1] == '\'') i += 2; else break; } else i++; }
                i = Math.Min(i + 1, s.Length);
                toks.Add(new(K.Str, s[start..i].Replace("\\", "\\\\")));
            }
            else if (c == '[' || c == '"' || c == '`')
            {
                char close = c == '[' ? ']' : c;
                var name = new StringBuilder();
                for (i++; i < s.Length; i++)
                {
                    if (s[i] == close) { if (i + 1 < s.Length && s[i + 1] == close) { name.Append(close); i++; } else { i++; break; } }
                    else name.Append(s[i]);
                }
                toks.Add(new(K.Ident, "`" + name.ToString().Replace("`", "``") + "`"));
            }
            else if (c == '@') { i++; while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] is '_' or '@' or '#' or '$')) i++; toks.Add(new(K.Param, s[start..i])); }
            else if (char.IsLetter(c) || c is '_' or '#') { while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] is '_' or '#' or '$')) i++; toks.Add(new(K.Word, s[start..i])); }
            else if (char.IsDigit(c)) { while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '.')) i++; toks.Add(new(K.Num, s[start..i])); }
            else { i++; toks.Add(new(K.Other, c.ToString())); }
        }
        return toks;
    }
}
