/*
 * Imports a packet archive: unzips it to a temp folder, decrypts each .mir file (or copies it when
 * the setup is SQLite), and parses it into a DataSet through RKSParser. Voucher sets are split per
 * RKACCT41 row, assembled into VoucherData from rows sharing its GUID, and sent to the sales-order
 * or cash/bank handler by FIELD99. Request rows become request records, and FieldHelp tables go to
 * UFieldHandler. A failing row is logged and flagged without stopping the rest, and the temp
 * folder and packet are deleted only when nothing failed. GetVouDataDictionary turns source column
 * names into field names using RKANV03 metadata.
 */
using JalneLia.Class;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace JalneLia.Import
{
    public class ImportHandler
    {
        SyncConfig sConfig;
        msyncMain objMSync = null;
        DbHandler dbH = null;

        public ImportHandler(SyncConfig _config, DbHandler _dbH, msyncMain _objMSync)
        {
            sConfig = _config;
            objMSync = _objMSync;
            dbH = _dbH;
        }

        public void ImportPacket(string pktPath, string nodeId)
        {
            // The folder name comes from the time of day, so two imports started in the same
            // second share one folder.
            string extractPath = Path.Combine(Path.GetTempPath(), DateTime.Now.ToString("HHmmss"));
            if (!Directory.Exists(extractPath))
            {
                Directory.CreateDirectory(extractPath);
            }
            ZipUnzipHandler zh = new ZipUnzipHandler(sConfig.CompanyPath);

            // When unzipping fails the method returns without error and leaves the packet in
            // place.
            if (zh.UnZipFile(pktPath, extractPath))
            {
                DirectoryInfo di = new DirectoryInfo(extractPath);
                FileInfo[] mirFiles = di.GetFiles("*.mir");
                bool isError = false;
                foreach (FileInfo fileInfo in mirFiles)
                {
                    string deccFileName = fileInfo.FullName;
                    // Decrypted output is written next to the source as "decr_" plus its name, and
                    // only that copy is parsed; File.Copy throws if that file already exists.
                    string deccFileTempName = Path.Combine(Path.GetDirectoryName(deccFileName), "decr_" + fileInfo.Name);
                    bool isDecr = false;
                    // A SQLite setup copies the file as is and treats it as decrypted; otherwise a
                    // false result from decryption skips the file with no message.
                    if (sConfig._mSetup.SQLite)
                    {
                        isDecr = true;
                        File.Copy(deccFileName, deccFileTempName);
                    }
                    else
                    {
                        EncrDecrHandler EDH = new EncrDecrHandler(sConfig.CompanyPath);
                        isDecr = EDH.WFA_DecryptFile(deccFileName, deccFileTempName, GlobalClass.EncryKey);
                    }



                    if (isDecr)
                    {
                        string sErrMsg;
                        RKSParser rkp = new RKSParser(deccFileTempName, sConfig.CompanyPath);

                        DataSet ds;
                        if (sConfig._mSetup.SQLite)
                        {
                            ds = rkp.ImportV2(sConfig._mStruct, out sErrMsg);
                        }
                        else
                        {
                            ds = rkp.Import(sConfig._mStruct, out sErrMsg);
                        }

                        // Parser messages are shown as a five-second warning balloon, and
                        // processing continues.
                        if (sErrMsg != null && sErrMsg.Trim().Length > 0)
                        {
                            objMSync.ShowBallonTip(5000, "Miracle Order", sErrMsg, ToolTipIcon.Warning);
                        }

                        // The loop reads RKACCT41, so a set carrying RKACCT02 must also carry
                        // RKACCT41.
                        if (ds.Tables.Contains("RKACCT41") || ds.Tables.Contains("RKACCT02"))
                        {
                            foreach (DataRow dr2 in ds.Tables["RKACCT41"].Rows)
                            {
                                try
                                {
                                    // FIELD99 "OS" goes to the sales-order handler and BP, BR, CP,
                                    // CR or BC to the cash/bank handler; any other code is
                                    // skipped. Each row gets a fresh handler.
                                    if (dr2["FIELD99"].ConverttoString() == "OS")
                                    {
                                        SOHandler detSOH = new SOHandler(dbH, sConfig, objMSync);
                                        detSOH.Save(GetVoucherData(ds, dr2["GUID"].ToString(), nodeId));
                                    }
                                    if (dr2["FIELD99"].ConverttoString().SearchIn("BP,BR,CP,CR,BC"))
                                    {
                                        CashBankHandler detCBH = new CashBankHandler(dbH, sConfig, objMSync);
                                        detCBH.Save(GetVoucherData(ds, dr2["GUID"].ToString(), nodeId));
                                    }
                                }
                                catch (Exception ex)
                                {
                                    if (!isError)
                                    {
                                        // One failed row marks the whole packet as failed, but the
                                        // remaining rows are still processed.
                                        isError = true;
                                    }
                                    GlobalClass.WriteLog("GUID: " + dr2["GUID"].ToString() + Environment.NewLine + ex.Message +
            " ## " + (string.IsNullOrEmpty(ex.StackTrace) ? "" : ex.StackTrace), LogType.Error, sConfig.CompanyPath);
                                }
                            }
                        }
                        else if (ds.Tables.Contains("Request"))
                        {
                            foreach (DataRow dr2 in ds.Tables["Request"].Rows)
                            {
                                try
                                {
                                    // Each Request row is inserted as one request record from its
                                    // eight columns.
                                    dbH.conManager.InsertANDR02Request(dr2["PACKETNAME"].ToString(), dr2["ACTIONTYPE"].ToString(),
                                              dr2["PACKETTYPE"].ToString(), dr2["CURRENTYEAR"].ToString(), dr2["TNODE"].ToString(), dr2["_CODE"].ToString(),
                                                                dr2["_CODEGUID"].ToString(), dr2["R02F05"].ToString());
                                }
                                catch (Exception ex)
                                {
                                    if (!isError)
                                    {
                                        isError = true;
                                    }
                                    GlobalClass.WriteLog("Packet Request: " + dr2["PACKETNAME"].ToString() + Environment.NewLine + ex.Message
                                        + " ## " + (string.IsNullOrEmpty(ex.StackTrace) ? "" : ex.StackTrace), LogType.Error, sConfig.CompanyPath);
                                }
                            }
                        }
                        else if (ds.Tables.Contains("FieldHelp"))
                        {
                            UFieldHandler poup = new UFieldHandler(dbH, sConfig, objMSync);
                            poup.Import(ds.Tables["FieldHelp"]);
                        }


                    }
                }
                // On any failure the extracted folder and the packet stay on disk, and the
                // exception comes only after every file has been processed.
                if (!isError)
                {
                    DeleteFolder(extractPath);
                    DeleteFile(pktPath);
                }
                else
                {
                    throw new NullReferenceException("Error on dome packets data.");
                }
            }
        }

        public VoucherData GetVoucherData(DataSet dsImport, string GUID, string nodeId)
        {
            VoucherData vd = new VoucherData();

            // GUID links the header row to its rows in the other tables; a GUID with no RKACCT41
            // row makes the OPR read below throw.
            DataRow drRKACCT41 = dsImport.Tables["RKACCT41"].AsEnumerable().Where(r => r.Field<string>("GUID") == GUID).FirstOrDefault();

            DataRow drRKACCT40 = null;
            DataRow drRKACCT08 = null;
            List<DataRow> drRKACCT02 = new List<DataRow>();

            if (dsImport.Tables.Contains("RKACCT02"))
            {
                drRKACCT02 = dsImport.Tables["RKACCT02"].AsEnumerable().Where(r => r.Field<string>("GUID") == GUID).ToList();
            }

            if (dsImport.Tables.Contains("RKACCT40"))
            {
                drRKACCT40 = dsImport.Tables["RKACCT40"].AsEnumerable().Where(r => r.Field<string>("GUID") == GUID).FirstOrDefault();
                if (drRKACCT40 != null)
                {
                    // Only the first column of the RKACCT40 row is kept, as a string.
                    vd.RKACCT40 = drRKACCT40[0].ToString();
                }
            }

            if (dsImport.Tables.Contains("RKACCT08"))
            {
                drRKACCT08 = dsImport.Tables["RKACCT08"].AsEnumerable().Where(r => r.Field<string>("GUID") == GUID).FirstOrDefault();

                if (drRKACCT08 != null)
                {
                    // Table metadata is looked up by table name in _mData to translate the row's
                    // columns.
                    MobileDataTable RKACCT08Table = sConfig._mStruct._mData["RKACCT08"];
                    vd.RKACCT08 = GetVouDataDictionary(drRKACCT08, RKACCT08Table);
                }
            }

            vd.GUID = GUID;
            vd.OPR = drRKACCT41["OPR"].ToString();

            MobileDataTable RKACCT41Table = sConfig._mStruct._mData["RKACCT41"];
            vd.RKACCT41 = GetVouDataDictionary(drRKACCT41, RKACCT41Table);

            // The node the packet came from is stored in RKACCT49.
            vd.RKACCT49 = nodeId;

            //RKACCT02 item entry - T02
            MobileDataTable RKACCT02Table = sConfig._mStruct._mData["RKACCT02"];
            // One dictionary per item row, in source order; the list stays empty when the set has
            // no RKACCT02 table.
            vd.RKACCT02 = new List<Dictionary<string, object>>();

            foreach (DataRow dr2 in drRKACCT02)
            {
                vd.RKACCT02.Add(GetVouDataDictionary(dr2, RKACCT02Table));
            }

            return vd;
        }

        private Dictionary<string, object> GetVouDataDictionary(DataRow dr, MobileDataTable mdt)
        {
            Dictionary<string, object> vouDictionary = new Dictionary<string, object>();
            // GUID and OPR are skipped; each other column is looked up by FIELD12 first in
            // _fields, then in _extraFields, and a column found in neither is dropped. A column
            // "X1" whose entry has FIELD03 "FIELD07" is stored under "FIELD07".
            foreach (DataColumn dataColumn in dr.Table.Columns)
            {
                if (dataColumn.ColumnName != "GUID" && dataColumn.ColumnName != "OPR")
                {
                    RKANV03 detRKANV03 = mdt._fields.Where(r => r.FIELD12 == dataColumn.ColumnName).FirstOrDefault();
                    if (detRKANV03 != null)
                    {
                        // Dictionary.Add throws if two columns map to the same FIELD03.
                        vouDictionary.Add(detRKANV03.FIELD03, dr[dataColumn.ColumnName]);
                    }
                    else
                    {
                        detRKANV03 = mdt._extraFields.Where(r => r.FIELD12 == dataColumn.ColumnName).FirstOrDefault();
                        if (detRKANV03 != null)
                        {
                            vouDictionary.Add(detRKANV03.FIELD03, dr[dataColumn.ColumnName]);
                        }
                    }
                }
            }
            return vouDictionary;
        }

        public void DeleteFolder(string folderName)
        {
            try
            {
                DirectoryInfo fileinfo = new DirectoryInfo(@folderName);
                // Deletes recursively; failures here and in DeleteFile are logged, not rethrown.
                fileinfo.Delete(true);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, sConfig.CompanyPath);
            }
        }

        public void DeleteFile(string fileName)
        {
            try
            {
                File.Delete(@fileName);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, sConfig.CompanyPath);
            }
        }

        public void UpdatePacketStatus(string recno, string status)
        {
            // Addresses the RKANP01 row by physical record number; recno must be a numeric string
            // because it is spliced into the statement unquoted.
            string strSql = string.Format(@"UPDATE YR" + sConfig.CurrentYear + @"\RKANP01 SET FIELD03='{0}' WHERE recno()={1}", status, recno);
            dbH.conManager.ExecuteNonQuery(CommandType.Text, strSql);
        }
    }
}
