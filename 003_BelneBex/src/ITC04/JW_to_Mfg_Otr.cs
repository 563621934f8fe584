/*
 * Reshapes rows from a source table with columns JWTOMFGO01 to JWTOMFGO12 into a table named
 * JWTOMFGO with descriptive columns. The constructor loads a unit lookup for this instance.
 * GetDataTable takes the empty layout from GetDataTableStructure and copies each source row into a
 * new row. Along the way it passes dates through FormatDateString, resolves the two unit columns
 * through the lookup and converts the total quantity to decimal. Output rows keep the source
 * order, with one output row for each source row.
 */
using BelneBex.Class;
using System;
using System.Collections.Generic;
using System.Data;

namespace BelneBex.ITC04
{
    public class JW_to_Mfg_Otr
    {
        /// <summary>
        /// The key is the full source text, code plus label, for example "PCS-PIECES". The value,
        /// here "PIECES", is what goes into the output. Matching is exact and case-sensitive.
        /// </summary>
        private Dictionary<string, string> _uqc = new Dictionary<string, string>();

        public JW_to_Mfg_Otr()
        {
            // Adding a key that is already present throws, so a duplicate entry would stop the
            // object from being constructed at all.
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

        /// <summary>
        /// A null or empty dtAll yields an empty table that still has all thirteen columns. If any
        /// source column is missing, the indexer throws and no table is returned.
        /// </summary>
        public DataTable GetDataTable(DataTable dtAll)
        {
            DataTable dtStructure = GetDataTableStructure();

            if (dtAll != null && dtAll.Rows.Count > 0)
            {
                foreach (DataRow objRow in dtAll.Rows)
                {
                    DataRow objNew = dtStructure.NewRow();

                    objNew["GSTIN_of_JobWorker"] = objRow["JWTOMFGO01"].ConvertToString();
                    objNew["State"] = objRow["JWTOMFGO02"].ConvertToString();
                    objNew["Original_Challan_Number"] = objRow["JWTOMFGO03"].ConvertToString();
                    // Both challan dates are written as day-month-year text, because the date
                    // columns are string typed.
                    objNew["Original_Challan_Date"] = objRow["JWTOMFGO04"].FormatDateString("dd-MM-yyyy");
                    objNew["Challan_Number"] = objRow["JWTOMFGO05"].ConvertToString();
                    objNew["Challan_Date"] = objRow["JWTOMFGO06"].FormatDateString("dd-MM-yyyy");
                    objNew["Nature_of_Transaction"] = objRow["JWTOMFGO07"].ConvertToString();
                    objNew["Description_of_Good"] = objRow["JWTOMFGO08"].ConvertToString();
                    // A unit missing from the lookup, blank included, becomes an empty string. The
                    // metric ton entry gives the same empty result because that is its mapped
                    // value.
                    objNew["UQC"] = _uqc.ContainsKey(objRow["JWTOMFGO09"].ConvertToString()) ? _uqc[objRow["JWTOMFGO09"].ConvertToString()] : "";
                    // The target column is decimal. Blank text is stored as null; other non-numeric
                    // quantity text throws and no table is returned.
                    string totalQuantity = objRow["JWTOMFGO10"].ConvertToString();
                    objNew["Total_Quantity"] = string.IsNullOrWhiteSpace(totalQuantity) ? (object)DBNull.Value : totalQuantity;
                    // The check and the lookup spell the column name in different case. DataTable
                    // matches names case-insensitively when there is no exact match, so both read
                    // JWTOMFGO11.
                    objNew["Loss_UQC"] = _uqc.ContainsKey(objRow["JWTOMFGO11"].ConvertToString()) ? _uqc[objRow["jwtomfgo11"].ConvertToString()] : "";
                    // Stored as plain text; no numeric check is applied to the loss quantity.
                    objNew["Loss_Quantity"] = objRow["JWTOMFGO12"].ConvertToString();

                    dtStructure.Rows.Add(objNew);
                }
            }

            return dtStructure;
        }

        /// <summary>
        /// Action is added to the layout, but GetDataTable never fills it, so it stays DBNull in
        /// each row. Total_Quantity is the only decimal column.
        /// </summary>
        private DataTable GetDataTableStructure()
        {
            DataTable dtStructure = new DataTable() { TableName = "JWTOMFGO" };
            dtStructure.Columns.Add("GSTIN_of_JobWorker", typeof(string));
            dtStructure.Columns.Add("State", typeof(string));
            dtStructure.Columns.Add("Original_Challan_Number", typeof(string));
            dtStructure.Columns.Add("Original_Challan_Date", typeof(string));
            dtStructure.Columns.Add("Challan_Number", typeof(string));
            dtStructure.Columns.Add("Challan_Date", typeof(string));
            dtStructure.Columns.Add("Nature_of_Transaction", typeof(string));
            dtStructure.Columns.Add("Description_of_Good", typeof(string));
            dtStructure.Columns.Add("UQC", typeof(string));
            dtStructure.Columns.Add("Total_Quantity", typeof(decimal));
            dtStructure.Columns.Add("Loss_UQC", typeof(string));
            dtStructure.Columns.Add("Loss_Quantity", typeof(string));
            dtStructure.Columns.Add("Action", typeof(string));

            return dtStructure;
        }
    }
}
