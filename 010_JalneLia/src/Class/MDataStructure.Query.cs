using System;
using System.Collections.Generic;
using System.Data;

namespace JalneLia.Class
{
    public partial class MDataStructure
    {
        /// <summary>
        /// The SELECT of one packet table from its field layout (the RKANV03 rows of the packet),
        /// which also become md._fields. A field of the table itself is read as it is; a field with
        /// a link table (FIELD07) is read from that table, joined on link key (FIELD08) = related
        /// table's field (FIELD09.FIELD10). Each is named by its display name (FIELD12), and OPR
        /// carries the placeholder the packet classes put the operation in.
        /// </summary>
        public string GeneratePacketquery(ref DbHandler dbh, string tableName, DataTable anv03Rows, ref MobileDataTable md, string yearNo)
        {
            md._fields.Clear();
            List<string> cols = new List<string>();
            List<string> joined = new List<string>();
            string joins = "";
            foreach (DataRow r in anv03Rows.Rows)
            {
                RKANV03 f = new RKANV03();
                f.FIELD02 = Num(r, "FIELD02");
                f.FIELD03 = Text(r, "FIELD03");
                f.FIELD04 = Text(r, "FIELD04");
                f.FIELD05 = Num(r, "FIELD05");
                f.FIELD06 = Num(r, "FIELD06");
                f.FIELD07 = Text(r, "FIELD07");
                f.FIELD08 = Text(r, "FIELD08");
                f.FIELD09 = Text(r, "FIELD09");
                f.FIELD10 = Text(r, "FIELD10");
                f.FIELD11 = Num(r, "FIELD11");
                f.FIELD12 = Text(r, "FIELD12");
                f.FIELD15 = Num(r, "FIELD15");
                f.FIELD16 = Text(r, "FIELD16") == "" ? ' ' : Text(r, "FIELD16")[0];
                f.FIELD17 = Text(r, "FIELD17");
                f.FIELD18 = Text(r, "FIELD18");
                f.FIELD19 = Text(r, "FIELD19");
                f.FIELD20 = Num(r, "FIELD20");
                f.FIELD21 = Num(r, "FIELD21");
                md._fields.Add(f);

                string source = tableName;
                if (f.FIELD07 != "" && !f.FIELD03.StartsWith("'"))
                {
                    source = f.FIELD07.ToUpper();
                    if (!joined.Contains(source) && source != tableName.ToUpper())
                    {
                        joined.Add(source);
                        joins += " LEFT JOIN YR" + yearNo + "\\" + source + " " + source + " ON " + source + "." + f.FIELD08 + " = " + (f.FIELD09 == "" ? tableName : f.FIELD09) + "." + f.FIELD10;
                    }
                }
                // A quoted field name ('{~~RK~~}', '') is a constant, not a column.
                cols.Add((f.FIELD03.StartsWith("'") ? "" : source + ".") + f.FIELD03 + " AS " + (f.FIELD12 == "" ? f.FIELD03 : f.FIELD12));
            }
            if (!md._fields.Exists(x => x.FIELD12.ToUpper() == "OPR"))
            {
                cols.Add("'{~~RK~~}' AS OPR");
            }
            return "SELECT " + string.Join(", ", cols.ToArray()) + " FROM YR" + yearNo + "\\" + tableName + " " + tableName + joins;
        }

        private static string Text(DataRow r, string col)
        {
            return r.Table.Columns.Contains(col) ? Convert.ToString(r[col]).Trim() : "";
        }

        private static int Num(DataRow r, string col)
        {
            int i;
            int.TryParse(Text(r, col), out i);
            return i;
        }
    }
}
