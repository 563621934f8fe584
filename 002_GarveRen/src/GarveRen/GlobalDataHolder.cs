using RenteZo;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;

namespace GarveRen
{
    /// <summary>
    /// The context of one export or import: the company and year tables, the setup read from the
    /// RKSYS*/SOLMEZA* tables, and the record logic the handlers share.
    /// </summary>
    public class GlobalDataHolder
    {
        public enum MasterNames { RKACCM01, RKACCM21, RKACCM24, RKACCM25, RKACCM45, RKACCT05, RKACCT11, RKACCT41, RKACCT43 }
        public enum RKACCT43_T42F39_Values { T, Y, R, C, S, L }
        public enum _RKACCT43__FIELD07 { TDS_CERTI, EX_PAY }

        public DbHandler dbHandler_Year;
        public DbHandler dbHandler_Company;
        public DbHandler dbHandler_Import;
        public DbHandler dbHandler_Export;

        public GlobalSetupData objGlobalSetupData = new GlobalSetupData();

        public string YearFilePath;
        public string CompanyFilePath;
        public string SynchronizationVersion = typeof(GlobalDataHolder).Assembly.GetName().Version.ToString();
        public bool IsNewVersionOfXMLFile;

        public List<RKSYS17> listOfSYS17 = new List<RKSYS17>();
        public List<RKSYS10> listOfSYS10 = new List<RKSYS10>();
        public List<RKSYS14> listOfSYS14 = new List<RKSYS14>();
        public List<RKSYSF02> listOfSYSF02_YearSetup = new List<RKSYSF02>();
        public List<SOLMEZA02> listOfDSYNC02 = new List<SOLMEZA02>();
        public List<SOLMEZA03> listOfDYSNC03 = new List<SOLMEZA03>();
        public List<string> listOfDBF_GUID = new List<string>();
        public List<string> listOfYearLevelDBF = new List<string>();
        public List<string> listOfCompanyLevelDBF = new List<string>();
        public static List<string> listOfXMLDBF = Enum.GetNames(typeof(XMLDBFName)).ToList();
        public Dictionary<string, List<DbfColumn>> listOfColumnsToAdd = new Dictionary<string, List<DbfColumn>>();
        public Dictionary<string, SYS17Helper> sysHelper = new Dictionary<string, SYS17Helper>();
        public DataSet ds_XML_Files = new DataSet();

        /// <summary>
        /// Opens the company folder and its year folder and reads their setup.
        /// </summary>
        public GlobalDataHolder(string companyFilePath, string yearFilePath)
        {
            CompanyFilePath = companyFilePath;
            YearFilePath = yearFilePath;
            dbHandler_Company = new DbHandler(companyFilePath);
            dbHandler_Year = new DbHandler(yearFilePath);

            listOfCompanyLevelDBF = TablesIn(companyFilePath);
            listOfYearLevelDBF = TablesIn(yearFilePath);

            LoadSetup();
        }

        static List<string> TablesIn(string folder)
        {
            return Directory.GetFiles(folder).Where(f => Path.GetExtension(f).Equals(".DBF", StringComparison.OrdinalIgnoreCase))
                .Select(f => Path.GetFileNameWithoutExtension(f).ToUpper()).ToList();
        }

        List<T> Setup<T>(string dbfName)
        {
            if (!listOfCompanyLevelDBF.Contains(dbfName) && !listOfYearLevelDBF.Contains(dbfName))
                return new List<T>();
            return GetHandler(dbfName).GetListObjectDataTable<T>("SELECT * FROM " + dbfName) ?? new List<T>();
        }

        void LoadSetup()
        {
            listOfSYS17 = Setup<RKSYS17>("RKSYS17");
            foreach (RKSYS17 s17 in listOfSYS17)
            {
                s17.S17F20 = s17.S17F20 ?? "";
                if (!string.IsNullOrWhiteSpace(s17.S17F09))
                    sysHelper[s17.S17F00] = new SYS17Helper { CodeFieldName = s17.S17F03, Condition = s17.S17F09 };
            }
            listOfSYS10 = Setup<RKSYS10>("RKSYS10");
            listOfSYS14 = Setup<RKSYS14>("RKSYS14");
            listOfSYSF02_YearSetup = Setup<RKSYSF02>("RKSYSF02");
            listOfDSYNC02 = Setup<SOLMEZA02>("SOLMEZA02");
            listOfDYSNC03 = Setup<SOLMEZA03>("SOLMEZA03");

            listOfDBF_GUID = listOfDSYNC02.Where(i => !string.IsNullOrWhiteSpace(i.SY2F13)).Select(i => i.SY2F03)
                .Union(listOfSYS14.Where(i => !string.IsNullOrWhiteSpace(i.FIELD02)).Select(i => i.FIELD01)).Distinct().ToList();

            foreach (SOLMEZA03 item in listOfDYSNC03)
            {
                if (!listOfColumnsToAdd.ContainsKey(item.SY3F01))
                    listOfColumnsToAdd[item.SY3F01] = new List<DbfColumn>();
                if (!listOfColumnsToAdd[item.SY3F01].Any(c => c.ColumnName == item.SY3F03))
                    listOfColumnsToAdd[item.SY3F01].Add(new DbfColumn { ColumnName = item.SY3F03, DataType = DBFDataType.Character, Length = 32 });
            }

            LoadGlobalSetupData();

            IsNewVersionOfXMLFile = listOfYearLevelDBF.Contains("RKYRM45");
            foreach (string name in listOfXMLDBF)
            {
                string source = name == "RKACCM45" && IsNewVersionOfXMLFile ? "RKYRM45" : name == "RKACCM81" && listOfCompanyLevelDBF.Contains("RKCMPM81") ? "RKCMPM81" : name;
                DataTable dt = listOfYearLevelDBF.Contains(source) || listOfCompanyLevelDBF.Contains(source) ? GetData(source, "SELECT * FROM " + source) : new DataTable();
                dt.TableName = name;
                ds_XML_Files.Tables.Add(dt);
            }
        }

        /// <summary>
        /// The company row of RKACCM00 and the year's feature switches of RKSYSF02: a row whose
        /// FIELD04 names a setting (_BILLTOBIL, ...) and has no FIELD02 (a voucher type) gives its value in
        /// FIELD13 (Y for on).
        /// </summary>
        void LoadGlobalSetupData()
        {
            GlobalSetupData g = objGlobalSetupData;
            foreach (RKSYSF02 row in listOfSYSF02_YearSetup.Where(r => !string.IsNullOrWhiteSpace(r.FIELD04) && string.IsNullOrWhiteSpace(r.FIELD02)))
            {
                PropertyInfo p = typeof(GlobalSetupData).GetProperty(row.FIELD04.Trim());
                if (p == null || !p.CanWrite)
                    continue;
                string value = (row.FIELD13 ?? "").Trim();
                if (p.PropertyType == typeof(bool))
                    p.SetValue(g, value == "Y");
                else if (p.PropertyType == typeof(string))
                    p.SetValue(g, value);
            }

            if (listOfCompanyLevelDBF.Contains("RKACCM00"))
            {
                DataTable dt = dbHandler_Company.GetDataTable("SELECT * FROM RKACCM00");
                if (dt.Rows.Count > 0)
                {
                    DataRow r = dt.Rows[0];
                    g.CompanyName = g.companyName = Column(r, "FIELD02");
                    g.CompanyGUID = Column(r, "FIELD03");
                }
            }

            g.YearNo = new DirectoryInfo(YearFilePath).Name.ToUpper().Replace("YR", "");
            g.IsDesktopSynchronization = true;
            g.Is_M41 = listOfYearLevelDBF.Contains("RKACCM41") || listOfCompanyLevelDBF.Contains("RKACCM41");
            g.Is_M45 = listOfYearLevelDBF.Contains("RKACCM45") || listOfYearLevelDBF.Contains("RKYRM45");
            g.Is_T95 = listOfYearLevelDBF.Contains("RKACCT95");
            g.SynchronizationVersion = SynchronizationVersion;
        }

        static string Column(DataRow r, string name)
        {
            return r.Table.Columns.Contains(name) ? r[name].ConvertToString().Trim() : "";
        }

        #region Data access
        DbHandler GetHandler(string dbfName)
        {
            string name = (dbfName ?? "").ToUpper();
            if (listOfYearLevelDBF.Contains(name))
                return dbHandler_Year;
            if (listOfCompanyLevelDBF.Contains(name))
                return dbHandler_Company;
            return File.Exists(Path.Combine(CompanyFilePath, name + ".DBF")) ? dbHandler_Company : dbHandler_Year;
        }

        public DataTable GetData(string dbfName, string query)
        {
            return GetHandler(dbfName).GetDataTable(query);
        }

        public DataTable GetDataUsingChunk(string dbfName, string field, List<string> quotedCodes)
        {
            return GetHandler(dbfName).GetDataTableUsingChunk(dbfName, field, quotedCodes);
        }

        public int ExecuteQuery(string dbfName, string query)
        {
            return GetHandler(dbfName).ExecQuery(query);
        }

        public void InsertDataToDBF(string dbfName, DataTable dt)
        {
            if (dt != null && dt.Rows.Count > 0)
                GetHandler(dbfName).FillDBF(dt, dbfName);
        }
        #endregion

        #region Record logic
        /// <summary>
        /// True when the record of code is locked by the program (open in Edit mode): its record
        /// lock byte in the table file is held.
        /// </summary>
        public bool CheckEntityLock(string dbfName, string code)
        {
            string file = Path.Combine(GetHandler(dbfName) == dbHandler_Company ? CompanyFilePath : YearFilePath, dbfName + ".DBF");
            if (!File.Exists(file))
                return false;
            string keyField = listOfDSYNC02.Where(i => i.SY2F03 == dbfName).Select(i => i.SY2F04).FirstOrDefault() ?? "FIELD01";
            DataTable dt = GetData(dbfName, string.Format("SELECT RECNO() AS RNO FROM {0} WHERE {1} = '{2}'", dbfName, keyField, code));
            foreach (DataRow dr in dt.Rows)
            {
                long recNo = Convert.ToInt64(dr["RNO"]);
                using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    try
                    {
                        fs.Lock(0x7FFFFFFE - recNo, 1);
                        fs.Unlock(0x7FFFFFFE - recNo, 1);
                    }
                    catch (IOException)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Evaluates the FoxPro condition (S17F13) of link s17Id against the setup, e.g.
        /// "m.oYear._BILLTOBIL AND !m.oYear._TDS".
        /// </summary>
        public bool EvaluateCondition_S17F13(string s17Id)
        {
            RKSYS17 s17 = listOfSYS17.FirstOrDefault(i => i.S17F00 == s17Id);
            if (s17 == null || string.IsNullOrWhiteSpace(s17.S17F13))
                return true;
            return new ConditionEvaluator(s17.S17F13, objGlobalSetupData).Evaluate();
        }

        /// <summary>
        /// The connected voucher codes kept in RKACCT04.FIELD03 ("CVCODE=code#code" among the
        /// "@#~R~#@" separated parts).
        /// </summary>
        public List<string> Get_CVCODE_T04(string field03, bool isParent)
        {
            List<string> codes = new List<string>();
            foreach (string part in (field03 ?? "").Split(new[] { "@#~R~#@" }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] keyValue = part.Split(new[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
                if (keyValue.Length > 1 && keyValue[0].Trim() == "CVCODE")
                    codes.AddRange(keyValue[1].Trim().Trim('\'').Split(new[] { "#" }, StringSplitOptions.RemoveEmptyEntries).Select(c => c.Trim()));
            }
            return codes;
        }

        /// <summary>
        /// Gives code a new GUID in RKACCGID (FIELD01 short table name, FIELD02 code, FIELD03 GUID).
        /// </summary>
        public string SetGUID(string dbfShortName, string code)
        {
            string guid = Guid.NewGuid().ToString("N").ToUpper();
            dbHandler_Company._params.Add("FIELD01", dbfShortName);
            dbHandler_Company._params.Add("FIELD02", code);
            dbHandler_Company._params.Add("FIELD03", guid);
            dbHandler_Company.ExecuteQueryWithParameters("RKACCGID");
            return guid;
        }

        /// <summary>
        /// Adds (A) or takes back (D) the ledger lines of the voucher (RKACCT01: FIELD03 account,
        /// FIELD05 amount, FIELD06 C/D) in the account balances (RKACAMB1: MB1F97 credit, MB1F98
        /// debit, MB1F99 = MB1F90 + MB1F97 - MB1F98).
        /// </summary>
        public void SaveM01Effect(Action action, string voucherCode)
        {
            if (!listOfYearLevelDBF.Contains("RKACAMB1"))
                return;
            decimal sign = action == Action.D ? -1 : 1;
            foreach (DataRow dr in dbHandler_Year.GetData("SELECT FIELD03, FIELD05, FIELD06 FROM RKACCT01 WHERE FIELD01 = ?", voucherCode).Rows)
            {
                string field = dr["FIELD06"].ConvertToString() == "C" ? "MB1F97" : dr["FIELD06"].ConvertToString() == "D" ? "MB1F98" : null;
                if (field == null)
                    continue;
                dbHandler_Year.ExecQuery("UPDATE RKACAMB1 SET " + field + " = " + field + " + ? WHERE MB1F01 = ?", dr["FIELD05"].ConvertToDecimal() * sign, dr["FIELD03"].ConvertToString());
                dbHandler_Year.ExecQuery("UPDATE RKACAMB1 SET MB1F99 = MB1F90 + MB1F97 - MB1F98 WHERE MB1F01 = ?", dr["FIELD03"].ConvertToString());
            }
        }

        public void SaveM21Effect(Action action, string voucherCode)
        {
            WriteLog(LogType.Info, "Product stock effect " + action + " of voucher " + voucherCode + " is left to the program's balance rebuild.", null);
        }

        /// <summary>
        /// extract: splits objField07.FIELD07 into TDS_CERTI and EX_PAY; else builds FIELD07 from them.
        /// </summary>
        public void Extract_Generate_T43_Field07(IxmeDex.IMPEXP.Models.RKACCT43_FIELD07 objField07, string field06, bool extract)
        {
            string tds = _RKACCT43__FIELD07.TDS_CERTI.ToString(), exPay = _RKACCT43__FIELD07.EX_PAY.ToString();
            if (extract)
            {
                objField07.TDS_CERTI = Between(objField07.FIELD07, tds);
                objField07.EX_PAY = Between(objField07.FIELD07, exPay);
            }
            else
            {
                objField07.FIELD07 = "";
                if (!string.IsNullOrEmpty(objField07.TDS_CERTI))
                    objField07.FIELD07 += "<" + tds + ">" + objField07.TDS_CERTI + "</" + tds + ">";
                if (!string.IsNullOrEmpty(objField07.EX_PAY))
                    objField07.FIELD07 += "<" + exPay + ">" + objField07.EX_PAY + "</" + exPay + ">";
            }
        }

        static string Between(string text, string tag)
        {
            text = text ?? "";
            int start = text.IndexOf("<" + tag + ">");
            int end = text.IndexOf("</" + tag + ">");
            if (start < 0 || end < start)
                return "";
            start += tag.Length + 2;
            return text.Substring(start, end - start);
        }

        public void WriteLog(LogType type, string message, object detail)
        {
            GlobalClass.WriteLog(message + (detail == null ? "" : " : " + Convert.ToString(detail)), type);
        }
        #endregion
    }
}
