using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows.Forms;
using JalneLia.APIHandler;
using JalneLia.Model;

namespace JalneLia
{
    /// <summary>
    /// Shared state and helpers of the mobile sync: the service addresses, the log, the store file
    /// names, JSON and date conversions. Members that other folders already have are taken from
    /// there (013's JSON, hash and user-file helpers, 007's store file names, 004's AMC rule,
    /// 011's dates and GST states).
    /// </summary>
    public class GlobalClass
    {
        /// <summary>
        /// URL look-up service. GETURLTEST.txt in the working directory holds the base URL of a
        /// look-up service to ask in place of the fixed one (a test server on this machine).
        /// </summary>
        public static string BASE_URL
        {
            get
            {
                if (File.Exists("GETURLTEST.txt")) { return File.ReadAllText("GETURLTEST.txt").Trim() + "api/"; }
                return "https://geturl.vendor-sync.example/api/";
            }
        }
        public static string SYNC_URL = "";
        /// <summary>
        /// The last error, shared with 013's: the service handlers (013's APIBaseHandler) record
        /// the service's refusals there.
        /// </summary>
        public static string _lastError
        {
            get { return LorbeDor.Class.GlobalClass._lastError; }
            set { LorbeDor.Class.GlobalClass._lastError = value; }
        }
        public static int Transferbyte = 512000;
        public static string EncryKey = new LorbeDor.Class.EncrDecrHandler("").EncryKey;
        public static string cAuthKey = "PLACEHOLDER_AUTH_KEY";
        public static bool LoggedIn = false;
        public static bool IsAuditTral = false;
        private static object _lockObj = new object();

        /// <summary>GST state code (ST000012) to its two-digit number (24).</summary>
        public static Dictionary<string, string> _gstState = new Dictionary<string, string>();
        /// <summary>Two-digit GST state number (24) to the state's name.</summary>
        public static Dictionary<string, string> _gstStateName = new Dictionary<string, string>();

        static GlobalClass()
        {
            RenteZo.GlobalClass.FillState();
            for (int i = 1; i < 100; i++)
            {
                string st = "ST" + i.ToString("000000");
                string no = RenteZo.GlobalClass.GetStateCode(st);
                if (no == "") { continue; }
                _gstState[st] = no;
                _gstStateName[no] = RenteZo.GlobalClass.GetStateName(st);
            }
        }

        public static void WriteLog(Exception ex, LogType lt, string Companypath)
        {
            if (ex == null) { return; }
            WriteLog(ex.Message + " ## " + (ex.StackTrace ?? ""), lt, Companypath);
        }

        /// <summary>
        /// Appends to msync.log in the company folder (the working directory when blank); an
        /// error also becomes the text GetLastError returns.
        /// </summary>
        public static void WriteLog(string ldata, LogType lt, string Companypath)
        {
            try
            {
                lock (_lockObj)
                {
                    if (lt == LogType.Error) { _lastError = ldata; }
                    using (StreamWriter w = File.AppendText(Path.Combine(Companypath ?? "", "msync.log")))
                    {
                        w.WriteLine("{0}\t[{1}]\t{2}", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), lt, ldata);
                    }
                }
            }
            catch { }
        }

        /// <summary>Timing lines of the packet, zip and upload steps.</summary>
        public static void TMPDebugLOGWRITE(string ldata)
        {
            WriteLog(ldata, LogType.Debug, "");
        }

        public static bool IsBlankEmptyNull(string obj)
        {
            return String.IsNullOrWhiteSpace(obj);
        }

        /// <summary>Setup XML values come as "[value]": the brackets are dropped.</summary>
        public static string RemoveBracket(string val)
        {
            if (val == null) { return ""; }
            val = val.Trim();
            if (val.StartsWith("[")) { val = val.Substring(1); }
            if (val.EndsWith("]")) { val = val.Substring(0, val.Length - 1); }
            return val;
        }

        public static string FetchStoreFileName(StoreFile FileType)
        {
            return AxMRDLLST91.GlobalClass.FetchStoreFileName((AxMRDLLST91.GlobalClass.StoreFile)(int)FileType);
        }

        public static object ConvertJsonToData(string obj, string ReturnType = null)
        {
            return LorbeDor.Class.GlobalClass.ConvertJsonToData(obj, ReturnType);
        }

        public static object ConvertJsonToData(string obj, object ReturnType)
        {
            return ConvertJsonToData(obj, ReturnType as string);
        }

        public static PROP_APIResponse FetchWebApiResponce(string json, string ReturnType)
        {
            PROP_APIResponse r = new PROP_APIResponse();
            r.Items = ConvertJsonToData(json, ReturnType);
            return r;
        }

        public static string GetHasValue(string FilePath) { return LorbeDor.Class.GlobalClass.GetHasValue(FilePath); }
        public static string GetHasValue(byte[] sbyt) { return LorbeDor.Class.GlobalClass.GetHasValue(sbyt); }
        public static DataSet DecryptSourceFile(string _CompanyPath, string FileName) { return LorbeDor.Class.GlobalClass.DecryptSourceFile(_CompanyPath, FileName); }
        public static DataTable ReadUserFile(string fPath, string FileName) { return LorbeDor.Class.GlobalClass.ReadUserFile(fPath, FileName); }
        /// <summary>Customers numbered up to 500000 have the subscription checked.</summary>
        public static bool ISNeedToCheckAMC(string _CustomerID)
        {
            double CustID = 0;
            if (double.TryParse(_CustomerID, out CustID))
                if (CustID < 500001)
                    return true;
            return false;
        }
        public static DateTime? STOD(string date) { return RenteZo.GlobalClass.STOD(date); }

        /// <summary>Dates from the apps come as yyyy-MM-dd; a blank or bad one is DBNull.</summary>
        public static object STOD_mobile(string date)
        {
            DateTime d;
            if (DateTime.TryParseExact((date ?? "").Trim(), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out d)) { return d; }
            return DBNull.Value;
        }

        /// <summary>Looks the sync service up once; msg tells why when it can't be found.</summary>
        public static bool CheckSyncURI(ref string msg)
        {
            if (IsBlankEmptyNull(SYNC_URL))
            {
                URLHandler ur = new URLHandler();
                if (!ur.GetSyncURL("U0009"))
                {
                    msg = "Web URL not found!";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The provider's installer is not fetched here: false, so the caller keeps its
        /// "VFPoledb is not installed!" outcome.
        /// </summary>
        public static bool DownloadVFPOLEDB()
        {
            WriteLog("VFPoledb is not installed!", LogType.Error, "");
            return false;
        }

        /// <summary>
        /// The company's printed details (report headers, PAN, GSTIN, address, contact and bank)
        /// from the company table RKCMPDTL, one row whose columns are named as the Company
        /// properties; a missing table or column leaves the property blank.
        /// </summary>
        public static void ReadCompanyInfo(DbHandler dbh, ref Company c, string mirVersion)
        {
            c.Miracle_Version = mirVersion;
            if (dbh == null || dbh.conManager == null) { return; }
            if (!File.Exists(Path.Combine(dbh.dbPath, "RKCMPDTL.dbf")) && !File.Exists(Path.Combine(dbh.dbPath, "RKCMPDTL.DBF"))) { return; }
            DataTable dt = new DataTable();
            dbh.conManager.GetData("SELECT * FROM RKCMPDTL", ref dt);
            if (dt.Rows.Count == 0) { return; }
            foreach (System.Reflection.PropertyInfo p in typeof(Company).GetProperties())
            {
                if (p.PropertyType == typeof(string) && p.Name != "Miracle_Version" && dt.Columns.Contains(p.Name))
                {
                    p.SetValue(c, Convert.ToString(dt.Rows[0][p.Name]).Trim(), null);
                }
            }
        }

        /// <summary>Name of a cash voucher's party: the account named in it (RKACCM01).</summary>
        public static CashPartyDetail FetchTransactionCashPartyDetail(DbHandler dbh, string yr, string vouCode, string cashParty)
        {
            CashPartyDetail d = new CashPartyDetail();
            d.Accountname = "";
            if (IsBlankEmptyNull(cashParty)) { return d; }
            dbh.conManager.CreateParameters(1);
            dbh.conManager.AddParameter(0, "@FIELD01", cashParty.Trim());
            dbh.conManager.ReOpen();
            using (IDbCommand cmd = dbh.conManager.Connection.CreateCommand())
            {
                cmd.CommandText = "SELECT FIELD02 FROM YR" + yr + "\\RKACCM01 WHERE FIELD01 = ?";
                foreach (IDbDataParameter p in dbh.conManager.Parameters) { cmd.Parameters.Add(p); }
                using (IDataReader rd = cmd.ExecuteReader()) { if (rd.Read()) { d.Accountname = Convert.ToString(rd[0]).Trim(); } }
                cmd.Parameters.Clear();
            }
            dbh.conManager.Close();
            return d;
        }

        public static DataTable ToDataTable<T>(List<T> items)
        {
            DataTable dt = new DataTable(typeof(T).Name);
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(T));
            foreach (PropertyDescriptor p in props)
            {
                dt.Columns.Add(p.Name, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType);
            }
            foreach (T item in items)
            {
                DataRow dr = dt.NewRow();
                foreach (PropertyDescriptor p in props) { dr[p.Name] = p.GetValue(item) ?? DBNull.Value; }
                dt.Rows.Add(dr);
            }
            return dt;
        }

        public static Form IsFormAlreadyOpen(Type FormType)
        {
            foreach (Form f in Application.OpenForms)
            {
                if (f.GetType() == FormType) { return f; }
            }
            return null;
        }

        public static void ShowMsgBox(string msg, string title, bool isError)
        {
            MessageBox.Show(msg, title, MessageBoxButtons.OK, isError ? MessageBoxIcon.Error : MessageBoxIcon.Information);
        }
    }
}
