using System;
using System.Data;

namespace JalneLia.Class
{
    /// <summary>
    /// Builds the packets the apps download (from the pending RKANDR02 requests) for the WEB,
    /// WIFI and FILE modes, into UploadFolder. The packet building itself is not written yet:
    /// each builder throws, and the callers log it and mark the request as failed.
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

        public ExportHandler(SyncConfig _sConfig, DbHandler _dbh, msyncMain _objMSync, bool _isGenerateAppFolder)
        {
            sConfig = _sConfig;
            dbh = _dbh;
            objMSync = _objMSync;
            isGenerateAppFolder = _isGenerateAppFolder;
        }

        private static Exception NotWritten()
        {
            return new NotImplementedException("Packet building is not written yet.");
        }

        public void FullPacketRequest(ref string msg, string app, string mode, bool a, bool b, string mode2) { throw NotWritten(); }
        public void GenerateSemiPacket(DataRow dr, ref string msg, string mode) { throw NotWritten(); }
        public void GenerateMultiPacket(DataTable dt, ref string msg, string mode) { throw NotWritten(); }
        public void GenerateALLTranPacket(ref string msg, string mode) { throw NotWritten(); }
        public void GenerateVersionPacket(ref string msg, string mode) { throw NotWritten(); }
    }
}
