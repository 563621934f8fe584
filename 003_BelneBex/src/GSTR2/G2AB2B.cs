/*
 * Flattens deserialized B2b supplier records into a DataTable named b2b that holds one row per
 * invoice item. GetDataTableFromJsonModel walks each supplier, then each invoice, then each item,
 * and writes the columns that GetB2BDataTableStructure creates. Every item row repeats the
 * supplier-level and invoice-level values next to that item's rate and tax amounts. A null list
 * gives null and an empty list gives an empty table. Any exception during the walk is logged and
 * also gives null, so callers get either a complete table or nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace BelneBex.GSTR2
{
    public class G2AB2B
    {
        public DataTable GetDataTableFromJsonModel(List<B2b> model) {

            // Stays null unless the model is present and the whole walk finishes without an
            // exception.
            DataTable dtGstr2AB2b = null;
            try {
                
                if (model != null) {
                    
                    dtGstr2AB2b = GetB2BDataTableStructure();
                    // The nested loops repeat invoice fields on each item row. For example, 2
                    // suppliers with 2 invoices of 3 items each yield 2×2×3 = 12 rows, and
                    // Invoice_Value appears on all 3 rows of an invoice, so summing it across rows
                    // counts it three times.
                    foreach (var b2b in model) {
                        // A null inv or itms list throws inside foreach, and the catch turns that
                        // into a null result for the whole model.
                        foreach (var item in b2b.inv)
                        {
                            foreach (var item1 in item.itms)
                            {
                               var newRow = dtGstr2AB2b.NewRow();
                                    newRow["GSTIN_Supplier"] = b2b.ctin;
                                    newRow["Invoice_Number"] = item.inum;
                                    // ParseExact needs a two-digit day, a two-digit month and a
                                    // four-digit year separated by dashes. Any other form throws
                                    // FormatException and discards every row built so far. The
                                    // null provider means the current culture is used.
                                    newRow["Invoice_Date"] = DateTime.ParseExact(item.idt,"dd-MM-yyyy",null);
                                newRow["Invoice_Value"] = item.val;
                                    newRow["Place_Of_Supply"] = item.pos;
                                    newRow["Reverse_Charge"] = item.rchrg;
                                    newRow["Invoice_Type"] = item.inv_typ;
                                    newRow["Checksum"] = item.chksum;
                                    newRow["Cflag"] = item.cflag;
                                newRow["Cfs"] = b2b.cfs;
                                newRow["Upload_By"] = item.updby;
                                    newRow["Rate"] = item1.itm_det.rt;
                                    newRow["Taxable_Value"] = item1.itm_det.txval;
                                    newRow["IGST_Amount"] = item1.itm_det.iamt;
                                    newRow["CGST_Amount"] = item1.itm_det.camt;
                                    newRow["SGST_Amount"] = item1.itm_det.samt;
                                    newRow["Cess_Amount"] = item1.itm_det.csamt;
                                dtGstr2AB2b.Rows.Add(newRow);
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                // Resetting to null drops the partly filled table, so callers never receive a
                // table holding only some suppliers.
                dtGstr2AB2b = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            
            return dtGstr2AB2b;
        }

        /// <summary>
        /// Builds a new, empty table on each call. The converter fills columns by name, so the
        /// order here only sets column order. The declared types make DataTable convert each
        /// assigned value to string, DateTime or decimal.
        /// </summary>
        public DataTable GetB2BDataTableStructure() {
            return new DataTable()
            {
                TableName = "b2b",
                Columns = {
                        {"GSTIN_Supplier", typeof(string) },
                        {"Invoice_Number",typeof(string) },
                        {"Invoice_Date",typeof(DateTime) },
                        {"Invoice_Value",typeof(decimal) },
                        {"Place_Of_Supply",typeof(string) },
                        {"Reverse_Charge",typeof(string) },
                        {"Invoice_Type",typeof(string) },
                        {"Rate",typeof(decimal) },
                        {"Taxable_Value",typeof(decimal) },
                        {"IGST_Amount",typeof(decimal) },
                        {"CGST_Amount",typeof(decimal) },
                        {"SGST_Amount",typeof(decimal) },
                        {"Cess_Amount",typeof(decimal) },
                        {"Cflag" , typeof(string) },
                        {"Upload_By",typeof(string) },
                        {"Checksum",typeof(string) },
                        {"Cfs",typeof(string) }
                    }
            };
        }
    }

    public class B2b
    {
        /// <summary>
        /// gstin of supplier
        /// </summary>
        public string ctin { get; set; }

        public string cfs { get; set; }
        public List<B2bInv> inv { get; set; }
    }

    public class B2bInv
    {
        public string chksum { get; set; }

        public string cflag { get; set; }
        /// <summary>
        /// Inovice number
        /// </summary>
        public string inum { get; set; }

        /// <summary>
        /// Invoice date
        /// </summary>
        public string idt { get; set; }

        /// <summary>
        /// Invoice value
        /// </summary>
        public decimal val { get; set; }

        /// <summary>
        /// Place of supply
        /// </summary>
        public string pos { get; set; }

        /// <summary>
        /// Reverse charge
        /// </summary>
        public string rchrg { get; set; }

        /// <summary>
        /// Invoice type
        /// </summary>
        public string inv_typ { get; set;}

        public string updby { get; set; }

        public List<B2bItm> itms { get; set; }
    }

    public class B2bItm
    {
        public int num { get; set; }
        public B2bItmDet itm_det { get; set; }
    }

    public class B2bItmDet
    {
        public decimal rt { get; set; }
        public decimal txval { get; set; }
        public decimal iamt { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        public decimal csamt { get; set; }

    }


}
