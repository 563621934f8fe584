using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GarveRen
{
    /// <summary>
    /// RKACCM45 kept in the year folder under its own name (older companies).
    /// </summary>
    public class RKACCM45_Handler
    {
        protected GlobalDataHolder objGlobal;
        protected string tableName = "RKACCM45";

        public RKACCM45_Handler(GlobalDataHolder objGlobal)
        {
            this.objGlobal = objGlobal;
        }

        /// <summary>
        /// Get returns the rows; Add with I appends the rows whose FIELD01 is new, with E rewrites
        /// the rows whose FIELD01 is there. The extra columns of the packet are left out.
        /// </summary>
        public DataTable Process(XMLAction action, XMLActionType type, DataTable dtData, List<string> extraCols)
        {
            DataTable objTableToReturn = new DataTable();

            if (action == XMLAction.Get)
            {
                objTableToReturn = objGlobal.dbHandler_Year.GetDataTable("SELECT * FROM " + tableName);
            }
            else if (action == XMLAction.Add && dtData != null)
            {
                List<string> existing = objGlobal.dbHandler_Year.GetDataTable("SELECT FIELD01 FROM " + tableName).AsEnumerable().Select(r => r["FIELD01"].ConvertToString().Trim()).ToList();
                DataTable dt = dtData.Copy();
                foreach (string col in extraCols ?? new List<string>())
                    if (dt.Columns.Contains(col))
                        dt.Columns.Remove(col);
                DataTable structure = objGlobal.dbHandler_Year.GetDataTable("SELECT * FROM " + tableName + " WHERE 1=2");
                foreach (DataColumn col in dt.Columns.Cast<DataColumn>().Where(c => !structure.Columns.Contains(c.ColumnName)).ToList())
                    dt.Columns.Remove(col);

                DataTable dtToAdd = dt.Clone();
                foreach (DataRow dr in dt.Rows)
                {
                    string code = dr["FIELD01"].ConvertToString().Trim();
                    if (type == XMLActionType.I && !existing.Contains(code))
                        dtToAdd.ImportRow(dr);
                    else if (type == XMLActionType.E && existing.Contains(code))
                    {
                        objGlobal.dbHandler_Year.Delete(tableName, "FIELD01", code);
                        dtToAdd.ImportRow(dr);
                    }
                }
                if (dtToAdd.Rows.Count > 0)
                    objGlobal.dbHandler_Year.FillDBF(dtToAdd, tableName);
            }

            return objTableToReturn;
        }
    }

    /// <summary>
    /// RKACCM45 kept as RKYRM45 (newer companies).
    /// </summary>
    public class RKACCM45_Handler_V2 : RKACCM45_Handler
    {
        public RKACCM45_Handler_V2(GlobalDataHolder objGlobal) : base(objGlobal)
        {
            tableName = "RKYRM45";
        }
    }
}
