// SQL Server stand-in for tests/dev only -- NOT SQL Server. This file splits a T-SQL batch into statements
// (IF/ELSE, BEGIN/END, WHILE), rewrites each statement to PostgreSQL and runs it, writing the TDS tokens
// (result sets, row counts, errors) for it. Variables (DECLARE/SET/SELECT @v=, sp_executesql parameters)
// are kept here per batch and put into the SQL as safely quoted literals.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

namespace SqlServerStandIn;

enum K { Word, QId, Str, Num, Var, Op }

class Tok
{
    public readonly K K; public readonly string T; public readonly string U;
    public Tok(K k, string t) { K = k; T = t; U = k == K.Word || k == K.QId ? t.ToUpperInvariant() : t; }
    public override string ToString() => T;
}

static class Lexer
{
    static bool WordStart(char c) => char.IsLetter(c) || c == '_' || c == '#';
    static bool WordChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '#';

    public static List<Tok> Lex(string s)
    {
        var l = new List<Tok>();
        int i = 0, n = s.Length;
        while (i < n)
        {
            char c = s[i];
            if (char.IsWhiteSpace(c) || c == '\0') { i++; continue; }
            if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
            if (c == '/' && i + 1 < n && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal); i = e < 0 ? n : e + 2; continue; }
            if ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'' && (i == 0 || !WordChar(s[i - 1]))) { i++; c = '\''; }
            if (c == '\'' || c == '[' || c == '"')
            {
                char close = c == '[' ? ']' : c;
                var sb = new StringBuilder(); i++;
                while (i < n)
                {
                    if (s[i] == close) { if (i + 1 < n && s[i + 1] == close) { sb.Append(close); i += 2; continue; } i++; break; }
                    if (s[i] != '\0') sb.Append(s[i]);
                    i++;
                }
                l.Add(c == '\'' ? new Tok(K.Str, "'" + sb.ToString().Replace("'", "''") + "'") : new Tok(K.QId, sb.ToString()));
                continue;
            }
            if (c == '@')
            {
                int j = i + 1; while (j < n && s[j] == '@') j++;
                while (j < n && WordChar(s[j])) j++;
                l.Add(new Tok(K.Var, s[i..j])); i = j; continue;
            }
            if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X'))
            {
                int j = i + 2; while (j < n && Uri.IsHexDigit(s[j])) j++;
                l.Add(new Tok(K.Num, "'\\x" + s[(i + 2)..j] + "'::bytea")); i = j; continue;
            }
            if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
            {
                int j = i; while (j < n && (char.IsDigit(s[j]) || s[j] == '.')) j++;
                if (j < n && (s[j] == 'e' || s[j] == 'E') && j + 1 < n && (char.IsDigit(s[j + 1]) || ((s[j + 1] == '-' || s[j + 1] == '+') && j + 2 < n && char.IsDigit(s[j + 2]))))
                { j += 2; while (j < n && char.IsDigit(s[j])) j++; }
                l.Add(new Tok(K.Num, s[i..j])); i = j; continue;
            }
            if (WordStart(c))
            {
                int j = i; while (j < n && WordChar(s[j])) j++;
                l.Add(new Tok(K.Word, s[i..j])); i = j; continue;
            }
            string two = i + 1 < n ? s.Substring(i, 2) : "";
            if (two is "<>" or ">=" or "<=" or "!=" or "!<" or "!>" or "::" or "||") { l.Add(new Tok(K.Op, two)); i += 2; continue; }
            l.Add(new Tok(K.Op, c.ToString())); i++;
        }
        return l;
    }
}

abstract record Stmt;
record Simple(List<Tok> T) : Stmt;
record IfS(List<Tok> Cond, Stmt Then, Stmt Else) : Stmt;
record WhileS(List<Tok> Cond, Stmt Body) : Stmt;
record Block(List<Stmt> Body, bool Skip) : Stmt;

/// <summary>Splits a batch into statements the way SQL Server delimits them (';' or the next statement keyword).</summary>
class Parser
{
    static readonly HashSet<string> StmtStart = new() {
        "SELECT", "INSERT", "UPDATE", "DELETE", "CREATE", "ALTER", "DROP", "BEGIN", "SET", "DECLARE", "EXEC", "EXECUTE",
        "PRINT", "RETURN", "IF", "WHILE", "TRUNCATE", "COMMIT", "ROLLBACK", "USE", "GO", "RAISERROR", "SAVE", "BREAK", "CONTINUE", "GRANT" };
    readonly List<Tok> t; int i;
    public Parser(List<Tok> toks) { t = toks; }

    bool W(string u, int at = -1) { at = at < 0 ? i : at; return at < t.Count && t[at].K == K.Word && t[at].U == u; }
    bool Semi() => i < t.Count && t[i].K == K.Op && t[i].T == ";";

    public List<Stmt> ParseAll()
    {
        var l = new List<Stmt>();
        while (i < t.Count) { if (Semi() || W("GO")) { i++; continue; } l.Add(ParseStmt()); }
        return l;
    }

    Stmt ParseStmt()
    {
        while (Semi()) i++;
        if (i >= t.Count) return new Block(new(), false);
        if (W("IF") || W("WHILE"))
        {
            bool isIf = W("IF"); i++;
            var cond = new List<Tok>(); int depth = 0;
            while (i < t.Count)
            {
                var k = t[i];
                if (k.K == K.Op && k.T == "(") depth++;
                if (k.K == K.Op && k.T == ")") depth--;
                if (depth == 0 && k.K == K.Word && StmtStart.Contains(k.U)) break;
                cond.Add(k); i++;
            }
            var body = ParseStmt();
            if (!isIf) return new WhileS(cond, body);
            int save = i;
            while (Semi()) i++;
            if (W("ELSE")) { i++; return new IfS(cond, body, ParseStmt()); }
            i = save;
            return new IfS(cond, body, null);
        }
        if (W("BEGIN") && !(W("TRAN", i + 1) || W("TRANSACTION", i + 1) || W("DISTRIBUTED", i + 1)))
        {
            bool catchBlock = W("CATCH", i + 1);
            i++; if (W("TRY") || W("CATCH")) i++;
            var body = new List<Stmt>();
            while (i < t.Count && !W("END")) { if (Semi()) { i++; continue; } body.Add(ParseStmt()); }
            i++; if (W("TRY") || W("CATCH")) i++;
            return new Block(body, catchBlock);
        }
        return new Simple(ReadSimple());
    }

    List<Tok> ReadSimple()
    {
        var l = new List<Tok> { t[i] };
        string kw = t[i].U;
        int depth = 0, caseDepth = kw == "CASE" ? 1 : 0;
        bool seenSet = false, seenSelVals = false;
        i++;
        while (i < t.Count)
        {
            var k = t[i];
            if (k.K == K.Op)
            {
                if (k.T == "(") depth++;
                else if (k.T == ")") depth--;
                else if (k.T == ";" && depth <= 0) { i++; break; }
            }
            else if (k.K == K.Word && depth == 0)
            {
                string u = k.U, prev = l[^1].U;
                if (u == "CASE") caseDepth++;
                else if (u == "END") { if (caseDepth > 0) caseDepth--; else break; }
                else if (caseDepth == 0)
                {
                    if (u == "ELSE") break;
                    if (u == "VALUES") seenSelVals = true;
                    if (StmtStart.Contains(u))
                    {
                        bool part = u switch
                        {
                            "SELECT" => prev is "UNION" or "ALL" or "EXCEPT" or "INTERSECT" or "AS" || (kw is "INSERT" or "WITH" && !seenSelVals),
                            "SET" => (kw == "UPDATE" && !seenSet) || kw == "ALTER",
                            "INSERT" or "UPDATE" or "DELETE" => prev is "ON" or "FOR" or "AFTER" or "OF" or "," or "INSTEAD" || kw == "CREATE" || (kw == "WITH" && !seenSelVals),
                            "DROP" or "ALTER" => kw == "ALTER",
                            "EXEC" or "EXECUTE" => kw == "INSERT" && !seenSelVals,
                            _ => false
                        };
                        if (!part) break;
                        if (u == "SET") seenSet = true;
                        if (u == "SELECT" || u == "EXEC" || u == "EXECUTE") seenSelVals = true;
                    }
                }
            }
            l.Add(k); i++;
        }
        return l;
    }
}

class ReturnSignal : Exception { }

/// <summary>Rewrites one T-SQL statement (as tokens) to PostgreSQL text.</summary>
class Rewriter
{
    readonly Func<string, string> varRef;
    public Rewriter(Func<string, string> varRef) { this.varRef = varRef; }

    static readonly HashSet<string> PgReserved = new(StringComparer.OrdinalIgnoreCase) {
        "all", "analyse", "analyze", "and", "any", "array", "as", "asc", "asymmetric", "both", "case", "cast", "check", "collate",
        "column", "constraint", "create", "current_catalog", "current_date", "current_role", "current_time", "current_timestamp",
        "current_user", "default", "deferrable", "desc", "distinct", "do", "else", "end", "except", "false", "fetch", "for",
        "foreign", "from", "grant", "group", "having", "in", "initially", "intersect", "into", "lateral", "leading", "limit",
        "localtime", "localtimestamp", "not", "null", "offset", "on", "only", "or", "order", "placing", "primary", "references",
        "returning", "select", "session_user", "some", "symmetric", "table", "then", "to", "trailing", "true", "union", "unique",
        "user", "using", "variadic", "when", "where", "window", "with", "authorization", "binary", "collation", "concurrently",
        "cross", "current_schema", "freeze", "full", "ilike", "inner", "is", "isnull", "join", "left", "natural", "notnull",
        "outer", "overlaps", "right", "similar", "tablesample", "verbose", "value", "year", "month", "day", "hour", "minute", "second" };
    static readonly HashSet<string> Hints = new() {
        "NOLOCK", "READPAST", "UPDLOCK", "ROWLOCK", "HOLDLOCK", "READUNCOMMITTED", "READCOMMITTED", "TABLOCK", "TABLOCKX",
        "XLOCK", "PAGLOCK", "NOWAIT", "SERIALIZABLE", "REPEATABLEREAD" };

    public static string Ident(string name)
    {
        var l = name.ToLowerInvariant();
        return PgReserved.Contains(l) || !Regex.IsMatch(l, @"^[\p{L}_][\p{L}\p{N}_$]*$") ? "\"" + l.Replace("\"", "\"\"") + "\"" : l;
    }
    static string Unquote(string lit) => lit[1..^1].Replace("''", "'");

    static int Match(List<Tok> t, int open)
    {
        int d = 0;
        for (int j = open; j < t.Count; j++)
        {
            if (t[j].K != K.Op) continue;
            if (t[j].T == "(") d++;
            else if (t[j].T == ")" && --d == 0) return j;
        }
        throw new Exception("Incorrect syntax: unbalanced parentheses.");
    }

    static List<(int a, int b)> SplitTop(List<Tok> t, int a, int b)
    {
        var r = new List<(int, int)>(); int d = 0, s = a;
        for (int j = a; j < b; j++)
        {
            if (t[j].K != K.Op) continue;
            if (t[j].T == "(") d++; else if (t[j].T == ")") d--;
            else if (t[j].T == "," && d == 0) { r.Add((s, j)); s = j + 1; }
        }
        if (s < b) r.Add((s, b));
        return r;
    }

    public string Statement(List<Tok> t)
    {
        string k0 = t[0].U, k1 = t.Count > 1 ? t[1].U : "";
        if (k0 == "CREATE")
        {
            int j = 1;
            while (j < t.Count && t[j].U is "UNIQUE" or "CLUSTERED" or "NONCLUSTERED") j++;
            if (j < t.Count && t[j].U == "TABLE") return CreateTable(t, j);
            if (j < t.Count && t[j].U == "INDEX") return CreateIndex(t);
        }
        if (k0 == "ALTER" && k1 == "TABLE") return AlterTable(t);
        if (k0 == "INSERT" && k1 != "INTO") t.Insert(1, new Tok(K.Word, "INTO"));
        // DELETE TOP (n) [FROM] t WHERE ...: DELETE FROM t WHERE ctid IN (SELECT TOP (n) ctid FROM t WHERE ...)
        if (k0 == "DELETE" && k1 == "TOP" && t[2].T == "(")
        {
            int m = Match(t, 2), f = t[m + 1].U == "FROM" ? m + 2 : m + 1;
            var sel = new List<Tok> { t[0], new Tok(K.Word, "FROM"), t[f], new Tok(K.Word, "WHERE"), new Tok(K.Word, "ctid"), new Tok(K.Word, "IN"),
                new Tok(K.Op, "("), new Tok(K.Word, "SELECT") };
            sel.AddRange(t.GetRange(1, m));
            sel.Add(new Tok(K.Word, "ctid")); sel.Add(new Tok(K.Word, "FROM")); sel.AddRange(t.GetRange(f, t.Count - f)); sel.Add(new Tok(K.Op, ")"));
            t = sel; k1 = "FROM";
        }
        if (k0 == "DELETE" && k1 != "FROM") t.Insert(1, new Tok(K.Word, "FROM"));
        // common table expressions may refer to themselves; OPTION (MAXRECURSION n) has no PostgreSQL form
        if (k0 == "WITH" && k1 != "RECURSIVE") t.Insert(1, new Tok(K.Word, "RECURSIVE"));
        int opt = t.FindLastIndex(k => k.U == "OPTION");
        if (opt > 0 && opt + 1 < t.Count && t[opt + 1].T == "(" && t[^1].T == ")") t.RemoveRange(opt, t.Count - opt);
        return Expr(t, 0, t.Count);
    }

    public string Expr(List<Tok> t, int a, int b)
    {
        var o = new List<string>();
        var limits = new Dictionary<int, string>();
        var ord = new Dictionary<int, bool>();   // depth -> ORDER BY there, its item has ASC/DESC; a bare item ascends with NULL first
        int depth = 0;
        void EndItem(bool next) { if (ord.Remove(depth, out var dir)) { if (!dir) o.Add("NULLS FIRST"); if (next) ord[depth] = false; } }
        for (int i = a; i < b; i++)
        {
            var k = t[i]; string u = k.U, prev = i > a ? t[i - 1].U : "";
            bool call = i + 1 < b && t[i + 1].K == K.Op && t[i + 1].T == "(";
            switch (k.K)
            {
                case K.Op:
                    if (k.T == "(" && i + 1 < b && (Hints.Contains(t[i + 1].U) || (prev == "WITH" && t[i + 1].U == "INDEX")))
                    {   // table hints: WITH (NOLOCK), (NOLOCK)
                        i = Match(t, i);
                        if (o.Count > 0 && o[^1].Equals("WITH", StringComparison.OrdinalIgnoreCase)) o.RemoveAt(o.Count - 1);
                        continue;
                    }
                    if (k.T == "(") { depth++; o.Add("("); continue; }
                    if (k.T == ",") EndItem(true);
                    if (k.T == ")") { EndItem(false); if (limits.Remove(depth, out var lim)) o.Add("LIMIT " + lim); depth--; o.Add(")"); continue; }
                    o.Add(k.T == "!<" ? ">=" : k.T == "!>" ? "<=" : k.T);
                    continue;
                case K.Str: o.Add(prev == "AS" ? Ident(Unquote(k.T)) : k.T); continue;
                case K.Num: o.Add(k.T); continue;
                case K.Var: o.Add(varRef(k.T)); continue;
                case K.QId:
                    if (u == "DBO" && i + 1 < b && t[i + 1].T == ".") { i++; continue; }
                    o.Add(Ident(k.T)); continue;
            }
            if (u == "DBO" && i + 1 < b && t[i + 1].T == ".") { i++; continue; }
            if (u == "COLLATE") { i++; continue; }
            if (u == "TOP" && prev is "SELECT" or "DISTINCT" or "ALL")
            {
                int j = i + 1; string lv;
                if (t[j].T == "(") { int m = Match(t, j); lv = Expr(t, j + 1, m); j = m + 1; }
                else { lv = t[j].K == K.Var ? varRef(t[j].T) : t[j].T; j++; }
                if (j < b && t[j].U == "PERCENT") j++;
                if (j + 1 < b && t[j].U == "WITH" && t[j + 1].U == "TIES") j += 2;
                limits[depth] = lv; i = j - 1; continue;
            }
            if (u == "INTO" && i + 1 < b && t[i + 1].T.StartsWith('#') && t[a].U == "SELECT") { o.Add("INTO TEMP"); continue; }
            if (k.T.StartsWith('#')) { o.Add("\"" + k.T.ToLowerInvariant() + "\""); continue; }
            if (u == "CURRENT_TIMESTAMP") { o.Add("localtimestamp"); continue; }
            // SQL Server sorts NULL below every value
            if (u is "UNION" or "EXCEPT" or "INTERSECT" or "FOR" or "OPTION") EndItem(false);
            if (u == "BY" && prev == "ORDER") ord[depth] = false;
            if (u is "ASC" or "DESC" && ord.ContainsKey(depth)) ord[depth] = true;
            if (u == "DESC" && k.K == K.Word) { o.Add("DESC NULLS LAST"); continue; }
            if (u == "ASC" && k.K == K.Word) { o.Add("ASC NULLS FIRST"); continue; }
            if (call)
            {
                int j = Match(t, i + 1);
                switch (u)
                {
                    case "ISNULL": o.Add("tsql_isnull"); continue;
                    case "COUNT": o.Add("CAST(count(" + Expr(t, i + 2, j) + ") AS integer)"); i = j; continue;
                    case "COUNT_BIG": o.Add("count(" + Expr(t, i + 2, j) + ")"); i = j; continue;
                    case "DATEDIFF": case "DATEADD": case "DATEPART": case "DATENAME":
                        o.Add(u.ToLowerInvariant() + "('" + Unit(t[i + 2]) + "'"); depth++; i += 2; continue;
                    case "CONVERT": o.Add(Convert(t, i + 2, j)); i = j; continue;
                    case "CAST":
                        {
                            int asAt = -1, d = 0;
                            for (int x = i + 2; x < j; x++)
                            {
                                if (t[x].T == "(") d++; else if (t[x].T == ")") d--;
                                else if (d == 0 && t[x].K == K.Word && t[x].U == "AS") asAt = x;
                            }
                            if (asAt < 0) throw new Exception("Incorrect syntax near 'CAST'.");
                            o.Add("CAST(" + Expr(t, i + 2, asAt) + " AS " + MapType(t, asAt + 1, j, false) + ")"); i = j; continue;
                        }
                    case "CHAR": case "NCHAR": o.Add("chr"); continue;
                    case "SCOPE_IDENTITY": case "IDENT_CURRENT": o.Add("scope_identity()"); i = j; continue;
                }
            }
            o.Add(k.T);
        }
        EndItem(false);
        if (limits.Remove(0, out var l0)) o.Add("LIMIT " + l0);
        return string.Join(" ", o);
    }

    static string Unit(Tok k)
    {
        string s = (k.K == K.Str ? Unquote(k.T) : k.T).ToLowerInvariant();
        return s switch
        {
            "yy" or "yyyy" => "year", "qq" or "q" => "quarter", "mm" or "m" => "month", "dy" or "y" => "dayofyear",
            "dd" or "d" => "day", "wk" or "ww" => "week", "dw" or "w" => "weekday", "hh" => "hour", "mi" or "n" => "minute",
            "ss" or "s" => "second", "ms" => "millisecond", _ => s
        };
    }

    static bool IsStrType(string u) => u is "NVARCHAR" or "VARCHAR" or "NCHAR" or "CHAR" or "NTEXT" or "TEXT" or "SYSNAME";

    /// <summary>Maps a T-SQL type (tokens a..b, e.g. nvarchar ( 50 )) to PostgreSQL; ddl: for columns (strings become citext).</summary>
    string MapType(List<Tok> t, int a, int b, bool ddl)
    {
        string u = t[a].U;
        string args = a + 1 < b && t[a + 1].T == "(" ? string.Concat(t.GetRange(a + 2, Match(t, a + 1) - a - 2).Select(x => x.T)) : null;
        if (IsStrType(u) || u == "XML")
            return ddl ? "citext" : args != null && args.All(char.IsDigit) ? $"varchar({args})" : "text";
        return u switch
        {
            "INT" or "INTEGER" => "integer", "BIGINT" => "bigint", "SMALLINT" or "TINYINT" => "smallint", "BIT" => "boolean",
            "DATETIME" or "SMALLDATETIME" or "DATETIME2" => ddl ? "timestamp(3)" : "timestamp",
            "DATE" => "date", "TIME" => "time", "DATETIMEOFFSET" => "timestamptz",
            "MONEY" or "SMALLMONEY" => "numeric(19,4)",
            "DECIMAL" or "NUMERIC" => args != null ? $"numeric({args})" : "numeric(18,0)",
            "FLOAT" => "double precision", "REAL" => "real",
            "IMAGE" or "VARBINARY" or "BINARY" => "bytea", "UNIQUEIDENTIFIER" => "uuid",
            _ => Expr(t, a, b)
        };
    }

    static readonly Dictionary<int, string> DateStyles = new()
    {
        [101] = "MM/DD/YYYY", [102] = "YYYY.MM.DD", [103] = "DD/MM/YYYY", [104] = "DD.MM.YYYY", [105] = "DD-MM-YYYY",
        [8] = "HH24:MI:SS", [108] = "HH24:MI:SS", [24] = "HH24:MI:SS", [111] = "YYYY/MM/DD", [112] = "YYYYMMDD",
        [114] = "HH24:MI:SS:MS", [20] = "YYYY-MM-DD HH24:MI:SS", [120] = "YYYY-MM-DD HH24:MI:SS",
        [21] = "YYYY-MM-DD HH24:MI:SS.MS", [121] = "YYYY-MM-DD HH24:MI:SS.MS", [126] = "YYYY-MM-DD\"T\"HH24:MI:SS.MS", [23] = "YYYY-MM-DD",
    };

    string Convert(List<Tok> t, int a, int b)
    {
        var args = SplitTop(t, a, b);
        if (args.Count < 2) throw new Exception("Incorrect syntax near 'CONVERT'.");
        string type = MapType(t, args[0].a, args[0].b, false), expr = Expr(t, args[1].a, args[1].b);
        if (args.Count > 2 && IsStrType(t[args[0].a].U) && int.TryParse(Expr(t, args[2].a, args[2].b), out int style) && DateStyles.TryGetValue(style, out var fmt))
            return $"CAST(to_char(CAST({expr} AS timestamp), '{fmt}') AS {type})";
        return $"CAST({expr} AS {type})";
    }

    string CreateTable(List<Tok> t, int tableAt)
    {
        int p = tableAt + 1;
        while (p < t.Count && t[p].T != "(") p++;
        if (p >= t.Count) return Expr(t, 0, t.Count);
        int q = Match(t, p);
        bool temp = t[tableAt + 1].T.StartsWith('#');
        var defs = SplitTop(t, p + 1, q).Select(d => Def(t, d.a, d.b, false)).Where(x => x != null);
        return $"CREATE {(temp ? "TEMP " : "")}TABLE {Expr(t, tableAt + 1, p)} ({string.Join(", ", defs)})";
    }

    /// <summary>One column or table-constraint definition of CREATE TABLE / ALTER TABLE ADD.</summary>
    string Def(List<Tok> t, int a, int b, bool alter)
    {
        string u = t[a].U;
        if (u == "INDEX") return null;
        if (u is "CONSTRAINT" or "PRIMARY" or "UNIQUE" or "FOREIGN" or "CHECK")
        {
            for (int x = a; x < b - 1; x++)   // CONSTRAINT df DEFAULT v FOR col  (ALTER TABLE ... ADD)
                if (t[x].U == "DEFAULT" && alter)
                {
                    int f = b - 2; while (f > x && t[f].U != "FOR") f--;
                    if (f > x) return $"ALTER COLUMN {Expr(t, f + 1, b)} SET DEFAULT {Expr(t, x + 1, f)}";
                }
            var l = new List<Tok>();
            for (int x = a; x < b; x++)
            {
                string v = t[x].U;
                if (v is "CLUSTERED" or "NONCLUSTERED" or "ASC" or "DESC") continue;
                if (v == "WITH" && x + 1 < b && t[x + 1].T == "(") { x = Match(t, x + 1); continue; }
                if ((v == "ON" && x + 1 < b && t[x + 1].U is not ("DELETE" or "UPDATE")) || v == "TEXTIMAGE_ON") { x++; continue; }
                l.Add(t[x]);
            }
            return (alter ? "ADD " : "") + Expr(l, 0, l.Count);
        }
        if (a + 1 < b && t[a + 1].U == "AS") return null; // computed column: not supported, skipped
        string name = t[a].K == K.QId ? Ident(t[a].T) : t[a].T;
        int te = a + 2;
        if (te < b && t[te].T == "(") te = Match(t, te) + 1;
        string type = a + 1 < b ? MapType(t, a + 1, te, true) : "citext";
        var rest = new List<Tok>(); string ident = "";
        for (int x = te; x < b; x++)
        {
            string v = t[x].U;
            if (v == "IDENTITY")
            {
                ident = "GENERATED BY DEFAULT AS IDENTITY";
                if (x + 1 < b && t[x + 1].T == "(")
                {
                    int m = Match(t, x + 1); var ps = SplitTop(t, x + 2, m);
                    if (ps.Count == 2) ident += $" (START WITH {Expr(t, ps[0].a, ps[0].b)} INCREMENT BY {Expr(t, ps[1].a, ps[1].b)})";
                    x = m;
                }
                if (type.StartsWith("numeric")) type = "bigint";
                continue;
            }
            if (v is "CLUSTERED" or "NONCLUSTERED" or "ROWGUIDCOL" or "SPARSE" or "FILESTREAM") continue;
            if (v == "NOT" && x + 1 < b && t[x + 1].U == "FOR") { x += 2; continue; }
            if (v == "COLLATE") { x++; continue; }
            rest.Add(t[x]);
        }
        return $"{(alter ? "ADD COLUMN " : "")}{name} {type} {ident} {Expr(rest, 0, rest.Count)}".TrimEnd();
    }

    string AlterTable(List<Tok> t)
    {
        int n = 2;
        while (n < t.Count && t[n].U is not ("ADD" or "ALTER" or "DROP" or "WITH" or "NOCHECK" or "CHECK")) n++;
        string table = Expr(t, 2, n);
        while (n < t.Count && t[n].U is "WITH" or "NOCHECK" or "CHECK") n++;
        if (n < t.Count && t[n].U == "ADD")
            return $"ALTER TABLE {table} " + string.Join(", ", SplitTop(t, n + 1, t.Count).Select(d => Def(t, d.a, d.b, true)).Where(x => x != null));
        if (n + 2 < t.Count && t[n].U == "ALTER" && t[n + 1].U == "COLUMN")
        {
            string col = t[n + 2].K == K.QId ? Ident(t[n + 2].T) : t[n + 2].T;
            int te = n + 4;
            if (te < t.Count && t[te].T == "(") te = Match(t, te) + 1;
            string type = MapType(t, n + 3, te, true);
            string sql = $"ALTER TABLE {table} ALTER COLUMN {col} TYPE {type} USING {col}::{type}";
            if (te + 1 < t.Count && t[te].U == "NOT" && t[te + 1].U == "NULL") sql += $", ALTER COLUMN {col} SET NOT NULL";
            else if (te < t.Count && t[te].U == "NULL") sql += $", ALTER COLUMN {col} DROP NOT NULL";
            return sql;
        }
        return Expr(t, 0, t.Count);
    }

    string CreateIndex(List<Tok> t)
    {
        var l = new List<Tok>(); int on = -1;
        for (int x = 0; x < t.Count; x++)
        {
            if (t[x].U is "CLUSTERED" or "NONCLUSTERED") continue;
            if (t[x].U == "ON" && on < 0) on = x;
            l.Add(t[x]);
            if (on >= 0 && t[x].T == "(") { int m = Match(t, x); l.AddRange(t.GetRange(x + 1, m - x)); x = m;
                if (x + 1 < t.Count && t[x + 1].U == "INCLUDE") { int m2 = Match(t, x + 2); l.AddRange(t.GetRange(x + 1, m2 - x)); }
                break; }
        }
        return Expr(l, 0, l.Count);
    }
}

/// <summary>Runs a batch: statement by statement, each failure answered with an ERROR token, the rest still run.</summary>
class Executor
{
    readonly Session s; readonly TokenWriter w; readonly bool proc;
    readonly Dictionary<string, object> vars;
    readonly Rewriter rw;
    public int Errors;
    byte DoneTok => proc ? (byte)0xFF : (byte)0xFD;

    public Executor(Session s, TokenWriter w, bool proc, Dictionary<string, object> vars)
    {
        this.s = s; this.w = w; this.proc = proc; this.vars = vars;
        rw = new Rewriter(VarRef);
    }

    public void RunBatch(string sql)
    {
        if (Session.LogOn) Console.WriteLine("tsql> " + sql.Trim());
        try
        {
            foreach (var st in new Parser(Lexer.Lex(sql)).ParseAll()) Exec(st);
        }
        catch (ReturnSignal) { }
        catch (Exception e) { Fail(e.Message); }
        if (!proc) w.Done(0xFD, 0, 0, 0);
    }

    void Exec(Stmt st)
    {
        if (s.Cancelled) throw new ReturnSignal();
        switch (st)
        {
            case Block b: if (!b.Skip) foreach (var x in b.Body) Exec(x); break;
            case IfS f: { var c = Cond(f.Cond); if (c == true) Exec(f.Then); else if (c == false && f.Else != null) Exec(f.Else); break; }
            case WhileS wh: for (int n = 0; n < 100000 && Cond(wh.Cond) == true; n++) Exec(wh.Body); break;
            case Simple sm: try { ExecSimple(sm.T); } catch (ReturnSignal) { throw; } catch (Exception e) { Fail(e); } break;
        }
    }

    bool? Cond(List<Tok> cond)
    {
        try { return Equals(Scalar("SELECT CASE WHEN " + rw.Expr(cond, 0, cond.Count) + " THEN 1 ELSE 0 END"), 1); }
        catch (Exception e) { Fail(e); return null; }
    }

    void Fail(Exception e)
    {
        if (e is PostgresException pe)
            Fail($"{pe.MessageText}{(pe.Detail != null ? " (" + pe.Detail + ")" : "")} [PostgreSQL {pe.SqlState} via SQL Server stand-in]",
                pe.SqlState == "23505" ? 2627 : pe.SqlState == "42P01" ? 208 : pe.SqlState == "42703" ? 207 : 50000);
        else Fail(e.Message);
    }
    void Fail(string msg, int number = 50000)
    {
        Errors++;
        Console.WriteLine("  error: " + msg);
        w.Error(msg, number);
        w.Done(DoneTok, TokenWriter.More | TokenWriter.Err, 0, 0);
    }

    string VarRef(string name)
    {
        switch (name.ToUpperInvariant())
        {
            case "@@IDENTITY": return "scope_identity()";
            case "@@ROWCOUNT": return s.RowCount.ToString();
            case "@@ERROR": return "0";
            case "@@TRANCOUNT": return s.Tx != null ? "1" : "0";
            case "@@SPID": return "pg_backend_pid()";
            case "@@VERSION": return "'Microsoft SQL Server stand-in (PostgreSQL)'";
        }
        if (!vars.TryGetValue(name, out var v)) throw new Exception($"Must declare the scalar variable \"{name}\".");
        return Literal(v);
    }

    static string Literal(object v) => v switch
    {
        null or DBNull => "NULL",
        string str => "'" + str.Replace("\0", "").Replace("'", "''") + "'",
        bool b => b ? "true" : "false",
        DateTime d => "'" + d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'",
        Guid g => "'" + g + "'",
        byte[] bytes => "'\\x" + System.Convert.ToHexString(bytes) + "'::bytea",
        TimeSpan ts => "'" + ts + "'",
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture) is var x && x.StartsWith('-') ? "(" + x + ")" : x,
        _ => "'" + v.ToString().Replace("'", "''") + "'"
    };

    object Scalar(string sql) => Pg(sql, rd => rd.Read() && !rd.IsDBNull(0) ? rd.GetValue(0) : null);

    T Pg<T>(string sql, Func<NpgsqlDataReader, T> f)
    {
        if (Session.LogOn) Console.WriteLine("  pg> " + sql);
        using var cmd = new NpgsqlCommand(sql, s.Pg, s.Tx) { CommandTimeout = 300 };
        var tx = s.Tx;
        tx?.Save("standin_sp");
        try
        {
            T r;
            s.Current = cmd;
            if (s.Cancelled) throw new ReturnSignal();
            using (var rd = cmd.ExecuteReader()) r = f(rd);
            tx?.Release("standin_sp");
            s.Current = null;
            return r;
        }
        catch
        {
            s.Current = null;
            if (tx != null) try { tx.Rollback("standin_sp"); } catch { }
            throw;
        }
    }

    void ExecSimple(List<Tok> t)
    {
        string k0 = t[0].U;
        switch (k0)
        {
            case "DECLARE": Declare(t); return;
            case "SET":
                if (t.Count > 2 && t[1].K == K.Var && t[2].T == "=") vars[t[1].T] = Scalar("SELECT " + rw.Expr(t, 3, t.Count));
                return; // SET NOCOUNT / ANSI_NULLS / ... : nothing to do
            case "PRINT": case "USE": case "SAVE": case "GRANT": return;
            case "BEGIN": s.Begin(); return;
            case "COMMIT": s.Commit(); return;
            case "ROLLBACK": s.Rollback(); return;
            case "RETURN": throw new ReturnSignal();
            case "RAISERROR": Fail(t.Count > 2 && t[2].K == K.Str ? t[2].T[1..^1].Replace("''", "'") : "RAISERROR"); return;
            case "EXEC": case "EXECUTE": throw new Exception("EXEC of stored procedures is not supported by the SQL Server stand-in.");
            case "END": case "ELSE": throw new Exception($"Incorrect syntax near the keyword '{t[0].T}'.");
        }
        EmptyStrings(t);
        // UPDATE t SET @v = expr, col = @v ... : the variables take their values from the row first
        // (one-row updates, as the code sends them), then the update runs with them.
        if (k0 == "UPDATE")
        {
            int set = -1, end = t.Count, d = 0;
            for (int i = 1; i < t.Count; i++)
            {
                if (t[i].T == "(") d++; else if (t[i].T == ")") d--;
                if (d != 0 || t[i].K != K.Word) continue;
                if (set < 0 && t[i].U == "SET") set = i;
                else if (set >= 0 && t[i].U is "WHERE" or "FROM") { end = i; break; }
            }
            for (int i = set + 1; set > 0 && i < end; )
            {
                int j = i; d = 0;
                while (j < end && !(d == 0 && t[j].T == ",")) { if (t[j].T == "(") d++; else if (t[j].T == ")") d--; j++; }
                if (t[i].K == K.Var && !t[i].T.StartsWith("@@") && i + 1 < j && t[i + 1].T == "=")
                {
                    var q = new List<Tok> { new Tok(K.Word, "SELECT") };
                    q.AddRange(t.GetRange(i + 2, j - i - 2));
                    q.Add(new Tok(K.Word, "FROM")); q.AddRange(t.GetRange(1, set - 1)); q.AddRange(t.GetRange(end, t.Count - end));
                    vars[t[i].T] = Scalar(rw.Statement(q));
                    int cut = j < end ? j + 1 : j;
                    if (j == end && t[i - 1].T == ",") { i--; }
                    t.RemoveRange(i, cut - i); end -= cut - i;
                    continue;
                }
                i = j + 1;
            }
            if (set > 0 && end == set + 1) { w.Done(DoneTok, (ushort)(TokenWriter.More | TokenWriter.Count), 0xC5, 1); return; }
        }
        // SELECT @a = x, @b = y FROM ... : assignment select
        var assign = new List<string>();
        if (k0 == "SELECT")
        {
            int d = 0;
            for (int i = 1; i < t.Count; i++)
            {
                if (t[i].T == "(") d++; else if (t[i].T == ")") d--;
                if (d == 0 && t[i].K == K.Word && t[i].U is "FROM" or "WHERE" or "UNION" or "ORDER" or "GROUP" or "INTO") break;
                bool itemStart = i == 1 || (t[i - 1].T == "," && d == 0) || (i >= 2 && t[i - 2].U == "TOP");
                if (d == 0 && itemStart && t[i].K == K.Var && !t[i].T.StartsWith("@@") && i + 1 < t.Count && t[i + 1].T == "=")
                { assign.Add(t[i].T); t.RemoveRange(i, 2); i--; }
            }
        }
        string sql = rw.Statement(t);
        Pg(sql, rd =>
        {
            bool any = false;
            do
            {
                if (rd.FieldCount == 0) continue;
                any = true;
                if (assign.Count > 0) { object[] last = null; while (rd.Read()) { last = new object[rd.FieldCount]; rd.GetValues(last); } 
                    if (last != null) for (int i = 0; i < assign.Count && i < last.Length; i++) vars[assign[i]] = last[i] is DBNull ? null : last[i];
                    continue; }
                s.RowCount = SendResult(rd);
            } while (rd.NextResult());
            if (!any)
            {
                int n = rd.RecordsAffected;
                ushort cmd = k0 switch { "INSERT" => 0xC3, "UPDATE" => 0xC5, "DELETE" => 0xC4, _ => 0 };
                s.RowCount = Math.Max(n, 0);
                w.Done(DoneTok, (ushort)(TokenWriter.More | (cmd != 0 ? TokenWriter.Count : 0)), cmd, Math.Max(n, 0));
            }
            return 0;
        });
    }

    // SQL Server reads '' as 0 in a number column and as 1900-01-01 in a datetime column; PostgreSQL refuses
    // it. For INSERT ... (cols) VALUES (...), UPDATE ... SET col = '' and col <op> '' in any statement the empty
    // strings are turned into those values by the column's type (in the tables the statement names).
    void EmptyStrings(List<Tok> t)
    {
        bool Empty(Tok k) => k.K == K.Str && k.T == "''" || k.K == K.Var && vars.TryGetValue(k.T, out var v) && v is string sv && sv == "";
        if (!t.Exists(Empty)) return;
        var cols = new List<(string col, int at)>();
        string table = null;
        int Close(int i) { int d = 0; for (; i < t.Count; i++) { if (t[i].T == "(") d++; else if (t[i].T == ")" && --d == 0) return i; } return t.Count; }
        List<(int a, int b)> Items(int open, int close)
        {
            var r = new List<(int, int)>(); int d = 0, a = open + 1;
            for (int i = open + 1; i < close; i++)
            {
                if (t[i].T == "(") d++; else if (t[i].T == ")") d--;
                else if (t[i].T == "," && d == 0) { r.Add((a, i)); a = i + 1; }
            }
            r.Add((a, close)); return r;
        }
        if (t[0].U == "INSERT")
        {
            int open = t.FindIndex(k => k.T == "("), vi = t.FindIndex(k => k.U == "VALUES");
            if (open < 2 || vi < open || t[open - 1].U == "VALUES") return;
            table = t[open - 1].T;
            var names = Items(open, Close(open)); int vo = vi + 1;
            if (vo >= t.Count || t[vo].T != "(") return;
            var vals = Items(vo, Close(vo));
            for (int i = 0; i < names.Count && i < vals.Count; i++)
                if (vals[i].b - vals[i].a == 1 && Empty(t[vals[i].a])) cols.Add((t[names[i].a].T, vals[i].a));
        }
        else if (t[0].U == "UPDATE")
        {
            table = t[1].T;
            for (int i = 3; i + 2 < t.Count; i++)
                if (t[i + 1].T == "=" && Empty(t[i + 2]) && (t[i - 1].U == "SET" || t[i - 1].T == ",") && (i + 3 == t.Count || t[i + 3].T == "," || t[i + 3].K == K.Word))
                    cols.Add((t[i].T, i + 2));
        }
        var tables = new List<string> { table };
        for (int i = 1; i + 2 < t.Count; i++)
        {
            if (t[i - 1].U is "FROM" or "JOIN" && t[i].K is K.Word or K.QId) tables.Add(t[i].T);
            if (t[i + 1].T is "=" or "<>" or "!=" or ">" or "<" or ">=" or "<=" && Empty(t[i + 2]) && t[i].K is K.Word or K.QId) cols.Add((t[i].T, i + 2));
        }
        if (cols.Count == 0) return;
        string Name(string n) => (n ?? "").Trim('[', ']', '"').Split('.')[^1].ToLowerInvariant().Replace("'", "");
        var types = Pg("SELECT column_name::text, data_type::text FROM information_schema.columns WHERE table_schema = 'public' AND table_name IN ('" + string.Join("','", tables.Select(Name)) + "')",
            rd => { var m = new Dictionary<string, string>(); while (rd.Read()) m[rd.GetString(0)] = rd.GetString(1); return m; });
        foreach (var (col, at) in cols)
            if (types.TryGetValue(Name(col), out var type))
            {
                if (type is "integer" or "smallint" or "bigint" or "numeric" or "real" or "double precision" or "boolean") t[at] = new Tok(K.Num, "0");
                else if (type.StartsWith("timestamp") || type == "date") t[at] = new Tok(K.Str, "'1900-01-01'");
            }
    }

    void Declare(List<Tok> t)
    {
        int i = 1;
        while (i < t.Count)
        {
            string name = t[i].T; i++;
            if (i < t.Count && t[i].U == "AS") i++;
            if (i < t.Count && t[i].U == "TABLE") throw new Exception("table variables are not supported by the SQL Server stand-in");
            int d = 0; object val = null;
            while (i < t.Count && !(d == 0 && (t[i].T == "=" || t[i].T == ","))) { if (t[i].T == "(") d++; else if (t[i].T == ")") d--; i++; }
            if (i < t.Count && t[i].T == "=")
            {
                int a = ++i;
                while (i < t.Count && !(d == 0 && t[i].T == ",")) { if (t[i].T == "(") d++; else if (t[i].T == ")") d--; i++; }
                val = Scalar("SELECT " + rw.Expr(t, a, i));
            }
            vars[name] = val;
            if (i < t.Count && t[i].T == ",") i++;
        }
    }

    int SendResult(NpgsqlDataReader rd)
    {
        int n = rd.FieldCount;
        var rows = new List<object[]>();
        while (rd.Read())
        {
            var v = new object[n];
            for (int i = 0; i < n; i++)
            {
                if (rd.IsDBNull(i)) continue;
                var x = rd.GetValue(i);
                v[i] = x is DateTime dt && dt.Kind == DateTimeKind.Utc ? dt.ToLocalTime() : x;
            }
            rows.Add(v);
        }
        var cols = new TokenWriter.Col[n];
        for (int i = 0; i < n; i++)
        {
            var ft = rd.GetFieldType(i);
            string name = rd.GetName(i) == "?column?" ? "" : rd.GetName(i);
            var ct = ft == typeof(int) ? TokenWriter.CT.Int4 : ft == typeof(long) ? TokenWriter.CT.Int8
                : ft == typeof(short) || ft == typeof(byte) ? TokenWriter.CT.Int2 : ft == typeof(bool) ? TokenWriter.CT.Bit
                : ft == typeof(decimal) ? TokenWriter.CT.Decimal : ft == typeof(double) ? TokenWriter.CT.Float8
                : ft == typeof(float) ? TokenWriter.CT.Float4 : ft == typeof(DateTime) ? TokenWriter.CT.DateTime
                : ft == typeof(Guid) ? TokenWriter.CT.Guid : ft == typeof(byte[]) ? TokenWriter.CT.VarBinary : TokenWriter.CT.NVarChar;
            byte scale = 0;
            if (ct == TokenWriter.CT.Decimal)
                foreach (var r in rows) if (r[i] is decimal m) scale = Math.Max(scale, (byte)((decimal.GetBits(m)[3] >> 16) & 0xFF));
            cols[i] = new TokenWriter.Col(name, ct, Math.Min(scale, (byte)20));
        }
        w.ColMetadata(cols);
        foreach (var r in rows) w.Row(cols, r);
        w.Done(DoneTok, TokenWriter.More | TokenWriter.Count, 0xC1, rows.Count);
        return rows.Count;
    }
}
