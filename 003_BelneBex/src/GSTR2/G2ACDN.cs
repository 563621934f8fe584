/*
 * Converts Cdn supplier records and their notes into a cdn DataTable holding one row per note
 * item. Each row repeats the supplier and note fields next to the item's rate and tax amounts.
 * GetDataTableFromJsonModel walks supplier, note, then item, into the columns GetDataTableColumns
 * defines. Note dates are parsed strictly, while the invoice date is parsed tolerantly and may
 * stay empty. A null list returns null and an empty list returns an empty table. Any exception is
 * logged and returns null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace BelneBex.GSTR2
{
    class G2ACDN
    {
        public DataTable GetDataTableFromJsonModel(List<Cdn> model)
        {
            // Null unless input is present and every note converts without an exception.
            DataTable dtGstr2A= null;
            try
            {
                if (model != null)
                {
                    dtGstr2A = GetDataTableColumns();
                    foreach (var cdn in model)
                    {
                        // Notes come from the nt list. A null nt or itms list throws, and a note
                        // with an empty item list contributes no rows.
                        foreach (var item in cdn.nt)
                        {
                            foreach (var item1 in item.itms)
                            {
                                var newRow = dtGstr2A.NewRow();
                                newRow["Ctin"] = cdn.ctin;
                                newRow["Note_Type"] = item.ntty;
                                newRow["Note_Number"] = item.nt_num;
                                // The note date is mandatory: a null value or one not in
                                // dd-MM-yyyy form throws, and through the catch it voids the whole
                                // table.
                                newRow["Note_Date"] = DateTime.ParseExact(item.nt_dt,"dd-MM-yyyy",null);
                                newRow["Note_Value"] = item.val;
                                newRow["Reason"] = item.rsn;
                                newRow["Pre_GST"] = item.p_gst;
                                newRow["Rate"] = item1.itm_det.rt;
                                newRow["Taxable_Value"] = item1.itm_det.txval;
                                newRow["IGST_Amount"] = item1.itm_det.iamt;
                                newRow["CGST_Amount"] = item1.itm_det.camt;
                                newRow["SGST_Amount"] = item1.itm_det.samt;
                                newRow["Cess_Amount"] = item1.itm_det.csamt;
                                // Invoice_Date is written only when idt parses as dd-MM-yyyy;
                                // otherwise it stays DBNull.
                                newRow["Invoice_Number"] = item.inum;
                                // Holds the parsed invoice date. TryParseExact sets it to the
                                // default value when parsing fails, but it is only written to the
                                // row when the call returns true.
                                DateTime invoiceDate;
                                if (DateTime.TryParseExact(item.idt, "dd-MM-yyyy", null, DateTimeStyles.None, out invoiceDate))
                                    newRow["Invoice_Date"] = invoiceDate;
                                newRow["Upload_By"] = item.updby;
                                newRow["Checksum"] = item.chksum;
                                newRow["Cfs"] = cdn.cfs;

                                // Rows are appended in input order: supplier by supplier, note by
                                // note, item by item.
                                dtGstr2A.Rows.Add(newRow);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            { dtGstr2A = null;
                // Only logs the error; the caller sees null and must check for it before using the
                // table.
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return dtGstr2A;
        }

        /// <summary>
        /// Returns a new, empty table on each call. Invoice_Date is a DateTime column that allows
        /// DBNull, which is what lets a row without a parsed invoice date be added.
        /// </summary>
        public DataTable GetDataTableColumns()
        {
            return new DataTable()
            {
                TableName = "cdn",
                Columns = {
                        {"Ctin", typeof(string) },
                        {"Note_Type",typeof(string) },
                        {"Note_Number",typeof(string) },
                        {"Note_Date",typeof(DateTime) },
                        {"Note_Value",typeof(decimal) },
                        {"Invoice_Number",typeof(string) },
                        {"Invoice_Date",typeof(DateTime) },
                        {"Reason",typeof(string) },
                        {"Pre_GST",typeof(string) },
                        {"Rate",typeof(decimal) },
                        {"Taxable_Value",typeof(decimal) },
                        {"IGST_Amount",typeof(decimal) },
                        {"CGST_Amount",typeof(decimal) },
                        {"SGST_Amount",typeof(decimal) },
                        {"Cess_Amount",typeof(decimal) },
                        {"Upload_By",typeof(string) },
                        {"Checksum",typeof(string) },
                        {"Cfs",typeof(string) },
                    }
            };
        }
    }

    public class Cdn
    {
        /// <summary>
        /// gstin of supplier
        /// </summary>
        public string ctin { get; set; }

        public string cfs { get; set; }
        /// <summary>
        /// Holds this supplier's notes, read by the nt loop in the converter, where the list must
        /// be non-null.
        /// </summary>
        public List<CdnInv> nt { get; set; }
    }

    public class CdnInv
    {
        public string chksum { get; set; }

        /// <summary>
        /// Note type
        /// </summary>
        public string ntty { get; set; }

        /// <summary>
        /// Note number
        /// </summary>
        public string nt_num { get; set; }

        /// <summary>
        /// Note date
        /// </summary>
        public string nt_dt { get; set; }

        /// <summary>
        /// Reason
        /// </summary>
        public string rsn { get; set; }

        public string p_gst { get; set; }

        public string inum { get; set; }

        public string idt { get; set; }

        /// <summary>
        /// Note value
        /// </summary>
        public decimal val { get; set; }
        public string updby { get; set; }

        /// <summary>
        /// Each entry in this list becomes one table row. It is read through itm_det, which must be
        /// non-null.
        /// </summary>
        public List<CdnItm> itms { get; set; }
    }

    public class CdnItm
    {
        public int num { get; set; }
        public CdnItmDet itm_det { get; set; }
    }

    public class CdnItmDet
    {
        public decimal rt { get; set; }
        public decimal txval { get; set; }
        public decimal iamt { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        public decimal csamt { get; set; }

    }
}
