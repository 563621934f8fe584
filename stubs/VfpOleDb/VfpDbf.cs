// Stands in for the table storage of the Visual FoxPro OLE DB provider (vfpoledb): reads and writes
// the FoxPro/dBASE table files themselves (.dbf, with memo fields in .fpt), so the tables the host
// program keeps are read as they are and what the code writes is a table the host can open. A table
// of a database container names its .dbc in its header (the backlink); the .dbc, itself a table
// (memo in .dct), holds the table's long field names.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace System.Data.OleDb
{
    internal sealed class VfpField
    {
        public string Name;      // lower case, as the provider returns it
        public char Type;        // C N F D L I Y T M B V G W Q 0
        public int Offset;
        public int Length;
        public int Decimals;
        public byte Flags;
        public int NullBit = -1;
        public int VarBit = -1;
        public bool IsSystem { get { return (Flags & 0x01) != 0 || Type == '0'; } }
        public bool Nullable { get { return (Flags & 0x02) != 0; } }
    }

    /// <summary>One table file held in memory: header, field list and the raw records.</summary>
    internal sealed class VfpDbf
    {
        public string Path;
        public byte[] Header;
        public List<VfpField> Fields = new List<VfpField>();
        public List<byte[]> Records = new List<byte[]>();
        public int RecordLength;
        public Encoding Enc;
        VfpField nullFlags;
        byte[] memo;              // .fpt contents, read on first use
        string memoPath;
        int memoBlock = 64;
        bool memoDirty;

        public IEnumerable<VfpField> DataFields
        {
            get { foreach (VfpField f in Fields) if (!f.IsSystem) yield return f; }
        }

        static Encoding EncodingFor(byte cp)
        {
            int page = 1252;
            switch (cp)
            {
                case 0x01: page = 437; break;
                case 0x02: page = 850; break;
                case 0x64: page = 852; break;
                case 0x65: page = 866; break;
                case 0xC8: page = 1250; break;
                case 0xC9: page = 1251; break;
            }
            try { return Encoding.GetEncoding(page); }
            catch { return Encoding.GetEncoding(28591); }
        }

        public static VfpDbf Load(string path, bool withRecords)
        {
            byte[] data = File.ReadAllBytes(path);
            if (data.Length < 33) throw new OleDbException("Not a table: '" + System.IO.Path.GetFileName(path) + "'.");
            VfpDbf t = new VfpDbf();
            t.Path = path;
            int count = BitConverter.ToInt32(data, 4);
            int headerLen = BitConverter.ToUInt16(data, 8);
            t.RecordLength = BitConverter.ToUInt16(data, 10);
            t.Enc = EncodingFor(data[29]);
            if (headerLen > data.Length || t.RecordLength <= 0) throw new OleDbException("Table '" + System.IO.Path.GetFileName(path) + "' has become corrupted.");
            t.Header = new byte[headerLen];
            Array.Copy(data, t.Header, headerLen);
            bool vfp = data[0] == 0x30 || data[0] == 0x31 || data[0] == 0x32;
            int offset = 1;
            for (int p = 32; p + 32 <= headerLen && data[p] != 0x0D; p += 32)
            {
                VfpField f = new VfpField();
                int n = 0;
                while (n < 11 && data[p + n] != 0) n++;
                f.Name = Encoding.ASCII.GetString(data, p, n).Trim().ToLowerInvariant();
                f.Type = char.ToUpperInvariant((char)data[p + 11]);
                f.Offset = vfp ? BitConverter.ToInt32(data, p + 12) : offset;
                f.Length = data[p + 16];
                f.Decimals = data[p + 17];
                if (f.Type == 'C' && !vfp) f.Length += data[p + 17] << 8;   // long character fields of dBASE/Clipper
                if (f.Type == 'C' && !vfp) f.Decimals = 0;
                f.Flags = vfp ? data[p + 18] : (byte)0;
                if (f.Offset <= 0) f.Offset = offset;
                offset = f.Offset + f.Length;
                t.Fields.Add(f);
            }
            // a table of a database container: the .dbc's path follows the field list, the long names are there
            int end = 32 + 32 * t.Fields.Count + 1;
            string backlink = vfp && end + 263 <= headerLen ? Encoding.ASCII.GetString(data, end, 263).Split('\0')[0].Trim() : "";
            if (backlink.Length > 0)
            {
                string dbc = VfpPath.Table(System.IO.Path.GetDirectoryName(path), backlink);
                if (!File.Exists(dbc)) throw new OleDbException("File '" + System.IO.Path.GetFileName(dbc).ToLowerInvariant() + "' does not exist.");
                List<string> names = VfpDbc.FieldNames(dbc, System.IO.Path.GetFileNameWithoutExtension(path));
                int i = 0;
                foreach (VfpField f in t.DataFields)
                    if (i < names.Count) f.Name = names[i++];
            }
            int bit = 0;
            foreach (VfpField f in t.Fields)
            {
                if (f.Type == '0') { t.nullFlags = f; continue; }
                if (f.Type == 'V' || f.Type == 'Q') f.VarBit = bit++;
                if (f.Nullable) f.NullBit = bit++;
            }
            if (withRecords)
            {
                long avail = (data.Length - headerLen) / t.RecordLength;
                if (count > avail) count = (int)avail;
                for (int i = 0; i < count; i++)
                {
                    byte[] r = new byte[t.RecordLength];
                    Array.Copy(data, headerLen + i * t.RecordLength, r, 0, t.RecordLength);
                    t.Records.Add(r);
                }
            }
            return t;
        }

        public static bool IsDeleted(byte[] rec) { return rec[0] == (byte)'*'; }

        bool GetBit(byte[] rec, int bit)
        {
            if (nullFlags == null || bit < 0) return false;
            int b = bit / 8;
            if (b >= nullFlags.Length) return false;
            return (rec[nullFlags.Offset + b] & (1 << (bit % 8))) != 0;
        }

        void SetBit(byte[] rec, int bit, bool on)
        {
            if (nullFlags == null || bit < 0) return;
            int b = bit / 8;
            if (b >= nullFlags.Length) return;
            if (on) rec[nullFlags.Offset + b] |= (byte)(1 << (bit % 8));
            else rec[nullFlags.Offset + b] &= (byte)~(1 << (bit % 8));
        }

        // ---------- reading: a field as the value kept in SQLite (string, long, double or null) ----------

        public object Read(byte[] rec, VfpField f)
        {
            if (f.NullBit >= 0 && GetBit(rec, f.NullBit)) return null;
            switch (f.Type)
            {
                case 'C':
                    return Enc.GetString(rec, f.Offset, f.Length);
                case 'V':
                    {
                        int len = f.Length;
                        if (GetBit(rec, f.VarBit)) len = rec[f.Offset + f.Length - 1];
                        return Enc.GetString(rec, f.Offset, Math.Min(len, f.Length));
                    }
                case 'N':
                case 'F':
                    {
                        string s = Encoding.ASCII.GetString(rec, f.Offset, f.Length).Trim();
                        double d;
                        if (s.Length == 0 || !double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return 0.0;
                        return d;
                    }
                case 'D':
                    {
                        string s = Encoding.ASCII.GetString(rec, f.Offset, 8).Trim();
                        DateTime dt;
                        if (s.Length == 8 && DateTime.TryParseExact(s, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
                            return dt.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                        return "";
                    }
                case 'T':
                    {
                        int jd = BitConverter.ToInt32(rec, f.Offset);
                        int ms = BitConverter.ToInt32(rec, f.Offset + 4);
                        if (jd == 0) return "";
                        DateTime dt = new DateTime(1, 1, 1).AddDays(jd - 1721426).AddMilliseconds(ms);
                        return dt.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    }
                case 'L':
                    {
                        char c = (char)rec[f.Offset];
                        return (c == 'T' || c == 't' || c == 'Y' || c == 'y') ? 1L : 0L;
                    }
                case 'I':
                    return (long)BitConverter.ToInt32(rec, f.Offset);
                case 'Y':
                    return BitConverter.ToInt64(rec, f.Offset) / 10000.0;
                case 'B':
                    return BitConverter.ToDouble(rec, f.Offset);
                case 'M':
                    {
                        int block = MemoPointer(rec, f);
                        return block <= 0 ? "" : ReadMemo(block);
                    }
                default:
                    return null;
            }
        }

        int MemoPointer(byte[] rec, VfpField f)
        {
            if (f.Length == 4) return BitConverter.ToInt32(rec, f.Offset);
            string s = Encoding.ASCII.GetString(rec, f.Offset, f.Length).Trim();
            int n;
            return int.TryParse(s, out n) ? n : 0;
        }

        string MemoFile()
        {
            if (memoPath == null)
            {
                string dir = System.IO.Path.GetDirectoryName(Path);
                string name = System.IO.Path.GetFileNameWithoutExtension(Path) + MemoExt(Path);
                memoPath = VfpPath.FindFile(dir, name) ?? System.IO.Path.Combine(dir, name);
            }
            return memoPath;
        }

        /// <summary>The memo file's extension: .fpt of a table, .dct of a database container (upper case beside an upper-case name).</summary>
        static string MemoExt(string path)
        {
            string ext = System.IO.Path.GetExtension(path);
            string memo = ext.Equals(".dbc", StringComparison.OrdinalIgnoreCase) ? ".dct" : ".fpt";
            return ext == ext.ToUpperInvariant() && ext != "" ? memo.ToUpperInvariant() : memo;
        }

        void LoadMemo()
        {
            if (memo != null) return;
            string p = MemoFile();
            if (File.Exists(p)) memo = File.ReadAllBytes(p);
            else
            {
                memo = new byte[512];
                WriteBE(memo, 0, 512 / 64);
                memo[6] = 0; memo[7] = 64;
                memoDirty = true;
            }
            if (memo.Length >= 8)
            {
                int bs = (memo[6] << 8) | memo[7];
                memoBlock = bs > 0 ? bs : 1;
            }
        }

        string ReadMemo(int block)
        {
            LoadMemo();
            long pos = (long)block * memoBlock;
            if (pos + 8 > memo.Length) return "";
            int len = ReadBE(memo, (int)pos + 4);
            if (len < 0 || pos + 8 + len > memo.Length) len = (int)Math.Max(0, memo.Length - pos - 8);
            return Enc.GetString(memo, (int)pos + 8, len);
        }

        int WriteMemo(string text)
        {
            LoadMemo();
            byte[] bytes = Enc.GetBytes(text);
            int next = ReadBE(memo, 0);
            long pos = (long)next * memoBlock;
            long end = pos + 8 + bytes.Length;
            long newNext = (end + memoBlock - 1) / memoBlock;
            byte[] grown = new byte[newNext * memoBlock];
            Array.Copy(memo, grown, Math.Min(memo.Length, grown.Length));
            WriteBE(grown, (int)pos, 1);
            WriteBE(grown, (int)pos + 4, bytes.Length);
            Array.Copy(bytes, 0, grown, pos + 8, bytes.Length);
            WriteBE(grown, 0, (int)newNext);
            memo = grown;
            memoDirty = true;
            return next;
        }

        static int ReadBE(byte[] b, int p) { return (b[p] << 24) | (b[p + 1] << 16) | (b[p + 2] << 8) | b[p + 3]; }
        static void WriteBE(byte[] b, int p, int v) { b[p] = (byte)(v >> 24); b[p + 1] = (byte)(v >> 16); b[p + 2] = (byte)(v >> 8); b[p + 3] = (byte)v; }

        // ---------- writing ----------

        public byte[] NewRecord()
        {
            byte[] r = new byte[RecordLength];
            for (int i = 0; i < r.Length; i++) r[i] = (byte)' ';
            foreach (VfpField f in Fields)
            {
                if (f.Type == 'I' || f.Type == 'Y' || f.Type == 'B' || f.Type == 'T' || f.Type == '0' || (f.Type == 'M' && f.Length == 4) || f.Type == 'G' || f.Type == 'W' || f.Type == 'Q')
                    for (int i = 0; i < f.Length; i++) r[f.Offset + i] = 0;
                if (f.Type == 'L') r[f.Offset] = (byte)'F';
                if (f.Type == 'N' || f.Type == 'F') Write(r, f, 0L);
            }
            return r;
        }

        static double ToDouble(object v)
        {
            if (v == null) return 0;
            if (v is string)
            {
                double d;
                string s = ((string)v).Trim();
                return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
            }
            return Convert.ToDouble(v, CultureInfo.InvariantCulture);
        }

        internal static DateTime? ToDate(object v)
        {
            if (v == null) return null;
            if (v is DateTime) return (DateTime)v;
            string s = Convert.ToString(v, CultureInfo.InvariantCulture).Trim();
            if (s.Length == 0) return null;
            DateTime dt;
            if (DateTime.TryParseExact(s, new[] { "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss.fff", "yyyy-MM-dd HH:mm", "yyyyMMdd", "yyyy-MM-ddTHH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
                return dt;
            return null;
        }

        static bool ToBool(object v)
        {
            if (v == null) return false;
            if (v is string)
            {
                string s = ((string)v).Trim().ToUpperInvariant();
                return s == "T" || s == "Y" || s == ".T." || s == "TRUE" || s == "1";
            }
            return ToDouble(v) != 0;
        }

        /// <summary>Puts a SQLite value into the record bytes of field f.</summary>
        public void Write(byte[] rec, VfpField f, object v)
        {
            if (v == null && f.NullBit >= 0)
            {
                SetBit(rec, f.NullBit, true);
                for (int i = 0; i < f.Length; i++) rec[f.Offset + i] = (f.Type == 'C' || f.Type == 'N' || f.Type == 'F' || f.Type == 'D' || f.Type == 'L') ? (byte)' ' : (byte)0;
                return;
            }
            SetBit(rec, f.NullBit, false);
            switch (f.Type)
            {
                case 'C':
                case 'V':
                    {
                        string s = v == null ? "" : (v is double ? ((double)v).ToString(CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture));
                        byte[] b = Enc.GetBytes(s);
                        int n = Math.Min(b.Length, f.Length);
                        for (int i = 0; i < f.Length; i++) rec[f.Offset + i] = i < n ? b[i] : (byte)' ';
                        if (f.Type == 'V')
                        {
                            bool shortVal = n < f.Length;
                            SetBit(rec, f.VarBit, shortVal);
                            if (shortVal) rec[f.Offset + f.Length - 1] = (byte)n;
                            for (int i = n; i < f.Length - (shortVal ? 1 : 0); i++) rec[f.Offset + i] = 0;
                        }
                        break;
                    }
                case 'N':
                case 'F':
                    {
                        double d = ToDouble(v);
                        string s = Math.Round((decimal)Math.Max(Math.Min(d, 7.9e27), -7.9e27), Math.Min(f.Decimals, 15), MidpointRounding.AwayFromZero).ToString("F" + f.Decimals, CultureInfo.InvariantCulture);
                        if (s.Length > f.Length) s = new string('*', f.Length);
                        s = s.PadLeft(f.Length);
                        for (int i = 0; i < f.Length; i++) rec[f.Offset + i] = (byte)s[i];
                        break;
                    }
                case 'D':
                    {
                        DateTime? dt = ToDate(v);
                        string s = (dt == null || dt.Value.Date == new DateTime(1899, 12, 30)) ? "        " : dt.Value.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
                        for (int i = 0; i < 8; i++) rec[f.Offset + i] = (byte)s[i];
                        break;
                    }
                case 'T':
                    {
                        DateTime? dt = ToDate(v);
                        int jd = 0, ms = 0;
                        if (dt != null && dt.Value != new DateTime(1899, 12, 30))
                        {
                            jd = (int)(dt.Value.Date - new DateTime(1, 1, 1)).TotalDays + 1721426;
                            ms = (int)Math.Round(dt.Value.TimeOfDay.TotalMilliseconds / 1000.0) * 1000;
                        }
                        Array.Copy(BitConverter.GetBytes(jd), 0, rec, f.Offset, 4);
                        Array.Copy(BitConverter.GetBytes(ms), 0, rec, f.Offset + 4, 4);
                        break;
                    }
                case 'L':
                    rec[f.Offset] = ToBool(v) ? (byte)'T' : (byte)'F';
                    break;
                case 'I':
                    Array.Copy(BitConverter.GetBytes((int)Math.Round(ToDouble(v))), 0, rec, f.Offset, 4);
                    break;
                case 'Y':
                    Array.Copy(BitConverter.GetBytes((long)Math.Round(ToDouble(v) * 10000)), 0, rec, f.Offset, 8);
                    break;
                case 'B':
                    Array.Copy(BitConverter.GetBytes(ToDouble(v)), 0, rec, f.Offset, 8);
                    break;
                case 'M':
                    {
                        string s = v == null ? "" : Convert.ToString(v, CultureInfo.InvariantCulture);
                        int block = s.Length == 0 ? 0 : WriteMemo(s);
                        if (f.Length == 4) Array.Copy(BitConverter.GetBytes(block), 0, rec, f.Offset, 4);
                        else
                        {
                            string t = block == 0 ? new string(' ', f.Length) : block.ToString(CultureInfo.InvariantCulture).PadLeft(f.Length);
                            for (int i = 0; i < f.Length; i++) rec[f.Offset + i] = (byte)t[i];
                        }
                        break;
                    }
            }
        }

        /// <summary>Writes the whole table (header, records, end mark) and the memo file if it changed.</summary>
        public void Save()
        {
            byte[] h = (byte[])Header.Clone();
            DateTime now = DateTime.Now;
            h[1] = (byte)(now.Year % 100); h[2] = (byte)now.Month; h[3] = (byte)now.Day;
            Array.Copy(BitConverter.GetBytes(Records.Count), 0, h, 4, 4);
            using (FileStream fs = new FileStream(Path, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                fs.Write(h, 0, h.Length);
                foreach (byte[] r in Records) fs.Write(r, 0, r.Length);
                fs.WriteByte(0x1A);
            }
            SaveMemo();
        }

        /// <summary>Adds records at the end of the file without rewriting the records before them.</summary>
        public void Append(List<byte[]> recs)
        {
            if (recs.Count == 0) return;
            using (FileStream fs = new FileStream(Path, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
            {
                byte[] h = new byte[12];
                fs.Read(h, 0, 12);
                int count = BitConverter.ToInt32(h, 4);
                int headerLen = BitConverter.ToUInt16(h, 8);
                long avail = (fs.Length - headerLen) / RecordLength;
                if (count > avail) count = (int)avail;
                fs.Position = headerLen + (long)count * RecordLength;
                foreach (byte[] r in recs) fs.Write(r, 0, r.Length);
                fs.WriteByte(0x1A);
                fs.SetLength(fs.Position);
                byte[] hd = (byte[])Header.Clone();
                DateTime now = DateTime.Now;
                hd[1] = (byte)(now.Year % 100); hd[2] = (byte)now.Month; hd[3] = (byte)now.Day;
                Array.Copy(BitConverter.GetBytes(count + recs.Count), 0, hd, 4, 4);
                fs.Position = 0;
                fs.Write(hd, 0, Math.Min(hd.Length, headerLen));
            }
            SaveMemo();
        }

        void SaveMemo()
        {
            if (memoDirty && memo != null)
            {
                File.WriteAllBytes(MemoFile(), memo);
                memoDirty = false;
            }
        }

        /// <summary>
        /// Creates an empty Visual FoxPro table (and its memo file when it has memo fields): a free
        /// table, or with a backlink a table of that database, whose field names in the file are the
        /// first ten characters of the long ones, a repeated one ending in a number.
        /// </summary>
        public static void Create(string path, List<VfpField> fields, string backlink = null)
        {
            bool hasMemo = false, hasNull = false;
            int offset = 1, bit = 0;
            foreach (VfpField f in fields)
            {
                f.Offset = offset;
                offset += f.Length;
                if (f.Type == 'M' || f.Type == 'G' || f.Type == 'W') hasMemo = true;
                if (f.Nullable) { hasNull = true; f.NullBit = bit++; }
            }
            List<VfpField> all = new List<VfpField>(fields);
            if (hasNull)
                all.Add(new VfpField { Name = "_nullflags", Type = '0', Offset = offset, Length = Math.Max(1, (bit + 7) / 8), Flags = 0x05 });
            int recLen = 1;
            foreach (VfpField f in all) recLen += f.Length;
            int headerLen = 32 + 32 * all.Count + 1 + 263;
            byte[] h = new byte[headerLen];
            h[0] = 0x30;
            DateTime now = DateTime.Now;
            h[1] = (byte)(now.Year % 100); h[2] = (byte)now.Month; h[3] = (byte)now.Day;
            Array.Copy(BitConverter.GetBytes((ushort)headerLen), 0, h, 8, 2);
            Array.Copy(BitConverter.GetBytes((ushort)recLen), 0, h, 10, 2);
            h[28] = (byte)(hasMemo ? 0x02 : 0);
            h[29] = 0x03;
            int p = 32;
            List<string> shortNames = new List<string>();
            foreach (VfpField f in all)
            {
                string name = f.Name.Length > 10 ? f.Name.Substring(0, 10) : f.Name;
                for (int n = 1; backlink != null && shortNames.Contains(name); n++)
                    name = name.Substring(0, Math.Min(name.Length, 10 - n.ToString().Length)) + n;
                shortNames.Add(name);
                byte[] nm = Encoding.ASCII.GetBytes(name.ToUpperInvariant());
                Array.Copy(nm, 0, h, p, nm.Length);
                h[p + 11] = (byte)f.Type;
                Array.Copy(BitConverter.GetBytes(f.Offset), 0, h, p + 12, 4);
                h[p + 16] = (byte)f.Length;
                h[p + 17] = (byte)f.Decimals;
                h[p + 18] = f.Flags;
                p += 32;
            }
            h[p] = 0x0D;
            if (backlink != null)
                Encoding.ASCII.GetBytes(backlink, 0, Math.Min(backlink.Length, 263), h, p + 1);
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                fs.Write(h, 0, h.Length);
                fs.WriteByte(0x1A);
            }
            if (hasMemo)
            {
                byte[] m = new byte[512];
                WriteBE(m, 0, 512 / 64);
                m[7] = 64;
                File.WriteAllBytes(System.IO.Path.ChangeExtension(path, MemoExt(path)), m);
            }
        }
    }

    /// <summary>
    /// A database container (.dbc): records of OBJECTID, PARENTID, OBJECTTYPE ("Database", "Table",
    /// "Field", ...) and OBJECTNAME; a table's fields are the "Field" records under its "Table"
    /// record, in field order.
    /// </summary>
    internal static class VfpDbc
    {
        static VfpField Field(VfpDbf dbc, string name)
        {
            foreach (VfpField f in dbc.DataFields)
                if (f.Name == name) return f;
            throw new OleDbException("File '" + Path.GetFileName(dbc.Path).ToLowerInvariant() + "' is not a database.");
        }

        static string Text(VfpDbf dbc, byte[] rec, string field)
        {
            return Convert.ToString(dbc.Read(rec, Field(dbc, field))).Trim();
        }

        /// <summary>The long field names of the table, in lower case as the provider returns names.</summary>
        public static List<string> FieldNames(string path, string table)
        {
            VfpDbf dbc = VfpDbf.Load(path, true);
            List<string> names = new List<string>();
            long id = -1;
            foreach (byte[] rec in dbc.Records)
            {
                if (VfpDbf.IsDeleted(rec)) continue;
                string type = Text(dbc, rec, "objecttype");
                if (id < 0 && type == "Table" && string.Equals(Text(dbc, rec, "objectname"), table, StringComparison.OrdinalIgnoreCase))
                    id = (long)dbc.Read(rec, Field(dbc, "objectid"));
                else if (id >= 0 && type == "Field" && (long)dbc.Read(rec, Field(dbc, "parentid")) == id)
                    names.Add(Text(dbc, rec, "objectname").ToLowerInvariant());
            }
            return names;
        }

        /// <summary>An empty database: the table of its objects with the database's own records.</summary>
        public static void Create(string path)
        {
            List<VfpField> fields = new List<VfpField>
            {
                new VfpField { Name = "objectid", Type = 'I', Length = 4 }, new VfpField { Name = "parentid", Type = 'I', Length = 4 },
                new VfpField { Name = "objecttype", Type = 'C', Length = 10 }, new VfpField { Name = "objectname", Type = 'C', Length = 128 },
                new VfpField { Name = "property", Type = 'M', Length = 4 }, new VfpField { Name = "code", Type = 'M', Length = 4 },
                new VfpField { Name = "riinfo", Type = 'C', Length = 6 }, new VfpField { Name = "user", Type = 'M', Length = 4 }
            };
            VfpDbf.Create(path, fields);
            VfpDbf dbc = VfpDbf.Load(path, true);
            dbc.Header[28] |= 0x04;
            Add(dbc, "Database", 1, "Database", "TransactionLog", "StoredProceduresSource", "StoredProceduresObject", "StoredProceduresDependencies");
        }

        /// <summary>Adds the "Table" record of a new table and a "Field" record for each of its fields.</summary>
        public static void AddTable(string path, string table, List<VfpField> fields)
        {
            VfpDbf dbc = VfpDbf.Load(path, true);
            int id = Add(dbc, "Table", 1, table.ToLowerInvariant());
            List<string> names = new List<string>();
            foreach (VfpField f in fields) names.Add(f.Name);
            Add(dbc, "Field", id, names.ToArray());
        }

        /// <summary>Records of one type under a parent, numbered on from the last; gives the first one's id.</summary>
        static int Add(VfpDbf dbc, string type, int parent, params string[] names)
        {
            int next = 1;
            foreach (byte[] rec in dbc.Records)
                next = Math.Max(next, (int)(long)dbc.Read(rec, Field(dbc, "objectid")) + 1);
            int first = next;
            foreach (string name in names)
            {
                byte[] rec = dbc.NewRecord();
                dbc.Write(rec, Field(dbc, "objectid"), (long)next);
                dbc.Write(rec, Field(dbc, "parentid"), (long)parent);
                dbc.Write(rec, Field(dbc, "objecttype"), type);
                dbc.Write(rec, Field(dbc, "objectname"), name);
                dbc.Records.Add(rec);
                next++;
            }
            dbc.Save();
            return first;
        }
    }

    /// <summary>Finds table files under the Data Source folder without regard to case.</summary>
    internal static class VfpPath
    {
        public static string FindFile(string dir, string name)
        {
            if (dir == null || !Directory.Exists(dir)) return null;
            string exact = Path.Combine(dir, name);
            if (File.Exists(exact)) return exact;
            foreach (string f in Directory.GetFiles(dir))
                if (string.Equals(Path.GetFileName(f), name, StringComparison.OrdinalIgnoreCase)) return f;
            return null;
        }

        static string FindDir(string dir, string name)
        {
            if (name == "." || name == "..") return Path.Combine(dir, name);
            string exact = Path.Combine(dir, name);
            if (Directory.Exists(exact)) return exact;
            if (Directory.Exists(dir))
                foreach (string d in Directory.GetDirectories(dir))
                    if (string.Equals(Path.GetFileName(d), name, StringComparison.OrdinalIgnoreCase)) return d;
            return exact;
        }

        /// <summary>The folder as given, with backslashes turned and each part matched without regard to case.</summary>
        public static string Folder(string path)
        {
            path = (path ?? "").Trim().Replace('\\', '/');
            if (path.Length == 0) return Directory.GetCurrentDirectory();
            if (Directory.Exists(path)) return path;
            if (path.Length >= 2 && path[1] == ':' && char.IsLetter(path[0])) path = "/" + path.Substring(2);
            string cur = path.StartsWith("/") ? "/" : Directory.GetCurrentDirectory();
            foreach (string part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                cur = FindDir(cur, part);
            return cur;
        }

        /// <summary>
        /// The file of a table named in a statement: relative names are taken under the data source
        /// folder, ".dbf" is added when the name has no extension, and every part is matched without
        /// regard to case. A file that does not exist yet keeps the name as written.
        /// </summary>
        public static string Table(string folder, string name)
        {
            string n = name.Trim().Replace('\\', '/');
            while (n.Contains("//")) n = n.Replace("//", "/");
            if (Path.GetExtension(n).Length == 0) n += ".dbf";
            string cur;
            if (n.StartsWith("/")) cur = "/";
            else if (n.Length > 2 && n[1] == ':') { cur = "/"; n = n.Substring(2); }
            else cur = Folder(folder);
            string[] parts = n.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length - 1; i++) cur = FindDir(cur, parts[i]);
            string file = FindFile(cur, parts[parts.Length - 1]);
            return file ?? Path.Combine(cur, parts[parts.Length - 1]);
        }
    }
}
