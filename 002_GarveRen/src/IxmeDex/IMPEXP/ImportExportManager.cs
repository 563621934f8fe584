using GarveRen;
using IxmeDex.Classes;
using IxmeDex.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace IxmeDex.IMPEXP
{
    /// <summary>
    /// Turns the entries the program queued in YRnn\SOLMEZAE (status FIELD09 'P') into packets in
    /// DSYNC\EXP, and imports the packets downloaded into DSYNC\IMP, both through the packet
    /// engine. SOLMEZAE: FIELD02 entry type (ACCT/PROD/TRAN), FIELD03 action (A/E/D), FIELD04 code,
    /// FIELD05 packet file type, FIELD06 sync type (M/T), FIELD07 user, FIELD08 target node,
    /// FIELD12 GUID, FIELD14 voucher type; a row made into a packet is set to 'S'.
    /// </summary>
    public class ImportExportManager : SyncWorker
    {
        readonly SyncHandler sh;
        public int ExportedCount { get; private set; }
        public int ImportedCount { get; private set; }

        public ImportExportManager(SyncConfig _sConfig, SyncHandler _sh = null) : base(_sConfig)
        {
            sh = _sh;
        }

        string YearPath { get { return Path.Combine(sConfig.CompanyPath, "YR" + sConfig.CurrentYear); } }

        public void ForceImportExport()
        {
            Force();
        }

        protected override void Process()
        {
            int exported = ExportPending();
            int imported = ImportPackets();
            LastMessage = string.Format("{0} exported, {1} imported in all", ExportedCount, ImportedCount);
            if (sh != null && exported > 0 && sh.um != null)
                sh.um.ForceUpload();
        }

        static string DBFOfEntry(string entryType)
        {
            switch (entryType.Trim().ToUpper())
            {
                case "ACCT": return DBF.RKACCM01;
                case "PROD": return DBF.RKACCM21;
                case "TRAN": return DBF.RKACCT41;
            }
            return "";
        }

        public int ExportPending()
        {
            if (!File.Exists(Path.Combine(YearPath, "SOLMEZAE.DBF")))
                return 0;
            RenteZo.DbHandler db = new RenteZo.DbHandler(YearPath);
            int count = 0;
            try
            {
                DataTable dt = db.GetData("SELECT * FROM SOLMEZAE WHERE FIELD09 = ? ORDER BY FIELD10", "P");
                HashSet<string> done = new HashSet<string>();
                foreach (DataRow dr in dt.Rows)
                {
                    PendingUpload pu = new PendingUpload();
                    pu.PacketType = dr["FIELD01"].ConvertToString().Trim();
                    pu.ActionName = dr["FIELD02"].ConvertToString().Trim();
                    pu.Action = dr["FIELD03"].ConvertToString().Trim();
                    pu.M_Code = dr["FIELD04"].ConvertToString().Trim();
                    pu.pktFileType = dr["FIELD05"].ConvertToString().Trim();
                    pu.SyncType = dr["FIELD06"].ConvertToString().Trim();
                    pu.UserID = dr["FIELD07"].ConvertToString().Trim();
                    pu.T_Node = dr["FIELD08"].ConvertToString().Trim();
                    pu.GUID = dr["FIELD12"].ConvertToString().Trim();
                    pu.SubVoucherType = dr["FIELD14"].ConvertToString().Trim();
                    if (!done.Add(pu.ActionName + "|" + pu.Action + "|" + pu.M_Code))
                        continue;
                    try
                    {
                        ExportEntity(pu);
                        count++;
                    }
                    catch (Exception ex)
                    {
                        GlobalClass.WriteLog("Export of " + pu.ActionName + " " + pu.M_Code + " failed: " + ex.Message, LogType.Error);
                        pu.Error = ex.Message;
                    }
                    db.ExecQuery("UPDATE SOLMEZAE SET FIELD09 = ? WHERE FIELD09 = ? AND FIELD02 = ? AND FIELD03 = ? AND FIELD04 = ?",
                        pu.Error == "" ? "S" : "E", "P", dr["FIELD02"], dr["FIELD03"], dr["FIELD04"]);
                }
            }
            finally
            {
                db.Close();
            }
            ExportedCount += count;
            return count;
        }

        /// <summary>
        /// Exports one entity with what it links to and zips it into DSYNC\EXP, the packet's
        /// details in the zip comment. Returns the zip's path. A deleted entity (action D) goes
        /// without rows, named by its GUID.
        /// </summary>
        public string ExportEntity(PendingUpload pu)
        {
            string dbf = DBFOfEntry(pu.ActionName);
            if (dbf == "")
                throw new Exception("Entry type " + pu.ActionName + " is not synchronised.");
            string folder = Path.Combine(SyncFolder("TMP"), Guid.NewGuid().ToString("N").ToUpper());
            Directory.CreateDirectory(folder);
            try
            {
                GlobalDataHolder objGlobal = new GlobalDataHolder(sConfig.CompanyPath, YearPath);
                objGlobal.dbHandler_Export = new RenteZo.DbHandler(folder);
                string codeField = objGlobal.listOfDSYNC02.Where(i => i.SY2F03 == dbf).Select(i => i.SY2F04.Trim()).FirstOrDefault() ?? "FIELD01";
                GarveRen.Action action;
                if (!Enum.TryParse(pu.Action, out action))
                    action = GarveRen.Action.A;
                Parameters objParameters = new Parameters();
                objParameters.SyncType = pu.SyncType == "T" ? SyncType.Transaction : SyncType.Master;
                objParameters.Action = action;
                objParameters.ZoomingAction = action;
                objParameters.DBFName = dbf;
                objParameters.CodeFieldName = codeField;
                objParameters.EntryType = pu.ActionName;
                objParameters.Code_of_Exported_Entity = pu.M_Code;
                objParameters.Guid_of_Exported_Entity = pu.GUID;
                objParameters.SubVoucherType = pu.SubVoucherType;
                objParameters.ExportLocation = folder;

                DBFInformation info = new DBFInformation();
                info.Name = dbf;
                info.CodeFieldName = codeField;
                info.Data = objGlobal.dbHandler_Year.GetData("SELECT * FROM " + dbf + " WHERE " + codeField + " = ?", pu.M_Code);
                if (info.Data.Rows.Count == 0 && action != GarveRen.Action.D)
                    throw new Exception("Record " + pu.M_Code + " not found in " + dbf + ".");

                Sync_ExportHandler objExport = new Sync_ExportHandler(objParameters, objGlobal);
                objExport.Configure(info);
                objExport.Process_Before();
                objExport.Process();
                objExport.Process_After();
                objGlobal.dbHandler_Year.Close();
                objGlobal.dbHandler_Company.Close();
                objGlobal.dbHandler_Export.Close();

                pu.Filename = Guid.NewGuid().ToString("N").ToUpper() + ".zip";
                string tmpZip = Path.Combine(SyncFolder("TMP"), pu.Filename);
                ZipUnzipHandler.ZipFile(folder, tmpZip, JsonConvert.SerializeObject(pu));
                string zip = Path.Combine(SyncFolder("EXP"), pu.Filename);
                File.Move(tmpZip, zip);
                KeepOrder(zip);
                return zip;
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Imports the downloaded packets in the order they came; one that fails moves to
        /// DSYNC\ERR and is reported to the sync server.
        /// </summary>
        public int ImportPackets()
        {
            int count = 0;
            foreach (FileInfo zip in new DirectoryInfo(SyncFolder("IMP")).GetFiles("*.zip").OrderBy(f => f.LastWriteTimeUtc).ThenBy(f => f.Name))
            {
                string folder = Path.Combine(SyncFolder("TMP"), Path.GetFileNameWithoutExtension(zip.Name));
                try
                {
                    ZipUnzipHandler.UnZipFile(zip.FullName, folder);
                    GlobalDataHolder objGlobal = new GlobalDataHolder(sConfig.CompanyPath, YearPath);
                    Parameters objParameters = new Parameters();
                    objParameters.ImportLocation = folder;
                    string code = new Sync_ImportHandler(objParameters, objGlobal).Import();
                    objGlobal.dbHandler_Year.Close();
                    objGlobal.dbHandler_Company.Close();
                    if (objGlobal.dbHandler_Import != null)
                        objGlobal.dbHandler_Import.Close();
                    GlobalClass.WriteLog("Imported " + objParameters.DBFName + " " + code, LogType.Info);
                    File.Delete(zip.FullName);
                    count++;
                    if (sh != null)
                        sh.continuousPopupMessage = "";
                }
                catch (Exception ex)
                {
                    GlobalClass.WriteLog("Import of packet " + zip.Name + " failed: " + ex.Message, LogType.Error);
                    File.Move(zip.FullName, Path.Combine(SyncFolder("ERR"), zip.Name));
                    ReportError(ex.Message, zip.Name);
                    if (sh != null)
                    {
                        sh.continuousPopupMessage = "A packet could not be imported; see dsync.log.";
                        sh.thPopupReset.Set();
                    }
                }
                finally
                {
                    if (Directory.Exists(folder))
                        Directory.Delete(folder, true);
                }
            }
            ImportedCount += count;
            return count;
        }

        void ReportError(string message, string packet)
        {
            try
            {
                LogError objError = new LogError();
                objError.NodeID = sConfig.NodeID;
                objError.SyncID = sConfig.SyncID;
                objError.CompanyID = sConfig.CompanyID;
                objError.ErrorMsg = message;
                objError.YearNo = sConfig.CurrentYear;
                objError.RecordCode = packet;
                objError.DLLVersion = typeof(ImportExportManager).Assembly.GetName().Version.ToString();
                new APIHandler.ErrorLogHandler().SubmitError(objError);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex);
            }
        }
    }
}
