/*
 * Converts rate-wise turnover rows between a spreadsheet-sourced table with Txos001–Txos004
 * columns, a four-column "txos" table, and a list of Txo objects. Each row maps to exactly one Txo
 * and back, with no grouping, header fields or Action column.
 */
using BelneBex.Class;
using System;
using System.Collections.Generic;
using System.Data;

namespace BelneBex.GSTR4
{
    public class G4Txos
    {
        public G4Txos()
        { }

        /// <summary>
        /// A null or empty source yields the empty structured table. A cell that cannot be stored
        /// as a decimal makes the assignment throw.
        /// </summary>
        public DataTable GetExcelData(DataTable dt)
        {
            DataTable outDT = GetTxosDataTableStructure();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    DataRow drout = outDT.NewRow();
                    drout["Rate"] = row["Txos001"];
                    drout["Turnover"] = row["Txos002"];
                    drout["CGST_Amount"] = row["Txos003"];
                    drout["SGST_Amount"] = row["Txos004"];
                    outDT.Rows.Add(drout);
                }
            }
            return outDT;
        }

        /// <summary>
        /// Returns null, not an empty list, for a null or empty table, so callers must check before
        /// use. Otherwise it builds one Txo per row, in row order.
        /// </summary>
        public List<Txo> GetModel(DataTable dt)
        {
            List<Txo> txos = null;
            if (dt != null && dt.Rows.Count > 0)
            {
                txos = new List<Txo>();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    Txo txo = new Txo();
                    // Null and DBNull cells become 0.
                    txo.rt = dt.Rows[i]["Rate"].ConvertToDecimal();
                    txo.trnovr = dt.Rows[i]["Turnover"].ConvertToDecimal();
                    txo.camt = dt.Rows[i]["CGST_Amount"].ConvertToDecimal();
                    txo.samt = dt.Rows[i]["SGST_Amount"].ConvertToDecimal();
                    txos.Add(txo);
                }
            }

            return txos;
        }

        /// <summary>
        /// Writes one row per Txo. A null list, or any exception, returns null, and the exception
        /// is logged.
        /// </summary>
        public DataTable GetDataTableFromJson(List<Txo> jmodelTxos)
        {
            DataTable dt = null;
            try
            {
                if (jmodelTxos != null)
                {
                    dt = GetTxosDataTableStructure();

                    foreach (var jmodel in jmodelTxos)
                    {
                        DataRow dr = dt.NewRow();
                        dr["Rate"] = jmodel.rt;
                        dr["Turnover"] = jmodel.trnovr;
                        dr["CGST_Amount"] = jmodel.camt;
                        dr["SGST_Amount"] = jmodel.samt;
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
        /// Builds the "txos" table with four decimal columns, used by both GetExcelData and
        /// GetDataTableFromJson.
        /// </summary>
        private DataTable GetTxosDataTableStructure()
        {
            DataTable dt = new DataTable
            {
                TableName = "txos",
                Columns =
                {
                    { "Rate" , typeof(decimal)},
                    { "Turnover" , typeof(decimal)},
                    { "CGST_Amount" , typeof(decimal)},
                    { "SGST_Amount" , typeof(decimal)}
                }
            };
            return dt;
        }
    }

    /// <summary>
    /// The properties are non-nullable decimals, so a new Txo has every amount at 0 until it is
    /// set.
    /// </summary>
    public class Txo
    {
        [System.ComponentModel.DefaultValue(null)]
        public decimal rt { get; set; }
        [System.ComponentModel.DefaultValue(null)]
        public decimal trnovr { get; set; }
        [System.ComponentModel.DefaultValue(null)]
        public decimal camt { get; set; }
        [System.ComponentModel.DefaultValue(null)]
        public decimal samt { get; set; }
    }
}
