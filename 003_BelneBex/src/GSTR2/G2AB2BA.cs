/*
 * Converts a list of B2ba supplier records into a b2ba DataTable holding one row per invoice item.
 * Each row carries the supplier and invoice fields, the invoice's original number and date, and
 * the item's rate and tax amounts. GetDataTableFromJsonModel walks supplier, invoice, then item,
 * and fills the columns that GetB2BADataTableStructure creates. A null list returns null and an
 * empty list returns an empty table. Any exception is logged and returns null, so a single bad
 * invoice voids the whole result.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace BelneBex.GSTR2
{
    public class G2AB2BA
    {
        public DataTable GetDataTableFromJsonModel(List<B2ba> model)
        {
            // Remains null on null input or after any caught exception.
            DataTable dtGstr2B2ba = null;
            try
            {
                if (model != null)
                {
                    dtGstr2B2ba = GetB2BADataTableStructure();
                    foreach (var b2ba in model)
                    {
                        // An invoice with no items adds no row, so it is absent from the table. A
                        // null inv or itms list throws and voids the result.
                        foreach (var item in b2ba.inv)
                        {
                            foreach (var item1 in item.itms)
                            {
                                var newRow = dtGstr2B2ba.NewRow();
                                newRow["GSTIN_Supplier"] = b2ba.ctin;
                                newRow["Invoice_Number"] = item.inum;
                                // The invoice date must match dd-MM-yyyy exactly under the current
                                // culture; a mismatch throws FormatException and voids the result.
                                newRow["Invoice_Date"] = DateTime.ParseExact(item.idt, "dd-MM-yyyy", null);
                                newRow["Invoice_Value"] = item.val;
                                newRow["Place_Of_Supply"] = item.pos;
                                newRow["Reverse_Charge"] = item.rchrg;
                                newRow["Invoice_Type"] = item.inv_typ;
                                newRow["Checksum"] = item.chksum;
                                newRow["Original_Invoice_Number"] = item.oinum;
                                newRow["Cfs"] = b2ba.cfs;
                                // ParseExact also throws, with ArgumentNullException, when oidt is
                                // null. Every invoice must therefore carry an original date, or
                                // the whole table is discarded.
                                newRow["Original_Invoice_Date"] = DateTime.ParseExact(item.oidt, "dd-MM-yyyy", null);
                                newRow["Rate"] = item1.itm_det.rt;
                                newRow["Taxable_Value"] = item1.itm_det.txval;
                                newRow["IGST_Amount"] = item1.itm_det.iamt;
                                newRow["CGST_Amount"] = item1.itm_det.camt;
                                newRow["SGST_Amount"] = item1.itm_det.samt;

                                // Columns that this loop never writes are left DBNull on the row.
                                dtGstr2B2ba.Rows.Add(newRow);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Drops any rows already added, so partial results never reach the caller.
                dtGstr2B2ba = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return dtGstr2B2ba;
        }

        /// <summary>
        /// Returns a fresh, empty table on each call. Values are matched to these columns by name,
        /// and the declared types govern how each assigned value is converted.
        /// </summary>
        public DataTable GetB2BADataTableStructure()
        {
            return new DataTable()
            {
                TableName = "b2ba",
                Columns = {
                        {"GSTIN_Supplier", typeof(string) },
                        {"Invoice_Number",typeof(string) },
                        {"Invoice_Date",typeof(DateTime) },
                        {"Original_Invoice_Number" , typeof(string) },
                        {"Original_Invoice_Date" , typeof(DateTime) },
                        {"Invoice_Value",typeof(decimal) },
                        {"Place_Of_Supply",typeof(string) },
                        {"Reverse_Charge",typeof(string) },
                        {"Invoice_Type",typeof(string) },
                        {"Rate",typeof(decimal) },
                        {"Taxable_Value",typeof(decimal) },
                        {"IGST_Amount",typeof(decimal) },
                        {"CGST_Amount",typeof(decimal) },
                        {"SGST_Amount",typeof(decimal) },
                        {"Upload_By",typeof(string) },
                        {"Checksum",typeof(string) },
                        {"Cfs",typeof(string) },
                    }
            };
        }
    }

    public class B2ba
    {
        public string cfs { get; set; }
        /// <summary>
        /// gstin of supplier
        /// </summary>
        public string ctin { get; set; }

        public List<B2baInv> inv { get; set; }
    }

    public class B2baInv
    {
        public List<B2baItm> itms { get; set; }

        /// <summary>
        /// Invoice value
        /// </summary>
        public decimal val { get; set; }

        /// <summary>
        /// Original invoice number
        /// </summary>
        public string oinum { get; set; }

        /// <summary>
        /// Invoice type
        /// </summary>
        public string inv_typ { get; set; }

        /// <summary>
        /// Place of supply
        /// </summary>
        public string pos { get; set; }

        /// <summary>
        /// Invoice date
        /// </summary>
        public string idt { get; set; }
        /// <summary>
        /// Reverse charge
        /// </summary>
        public string rchrg { get; set; }
        /// <summary>
        /// Invoice number
        /// </summary>
        public string inum { get; set; }

        public string oidt { get; set; }

        public string chksum { get; set; }
    }

    public class B2baItm
    {
        public int num { get; set; }

        public B2baItmDet itm_det { get; set; }
    }

    public class B2baItmDet
    {
        public decimal samt { get; set; }
        public decimal rt { get; set; }
        public decimal txval { get; set; }
        public decimal camt { get; set; }
        public decimal iamt { get; set; }

    }
}
