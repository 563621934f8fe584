using System;
using System.Collections.Generic;
using System.Data;

namespace GarveRen
{
    public static class XMLHandler
    {
        /// <summary>
        /// CREATE TABLE statement with the columns of the company's XML-backed table.
        /// </summary>
        public static string GetCreateDBFStructureQuery(XMLDBFName dbfName, GlobalDataHolder objGlobal)
        {
            string name = dbfName.ToString();
            if (!objGlobal.ds_XML_Files.Tables.Contains(name) || objGlobal.ds_XML_Files.Tables[name].Columns.Count == 0)
                return "";

            List<string> columns = new List<string>();
            foreach (DataColumn col in objGlobal.ds_XML_Files.Tables[name].Columns)
            {
                Type t = col.DataType;
                string type = t == typeof(bool) ? "L" : t == typeof(DateTime) ? "D" : t == typeof(decimal) || t == typeof(double) || t == typeof(int) ? "N(18,4)" : "M";
                columns.Add(col.ColumnName + " " + type);
            }
            return "CREATE TABLE " + name + " (" + string.Join(", ", columns) + ")";
        }
    }
}
