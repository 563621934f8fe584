// Stands in for the FoxPro expression functions and string comparison of the Visual FoxPro OLE DB
// provider (vfpoledb), as SQLite functions and collations that the translated statements call.
using System.Globalization;
using System.Text;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    internal static class VfpFunctions
    {
        static bool registered;
        static readonly object gate = new object();

        public static void Register()
        {
            lock (gate)
            {
                if (registered) return;
                foreach (Type t in typeof(VfpFunctions).GetNestedTypes(Reflection.BindingFlags.NonPublic | Reflection.BindingFlags.Public))
                    if (t.IsSubclassOf(typeof(SqliteFunction)) && !t.IsAbstract) SqliteFunction.RegisterFunction(t);
                registered = true;
            }
        }

        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>
        /// The first error a function met in the running statement; the statement then fails with it.
        /// Kept in a named thread slot: each assembly that uses OleDb has its own copy of these classes,
        /// and SQLite calls whichever copy registered a function last.
        /// </summary>
        internal static string Error
        {
            get { return (string)Threading.Thread.GetData(Threading.Thread.GetNamedDataSlot("VfpOleDb.Error")); }
            set { Threading.Thread.SetData(Threading.Thread.GetNamedDataSlot("VfpOleDb.Error"), value); }
        }

        internal abstract class VfpFn : SqliteFunction
        {
            public sealed override object Invoke(object[] args)
            {
                try { return Call(args); }
                catch (Exception ex)
                {
                    if (Error == null) Error = ex is OverflowException ? "Numeric overflow. Data was lost." : ex.Message;
                    return null;
                }
            }
            protected abstract object Call(object[] a);
        }

        static bool IsNum(object v) { return v is long || v is double || v is int || v is decimal; }
        static double Num(object v)
        {
            if (v == null || v is DBNull) return 0;
            if (v is string)
            {
                double d;
                return double.TryParse(((string)v).Trim(), NumberStyles.Float, Inv, out d) ? d : 0;
            }
            return Convert.ToDouble(v, Inv);
        }
        static string Str(object v)
        {
            if (v == null || v is DBNull) return null;
            if (v is double) return ((double)v).ToString("R", Inv);
            return Convert.ToString(v, Inv);
        }
        static object Number(double d)
        {
            if (d == Math.Floor(d) && Math.Abs(d) < 9e15) return (long)d;
            return d;
        }
        static bool IsNull(object v) { return v == null || v is DBNull; }
        static bool LooksDate(string s) { return VfpDbf.ToDate(s) != null && s.Length >= 10 && s[4] == '-'; }

        // Trailing blanks never count in a comparison; "general" also ignores case.
        [SqliteFunction(Name = "FOXGEN", FuncType = FunctionType.Collation)]
        internal sealed class FoxGeneral : SqliteFunction
        {
            public override int Compare(string a, string b) { return string.Compare(a.TrimEnd(' '), b.TrimEnd(' '), StringComparison.OrdinalIgnoreCase); }
        }

        [SqliteFunction(Name = "FOXMACHINE", FuncType = FunctionType.Collation)]
        internal sealed class FoxMachine : SqliteFunction
        {
            public override int Compare(string a, string b) { return string.CompareOrdinal(a.TrimEnd(' '), b.TrimEnd(' ')); }
        }

        [SqliteFunction(Name = "fox_add", Arguments = 2, FuncType = FunctionType.Scalar)]
        internal sealed class FoxAdd : VfpFn
        {
            protected override object Call(object[] a)
            {
                if (IsNull(a[0]) || IsNull(a[1])) return null;
                if (a[0] is string && IsNum(a[1]) && LooksDate((string)a[0])) return AddDays((string)a[0], Num(a[1]));
                if (a[1] is string && IsNum(a[0]) && LooksDate((string)a[1])) return AddDays((string)a[1], Num(a[0]));
                if (a[0] is string || a[1] is string) return Str(a[0]) + Str(a[1]);
                if (a[0] is long && a[1] is long) return (long)a[0] + (long)a[1];
                return Num(a[0]) + Num(a[1]);
            }
        }

        static string AddDays(string s, double days)
        {
            DateTime d = VfpDbf.ToDate(s).Value;
            return s.Length > 10 ? d.AddSeconds(days).ToString("yyyy-MM-dd HH:mm:ss", Inv) : d.AddDays(days).ToString("yyyy-MM-dd", Inv);
        }

        [SqliteFunction(Name = "fox_sub", Arguments = 2, FuncType = FunctionType.Scalar)]
        internal sealed class FoxSub : VfpFn
        {
            protected override object Call(object[] a)
            {
                if (IsNull(a[0]) || IsNull(a[1])) return null;
                if (a[0] is string && a[1] is string && LooksDate((string)a[0]) && LooksDate((string)a[1]))
                {
                    TimeSpan span = VfpDbf.ToDate(a[0]).Value - VfpDbf.ToDate(a[1]).Value;
                    return ((string)a[0]).Length > 10 ? Number(span.TotalSeconds) : Number(span.TotalDays);
                }
                if (a[0] is string && IsNum(a[1]) && LooksDate((string)a[0])) return AddDays((string)a[0], -Num(a[1]));
                if (a[0] is string && a[1] is string)
                {
                    // FoxPro's "-" joins strings and moves the trailing blanks of the first to the end
                    string x = (string)a[0], y = (string)a[1];
                    string tx = x.TrimEnd(' ');
                    return tx + y + new string(' ', x.Length - tx.Length);
                }
                if (a[0] is long && a[1] is long) return (long)a[0] - (long)a[1];
                return Num(a[0]) - Num(a[1]);
            }
        }

        [SqliteFunction(Name = "fox_pow", Arguments = 2, FuncType = FunctionType.Scalar)]
        internal sealed class FoxPow : VfpFn
        {
            protected override object Call(object[] a) { return IsNull(a[0]) || IsNull(a[1]) ? null : (object)Math.Pow(Num(a[0]), Num(a[1])); }
        }

        // a $ b: a occurs in b
        [SqliteFunction(Name = "fox_contains", Arguments = 2, FuncType = FunctionType.Scalar)]
        internal sealed class FoxContains : VfpFn
        {
            protected override object Call(object[] a)
            {
                if (IsNull(a[0]) || IsNull(a[1])) return null;
                string x = Str(a[0]);
                return x.Length > 0 && Str(a[1]).IndexOf(x, StringComparison.Ordinal) >= 0 ? 1L : 0L;
            }
        }

        [SqliteFunction(Name = "fox_empty", Arguments = 1, FuncType = FunctionType.Scalar)]
        internal sealed class FoxEmpty : VfpFn
        {
            protected override object Call(object[] a)
            {
                object v = a[0];
                if (IsNull(v)) return 1L;
                if (v is string) return ((string)v).Trim(' ', '\t', '\r', '\n').Length == 0 ? 1L : 0L;
                return Num(v) == 0 ? 1L : 0L;
            }
        }

        [SqliteFunction(Name = "fox_evl", Arguments = 2, FuncType = FunctionType.Scalar)]
        internal sealed class FoxEvl : VfpFn
        {
            protected override object Call(object[] a)
            {
                object v = a[0];
                bool empty = IsNull(v) || (v is string ? ((string)v).Trim().Length == 0 : Num(v) == 0);
                return empty ? a[1] : v;
            }
        }

        [SqliteFunction(Name = "fox_right", Arguments = 2, FuncType = FunctionType.Scalar)]
        internal sealed class FoxRight : VfpFn
        {
            protected override object Call(object[] a)
            {
                if (IsNull(a[0])) return null;
                string s = Str(a[0]);
                int n = (int)Num(a[1]);
                return n <= 0 ? "" : n >= s.Length ? s : s.Substring(s.Length - n);
            }
        }

        static string Pad(object[] a, int where)
        {
            string s = Str(a[0]) ?? "";
            if (IsNum(a[0]) && !(a[0] is string)) s = Str(a[0]);
            int n = (int)Num(a[1]);
            string c = a.Length > 2 && !IsNull(a[2]) && Str(a[2]).Length > 0 ? Str(a[2]).Substring(0, 1) : " ";
            if (n <= 0) return "";
            if (s.Length >= n) return where == 0 ? s.Substring(s.Length - n) : s.Substring(0, n);
            int fill = n - s.Length;
            if (where == 0) return new string(c[0], fill) + s;
            if (where == 1) return s + new string(c[0], fill);
            return new string(c[0], fill / 2) + s + new string(c[0], fill - fill / 2);
        }

        [SqliteFunction(Name = "fox_padl", Arguments = -1, FuncType = FunctionType.Scalar)]
        internal sealed class FoxPadl : VfpFn { protected override object Call(object[] a) { return IsNull(a[0]) ? null : Pad(a, 0); } }

        [SqliteFunction(Name = "fox_padr", Arguments = -1, FuncType = FunctionType.Scalar)]
        internal sealed class FoxPadr : VfpFn { protected override object Call(object[] a) { return IsNull(a[0]) ? null : Pad(a, 1); } }

        [SqliteFunction(Name = "fox_padc", Arguments = -1, FuncType = FunctionType.Scalar)]
        internal sealed class FoxPadc : VfpFn { protected override object Call(object[] a) { return IsNull(a[0]) ? null : Pad(a, 2); } }

        // STR(n [, len [, dec]]): right-aligned, 10 wide by default, asterisks when it does not fit
        [SqliteFunction(Name = "fox_str", Arguments = -1, FuncType = FunctionType.Scalar)]
        internal sealed class FoxStr : VfpFn
        {
            protected override object Call(object[] a)
            {
                if (IsNull(a[0])) return null;
                double d = Num(a[0]);
                int len = a.Length > 1 ? (int)Num(a[1]) : 10;
                int dec = a.Length > 2 ? (int)Num(a[2]) : 0;
                string s = Math.Round((decimal)d, dec, MidpointRounding.AwayFromZero).ToString("F" + dec, Inv);
                if (s.Length > len)
                {
                    // fewer decimals first, then asterisks
                    string whole = Math.Round((decimal)d, 0, MidpointRounding.AwayFromZero).ToString("F0", Inv);
                    if (whole.Length > len) return new string('*', len);
                    int room = len - whole.Length - 1;
                    s = room > 0 ? Math.Round((decimal)d, room, MidpointRounding.AwayFromZero).ToString("F" + room, Inv) : whole;
                }
                return s.PadLeft(len);
            }
        }

        // a value as text, without padding (TRANSFORM and CAST ... AS C)
        [SqliteFunction(Name = "fox_str0", Arguments = 1, FuncType = FunctionType.Scalar)]
        internal sealed class FoxStr0 : VfpFn
        {
            protected override object Call(object[] a) { return IsNull(a[0]) ? "" : Str(a[0]); }
        }

        [SqliteFunction(Name = "fox_val", Arguments = 1, FuncType = FunctionType.Scalar)]
        internal sealed class FoxVal : VfpFn
        {
            protected override object Call(object[] a)
            {
                if (IsNull(a[0])) return 0L;
                if (!(a[0] is string)) return a[0];
                string s = ((string)a[0]).TrimStart();
                int i = 0;
                if (i < s.Length && (s[i] == '-' || s[i] == '+')) i++;
                while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                double d;
                return double.TryParse(s.Substring(0, i), NumberStyles.Float, Inv, out d) ? Number(d) : 0L;
            }
        }

        [SqliteFunction(Name = "fox_dtos", Arguments = 1, FuncType = FunctionType.Scalar)]
        internal sealed class FoxDtos : VfpFn
        {
            protected override object Call(object[] a)
            {
                DateTime? d = VfpDbf.ToDate(IsNull(a[0]) ? null : a[0]);
                return d == null ? "        " : d.Value.ToString("yyyyMMdd", Inv);
            }
        }

        // SET DATE AMERICAN with the century: mm/dd/yyyy
        [SqliteFunction(Name = "fox_dtoc", Arguments = -1, FuncType = FunctionType.Scalar)]
        internal sealed class FoxDtoc : VfpFn
        {
            protected override object Call(object[] a)
            {
                DateTime? d = VfpDbf.ToDate(IsNull(a[0]) ? null : a[0]);
                if (a.Length > 1 && Num(a[1]) == 1) return d == null ? "        " : d.Value.ToString("yyyyMMdd", Inv);
                return d == null ? "  /  /    " : d.Value.ToString("MM/dd/yyyy", Inv);
            }
        }

        [SqliteFunction(Name = "fox_ttoc", Arguments = -1, FuncType = FunctionType.Scalar)]
        internal sealed class FoxTtoc : VfpFn
        {
            protected override object Call(object[] a)
            {
                DateTime? d = VfpDbf.ToDate(IsNull(a[0]) ? null : a[0]);
                if (d == null) return null;
                if (a.Length > 1 && Num(a[1]) == 1) return d.Value.ToString("yyyyMMddHHmmss", Inv);
                return d.Value.ToString("MM/dd/yyyy hh:mm:ss tt", Inv);
            }
        }

        [SqliteFunction(Name = "fox_ctod", Arguments = 1, FuncType = FunctionType.Scalar)]
        internal sealed class FoxCtod : VfpFn
        {
            protected override object Call(object[] a)
            {
                string s = Str(a[0]);
                if (s == null) return null;
                s = s.Trim().TrimStart('^');
                DateTime d;
                if (DateTime.TryParseExact(s, new[] { "M/d/yyyy", "M/d/yy", "yyyy-M-d", "yyyy/M/d", "M-d-yyyy", "M.d.yyyy" }, Inv, DateTimeStyles.None, out d))
                    return d.ToString("yyyy-MM-dd", Inv);
                return null;
            }
        }

        [SqliteFunction(Name = "fox_date", Arguments = 3, FuncType = FunctionType.Scalar)]
        internal sealed class FoxDate : VfpFn
        {
            protected override object Call(object[] a)
            {
                try { return new DateTime((int)Num(a[0]), (int)Num(a[1]), (int)Num(a[2])).ToString("yyyy-MM-dd", Inv); }
                catch { return null; }
            }
        }

        [SqliteFunction(Name = "fox_datetime", Arguments = -1, FuncType = FunctionType.Scalar)]
        internal sealed class FoxDateTime : VfpFn
        {
            protected override object Call(object[] a)
            {
                try
                {
                    DateTime d = new DateTime((int)Num(a[0]), (int)Num(a[1]), (int)Num(a[2]), a.Length > 3 ? (int)Num(a[3]) : 0, a.Length > 4 ? (int)Num(a[4]) : 0, a.Length > 5 ? (int)Num(a[5]) : 0);
                    return d.ToString("yyyy-MM-dd HH:mm:ss", Inv);
                }
                catch { return null; }
            }
        }

        [SqliteFunction(Name = "fox_gomonth", Arguments = 2, FuncType = FunctionType.Scalar)]
        internal sealed class FoxGomonth : VfpFn
        {
            protected override object Call(object[] a)
            {
                DateTime? d = VfpDbf.ToDate(IsNull(a[0]) ? null : a[0]);
                return d == null ? null : d.Value.AddMonths((int)Num(a[1])).ToString("yyyy-MM-dd", Inv);
            }
        }

        [SqliteFunction(Name = "fox_cdow", Arguments = 1, FuncType = FunctionType.Scalar)]
        internal sealed class FoxCdow : VfpFn
        {
            protected override object Call(object[] a)
            {
                DateTime? d = VfpDbf.ToDate(IsNull(a[0]) ? null : a[0]);
                return d == null ? "" : d.Value.DayOfWeek.ToString();
            }
        }

        [SqliteFunction(Name = "fox_cmonth", Arguments = 1, FuncType = FunctionType.Scalar)]
        internal sealed class FoxCmonth : VfpFn
        {
            protected override object Call(object[] a)
            {
                DateTime? d = VfpDbf.ToDate(IsNull(a[0]) ? null : a[0]);
                return d == null ? "" : d.Value.ToString("MMMM", Inv);
            }
        }

        // ROUND rounds half away from zero, as FoxPro does
        [SqliteFunction(Name = "fox_round", Arguments = -1, FuncType = FunctionType.Scalar)]
        internal sealed class FoxRound : VfpFn
        {
            protected override object Call(object[] a)
            {
                if (IsNull(a[0])) return null;
                int n = a.Length > 1 ? (int)Num(a[1]) : 0;
                decimal v = (decimal)Num(a[0]);
                if (n >= 0) return (double)Math.Round(v, Math.Min(n, 15), MidpointRounding.AwayFromZero);
                decimal f = (decimal)Math.Pow(10, -n);
                return (double)(Math.Round(v / f, 0, MidpointRounding.AwayFromZero) * f);
            }
        }

        [SqliteFunction(Name = "fox_int", Arguments = 1, FuncType = FunctionType.Scalar)]
        internal sealed class FoxInt : VfpFn
        {
            protected override object Call(object[] a) { return IsNull(a[0]) ? null : (object)(long)Math.Truncate(Num(a[0])); }
        }

        [SqliteFunction(Name = "fox_ceiling", Arguments = 1, FuncType = FunctionType.Scalar)]
        internal sealed class FoxCeiling : VfpFn
        {
            protected override object Call(object[] a) { return IsNull(a[0]) ? null : (object)(long)Math.Ceiling(Num(a[0])); }
        }

        [SqliteFunction(Name = "fox_floor", Arguments = 1, FuncType = FunctionType.Scalar)]
        internal sealed class FoxFloor : VfpFn
        {
            protected override object Call(object[] a) { return IsNull(a[0]) ? null : (object)(long)Math.Floor(Num(a[0])); }
        }

        [SqliteFunction(Name = "fox_sign", Arguments = 1, FuncType = FunctionType.Scalar)]
        internal sealed class FoxSign : VfpFn
        {
            protected override object Call(object[] a) { return IsNull(a[0]) ? null : (object)(long)Math.Sign(Num(a[0])); }
        }

        // MOD takes the sign of the divisor
        [SqliteFunction(Name = "fox_mod", Arguments = 2, FuncType = FunctionType.Scalar)]
        internal sealed class FoxMod : VfpFn
        {
            protected override object Call(object[] a)
            {
                if (IsNull(a[0]) || IsNull(a[1])) return null;
                double x = Num(a[0]), y = Num(a[1]);
                if (y == 0) return null;
                double r = x - y * Math.Floor(x / y);
                return Number(r);
            }
        }

        [SqliteFunction(Name = "fox_space", Arguments = 1, FuncType = FunctionType.Scalar)]
        internal sealed class FoxSpace : VfpFn
        {
            protected override object Call(object[] a) { return new string(' ', Math.Max(0, (int)Num(a[0]))); }
        }

        [SqliteFunction(Name = "fox_replicate", Arguments = 2, FuncType = FunctionType.Scalar)]
        internal sealed class FoxReplicate : VfpFn
        {
            protected override object Call(object[] a)
            {
                StringBuilder sb = new StringBuilder();
                string s = Str(a[0]) ?? "";
                for (int i = 0; i < (int)Num(a[1]); i++) sb.Append(s);
                return sb.ToString();
            }
        }

        [SqliteFunction(Name = "fox_occurs", Arguments = 2, FuncType = FunctionType.Scalar)]
        internal sealed class FoxOccurs : VfpFn
        {
            protected override object Call(object[] a)
            {
                string x = Str(a[0]) ?? "", s = Str(a[1]) ?? "";
                if (x.Length == 0) return 0L;
                long n = 0;
                for (int i = s.IndexOf(x, StringComparison.Ordinal); i >= 0; i = s.IndexOf(x, i + x.Length, StringComparison.Ordinal)) n++;
                return n;
            }
        }

        [SqliteFunction(Name = "fox_proper", Arguments = 1, FuncType = FunctionType.Scalar)]
        internal sealed class FoxProper : VfpFn
        {
            protected override object Call(object[] a)
            {
                string s = Str(a[0]);
                if (s == null) return null;
                char[] c = s.ToLowerInvariant().ToCharArray();
                for (int i = 0; i < c.Length; i++) if (i == 0 || c[i - 1] == ' ') c[i] = char.ToUpperInvariant(c[i]);
                return new string(c);
            }
        }
    }
}
