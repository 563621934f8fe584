/*
 * Converts B2bur records between three shapes: a spreadsheet-sourced table with generic
 * B2bur001–B2bur011 columns, a fixed named-column table, and the B2bur/B2burInv/B2burItm object
 * model. GetExcelData and GetJsonData read the generic columns into a named table. GetModel groups
 * named rows into invoices with numbered items, and GetDataTableFromJson flattens the model back
 * into one row per item. GetExcelData and GetDataTableFromJson share the schema from
 * GetB2BURDataTableStructure, while GetJsonData fills whatever table the caller passes. No state
 * is kept between calls.
 */
using BelneBex.Class;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BelneBex.GSTR4
{
    public class G4B2bur
    {
        public G4B2bur()
        { }

        /// <summary>
        /// Copies each source row into a new table from GetB2BURDataTableStructure, keeping place
        /// of supply and supply type as written and marking every row "Add". A null or empty source
        /// yields the empty structured table, not null. Numeric cells go into decimal columns, so a
        /// value that cannot be stored as a decimal makes the assignment throw, and nothing here
        /// catches it.
        /// </summary>
        public DataTable GetExcelData(DataTable dt)
        {
            DataTable outDT = GetB2BURDataTableStructure();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    DataRow drout = outDT.NewRow();
                    drout["Invoice_Number"] = row["B2bur001"].ConvertToString();
                    drout["Invoice_Date"] = row["B2bur002"].FormatDateString( "dd-MM-yyyy");
                    drout["Invoice_Value"] = row["B2bur003"];
                    drout["Place_Of_Supply"] = row["B2bur004"].ConvertToString();
                    drout["Supply_Type"] = row["B2bur005"].ConvertToString();
                    drout["Rate"] = row["B2bur006"];
                    drout["Taxable_Value"] = row["B2bur007"];
                    drout["IGST_Amount"] = row["B2bur008"];
                    drout["CGST_Amount"] = row["B2bur009"];
                    drout["SGST_Amount"] = row["B2bur010"];
                    drout["Cess_Amount"] = row["B2bur011"];
                    drout["Action"] = "Add";
                    outDT.Rows.Add(drout);
                }
            }
            return outDT;
        }

        /// <summary>
        /// Fills the caller's table in place and also returns it, after renaming it "b2bur". A null
        /// structDt throws at the rename. Unlike GetExcelData, the place of supply is passed
        /// through Utilities.GetStateCode and Action is not set.
        /// </summary>
        public DataTable GetJsonData(DataTable dt, DataTable structDt)
        {
            structDt.TableName = "b2bur";
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    DataRow drout = structDt.NewRow();
                    drout["Invoice_Number"] = row["B2bur001"].ConvertToString();
                    drout["Invoice_Date"] = row["B2bur002"].FormatDateString("dd-MM-yyyy");
                    drout["Invoice_Value"] = row["B2bur003"];
                    drout["Place_Of_Supply"] = Utilities.GetStateCode(row["B2bur004"].ConvertToString());
                    // Only the labels "Intra State" and "Inter State" are mapped, in any letter
                    // case. For example, "inter state" becomes "INTER", while any other text
                    // leaves Supply_Type at the column's default.
                    if (row["B2bur005"].ConvertToString().Equals("Intra State", StringComparison.OrdinalIgnoreCase))
                    {
                        drout["Supply_Type"] = "INTRA";
                    }
                    else if (row["B2bur005"].ConvertToString().Equals("Inter State", StringComparison.OrdinalIgnoreCase))
                    {
                        drout["Supply_Type"] = "INTER";
                    }
                    drout["Rate"] = row["B2bur006"];
                    drout["Taxable_Value"] = row["B2bur007"];
                    drout["IGST_Amount"] = row["B2bur008"];
                    drout["CGST_Amount"] = row["B2bur009"];
                    drout["SGST_Amount"] = row["B2bur010"];
                    drout["Cess_Amount"] = row["B2bur011"];
                    structDt.Rows.Add(drout);
                }
            }
            return structDt;
        }

        /// <summary>
        /// Groups named-column rows by Invoice_Number. Header fields come from the first row of
        /// each group, and every row of the group becomes one item. For rows numbered X, X, Y, the
        /// result is one B2bur whose inv holds X with items 1 and 2 and Y with item 1. An empty
        /// table yields an empty list, and a null table throws.
        /// </summary>
        public List<B2bur> GetModel(DataTable dt)
        {
            List<B2bur> lstB2bur = new List<B2bur>();
            List<B2burInv> lstB2burInv = new List<B2burInv>();
            List<string> listInvoiceNumbers = new List<string>();
            listInvoiceNumbers = dt.AsEnumerable().Select(s => s.Field<string>("Invoice_Number")).Distinct().ToList();
            if (listInvoiceNumbers.Count > 0)
            {
                foreach (string invoiceNumber in listInvoiceNumbers)
                {
                    // Each invoice number re-scans the whole table, so the cost grows with rows
                    // times distinct invoices.
                    var rows = dt.AsEnumerable().Where(r => r.Field<string>("Invoice_Number") == invoiceNumber);
                    DataTable filteredTable = rows.Any() ? rows.CopyToDataTable() : null;
                    B2burInv b2burInv = new B2burInv();
                    if (filteredTable != null && filteredTable.Rows.Count > 0)
                    {                     
                        b2burInv.inum = Convert.ToString(filteredTable.Rows[0]["Invoice_Number"]);
                        b2burInv.idt = Convert.ToString(filteredTable.Rows[0]["Invoice_Date"]);
                        b2burInv.val = Convert.ToDouble(filteredTable.Rows[0]["Invoice_Value"]);
                        b2burInv.pos = Convert.ToString(filteredTable.Rows[0]["Place_Of_Supply"]);
                        b2burInv.sply_ty = Convert.ToString(filteredTable.Rows[0]["Supply_Type"]);
                        b2burInv.itms = new List<B2burItm>();

                        // Items are numbered from 1 in the order their rows appear in the table.
                        for (int i = 0; i < filteredTable.Rows.Count; i++)
                        {
                            B2burItmDet b2burItmDet = new B2burItmDet();
                            b2burItmDet.csamt = Convert.ToDecimal(filteredTable.Rows[i]["Cess_Amount"]);
                            b2burItmDet.txval = Convert.ToDecimal(filteredTable.Rows[i]["Taxable_Value"]);
                            b2burItmDet.rt = Convert.ToDecimal(filteredTable.Rows[i]["Rate"]);
                            b2burItmDet.samt = Convert.ToDecimal(filteredTable.Rows[i]["SGST_Amount"]);
                            b2burItmDet.camt = Convert.ToDecimal(filteredTable.Rows[i]["CGST_Amount"]);
                            b2burItmDet.iamt = Convert.ToDecimal(filteredTable.Rows[i]["IGST_Amount"]);
                            b2burInv.itms.Add(new B2burItm
                            {
                                num = i + 1,
                                itm_det = b2burItmDet
                            });
                        }
                        lstB2burInv.Add(b2burInv);
                    }
                }
                // All invoices are wrapped in a single B2bur, so the returned list holds at most
                // one element.
                if (lstB2burInv.Count > 0)
                {
                    lstB2bur.Add(new B2bur
                    {
                        inv = lstB2burInv
                    });
                }
            }
            return lstB2bur;
        }

        /// <summary>
        /// Reverses GetModel by writing one row per item and repeating the invoice header on each.
        /// The place of supply is expanded by Utilities.GetStateNameWithCode, and Action is taken
        /// from the invoice flag. A null list, or any exception such as one from a null inv or itms
        /// list, returns null after logging, so callers must check for null.
        /// </summary>
        public DataTable GetDataTableFromJson(List<B2bur> jmodelB2BUR)
        {
            DataTable dt = null;
            try
            {
                if (jmodelB2BUR != null)
                {
                    dt = GetB2BURDataTableStructure();

                    foreach (B2bur jmodel in jmodelB2BUR)
                    {
                        foreach (B2burInv invJson in jmodel.inv)
                        {

                            foreach (B2burItm itemsJson in invJson.itms)
                            {
                                DataRow dr = dt.NewRow();

                                dr["Invoice_Number"] = invJson.inum;
                                dr["Invoice_Date"] = invJson.idt;
                                // val is a double and the column is decimal, so the value is
                                // converted when it is stored.
                                dr["Invoice_Value"] = invJson.val;
                                dr["Supply_Type"] = invJson.sply_ty;
                                dr["Place_Of_Supply"] = Utilities.GetStateNameWithCode(invJson.pos);
                                dr["Rate"] = itemsJson.itm_det.rt;
                                dr["Taxable_Value"] = itemsJson.itm_det.txval;
                                dr["CGST_Amount"] = itemsJson.itm_det.camt;
                                dr["SGST_Amount"] = itemsJson.itm_det.samt;
                                dr["IGST_Amount"] = itemsJson.itm_det.iamt;
                                dr["Cess_Amount"] = itemsJson.itm_det.csamt;
                                dr["Action"] = invJson.flag;
                                dt.Rows.Add(dr);
                            }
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
        /// Builds the empty twelve-column "b2bur" table used by GetExcelData and
        /// GetDataTableFromJson. Invoice value, rate and the amounts are decimal, and the other
        /// columns are strings.
        /// </summary>
        private DataTable GetB2BURDataTableStructure()
        {
            DataTable dt = new DataTable
            {
                TableName = "b2bur",
                Columns =
                {
                    { "Invoice_Number" , typeof(string)},
                    { "Invoice_Date" , typeof(string)},
                    { "Invoice_Value" , typeof(decimal)},
                    { "Place_Of_Supply" , typeof(string)},
                    { "Supply_Type" , typeof(string)},
                    { "Rate" , typeof(decimal)},
                    { "Taxable_Value" , typeof(decimal)},
                    { "IGST_Amount" , typeof(decimal)},
                    { "CGST_Amount" , typeof(decimal)},
                    { "SGST_Amount" , typeof(decimal)},
                    { "Cess_Amount" , typeof(decimal)},
                    { "Action", typeof(string) }
                }
            };
            return dt;
        }
    }

    public class B2bur
    {
        public List<B2burInv> inv { get; set; }
    }

    /// <summary>
    /// flag starts as "A" and is copied into the Action column by GetDataTableFromJson when nothing
    /// else sets it.
    /// </summary>
    public class B2burInv
    {
        public string inum { get; set; }
        public string idt { get; set; }
        public double val { get; set; }
        public string pos { get; set; }
        public string sply_ty { get; set; }
        public List<B2burItm> itms { get; set; }
        public string flag { get; set; } = "A";
    }

    /// <summary>
    /// The properties are non-nullable decimals, so a new instance has every amount at 0 until it
    /// is set.
    /// </summary>
    public class B2burItmDet
    {
        [System.ComponentModel.DefaultValue(null)]
        public decimal rt { get; set; }
        [System.ComponentModel.DefaultValue(null)]
        public decimal txval { get; set; }
        [System.ComponentModel.DefaultValue(null)]
        public decimal iamt { get; set; }
        [System.ComponentModel.DefaultValue(null)]
        public decimal camt { get; set; }
        [System.ComponentModel.DefaultValue(null)]
        public decimal samt { get; set; }
        [System.ComponentModel.DefaultValue(null)]
        public decimal csamt { get; set; }
    }

    public class B2burItm
    {
        public B2burItmDet itm_det { get; set; }
        public int num { get; set; }
    }
}
