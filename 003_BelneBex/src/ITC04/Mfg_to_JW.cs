/*
 * Turns a table of manufacturer-to-job-worker challan rows, with columns mfgtojwa01 to mfgtojwa14,
 * into a table named MFGTOJW with named columns for export. The constructor fills a lookup from
 * code-name unit labels to the unit text written out. GetDataTable uses that lookup for each row,
 * together with a date reformat and plain copies of the numeric fields. A null or empty input
 * gives back the empty structured table.
 */
using BelneBex.Class;
using System;
using System.Collections.Generic;
using System.Data;

namespace BelneBex.ITC04
{
    public class Mfg_to_JW
    {
        /// <summary>
        /// Keys are the exact input labels, such as "KGS-KILOGRAMS", and values are the UQC text
        /// written to the output. The dictionary uses the default case-sensitive comparer, so
        /// "kgs-kilograms" finds no entry.
        /// </summary>
        private Dictionary<string, string> _uqc = new Dictionary<string, string>();
        public Mfg_to_JW()
        {
            // Add throws on a repeated key, so each label may appear only once in this list.
            _uqc.Add("BAG-BAGS", "BAG");
            _uqc.Add("BAL-BALE", "BALE");
            _uqc.Add("BDL-BUNDLES", "BUNDLES");
            _uqc.Add("BKL-BUCKLES", "BUCKLES");
            _uqc.Add("BOU-BILLION OF UNITS", "BILLIONS OF UNITS");
            _uqc.Add("BOX-BOX", "BOX");
            _uqc.Add("BTL-BOTTLES", "BOTTLES");
            _uqc.Add("BUN-BUNCHES", "BUNCHES");
            _uqc.Add("CAN-CANS", "CANS");
            _uqc.Add("CBM-CUBIC METERS", "CUBIC METER");
            _uqc.Add("CCM-CUBIC CENTIMETERS", "CUBIC CENTIMETER");
            _uqc.Add("CMS-CENTIMETERS", "CENTIMETER");
            _uqc.Add("CTN-CARTONS", "CARTONS");
            _uqc.Add("DOZ-DOZENS", "DOZEN");
            _uqc.Add("DRM-DRUMS", "DRUM");
            _uqc.Add("GGK-GREAT GROSS", "GREAT GROSS");
            _uqc.Add("GMS-GRAMMES", "GRAMS");
            _uqc.Add("GRS-GROSS", "GROSS");
            _uqc.Add("GYD-GROSS YARDS", "GROSS YARDS");
            _uqc.Add("KGS-KILOGRAMS", "KILOGRAMS");
            _uqc.Add("KLR-KILOLITRE", "KILOLITER");
            _uqc.Add("KME-KILOMETRE", "KILOMETRE");
            _uqc.Add("MLT-MILILITRE", "MILLILITRE");
            _uqc.Add("MTR-METERS", "METERS");
            // This label maps to an empty string, so rows that use it get the same empty UQC as an
            // unknown label.
            _uqc.Add("MTS-METRIC TON", "");
            _uqc.Add("NOS-NUMBERS", "NUMBERS");
            _uqc.Add("OTH-OTHERS", "OTHERS");
            _uqc.Add("PAC-PACKS", "PACKS");
            _uqc.Add("PCS-PIECES", "PIECES");
            _uqc.Add("PRS-PAIRS", "PAIRS");
            _uqc.Add("QTL-QUINTAL", "QUINTAL");
            _uqc.Add("ROL-ROLLS", "ROLLS");
            _uqc.Add("SET-SETS", "SETS");
            _uqc.Add("SQF-SQUARE FEET", "SQUARE FEET");
            _uqc.Add("SQM-SQUARE METERS", "SQUARE METERS");
            _uqc.Add("SQY-SQUARE YARDS", "SQUARE YARDS");
            _uqc.Add("TBS-TABLETS", "TABLETS");
            _uqc.Add("TGM-TEN GROSS", "TEN GROSS");
            _uqc.Add("THD-THOUSANDS", "THOUSANDS");
            _uqc.Add("TON-TONNES", "TONNES");
            _uqc.Add("TUB-TUBES", "TUBES");
            _uqc.Add("UGS-US GALLONS", "US GALLONS");
            _uqc.Add("UNT-UNITS", "UNITS");
            _uqc.Add("YDS-YARDS", "YARDS");
        }

        public DataTable GetDataTable(DataTable dtAll)
        {
            DataTable RetVal = GetDataTableStructure();
           
            if (dtAll != null && dtAll.Rows.Count > 0)
            {
                foreach (DataRow dr in dtAll.Rows)
                {
                    DataRow acRow = RetVal.NewRow();
                    acRow["GSTIN_of_JobWorker"] = dr["mfgtojwa01"].ConvertToString();
                    acRow["State"] = dr["mfgtojwa02"].ConvertToString();
                    acRow["Type_of_JobWorker"] = dr["mfgtojwa03"].ConvertToString();
                    acRow["Challan_Number"] = dr["mfgtojwa04"].ConvertToString();
                    // FormatDateString, from BelneBex.Class, is asked for day-month-year with
                    // dashes. The result is stored in a string column, not a date column.
                    acRow["Challan_Date"] = dr["mfgtojwa05"].FormatDateString("dd-MM-yyyy");
                    acRow["Types_of_Good"] = dr["mfgtojwa06"].ConvertToString();
                    acRow["Description_of_Good"] = dr["mfgtojwa07"].ConvertToString();
                    // A label missing from the lookup gives an empty UQC instead of throwing. For
                    // example, "BOX-BOX" becomes "BOX", but "BOX" alone becomes empty, because the
                    // whole label is the key.
                    acRow["UQC"] = _uqc.ContainsKey(dr["mfgtojwa08"].ConvertToString()) ? _uqc[dr["mfgtojwa08"].ConvertToString()] : "";
                    // Quantity, value, rates and cess are copied as they stand and converted by
                    // the decimal columns on assignment. A DBNull input stays DBNull.
                    acRow["Total_Quantity"] = dr["mfgtojwa09"];
                    acRow["Taxable_Value"] = dr["mfgtojwa10"];
                    acRow["Rate"] = dr["mfgtojwa11"];
                    acRow["CGST_Rate"] = dr["mfgtojwa12"];
                    acRow["SGST_Rate"] = dr["mfgtojwa13"];
                    acRow["Cess_Amount"] = dr["mfgtojwa14"];
                    // Action has no input column and is written empty for every row.
                    acRow["Action"] = "";
                    
                    RetVal.Rows.Add(acRow);
                }
            }
            return RetVal;
        }
        /// <summary>
        /// The column order here is the order of the output table. Challan_Date is text, so the
        /// formatted date is kept exactly as written.
        /// </summary>
        private DataTable GetDataTableStructure()
        {
            var dt = new DataTable
            {
                TableName = "MFGTOJW",
                Columns =
            {
                {"GSTIN_of_JobWorker", typeof(string)},
                {"State", typeof(string)},
                {"Type_of_JobWorker", typeof(string)},
                {"Challan_Number", typeof(string)},
                {"Challan_Date", typeof(string)},
                {"Types_of_Good", typeof(string)},
                {"Description_of_Good", typeof(string)},
                {"UQC", typeof(string)},
                {"Total_Quantity", typeof(decimal)},
                {"Taxable_Value", typeof(decimal)},
                {"Rate", typeof(decimal)},
                {"CGST_Rate", typeof(decimal)},
                {"SGST_Rate", typeof(decimal)},
                {"Cess_Amount", typeof(decimal)},
                {"Action", typeof(string)} ,
            }
            };
            return dt;
        }
    }
}
