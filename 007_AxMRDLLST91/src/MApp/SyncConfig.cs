using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using AxMRDLLST91.MSync;

namespace AxMRDLLST91.MApp
{
    public class SyncConfig
    {
        public string CustomerID { get; set; }
        public string NodeID { get; set; }

        public bool SFile { get; set; }
        public bool SWeb { get; set; }
        public bool SWifi { get; set; }
        public string SyncServer { get; set; }
        public int SyncInterval { get; set; }
        public bool IsSync { get; set; }
        public string SyncID { get; set; }
        public string SyncDisplayID { get; set; }
        public string CompanyGuid { get; set; }

        public string CompanyName { get; set; }
        public string CurrentYear { get; set; }
        public Year CurrentYearObj { get; set; }
        public string CompanyLangId { get; set; }
        public string CompanyPath { get; set; }
        public List<Year> Years { get; set; }
        public string YearsString { get; set; } = "";
        public string MiraclePath { get; set; }
        public bool SoftwareSetupFileExists { get; set; }
        public bool IsReporAppRights;
        public bool IsSalesAppRights;
        public bool IsSalesVoucherSeries;
        public bool IsConsumerAppRights;
        public bool IsConsumerVoucherSeries;
        public bool ServerMethod { get; set; }
        public bool SapphireCopy;
        public string MiracleCopyType = "";
        public string MiracleVersionNo = "";
        public string Miracle_Version = "";



        #region INSTANTIATION
        public SyncConfig()
        {
            Years = new List<Year>();
        }
        #endregion



        #region METHODS
        public void ReadConfig(string exePath, string cmpPath, string cmpYr)
        {
            CurrentYear = cmpYr;
            CompanyPath = cmpPath;

            //Get Software Setup Sync Data
            System.Data.DataSet reader = new System.Data.DataSet();

            if (File.Exists(Path.Combine(exePath, "sdata", "Msync.config")))
            {
                SoftwareSetupFileExists = true;
                reader.ReadXml(Path.Combine(exePath, "sdata", "Msync.config"));
                System.Data.DataTable syncSetup = reader.Tables.Count > 0 ? reader.Tables[0].Copy() : null;
                if (syncSetup != null && syncSetup.Rows.Count == 1)
                {
                    CustomerID = syncSetup.Rows[0]["CustomerID"].ToString();
                    NodeID = syncSetup.Rows[0]["NodeID"].ToString().Trim('"');

                    SFile = syncSetup.Rows[0]["SFile"].ToString() == "1" ? true : false;
                    SWeb = syncSetup.Rows[0]["SWeb"].ToString() == "1" ? true : false;
                    SWifi = syncSetup.Rows[0]["SWifi"].ToString() == "1" ? true : false;

                    SyncServer = syncSetup.Rows[0]["SyncServer"].ToString();
                    int interval = 1;
                    Int32.TryParse(syncSetup.Rows[0]["SyncInterval"].ToString(), out interval);

                    if (syncSetup.Columns.Contains("ServerMethod"))
                        ServerMethod = syncSetup.Rows[0]["ServerMethod"].ToString() == "A";
                    else
                        ServerMethod = true;

                    SyncInterval = interval;
                }
            }

            //Get Company Sync Data
            reader = new System.Data.DataSet();
            if (File.Exists(Path.Combine(cmpPath, "Msync.config")))
            {
                reader.ReadXml(Path.Combine(cmpPath, "Msync.config"));
                System.Data.DataTable companyConfig = reader.Tables.Count > 0 ? reader.Tables[0].Copy() : null;

                if (companyConfig != null && companyConfig.Rows.Count == 1)
                {
                    IsSync = companyConfig.Rows[0]["IsSync"].ToString() == "1" ? true : false;
                    SyncID = companyConfig.Rows[0]["SyncID"].ToString();
                    SyncDisplayID = companyConfig.Rows[0]["SyncDisplayID"].ToString();
                    CompanyGuid = companyConfig.Rows[0]["CompanyGuid"].ToString();

                    CompanyName = companyConfig.Rows[0]["CompanyName"].ToString();
                    CompanyLangId = companyConfig.Rows[0]["CompanyLangId"].ToString();

                    IsReporAppRights = true;
                    if (companyConfig.Columns.Contains("IsSalesApp"))
                    {
                        if (MiracleCopyType != "MB")
                        {
                            IsSalesAppRights = companyConfig.Rows[0]["IsSalesApp"].ToString() == "1" ? true : false;
                        }
                    }
                    if (IsSalesAppRights)
                    {
                        if (companyConfig.Columns.Contains("IsSalesVoucherSeries"))
                        {
                            IsSalesVoucherSeries = companyConfig.Rows[0]["IsSalesVoucherSeries"].ToString() == "1" ? true : false;
                        }
                    }
                    if (companyConfig.Columns.Contains("IsConsumerApp"))
                    {
                        if (MiracleCopyType != "MB")
                        {
                            IsConsumerAppRights = companyConfig.Rows[0]["IsConsumerApp"].ToString() == "1" ? true : false;
                        }
                    }
                    if (IsConsumerAppRights)
                    {
                        if (companyConfig.Columns.Contains("IsConsumerVoucherSeries"))
                        {
                            IsConsumerVoucherSeries = companyConfig.Rows[0]["IsConsumerVoucherSeries"].ToString() == "1" ? true : false;
                        }
                    }
                    string MSalesmanUserxml = Path.Combine(cmpPath, GlobalClass.FetchStoreFileName(GlobalClass.StoreFile.SalesmanUSER));
                    if (IsSalesAppRights == false)
                    {
                        if (File.Exists(MSalesmanUserxml))
                        {
                            System.IO.File.Delete(MSalesmanUserxml);
                        }
                    }
                    MSalesmanUserxml = Path.Combine(cmpPath, GlobalClass.FetchStoreFileName(GlobalClass.StoreFile.ConsumerUSER));
                    if (IsConsumerAppRights == false)
                    {
                        if (File.Exists(MSalesmanUserxml))
                        {
                            System.IO.File.Delete(MSalesmanUserxml);
                        }
                    }
                }

            }

            //Get Miracle Version
            if (File.Exists(Path.Combine(exePath, "Miracle.exe")))
            {
                var versionInfo = FileVersionInfo.GetVersionInfo(Path.Combine(exePath, "Miracle.exe"));
                MiracleVersionNo = versionInfo.FileVersion.Substring(0, 3);
                Miracle_Version = versionInfo.FileVersion;
            }
        }


        /// <summary>
        /// Writes the setup table as Msync.config (DataTable XML with its schema) into folder.
        /// </summary>
        public void WriteConfig(string folder, DataTable dt)
        {
            if (!Directory.Exists(folder)) { Directory.CreateDirectory(folder); }
            dt.WriteXml(Path.Combine(folder, "Msync.config"), XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// Fills Years from the host's year list, "yr~Y~yyyy-MM-dd~C~yyyy-MM-dd" entries joined
        /// by "~R~" (the layout the sync sends years in), and sets CurrentYearObj.
        /// </summary>
        public void FillYears(string yearList)
        {
            YearsString = yearList;
            Years = new List<Year>();
            foreach (string entry in yearList.Split(new string[] { "~R~" }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] p = entry.Split(new string[] { "~Y~", "~C~" }, StringSplitOptions.None);
                if (p[0].Trim() == "") { continue; }
                Year y = new Year();
                y._yearNo = p[0].Trim();
                DateTime d;
                if (p.Length > 1 && DateTime.TryParseExact(p[1].Trim(), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out d)) { y._fStartDate = d; }
                if (p.Length > 2 && DateTime.TryParseExact(p[2].Trim(), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out d)) { y._fEndDate = d; }
                Years.Add(y);
                if (y._yearNo == CurrentYear) { CurrentYearObj = y; }
            }
        }
        #endregion
    }
}
