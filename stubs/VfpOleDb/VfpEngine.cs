// Stands in for the statement execution of the Visual FoxPro OLE DB provider (vfpoledb): each
// statement loads the tables it names from their DBF files into an in-memory SQLite database, runs
// there, and the tables that INSERT, UPDATE or DELETE changed are written back to their files.
// CREATE TABLE, CREATE DATABASE, ALTER TABLE ... ADD, DROP TABLE, PACK, ZAP, USE, SET and ExecScript
// act on the files.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    internal sealed class VfpColumn
    {
        public string Name;
        public char Type;
        public int Length;
        public int Decimals;
        public Type NetType;
        public string BaseTable = "";
        public string BaseColumn = "";
        public bool Nullable = true;
    }

    internal sealed class VfpResult
    {
        public List<VfpColumn> Columns = new List<VfpColumn>();
        public List<object[]> Rows = new List<object[]>();
        public int RecordsAffected = -1;
    }

    internal static class VfpEngine
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        // System.Data.SQLite (010's SQLite packets) brings its own SQLite in SQLite.Interop.dll. Once the
        // libsqlite3 this stand-in uses is loaded, the interop's calls would bind to that one's symbols and
        // every open fails; loaded first with RTLD_DEEPBIND it keeps its own. Its Mono mapping names it.
        static VfpEngine()
        {
            string map = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "System.Data.SQLite.dll.config");
            if (Environment.OSVersion.Platform != PlatformID.Unix || !File.Exists(map)) return;
            string lib = System.Text.RegularExpressions.Regex.Match(File.ReadAllText(map), "target=\"([^\"]+)\"").Groups[1].Value;
            try { if (File.Exists(lib)) dlopen(lib, 0x2 | 0x8); } catch (Exception) { }
        }

        [System.Runtime.InteropServices.DllImport("libdl.so.2")]
        static extern IntPtr dlopen(string file, int mode);
        static readonly object Gate = new object();

        public static VfpResult Execute(OleDbConnection conn, string text, CommandType type, IList<object> args)
        {
            if (conn == null) throw new InvalidOperationException("ExecuteReader: Connection property has not been initialized.");
            if (conn.State != ConnectionState.Open) throw new InvalidOperationException("ExecuteReader requires an open and available Connection. The connection's current state is closed.");
            if (text == null || text.Trim().Length == 0) throw new InvalidOperationException("ExecuteReader: CommandText property has not been initialized");
            VfpFunctions.Register();
            // one statement at a time: a statement reads and rewrites whole table files
            lock (Gate)
            try
            {
                if (type == CommandType.StoredProcedure)
                {
                    if (string.Equals(text.Trim(), "ExecScript", StringComparison.OrdinalIgnoreCase) && args.Count > 0)
                        return Script(conn, Convert.ToString(args[0], Inv));
                    throw new OleDbException("Stored procedure '" + text + "' is not supported.");
                }
                return Statement(conn, text.Trim().TrimEnd(';').Trim(), args);
            }
            catch (OleDbException) { throw; }
            catch (SqliteException ex) { throw new OleDbException(ex.Message.Replace("SQLite error", "").Trim(), ex); }
            catch (IOException ex) { throw new OleDbException(ex.Message, ex); }
            catch (UnauthorizedAccessException ex) { throw new OleDbException(ex.Message, ex); }
            catch (ArgumentOutOfRangeException ex) { throw new OleDbException("Too few arguments.", ex); }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException || ex is IndexOutOfRangeException)
            {
                throw new OleDbException(ex.Message, ex);
            }
        }

        static VfpResult Script(OleDbConnection conn, string script)
        {
            VfpResult last = new VfpResult();
            foreach (string line in script.Replace("\r\n", "\n").Split('\n'))
            {
                string s = line.Trim();
                if (s.Length == 0 || s.StartsWith("*") || s.StartsWith("&&")) continue;
                last = Statement(conn, s, new List<object>());
            }
            return last;
        }

        static string FirstWord(string s, int skip)
        {
            string[] w = s.Split(new[] { ' ', '\t', '\r', '\n', '(' }, StringSplitOptions.RemoveEmptyEntries);
            return w.Length > skip ? w[skip].ToUpperInvariant() : "";
        }

        static VfpResult Statement(OleDbConnection conn, string text, IList<object> args)
        {
            string w = FirstWord(text, 0);
            if (w.Length > 4 && "EXECSCRIPT".StartsWith(w) && w.StartsWith("EXEC")) w = "EXECSCRIPT";
            switch (w)
            {
                case "SELECT":
                case "INSERT":
                case "UPDATE":
                    return Sql(conn, text, args);
                case "DELETE":
                    if (FirstWord(text, 1) == "TAG") return new VfpResult { RecordsAffected = 0 };
                    return Sql(conn, text, args);
                case "CREATE":
                    return Create(conn, text);
                case "ALTER":
                    return Alter(conn, text);
                case "DROP":
                    return Drop(conn, text);
                case "PACK":
                case "ZAP":
                    return Pack(conn, text, w == "ZAP");
                case "USE":
                    {
                        List<VfpTok> t = VfpLexer.Lex(text);
                        int p = 1;
                        if (t[p].Kind != VfpTokKind.End && !t[p].Is("IN"))
                            conn.CurrentTable = VfpPath.Table(conn.Folder, VfpSql.ReadName(t, ref p));
                        return new VfpResult { RecordsAffected = 0 };
                    }
                case "SET":
                case "CLOSE":
                case "FLUSH":
                case "SELE":
                case "SELECT_":
                    return new VfpResult { RecordsAffected = 0 };
                case "EXECSCRIPT":
                    {
                        List<VfpTok> t = VfpLexer.Lex(text);
                        int p = 1;
                        if (t[p].Is("(")) p++;
                        string script = t[p].Kind == VfpTokKind.String ? t[p].Text : (t[p].Kind == VfpTokKind.Param && args.Count > 0 ? Convert.ToString(args[0], Inv) : null);
                        if (script == null) throw new OleDbException("Function argument value, type, or count is invalid.");
                        return Script(conn, script);
                    }
            }
            throw new OleDbException("Command contains unrecognized phrase/keyword.");
        }

        // ------------------------------------------------------------------ SQL through SQLite

        static VfpResult Sql(OleDbConnection conn, string text, IList<object> args)
        {
            string coll = conn.Collation;
            VfpSql first = new VfpSql(text, conn.Folder, null, coll);
            first.Translate();
            List<VfpTableRef> tables = first.Tables;
            bool appendOnly = first.Kind == "INSERT" && first.InsertValuesOnly && tables.Count == 1;
            foreach (VfpTableRef r in tables)
            {
                if (!File.Exists(r.Path)) throw new OleDbException("File '" + Path.GetFileName(r.Path).ToLowerInvariant() + "' does not exist.");
                r.Schema = VfpDbf.Load(r.Path, !(appendOnly && r.Target));
            }
            VfpSql tr = new VfpSql(text, conn.Folder, tables, coll);
            tr.FirstAlias = first.FirstAlias;
            string sql = tr.Translate();
            if (tr.Target != null) conn.CurrentTable = tr.Target.Path;
            if (tr.ParamCount > args.Count) throw new OleDbException("SQL: Statement has " + tr.ParamCount + " parameters, " + args.Count + " given.");

            using (SqliteConnection db = new SqliteConnection("Data Source=:memory:"))
            {
                db.Open();
                // a join through SQLite's automatic index first probes a filter that knows no collation, where
                // 'A  ' and 'A    ' differ: without it the join compares by the collation, trailing blanks ignored
                using (SqliteCommand c = new SqliteCommand("PRAGMA automatic_index = 0", db)) c.ExecuteNonQuery();
                Dictionary<VfpTableRef, Dictionary<long, object[]>> loaded = new Dictionary<VfpTableRef, Dictionary<long, object[]>>();
                foreach (VfpTableRef r in tables)
                    loaded[r] = Load(db, r, coll);
                using (SqliteCommand cmd = db.CreateCommand())
                {
                    cmd.CommandText = sql;
                    for (int i = 0; i < tr.ParamCount; i++)
                        cmd.Parameters.Add(new SqliteParameter { Value = Bind(args[i]) });
                    VfpFunctions.Error = null;
                    if (tr.Kind == "SELECT")
                    {
                        VfpResult res;
                        using (SqliteDataReader rd = cmd.ExecuteReader())
                            res = Read(rd, tr, tables);
                        if (VfpFunctions.Error != null) throw new OleDbException(VfpFunctions.Error);
                        return res;
                    }
                    int n = cmd.ExecuteNonQuery();
                    if (VfpFunctions.Error != null) throw new OleDbException(VfpFunctions.Error);
                    if (tr.Target != null) WriteBack(db, tr.Target, loaded[tr.Target], appendOnly);
                    return new VfpResult { RecordsAffected = n };
                }
            }
        }

        static object Bind(object v)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            if (v is DateTime)
            {
                DateTime d = (DateTime)v;
                if (d.Date == new DateTime(1899, 12, 30) && d.TimeOfDay == TimeSpan.Zero) return "";
                return d.TimeOfDay == TimeSpan.Zero ? d.ToString("yyyy-MM-dd", Inv) : d.ToString("yyyy-MM-dd HH:mm:ss", Inv);
            }
            if (v is bool) return (bool)v ? 1L : 0L;
            if (v is decimal) return (double)(decimal)v;
            if (v is float) return (double)(float)v;
            if (v is int || v is short || v is byte || v is long || v is uint || v is ushort || v is sbyte) return Convert.ToInt64(v, Inv);
            if (v is char || v is Guid) return v.ToString();
            if (v is Enum) return Convert.ToInt64(v, Inv);
            if (v is string || v is double || v is byte[]) return v;
            return Convert.ToString(v, Inv);
        }

        public static string DeclType(VfpField f)
        {
            string aff;
            switch (f.Type)
            {
                case 'N': case 'F': case 'Y': case 'B': aff = "REAL"; break;
                case 'I': case 'L': aff = "INT"; break;
                case 'G': case 'W': case 'Q': aff = "BLOB"; break;
                default: aff = "TEXT"; break;
            }
            return f.Type + aff + "(" + f.Length + "," + f.Decimals + ")";
        }

        static Dictionary<long, object[]> Load(SqliteConnection db, VfpTableRef r, string coll)
        {
            List<VfpField> fields = new List<VfpField>(r.Schema.DataFields);
            StringBuilder create = new StringBuilder("CREATE TABLE " + VfpSql.Ident(r.SqlName) + " (");
            StringBuilder ins = new StringBuilder("INSERT INTO " + VfpSql.Ident(r.SqlName) + " (rowid");
            StringBuilder vals = new StringBuilder(") VALUES (?");
            for (int i = 0; i < fields.Count; i++)
            {
                VfpField f = fields[i];
                if (i > 0) create.Append(", ");
                create.Append(VfpSql.Ident(f.Name)).Append(' ').Append(DeclType(f));
                if (f.Type == 'C' || f.Type == 'V' || f.Type == 'M') create.Append(" COLLATE ").Append(coll);
                ins.Append(", ").Append(VfpSql.Ident(f.Name));
                vals.Append(", ?");
            }
            create.Append(")");
            using (SqliteCommand c = db.CreateCommand())
            {
                c.CommandText = create.ToString();
                c.ExecuteNonQuery();
            }
            Dictionary<long, object[]> orig = new Dictionary<long, object[]>();
            if (r.Schema.Records.Count == 0) return orig;
            using (SqliteTransaction tx = db.BeginTransaction())
            using (SqliteCommand c = db.CreateCommand())
            {
                c.Transaction = tx;
                c.CommandText = ins.ToString() + vals.ToString() + ")";
                SqliteParameter[] ps = new SqliteParameter[fields.Count + 1];
                for (int i = 0; i < ps.Length; i++) { ps[i] = new SqliteParameter(); c.Parameters.Add(ps[i]); }
                for (int n = 0; n < r.Schema.Records.Count; n++)
                {
                    byte[] rec = r.Schema.Records[n];
                    if (VfpDbf.IsDeleted(rec)) continue;
                    object[] v = new object[fields.Count];
                    ps[0].Value = (long)(n + 1);
                    for (int i = 0; i < fields.Count; i++)
                    {
                        v[i] = r.Schema.Read(rec, fields[i]);
                        ps[i + 1].Value = v[i] ?? DBNull.Value;
                    }
                    orig[n + 1] = v;
                    c.ExecuteNonQuery();
                }
                tx.Commit();
            }
            return orig;
        }

        static bool Same(object a, object b)
        {
            if (a is DBNull) a = null;
            if (b is DBNull) b = null;
            if (a == null || b == null) return a == null && b == null;
            if ((a is long || a is double) && (b is long || b is double)) return Convert.ToDouble(a, Inv) == Convert.ToDouble(b, Inv);
            if (a is string && b is string) return string.Equals((string)a, (string)b, StringComparison.Ordinal);
            return a.Equals(b);
        }

        static void WriteBack(SqliteConnection db, VfpTableRef r, Dictionary<long, object[]> orig, bool appendOnly)
        {
            VfpDbf dbf = r.Schema;
            List<VfpField> fields = new List<VfpField>(dbf.DataFields);
            Dictionary<long, object[]> now = new Dictionary<long, object[]>();
            List<object[]> added = new List<object[]>();
            using (SqliteCommand c = db.CreateCommand())
            {
                c.CommandText = "SELECT rowid, * FROM " + VfpSql.Ident(r.SqlName) + " ORDER BY rowid";
                using (SqliteDataReader rd = c.ExecuteReader())
                    while (rd.Read())
                    {
                        object[] v = new object[fields.Count];
                        for (int i = 0; i < fields.Count; i++) v[i] = rd.IsDBNull(i + 1) ? null : rd.GetValue(i + 1);
                        long id = rd.GetInt64(0);
                        if (orig.ContainsKey(id)) now[id] = v; else added.Add(v);
                    }
            }
            List<byte[]> fresh = new List<byte[]>();
            foreach (object[] v in added)
            {
                byte[] rec = dbf.NewRecord();
                for (int i = 0; i < fields.Count; i++)
                {
                    object x = v[i];
                    if (x == null && (fields[i].Flags & 0x0C) == 0x0C) x = NextAutoInc(dbf, fields[i]);
                    dbf.Write(rec, fields[i], x);
                }
                fresh.Add(rec);
            }
            if (appendOnly)
            {
                dbf.Append(fresh);
                return;
            }
            bool changed = fresh.Count > 0;
            foreach (KeyValuePair<long, object[]> o in orig)
            {
                byte[] rec = dbf.Records[(int)o.Key - 1];
                object[] v;
                if (!now.TryGetValue(o.Key, out v))
                {
                    rec[0] = (byte)'*';
                    changed = true;
                    continue;
                }
                for (int i = 0; i < fields.Count; i++)
                    if (!Same(o.Value[i], v[i]))
                    {
                        dbf.Write(rec, fields[i], v[i]);
                        changed = true;
                    }
            }
            if (!changed) return;
            dbf.Records.AddRange(fresh);
            dbf.Save();
        }

        static object NextAutoInc(VfpDbf dbf, VfpField f)
        {
            int idx = dbf.Fields.IndexOf(f);
            int p = 32 + 32 * idx;
            int next = BitConverter.ToInt32(dbf.Header, p + 19);
            int step = dbf.Header[p + 23];
            if (step == 0) step = 1;
            Array.Copy(BitConverter.GetBytes(next + step), 0, dbf.Header, p + 19, 4);
            return (long)next;
        }

        // ------------------------------------------------------------------ results

        static VfpResult Read(SqliteDataReader rd, VfpSql tr, List<VfpTableRef> tables)
        {
            VfpResult res = new VfpResult();
            int n = rd.FieldCount;
            List<object[]> raw = new List<object[]>();
            while (rd.Read())
            {
                object[] v = new object[n];
                for (int i = 0; i < n; i++) v[i] = rd.IsDBNull(i) ? null : rd.GetValue(i);
                raw.Add(v);
            }
            // a name that occurs more than once gets _a, _b, ... as FoxPro names them
            Dictionary<string, int> count = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, int> seen = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < n; i++)
            {
                int k;
                count.TryGetValue(rd.GetName(i), out k);
                count[rd.GetName(i)] = k + 1;
            }
            for (int i = 0; i < n; i++)
            {
                VfpColumn c = new VfpColumn();
                c.Name = rd.GetName(i).ToLowerInvariant();
                if (count[c.Name] > 1)
                {
                    int dup;
                    seen.TryGetValue(c.Name, out dup);
                    seen[c.Name] = dup + 1;
                    c.Name = c.Name + "_" + (char)('a' + Math.Min(dup, 25));
                }
                string decl = rd.GetDataTypeName(i) ?? "";
                char hint;
                if (decl.Length > 4 && decl.IndexOf('(') > 0 && decl.EndsWith(")") && "CVNFDTLIYBMGWQ".IndexOf(decl[0]) >= 0)
                {
                    c.Type = decl[0];
                    string[] nums = decl.Substring(decl.IndexOf('(') + 1).TrimEnd(')').Split(',');
                    c.Length = int.Parse(nums[0], Inv);
                    c.Decimals = nums.Length > 1 ? int.Parse(nums[1], Inv) : 0;
                    if (tables.Count == 1 && tr.Kind == "SELECT")
                    {
                        c.BaseTable = tables[0].Name;
                        c.BaseColumn = rd.GetName(i).ToLowerInvariant();
                        foreach (VfpField f in tables[0].Schema.DataFields)
                            if (f.Name == c.BaseColumn) c.Nullable = f.Nullable;
                    }
                }
                else if (tr.ColumnTypes.TryGetValue(rd.GetName(i), out hint) && hint != '?')
                {
                    c.Type = hint == 'V' ? 'C' : hint;
                    int dec;
                    c.Decimals = tr.ColumnDecimals.TryGetValue(rd.GetName(i), out dec) ? dec : -1;
                }
                else
                {
                    bool str = false, dbl = false, lng = false, big = false;
                    foreach (object[] v in raw)
                    {
                        object x = v[i];
                        if (x is string) str = true;
                        else if (x is double) dbl = true;
                        else if (x is long) { lng = true; if ((long)x > int.MaxValue || (long)x < int.MinValue) big = true; }
                    }
                    c.Type = str || (!dbl && !lng) ? 'C' : dbl ? 'N' : big ? 'N' : 'I';
                    c.Decimals = -1;
                }
                switch (c.Type)
                {
                    case 'N': case 'F': case 'Y': case 'B': c.NetType = typeof(decimal); break;
                    case 'I': c.NetType = typeof(int); break;
                    case 'L': c.NetType = typeof(bool); break;
                    case 'D': case 'T': c.NetType = typeof(DateTime); break;
                    case 'G': case 'W': case 'Q': c.NetType = typeof(byte[]); break;
                    default: c.NetType = typeof(string); break;
                }
                res.Columns.Add(c);
            }
            foreach (object[] v in raw)
            {
                object[] o = new object[n];
                for (int i = 0; i < n; i++) o[i] = ToNet(v[i], res.Columns[i]);
                res.Rows.Add(o);
            }
            return res;
        }

        static object ToNet(object v, VfpColumn c)
        {
            // the provider gives an empty date of a field that takes no .NULL. as 30/12/1899
            if (v == null) return (c.Type == 'D' || c.Type == 'T') && !c.Nullable ? (object)new DateTime(1899, 12, 30) : DBNull.Value;
            try
            {
                switch (c.Type)
                {
                    case 'C':
                    case 'V':
                    case 'M':
                        {
                            string s = v is double ? ((double)v).ToString("R", Inv) : Convert.ToString(v, Inv);
                            if (c.Type == 'C' && c.Length > 0 && s.Length < c.Length) s = s.PadRight(c.Length);
                            return s;
                        }
                    case 'N':
                    case 'F':
                    case 'Y':
                    case 'B':
                        {
                            double d = v is string ? double.Parse(((string)v).Trim(), NumberStyles.Float, Inv) : Convert.ToDouble(v, Inv);
                            int dec = c.Type == 'Y' ? 4 : c.Type == 'B' ? -1 : c.Decimals;
                            if (dec < 0)
                            {
                                if (v is long) return (decimal)(long)v;
                                return Convert.ToDecimal(d);
                            }
                            return decimal.Parse(Math.Round((decimal)d, dec, MidpointRounding.AwayFromZero).ToString("F" + dec, Inv), Inv);
                        }
                    case 'I':
                        return Convert.ToInt32(v is string ? double.Parse((string)v, Inv) : Convert.ToDouble(v, Inv));
                    case 'L':
                        if (v is string) return ((string)v).Trim().ToUpperInvariant() == "T" || ((string)v).Trim() == "1";
                        return Convert.ToDouble(v, Inv) != 0;
                    case 'D':
                    case 'T':
                        {
                            DateTime? d = VfpDbf.ToDate(v);
                            if (d == null) return c.Nullable ? (object)DBNull.Value : new DateTime(1899, 12, 30);
                            return c.Type == 'D' ? d.Value.Date : d.Value;
                        }
                    default:
                        return v;
                }
            }
            catch (FormatException)
            {
                return DBNull.Value;
            }
            catch (OverflowException)
            {
                return DBNull.Value;
            }
        }

        // ------------------------------------------------------------------ commands on the files

        static List<VfpField> FieldList(List<VfpTok> t, ref int p, out bool ok)
        {
            List<VfpField> fields = new List<VfpField>();
            ok = true;
            if (!t[p].Is("(")) { ok = false; return fields; }
            p++;
            while (t[p].Kind != VfpTokKind.End && !t[p].Is(")"))
            {
                fields.Add(FieldDef(t, ref p));
                if (t[p].Is(",")) p++;
            }
            return fields;
        }

        static VfpField FieldDef(List<VfpTok> t, ref int p)
        {
            VfpField f = new VfpField { Name = t[p++].Text.ToLowerInvariant() };
            f.Type = VfpSql.FieldType(t[p++].Text);
            int len = -1, dec = 0;
            if (t[p].Is("("))
            {
                p++;
                len = int.Parse(t[p++].Text, Inv);
                if (t[p].Is(",")) { p++; dec = int.Parse(t[p++].Text, Inv); }
                if (t[p].Is(")")) p++;
            }
            switch (f.Type)
            {
                case 'C': case 'V': case 'Q': f.Length = len > 0 ? len : 1; break;
                case 'N': case 'F': f.Length = len > 0 ? len : 10; f.Decimals = dec; break;
                case 'D': case 'L': f.Length = f.Type == 'D' ? 8 : 1; break;
                case 'T': case 'Y': f.Length = 8; f.Decimals = f.Type == 'Y' ? 4 : 0; break;
                case 'B': f.Length = 8; f.Decimals = len >= 0 ? len : 0; break;
                case 'I': case 'M': case 'G': case 'W': f.Length = 4; break;
            }
            if (f.Type == 'W') f.Flags |= 0x04;
            // column options up to the next comma
            int depth = 0;
            while (t[p].Kind != VfpTokKind.End && !((t[p].Is(",") || t[p].Is(")")) && depth == 0))
            {
                if (t[p].Is("(")) depth++;
                else if (t[p].Is(")")) depth--;
                else if (t[p].Is("NOT") && t[p + 1].Is("NULL")) { f.Flags &= unchecked((byte)~0x02); p++; }
                else if (t[p].Is("NULL") || t[p].Is(".NULL.")) f.Flags |= 0x02;
                else if (t[p].Is("AUTOINC")) f.Flags |= 0x0C;
                p++;
            }
            return f;
        }

        static VfpResult Create(OleDbConnection conn, string text)
        {
            List<VfpTok> t = VfpLexer.Lex(text);
            int p = 1;
            if (t[p].Is("DATABASE"))
            {
                p++;
                string db = VfpSql.ReadName(t, ref p);
                string dbc = VfpPath.Table(conn.Folder, Path.GetExtension(db).Length == 0 ? db + ".dbc" : db);
                if (File.Exists(dbc)) throw new OleDbException("File '" + Path.GetFileName(dbc).ToLowerInvariant() + "' already exists.");
                if (!Directory.Exists(Path.GetDirectoryName(dbc))) throw new OleDbException("File access is denied.");
                VfpDbc.Create(dbc);
                conn.Dbc = dbc;     // the new database is the current one
                return new VfpResult { RecordsAffected = 0 };
            }
            if (!(t[p].Is("TABLE") || t[p].Is("DBF"))) throw new OleDbException("Command contains unrecognized phrase/keyword.");
            p++;
            string name = VfpSql.ReadName(t, ref p);
            if (t[p].Is("NAME")) { p++; p++; }
            bool free = conn.Dbc == null || t[p].Is("FREE");
            if (t[p].Is("FREE")) p++;
            bool ok;
            List<VfpField> fields = FieldList(t, ref p, out ok);
            if (!ok || fields.Count == 0) throw new OleDbException("Command contains unrecognized phrase/keyword.");
            string path = VfpPath.Table(conn.Folder, name);
            if (File.Exists(path)) throw new OleDbException("File '" + Path.GetFileName(path).ToLowerInvariant() + "' already exists.");
            if (!Directory.Exists(Path.GetDirectoryName(path))) throw new OleDbException("File access is denied.");
            // a table of the database names its .dbc relative to its own folder
            string backlink = free ? null : Uri.UnescapeDataString(new Uri(Path.GetFullPath(path)).MakeRelativeUri(new Uri(Path.GetFullPath(conn.Dbc))).ToString()).Replace('/', '\\');
            VfpDbf.Create(path, fields, backlink);
            if (!free) VfpDbc.AddTable(conn.Dbc, Path.GetFileNameWithoutExtension(path), fields);
            foreach (VfpField f in fields)
                if ((f.Flags & 0x0C) == 0x0C) SetAutoInc(path, fields.IndexOf(f));
            conn.CurrentTable = path;
            return new VfpResult { RecordsAffected = 0 };
        }

        static void SetAutoInc(string path, int index)
        {
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.ReadWrite))
            {
                fs.Position = 32 + 32 * index + 19;
                fs.Write(BitConverter.GetBytes(1), 0, 4);
                fs.WriteByte(1);
            }
        }

        static VfpResult Alter(OleDbConnection conn, string text)
        {
            List<VfpTok> t = VfpLexer.Lex(text);
            int p = 1;
            if (!t[p].Is("TABLE")) throw new OleDbException("Command contains unrecognized phrase/keyword.");
            p++;
            string path = VfpPath.Table(conn.Folder, VfpSql.ReadName(t, ref p));
            if (!File.Exists(path)) throw new OleDbException("File '" + Path.GetFileName(path).ToLowerInvariant() + "' does not exist.");
            if (!t[p].Is("ADD")) throw new OleDbException("ALTER TABLE supports ADD [COLUMN] only here.");
            p++;
            if (t[p].Is("COLUMN")) p++;
            VfpField nf = FieldDef(t, ref p);
            if (nf.Name.Length > 10) nf.Name = nf.Name.Substring(0, 10);
            VfpDbf old = VfpDbf.Load(path, true);
            foreach (VfpField f in old.DataFields)
                if (f.Name == nf.Name) throw new OleDbException("Field '" + nf.Name.ToUpperInvariant() + "' already exists.");
            List<VfpField> fields = new List<VfpField>();
            foreach (VfpField f in old.Fields)
                if (f.Type != '0') fields.Add(new VfpField { Name = f.Name, Type = f.Type, Length = f.Length, Decimals = f.Decimals, Flags = f.Flags });
            fields.Add(nf);
            string tmp = path + ".tmp";
            VfpDbf.Create(tmp, fields);
            VfpDbf neu = VfpDbf.Load(tmp, false);
            neu.Path = path;
            neu.Header[0] = old.Header[0];
            neu.Header[29] = old.Header[29];
            neu.Header[28] = (byte)(old.Header[28] | neu.Header[28]);
            for (int i = 0; i < old.Fields.Count; i++)
                if ((old.Fields[i].Flags & 0x0C) == 0x0C)
                    for (int j = 0; j < neu.Fields.Count; j++)
                        if (neu.Fields[j].Name == old.Fields[i].Name) Array.Copy(old.Header, 32 + 32 * i + 19, neu.Header, 32 + 32 * j + 19, 5);
            foreach (byte[] rec in old.Records)
            {
                byte[] r = neu.NewRecord();
                r[0] = rec[0];
                foreach (VfpField f in old.DataFields)
                    foreach (VfpField g in neu.DataFields)
                        if (g.Name == f.Name)
                        {
                            if (f.Type == 'M') Array.Copy(rec, f.Offset, r, g.Offset, f.Length);
                            else neu.Write(r, g, old.Read(rec, f));
                        }
                neu.Records.Add(r);
            }
            File.Delete(tmp);
            string tmpMemo = Path.ChangeExtension(tmp, ".fpt");
            if (File.Exists(tmpMemo)) File.Delete(tmpMemo);
            neu.Save();
            return new VfpResult { RecordsAffected = 0 };
        }

        static VfpResult Drop(OleDbConnection conn, string text)
        {
            List<VfpTok> t = VfpLexer.Lex(text);
            int p = 1;
            if (!t[p].Is("TABLE")) throw new OleDbException("Command contains unrecognized phrase/keyword.");
            p++;
            string path = VfpPath.Table(conn.Folder, VfpSql.ReadName(t, ref p));
            if (!File.Exists(path)) throw new OleDbException("File '" + Path.GetFileName(path).ToLowerInvariant() + "' does not exist.");
            File.Delete(path);
            foreach (string ext in new[] { ".fpt", ".cdx" })
            {
                string other = VfpPath.FindFile(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path) + ext);
                if (other != null) File.Delete(other);
            }
            return new VfpResult { RecordsAffected = 0 };
        }

        static VfpResult Pack(OleDbConnection conn, string text, bool zap)
        {
            List<VfpTok> t = VfpLexer.Lex(text);
            int p = 1;
            if (t[p].Is("IN")) p++;
            if (t[p].Is("MEMO") || t[p].Is("DBF")) p++;
            string path = t[p].Kind == VfpTokKind.End ? conn.CurrentTable : VfpPath.Table(conn.Folder, VfpSql.ReadName(t, ref p));
            if (path == null) throw new OleDbException("No table is open in the current work area.");
            if (!File.Exists(path)) throw new OleDbException("File '" + Path.GetFileName(path).ToLowerInvariant() + "' does not exist.");
            VfpDbf dbf = VfpDbf.Load(path, true);
            int before = dbf.Records.Count;
            if (zap) dbf.Records.Clear();
            else dbf.Records.RemoveAll(VfpDbf.IsDeleted);
            dbf.Save();
            conn.CurrentTable = path;
            return new VfpResult { RecordsAffected = 0 };
        }
    }
}
