/*
 * Flattens deserialized import records into a DataTable with one row for each Boe entry, and
 * copies trade name and ctin from the parent record onto each row. The schema comes from
 * GetDataTableColumns, and the column names written in the loop must match that schema exactly. A
 * null model returns null, and an empty list returns an empty table. Any exception is logged, for
 * example a date not in dd-MM-yyyy form, a null boe list or a column name that does not match. The
 * whole result is then discarded and null is returned, not a partial table.
 */
using BelneBex.Class;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace BelneBex.GSTR2B
{
    public class G2BIMPGSEZNew
    {
        public DataTable GetDataTableFromJsonModelNew(List<BelneBex.GSTR2BNew.ImpgSez> model)
        {
            DataTable dt = null;
            try
            {

                if (model != null)
                {

                    dt = GetDataTableColumns();

                    foreach (BelneBex.GSTR2BNew.ImpgSez ImpG in model)
                    {
                        foreach (BelneBex.GSTR2BNew.Boe boe in ImpG.boe)
                        {
                            DataRow row = dt.NewRow();
                            // A blank date is replaced with the sentinel 30-12-1899 so that the
                            // DateTime column always holds a value. A non-blank date must be
                            // exactly in dd-MM-yyyy form, such as "05-07-2024", or ParseExact
                            // throws.
                            row["Bill_Date"] = DateTime.ParseExact(string.IsNullOrWhiteSpace(boe.boedt) ? "30-12-1899" : boe.boedt, "dd-MM-yyyy", null);
                            row["Amended"] = boe.isamd.CheckForNull();
                            // Rec_Date is not present in the source, so every row gets the
                            // sentinel date.
                            row["Rec_Date"] = DateTime.ParseExact("30-12-1899", "dd-MM-yyyy", null);
                            row["Ref_Date"] = DateTime.ParseExact(string.IsNullOrWhiteSpace(boe.refdt) ? "30-12-1899" : boe.refdt, "dd-MM-yyyy", null);
                            // The double value is converted to decimal when it is stored in the
                            // decimal column.
                            row["Taxable_Value"] = boe.txval;
                            row["Bill_Number"] = boe.boenum.CheckForNull();
                            row["Cess_Amount"] = boe.cess;
                            row["IGST_Amount"] = string.IsNullOrWhiteSpace(boe.igst.ToString()) ? 0 : boe.igst;
                            row["PortCode"] = boe.portcode.CheckForNull();
                            row["TradName"] = ImpG.trdnm;
                            row["Ctin"] = ImpG.ctin;
                            row["IMS_Status"] = boe.imsStatus.CheckForNull();
                            row["CGST_Amount"] = string.IsNullOrWhiteSpace(boe.cgst.ToString()) ? 0 : boe.cgst;
                            dt.Rows.Add(row);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                dt = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return dt;
        }
        /// <summary>
        /// Builds the empty schema that GetDataTableColumnsNew's caller fills. Adding or renaming a
        /// column here requires the same change to the row assignments.
        /// </summary>
        public DataTable GetDataTableColumns()
        {
            var dt = new DataTable()
            {
                TableName = "Impgsez",
                Columns =
                {
                    {"Bill_Date", typeof(DateTime)},
                    {"Amended" ,typeof(string)},
                    {"Rec_Date",typeof(DateTime) },
                    {"Ref_Date",typeof(DateTime) },
                    {"Taxable_Value",typeof(decimal) },
                    { "Bill_Number",typeof(string) },
                    {"Cess_Amount",typeof(decimal) },
                {"IGST_Amount",typeof(decimal) },
                {"PortCode",typeof(string) },
                {"TradName",typeof(string) },
                {"Ctin",typeof(string) },
                {"IMS_Status" ,typeof(string)},
                {"CGST_Amount",typeof(decimal) },
                }
            };
            return dt;
        }
    }
}
