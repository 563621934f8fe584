/*
 * Builds a DataTable named HSN from HSN section data of two shapes. GenerateDataTableFromJson_hsn
 * takes upload response details and writes one row per error record with that detail's counts.
 * GetDataTableFromJson_whsn writes one row per data entry of each SYDERIO_GSP_MGSTR1.Hsnsum. Both
 * use GetHSNDataTableStructure and return null for null input or on any exception.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace MelriZo.Syderio_GSTR1
{
    class W1HSN
    {
        /// <summary>
        /// A detail whose ErrorRecords is null adds no rows here; it is passed, with the table, to
        /// GlobalClass.TotalErrorRecords_gstr1.
        /// </summary>
        public DataTable GenerateDataTableFromJson_hsn(List<G1Detail> jmodelHsn)
        {
            DataTable dt = null;
            try
            {
                if (jmodelHsn != null)
                {
                    dt = GetHSNDataTableStructure();
                    foreach (var item in jmodelHsn)
                    {
                        if (item.ErrorRecords != null)
                        {
                            foreach (var item1 in item.ErrorRecords)
                            {
                                var row = dt.NewRow();
                                row["GSTIN"] = item1.gstin;
                                row["Place_Of_Supply"] = item1.pos;
                                row["Rate"] = Convert.ToDouble(item1.rt);
                                row["Advance_Amount"] = Convert.ToDouble(item1.ad_amt);
                                row["IGST_Amount"] = Convert.ToDouble(item1.iamt);
                                row["CGST_Amount"] = Convert.ToDouble(item1.camt);
                                row["SGST_Amount"] = Convert.ToDouble(item1.samt);
                                row["Cess_Amount"] = Convert.ToDouble(item1.csamt);
                                row["Taxable_Value"] = Convert.ToDouble(item1.txval);
                                row["Errormessage"] = item1.errormessage;
                                row["Errorcode"] = item1.errorcode;
                                row["TotalRecordsCount"] = item.TotalRecordsCount;
                                row["ProcessedRecordscount"] = item.ProcessedRecordscount;
                                row["ErrorRecordsCount"] = item.ErrorRecordsCount;
                                dt.Rows.Add(row);
                            }
                        }
                        else
                        {
                            GlobalClass.TotalErrorRecords_gstr1(dt, item);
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
        /// Advance_Amount and IGST_Amount are object columns and keep whatever value type is
        /// assigned to them. The other amount columns are typed decimal or double.
        /// </summary>
        private DataTable GetHSNDataTableStructure()
        {
            DataTable dt = new DataTable()
            {
                TableName = "HSN",
                Columns =
                {
                    {"GSTIN", typeof(string)},
                    {"Place_Of_Supply", typeof(string)},
                    {"Rate", typeof(decimal)},
                    {"Advance_Amount", typeof(object)},
                    {"IGST_Amount", typeof(object)},
                    {"CGST_Amount", typeof(decimal)},
                    {"SGST_Amount", typeof(decimal)},
                    {"Cess_Amount", typeof(decimal)},
                    {"Taxable_Value", typeof(double)},
                    {"Errormessage", typeof(string)},
                    {"Errorcode", typeof(string)},
                    {"TotalRecordsCount", typeof(Int32)},
                    {"ProcessedRecordscount", typeof(Int32)},
                    {"ErrorRecordsCount", typeof(Int32)}
                }
            };
            return dt;

        }
        /// <summary>
        /// Fills only Errormessage, Taxable_Value, IGST_Amount, Cess_Amount and Errorcode; GSTIN,
        /// Place_Of_Supply, Rate, Advance_Amount, CGST, SGST and the counts stay DBNull. Each row
        /// repeats its entry's error_msg and error_cd. A null data list throws, and the method
        /// returns null.
        /// </summary>
        public DataTable GetDataTableFromJson_whsn(List<SYDERIO_GSP_MGSTR1.Hsnsum> jmodelHSN)
        {
            DataTable dt = null;
            try
            {
                if (jmodelHSN != null)
                {
                    dt = GetHSNDataTableStructure();
                    foreach (var item in jmodelHSN)
                    {
                        foreach (var item1 in item.data)
                        {
                            var row = dt.NewRow();
                            row["Errormessage"] = item.error_msg;
                            row["Taxable_Value"] = item1.txval;
                            row["IGST_Amount"] = item1.iamt;
                            row["Cess_Amount"] = item1.csamt;
                            row["Errorcode"] = item.error_cd;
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
    }
}
