using BelneBex.Class;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BelneBex.GSTR1
{
    /// <summary>
    /// B2C small supplies (b2cs), on the pattern of G1B2CSA. Source columns: B2cs002 type (E/OE),
    /// B2cs003 place of supply ("27-Maharashtra"), B2cs004 rate, B2cs005 taxable value, B2cs006
    /// IGST, B2cs007 CGST, B2cs008 SGST, B2cs009 cess, B2cs010 e-commerce GSTIN, B2cs011
    /// inter/intra flag (I/S).
    /// </summary>
    class G1B2CS
    {
        public string errString = "";

        public DataTable GetExcelDataNew(DataTable dtAll)
        {
            DataTable dataTable = GetB2CSDataTableStructure();
            foreach (DataRow drRow in dtAll.Rows)
            {
                DataRow drNew = dataTable.NewRow();
                drNew["B2cs_Type"] = drRow["B2cs002"].ConvertToString();
                drNew["Place_Of_Supply"] = drRow["B2cs003"].ConvertToString();
                drNew["Rate"] = drRow["B2cs004"];
                drNew["Taxable_Value"] = drRow["B2cs005"];
                drNew["Cess_Amount"] = drRow["B2cs009"];
                drNew["ECommerceGSTN"] = drRow["B2cs010"].ConvertToString();

                if (isEmptyField(drNew) == true) break;

                dataTable.Rows.Add(drNew);
            }
            return dataTable;
        }

        public DataTable GetJsonDataNew(DataTable _b2csData, DataTable dtAll)
        {
            _b2csData.TableName = "b2cs";
            foreach (DataRow drRow in dtAll.Rows)
            {
                DataRow drNew = _b2csData.NewRow();
                drNew["B2cs_Type"] = drRow["B2cs002"].ConvertToString();
                drNew["Place_Of_Supply"] = drRow["B2cs003"].GetStateCodeFromString();
                drNew["Rate"] = drRow["B2cs004"];
                drNew["Taxable_Value"] = drRow["B2cs005"];
                drNew["IGST_Amount"] = drRow["B2cs006"];
                drNew["CGST_Amount"] = drRow["B2cs007"];
                drNew["SGST_Amount"] = drRow["B2cs008"];
                drNew["Cess_Amount"] = drRow["B2cs009"];
                drNew["ECommerceGSTN"] = drRow["B2cs010"].ConvertToString();
                drNew["Inter_Intra_Flag"] = drRow["B2cs011"].ConvertToString();

                if (isEmptyField(drNew) == true) break;

                _b2csData.Rows.Add(drNew);
            }
            return _b2csData;
        }

        /// <summary>
        /// One entry per supply type, type, e-commerce GSTIN, place of supply and rate, with the
        /// amounts summed. Only the taxes of the supply type are written (IGST inter-state, CGST and
        /// SGST intra-state).
        /// </summary>
        public List<B2CS> GetModel(DataTable dt)
        {
            return dt.AsEnumerable()
                .GroupBy(r => new
                {
                    sply = Convert.ToString(r["Inter_Intra_Flag"]).Equals("S", StringComparison.OrdinalIgnoreCase) ? B2CSSupplyType.INTRA : B2CSSupplyType.INTER,
                    typ = Convert.ToString(r["B2cs_Type"]),
                    etin = Convert.ToString(r["ECommerceGSTN"]),
                    pos = Convert.ToString(r["Place_Of_Supply"]).PadLeft(2, '0'),
                    rt = r["Rate"].ConvertToDecimal()
                })
                .Select(g => new B2CS
                {
                    sply_ty = g.Key.sply,
                    typ = (B2CSType)Enum.Parse(typeof(B2CSType), g.Key.typ),
                    etin = string.IsNullOrWhiteSpace(g.Key.etin) ? null : g.Key.etin,
                    pos = g.Key.pos,
                    rt = g.Key.rt,
                    txval = g.Sum(r => r["Taxable_Value"].ConvertToDecimal()),
                    iamt = g.Key.sply == B2CSSupplyType.INTER ? g.Sum(r => r["IGST_Amount"].ConvertToDecimal()) : (decimal?)null,
                    camt = g.Key.sply == B2CSSupplyType.INTRA ? g.Sum(r => r["CGST_Amount"].ConvertToDecimal()) : (decimal?)null,
                    samt = g.Key.sply == B2CSSupplyType.INTRA ? g.Sum(r => r["SGST_Amount"].ConvertToDecimal()) : (decimal?)null,
                    csamt = g.Sum(r => r["Cess_Amount"].ConvertToDecimal())
                }).ToList();
        }

        public DataTable GetDataTableFromJson(List<B2CS> jmodelB2CS)
        {
            DataTable dt = GetB2CSDataTableStructure();
            dt.Columns.Add("IGST_Amount", typeof(decimal));
            dt.Columns.Add("CGST_Amount", typeof(decimal));
            dt.Columns.Add("SGST_Amount", typeof(decimal));
            foreach (B2CS b2cs in jmodelB2CS)
            {
                DataRow dr = dt.NewRow();
                dr["B2cs_Type"] = b2cs.typ;
                dr["Place_Of_Supply"] = Utilities.GetStateNameWithCode(b2cs.pos);
                dr["Rate"] = (object)b2cs.rt ?? DBNull.Value;
                dr["Taxable_Value"] = (object)b2cs.txval ?? DBNull.Value;
                dr["Cess_Amount"] = (object)b2cs.csamt ?? DBNull.Value;
                dr["ECommerceGSTN"] = b2cs.etin;
                dr["IGST_Amount"] = (object)b2cs.iamt ?? DBNull.Value;
                dr["CGST_Amount"] = (object)b2cs.camt ?? DBNull.Value;
                dr["SGST_Amount"] = (object)b2cs.samt ?? DBNull.Value;
                dt.Rows.Add(dr);
            }
            return dt;
        }

        private DataTable GetB2CSDataTableStructure()
        {
            return new DataTable()
            {
                TableName = "b2cs",
                Columns =
                {
                    { "B2cs_Type", typeof(string) },
                    { "Place_Of_Supply", typeof(string) },
                    { "Applicable_Percent_of_TaxRate", typeof(decimal) },
                    { "Rate", typeof(decimal) },
                    { "Taxable_Value", typeof(decimal) },
                    { "Cess_Amount", typeof(decimal) },
                    { "ECommerceGSTN", typeof(string) }
                }
            };
        }

        public bool isEmptyField(DataRow dr)
        {
            string missingFields = "";
            if (string.IsNullOrWhiteSpace(dr["B2cs_Type"].ToString()))
            {
                missingFields = "Type";
            }
            if (string.IsNullOrWhiteSpace(dr["Place_Of_Supply"].ToString()))
            {
                missingFields = (string.IsNullOrWhiteSpace(missingFields)) ? "Place Of Supply" : missingFields + (", Place Of Supply");
            }
            if (string.IsNullOrWhiteSpace(missingFields)) return false;
            if (string.IsNullOrWhiteSpace(errString))
                errString = "Check B2CS Section ->  Mandatory field list : " + missingFields;
            else
                errString = errString + ", " + missingFields;
            return true;
        }
    }
}
