/*
 * Converts rows of a source table, whose columns run from jwtomfga01 to JWTOMFGA12, into a new
 * table named JWTOMFG with readable column names. The constructor fills a lookup of unit values
 * for this instance only. GetDataTable takes the empty column layout from GetDataTableStructure
 * and then copies each source row into it field by field, formatting the two dates and looking up
 * the two unit columns. Source rows are read in order, and each one produces one output row.
 */
using BelneBex.Class;
using System;
using System.Collections.Generic;
using System.Data;

namespace BelneBex.ITC04
{
    public class JW_to_Mfg
    {
        /// <summary>
        /// Maps a source unit value such as "KGS-KILOGRAMS" to the name that is written out, in
        /// this case "KILOGRAMS". Lookups use the default ordinal, case-sensitive comparer, so
        /// "kgs-kilograms" is not found and gives an empty string.
        /// </summary>
        private Dictionary<string, string> _uqc = new Dictionary<string, string>();

        public JW_to_Mfg()
        {
            // Dictionary.Add throws ArgumentException when a key is repeated, so every key here
            // must stay unique or the constructor fails.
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
        /// Returns a table with the fixed column layout even when dtAll is null or has no rows; in
        /// that case the table has no rows. Each source row must have all twelve named columns,
        /// because the DataRow indexer throws for a column that does not exist.
        /// </summary>
        public DataTable GetDataTable(DataTable dtAll)
        {
            DataTable dtStructure = GetDataTableStructure();

            if (dtAll != null && dtAll.Rows.Count > 0)
            {
                foreach (DataRow objRow in dtAll.Rows)
                {
                    DataRow objNew = dtStructure.NewRow();

                    objNew["GSTIN_of_JobWorker"] = objRow["jwtomfga01"].ConvertToString();
                    objNew["State"] = objRow["jwtomfga02"].ConvertToString();
                    objNew["Original_Challan_Number"] = objRow["jwtomfga03"].ConvertToString();
                    // The date passes through FormatDateString with a day-month-year pattern and
                    // is stored as text, because Original_Challan_Date is a string column.
                    objNew["Original_Challan_Date"] = objRow["jwtomfga04"].FormatDateString("dd-MM-yyyy");
                    objNew["Challan_Number"] = objRow["JWTOMFGA05"].ConvertToString();
                    objNew["Challan_Date"] = objRow["JWTOMFGA06"].FormatDateString("dd-MM-yyyy");
                    objNew["Nature_of_Transaction"] = objRow["JWTOMFGA07"].ConvertToString();
                    objNew["Description_of_Good"] = objRow["JWTOMFGA08"].ConvertToString();
                    // A unit value that is not in the lookup, including a blank one, becomes an
                    // empty string rather than an error. "MTS-METRIC TON" also gives an empty
                    // string, because that is its mapped value.
                    objNew["UQC"] = _uqc.ContainsKey(objRow["JWTOMFGA09"].ConvertToString()) ? _uqc[objRow["JWTOMFGA09"].ConvertToString()] : "";
                    // Total_Quantity is a decimal column. Blank text is stored as null; other text
                    // that does not convert to decimal throws here and aborts the whole table.
                    string totalQuantity = objRow["JWTOMFGA10"].ConvertToString();
                    objNew["Total_Quantity"] = string.IsNullOrWhiteSpace(totalQuantity) ? (object)DBNull.Value : totalQuantity;
                    objNew["Loss_UQC"] = _uqc.ContainsKey(objRow["JWTOMFGA11"].ConvertToString()) ? _uqc[objRow["JWTOMFGA11"].ConvertToString()] : "";
                    // Loss_Quantity is a string column, so, unlike Total_Quantity, its text is
                    // stored as given with no numeric conversion.
                    objNew["Loss_Quantity"] = objRow["JWTOMFGA12"].ConvertToString();

                    dtStructure.Rows.Add(objNew);
                }
            }

            return dtStructure;
        }

        /// <summary>
        /// Defines the thirteen output columns in a fixed order, and Total_Quantity is the only one
        /// that is not a string. Action is part of the layout, but GetDataTable never assigns it,
        /// so it holds DBNull in every filled row.
        /// </summary>
        private DataTable GetDataTableStructure()
        {
            DataTable dtStructure = new DataTable() { TableName = "JWTOMFG" };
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
