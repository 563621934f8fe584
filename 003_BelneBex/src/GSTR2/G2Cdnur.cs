/*
 * Converts note and refund voucher rows between three shapes: a source table with coded columns
 * Cdnur002 to Cdnur017, a flat table with named columns, and a list of CDNUR notes that each hold
 * numbered items. GetExcelData and GetJsonData copy source rows field by field. GetExcelData
 * builds its own table, while GetJsonData fills a table the caller passes in, which must also have
 * a GSTIN_of_Recipient column. GetModel groups flat rows into notes, and GetDataTableFromJson
 * flattens notes back into one row per item. On the way in, the availed ITC amounts are always set
 * to zero rather than read from the source.
 */
using BelneBex.Class;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace BelneBex.GSTR2
{
    public class G2Cdnur
    {
        public G2Cdnur()
        {

        }

        /// <summary>
        /// Builds a fresh table from GetCDNURDataTableStructure and adds one row per source row. A
        /// null or empty source returns that table with columns and no rows. Text fields pass
        /// through ConvertToString, while amount fields are assigned raw to the decimal columns.
        /// </summary>
        public DataTable GetExcelData(DataTable dt)
        {
            DataTable dt_struct = GetCDNURDataTableStructure();

            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    DataRow _row = dt_struct.NewRow();

                    _row["Note_Refund_Voucher_No"] = dr["Cdnur002"].ConvertToString();
                    // Dates become text with an abbreviated month name in the middle
                    // (dd-MMM-yyyy), unlike the all-numeric dd-MM-yyyy that GetJsonData writes.
                    _row["Note_Refund_Voucher_Date"] = dr["Cdnur003"].FormatDateString("dd-MMM-yyyy");
                    _row["Invoice_Number"] = dr["Cdnur004"].ConvertToString();
                    _row["Invoice_Date"] = dr["Cdnur005"].FormatDateString("dd-MMM-yyyy");
                    _row["PreGST"] = dr["Cdnur006"].ConvertToString();
                    _row["Document_Type"] = dr["Cdnur007"].ConvertToString();
                    _row["Reason For Issue Document"] = dr["Cdnur008"].ConvertToString();
                    _row["Supply_Type"] = dr["Cdnur009"].ConvertToString();
                    _row["Note_Refund_Voucher_Value"] = dr["Cdnur010"];
                    _row["Rate"] = dr["Cdnur011"];
                    _row["Taxable_Value"] = dr["Cdnur012"];
                    _row["IGST_Amount"] = dr["Cdnur013"];
                    _row["CGST_Amount"] = dr["Cdnur014"];
                    _row["SGST_Amount"] = dr["Cdnur015"];
                    _row["Cess_Amount"] = dr["Cdnur016"];
                    // Eligibility is kept as the raw source text here, whereas GetJsonData maps it
                    // through Eligibility_ITC.GetJsonCodeString.
                    _row["Eligibility_For_Itc"] = dr["Cdnur017"].ConvertToString();
                    // The source carries no availed ITC columns, so each row starts at zero, and
                    // GetModel later emits these zeros as the item's tx_i, tx_c, tx_s and tx_cs.
                    _row["Availed_ITC_Integrated_Tax"] = 0.00;
                    _row["Availed_ITC_Central_Tax"] = 0.00;
                    _row["Availed_ITC_State_Tax"] = 0.00;
                    _row["Availed_ITC_Cess"] = 0.00;
                    dt_struct.Rows.Add(_row);
                }
            }
            return dt_struct;
        }

        /// <summary>
        /// Renames the caller's table to "cdnur" and appends rows to it, so any rows it already
        /// holds are kept. With a null or empty source, only the name changes. The table must
        /// already have every column written below, including GSTIN_of_Recipient and Supply_Type.
        /// </summary>
        public DataTable GetJsonData(DataTable dt, DataTable structDt)
        {
            structDt.TableName = "cdnur";
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    DataRow _row = structDt.NewRow();
                    // The source has no recipient column, so this path always writes an empty
                    // recipient.
                    _row["GSTIN_of_Recipient"] = "";
                    _row["Note_Refund_Voucher_No"] = dr["Cdnur002"].ConvertToString();
                    _row["Note_Refund_Voucher_Date"] = dr["Cdnur003"].FormatDateString("dd-MM-yyyy");
                    _row["Invoice_Number"] = dr["Cdnur004"].ConvertToString();
                    _row["Invoice_Date"] = dr["Cdnur005"].FormatDateString("dd-MM-yyyy");
                    _row["PreGST"] = dr["Cdnur006"].ConvertToString();
                    _row["Document_Type"] = dr["Cdnur007"].ConvertToString();
                    _row["Reason For Issue Document"] = dr["Cdnur008"].ConvertToString();
                    _row["Supply_Type"] = dr["Cdnur009"].ConvertToString();
                    _row["Note_Refund_Voucher_Value"] = dr["Cdnur010"];
                    _row["Rate"] = dr["Cdnur011"];
                    _row["Taxable_Value"] = dr["Cdnur012"];
                    _row["IGST_Amount"] = dr["Cdnur013"];
                    _row["CGST_Amount"] = dr["Cdnur014"];
                    _row["SGST_Amount"] = dr["Cdnur015"];
                    _row["Cess_Amount"] = dr["Cdnur016"];
                    // Stores the result of Eligibility_ITC.GetJsonCodeString instead of the raw
                    // eligibility text.
                    _row["Eligibility_For_Itc"] = Eligibility_ITC.GetJsonCodeString(dr["Cdnur017"].ConvertToString());
                    _row["Availed_ITC_Integrated_Tax"] = 0.00;
                    _row["Availed_ITC_Central_Tax"] = 0.00;
                    _row["Availed_ITC_State_Tax"] = 0.00;
                    _row["Availed_ITC_Cess"] = 0.00;
                    structDt.Rows.Add(_row);
                }
            }
            return structDt;
        }

        /// <summary>
        /// Groups rows by invoice number and note number into one note per pair. Header fields
        /// come from the first row of each group.
        /// </summary>
        public List<CDNUR> GetModel(DataTable dt)
        {

            // Holds one CDNUR per distinct invoice and note pair, in the order each pair first
            // appears.
            List<CDNUR> _jMoldel = new List<CDNUR>();
            // Distinct keeps first-seen order, so notes come out in the order their invoice and
            // note pairs first appear. A null invoice or note number forms its own group.
            foreach (var noteKey in dt.AsEnumerable().Select(s => new { Inv = s.Field<string>("Invoice_Number"), Note = s.Field<string>("Note_Refund_Voucher_No") }).Distinct().ToList())
            {
                // Rescans the whole table for every key, so the work grows with keys times rows.
                // String == matches null to null, which keeps a key with a null part paired with
                // its rows.
                var RowColl = dt.AsEnumerable().Where(r => r.Field<string>("Invoice_Number") == noteKey.Inv && r.Field<string>("Note_Refund_Voucher_No") == noteKey.Note);
                // CopyToDataTable throws on an empty sequence, so the Any check guards it. Every
                // key came from at least one row, so that row always matches here.
                var result = RowColl.Any() ? RowColl.CopyToDataTable() : null;

                CDNUR clscdnur = new CDNUR();
                if (result != null && result.Rows.Count > 0)
                {
                    // Header fields come only from the first row of the group, so differing dates,
                    // types or values in later rows of the same pair are dropped. rtin is never
                    // set here and stays null.
                    clscdnur.inum = Convert.ToString(result.Rows[0]["Invoice_Number"]);
                    clscdnur.idt = Convert.ToString(result.Rows[0]["Invoice_Date"]);
                    clscdnur.ntty = Convert.ToString(result.Rows[0]["Document_Type"]);
                    clscdnur.rsn = Convert.ToString(result.Rows[0]["Reason For Issue Document"]);
                    clscdnur.nt_dt = Convert.ToString(result.Rows[0]["Note_Refund_Voucher_Date"]);
                    clscdnur.nt_num = Convert.ToString(result.Rows[0]["Note_Refund_Voucher_No"]);
                    // Convert.ToDecimal throws on DBNull, so a blank voucher value or amount in
                    // any row stops the whole conversion.
                    clscdnur.val = Convert.ToDecimal(result.Rows[0]["Note_Refund_Voucher_Value"]);
                    clscdnur.p_gst = Convert.ToString(result.Rows[0]["PreGST"]);
                    clscdnur.itms = new List<CDNURItem>();

                    // Each row of the group becomes one item. For example, three rows sharing
                    // invoice and note numbers yield one note with items numbered 1, 2 and 3.
                    for (int i = 0; i < result.Rows.Count; i++)
                    {
                        CDNURItemDetail itmD = new CDNURItemDetail();
                        itmD.csamt = Convert.ToDecimal(result.Rows[i]["Cess_Amount"]);
                        itmD.txval = Convert.ToDecimal(result.Rows[i]["Taxable_Value"]);
                        itmD.rt = Convert.ToDecimal(result.Rows[i]["Rate"]);
                        itmD.samt = Convert.ToDecimal(result.Rows[i]["SGST_Amount"]);
                        itmD.camt = Convert.ToDecimal(result.Rows[i]["CGST_Amount"]);
                        itmD.iamt = Convert.ToDecimal(result.Rows[i]["IGST_Amount"]);
                        CDNURItcDetail ITC = new CDNURItcDetail();
                        // Eligibility is copied as whatever text the table holds: the code form if
                        // the table came from GetJsonData, the raw text if it came from
                        // GetExcelData.
                        ITC.elg = Convert.ToString(result.Rows[i]["Eligibility_For_Itc"]);
                        ITC.tx_i = Convert.ToDecimal(result.Rows[i]["Availed_ITC_Integrated_Tax"]);
                        ITC.tx_c = Convert.ToDecimal(result.Rows[i]["Availed_ITC_Central_Tax"]);
                        ITC.tx_s = Convert.ToDecimal(result.Rows[i]["Availed_ITC_State_Tax"]);
                        ITC.tx_cs = Convert.ToDecimal(result.Rows[i]["Availed_ITC_Cess"]);
                        clscdnur.itms.Add(new CDNURItem() { num = i + 1, itm_det = itmD, itc = ITC });
                    }
                    _jMoldel.Add(clscdnur);
                }
            }

            return _jMoldel;
        }

        /// <summary>
        /// Flattens the notes back to one row per item. A null list returns null, and any exception
        /// is logged and also returns null, so callers never get a partly filled table.
        /// </summary>
        public DataTable GetDataTableFromJson(List<CDNUR> jmodelCDNUR)
        {
            DataTable dt = null;
            try
            {
                if (jmodelCDNUR != null)
                {
                    dt = GetCDNURDataTableStructure();
                    // SetOrdinal(0) moves the recipient column to the front.
                    dt.Columns.Add("GSTIN_of_Recipient", typeof(string)).SetOrdinal(0);  // first
                    // Removes Supply_Type, since CDNUR has no field to fill it from.
                    dt.Columns.Remove("Supply_Type");

                    foreach (CDNUR Items in jmodelCDNUR)
                    {
                        // A note whose itms is null throws here, and the catch below turns that
                        // into a null result for the whole list.
                        foreach (CDNURItem SubItem in Items.itms)
                        {
                            DataRow dr = dt.NewRow();
                            // rtin is only read in this method. Notes built by GetModel leave it
                            // null, which fills this cell with DBNull.
                            dr["GSTIN_of_Recipient"] = Items.rtin;
                            dr["Document_Type"] = Items.ntty;
                            dr["Note_Refund_Voucher_No"] = Items.nt_num;
                            dr["Note_Refund_Voucher_Date"] = Items.nt_dt;
                            dr["Reason For Issue Document"] = Items.rsn;
                            dr["PreGST"] = Items.p_gst;
                            dr["Invoice_Number"] = Items.inum;
                            dr["Invoice_Date"] = Items.idt;
                            // The note's header values, including val, repeat on every item row of
                            // that note.
                            dr["Note_Refund_Voucher_Value"] = Items.val;
                            dr["Rate"] = SubItem.itm_det.rt;
                            dr["Taxable_Value"] = SubItem.itm_det.txval;
                            dr["IGST_Amount"] = SubItem.itm_det.iamt;
                            dr["CGST_Amount"] = SubItem.itm_det.camt;
                            dr["SGST_Amount"] = SubItem.itm_det.samt;
                            dr["Cess_Amount"] = SubItem.itm_det.csamt;
                            // When itc is null, the eligibility and availed ITC cells stay DBNull.
                            if (SubItem.itc != null)
                            {
                                dr["Eligibility_For_Itc"] = SubItem.itc.elg;
                                dr["Availed_ITC_Integrated_Tax"] = SubItem.itc.tx_i;
                                dr["Availed_ITC_Central_Tax"] = SubItem.itc.tx_c;
                                dr["Availed_ITC_State_Tax"] = SubItem.itc.tx_s;
                                dr["Availed_ITC_Cess"] = SubItem.itc.tx_cs;
                            }
                            dt.Rows.Add(dr);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Discards any rows already added so that only a complete table is ever returned.
                dt = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return dt;
        }

        /// <summary>
        /// Returns a new 20-column table named "cdnur" on each call, so callers can add or remove
        /// columns without affecting later calls. Identifiers, dates and codes are strings, and
        /// rates and amounts are decimals.
        /// </summary>
        private DataTable GetCDNURDataTableStructure()
        {
            DataTable dt_struct = new DataTable()
            {
                TableName = "cdnur",
                Columns =
                {
                    {"Note_Refund_Voucher_No",typeof(string)},
                    {"Note_Refund_Voucher_Date",typeof(string)},
                    {"Invoice_Number",typeof(string)},
                    {"Invoice_Date",typeof(string)},
                    {"PreGST",typeof(string)},
                    {"Document_Type",typeof(string)},
                    {"Reason For Issue Document",typeof(string)},
                    {"Supply_Type",typeof(string)},
                    {"Note_Refund_Voucher_Value",typeof(decimal)},
                    {"Rate",typeof(decimal)},
                    {"Taxable_Value",typeof(decimal)},
                    {"IGST_Amount",typeof(decimal)},
                    {"CGST_Amount",typeof(decimal)},
                    {"SGST_Amount",typeof(decimal)},
                    {"Cess_Amount",typeof(decimal)},
                    {"Eligibility_For_Itc",typeof(string)},
                    {"Availed_ITC_Integrated_Tax",typeof(decimal)},
                    {"Availed_ITC_Central_Tax",typeof(decimal)},
                    {"Availed_ITC_State_Tax",typeof(decimal)},
                    {"Availed_ITC_Cess",typeof(decimal)}
                }
            };
            return dt_struct;
        }
    }

    /// <summary>
    /// One note: header fields plus its items. G2Cdnur never reads or sets flag, cflag, updby or
    /// chksum.
    /// </summary>
    public class CDNUR
    {
        public string flag { get; set; }
        public string cflag { get; set; }
        public string updby { get; set; }
        public string chksum { get; set; }
        public string inum { get; set; }
        public string rtin { get; set; }
        public string nt_num { get; set; }
        public string idt { get; set; }
        public string nt_dt { get; set; }
        public string p_gst { get; set; }
        public string rsn { get; set; }
        public string ntty { get; set; }
        public decimal val { get; set; }
        public List<CDNURItem> itms { get; set; }
    }

    /// <summary>
    /// Rate and tax amounts for one item, each taken from one flat row.
    /// </summary>
    public class CDNURItemDetail
    {
        public decimal txval { get; set; }
        public decimal rt { get; set; }
        public decimal iamt { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        [DefaultValue(null)]
        public decimal csamt { get; set; }
    }

    /// <summary>
    /// Eligibility text and the four availed ITC amounts for one item. GetDataTableFromJson
    /// tolerates this object being null.
    /// </summary>
    public class CDNURItcDetail
    {
        public string elg { get; set; }
        [DefaultValue(null)]
        public decimal tx_i { get; set; }
        [DefaultValue(null)]
        public decimal tx_s { get; set; }
        [DefaultValue(null)]
        public decimal tx_c { get; set; }
        [DefaultValue(null)]
        public decimal tx_cs { get; set; }
    }

    /// <summary>
    /// num is the item's 1-based position within its note, as assigned by GetModel.
    /// </summary>
    public class CDNURItem
    {
        public int num { get; set; }
        public CDNURItemDetail itm_det { get; set; }
        public CDNURItcDetail itc { get; set; }
    }
}
