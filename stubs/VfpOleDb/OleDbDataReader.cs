// Stands in for System.Data.OleDb.OleDbDataReader with the Visual FoxPro OLE DB provider: the rows
// of one SELECT, typed as the provider gives them (C as string, N/F/Y as decimal, D/T as DateTime,
// L as bool, I as int, M as string), with lower-case column names.
using System.Collections;
using System.Data.Common;

namespace System.Data.OleDb
{
    internal sealed class OleDbDataReader : DbDataReader
    {
        readonly VfpResult result;
        readonly OleDbConnection closeWith;
        int row = -1;
        bool closed;

        internal OleDbDataReader(VfpResult result, OleDbConnection closeWith)
        {
            this.result = result;
            this.closeWith = closeWith;
        }

        object[] Current
        {
            get
            {
                if (row < 0 || row >= result.Rows.Count) throw new InvalidOperationException("No data exists for the row/column.");
                return result.Rows[row];
            }
        }

        public override int FieldCount { get { return result.Columns.Count; } }
        public override bool HasRows { get { return result.Rows.Count > 0; } }
        public override bool IsClosed { get { return closed; } }
        public override int RecordsAffected { get { return result.RecordsAffected; } }
        public override int Depth { get { return 0; } }
        public override object this[int i] { get { return GetValue(i); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }

        public override bool Read() { row++; return row < result.Rows.Count; }
        public override bool NextResult() { return false; }
        public override void Close()
        {
            closed = true;
            if (closeWith != null) closeWith.Close();
        }

        public override string GetName(int i) { return result.Columns[i].Name; }
        public override Type GetFieldType(int i) { return result.Columns[i].NetType; }
        public override string GetDataTypeName(int i) { return result.Columns[i].NetType.Name; }
        public override int GetOrdinal(string name)
        {
            for (int i = 0; i < result.Columns.Count; i++)
                if (string.Equals(result.Columns[i].Name, name, StringComparison.OrdinalIgnoreCase)) return i;
            throw new IndexOutOfRangeException(name);
        }

        public override object GetValue(int i) { return Current[i]; }
        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            Array.Copy(Current, values, n);
            return n;
        }
        public override bool IsDBNull(int i) { return Current[i] is DBNull; }
        public override bool GetBoolean(int i) { return (bool)GetValue(i); }
        public override byte GetByte(int i) { return Convert.ToByte(GetValue(i)); }
        public override char GetChar(int i) { return Convert.ToChar(GetValue(i)); }
        public override DateTime GetDateTime(int i) { return (DateTime)GetValue(i); }
        public override decimal GetDecimal(int i) { return (decimal)GetValue(i); }
        public override double GetDouble(int i) { return Convert.ToDouble(GetValue(i)); }
        public override float GetFloat(int i) { return Convert.ToSingle(GetValue(i)); }
        public override Guid GetGuid(int i) { return new Guid(GetString(i)); }
        public override short GetInt16(int i) { return Convert.ToInt16(GetValue(i)); }
        public override int GetInt32(int i) { return (int)GetValue(i); }
        public override long GetInt64(int i) { return Convert.ToInt64(GetValue(i)); }
        public override string GetString(int i) { return (string)GetValue(i); }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }

        public override long GetBytes(int i, long offset, byte[] buffer, int bufferOffset, int length)
        {
            byte[] b = (byte[])GetValue(i);
            if (buffer == null) return b.Length;
            int n = (int)Math.Max(0, Math.Min(length, b.Length - offset));
            Array.Copy(b, offset, buffer, bufferOffset, n);
            return n;
        }

        public override long GetChars(int i, long offset, char[] buffer, int bufferOffset, int length)
        {
            string s = GetString(i);
            if (buffer == null) return s.Length;
            int n = (int)Math.Max(0, Math.Min(length, s.Length - offset));
            s.CopyTo((int)offset, buffer, bufferOffset, n);
            return n;
        }

        /// <summary>Column facts as the command builder reads them: base table and column, type, size.</summary>
        public override DataTable GetSchemaTable()
        {
            DataTable t = new DataTable("SchemaTable");
            t.Columns.Add(SchemaTableColumn.ColumnName, typeof(string));
            t.Columns.Add(SchemaTableColumn.ColumnOrdinal, typeof(int));
            t.Columns.Add(SchemaTableColumn.ColumnSize, typeof(int));
            t.Columns.Add(SchemaTableColumn.NumericPrecision, typeof(short));
            t.Columns.Add(SchemaTableColumn.NumericScale, typeof(short));
            t.Columns.Add(SchemaTableColumn.DataType, typeof(Type));
            t.Columns.Add(SchemaTableColumn.ProviderType, typeof(int));
            t.Columns.Add(SchemaTableColumn.IsLong, typeof(bool));
            t.Columns.Add(SchemaTableColumn.AllowDBNull, typeof(bool));
            t.Columns.Add(SchemaTableOptionalColumn.IsReadOnly, typeof(bool));
            t.Columns.Add(SchemaTableOptionalColumn.IsRowVersion, typeof(bool));
            t.Columns.Add(SchemaTableColumn.IsUnique, typeof(bool));
            t.Columns.Add(SchemaTableColumn.IsKey, typeof(bool));
            t.Columns.Add(SchemaTableOptionalColumn.IsAutoIncrement, typeof(bool));
            t.Columns.Add(SchemaTableColumn.BaseSchemaName, typeof(string));
            t.Columns.Add(SchemaTableOptionalColumn.BaseCatalogName, typeof(string));
            t.Columns.Add(SchemaTableColumn.BaseTableName, typeof(string));
            t.Columns.Add(SchemaTableColumn.BaseColumnName, typeof(string));
            t.Columns.Add(SchemaTableColumn.IsAliased, typeof(bool));
            t.Columns.Add(SchemaTableColumn.IsExpression, typeof(bool));
            for (int i = 0; i < result.Columns.Count; i++)
            {
                VfpColumn c = result.Columns[i];
                DataRow r = t.NewRow();
                r[SchemaTableColumn.ColumnName] = c.Name;
                r[SchemaTableColumn.ColumnOrdinal] = i;
                r[SchemaTableColumn.ColumnSize] = c.Length;
                r[SchemaTableColumn.NumericPrecision] = (short)(c.Type == 'N' || c.Type == 'F' ? c.Length : 0);
                r[SchemaTableColumn.NumericScale] = (short)Math.Max(0, c.Decimals);
                r[SchemaTableColumn.DataType] = c.NetType;
                r[SchemaTableColumn.ProviderType] = 0;
                r[SchemaTableColumn.IsLong] = c.Type == 'M' || c.Type == 'G' || c.Type == 'W';
                r[SchemaTableColumn.AllowDBNull] = c.Nullable;
                r[SchemaTableOptionalColumn.IsReadOnly] = c.BaseColumn.Length == 0;
                r[SchemaTableOptionalColumn.IsRowVersion] = false;
                r[SchemaTableColumn.IsUnique] = false;
                r[SchemaTableColumn.IsKey] = false;
                r[SchemaTableOptionalColumn.IsAutoIncrement] = false;
                r[SchemaTableColumn.BaseSchemaName] = DBNull.Value;
                r[SchemaTableOptionalColumn.BaseCatalogName] = DBNull.Value;
                r[SchemaTableColumn.BaseTableName] = c.BaseTable.Length > 0 ? (object)c.BaseTable : DBNull.Value;
                r[SchemaTableColumn.BaseColumnName] = c.BaseColumn.Length > 0 ? (object)c.BaseColumn : DBNull.Value;
                r[SchemaTableColumn.IsAliased] = false;
                r[SchemaTableColumn.IsExpression] = c.BaseColumn.Length == 0;
                t.Rows.Add(r);
            }
            return t;
        }
    }
}
