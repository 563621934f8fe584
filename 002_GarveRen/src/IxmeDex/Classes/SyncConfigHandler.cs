using AxMRDLLST91.MSync;
using IxmeDex.APIHandler;
using IxmeDex.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace IxmeDex.Classes
{
    /// <summary>
    /// Keeps sdata\Dsync.config, the node's and its companies' registration with the sync server.
    /// Reading is the program's shared reader; what is written here is the same XML, encrypted the
    /// way that reader decrypts it.
    /// </summary>
    public class SyncConfigHandler : AxMRDLLST91.MSync.SyncConfigHandler
    {
        string SDataPath { get { return Path.Combine(Application.StartupPath, "sdata"); } }

        /// <summary>
        /// Registers this computer as a node of the customer, or logs the registered node in again,
        /// and writes the node's part of Dsync.config. Throws with the reason when it fails.
        /// </summary>
        public void SoftwareSetup(string custID)
        {
            if (!GlobalClass.CheckSyncURI())
                throw new Exception("URL not found.");

            DSyncRegistration sData = GetDSConfiguration(SDataPath) ?? new DSyncRegistration();
            if (sData.DSyncCompanies == null)
                sData.DSyncCompanies = new List<DSyncCompanyRegistration>();
            NodeHandler nodeHandler = new NodeHandler();

            if (sData.NodeID > 0 && nodeHandler.NodeLogin(sData.NodeID.ToString(), sData.Password))
            {
                if (sData.CustomerID != custID)
                    nodeHandler.UpdateCustomerId(sData.NodeID, int.Parse(custID));
            }
            else
            {
                MNREG reg = new MNREG();
                reg.CustID = custID;
                reg.UNAME = Environment.MachineName;
                reg.EMAIL = "";
                reg.MOB = "";
                reg.PASS = Guid.NewGuid().ToString("N").Substring(0, 12);
                reg.IPAddress = Dns.GetHostAddresses(Dns.GetHostName()).Select(a => a.ToString()).FirstOrDefault() ?? "";
                string nodeID = nodeHandler.NodeRegistration(reg);
                int id;
                if (!int.TryParse(nodeID, out id) || id <= 0 || !nodeHandler.VerifyNodeRegistration(nodeID))
                    throw new Exception("Node registration failed. " + GlobalClass.LastError);
                sData.NodeID = id;
                sData.Password = reg.PASS;
                sData.User_Name = reg.UNAME;
                sData.DSyncCompanies.Clear();
            }
            sData.CustomerID = custID;
            sData.SyncServer = GlobalClass.SYNC_URL;
            if (sData.SyncInterval <= 0)
                sData.SyncInterval = 1;
            sData.IsSync_SoftwareSetup = true;
            SaveDSConfiguration(SDataPath, sData);
        }

        /// <summary>
        /// Registers the company with the sync server, joining the company already registered
        /// under the same GUID by another node or else as a new one with this node as main node,
        /// adds its years and writes the company to Dsync.config.
        /// </summary>
        public void CompanySetup(string cmpName, string cmpGUID, string yearList, string cmpYr, string cmpPath)
        {
            if (!GlobalClass.CheckSyncURI())
                throw new Exception("URL not found.");
            DSyncRegistration sData = GetDSConfiguration(SDataPath);
            if (sData == null || sData.NodeID <= 0)
                throw new Exception("Node is not registered.");
            if (sData.DSyncCompanies == null)
                sData.DSyncCompanies = new List<DSyncCompanyRegistration>();

            List<Year> years = FillYears(yearList);
            Year current = years.FirstOrDefault(y => y._yearNo == cmpYr) ?? new Year { _yearNo = cmpYr };

            DSyncCompanyRegistration cData = GetCompanySetup(sData, cmpGUID);
            CompanyHandler companyHandler = new CompanyHandler();
            if (cData == null || cData.SyncID <= 0)
            {
                MCREG reg = new MCREG();
                reg.NodeID = sData.NodeID;
                reg.CGUID = cmpGUID;
                reg.CNAME = cmpName;
                reg.SDESC = cmpName;
                reg.SDID = "";
                reg.YRNO = cmpYr;
                reg.FSDATE = DateText(current._fStartDate);
                reg.FEDATE = DateText(current._fEndDate);
                string regType = "EXIST";
                Dictionary<string, object> rs = companyHandler.ExistCompanyRegistration(reg);
                if (!(bool)rs["result"])
                {
                    regType = "NEW";
                    rs = companyHandler.NewCompanyRegistration(reg);
                }
                if (!(bool)rs["result"])
                    throw new Exception("Company registration failed. " + GlobalClass.LastError);
                GlobalClass.LastError = "";

                if (cData == null)
                {
                    cData = new DSyncCompanyRegistration();
                    sData.DSyncCompanies.Add(cData);
                }
                cData.Reg_Type = regType;
                cData.SyncID = int.Parse(rs["syncid"].ToString());
                cData.CompanyID = int.Parse(rs["cmpid"].ToString());
                cData.SyncDisplayID = reg.SDID;
            }
            foreach (Year y in years.Where(y => y._yearNo != cmpYr || cData.CompanyYear == null))
            {
                MYREG yr = new MYREG();
                yr.NodeID = sData.NodeID;
                yr.SyncID = cData.SyncID;
                yr.CompanyID = cData.CompanyID;
                yr.YRNO = int.Parse(y._yearNo);
                yr.SDATE = DateText(y._fStartDate);
                yr.EDATE = DateText(y._fEndDate);
                companyHandler.AddSyncYears(yr);
            }
            cData.CompanyName = cmpName;
            cData.CompanyGuid = cmpGUID;
            cData.CompanyPath = cmpPath;
            cData.CompanyYear = new AxMRDLLST91.MSync.Year { _yearNo = current._yearNo, _fStartDate = current._fStartDate, _fEndDate = current._fEndDate };
            cData.IsSync_CompanySetup = true;
            SaveDSConfiguration(SDataPath, sData);
        }

        public DSyncCompanyRegistration GetCompanySetup(DSyncRegistration sData, string cmpGUID)
        {
            if (sData == null || sData.DSyncCompanies == null)
                return null;
            return sData.DSyncCompanies.FirstOrDefault(c => string.Equals(c.CompanyGuid, cmpGUID, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The node's and the company's registration for the given year, or null where either is
        /// missing. A company path given here stands for the one registered.
        /// </summary>
        public SyncConfig LoadSyncConfig(string sdataPath, string cmpGUID, string cmpPath, string yrNo)
        {
            DSyncRegistration sData = GetDSConfiguration(sdataPath);
            DSyncCompanyRegistration cData = GetCompanySetup(sData, cmpGUID);
            if (sData == null || cData == null || sData.NodeID <= 0 || cData.SyncID <= 0)
                return null;

            SyncConfig sc = new SyncConfig();
            sc.CustomerID = sData.CustomerID;
            sc.NodeID = sData.NodeID;
            sc.SyncServer = sData.SyncServer;
            sc.SyncInterval = sData.SyncInterval;
            sc.UNAME = sData.User_Name;
            sc.EMAIL = sData.Email;
            sc.MOBILE = sData.Mobile;
            sc.PASS = sData.Password;
            sc.IsSync_SoftwareSetup = sData.IsSync_SoftwareSetup;
            sc.Reg_Type = cData.Reg_Type;
            sc.SyncID = cData.SyncID;
            sc.CompanyID = cData.CompanyID;
            sc.SyncDisplayID = cData.SyncDisplayID;
            sc.CompanyPath = string.IsNullOrWhiteSpace(cmpPath) ? cData.CompanyPath : cmpPath;
            sc.CompanyName = cData.CompanyName;
            sc.CompanyGuid = cData.CompanyGuid;
            sc.BranchName = cData.BranchName;
            sc.B_Password = cData.B_Password;
            sc.IsSync_CompanySetup = cData.IsSync_CompanySetup;
            sc.CurrentYear = string.IsNullOrWhiteSpace(yrNo) && cData.CompanyYear != null ? cData.CompanyYear._yearNo : yrNo;
            if (cData.CompanyYear != null)
                sc.Years.Add(new Year { _yearNo = cData.CompanyYear._yearNo, _fStartDate = cData.CompanyYear._fStartDate, _fEndDate = cData.CompanyYear._fEndDate });
            sc.CurrentYearObj = sc.Years.FirstOrDefault(y => y._yearNo == sc.CurrentYear) ?? new Year { _yearNo = sc.CurrentYear };
            return sc;
        }

        public void UpdateCompanyName(string sdataPath, string cmpGUID, string cmpName)
        {
            DSyncRegistration sData = GetDSConfiguration(sdataPath);
            DSyncCompanyRegistration cData = GetCompanySetup(sData, cmpGUID);
            if (cData == null)
                return;
            cData.CompanyName = cmpName;
            SaveDSConfiguration(sdataPath, sData);
            if (GlobalClass.CheckSyncURI())
                new CompanyHandler().UpdateCompanyName(cData.CompanyID.ToString(), cmpName);
        }

        public void UpdateCustomerId(string sdataPath, int customerId)
        {
            DSyncRegistration sData = GetDSConfiguration(sdataPath);
            if (sData == null)
                return;
            sData.CustomerID = customerId.ToString();
            SaveDSConfiguration(sdataPath, sData);
            if (sData.NodeID > 0 && GlobalClass.CheckSyncURI())
                new NodeHandler().UpdateCustomerId(sData.NodeID, customerId);
        }

        /// <summary>
        /// Years of the host's year list ("yy~Y~yyyy-MM-dd~C~yyyy-MM-dd" entries joined by "~R~"), as the
        /// program's shared setup reads it.
        /// </summary>
        public static List<Year> FillYears(string yearList)
        {
            AxMRDLLST91.MApp.SyncConfig sc = new AxMRDLLST91.MApp.SyncConfig();
            sc.FillYears(yearList ?? "");
            return sc.Years.Select(y => new Year { _yearNo = y._yearNo, _fStartDate = y._fStartDate, _fEndDate = y._fEndDate }).ToList();
        }

        internal static string DateText(DateTime? d)
        {
            return d.HasValue ? d.Value.ToString("yyyyMMdd") : "";
        }

        void SaveDSConfiguration(string configPath, DSyncRegistration config)
        {
            Directory.CreateDirectory(configPath);
            string tmp = Path.Combine(configPath, "dsynctmp.config");
            XmlSerializer xml = new XmlSerializer(typeof(DSyncRegistration));
            using (FileStream fs = new FileStream(tmp, FileMode.Create))
                xml.Serialize(fs, config);
            if (!Utility.WFA_EncryptFile(tmp, Path.Combine(configPath, "Dsync.config"), AxMRDLLST91.GlobalClass.EncryKey))
                throw new Exception("Sync setup could not be saved.");
        }
    }
}
