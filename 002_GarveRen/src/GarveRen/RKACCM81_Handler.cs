/*
 * Holds two string-record shapes and a handler that, for a Get action, reads all RKCMPM81 rows
 * through the shared company database handler, and for Add passes the given table to it to fill
 * RKCMPM81.
 */
using System.Data;

namespace GarveRen
{
    public class RKXMLDB
    {
        public string FIELD01 { get; set; }
        public string FIELD02 { get; set; }
        public string FIELD03 { get; set; }
    }

    public class RKXMLMAP
    {
        public string FIELD01 { get; set; }
        public string FIELD02 { get; set; }
    }

    public class RKACCM81_Handler_V2
    {
        GlobalDataHolder objGlobal;

        public RKACCM81_Handler_V2(GlobalDataHolder objGlobal)
        {
            this.objGlobal = objGlobal;
        }

        public DataTable Process(XMLAction action, DataTable dtToAdd)
        {
            DataTable objTableToReturn = new DataTable();

            if (action == XMLAction.Get)
            {
                objTableToReturn = objGlobal.dbHandler_Company.GetDataTable("SELECT * FROM RKCMPM81");
            }
            else if (action == XMLAction.Add)
            {
                objGlobal.dbHandler_Company.FillDBF(dtToAdd, "RKCMPM81");
            }

            // Add and any other action return the empty table created at the start.
            return objTableToReturn;
        }
    }
}
