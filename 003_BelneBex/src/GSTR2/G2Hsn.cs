/*
 * Converts HSN summary rows between a source table with coded columns Hsn002 to Hsn012, a flat
 * table with named columns, and an HSN model whose det list holds one HSNItem per row.
 * GetExcelData builds its own table without a Number column. GetJsonData fills a table the caller
 * passes in, which must also carry Number. GetModel reads Number, so it needs the GetJsonData or
 * GetDataTableFromJson shape. Descriptions pass through Utilities.RemoveSpecialChars on the way
 * in, and GetDataTableFromJson rebuilds the flat table with Number as its first column.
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
    public class G2Hsn
    {
        public G2Hsn()
        {

        }

        /// <summary>
        /// Builds a fresh table and adds one row per source row. A null or empty source returns it
        /// with no rows. The row number in Hsn002 is not copied, because this table has no Number
        /// column.
        /// </summary>
        public DataTable GetExcelData(DataTable dt)
        {
            DataTable dt_struct = GetHSNDataTableStructure();

            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    DataRow _row = dt_struct.NewRow();

                    _row["HSN"] = dr["Hsn003"].ConvertToString();
                    // The description comes from Hsn012, not from the column after Hsn003, and it
                    // is cleaned by Utilities.RemoveSpecialChars before storage.
                    _row["HSNDescription"] = Utilities.RemoveSpecialChars(dr["Hsn012"].ConvertToString());
                    _row["UQC"] = dr["Hsn004"].ConvertToString();
                    _row["Total_Quantity"] = dr["Hsn005"];
                    _row["Total_Value"] = dr["Hsn006"];
                    _row["Taxable_Value"] = dr["Hsn007"];
                    _row["IGST_Amount"] = dr["Hsn008"];
                    _row["CGST_Amount"] = dr["Hsn009"];
                    _row["SGST_Amount"] = dr["Hsn010"];
                    _row["Cess_Amount"] = dr["Hsn011"];
                    dt_struct.Rows.Add(_row);
                }
            }

            return dt_struct;
        }

        /// <summary>
        /// Renames the caller's table to "hsn" and appends one row per source row, keeping any rows
        /// it already has. The table needs a Number column in addition to the structure columns.
        /// </summary>
        public DataTable GetJsonData(DataTable dt, DataTable structDt)
        {
            structDt.TableName = "hsn";

            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    DataRow _row = structDt.NewRow();
                    // Convert.ToInt32 throws if Hsn002 is DBNull or text that is not a number,
                    // which stops the whole copy.
                    _row["Number"] = Convert.ToInt32(dr["Hsn002"]);
                    _row["HSN"] = dr["Hsn003"].ConvertToString();
                    _row["HSNDescription"] = Utilities.RemoveSpecialChars(dr["Hsn012"].ConvertToString());
                    _row["UQC"] = dr["Hsn004"].ConvertToString();
                    _row["Total_Quantity"] = dr["Hsn005"];
                    _row["Total_Value"] = dr["Hsn006"];
                    _row["Taxable_Value"] = dr["Hsn007"];
                    _row["IGST_Amount"] = dr["Hsn008"];
                    _row["CGST_Amount"] = dr["Hsn009"];
                    _row["SGST_Amount"] = dr["Hsn010"];
                    _row["Cess_Amount"] = dr["Hsn011"];
                    structDt.Rows.Add(_row);
                }
            }

            return structDt;
        }

        /// <summary>
        /// Makes one item per row in table order, with no grouping or summing. The table must not
        /// be null and must have a Number column. A DBNull in Number or any amount column throws
        /// during conversion.
        /// </summary>
        public HSN GetModel(DataTable dt)
        {
            HSN _HSN = new HSN();
            List<HSNItem> HSNItems = new List<HSNItem>();

            foreach (DataRow dr in dt.Rows)
            {
                HSNItem _HSNItem = new HSNItem();
                _HSNItem.num = Convert.ToInt32(dr["Number"]);
                _HSNItem.hsn_sc = Convert.ToString(dr["HSN"]);
                _HSNItem.desc = Convert.ToString(dr["HSNDescription"]);
                // Keeps only the text before the first hyphen, so "ABC-some text" becomes "ABC". A
                // value with no hyphen, or an empty one, is used unchanged.
                if (!string.IsNullOrEmpty(Convert.ToString(dr["UQC"])) && Convert.ToString(dr["UQC"]).Contains("-"))
                {
                    _HSNItem.uqc = Convert.ToString(dr["UQC"]).Split('-')[0];
                }
                else
                {
                    _HSNItem.uqc = Convert.ToString(dr["UQC"]);
                }
                _HSNItem.qty = Convert.ToDecimal(dr["Total_Quantity"]);
                _HSNItem.val = Convert.ToDecimal(dr["Total_Value"]);
                _HSNItem.txval = Convert.ToDecimal(dr["Taxable_Value"]);
                _HSNItem.iamt = Convert.ToDecimal(dr["IGST_Amount"]);
                _HSNItem.samt = Convert.ToDecimal(dr["SGST_Amount"]);
                _HSNItem.camt = Convert.ToDecimal(dr["CGST_Amount"]);
                _HSNItem.csamt = Convert.ToDecimal(dr["Cess_Amount"]);
                HSNItems.Add(_HSNItem);
            }
            // flag and chksum are left null.
            _HSN.det = HSNItems;
            return _HSN;
        }

        /// <summary>
        /// Rebuilds the flat table from items. A null list returns null, and any exception is
        /// logged and returns null. UQC is written exactly as held in the item.
        /// </summary>
        public DataTable GetDataTableFromJson(List<HSNItem> jmodelHSN)
        {
            DataTable dt = null;
            try
            {
                if (jmodelHSN != null)
                {
                    dt = GetHSNDataTableStructure();
                    // SetOrdinal(0) places Number before the structure columns, matching the shape
                    // GetModel reads.
                    dt.Columns.Add("Number", typeof(int)).SetOrdinal(0);  // first
                    foreach (HSNItem Item in jmodelHSN)
                    {
                        DataRow dr = dt.NewRow();
                        dr["Number"] = Item.num;
                        dr["HSN"] = Item.hsn_sc;
                        dr["HSNDescription"] = Item.desc;
                        dr["UQC"] = Item.uqc;
                        dr["Total_Quantity"] = Item.qty;
                        dr["Total_Value"] = Item.val;
                        dr["Taxable_Value"] = Item.txval;
                        dr["IGST_Amount"] = Item.iamt;
                        dr["CGST_Amount"] = Item.camt;
                        dr["SGST_Amount"] = Item.samt;
                        dr["Cess_Amount"] = Item.csamt;
                        dt.Rows.Add(dr);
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
        /// Returns a new ten-column table named "hsn" on each call. HSN, description and UQC are
        /// strings, and quantity and amounts are decimals.
        /// </summary>
        private DataTable GetHSNDataTableStructure()
        {
            DataTable dt_struct = new DataTable()
            {
                TableName = "hsn",
                Columns =
                {
                    {"HSN",typeof(string)},
                    {"HSNDescription",typeof(string)},
                    {"UQC",typeof(string)},
                    {"Total_Quantity",typeof(decimal)},
                    {"Total_Value",typeof(decimal)},
                    {"Taxable_Value",typeof(decimal)},
                    {"IGST_Amount",typeof(decimal)},
                    {"CGST_Amount",typeof(decimal)},
                    {"SGST_Amount",typeof(decimal)},
                    {"Cess_Amount",typeof(decimal)}
                }
            };
            return dt_struct;
        }
    }

    /// <summary>
    /// The whole summary. G2Hsn only sets det.
    /// </summary>
    public class HSN
    {
        public string flag { get; set; }
        public string chksum { get; set; }
        public List<HSNItem> det { get; set; }
    }

    /// <summary>
    /// One summary line. num carries the Number column through GetModel and GetDataTableFromJson.
    /// </summary>
    public class HSNItem
    {
        public int num { get; set; }
        public string hsn_sc { get; set; }
        public string desc { get; set; }
        public string uqc { get; set; }
        [DefaultValue(null)]
        public decimal qty { get; set; }
        public decimal val { get; set; }
        public decimal txval { get; set; }
        public decimal iamt { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        public decimal csamt { get; set; }
    }
}
