/*
 * Converts note records between three shapes: source rows keyed by coded Cdnura columns, a flat
 * DataTable with readable column names, and a list of CDNURA objects. GetExcelDataNew and
 * GetJsonDataNew copy source rows into a flat table and check each row through isEmptyField, which
 * records missing fields in the shared errString. GetModel groups flat rows by original note
 * number into CDNURA objects with numbered items, and GetDataTableFromJson flattens such objects
 * back to one row per item.
 */
using BelneBex.Class;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;


namespace BelneBex.GSTR1
{
    class G1CDNURA
    {
        /// <summary>
        /// Holds the missing-field message built by isEmptyField; GetExcelDataNew clears it but
        /// GetJsonDataNew does not, so messages from successive GetJsonDataNew calls pile up.
        /// </summary>
        public string errString = "";


        /// <summary>
        /// Builds a fresh table from GetCDNURADataTableStructure with dates formatted as
        /// dd-MMM-yyyy, unlike the dd-MM-yyyy of GetJsonDataNew.
        /// </summary>
        public DataTable GetExcelDataNew(DataTable dtAll)
        {
            errString = "";
            DataTable dttemp = GetCDNURADataTableStructure();

            foreach (DataRow drmain in dtAll.Rows)
            {
                DataRow drnew = dttemp.NewRow();
                drnew["UR_Type"] = drmain["Cdnura002"].ConvertToString();
                drnew["Original_Note_Number"] = drmain["Cdnura003"].ConvertToString();
                drnew["Original_Note_Date"] = drmain["Cdnura004"].FormatDateString("dd-MMM-yyyy");
                drnew["Revised_Note_Number"] = drmain["Cdnura007"].ConvertToString();
                drnew["Revised_Note_Date"] = drmain["Cdnura008"].FormatDateString("dd-MMM-yyyy");
                drnew["Note_Type"] = drmain["Cdnura009"].ConvertToString();
                drnew["Place_Of_Supply"] = drmain["Cdnura020"].ConvertToString();
                // Amounts are copied as raw objects; the Decimal columns convert them on
                // assignment, so a non-numeric cell throws.
                drnew["Note_Value"] = drmain["Cdnura012"];
                drnew["Rate"] = drmain["Cdnura013"];
                drnew["Taxable_Value"] = drmain["Cdnura014"];                
                drnew["Cess_Amount"] = drmain["Cdnura015"];

                // The first row missing a mandatory field ends the loop: that row and every later
                // one are left out, and the reason is in errString.
                if (isEmptyField(drnew) == true) { break; }

                dttemp.Rows.Add(drnew);
            }
            return dttemp;

        }

        /// <summary>
        /// Fills the caller's table rather than a new one, so it must already have every column
        /// written below, including IGST_Amount, CGST_Amount and SGST_Amount.
        /// </summary>
        public DataTable GetJsonDataNew(DataTable _cdnuraData, DataTable dtAll)
        {
            _cdnuraData.TableName = "cdnura";

            foreach (DataRow drmain in dtAll.Rows)
            {
                DataRow drnew = _cdnuraData.NewRow();
                drnew["UR_Type"] = drmain["Cdnura002"].ConvertToString();
                drnew["Original_Note_Number"] = drmain["Cdnura003"].ConvertToString();
                drnew["Original_Note_Date"] = drmain["Cdnura004"].FormatDateString("dd-MM-yyyy");
                drnew["Revised_Note_Number"] = drmain["Cdnura007"].ConvertToString();
                drnew["Revised_Note_Date"] = drmain["Cdnura008"].FormatDateString("dd-MM-yyyy");
                drnew["Note_Type"] = drmain["Cdnura009"].ConvertToString();
                drnew["Place_Of_Supply"] = drmain["Cdnura020"].ConvertToString();
                drnew["Note_Value"] = drmain["Cdnura012"];
                drnew["Rate"] = drmain["Cdnura013"];
                drnew["Taxable_Value"] = drmain["Cdnura014"];
                drnew["Cess_Amount"] = drmain["Cdnura015"];
                
                drnew["IGST_Amount"] = drmain["Cdnura017"];
                drnew["CGST_Amount"] = drmain["Cdnura018"];
                drnew["SGST_Amount"] = drmain["Cdnura019"];

                if (isEmptyField(drnew) == true) { break; }

                _cdnuraData.Rows.Add(drnew);
            }
            return _cdnuraData;
        }

        /// <summary>
        /// Produces one CDNURA per distinct Original_Note_Number: header fields come from the first
        /// matching row and each matching row becomes an item numbered from 1. For example, rows
        /// with note numbers A, A, B give two objects, A with items 1 and 2 and B with item 1.
        /// </summary>
        public List<CDNURA> GetModel(DataTable dt)
        {
            List<CDNURA> jmodelCDNURA = new List<CDNURA>();

            foreach (string invoiceNumber in dt.AsEnumerable().Select(s => s.Field<string>("Original_Note_Number")).Distinct().ToList())
            {

                var vvv = dt.AsEnumerable().Where(r => r.Field<string>("Original_Note_Number") == invoiceNumber);

                // CopyToDataTable throws on an empty sequence, hence the Any check; since every
                // key comes from dt itself, a match always exists.
                DataTable dtTemp1 = vvv.Any() ? vvv.CopyToDataTable() : null;

                CDNURA modelCDNURA = new CDNURA();

                if (dtTemp1 != null && dtTemp1.Rows.Count > 0)
                {
                    modelCDNURA.ntty = Convert.ToString(dtTemp1.Rows[0]["Note_Type"]);
                    modelCDNURA.ont_num = Convert.ToString(dtTemp1.Rows[0]["Original_Note_Number"]);
                    modelCDNURA.ont_dt = Convert.ToString(dtTemp1.Rows[0]["Original_Note_Date"]);
                    modelCDNURA.nt_num = Convert.ToString(dtTemp1.Rows[0]["Revised_Note_Number"]);
                    modelCDNURA.nt_dt = Convert.ToString(dtTemp1.Rows[0]["Revised_Note_Date"]);
                    // Convert.ToDecimal throws on DBNull, so Note_Value and the item amounts below
                    // must be filled in every row.
                    modelCDNURA.val = Convert.ToDecimal(dtTemp1.Rows[0]["Note_Value"]);
                    // Keeps only the first two characters, so 29-XYZ becomes 29; a value shorter
                    // than two characters makes Substring throw.
                    modelCDNURA.pos = Convert.ToString(dtTemp1.Rows[0]["Place_Of_Supply"]).Substring(0, 2);
                    modelCDNURA.typ = Convert.ToString(dtTemp1.Rows[0]["UR_Type"]);
                    modelCDNURA.itms = new List<CDNURAItem>();

                    for (int i = 0; i < dtTemp1.Rows.Count; i++)
                    {
                        CDNURAItemDetail cDNURAItemDetail = new CDNURAItemDetail();

                        cDNURAItemDetail.csamt = Convert.ToDecimal(dtTemp1.Rows[i]["Cess_Amount"]);
                        cDNURAItemDetail.txval = Convert.ToDecimal(dtTemp1.Rows[i]["Taxable_Value"]);
                        cDNURAItemDetail.rt = Convert.ToDecimal(dtTemp1.Rows[i]["Rate"]);
                        // These reads need SGST_Amount, CGST_Amount and IGST_Amount columns, which
                        // the table from GetCDNURADataTableStructure lacks, so such a table throws
                        // here.
                        cDNURAItemDetail.samt = Convert.ToDecimal(dtTemp1.Rows[i]["SGST_Amount"]);
                        cDNURAItemDetail.camt = Convert.ToDecimal(dtTemp1.Rows[i]["CGST_Amount"]);
                        cDNURAItemDetail.iamt = Convert.ToDecimal(dtTemp1.Rows[i]["IGST_Amount"]);

                        modelCDNURA.itms.Add(new CDNURAItem { num = i + 1, itm_det = cDNURAItemDetail });
                    }
                    jmodelCDNURA.Add(modelCDNURA);

                }
            }



            return jmodelCDNURA;

        }

        /// <summary>
        /// Writes one row per item with the note's header fields repeated; a null list returns
        /// null, and any exception, such as a note with null itms, is logged and also returns null
        /// rather than a partial table.
        /// </summary>
        public DataTable GetDataTableFromJson(List<CDNURA> jmodelCDNURA)
        {
            DataTable dttemp = null;

            try
            {
                if (jmodelCDNURA != null)
                {
                    dttemp = GetCDNURADataTableStructure();

                    foreach (var item in jmodelCDNURA)
                    {
                        foreach (var cdnuraItem in item.itms)
                        {
                            DataRow drnew = dttemp.NewRow();
                            drnew["UR_Type"] = item.type;
                            drnew["Original_Note_Number"] = item.ont_num;
                            drnew["Original_Note_Date"] = item.ont_dt;
                            drnew["Revised_Note_Number"] = item.nt_num;
                            drnew["Revised_Note_Date"] = item.nt_dt;
                            drnew["Note_Type"] = item.ntty;
                            // A null val is stored as DBNull so the Decimal column gets an empty
                            // cell.
                            drnew["Note_Value"] = (object)item.val ?? DBNull.Value;
                            drnew["Rate"] = cdnuraItem.itm_det.rt;
                            drnew["Taxable_Value"] = cdnuraItem.itm_det.txval;
                            drnew["Cess_Amount"] = cdnuraItem.itm_det.csamt;

                            dttemp.Rows.Add(drnew);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                dttemp = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);

            }

            return dttemp;
        }

        /// <summary>
        /// Each call returns a new, empty table named cdnura with the layout used by
        /// GetExcelDataNew and GetDataTableFromJson.
        /// </summary>
        private DataTable GetCDNURADataTableStructure()
        {
            return new DataTable
            {
                TableName = "cdnura",
                Columns =
                {
                    {"UR_Type", typeof(string)},
                    {"Original_Note_Number", typeof(string)},
                    {"Original_Note_Date", typeof(string)},
                    {"Revised_Note_Number", typeof(string)},
                    {"Revised_Note_Date", typeof(string)},
                    {"Note_Type", typeof(string)},
                    {"Place_Of_Supply", typeof(string)},
                    {"Note_Value", typeof(Decimal)},
                    {"Applicable_Percent_of_TaxRate", typeof(Decimal)},
                    {"Rate", typeof(Decimal)},
                    {"Taxable_Value", typeof(Decimal)},
                    {"Cess_Amount", typeof(Decimal)},
                }
            };
        }

        /// <summary>
        /// Returns true when any of eight mandatory columns is blank and appends their labels to
        /// errString, behind a fixed prefix on the first call. For example, blank Note_Type and
        /// Place_Of_Supply on a first call leave the prefix followed by Note Type, Place Of Supply.
        /// </summary>
        public bool isEmptyField(DataRow dr)
        {

            string _strError = "";

            if (string.IsNullOrWhiteSpace(dr["UR_Type"].ToString()) == true) { _strError = "UR Type"; }

            if (string.IsNullOrWhiteSpace(dr["Original_Note_Number"].ToString()) == true) { _strError = string.IsNullOrWhiteSpace(_strError) == true ? "Original Note Number" : _strError + ", Original Note Number"; }

            if (string.IsNullOrWhiteSpace(dr["Original_Note_Date"].ToString()) == true) { _strError = string.IsNullOrWhiteSpace(_strError) == true ? "Original Note Date" : _strError + ", Original Note Date"; }

            if (string.IsNullOrWhiteSpace(dr["Revised_Note_Number"].ToString()) == true) { _strError = string.IsNullOrWhiteSpace(_strError) == true ? "Revised Note Number" : _strError + ", Revised Note Number"; }

            if (string.IsNullOrWhiteSpace(dr["Revised_Note_Date"].ToString()) == true) { _strError = string.IsNullOrWhiteSpace(_strError) == true ? "Revised Note Date" : _strError + ", Revised Note Date"; }

            if (string.IsNullOrWhiteSpace(dr["Note_Type"].ToString()) == true) { _strError = string.IsNullOrWhiteSpace(_strError) == true ? "Note Type" : _strError + ", Note Type"; }

            if (string.IsNullOrWhiteSpace(dr["Place_Of_Supply"].ToString()) == true) { _strError = string.IsNullOrWhiteSpace(_strError) == true ? "Place Of Supply" : _strError + ", Place Of Supply"; }

            // DBNull converts to an empty string, so a missing Note_Value counts as blank while a
            // zero does not.
            if (string.IsNullOrWhiteSpace(dr["Note_Value"].ToString()) == true) { _strError = string.IsNullOrWhiteSpace(_strError) == true ? "Note Value" : _strError + ", Note Value"; }

            if (string.IsNullOrWhiteSpace(_strError) == true)
            {
                return false;
            }
            else
            {
                if (string.IsNullOrWhiteSpace(errString) == true)
                {
                    errString = "Check CDNUR Section ->  Mandatory field list : " + _strError;
                }
                else
                {
                    errString = errString + ", " + _strError;
                }

                return true;
            }
        }
    }

    /// <summary>
    /// Pairs the one-based item number assigned in GetModel with the item's amounts.
    /// </summary>
    public class CDNURAItem
    {
        public int num { get; set; }
        public CDNURAItemDetail itm_det { get; set; }
    }
}
