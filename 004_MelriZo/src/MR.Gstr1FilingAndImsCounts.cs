/*
 * Wraps calls on the shared GT95 object for three jobs: downloading GSTR1 e-invoice data, filing
 * GSTR1, and reading IMS action counts and status. Each response becomes either DBF tables under a
 * report storage path or a short status string. Every public method follows the same path: check
 * its string arguments, create objGP on first use, point it at the parent of the year folder, call
 * one GT95 operation, deserialize the JSON Content with Newtonsoft.Json and branch on a status
 * field. Failures inside the try blocks are caught, stored in GlobalClass._lastError, logged, and
 * reported by returning an empty string. The two IMS methods read a canned response from a text
 * file in the working directory when IMSOFFLINE.TXT is present there.
 */
using MelriZo.Class;
using static MelriZo.GP.GSTR1Upload;
using AxMRDLLGT95;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Windows.Forms;

namespace MelriZo
{
    public partial class MR
    {
        #region GSTR1

        /// <summary>
        /// Downloads the GSTR1 e-invoice data for one return period and rewrites three DBF tables
        /// in _rsPath from it. EInvData gets one header row per section, EInv_Sec one row per
        /// invoice or note item, and EInv_HSN one row per HSN summary entry. On success it returns
        /// the three .dbf paths joined by ColSep. On failure it returns an empty string, and
        /// callers read the reason from GlobalClass._lastError.
        /// </summary>
        public static string GSTR1_DownloadeInvData(string _retPeriod, string _rsPath, string _gstin, string _yearPath)
        {
            GlobalClass.WriteLog("Start : GSTR1 download E-Invoice data. Ret.Period : " + _retPeriod + ", Path : " + _rsPath + ", GSTIN : " + _gstin, GlobalClass.LogType.Info);
            String ret = "";
            
            try
            {
                // An invalid period returns empty without this method setting _lastError itself.
                if (Validate_retPeriod(_retPeriod) == false)
                {
                    return "";
                }

                if (string.IsNullOrWhiteSpace(_rsPath))
                {
                    GlobalClass._lastError = "Report storage path empty not allowed during download GSTR1 E-Invoice data.";
                    return "";
                }

                if (string.IsNullOrWhiteSpace(_gstin))
                {
                    GlobalClass._lastError = "Company GSTIN empty not allowed during download GSTR1 E-Invoice data.";
                    return ""; ;
                }

                // objGP is a static instance shared by every method here and created on first use.
                // Because it is shared, each method sets the company path itself right before its
                // own GT95 call instead of relying on an earlier one.
                if (objGP == null)
                    objGP = new AxMRDLLGT95.GT95();

                // The company path is the folder above the year folder. For "C:\Data\Co1\Y1\" the
                // TrimEnd gives "C:\Data\Co1\Y1" and GetDirectoryName gives "C:\Data\Co1". Without
                // the trim, GetDirectoryName would return the year folder itself.
                objGP.SetCompanyPath(Path.GetDirectoryName(_yearPath.TrimEnd('\\')));
                GstResponse objResponse = objGP.DownloadeInvData(_retPeriod);
                if (objResponse.success == true)
                {
                    // The whole raw response is logged before parsing, so a failed deserialization
                    // can still be traced from the log.
                    GlobalClass.WriteLog("GSTR1 download E-Invoice data model : " + objResponse.Content, GlobalClass.LogType.Info);

                    EInv EInvData = JsonConvert.DeserializeObject<EInv>(objResponse.Content);
                    // The data must belong to the caller's company. A mismatch is rejected before
                    // any table is touched, using an exact, case-sensitive string comparison.
                    if (EInvData.data.gstin != _gstin)
                    {
                        GlobalClass._lastError = "Company GSTIN : " + _gstin + ", E-Invoice data GSTIN : " + EInvData.data.gstin + ", Both GSTIN should be same for download E-Invoice data.";
                        return "";
                    }

                    // The table setup below runs before the status check. A response whose status
                    // is not 1 therefore still leaves EInvData and EInv_HSN emptied when their
                    // files already exist.
                    DbHandlerNew dbh = new DbHandlerNew(_rsPath);
                    String sQry;

                    // EInvData and EInv_HSN keep an existing file and lose only its rows. EInv_Sec
                    // below is deleted and recreated on every run, so its columns always match its
                    // CREATE statement.
                    if (File.Exists(Path.Combine(_rsPath, "EInvData.dbf")))
                    {
                        dbh.ExecQuery("DELETE FROM EInvData");
                    }
                    else
                    {
                        sQry = "CREATE TABLE EInvData(SRNO NUMERIC(8), gstin CHAR(15), fp CHAR(6)" +
                                                    ", sec_nm CHAR(15))";
                        dbh.ExecQuery(sQry);
                    }

                    // Only the .dbf file itself is deleted. The CREATE TABLE that follows runs
                    // whether or not a file was found.
                    if (File.Exists(Path.Combine(_rsPath, "EInv_Sec.dbf")))
                    {
                        GlobalClass.WriteLog("EInv_Sec file found & delete at : " + Path.Combine(_rsPath, "EInv_Sec.dbf"), GlobalClass.LogType.Info);
                        File.Delete(Path.Combine(_rsPath, "EInv_Sec.dbf"));
                    }
                    else
                    {
                        GlobalClass.WriteLog("EInv_Sec file not found at " + Path.Combine(_rsPath, "EInv_Sec.dbf"), GlobalClass.LogType.Info);
                    }
                    // One wide table serves every section. B2B rows fill the invoice columns
                    // (inum, idt, rchrg), CDNR rows fill the note columns (ntty, nt_num, nt_dt,
                    // inv_typ, irn, errorMsg), and EXP rows fill exp_typ and irn. sec_nm tells
                    // which set a row uses.
                    sQry = "CREATE TABLE EInv_Sec( SRNO NUMERIC(8), sec_nm CHAR(15), ctin CHAR(15), trdname CHAR(100), " +
                                    "chksum CHAR(100), inum CHAR(25), idt CHAR(10), VAL NUMERIC(17,2), POS CHAR(2), rchrg CHAR(1), irngendate CHAR(10), " +
                                    "einvstatus CHAR(3), autodft CHAR(15), autodftdt CHAR(10), srctyp CHAR(15), num NUMERIC(8), txval NUMERIC(17,2), " +
                                    "iamt NUMERIC(17,2), camt NUMERIC(17,2), samt NUMERIC(17,2), csamt NUMERIC(17,2), rt NUMERIC(17,2), exp_typ CHAR(5), " +
                                    "ntty CHAR(3), nt_num CHAR(25), nt_dt CHAR(10), inv_typ CHAR(3), irn CHAR(100), errorMsg CHAR(100) )";
                    dbh.ExecQuery(sQry);

                    if (File.Exists(Path.Combine(_rsPath, "EInv_HSN.dbf")))
                    {
                        dbh.ExecQuery("DELETE FROM EInv_HSN");
                    }
                    else
                    {
                        sQry = "CREATE TABLE EInv_HSN( SRNO NUMERIC(8), sec_nm CHAR(15), rt NUMERIC(17,2) " +
                                                    ", txval NUMERIC(17,2), iamt NUMERIC(17,2), camt NUMERIC(17,2)" +
                                                    ", samt NUMERIC(17,2), csamt NUMERIC(17,2), num NUMERIC(8)" +
                                                    ", hsn_sc CHAR(8), DESC CHAR(60), UQC CHAR(3)" +
                                                    ", QTY NUMERIC(17,2))";
                        dbh.ExecQuery(sQry);
                    }

                    // A status of 1 is the only value treated as a successful download; anything
                    // else reports a generic error.
                    if (EInvData.status == 1)
                    {
                        // iCnt counts sections and becomes SRNO. The header row in EInvData and
                        // every detail row written for that section share the same SRNO, which
                        // links them.
                        int iCnt = 0;
                        // A small state machine drives the loop. Each case writes its section's
                        // rows and sets the next name, and an empty name ends the loop. The fixed
                        // order gives B2B=1, CDNR=2, CDNUR=3, EXP=4 and HSN=5 as SRNO values.
                        String sSectionNm = "B2B";
                        while (sSectionNm != "")
                        {
                            iCnt++;
                            // The header row is written before the switch for every section,
                            // including ones with no data. A status-1 response therefore always
                            // produces exactly five EInvData rows.
                            dbh._params.Add("SRNO", iCnt);
                            dbh._params.Add("gstin", EInvData.data.gstin);
                            dbh._params.Add("fp", EInvData.data.fp);
                            dbh._params.Add("sec_nm", sSectionNm);
                            dbh.ExecuteQueryWithParameters("EInvData", null);

                            switch (sSectionNm)
                            {
                                case "B2B":
                                    // A null list at the section, invoice or item level is
                                    // skipped, so missing parts of the JSON simply produce no
                                    // detail rows for that branch.
                                    if (EInvData.data.b2b != null)
                                    {
                                        foreach (EInv_Data_b2b objB2b in EInvData.data.b2b)
                                        {
                                            if (objB2b.inv != null)
                                            {
                                                foreach (EInv_inv objInv in objB2b.inv)
                                                {
                                                    if (objInv.itms != null)
                                                    {
                                                        foreach (EInv_Itms objItms in objInv.itms)
                                                        {
                                                            // One EInv_Sec row is written per item, and
                                                            // invoice-level fields are repeated on each. An
                                                            // invoice with three items yields three rows
                                                            // carrying the same VAL, chksum and inum but their
                                                            // own txval and tax amounts.
                                                            dbh._params.Add("SRNO", iCnt);
                                                            dbh._params.Add("sec_nm", sSectionNm);
                                                            dbh._params.Add("ctin", objB2b.ctin);
                                                            dbh._params.Add("trdname", objB2b.trdname);
                                                            dbh._params.Add("chksum", objInv.chksum);
                                                            dbh._params.Add("inum", objInv.inum);
                                                            dbh._params.Add("idt", objInv.idt);
                                                            dbh._params.Add("val", objInv.val);
                                                            dbh._params.Add("pos", objInv.pos);
                                                            dbh._params.Add("rchrg", objInv.rchrg);
                                                            dbh._params.Add("irngendate", objInv.irngendate);
                                                            dbh._params.Add("einvstatus", objInv.einvstatus);
                                                            dbh._params.Add("autodft", objInv.autodft);
                                                            dbh._params.Add("autodftdt", objInv.autodftdt);
                                                            dbh._params.Add("srctyp", objInv.srctyp);
                                                            dbh._params.Add("num", objItms.num);
                                                            dbh._params.Add("txval", objItms.itm_det.txval);
                                                            dbh._params.Add("iamt", objItms.itm_det.iamt);
                                                            dbh._params.Add("camt", objItms.itm_det.camt);
                                                            dbh._params.Add("samt", objItms.itm_det.samt);
                                                            dbh._params.Add("csamt", objItms.itm_det.csamt);
                                                            dbh._params.Add("rt", objItms.itm_det.rt);
                                                            dbh.ExecuteQueryWithParameters("EInv_Sec", null);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Moving to the next section name here is what advances the
                                    // while loop; without it the same section would repeat
                                    // forever.
                                    sSectionNm = "CDNR";
                                    break;
                                case "CDNR":
                                    if (EInvData.data.cdnr != null)
                                    {
                                        foreach (EInv_Data_cdnr objCdnr in EInvData.data.cdnr)
                                        {
                                            if (objCdnr.nt != null)
                                            {
                                                foreach (EInv_Data_cdnr_Nt objNt in objCdnr.nt)
                                                {
                                                    if (objNt.itms != null)
                                                    {
                                                        // Credit and debit notes follow the same nesting as
                                                        // invoices (party, then notes, then items).
                                                        // Note-level fields are copied onto every item row
                                                        // of that note.
                                                        foreach (EInv_Itms objItms in objNt.itms)
                                                        {
                                                            dbh._params.Add("SRNO", iCnt);
                                                            dbh._params.Add("sec_nm", sSectionNm);
                                                            dbh._params.Add("ctin", objCdnr.ctin);
                                                            dbh._params.Add("trdname", objCdnr.trdname);
                                                            dbh._params.Add("chksum", objNt.chksum);
                                                            dbh._params.Add("ntty", objNt.ntty);
                                                            dbh._params.Add("nt_num", objNt.nt_num);
                                                            dbh._params.Add("nt_dt", objNt.nt_dt);
                                                            dbh._params.Add("val", objNt.val);
                                                            dbh._params.Add("pos", objNt.pos);
                                                            dbh._params.Add("inv_typ", objNt.inv_typ);
                                                            dbh._params.Add("rchrg", objNt.rchrg);
                                                            dbh._params.Add("srctyp", objNt.srctyp);
                                                            dbh._params.Add("irn", objNt.irn);
                                                            dbh._params.Add("irngendate", objNt.irngendate);
                                                            dbh._params.Add("einvstatus", objNt.einvstatus);
                                                            dbh._params.Add("autodft", objNt.autodft);
                                                            dbh._params.Add("autodftdt", objNt.autodftdt);
                                                            dbh._params.Add("errorMsg", objNt.errorMsg);
                                                            dbh._params.Add("num", objItms.num);
                                                            dbh._params.Add("txval", objItms.itm_det.txval);
                                                            dbh._params.Add("iamt", objItms.itm_det.iamt);
                                                            dbh._params.Add("camt", objItms.itm_det.camt);
                                                            dbh._params.Add("samt", objItms.itm_det.samt);
                                                            dbh._params.Add("csamt", objItms.itm_det.csamt);
                                                            dbh._params.Add("rt", objItms.itm_det.rt);
                                                            dbh.ExecuteQueryWithParameters("EInv_Sec", null);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    sSectionNm = "CDNUR";
                                    break;
                                // CDNUR writes no detail rows. Only its EInvData header row (SRNO
                                // 3) is produced before moving on to EXP.
                                case "CDNUR":
                                    sSectionNm = "EXP";
                                    break;
                                case "EXP":
                                    if (EInvData.data.exp != null)
                                    {
                                        foreach (EInv_Data_exp objExp in EInvData.data.exp)
                                        {
                                            if (objExp.inv != null)
                                            {
                                                foreach (EInv_inv objInv in objExp.inv)
                                                {
                                                    // Export invoices have no itms/num level here. The
                                                    // itm_det list is iterated directly, and each entry
                                                    // supplies only rt, txval, iamt and csamt, so camt,
                                                    // samt and num are not added for EXP rows.
                                                    if (objInv.itm_det != null)
                                                    {
                                                        foreach (EInv_itm_det objItms in objInv.itm_det)
                                                        {
                                                            dbh._params.Add("SRNO", iCnt);
                                                            dbh._params.Add("sec_nm", sSectionNm);
                                                            dbh._params.Add("exp_typ", objExp.exp_typ);
                                                            dbh._params.Add("chksum", objInv.chksum);
                                                            dbh._params.Add("inum", objInv.inum);
                                                            dbh._params.Add("idt", objInv.idt);
                                                            dbh._params.Add("val", objInv.val);
                                                            dbh._params.Add("srctyp", objInv.srctyp);
                                                            dbh._params.Add("irn", objInv.irn);
                                                            dbh._params.Add("irngendate", objInv.irngendate);
                                                            dbh._params.Add("einvstatus", objInv.einvstatus);
                                                            dbh._params.Add("autodft", objInv.autodft);
                                                            dbh._params.Add("autodftdt", objInv.autodftdt);

                                                            dbh._params.Add("rt", objItms.rt);
                                                            dbh._params.Add("txval", objItms.txval);
                                                            dbh._params.Add("iamt", objItms.iamt);
                                                            dbh._params.Add("csamt", objItms.csamt);
                                                            dbh.ExecuteQueryWithParameters("EInv_Sec", null);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    sSectionNm = "HSN";
                                    break;
                                case "HSN":
                                    if (EInvData.data.hsn != null)
                                    {
                                        // HSN entries have no nesting and go to EInv_HSN rather
                                        // than EInv_Sec, one row per entry, all tagged with SRNO
                                        // 5.
                                        foreach (EInv_Data_hsn objHsn in EInvData.data.hsn)
                                        {
                                            dbh._params.Add("SRNO", iCnt);
                                            dbh._params.Add("sec_nm", sSectionNm);
                                            dbh._params.Add("rt", objHsn.rt);
                                            dbh._params.Add("txval", objHsn.txval);
                                            dbh._params.Add("iamt", objHsn.iamt);
                                            dbh._params.Add("camt", objHsn.camt);
                                            dbh._params.Add("samt", objHsn.samt);
                                            dbh._params.Add("csamt", objHsn.csamt);
                                            dbh._params.Add("num", objHsn.num);
                                            dbh._params.Add("hsn_sc", objHsn.hsn_sc);
                                            dbh._params.Add("desc", objHsn.desc);
                                            dbh._params.Add("uqc", objHsn.uqc);
                                            dbh._params.Add("qty", objHsn.qty);
                                            dbh.ExecuteQueryWithParameters("EInv_HSN", null);
                                        }
                                    }
                                    // HSN is the last section; the empty name ends the while loop.
                                    sSectionNm = "";
                                    break;
                                // With the names set above this branch is not reached. It still
                                // ends the loop instead of cycling on an unknown name.
                                default:
                                    sSectionNm = "";
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // The message does not include the status value received; the raw content
                        // is already in the log written above.
                        GlobalClass._lastError = "Some error in download GSTR1 E-Inovice data.";
                        return "";
                    }

                    // The three paths are returned as one ColSep-separated string in the fixed
                    // order EInvData, EInv_Sec, EInv_HSN.
                    ret = Path.Combine(_rsPath, "EInvData.dbf") + ColSep + Path.Combine(_rsPath, "EInv_Sec.dbf") + ColSep + Path.Combine(_rsPath, "EInv_HSN.dbf");

                    dbh.Close();
                    dbh = null;
                }
                else
                {
                    // A failed GT95 call passes its ErrorMessage through unchanged as _lastError.
                    GlobalClass._lastError = objResponse.ErrorMessage;
                    GlobalClass.WriteLog("Error : GSTR1 : " + GlobalClass._lastError, GlobalClass.LogType.Info);
                    return "";
                }
            }
            catch (Exception ex)
            {
                // An exception raised before ret is built leaves it empty. The caller then sees ""
                // and reads this message from _lastError.
                GlobalClass._lastError = ex.Message;
                GlobalClass.WriteLog("Error Exception : Download GSTR1 E-Invoice data : " + ex.Message, GlobalClass.LogType.Error);
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return ret;
        }


        /// <summary>
        /// Files GSTR1 for one period and GSTIN through GT95 and turns the JSON reply into a
        /// one-line status string. The string is either the portal's message and codes or the
        /// reference and transaction IDs. When GlobalClass.msgFile exists, a non-empty result is
        /// also shown in a message box.
        /// </summary>
        public static string GSTR1_FileGSTR1(string _retPeriod, string _gstin, string _rtn_typ, string _yearPath)
        {
            GlobalClass.WriteLog("Start : File GSTR1. Ret.Period : " + _retPeriod + ",GSTIN : " + _gstin + ", Return Type : " + _rtn_typ + ", Year Path : " + _yearPath, GlobalClass.LogType.Info);
            String ret = "";
            try
            {
                if (Validate_retPeriod(_retPeriod) == false)
                {
                    return "";
                }

                if (string.IsNullOrWhiteSpace(_gstin))
                {
                    GlobalClass._lastError = "Empty GSTIN not allowed during FileGSTR1 .";
                    return "";
                }

                if (string.IsNullOrWhiteSpace(_rtn_typ))
                {
                    GlobalClass._lastError = "Return type empty not allowed during get GSTR1 File.";
                    return "";
                }

                if (objGP == null)
                    objGP = new AxMRDLLGT95.GT95();

                objGP.SetCompanyPath(Path.GetDirectoryName(_yearPath.TrimEnd('\\')));
                // The return type is reduced to one of two codes. " iif " is upper-cased and
                // trimmed to "IIF" and becomes "IF"; any other non-blank value, such as "GSTR1",
                // becomes "R1".
                GstResponse objResponse = objGP.FileGSTR1(_retPeriod, _gstin, (_rtn_typ.ToUpper().Trim() == "IIF" ? "IF" : "R1"));
                if (objResponse.success == true)
                {
                    GlobalClass.WriteLog("File GSTR1 model : " + objResponse.Content, GlobalClass.LogType.Info);

                    // The same content is parsed twice. It is first read as FileGSTR1Model to
                    // detect a status-code reply; if none is present, it is parsed again as
                    // FileModel below.
                    FileGSTR1Model objFile = JsonConvert.DeserializeObject<FileGSTR1Model>(objResponse.Content);
                    // A non-null status_cd is reported as a message with its codes. This path also
                    // returns a non-empty string, so a non-empty result does not by itself mean
                    // the filing succeeded.
                    if(objFile.status_cd != null)
                    {
                        ret = "Message : " + objFile.message + ", Status Code : " + objFile.status_cd + "Error Code : " + objFile.error_cd;
                        GlobalClass.WriteLog("Return : File GSTR1 : " + ret, GlobalClass.LogType.Info);
                    }
                    else {
                        FileModel fileData = JsonConvert.DeserializeObject<FileModel>(objResponse.Content);
                        if (fileData.data != null)
                        {
                            // When data is present but status is not 1, ret stays empty and
                            // _lastError is left as it was.
                            if (fileData.status == 1)
                            {
                                ret = "Ref.ID : " + fileData.data.reference_id + ", Trans.ID : " + fileData.data.trans_id;
                                GlobalClass.WriteLog("Return : File GSTR1 : " + ret, GlobalClass.LogType.Info);
                            }
                        }
                        else
                        {
                            ret = "";
                            GlobalClass._lastError = "Some unknown error during File GSTR1.";
                            GlobalClass.WriteLog("Error : File GSTR1 : " + GlobalClass._lastError, GlobalClass.LogType.Info);
                        }
                    }
                }
                else
                {
                    ret = "";
                    GlobalClass._lastError = objResponse.ErrorMessage;
                    GlobalClass.WriteLog("Error : File GSTR1 : " + GlobalClass._lastError, GlobalClass.LogType.Info);
                }
            }
            catch (Exception ex)
            {
                GlobalClass._lastError = ex.Message;
                GlobalClass.WriteLog("Error Exception : File Gstr1 : " + ex.Message, GlobalClass.LogType.Error);
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            // This block runs after the try/catch. A message box appears only for a non-empty
            // result and only when the file named by GlobalClass.msgFile exists, which lets that
            // file switch on interactive display.
            if (!string.IsNullOrWhiteSpace(ret))
            {
                if (System.IO.File.Exists(GlobalClass.msgFile) == true)
                {
                    MessageBox.Show(ret, "File GSTR1 Status");
                }
            }

            return ret;
        }

        #endregion

        #region IMS

        /// <summary>
        /// Fetches IMS action counts and writes them to a fresh ImsCount.dbf in _rsPath. Each
        /// present section becomes one row holding the group name, section name, counts and the
        /// group total. On success it returns a message naming the file; on failure it returns ""
        /// with the reason in _lastError.
        /// </summary>
        public static string IMS_getCount(string _gstin, string _yearPath, string _rsPath)
        {
            String ret = "";
            string _opName = "IMS GetCount";
            GlobalClass.WriteLog("Start : " + _opName + " : " + _gstin + ", RS Path : " + _rsPath, GlobalClass.LogType.Info);
            try
            {
                if (string.IsNullOrWhiteSpace(_gstin))
                {
                    GlobalClass._lastError = "Empty GSTIN not allowed during " + _opName;
                    return ret;
                }

                if (string.IsNullOrWhiteSpace(_yearPath))
                {
                    GlobalClass._lastError = "Year path empty not allowed during " + _opName;
                    return ret;
                }

                if (string.IsNullOrWhiteSpace(_rsPath))
                {
                    GlobalClass._lastError = "Report storage path empty not allowed during " + _opName;
                    return ret;
                }

                if (objGP == null)
                    objGP = new AxMRDLLGT95.GT95();

                objGP.SetCompanyPath(Path.GetDirectoryName(_yearPath.TrimEnd('\\')));

                bool isOfflineMode;
                // The path is relative, so it resolves against the process's current working
                // directory. Only the file's existence matters, not its content.
                if (File.Exists(@"IMSOFFLINE.TXT") == true)
                {
                    isOfflineMode = true;
                }
                else
                {
                    isOfflineMode = false;
                }

                AxMRDLLGT95.GstResponse objResponse = new GstResponse();
                if (isOfflineMode == true)
                {
                    if (File.Exists("IMS_GetCount.TXT"))
                    {
                        // In offline mode the response comes from IMS_GetCount.TXT in the working
                        // directory and is marked successful. TrimStart and TrimEnd strip any run
                        // of double quotes at each end, so JSON saved wrapped in quotes is read as
                        // the bare JSON. Quotes inside the text are left as they are.
                        objResponse.Content = System.IO.File.ReadAllText("IMS_GetCount.TXT").TrimStart('"').TrimEnd('"');
                        objResponse.success = true;
                    }
                    else
                    {
                        GlobalClass._lastError = "IMS_GetCount file not available during  " + _opName;
                        return ret;
                    }
                }
                else
                {
                    // Online, the counts are requested with the fixed argument "ALL_OTH". Groups
                    // other than ALL_OTH are still read from whatever the response contains.
                    objResponse = objGP.GetActionCount("ALL_OTH");
                }

                if (objResponse.success == true)
                {
                    GlobalClass.WriteLog(_opName + " model : " + objResponse.Content, GlobalClass.LogType.Info);

                    IMS_GetCount objIMS = JsonConvert.DeserializeObject<IMS_GetCount>(objResponse.Content);
                    // The table is built only for status 1; any other status is reported with its
                    // value in _lastError.
                    if (objIMS.status == 1)
                    {
                        DbHandlerNew dbh = new DbHandlerNew(_rsPath);
                        String sQry = "";

                        // The old file is deleted rather than emptied, so counts from an earlier
                        // run never mix with new ones and the table always has the schema below.
                        if (File.Exists(Path.Combine(_rsPath, "ImsCount.dbf")))
                        {
                            File.Delete(Path.Combine(_rsPath, "ImsCount.dbf"));
                        }

                        // head_nm holds the group (ALL_OTH, IMP_GDS or INV_SUPP_ISD) and sec_nm
                        // the section within it. The count columns are NUMERIC(17,2) even though
                        // the values are counts.
                        sQry = "CREATE TABLE ImsCount( SRNO NUMERIC(8), tradenm CHAR(60), legalnm CHAR(60), gstin CHAR(60),\r\n" +
                                            "head_nm CHAR(15), sec_nm CHAR(15),  noaction NUMERIC(17,2), reject NUMERIC(17,2), pending  NUMERIC(17,2), \r\n" +
                                            "accept NUMERIC(17,2), ttl_cnt NUMERIC(17,2) )";

                        dbh.ExecQuery(sQry);

                        // SRNO increases only when a section is present, so numbering has no gaps.
                        // If only B2B and IMPG are present, B2B gets SRNO 1 and IMPG gets 2.
                        int iCnt = 0;
                        // The ALL_OTH sections are written in this fixed order, skipping null
                        // ones. Every row of the group carries the group's ttl_cnt, so the total
                        // repeats once per section row.
                        if (objIMS.data.all_oth != null)
                        {
                            if (objIMS.data.all_oth.b2bcn != null)
                            {
                                iCnt++;
                                InsertImsCount(dbh, iCnt, objIMS, objIMS.data.all_oth.ttl_cnt, "ALL_OTH", "B2BCN", objIMS.data.all_oth.b2bcn);
                            }

                            if (objIMS.data.all_oth.b2bdn != null)
                            {
                                iCnt++;
                                InsertImsCount(dbh, iCnt, objIMS, objIMS.data.all_oth.ttl_cnt, "ALL_OTH", "B2BDN", objIMS.data.all_oth.b2bdn);
                            }

                            if (objIMS.data.all_oth.b2ba != null)
                            {
                                iCnt++;
                                InsertImsCount(dbh, iCnt, objIMS, objIMS.data.all_oth.ttl_cnt, "ALL_OTH", "B2BA", objIMS.data.all_oth.b2ba);
                            }

                            if (objIMS.data.all_oth.b2b != null)
                            {
                                iCnt++;
                                InsertImsCount(dbh, iCnt, objIMS, objIMS.data.all_oth.ttl_cnt, "ALL_OTH", "B2B", objIMS.data.all_oth.b2b);
                            }

                            if (objIMS.data.all_oth.ecom != null)
                            {
                                iCnt++;
                                InsertImsCount(dbh, iCnt, objIMS, objIMS.data.all_oth.ttl_cnt, "ALL_OTH", "ECOM", objIMS.data.all_oth.ecom);
                            }

                            if (objIMS.data.all_oth.ecoma != null)
                            {
                                iCnt++;
                                InsertImsCount(dbh, iCnt, objIMS, objIMS.data.all_oth.ttl_cnt, "ALL_OTH", "ECOMA", objIMS.data.all_oth.ecoma);
                            }

                            if (objIMS.data.all_oth.b2bdna != null)
                            {
                                iCnt++;
                                InsertImsCount(dbh, iCnt, objIMS, objIMS.data.all_oth.ttl_cnt, "ALL_OTH", "B2BDNA", objIMS.data.all_oth.b2bdna);
                            }

                            if (objIMS.data.all_oth.b2bcna != null)
                            {
                                iCnt++;
                                InsertImsCount(dbh, iCnt, objIMS, objIMS.data.all_oth.ttl_cnt, "ALL_OTH", "B2BCNA", objIMS.data.all_oth.b2bcna);
                            }
                        }

                        // Import-of-goods sections follow the same pattern, with the IMP_GDS group
                        // total on each of their rows.
                        if (objIMS.data.imp_gds != null)
                        {
                            if (objIMS.data.imp_gds.impgsez != null)
                            {
                                iCnt++;
                                InsertImsCount(dbh, iCnt, objIMS, objIMS.data.imp_gds.ttl_cnt, "IMP_GDS", "IMPGSEZ", objIMS.data.imp_gds.impgsez);
                            }

                            if (objIMS.data.imp_gds.impgseza != null)
                            {
                                iCnt++;
                                InsertImsCount(dbh, iCnt, objIMS, objIMS.data.imp_gds.ttl_cnt, "IMP_GDS", "IMPGSEZA", objIMS.data.imp_gds.impgseza);
                            }

                            if (objIMS.data.imp_gds.impg != null)
                            {
                                iCnt++;
                                InsertImsCount(dbh, iCnt, objIMS, objIMS.data.imp_gds.ttl_cnt, "IMP_GDS", "IMPG", objIMS.data.imp_gds.impg);
                            }

                            if (objIMS.data.imp_gds.impga != null)
                            {
                                iCnt++;
                                InsertImsCount(dbh, iCnt, objIMS, objIMS.data.imp_gds.ttl_cnt, "IMP_GDS", "IMPGA", objIMS.data.imp_gds.impga);
                            }
                        }

                        // ISD sections are written last; their SRNO values continue from wherever
                        // the earlier groups stopped.
                        if (objIMS.data.inv_supp_isd != null)
                        {
                            if (objIMS.data.inv_supp_isd.isda != null)
                            {
                                iCnt++;
                                InsertImsCount(dbh, iCnt, objIMS, objIMS.data.inv_supp_isd.ttl_cnt, "INV_SUPP_ISD", "ISDA", objIMS.data.inv_supp_isd.isda);
                            }

                            if (objIMS.data.inv_supp_isd.isdcn != null)
                            {
                                iCnt++;
                                InsertImsCount(dbh, iCnt, objIMS, objIMS.data.inv_supp_isd.ttl_cnt, "INV_SUPP_ISD", "ISDCN", objIMS.data.inv_supp_isd.isdcn);
                            }

                            if (objIMS.data.inv_supp_isd.isd != null)
                            {
                                iCnt++;
                                InsertImsCount(dbh, iCnt, objIMS, objIMS.data.inv_supp_isd.ttl_cnt, "INV_SUPP_ISD", "ISD", objIMS.data.inv_supp_isd.isd);
                            }

                            if (objIMS.data.inv_supp_isd.isdcna != null)
                            {
                                iCnt++;
                                InsertImsCount(dbh, iCnt, objIMS, objIMS.data.inv_supp_isd.ttl_cnt, "INV_SUPP_ISD", "ISDCNA", objIMS.data.inv_supp_isd.isdcna);
                            }
                        }

                        dbh.Close();
                        dbh = null;

                        // The return value is a sentence containing the path, not the bare path
                        // used by GSTR1_DownloadeInvData.
                        ret = _opName + " File is ready at : " + Path.Combine(_rsPath, "ImsCount.dbf");
                    }
                    else
                    {
                        // A parsed response with a status other than 1 returns empty and records
                        // that status in _lastError.
                        ret = "";
                        GlobalClass._lastError = "Some error occur during " + _opName + ", Status is " + objIMS.status.ToString();
                        GlobalClass.WriteLog("Error : " + _opName + " : " + GlobalClass._lastError, GlobalClass.LogType.Info);
                    }
                }
                else
                {
                    // A failed GT95 call passes its ErrorMessage through. In offline mode this
                    // branch is not reached, because success is set to true.
                    GlobalClass._lastError = objResponse.ErrorMessage;
                    GlobalClass.WriteLog("Error : " + _opName + " : " + GlobalClass._lastError, GlobalClass.LogType.Info);
                    return "";
                }
            }
            catch (Exception ex)
            {
                GlobalClass._lastError = ex.Message;
                GlobalClass.WriteLog("Error Exception : " + _opName + " : " + ex.Message, GlobalClass.LogType.Error);
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return ret;
        }

        /// <summary>
        /// Inserts one ImsCount row through dbh's parameter list. Trade name, legal name and GSTIN
        /// come from the response data, not from the caller's GSTIN argument. ttl_cnt is passed
        /// separately because it belongs to the group, while the four action counts come from the
        /// single section object.
        /// </summary>
        public static void InsertImsCount(DbHandlerNew dbh, int iCnt, IMS_GetCount objIMS, int ttl_cnt, String head_nm, String sec_nm, SectionIMS objSection)
        {
            dbh._params.Add("SRNO", iCnt);
            dbh._params.Add("tradenm", objIMS.data.tradenm);
            dbh._params.Add("legalnm", objIMS.data.legalnm);
            dbh._params.Add("gstin", objIMS.data.gstin);
            dbh._params.Add("ttl_cnt", ttl_cnt);
            dbh._params.Add("head_nm", head_nm);
            dbh._params.Add("SEC_nm", sec_nm);
            dbh._params.Add("noaction", objSection.noaction);
            dbh._params.Add("reject", objSection.reject);
            dbh._params.Add("pending", objSection.pending);
            dbh._params.Add("accept", objSection.accept);
            dbh.ExecuteQueryWithParameters("ImsCount", null);
        }

        /// <summary>
        /// Fetches the 2B generation status for a GSTIN and returns it as one sentence with the
        /// flag and ITC period; no table is written. It shares the argument checks and the
        /// offline-file switch with IMS_getCount, reading IMS_GetStatus.TXT in offline mode.
        /// </summary>
        public static string IMS_getStatus(string _gstin, string _yearPath, string _rsPath)
        {
            String ret = "";
            
            string _opName = "IMS Get Status";
            GlobalClass.WriteLog("Start : " + _opName + " : GSTIN : " + _gstin + ", RS Path : " + _rsPath, GlobalClass.LogType.Info);
            try
            {
                if (string.IsNullOrWhiteSpace(_gstin))
                {
                    GlobalClass._lastError = "Empty GSTIN not allowed during " + _opName;
                    return ret;
                }

                if (string.IsNullOrWhiteSpace(_yearPath))
                {
                    GlobalClass._lastError = "Year path empty not allowed during " + _opName;
                    return ret;
                }

                if (string.IsNullOrWhiteSpace(_rsPath))
                {
                    GlobalClass._lastError = "Report storage path empty not allowed during " + _opName;
                    return ret;
                }

                if (objGP == null)
                    objGP = new AxMRDLLGT95.GT95();

                objGP.SetCompanyPath(Path.GetDirectoryName(_yearPath.TrimEnd('\\')));

                bool isOfflineMode;
                // The same working-directory switch as in IMS_getCount applies, so one
                // IMSOFFLINE.TXT puts both IMS methods in offline mode.
                if (File.Exists(@"IMSOFFLINE.TXT") == true)
                {
                    isOfflineMode = true;
                }
                else
                {
                    isOfflineMode = false;
                }

                AxMRDLLGT95.GstResponse objResponse = new GstResponse();
                if (isOfflineMode == true)
                {
                    if (File.Exists("IMS_GetStatus.TXT"))
                    {
                        // The quote stripping matches IMS_getCount, so both canned response files
                        // can be stored in the same form.
                        objResponse.Content = System.IO.File.ReadAllText("IMS_GetStatus.TXT").TrimStart('"').TrimEnd('"');
                        objResponse.success = true;
                    }
                    else
                    {
                        GlobalClass._lastError = "IMS_GetStatus file not available during  " + _opName;
                        return ret;
                    }
                }
                else
                {
                    // Unlike the count request, this call passes the caller's GSTIN to GT95.
                    objResponse = objGP.Get2BGenStatus(_gstin);
                }

                if (objResponse.success == true)
                {
                    GlobalClass.WriteLog(_opName + " model : " + objResponse.Content, GlobalClass.LogType.Info);

                    IMS_GetStatus objIMS = JsonConvert.DeserializeObject<IMS_GetStatus>(objResponse.Content);
                    // On status 1 the method returns directly from inside the try, with text such
                    // as "IMS Get Status : <flag> for period : <itc_prd>".
                    if (objIMS.status == 1)
                    {
                        return _opName + " : " + objIMS.data.flag + " for period : " + objIMS.data.itc_prd;
                    }
                    else
                    {
                        // Any other status returns empty, with the status value recorded in
                        // _lastError and the log.
                        ret = "";
                        GlobalClass._lastError = "Some error occur during " + _opName + ", Status : " + objIMS.status.ToString();
                        GlobalClass.WriteLog("Error : " + _opName + " : " + GlobalClass._lastError, GlobalClass.LogType.Info);
                    }
                }
                else
                {
                    GlobalClass._lastError = objResponse.ErrorMessage;
                    GlobalClass.WriteLog("Error : " + _opName + " : " + GlobalClass._lastError, GlobalClass.LogType.Info);
                    return "";
                }
            }
            catch (Exception ex)
            {
                GlobalClass._lastError = ex.Message;
                GlobalClass.WriteLog("Error Exception : " + _opName + " : " + ex.Message, GlobalClass.LogType.Error);
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return ret;
        }
        #endregion
    }
}
