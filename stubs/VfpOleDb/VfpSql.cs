// Stands in for the SQL engine of the Visual FoxPro OLE DB provider (vfpoledb): turns the FoxPro SQL
// the code sends into SQLite SQL (tables, date and logical literals, FoxPro operators and functions).
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace System.Data.OleDb
{
    internal enum VfpTokKind { Word, Number, String, Date, Bool, Param, Op, End }

    internal sealed class VfpTok
    {
        public VfpTokKind Kind;
        public string Text;       // words: as written; strings/dates: the inner text
        public bool Quoted;       // [name]
        public int Start, End;    // position in the statement
        public string Upper { get { return Text.ToUpperInvariant(); } }
        public bool Is(string op) { return (Kind == VfpTokKind.Op || (Kind == VfpTokKind.Word && !Quoted)) && string.Equals(Text, op, StringComparison.OrdinalIgnoreCase); }
    }

    internal sealed class VfpTableRef
    {
        public string Name;       // as written in the statement
        public string Path;       // the file
        public string SqlName;    // table name in SQLite
        public VfpDbf Schema;     // fields (records only when loaded)
        public bool Target;       // written by the statement
    }

    internal sealed class VfpExpr
    {
        public string Sql;
        public char Type = '?';   // FoxPro type of the value, '?' when not known
        public string Column;     // plain column reference
        public bool EmptyDate;
        public int Dec = -1;      // decimals of a numeric value, -1 when not known
        public VfpField Field;
        public VfpExpr(string sql, char type) { Sql = sql; Type = type; }
        public VfpExpr(string sql, char type, int dec) { Sql = sql; Type = type; Dec = dec; }
    }

    internal static class VfpLexer
    {
        public static List<VfpTok> Lex(string s)
        {
            List<VfpTok> toks = new List<VfpTok>();
            int i = 0;
            while (true)
            {
                while (i < s.Length && (char.IsWhiteSpace(s[i]) || (s[i] == ';' && RestOfLineBlank(s, i + 1)))) i++;
                if (i >= s.Length) break;
                int st = i;
                char c = s[i];
                VfpTok t = new VfpTok { Start = st };
                if (c == '\'' || c == '"')
                {
                    StringBuilder sb = new StringBuilder();
                    i++;
                    while (i < s.Length)
                    {
                        if (s[i] == c)
                        {
                            if (c == '\'' && i + 1 < s.Length && s[i + 1] == '\'') { sb.Append('\''); i += 2; continue; }
                            break;
                        }
                        sb.Append(s[i++]);
                    }
                    i++;
                    t.Kind = VfpTokKind.String; t.Text = sb.ToString();
                }
                else if (c == '[')
                {
                    int e = s.IndexOf(']', i);
                    if (e < 0) e = s.Length;
                    t.Kind = VfpTokKind.Word; t.Quoted = true; t.Text = s.Substring(i + 1, e - i - 1);
                    i = e + 1;
                }
                else if (c == '{')
                {
                    int e = s.IndexOf('}', i);
                    if (e < 0) e = s.Length;
                    t.Kind = VfpTokKind.Date; t.Text = s.Substring(i + 1, e - i - 1).Trim();
                    i = e + 1;
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < s.Length && char.IsDigit(s[i + 1])))
                {
                    while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if (i < s.Length && (s[i] == 'e' || s[i] == 'E') && i + 1 < s.Length && (char.IsDigit(s[i + 1]) || ((s[i + 1] == '-' || s[i + 1] == '+') && i + 2 < s.Length && char.IsDigit(s[i + 2]))))
                    {
                        i += 2;
                        while (i < s.Length && char.IsDigit(s[i])) i++;
                    }
                    t.Kind = VfpTokKind.Number; t.Text = s.Substring(st, i - st);
                }
                else if (c == '.' && DotWord(s, i) != null)
                {
                    string w = DotWord(s, i);
                    i += w.Length + 2;
                    string u = w.ToUpperInvariant();
                    if (u == "T" || u == "Y") { t.Kind = VfpTokKind.Bool; t.Text = "1"; }
                    else if (u == "F" || u == "N") { t.Kind = VfpTokKind.Bool; t.Text = "0"; }
                    else { t.Kind = VfpTokKind.Word; t.Text = u; }
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_')) i++;
                    t.Kind = VfpTokKind.Word; t.Text = s.Substring(st, i - st);
                }
                else if (c == '?')
                {
                    i++;
                    t.Kind = VfpTokKind.Param; t.Text = "?";
                }
                else if ((c == '@' || c == ':') && i + 1 < s.Length && (char.IsLetter(s[i + 1]) || s[i + 1] == '_'))
                {
                    i++;
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_')) i++;
                    t.Kind = VfpTokKind.Param; t.Text = s.Substring(st, i - st);
                }
                else
                {
                    string two = i + 1 < s.Length ? s.Substring(i, 2) : "";
                    if (two == "==" || two == "!=" || two == "<>" || two == "<=" || two == ">=" || two == "**" || two == "||")
                    {
                        t.Text = two; i += 2;
                    }
                    else { t.Text = c.ToString(); i++; }
                    t.Kind = VfpTokKind.Op;
                }
                t.End = i;
                toks.Add(t);
            }
            toks.Add(new VfpTok { Kind = VfpTokKind.End, Text = "", Start = s.Length, End = s.Length });
            return toks;
        }

        static bool RestOfLineBlank(string s, int i)
        {
            while (i < s.Length && s[i] != '\n' && s[i] != '\r')
            {
                if (!char.IsWhiteSpace(s[i])) return false;
                i++;
            }
            return i < s.Length;
        }

        static string DotWord(string s, int i)
        {
            foreach (string w in new[] { "T", "F", "Y", "N", "AND", "OR", "NOT", "NULL" })
                if (i + w.Length + 1 < s.Length && string.Compare(s, i + 1, w, 0, w.Length, StringComparison.OrdinalIgnoreCase) == 0 && s[i + w.Length + 1] == '.')
                    return s.Substring(i + 1, w.Length);
            return null;
        }
    }

    /// <summary>
    /// Translates one FoxPro SQL statement (SELECT, INSERT, UPDATE, DELETE) into SQLite SQL. The first
    /// pass (no schemas) only collects the tables; the second one knows their fields, which tells
    /// string concatenation from addition and gives the result columns their FoxPro types.
    /// </summary>
    internal sealed class VfpSql
    {
        static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "FROM", "WHERE", "GROUP", "ORDER", "BY", "HAVING", "UNION", "JOIN", "INNER", "LEFT", "RIGHT",
            "FULL", "OUTER", "CROSS", "ON", "AS", "SET", "VALUES", "INTO", "ASC", "DESC", "TOP", "DISTINCT", "INSERT",
            "UPDATE", "DELETE", "PERCENT", "NOFILTER", "READWRITE", "LIMIT", "EXCEPT", "INTERSECT"
        };

        readonly List<VfpTok> t;
        int p;
        public readonly List<VfpTableRef> Tables;
        readonly Dictionary<string, VfpTableRef> aliases = new Dictionary<string, VfpTableRef>(StringComparer.OrdinalIgnoreCase);
        readonly string folder;
        public int ParamCount;
        public readonly List<int> ParamOrder = new List<int>();
        public readonly Dictionary<string, char> ColumnTypes = new Dictionary<string, char>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, int> ColumnDecimals = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        public string Kind;              // SELECT INSERT UPDATE DELETE
        public VfpTableRef Target;
        public bool InsertValuesOnly = true;
        readonly string collation;
        public string FirstAlias { get { return firstAlias; } set { firstAlias = value; } }
        string firstAlias;

        public VfpSql(string sql, string folder, List<VfpTableRef> known, string collation)
        {
            t = VfpLexer.Lex(sql);
            this.folder = folder;
            this.collation = collation;
            Tables = known ?? new List<VfpTableRef>();
        }

        VfpTok Peek(int k = 0) { return t[Math.Min(p + k, t.Count - 1)]; }
        VfpTok Next() { return t[Math.Min(p++, t.Count - 1)]; }

        static OleDbException Error(string msg) { return new OleDbException(msg); }

        bool IsKeyword(VfpTok k)
        {
            if (k.Kind != VfpTokKind.Word || k.Quoted || !Keywords.Contains(k.Text)) return false;
            // LEFT( and RIGHT( are functions
            if (k.Is("LEFT") || k.Is("RIGHT"))
            {
                int idx = t.IndexOf(k);
                if (idx >= 0 && idx + 1 < t.Count && t[idx + 1].Is("(")) return false;
            }
            return true;
        }

        public string Translate()
        {
            string sql = Statement(false);
            if (Peek().Kind != VfpTokKind.End && !Peek().Is(";"))
                throw Error("Syntax error near '" + Peek().Text + "'.");
            return sql;
        }

        // ---------------------------------------------------------------- statements

        string Statement(bool sub)
        {
            // FoxPro takes the clauses of a SELECT in any order; SQLite wants them in this one
            string[] order = { "HEAD", "FROM", "WHERE", "GROUP", "HAVING", "ORDER" };
            Dictionary<string, StringBuilder> parts = new Dictionary<string, StringBuilder>();
            foreach (string b in order) parts[b] = new StringBuilder();
            StringBuilder done = new StringBuilder();
            StringBuilder o = parts["HEAD"];
            string clause = "";
            int item = 0;
            bool colList = false, firstTuple = true;
            int valuesAt = -1, valueCount = 0;
            string top = null;
            int depth = 0;
            bool first = true;
            while (true)
            {
                VfpTok k = Peek();
                if (k.Kind == VfpTokKind.End || k.Is(";")) break;
                if (k.Is(")"))
                {
                    if (depth == 0 && sub) break;
                    depth--; o.Append(") "); p++;
                    if (clause == "VALUES" && depth == 0) firstTuple = false;
                    continue;
                }
                if (first && !sub && k.Kind == VfpTokKind.Word) Kind = k.Upper;
                first = false;
                if (IsKeyword(k))
                {
                    string K = k.Upper;
                    p++;
                    switch (K)
                    {
                        case "SELECT":
                            o.Append("SELECT ");
                            clause = "SELECT"; item = 0;
                            if (Peek().Is("DISTINCT") || Peek().Is("ALL")) o.Append(Next().Upper + " ");
                            if (Peek().Is("TOP"))
                            {
                                p++;
                                top = Next().Text;
                                if (Peek().Is("PERCENT")) p++;
                            }
                            if (Peek().Is("DISTINCT")) o.Append(Next().Upper + " ");
                            if (Kind == "INSERT") InsertValuesOnly = false;
                            continue;
                        case "FROM":
                            o = parts["FROM"];
                            o.Append("FROM ");
                            clause = "FROM";
                            if (Kind == "DELETE" && !sub && Target == null) { o.Append(TableRef(true, false)); }
                            else o.Append(TableRef(Kind == "UPDATE" && !sub ? false : false, true));
                            continue;
                        case "JOIN":
                            o.Append("JOIN ");
                            o.Append(TableRef(false, true));
                            clause = "JOIN";
                            continue;
                        case "INTO":
                            if (Kind == "INSERT" && !sub)
                            {
                                o.Append("INTO ");
                                o.Append(TableRef(true, false));
                                clause = "COLS";
                                continue;
                            }
                            throw Error("SELECT ... INTO is not supported by this provider.");
                        case "UPDATE":
                            o.Append("UPDATE ");
                            if (!sub) o.Append(TableRef(true, false));
                            continue;
                        case "DELETE":
                            o.Append("DELETE ");
                            if (!Peek().Is("FROM"))
                            {
                                // DELETE alias FROM table ...: SQLite has one target
                                p++;
                            }
                            continue;
                        case "GROUP":
                        case "ORDER":
                            o = parts[K];
                            o.Append(K + " ");
                            if (Peek().Is("BY")) o.Append(Next().Upper + " ");
                            clause = "ORDER";
                            continue;
                        case "WHERE":
                        case "HAVING":
                            o = parts[K];
                            o.Append(K + " ");
                            clause = K;
                            continue;
                        case "UNION":
                        case "EXCEPT":
                        case "INTERSECT":
                            foreach (string b in order) { done.Append(parts[b]); parts[b].Clear(); }
                            o = parts["HEAD"];
                            done.Append(K + " ");
                            if (Peek().Is("ALL")) done.Append(Next().Upper + " ");
                            clause = "";
                            continue;
                        case "ON":
                        case "SET":
                        case "VALUES":
                            if (K == "VALUES" && Kind == "INSERT" && !sub) valuesAt = o.Length;
                            o.Append(K + " ");
                            clause = K;
                            continue;
                        case "AS":
                            o.Append("AS ").Append(Ident(Next().Text)).Append(' ');
                            continue;
                        case "TOP":
                            top = Next().Text;
                            continue;
                        default:
                            o.Append(K + " ");
                            continue;
                    }
                }
                if (k.Is(","))
                {
                    p++;
                    o.Append(", ");
                    if (clause == "FROM") o.Append(TableRef(false, true));
                    else if (clause == "SELECT") item++;
                    continue;
                }
                if (k.Is("(") && (clause == "COLS" || clause == "VALUES"))
                {
                    if (clause == "COLS") colList = true;
                    p++; depth++; o.Append('(');
                    continue;
                }
                if (clause == "SELECT" && k.Is("*"))
                {
                    p++; o.Append("* ");
                    continue;
                }
                if (clause == "COLS" && k.Kind == VfpTokKind.Word)
                {
                    p++; o.Append(Ident(k.Text)).Append(' ');
                    continue;
                }
                if (clause == "SET" && k.Kind == VfpTokKind.Word && Peek(1).Is("="))
                {
                    // column = expression
                    string col = k.Text;
                    p += 2;
                    VfpExpr e = Expr(0);
                    o.Append(Ident(col)).Append(" = ").Append(e.Sql).Append(' ');
                    continue;
                }
                if (clause == "SET" && k.Kind == VfpTokKind.Word && Peek(1).Is(".") && Peek(3).Is("="))
                {
                    string col = Peek(2).Text;
                    p += 4;
                    VfpExpr e = Expr(0);
                    o.Append(Ident(col)).Append(" = ").Append(e.Sql).Append(' ');
                    continue;
                }
                VfpExpr x = Expr(0);
                o.Append(x.Sql).Append(' ');
                if (clause == "VALUES" && depth == 1 && firstTuple) valueCount++;
                if (clause == "SELECT")
                {
                    string alias = null;
                    if (Peek().Is("AS")) { p++; alias = Next().Text; }
                    else if (Peek().Kind == VfpTokKind.Word && !IsKeyword(Peek())) alias = Next().Text;
                    if (alias == null && x.Column == null) alias = AutoName(x, item);
                    if (alias != null) o.Append("AS ").Append(Ident(alias)).Append(' ');
                    string name = (alias ?? x.Column ?? "").ToLowerInvariant();
                    if (name.Length > 0 && !sub && !ColumnTypes.ContainsKey(name)) { ColumnTypes[name] = x.Type; ColumnDecimals[name] = x.Dec; }
                }
            }
            if (valuesAt >= 0 && !colList && Target != null && Target.Schema != null)
            {
                // FoxPro fills the first fields from a shorter VALUES list
                List<string> names = new List<string>();
                foreach (VfpField f in Target.Schema.DataFields) if (names.Count < valueCount) names.Add(Ident(f.Name));
                parts["HEAD"].Insert(valuesAt, "(" + string.Join(", ", names.ToArray()) + ") ");
            }
            foreach (string b in order) done.Append(parts[b]);
            if (top != null) done.Append("LIMIT ").Append(top).Append(' ');
            return done.ToString();
        }

        static string AutoName(VfpExpr x, int item)
        {
            string s = x.Sql.TrimStart();
            int paren = s.IndexOf('(');
            if (paren > 0)
            {
                string fn = s.Substring(0, paren).Trim().ToLowerInvariant();
                string arg = s.Substring(paren + 1).TrimEnd(' ', ')').Trim().Trim('"');
                if (fn == "count") return "cnt";
                if ((fn == "sum" || fn == "max" || fn == "min" || fn == "avg") && IsPlainName(arg))
                    return fn + "_" + arg.Substring(arg.LastIndexOf('.') + 1).Trim('"');
            }
            return "exp_" + (item + 1);
        }

        static bool IsPlainName(string a)
        {
            foreach (char c in a) if (!(char.IsLetterOrDigit(c) || c == '_' || c == '.' || c == '"')) return false;
            return a.Length > 0;
        }

        public static string Ident(string name) { return "\"" + name.Replace("\"", "\"\"").ToLowerInvariant() + "\""; }

        /// <summary>A table name (a path of words, backslashes, slashes, dots and hyphens, or a quoted name) and its alias.</summary>
        string TableRef(bool target, bool allowAlias)
        {
            VfpTok k = Peek();
            if (k.Is("(") && Peek(1).Is("SELECT"))
            {
                p++;
                string subq = Statement(true);
                if (Peek().Is(")")) p++;
                string a = "";
                if (Peek().Is("AS")) p++;
                if (Peek().Kind == VfpTokKind.Word && !IsKeyword(Peek())) a = " AS " + Ident(Next().Text);
                return "(" + subq + ")" + a + " ";
            }
            string name;
            if (k.Is("(") && Peek(1).Kind == VfpTokKind.String && Peek(2).Is(")")) { name = Peek(1).Text; p += 3; }
            else name = ReadName(t, ref p);
            int bang = name.IndexOf('!');
            if (bang >= 0) name = name.Substring(bang + 1);
            string path = VfpPath.Table(folder, name);
            VfpTableRef r = null;
            foreach (VfpTableRef x in Tables) if (x.Path == path) r = x;
            if (r == null)
            {
                string baseName = System.IO.Path.GetFileNameWithoutExtension(path).ToLowerInvariant();
                string sqlName = baseName;
                int n = 1;
                foreach (VfpTableRef x in Tables) if (x.SqlName == sqlName) sqlName = baseName + "_" + (++n);
                r = new VfpTableRef { Name = name, Path = path, SqlName = sqlName };
                Tables.Add(r);
            }
            if (target) { r.Target = true; if (Target == null) Target = r; }
            string alias = null;
            if (allowAlias)
            {
                if (Peek().Is("AS")) { p++; alias = Next().Text; }
                else if (Peek().Kind == VfpTokKind.Word && !Peek().Quoted && !IsKeyword(Peek())) alias = Next().Text;
            }
            string baseAlias = System.IO.Path.GetFileNameWithoutExtension(path);
            aliases[alias ?? baseAlias] = r;
            if (!aliases.ContainsKey(r.SqlName)) aliases[r.SqlName] = r;
            string s = Ident(r.SqlName);
            if (firstAlias == null) firstAlias = alias ?? (allowAlias && r.SqlName != baseAlias.ToLowerInvariant() ? baseAlias : r.SqlName);
            if (alias != null) s += " AS " + Ident(alias);
            else if (!string.Equals(r.SqlName, baseAlias, StringComparison.OrdinalIgnoreCase) && allowAlias) s += " AS " + Ident(baseAlias);
            return s + " ";
        }

        /// <summary>A table name as written: a quoted name, or adjacent words, backslashes, slashes, dots and hyphens.</summary>
        public static string ReadName(List<VfpTok> t, ref int p)
        {
            VfpTok k = t[Math.Min(p, t.Count - 1)];
            if (k.Kind == VfpTokKind.String || k.Quoted) { p++; return k.Text; }
            int start = p;
            StringBuilder sb = new StringBuilder();
            while (p < t.Count)
            {
                VfpTok c = t[p];
                if (c.Kind == VfpTokKind.End) break;
                if (p > start && c.Start != t[p - 1].End) break;   // whitespace ends the name
                if (c.Is("(") || c.Is(")") || c.Is(",") || c.Is(";")) break;
                if (c.Kind == VfpTokKind.Op && !(c.Is("\\") || c.Is("/") || c.Is(".") || c.Is(":") || c.Is("!") || c.Is("-"))) break;
                if (c.Kind == VfpTokKind.String || c.Kind == VfpTokKind.Param || c.Kind == VfpTokKind.Date) break;
                sb.Append(c.Text);
                p++;
            }
            if (sb.Length == 0) throw new OleDbException("Syntax error: table name expected near '" + k.Text + "'.");
            return sb.ToString();
        }

        // ---------------------------------------------------------------- expressions

        static int Prec(VfpTok k, VfpTok next)
        {
            if (k.Kind == VfpTokKind.Word && !k.Quoted)
            {
                switch (k.Upper)
                {
                    case "OR": return 1;
                    case "AND": return 2;
                    case "LIKE": case "IN": case "BETWEEN": case "IS": return 4;
                    case "NOT": return (next.Is("LIKE") || next.Is("IN") || next.Is("BETWEEN")) ? 4 : -1;
                }
                return -1;
            }
            if (k.Kind != VfpTokKind.Op) return -1;
            switch (k.Text)
            {
                case "=": case "==": case "<>": case "!=": case "#": case "<": case ">": case "<=": case ">=": case "$": return 4;
                case "+": case "-": case "||": return 5;
                case "*": case "/": case "%": return 6;
                case "^": case "**": return 7;
            }
            return -1;
        }

        static int MaxDec(VfpExpr a, VfpExpr b) { return a.Dec >= 0 && b.Dec >= 0 ? Math.Max(a.Dec, b.Dec) : -1; }

        static bool IsNum(char c) { return c == 'N' || c == 'F' || c == 'I' || c == 'Y' || c == 'B'; }
        static bool IsStr(char c) { return c == 'C' || c == 'M' || c == 'V'; }
        static bool IsDate(char c) { return c == 'D' || c == 'T'; }

        VfpExpr Expr(int min)
        {
            VfpExpr left = Unary();
            while (true)
            {
                VfpTok op = Peek();
                int prec = Prec(op, Peek(1));
                if (prec < 0 || prec < min) break;
                p++;
                string o = op.Upper;
                bool not = false;
                if (o == "NOT") { not = true; o = Next().Upper; }
                if (o == "IS")
                {
                    bool isNot = false;
                    if (Peek().Is("NOT")) { p++; isNot = true; }
                    VfpExpr r0 = Unary();
                    left = new VfpExpr("(" + left.Sql + " IS " + (isNot ? "NOT " : "") + r0.Sql + ")", 'L');
                    continue;
                }
                if (o == "IN")
                {
                    StringBuilder sb = new StringBuilder();
                    if (!Peek().Is("(")) throw Error("Syntax error: ( expected after IN.");
                    p++;
                    if (Peek().Is("SELECT")) sb.Append(Statement(true));
                    else
                    {
                        while (true)
                        {
                            sb.Append(Expr(0).Sql);
                            if (Peek().Is(",")) { p++; sb.Append(", "); continue; }
                            break;
                        }
                    }
                    if (Peek().Is(")")) p++;
                    left = new VfpExpr("(" + left.Sql + " COLLATE " + collation + (not ? " NOT" : "") + " IN (" + sb + "))", 'L');
                    continue;
                }
                if (o == "BETWEEN")
                {
                    VfpExpr lo = Expr(5);
                    if (!Peek().Is("AND")) throw Error("Syntax error: AND expected in BETWEEN.");
                    p++;
                    VfpExpr hi = Expr(5);
                    left = new VfpExpr("(" + left.Sql + " COLLATE " + collation + (not ? " NOT" : "") + " BETWEEN " + lo.Sql + " AND " + hi.Sql + ")", 'L');
                    continue;
                }
                VfpExpr right = Expr(prec + 1);
                left = Binary(o, left, right, not);
            }
            return left;
        }

        VfpExpr Binary(string o, VfpExpr l, VfpExpr r, bool not)
        {
            switch (o)
            {
                case "OR":
                case "AND":
                    return new VfpExpr("(" + l.Sql + " " + o + " " + r.Sql + ")", 'L');
                case "LIKE":
                    return new VfpExpr("(rtrim(" + l.Sql + ")" + (not ? " NOT" : "") + " LIKE " + r.Sql + ")", 'L');
                case "$":
                    return new VfpExpr("fox_contains(" + l.Sql + ", " + r.Sql + ")", 'L');
                case "=":
                case "==":
                case "<>":
                case "!=":
                case "#":
                case "<":
                case ">":
                case "<=":
                case ">=":
                    {
                        string so = o == "==" ? "=" : (o == "!=" || o == "#") ? "<>" : o;
                        // text compares by the connection's collation, named here so that it holds whether
                        // or not SQLite takes an operand as a column (a parenthesised field it does not)
                        if (IsStr(l.Type) || IsStr(r.Type) || l.Type == '?' || r.Type == '?')
                            return new VfpExpr("(" + l.Sql + " " + so + " " + r.Sql + " COLLATE " + collation + ")", 'L');
                        return new VfpExpr("(" + l.Sql + " " + so + " " + r.Sql + ")", 'L');
                    }
                case "||":
                    return new VfpExpr("(" + l.Sql + " || " + r.Sql + ")", 'C');
                case "+":
                    if (IsStr(l.Type) && IsStr(r.Type)) return new VfpExpr("(" + l.Sql + " || " + r.Sql + ")", 'C');
                    if (IsNum(l.Type) && IsNum(r.Type)) return new VfpExpr("(" + l.Sql + " + " + r.Sql + ")", 'N', MaxDec(l, r));
                    return new VfpExpr("fox_add(" + l.Sql + ", " + r.Sql + ")", IsStr(l.Type) || IsStr(r.Type) ? 'C' : IsDate(l.Type) ? l.Type : IsDate(r.Type) ? r.Type : (IsNum(l.Type) || IsNum(r.Type)) ? 'N' : '?');
                case "-":
                    if (IsNum(l.Type) && IsNum(r.Type)) return new VfpExpr("(" + l.Sql + " - " + r.Sql + ")", 'N', MaxDec(l, r));
                    return new VfpExpr("fox_sub(" + l.Sql + ", " + r.Sql + ")", IsStr(l.Type) ? 'C' : (IsDate(l.Type) && IsDate(r.Type)) ? 'N' : IsDate(l.Type) ? l.Type : 'N');
                case "*":
                    return new VfpExpr("(" + l.Sql + " * " + r.Sql + ")", 'N', l.Dec >= 0 && r.Dec >= 0 ? Math.Min(l.Dec + r.Dec, 18) : -1);
                case "/":
                    return new VfpExpr("(CAST(" + l.Sql + " AS REAL) / " + r.Sql + ")", 'N');
                case "%":
                    return new VfpExpr("(" + l.Sql + " % " + r.Sql + ")", 'N');
                case "^":
                case "**":
                    return new VfpExpr("fox_pow(" + l.Sql + ", " + r.Sql + ")", 'N');
            }
            throw Error("Operator '" + o + "' is not supported.");
        }

        VfpExpr Unary()
        {
            VfpTok k = Peek();
            if (k.Is("NOT") || k.Is("!"))
            {
                p++;
                return new VfpExpr("(NOT " + Expr(3).Sql + ")", 'L');
            }
            if (k.Is("-"))
            {
                p++;
                VfpExpr e = Expr(8);
                return new VfpExpr("(-" + e.Sql + ")", e.Type, e.Dec);
            }
            if (k.Is("+")) { p++; return Expr(8); }
            return Primary();
        }

        VfpExpr Primary()
        {
            VfpTok k = Next();
            switch (k.Kind)
            {
                case VfpTokKind.Number:
                    return new VfpExpr(k.Text.StartsWith(".") ? "0" + k.Text : k.Text, 'N', k.Text.Contains("e") || k.Text.Contains("E") ? -1 : k.Text.IndexOf('.') < 0 ? 0 : k.Text.Length - k.Text.IndexOf('.') - 1);
                case VfpTokKind.String:
                    return new VfpExpr("'" + k.Text.Replace("'", "''") + "'", 'C');
                case VfpTokKind.Bool:
                    return new VfpExpr(k.Text, 'L');
                case VfpTokKind.Date:
                    return DateLiteral(k.Text);
                case VfpTokKind.Param:
                    ParamOrder.Add(ParamCount++);
                    return new VfpExpr("?", '?');
                case VfpTokKind.End:
                    throw Error("Syntax error: unexpected end of statement.");
            }
            if (k.Is("("))
            {
                if (Peek().Is("SELECT"))
                {
                    string s = Statement(true);
                    if (Peek().Is(")")) p++;
                    return new VfpExpr("(" + s + ")", '?');
                }
                VfpExpr e = Expr(0);
                if (Peek().Is(",")) // row value list, e.g. IN (a, b) handled elsewhere
                {
                    StringBuilder sb = new StringBuilder(e.Sql);
                    while (Peek().Is(",")) { p++; sb.Append(", ").Append(Expr(0).Sql); }
                    e = new VfpExpr(sb.ToString(), e.Type);
                }
                if (!Peek().Is(")")) throw Error("Syntax error: missing ).");
                p++;
                return new VfpExpr("(" + e.Sql + ")", e.Type, e.Dec) { EmptyDate = e.EmptyDate };
            }
            if (k.Is("*")) return new VfpExpr("*", '?');
            if (k.Kind == VfpTokKind.Word)
            {
                string u = k.Upper;
                if (!k.Quoted && u == "NULL") return new VfpExpr("NULL", '?');
                if (!k.Quoted && Peek().Is("(")) return Function(u);
                if (Peek().Is(".") && (Peek(1).Kind == VfpTokKind.Word || Peek(1).Is("*")))
                {
                    p++;
                    VfpTok c = Next();
                    if (c.Is("*")) return new VfpExpr(AliasSql(k.Text) + ".*", '?') { Column = "" };
                    VfpExpr q = new VfpExpr(AliasSql(k.Text) + "." + Ident(c.Text), '?');
                    VfpTableRef r;
                    if (aliases.TryGetValue(k.Text, out r)) SetField(q, r, c.Text);
                    q.Column = c.Text.ToLowerInvariant();
                    return q;
                }
                VfpExpr col = new VfpExpr(Ident(k.Text), '?');
                col.Column = k.Text.ToLowerInvariant();
                foreach (VfpTableRef r in Tables)
                    if (SetField(col, r, k.Text)) break;
                return col;
            }
            throw Error("Syntax error near '" + k.Text + "'.");
        }

        string AliasSql(string alias)
        {
            VfpTableRef r;
            if (aliases.TryGetValue(alias, out r) && string.Equals(alias, System.IO.Path.GetFileNameWithoutExtension(r.Path), StringComparison.OrdinalIgnoreCase) && r.SqlName != alias.ToLowerInvariant())
            {
                return Ident(alias);
            }
            return Ident(alias);
        }

        static bool SetField(VfpExpr e, VfpTableRef r, string name)
        {
            if (r.Schema == null) return false;
            foreach (VfpField f in r.Schema.DataFields)
                if (string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    e.Type = f.Type; e.Field = f;
                    e.Dec = f.Type == 'N' || f.Type == 'F' ? f.Decimals : f.Type == 'Y' ? 4 : f.Type == 'I' ? 0 : -1;
                    return true;
                }
            return false;
        }

        static VfpExpr DateLiteral(string s)
        {
            string x = s.TrimStart('^').Trim();
            if (x.Length == 0 || x.Replace("/", "").Replace("-", "").Replace(".", "").Replace(":", "").Trim().Length == 0)
                return new VfpExpr("''", 'D') { EmptyDate = true };
            DateTime dt;
            string[] strict = { "yyyy-M-d", "yyyy/M/d", "yyyy.M.d", "yyyy-M-d H:m:s", "yyyy/M/d H:m:s", "yyyy-M-d H:m", "yyyy/M/d H:m", "yyyy-M-d h:m:s tt", "yyyy/M/d h:m:s tt", "yyyy-M-d h:m tt", "yyyy/M/d h:m tt" };
            string[] american = { "M/d/yyyy", "M/d/yy", "M-d-yyyy", "M.d.yyyy", "M/d/yyyy H:m:s", "M/d/yyyy H:m", "M/d/yyyy h:m:s tt", "M/d/yyyy h:m tt" };
            if (DateTime.TryParseExact(x, s.StartsWith("^") ? strict : american, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out dt)
                || DateTime.TryParseExact(x, strict, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out dt))
            {
                bool time = x.Contains(":");
                return new VfpExpr("'" + dt.ToString(time ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd", CultureInfo.InvariantCulture) + "'", time ? 'T' : 'D');
            }
            throw new OleDbException("Date/Datetime evaluated to an invalid value: {" + s + "}.");
        }

        List<VfpExpr> Args()
        {
            List<VfpExpr> a = new List<VfpExpr>();
            p++; // (
            if (Peek().Is(")")) { p++; return a; }
            while (true)
            {
                if (Peek().Is("DISTINCT"))
                {
                    p++;
                    VfpExpr d = Expr(0);
                    a.Add(new VfpExpr("DISTINCT " + d.Sql, d.Type));
                }
                else a.Add(Expr(0));
                if (Peek().Is(",")) { p++; continue; }
                break;
            }
            if (!Peek().Is(")")) throw Error("Syntax error: missing ) in function call.");
            p++;
            return a;
        }

        static string Join(List<VfpExpr> a, int from = 0)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = from; i < a.Count; i++) { if (i > from) sb.Append(", "); sb.Append(a[i].Sql); }
            return sb.ToString();
        }

        VfpExpr Function(string name)
        {
            if (name == "CAST")
            {
                p++;
                VfpExpr v = Expr(0);
                if (!Peek().Is("AS")) throw Error("Syntax error in CAST.");
                p++;
                string ty = Next().Upper;
                int len = 0, dec = 0;
                if (Peek().Is("("))
                {
                    p++;
                    len = int.Parse(Next().Text, CultureInfo.InvariantCulture);
                    if (Peek().Is(",")) { p++; dec = int.Parse(Next().Text, CultureInfo.InvariantCulture); }
                    p++;
                }
                if (Peek().Is("NULL")) p++;
                else if (Peek().Is("NOT") && Peek(1).Is("NULL")) p += 2;
                if (Peek().Is(")")) p++;
                char ft = FieldType(ty);
                switch (ft)
                {
                    case 'C': case 'V': return new VfpExpr("fox_padr(fox_str0(" + v.Sql + "), " + (len > 0 ? len : 254) + ")", 'C');
                    case 'M': return new VfpExpr("CAST(" + v.Sql + " AS TEXT)", 'M');
                    case 'I': return new VfpExpr("CAST(" + v.Sql + " AS INTEGER)", 'I');
                    case 'L': return new VfpExpr("(CASE WHEN fox_empty(" + v.Sql + ") THEN 0 ELSE 1 END)", 'L');
                    case 'D': return new VfpExpr("substr(" + v.Sql + ", 1, 10)", 'D');
                    case 'T': return new VfpExpr("datetime(" + v.Sql + ")", 'T');
                    default: return new VfpExpr("fox_round(CAST(" + v.Sql + " AS REAL), " + dec + ")", 'N');
                }
            }
            name = FullName(name);
            List<VfpExpr> a = Args();
            string all = Join(a);
            VfpExpr a0 = a.Count > 0 ? a[0] : new VfpExpr("NULL", '?');
            switch (name)
            {
                case "ALLTRIM": return new VfpExpr("trim(" + all + ")", 'C');
                case "TRIM":
                case "RTRIM": return new VfpExpr("rtrim(" + all + ")", 'C');
                case "LTRIM": return new VfpExpr("ltrim(" + all + ")", 'C');
                case "UPPER": return new VfpExpr("upper(" + all + ")", 'C');
                case "LOWER": return new VfpExpr("lower(" + all + ")", 'C');
                case "LEN": return new VfpExpr("length(" + all + ")", 'N');
                case "SUBSTR":
                case "SUBSTRING": return new VfpExpr("substr(" + all + ")", 'C');
                case "LEFT": return new VfpExpr("substr(" + a0.Sql + ", 1, " + a[1].Sql + ")", 'C');
                case "RIGHT": return new VfpExpr("fox_right(" + all + ")", 'C');
                case "PADL": return new VfpExpr("fox_padl(" + all + ")", 'C');
                case "PADR": return new VfpExpr("fox_padr(" + all + ")", 'C');
                case "PADC": return new VfpExpr("fox_padc(" + all + ")", 'C');
                case "STR": return new VfpExpr("fox_str(" + all + ")", 'C');
                case "VAL": return new VfpExpr("fox_val(" + all + ")", 'N');
                case "DTOS": return new VfpExpr("fox_dtos(" + all + ")", 'C');
                case "DTOC": return new VfpExpr("fox_dtoc(" + all + ")", 'C');
                case "TTOC": return new VfpExpr("fox_ttoc(" + all + ")", 'C');
                case "CTOD": return new VfpExpr("fox_ctod(" + all + ")", 'D');
                case "TTOD": return new VfpExpr("substr(" + all + ", 1, 10)", 'D');
                case "YEAR": return new VfpExpr("CAST(strftime('%Y', " + all + ") AS INTEGER)", 'N');
                case "MONTH": return new VfpExpr("CAST(strftime('%m', " + all + ") AS INTEGER)", 'N');
                case "DAY": return new VfpExpr("CAST(strftime('%d', " + all + ") AS INTEGER)", 'N');
                case "DATE": return new VfpExpr(a.Count == 0 ? "date('now', 'localtime')" : "fox_date(" + all + ")", 'D');
                case "DATETIME": return new VfpExpr(a.Count == 0 ? "datetime('now', 'localtime')" : "fox_datetime(" + all + ")", 'T');
                case "IIF":
                    if (a.Count != 3) throw Error("Function IIF needs three arguments.");
                    return new VfpExpr("(CASE WHEN " + a[0].Sql + " THEN " + a[1].Sql + " ELSE " + a[2].Sql + " END)", a[1].Type != '?' ? a[1].Type : a[2].Type, MaxDec(a[1], a[2]));
                case "EMPTY": return new VfpExpr("fox_empty(" + all + ")", 'L');
                case "ISNULL":
                    if (a.Count == 2) return new VfpExpr("ifnull(" + all + ")", a0.Type);
                    return new VfpExpr("(" + all + " IS NULL)", 'L');
                case "NVL":
                case "EVL": return new VfpExpr((name == "NVL" ? "ifnull(" : "fox_evl(") + all + ")", a0.Type != '?' ? a0.Type : a[1].Type, MaxDec(a0, a[1]));
                case "ROUND":
                    {
                        int n;
                        return new VfpExpr("fox_round(" + all + ")", 'N', a.Count > 1 && int.TryParse(a[1].Sql, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? Math.Max(n, 0) : -1);
                    }
                case "INT": return new VfpExpr("fox_int(" + all + ")", 'N', 0);
                case "CEILING": return new VfpExpr("fox_ceiling(" + all + ")", 'N', 0);
                case "FLOOR": return new VfpExpr("fox_floor(" + all + ")", 'N', 0);
                case "ABS": return new VfpExpr("abs(" + all + ")", a0.Type == '?' ? 'N' : a0.Type, a0.Dec);
                case "MAX":
                case "MIN": return new VfpExpr(name.ToLowerInvariant() + "(" + all + ")", a0.Type, a.Count == 1 ? a0.Dec : -1);
                case "SUM": return new VfpExpr("sum(" + all + ")", 'N', a0.Dec);
                case "AVG": return new VfpExpr("avg(" + all + ")", 'N');
                case "COUNT": return new VfpExpr("count(" + (a.Count == 0 ? "*" : all) + ")", 'I');
                case "CHR": return new VfpExpr("char(" + all + ")", 'C');
                case "ASC": return new VfpExpr("unicode(" + all + ")", 'N');
                case "AT": return new VfpExpr("instr(" + a[1].Sql + ", " + a0.Sql + ")", 'N');
                case "ATC": return new VfpExpr("instr(upper(" + a[1].Sql + "), upper(" + a0.Sql + "))", 'N');
                case "STRTRAN": return new VfpExpr("replace(" + all + ")", 'C');
                case "SPACE": return new VfpExpr("fox_space(" + all + ")", 'C');
                case "REPLICATE": return new VfpExpr("fox_replicate(" + all + ")", 'C');
                case "MOD": return new VfpExpr("fox_mod(" + all + ")", 'N');
                case "INLIST": return new VfpExpr("(" + a0.Sql + " COLLATE " + collation + " IN (" + Join(a, 1) + "))", 'L');
                case "BETWEEN": return new VfpExpr("(" + a0.Sql + " COLLATE " + collation + " BETWEEN " + a[1].Sql + " AND " + a[2].Sql + ")", 'L');
                case "RECNO": return new VfpExpr(a.Count == 0 ? (Tables.Count > 1 && firstAlias != null ? Ident(firstAlias) + ".rowid" : "rowid") : Ident(a0.Sql.Trim('\'')) + ".rowid", 'N');
                case "RECCOUNT":
                    {
                        VfpTableRef r = null;
                        if (a.Count > 0) aliases.TryGetValue(a0.Sql.Trim('\''), out r);
                        else if (Tables.Count > 0) r = Tables[0];
                        return new VfpExpr(r != null && r.Schema != null ? r.Schema.Records.Count.ToString(CultureInfo.InvariantCulture) : "0", 'N');
                    }
                case "DELETED": return new VfpExpr("0", 'L');
                case "TRANSFORM": return new VfpExpr("fox_str0(" + a0.Sql + ")", 'C');
                case "SIGN": return new VfpExpr("fox_sign(" + all + ")", 'N');
                case "SQRT": return new VfpExpr("fox_pow(" + a0.Sql + ", 0.5)", 'N');
                case "GOMONTH": return new VfpExpr("fox_gomonth(" + all + ")", 'D');
                case "CDOW": return new VfpExpr("fox_cdow(" + all + ")", 'C');
                case "CMONTH": return new VfpExpr("fox_cmonth(" + all + ")", 'C');
                case "DOW": return new VfpExpr("(CAST(strftime('%w', " + all + ") AS INTEGER) + 1)", 'N');
                case "OCCURS": return new VfpExpr("fox_occurs(" + all + ")", 'N');
                case "PROPER": return new VfpExpr("fox_proper(" + all + ")", 'C');
                case "ICASE":
                    {
                        StringBuilder sb = new StringBuilder("(CASE");
                        int i = 0;
                        for (; i + 1 < a.Count; i += 2) sb.Append(" WHEN ").Append(a[i].Sql).Append(" THEN ").Append(a[i + 1].Sql);
                        if (i < a.Count) sb.Append(" ELSE ").Append(a[i].Sql);
                        sb.Append(" END)");
                        return new VfpExpr(sb.ToString(), a.Count > 1 ? a[1].Type : '?');
                    }
            }
            throw Error("Function name is missing ). Unknown function " + name + "().");
        }

        static readonly string[] FunctionNames =
        {
            "ALLTRIM", "TRIM", "RTRIM", "LTRIM", "UPPER", "LOWER", "LEN", "SUBSTR", "SUBSTRING", "LEFT", "RIGHT", "PADL", "PADR", "PADC",
            "STR", "VAL", "DTOS", "DTOC", "TTOC", "CTOD", "TTOD", "YEAR", "MONTH", "DAY", "DATE", "DATETIME", "IIF", "EMPTY", "ISNULL",
            "NVL", "EVL", "ROUND", "INT", "CEILING", "FLOOR", "ABS", "MAX", "MIN", "SUM", "AVG", "COUNT", "CHR", "ASC", "AT", "ATC",
            "STRTRAN", "SPACE", "REPLICATE", "MOD", "INLIST", "BETWEEN", "RECNO", "RECCOUNT", "DELETED", "TRANSFORM", "SIGN", "SQRT",
            "GOMONTH", "CDOW", "CMONTH", "DOW", "OCCURS", "PROPER", "ICASE"
        };

        /// <summary>FoxPro takes any function name shortened to four letters or more.</summary>
        static string FullName(string name)
        {
            if (name.Length < 4 || Array.IndexOf(FunctionNames, name) >= 0) return name;
            foreach (string f in FunctionNames) if (f.StartsWith(name, StringComparison.Ordinal)) return f;
            return name;
        }

        /// <summary>FoxPro field type letter of a type written in CREATE TABLE or CAST.</summary>
        public static char FieldType(string ty)
        {
            switch (ty.ToUpperInvariant())
            {
                case "C": case "CHAR": case "CHARACTER": return 'C';
                case "V": case "VARCHAR": return 'V';
                case "N": case "NUMERIC": case "NUMBER": case "DECIMAL": return 'N';
                case "F": case "FLOAT": return 'F';
                case "D": case "DATE": return 'D';
                case "T": case "DATETIME": return 'T';
                case "L": case "LOGICAL": case "BOOLEAN": case "BIT": return 'L';
                case "I": case "INT": case "INTEGER": return 'I';
                case "Y": case "CURRENCY": case "MONEY": return 'Y';
                case "B": case "DOUBLE": return 'B';
                case "M": case "MEMO": case "TEXT": return 'M';
                case "G": case "GENERAL": return 'G';
                case "W": case "BLOB": return 'W';
                case "Q": case "VARBINARY": return 'Q';
            }
            throw new OleDbException("Unrecognized field type: " + ty + ".");
        }
    }
}
