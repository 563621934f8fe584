/*
 * Maps HSN-wise B2C summary rows between a source table with Hsn002–Hsn016 columns, a working
 * DataTable named "hsnb2c", a numbered HSNDetail list and back from an HSN model. GetExcelDataNew
 * builds a new table and keeps every row, while GetJsonDataNew fills a table the caller supplies
 * and stops at the first incomplete row. GetModel turns such a table into HSNDetail items, and the
 * constructor flag changes how it fills val, rt, uqc and qty. isEmptyField checks for a missing
 * HSN or UQC, and both loaders share errString through it.
 */
using BelneBex.Class;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BelneBex.GSTR1
{
    internal class G1HsnB2c
    {
        /// <summary>
        /// Set once by the constructor; only GetModel reads it.
        /// </summary>
        bool rpAfterApril2021;
        /// <summary>
        /// Holds the missing-field messages from isEmptyField; only GetExcelDataNew clears it, so
        /// GetJsonDataNew appends to whatever is already there.
        /// </summary>
        public string errString = "";

        public G1HsnB2c(bool _rpAfterApril2021 = false)
        {
            this.rpAfterApril2021 = _rpAfterApril2021;
        }

        public DataTable GetExcelDataNew(DataTable dtAll)
        {

            // Clears messages from an earlier run so that this run's list starts fresh.
            errString = "";

            DataTable hsnData = GetHSNDataTableStructure();

            foreach (DataRow dr in dtAll.Rows)
            {
                DataRow dr1 = hsnData.NewRow();

                dr1["HSN"] = dr["Hsn002"].ConvertToString();
                dr1["HSNDescription"] = Utilities.RemoveSpecialChars(dr["Hsn003"].ConvertToString());
                dr1["UQC"] = dr["Hsn004"].ConvertToString();
                dr1["Total_Quantity"] = dr["Hsn005"];
                dr1["Total_Value"] = dr["Hsn006"];
                dr1["Rate_Of_Tax"] = dr["Hsn007"];
                dr1["Taxable_Value"] = dr["Hsn008"];
                dr1["IGST_Amount"] = dr["Hsn009"];
                dr1["CGST_Amount"] = dr["Hsn010"];
                dr1["SGST_Amount"] = dr["Hsn011"];
                dr1["Cess_Amount"] = dr["Hsn012"];

                // The result is ignored, so a row with a blank HSN or UQC is still added and only
                // errString records the problem.
                isEmptyField(dr1);
                hsnData.Rows.Add(dr1);

            }

            return hsnData;

        }

        /// <summary>
        /// The caller's table must already have the HSNUserDescription and Types_of_Good columns,
        /// which GetHSNDataTableStructure does not add.
        /// </summary>
        public DataTable GetJsonDataNew(DataTable _hsnData, DataTable dtAll)
        {
            _hsnData.TableName = "hsnb2c";
            foreach (DataRow dr in dtAll.Rows)
            {

                DataRow dr1 = _hsnData.NewRow();

                dr1["HSN"] = dr["Hsn002"].ConvertToString();

                // Here Hsn016 fills HSNDescription and Hsn003 goes to HSNUserDescription, whereas
                // GetExcelDataNew puts Hsn003 in HSNDescription.
                dr1["HSNDescription"] = Utilities.RemoveSpecialChars(dr["Hsn016"].ConvertToString());
                dr1["HSNUserDescription"] = Utilities.RemoveSpecialChars(dr["Hsn003"].ConvertToString());
                dr1["UQC"] = dr["Hsn004"].ConvertToString();


                dr1["Total_Quantity"] = dr["Hsn005"];
                dr1["Total_Value"] = dr["Hsn006"];
                dr1["Rate_Of_Tax"] = dr["Hsn007"];
                dr1["Taxable_Value"] = dr["Hsn008"];
                dr1["IGST_Amount"] = dr["Hsn009"];
                dr1["CGST_Amount"] = dr["Hsn010"];
                dr1["SGST_Amount"] = dr["Hsn011"];
                dr1["Cess_Amount"] = dr["Hsn012"];
                dr1["Types_of_Good"] = dr["Hsn013"];

                // The first row with a blank HSN or UQC ends the whole loop, so that row and all
                // later rows are left out of the result.
                if (this.isEmptyField(dr1)) break;

                _hsnData.Rows.Add(dr1);
            }
            return _hsnData;
        }

        public List<HSNDetail> GetModel(System.Data.DataTable dt)
        {

            List<HSNDetail> jLstData = new List<HSNDetail>();

            int srno = 1;

            foreach (System.Data.DataRow row in dt.Rows)
            {
                HSNDetail jRow = new HSNDetail();

                // Serial numbers start at 1 and follow the table's row order.
                jRow.num = srno++;
                jRow.hsn_sc = Convert.ToString(row["HSN"]);
                jRow.desc = Convert.ToString(row["HSNDescription"]);
                jRow.user_desc = Convert.ToString(row["HSNUserDescription"]);

                // Only the text before the first hyphen is kept, so "BOX-PACK-X" gives "BOX", and
                // a value with no hyphen is used whole.
                if (!string.IsNullOrEmpty(Convert.ToString(row["UQC"])) && Convert.ToString(row["UQC"]).Contains("-"))
                {
                    jRow.uqc = Convert.ToString(row["UQC"]).Split('-')[0]; // this is example to split -> NOS-NUMBERS, here we need NOS only
                }
                else
                {
                    jRow.uqc = Convert.ToString(row["UQC"]);
                }

                // Convert.ToDecimal throws on DBNull, so every numeric column read here must hold
                // a value.
                jRow.qty = Convert.ToDecimal(row["Total_Quantity"]);
                jRow.val = Convert.ToDecimal(row["Total_Value"]);
                // With the flag set, val is cleared and rt is sent instead, and Types_of_Good is
                // read. Without it, rt stays unset and the table does not need that column.
                if (rpAfterApril2021)
                {
                    jRow.val = null;
                    jRow.rt = Convert.ToDecimal(row["Rate_Of_Tax"]);
                    // The match ignores case, so "s" also counts as a service row.
                    if (Convert.ToString(row["Types_of_Good"]).ToUpper() == "S")
                    {
                        // for srevice code, we need to send UQC as NA and QUantity as 0
                        jRow.uqc = "NA";
                        jRow.qty = 0;
                    }
                }
                jRow.txval = Convert.ToDecimal(row["Taxable_Value"]);
                jRow.iamt = Convert.ToDecimal(row["IGST_Amount"]);
                jRow.samt = Convert.ToDecimal(row["SGST_Amount"]);
                jRow.camt = Convert.ToDecimal(row["CGST_Amount"]);
                jRow.csamt = Convert.ToDecimal(row["Cess_Amount"]);

                jLstData.Add(jRow);
            }

            return jLstData;
        }

        /// <summary>
        /// Builds a table with the HSNUserDescription column from jmodelHSN.hsn_b2c. It returns
        /// null when the model is null or when any step throws.
        /// </summary>
        public DataTable GetDataTableFromJson(HSN jmodelHSN)
        {
            DataTable dt = null;

            try
            {
                if (jmodelHSN != null)
                {
                    dt = GetHSNDataTableStructure(true);

                    // Grab B2C Detail
                    foreach (HSNB2C jRow in jmodelHSN.hsn_b2c)
                    {
                        DataRow dr = dt.NewRow();

                        dr["HSN"] = jRow.hsn_sc;
                        dr["HSNDescription"] = jRow.desc;
                        dr["HSNUserDescription"] = jRow.user_desc;
                        dr["UQC"] = jRow.uqc;
                        // Total_Value is never set here, so it stays DBNull in every row.
                        dr["Total_Quantity"] = jRow.qty;
                        dr["Taxable_Value"] = jRow.txval;
                        dr["CGST_Amount"] = jRow.camt;
                        dr["SGST_Amount"] = jRow.samt;
                        dr["IGST_Amount"] = jRow.iamt;
                        // A missing rate is stored as 0 rather than left empty.
                        dr["Rate_Of_Tax"] = jRow.rt ?? Convert.ToDecimal(0);
                        dr["Cess_Amount"] = jRow.csamt;

                        dt.Rows.Add(dr);
                    }
                }

            }
            catch (Exception ex)
            {
                // On any exception the partly filled table is dropped and the error is logged.
                dt = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }


            return dt;

        }

        /// <summary>
        /// Columns are typed as decimal from Total_Quantity onward, so each value assigned to them
        /// must convert to decimal or the assignment throws.
        /// </summary>
        private DataTable GetHSNDataTableStructure(bool isForJsonViewer = false)
        {

            DataTable hsnData = new DataTable();
            hsnData.TableName = "hsnb2c";

            hsnData.Columns.Add("HSN", typeof(string));
            hsnData.Columns.Add("HSNDescription", typeof(string));
            if (isForJsonViewer) hsnData.Columns.Add("HSNUserDescription", typeof(string));
            hsnData.Columns.Add("UQC", typeof(string));
            hsnData.Columns.Add("Total_Quantity", typeof(decimal));
            hsnData.Columns.Add("Total_Value", typeof(decimal));
            hsnData.Columns.Add("Rate_Of_Tax", typeof(decimal));
            hsnData.Columns.Add("Taxable_Value", typeof(decimal));
            hsnData.Columns.Add("IGST_Amount", typeof(decimal));
            hsnData.Columns.Add("CGST_Amount", typeof(decimal));
            hsnData.Columns.Add("SGST_Amount", typeof(decimal));
            hsnData.Columns.Add("Cess_Amount", typeof(decimal));

            return hsnData;
        }

        /// <summary>
        /// Returns true when HSN or UQC is blank. For example, a first row missing UQC and a second
        /// missing HSN leave "Check HSN B2C Section -&gt;  Mandatory field list : UQC, HSN".
        /// </summary>
        public bool isEmptyField(DataRow dr)
        {

            string MissingMandFields = "";
            if (string.IsNullOrWhiteSpace(dr["HSN"].ToString()))
            {
                MissingMandFields = "HSN";
            }

            if (string.IsNullOrWhiteSpace(dr["UQC"].ToString()))
            {
                // When HSN is present and UQC is missing, the list holds UQC alone.
                MissingMandFields = string.IsNullOrWhiteSpace(MissingMandFields) ? "UQC" : MissingMandFields + ", UQC";
            }

            // A row with both fields filled leaves errString untouched.
            if (string.IsNullOrWhiteSpace(MissingMandFields))
            {
                return false;
            }
            else
            {
                // Only the first message gets the section prefix; later ones are added after a
                // comma.
                if (string.IsNullOrWhiteSpace(errString))
                    errString = "Check HSN B2C Section ->  Mandatory field list : " + MissingMandFields;
                else
                    errString = errString + ", " + MissingMandFields;

                return true;
            }


        }
    }
}
