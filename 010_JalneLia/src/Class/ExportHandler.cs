using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using JalneLia.Export;

namespace JalneLia.Class
{
    /// <summary>
    /// Builds the packets the apps download (from the pending RKANDR02 requests) for the WEB,
    /// WIFI and FILE modes, into UploadFolder: one .mir file per table, in an O/S/C sub-folder
    /// when the packet goes to every app, else in the folder itself. Without SQLite a table is
    /// written as "~W~" text (RKSParser.Export_v2) and encrypted, as ImportHandler reads it back;
    /// with SQLite a full packet is the database of Export_v3 and any other the JSON of Export_v4.
    /// msg carries the last file written, or stays empty when there was no data.
    /// </summary>
    public class ExportHandler
    {
        public string UploadFolder = "";
        public bool IsFullRequest, IsCommonSQLitePacket, Full_O_Uploaded, Full_C_Uploaded, Full_S_Uploaded;
        public string Upload_To_Consumer_Nodes = "";
        private SyncConfig sConfig;
        private DbHandler dbh;
        private msyncMain objMSync;
        private bool isGenerateAppFolder;
        private int fileNo = 0;

        public ExportHandler(SyncConfig _sConfig, DbHandler _dbh, msyncMain _objMSync, bool _isGenerateAppFolder)
        {
            sConfig = _sConfig;
            dbh = _dbh;
            objMSync = _objMSync;
            isGenerateAppFolder = _isGenerateAppFolder;
            // Beside the downloads' Dwn\ folder; one folder per handler, so a Wi-Fi session and the
            // web loop never share one.
            UploadFolder = Path.Combine(sConfig.CompanyPath, "Upl", DateTime.Now.ToString("yyyyMMddHHmmssfff") + "_" + Guid.NewGuid().ToString("N").Substring(0, 6));
        }

        /// <summary>Every table of the app ("O", "S" or "C"), all rows, as one full packet.</summary>
        public void FullPacketRequest(ref string msg, string app, string mode, bool withStock, bool withVersion, string mode2)
        {
            IsFullRequest = true;
            if (app == "C" && objMSync.dtConsumarAppUser != null)
            {
                Upload_To_Consumer_Nodes = string.Join(",", objMSync.dtConsumarAppUser.AsEnumerable().Select(r => Convert.ToString(r["Field09"]).Trim()).ToArray());
            }
            foreach (MobileDataTable md in sConfig._mStruct._mData.Values)
            {
                if (objMSync.IsStopSync)
                {
                    break;
                }
                string table = md._table.FIELD02;
                if (!md._table.AppCode.Contains(app) || (table == "RKACCVER" && !withVersion))
                {
                    continue;
                }
                objMSync.ProgressActivity = table;
                // A table the company does not keep (no RKANDR06 without the Android/iOS module,
                // say) is logged and left out; the rest of the packet goes on.
                try
                {
                    DataTable dt = Generate(table, md, "", "A", "", app, "");
                    if (table == "RKACCM21" && withStock && sConfig._mSetup.CLSQTY && dt != null && dt.Rows.Count > 0 && dt.Columns.Contains("M29F13"))
                    {
                        new Clstkhandler(sConfig, dbh, dt.Select()).CalcClStock_V2(ref objMSync.IsStopSync);
                    }
                    Write(md, dt, "FULL", app, UploadFolder, ref msg);
                }
                catch (Exception ex)
                {
                    GlobalClass.WriteLog(table + ": " + ex.Message, LogType.Error, sConfig.CompanyPath);
                }
            }
            Seal();
        }

        /// <summary>One request row: R02F02 table, R02F03 action, R02F04 key, R02F05 app, R02F06 GUID, R02F11 node.</summary>
        public void GenerateSemiPacket(DataRow dr, ref string msg, string mode)
        {
            SemiPacket(dr, ref msg);
            Seal();
        }

        /// <summary>The grouped requests of one pass, written side by side into one packet.</summary>
        public void GenerateMultiPacket(DataTable dt, ref string msg, string mode)
        {
            foreach (DataRow dr in dt.Rows)
            {
                SemiPacket(dr, ref msg);
            }
            Seal();
        }

        /// <summary>All transactions of the year again, after the apps were told to drop theirs (DELALLTRAN).</summary>
        public void GenerateALLTranPacket(ref string msg, string mode)
        {
            foreach (string table in new[] { "RKACCT41", "RKACCT02", "RKACCT02O", "RKACCT01", "RKACCT4R", "RKACCT4P" })
            {
                if (!sConfig._mStruct._mData.ContainsKey(table))
                {
                    continue;
                }
                MobileDataTable md = sConfig._mStruct._mData[table];
                foreach (string app in Apps(md._table.AppCode, ""))
                {
                    Write(md, Generate(table, md, "", "A", "", app, ""), "TRA", app, AppFolder(app), ref msg);
                }
            }
            Seal();
        }

        /// <summary>The packet layout (RKACCVER) the apps read the other packets with.</summary>
        public void GenerateVersionPacket(ref string msg, string mode)
        {
            if (!sConfig._mStruct._mData.ContainsKey("RKACCVER"))
            {
                return;
            }
            MobileDataTable md = sConfig._mStruct._mData["RKACCVER"];
            foreach (string app in Apps(md._table.AppCode, ""))
            {
                Write(md, Generate("RKACCVER", md, "", "A", "", app, ""), "VER", app, AppFolder(app), ref msg);
            }
            Seal();
        }

        private void SemiPacket(DataRow dr, ref string msg)
        {
            string table = Convert.ToString(dr["R02F02"]).Trim();
            if (table == "AUDT") table = "RKACCT41";
            if (table == "DTFR") table = "RKYRMM";
            if (table == "VER") table = "RKACCVER";
            if (!sConfig._mStruct._mData.ContainsKey(table))
            {
                return;
            }
            MobileDataTable md = sConfig._mStruct._mData[table];
            string opr = Convert.ToString(dr["R02F03"]).Trim();
            string app = Convert.ToString(dr["R02F05"]).Trim();
            string tnode = Convert.ToString(dr["R02F11"]).Trim();
            foreach (string a in Apps(md._table.AppCode, app))
            {
                DataTable dt = Generate(table, md, Convert.ToString(dr["R02F04"]).Trim(), opr == "" ? "A" : opr, Convert.ToString(dr["R02F06"]).Trim(), a, tnode, app.Contains("RPT"));
                Write(md, dt, "SEMI", a, isGenerateAppFolder ? AppFolder(a) : UploadFolder, ref msg);
            }
        }

        /// <summary>
        /// The apps a packet goes to: the request's own app when it names one, else every app of the
        /// table that has users (the owner app when none is known).
        /// </summary>
        private List<string> Apps(string tableApps, string requestApp)
        {
            List<string> apps = new List<string>();
            if (requestApp == "O" || requestApp == "S" || requestApp == "C")
            {
                apps.Add(requestApp);
                return apps;
            }
            if (Has(objMSync.dtOwnerUse) && tableApps.Contains("O")) apps.Add("O");
            if (Has(objMSync.dtSalesUser) && tableApps.Contains("S")) apps.Add("S");
            if (Has(objMSync.dtConsumarAppUser) && tableApps.Contains("C")) apps.Add("C");
            if (apps.Count == 0)
            {
                apps.Add(tableApps.Length > 0 ? tableApps.Substring(0, 1) : "O");
            }
            return apps;
        }

        private static bool Has(DataTable dt)
        {
            return dt != null && dt.Rows.Count > 0;
        }

        private string AppFolder(string app)
        {
            return isGenerateAppFolder ? Path.Combine(UploadFolder, app) : UploadFolder;
        }

        private DataTable Generate(string table, MobileDataTable md, string condition, string opr, string guid, string app, string tnode, bool isReport = false)
        {
            MPacket pkt = PacketFor(table, app, tnode, isReport);
            if (pkt == null)
            {
                return null;
            }
            DataTable dt = pkt.GeneratePacket(dbh, md, condition, opr, guid, app);
            if (dt != null)
            {
                dt.TableName = table;
            }
            return dt;
        }

        /// <summary>The packet class of each table; RKACCT40, RKACCT08 and Request only come from the apps.</summary>
        private MPacket PacketFor(string table, string app, string tnode, bool isReport)
        {
            switch (table)
            {
                case "RKACCM01": return new M01Packet();
                case "RKACCM02": return new M02Packet();
                case "RKACCM21": return new M21Packet(sConfig);
                case "RKACCT01": return new T01Packet(sConfig);
                case "RKACCT02":
                case "RKACCT02O": return new T02Packet(sConfig, isReport);
                case "RKACCT41": return new T41Packet(isReport, sConfig.CurrentYear, sConfig.CompanyPath, new Dictionary<string, string>());
                case "RKACCT4R": return new T4RP(sConfig, false);
                case "RKACCT4P": return new T4RP(sConfig, true);
                case "RKACCVER": return new TVersion(new PacketConfig(null, sConfig));
                case "C01": return new C01Packet(sConfig._mSetup);
                case "CMP": return new CMPPacket(sConfig);
                case "RKACCM45E": return new RKACCM45(true, sConfig);
                case "RKACCM45I": return new RKACCM45(false, sConfig);
                case "RKACCM13": return new RKACCM13();
                case "RKACCM14": return new RKACCM14();
                case "RKACCM18": return new RKACCM18();
                case "RKACCM24": return new RKACCM24();
                case "RKACCM25": return new RKACCM25(sConfig.CompanyPath, tnode, app == "S", objMSync.IsSpecificAccountSelection_S, objMSync.IsSpecificProductSelection_S, objMSync.IsSpecificProductSelection_C, sConfig.CurrentYear);
                case "RKYRMM": return new DataFreeze();
                case "PSRegister": return new Register(sConfig);
                case "FieldHelp": return new FieldHelp(sConfig);
                case "RKANDR06": return new RKANDR06();
                default: return null;
            }
        }

        private void Write(MobileDataTable md, DataTable dt, string pType, string app, string folder, ref string msg)
        {
            if (dt == null || dt.Rows.Count == 0)
            {
                return;
            }
            Directory.CreateDirectory(folder);
            string table = md._table.FIELD02;
            if (sConfig._mSetup.SQLite)
            {
                if (IsFullRequest && !IsCommonSQLitePacket)
                {
                    RKSParser p = new RKSParser(Path.Combine(folder, table + ".db"), sConfig.CompanyPath);
                    p.Export_v3(md, dt, pType, app, sConfig.CompanyPath);
                    msg = Path.Combine(folder, (app == "O" ? "O" : "SC") + ".mir");
                }
                else
                {
                    msg = Path.Combine(folder, table + "_" + (++fileNo) + ".mir");
                    new RKSParser(msg, sConfig.CompanyPath).Export_v4(md, dt, pType, app);
                }
                return;
            }
            // Text blocks of one table append to one file; Seal encrypts it to .mir.
            string txt = Path.Combine(folder, table + ".txt");
            RKSParser rkp = new RKSParser(txt, sConfig.CompanyPath);
            if (table == "FieldHelp")
            {
                rkp.Export_FieldHelp(md, dt, pType, app);
            }
            else
            {
                rkp.Export_v2(md, dt, pType, app);
            }
            msg = Path.ChangeExtension(txt, ".mir");
        }

        /// <summary>Encrypts the text packets of UploadFolder and its app folders into .mir files.</summary>
        private void Seal()
        {
            if (!Directory.Exists(UploadFolder))
            {
                return;
            }
            EncrDecrHandler edh = new EncrDecrHandler(sConfig.CompanyPath);
            foreach (string txt in Directory.GetFiles(UploadFolder, "*.txt", SearchOption.AllDirectories))
            {
                edh.WFA_EncryptFile(txt, Path.ChangeExtension(txt, ".mir"), GlobalClass.EncryKey);
            }
        }
    }
}
