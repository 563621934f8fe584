using System.Data;
using System.IO;
using AxMRDLLST91.MApp;

namespace ElbeTor
{
    /// <summary>
    /// The Wi-Fi sync users of one company: table "User" (Uname, Mobile, Imei, Allow, Mode),
    /// kept in WifiUser.xml in the company folder. Allow holds the rights letters (L ledger,
    /// S stock ledger, R receivable, P payable, A address book); Mode is "A" to sync without
    /// asking and "M" to ask first.
    /// </summary>
    public class WifiSetup
    {
        public DataSet xmldata = new DataSet();
        private string xmlPath = "";

        public WifiSetup(SyncConfig sConfig)
        {
            xmlPath = Path.Combine(sConfig.CompanyPath, "WifiUser.xml");
            if (File.Exists(xmlPath))
            {
                xmldata.ReadXml(xmlPath);
            }
        }

        public void WriteXML()
        {
            xmldata.WriteXml(xmlPath, XmlWriteMode.WriteSchema);
        }

        private DataRow FindUser(string imei)
        {
            if (!xmldata.Tables.Contains("User"))
            {
                return null;
            }
            foreach (DataRow dr in xmldata.Tables["User"].Rows)
            {
                if (dr["Imei"].ToString() == imei)
                {
                    return dr;
                }
            }
            return null;
        }

        private string GetValue(string imei, string column)
        {
            DataRow dr = FindUser(imei);
            return dr == null ? "" : dr[column].ToString();
        }

        private void SetValue(string imei, string column, string value)
        {
            DataRow dr = FindUser(imei);
            if (dr != null)
            {
                dr[column] = value;
                WriteXML();
            }
        }

        public bool UserExist(string imei)
        {
            return FindUser(imei) != null;
        }

        public string GetSyncUser(string imei)
        {
            return GetValue(imei, "Uname");
        }

        public void SetSyncUser(string imei, string name)
        {
            SetValue(imei, "Uname", name);
        }

        public string GetSyncMobile(string imei)
        {
            return GetValue(imei, "Mobile");
        }

        public void SetSyncMobile(string imei, string mobile)
        {
            SetValue(imei, "Mobile", mobile);
        }

        public string GetRights(string imei)
        {
            return GetValue(imei, "Allow");
        }

        public string GetSyncMode(string imei)
        {
            return GetValue(imei, "Mode");
        }
    }
}
