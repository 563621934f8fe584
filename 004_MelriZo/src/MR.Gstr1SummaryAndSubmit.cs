/*
 * Drives the later stages of a GSTR1 return through the shared static GT95 object `objGP`:
 * fetching the error file, building the return summary, picking a signatory, and generating and
 * validating an EVC OTP. Each public method first points `objGP` at the company folder, which is
 * the parent of the year folder, and then makes one or more `objGP` calls whose `GstResponse` is
 * checked for `success`. Failures come back as an empty string, with the reason usually left in
 * `GlobalClass._lastError` and written to the log. The `_VFP` entry points chain the other methods
 * in a fixed order and show WinForms dialogs between steps. `GSTR1_Submit_VFP` is the longest
 * chain, ending in the EVC validate call.
 */
namespace MelriZo
{
    using MelriZo.GP;
    using static MelriZo.GP.GSTR1Upload;
    using AxMRDLLGT95;
    using Newtonsoft.Json;
    using System;
    using System.Data;
    using System.IO;
    using System.Linq;

    public partial class MR
    {
        /// <summary>
        /// Downloads the error file for one return period and file number and saves it as
        /// GSTR1_ERR.ZIP under `_rspath`. On success it returns a message holding the saved path.
        /// If the response is not successful, or its raw bytes are null, it returns an empty
        /// string.
        /// </summary>
        public static string GSTR1_DownloadGSTR1ErrorFile(string _retPeriod, string _fileNo, string _rspath, string _yearPath)
        {
            string result = "";
            GlobalClass.WriteLog("Start : GSTR1 download error file. Ret.Period : " + _retPeriod + ", FileNo : " + _fileNo + ", Report Storage Path : " + _rspath, GlobalClass.LogType.Info);
            try
            {
                // `objGP` is shared by every method here, so it is created once and then reused.
                // It is re-pointed at the company folder on every call.
                if (objGP == null) objGP = new GT95();
                // Trailing backslashes are trimmed first so that GetDirectoryName gives the parent
                // of the year folder. For example, "C:\Data\Co1\Y1\" becomes "C:\Data\Co1\Y1", and
                // its directory is "C:\Data\Co1". Without the trim, the year folder itself would
                // be returned.
                objGP.SetCompanyPath(Path.GetDirectoryName(_yearPath.TrimEnd(new char[] { '\\' })));

                GlobalClass.WriteLog("strat : gt95.DownloadGSTR1ErrorFile", GlobalClass.LogType.Info);
                // `_fileNo` is handed straight to the service. The dialog path in
                // `GSTR1_DownloadGSTR1ErrorFile_VFP` calls this with "1".
                GstResponse _response = objGP.DownloadGSTR1ErrorFile(_retPeriod, _fileNo);
                if (_response.success == true)
                {
                    GlobalClass.WriteLog("gt95.DownloadGSTR1ErrorFile : Sucess.", GlobalClass.LogType.Info);
                    // A successful response can still carry no body, so `RawContent` is checked
                    // before writing. That branch is reported through `_lastError`.
                    if (_response.RawContent != null)
                    {
                        if (Directory.Exists(_rspath) == false)
                        {
                            GlobalClass.WriteLog("Create Directory : " + _rspath, GlobalClass.LogType.Info);
                            Directory.CreateDirectory(_rspath);
                        }
                        GlobalClass.WriteLog("Write Erro file : " + Path.Combine(_rspath, "GSTR1_ERR.ZIP"), GlobalClass.LogType.Info);
                        // File.WriteAllBytes replaces any GSTR1_ERR.ZIP already in the folder, so
                        // only the latest download is kept.
                        File.WriteAllBytes(Path.Combine(_rspath, "GSTR1_ERR.ZIP"), _response.RawContent);
                        result = "GSTR1 error file is download at : " + Path.Combine(_rspath, "GSTR1_ERR.ZIP");
                    }
                    else
                    {
                        // `result` stays empty here so the caller sees this the same way as any
                        // other failure.
                        GlobalClass._lastError = "Error in download error file.(RawContent is null)";
                        result = "";
                    }
                }
                else
                {
                    GlobalClass.WriteLog("gt95.DownloadGSTR1ErrorFile : NOT Sucess.", GlobalClass.LogType.Info);
                }
            }
            catch (Exception exception)
            {
                // Exceptions are not rethrown. The caller gets whatever `result` held, which is
                // empty at every point where a throw can happen, and must read `_lastError` for
                // the reason.
                GlobalClass._lastError = exception.Message;
                GlobalClass.WriteLog("Error Exception : Download Error File" + GlobalClass._lastError, GlobalClass.LogType.Error);
                GlobalClass.WriteLog(exception, GlobalClass.LogType.Error);
            }
            return result;
        }

        /// <summary>
        /// Asks the service to generate the error file and, depending on the answer, either returns
        /// a file number or lets the user choose between downloading the file and generating it
        /// again. `GSTR1_GenerateErrorFile` answers with a "flag#C#value" string. Flag "1" means
        /// the value is returned as the result. Flag "0" opens the choice dialog.
        /// </summary>
        public static string GSTR1_DownloadGSTR1ErrorFile_VFP(string _retPeriod, string _rspath, string _yearPath)
        {
            GlobalClass.WriteLog("Start : GSTR1 download_error_file by vfp.", GlobalClass.LogType.Info);

            string result = "";
            string getErrorFile_QP = "";
            try
            {
                // `Validate_retPeriod` is expected to set its own error message, because this
                // method returns empty without setting one.
                if (GSTR1Upload.Validate_retPeriod(_retPeriod) == false) return result;

                if ((_rspath == null) || (_rspath.Trim() == ""))
                {
                    GlobalClass._lastError = "Report storage path empty not allowed for download GSTR1 error file.";
                    return result;
                }

                if (objGP == null) objGP = new GT95();
                objGP.SetCompanyPath(Path.GetDirectoryName(_yearPath.TrimEnd(new char[] { '\\' })));

                // The third argument "0" is used for the first request. The "G" choice below
                // repeats the request with "1".
                getErrorFile_QP = GSTR1_GenerateErrorFile(_retPeriod, _yearPath, "0");
                if (string.IsNullOrWhiteSpace(getErrorFile_QP))  return "";

                // Splitting "1#C#42" on the "#C#" separator gives ["1", "42"], so `result` becomes
                // "42". A reply with no separator, or with more than one, yields a different
                // length and falls through to the error branch.
                string[] QPArr = getErrorFile_QP.Split(new string[] { "#C#" }, StringSplitOptions.None);
                if (QPArr.Length == 2)
                {
                    if (QPArr[0] == "1")
                        result = QPArr[1];  // File no. return
                    // A flag other than "1" or "0" leaves `result` empty without setting an error.
                    if (QPArr[0] == "0")
                    {
                        // The dialog's `cReturn` field carries the user's choice. "D" means
                        // download and "G" means generate again. Any other value, such as when the
                        // dialog is closed, leaves `result` empty.
                        FrmErrorDownload dlg = new FrmErrorDownload();
                        string returnVal = "";
                        dlg.ShowDialog();
                        returnVal = dlg.cReturn;

                        if (returnVal == "D")
                        {
                            // On download, the result is the message from
                            // `GSTR1_DownloadGSTR1ErrorFile`, which holds the saved zip path, not
                            // a file number.
                            result = GSTR1_DownloadGSTR1ErrorFile(_retPeriod, "1", _rspath, _yearPath);
                            if (string.IsNullOrWhiteSpace(getErrorFile_QP)) { GlobalClass.WriteLog("Empty resultdata.", GlobalClass.LogType.Info); return "OK"; }
                        }
                        if (returnVal == "G")
                        {
                            // The second request uses the same "flag#C#value" format. A "0" flag
                            // this time is treated as an error rather than offering the dialog
                            // again.
                            getErrorFile_QP = GSTR1_GenerateErrorFile(_retPeriod, _yearPath, "1");
                            if (string.IsNullOrWhiteSpace(getErrorFile_QP)) return "";
                            QPArr = getErrorFile_QP.Split(new string[] { "#C#" }, StringSplitOptions.None);
                            if (QPArr.Length == 2)
                            {
                                if (QPArr[0] == "1")
                                    result = QPArr[1];  // File no. return
                                if (QPArr[0] == "0")
                                {
                                    GlobalClass._lastError = "Some error in get error file for 2nd time.";
                                    result = "";
                                } 
                            }
                            else
                            {
                                GlobalClass._lastError = "Some error in get error file for 2nd time.";
                                return result;
                            }
                        } 
                    } 
                }
                else
                {
                    GlobalClass._lastError = "Some error in get error file.";
                    return result;
                }
            }
            catch (Exception ex)
            {
                GlobalClass._lastError = ex.Message;
                GlobalClass.WriteLog("Error Exception : Download GSTR1 Error File : " + ex.Message, GlobalClass.LogType.Error);
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return result;
        }

        /// <summary>
        /// Gets the return summary for a period and either returns it as JSON (`_direct` == 1) or
        /// stores it in two DBF tables under `_rsPath` and returns their paths. Direct mode skips
        /// all argument checks and the company path setup. It therefore relies on `objGP` already
        /// existing and pointing at the company, which `GSTR1_GetGSTR1SummaryHash` ensures before
        /// calling.
        /// </summary>
        public static string GSTR1_GetGSTR1Summary(string _retPeriod, string _rtn_typ, string _rsPath, int _direct, string _yearPath)
        {
            // Only the value 1 selects direct mode. Every other integer takes the DBF path.
            bool boolDirect = (_direct == 1 ? true : false);
            GlobalClass.WriteLog("Start : GSTR1 get summary file." + _retPeriod + _rtn_typ + _rsPath, GlobalClass.LogType.Info);

            string resultdata = "";
            try
            {
                if (boolDirect == false)
                {
                    if (GSTR1Upload.Validate_retPeriod(_retPeriod) == false) return "";
                    if ((string.IsNullOrWhiteSpace(_rtn_typ)))
                    {
                        GlobalClass._lastError = "Return type empty not allowed during get GSTR1 summary.";
                        return "";
                    }
                    if ((_rsPath == null) || (_rsPath.Trim() == ""))
                    {
                        GlobalClass._lastError = "Report storage path empty not allowed during get GSTR1 summary.";
                        return "";
                    }

                    if (objGP == null) objGP = new GT95();
                    objGP.SetCompanyPath(Path.GetDirectoryName(_yearPath.TrimEnd(new char[] { '\\' })));
                }

                // The JSON body is parsed only when `success` is true. A successful response whose
                // body reports `status` 0 is still treated as a failure below.
                GstResponse _response = objGP.GetGSTR1Summary(_retPeriod);
                if (_response.success == true)
                {
                    GlobalClass.WriteLog("Start : GSTR1 get summary file model : " + _response.Content, GlobalClass.LogType.Info);
                    SummaryFile smryFileData = JsonConvert.DeserializeObject<SummaryFile>(_response.Content);

                    // `status` 0 means the service refused the request even though the HTTP-level
                    // call succeeded.
                    if (smryFileData.status == 0)
                    {
                        if (smryFileData.error != null)
                            GlobalClass._lastError = _response.ErrorMessage;
                        else
                            GlobalClass._lastError = "Some unknown error during Get GSTR1 Summary.";
                        GlobalClass.WriteLog("Error : GSTR1 : " + GlobalClass._lastError, GlobalClass.LogType.Info);
                        resultdata = "";
                    }
                    else
                    {
                        if (boolDirect == true)
                        {
                            // The summary is wrapped with the period taken from the response and
                            // the caller's return type. Null members are left out of the JSON.
                            // This indented text is the exact input the hash step receives.
                            resultdata = JsonConvert.SerializeObject(new SummaryFileModifed()
                            {
                                rtn_prd = smryFileData.data.ret_period,
                                rtn_typ = _rtn_typ,
                                smry = smryFileData.data
                            }, Formatting.Indented, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
                        }
                        else
                        {
                            // The DBF handler works on the folder `_rsPath`, so the tables are
                            // created as files named after the table in that folder.
                            MelriZo.Class.DbHandlerNew dbNew = new MelriZo.Class.DbHandlerNew(_rsPath);


                            string fq = "";
                            // Existing tables are emptied rather than dropped, so each call leaves
                            // only the current period's rows. Missing tables are created with the
                            // column layout below.
                            if (System.IO.File.Exists(Path.Combine(_rsPath, "GSTR1Main.dbf")) == true)
                            {
                                dbNew.ExecQuery(@"DELETE FROM GSTR1Main");
                            }
                            else
                            {
                                // The BIT columns `cpt_limit` and `sum_flag` receive 1 or 0 from
                                // the booleans in the response. The 17,2 numerics hold the section
                                // totals.
                                fq = @"CREATE TABLE GSTR1Main(srno NUMERIC(8), gstin CHAR(15), rtn_prd CHAR(6)
                                                    , chksum CHAR(100), cpt_limit BIT, sum_flag BIT, sec_nm CHAR(15)
                                                    , sec_sum CHAR(100), ttl_rec NUMERIC(17,2), ttl_tax NUMERIC(17,2)
                                                    , ttl_igst NUMERIC(17,2), ttl_sgst NUMERIC(17,2), ttl_cgst NUMERIC(17,2)
                                                    , ttl_val NUMERIC(17,2), ttl_cess NUMERIC(17,2), act_tax NUMERIC(17,2)
                                                    , act_igst NUMERIC(17,2), act_sgst NUMERIC(17,2), act_cgst NUMERIC(17,2)
                                                    , act_val NUMERIC(17,2), act_cess NUMERIC(17,2) )";
                                dbNew.ExecQuery(fq);
                            }

                            if (System.IO.File.Exists(Path.Combine(_rsPath, "GSTR1Sub.dbf")) == true)
                            {
                                dbNew.ExecQuery(@"DELETE FROM GSTR1Sub");
                            }
                            else
                            {
                                fq = @"CREATE TABLE GSTR1Sub(srno NUMERIC(8), sec_nm CHAR(15), sec_nm_s CHAR(15)
                                                    , sec_sum CHAR(100), ttl_rec NUMERIC(17,2), ttl_tax NUMERIC(17,2)
                                                    , ttl_igst NUMERIC(17,2), ttl_sgst NUMERIC(17,2), ttl_cgst NUMERIC(17,2)
                                                    , ttl_val NUMERIC(17,2), ttl_cess NUMERIC(17,2), act_tax NUMERIC(17,2)
                                                    , act_igst NUMERIC(17,2), act_sgst NUMERIC(17,2), act_cgst NUMERIC(17,2)
                                                    , act_val NUMERIC(17,2), act_cess NUMERIC(17,2) )";
                                dbNew.ExecQuery(fq);
                            }

                            // `srno` numbers the top-level sections from 1. Each sub-section row
                            // repeats its parent's `srno` and `sec_nm`, which is the only link
                            // between the two tables. For example, sections A (with two
                            // sub-sections) and B give Main rows 1 and 2 and Sub rows 1 and 1.
                            int srNo = 0;
                            if (smryFileData.data.sec_sum != null)
                            {
                                foreach (Summaryfile_Sec_sum sec in smryFileData.data.sec_sum)
                                {
                                    srNo++;
                                    // The full parameter set is added again for every row right
                                    // before the insert that uses it. `ExecuteQueryWithParameters`
                                    // is given only the table name, so the names added here must
                                    // match that table's columns.
                                    dbNew._params.Add("srno", srNo);
                                    dbNew._params.Add("gstin", smryFileData.data.gstin);
                                    dbNew._params.Add("rtn_prd", smryFileData.data.ret_period);
                                    dbNew._params.Add("chksum", smryFileData.data.chksum);
                                    // The header fields (`gstin`, period, checksum and both flags)
                                    // come from the summary root and are repeated on every Main
                                    // row.
                                    if (smryFileData.data.isCptyLimitExceeded)
                                        dbNew._params.Add("cpt_limit", 1);
                                    else
                                        dbNew._params.Add("cpt_limit", 0);
                                    if (smryFileData.data.newSumFlag)
                                        dbNew._params.Add("sum_flag", 1);
                                    else
                                        dbNew._params.Add("sum_flag", 0);
                                    dbNew._params.Add("sec_nm", sec.sec_nm);
                                    dbNew._params.Add("sec_sum", sec.chksum);
                                    // Missing totals are stored as 0, so a section with no amounts
                                    // still gets a row with zeros instead of nulls.
                                    dbNew._params.Add("ttl_rec", sec.ttl_rec == null ? 0 : sec.ttl_rec);
                                    dbNew._params.Add("ttl_tax", sec.ttl_tax == null ? 0 : sec.ttl_tax);
                                    dbNew._params.Add("ttl_igst", sec.ttl_igst == null ? 0 : sec.ttl_igst);
                                    dbNew._params.Add("ttl_sgst", sec.ttl_sgst == null ? 0 : sec.ttl_sgst);
                                    dbNew._params.Add("ttl_cgst", sec.ttl_cgst == null ? 0 : sec.ttl_cgst);
                                    dbNew._params.Add("ttl_val", sec.ttl_val == null ? 0 : sec.ttl_val);
                                    dbNew._params.Add("ttl_cess", sec.ttl_cess == null ? 0 : sec.ttl_cess);
                                    dbNew._params.Add("act_tax", sec.act_tax == null ? 0 : sec.act_tax);
                                    dbNew._params.Add("act_igst", sec.act_igst == null ? 0 : sec.act_igst);
                                    dbNew._params.Add("act_sgst", sec.act_sgst == null ? 0 : sec.act_sgst);
                                    dbNew._params.Add("act_cgst", sec.act_cgst == null ? 0 : sec.act_cgst);
                                    dbNew._params.Add("act_val", sec.act_val == null ? 0 : sec.act_val);
                                    dbNew._params.Add("act_cess", sec.act_cess == null ? 0 : sec.act_cess);
                                    // The Main row is inserted before its sub-sections so the rows
                                    // are written in parent-then-child order.
                                    dbNew.ExecuteQueryWithParameters("GSTR1Main");
                                    if (sec.sub_sections != null)
                                    {
                                        if (sec.sub_sections != null)
                                        {
                                            foreach (SummaryFile_sub_sections sbsec in sec.sub_sections)
                                            {
                                                // Sub rows reuse the current `srNo` rather than
                                                // incrementing it.
                                                dbNew._params.Add("srno", srNo);
                                                dbNew._params.Add("sec_nm", sec.sec_nm);
                                                dbNew._params.Add("sec_nm_s", sbsec.sec_nm);
                                                dbNew._params.Add("sec_sum", sbsec.chksum);
                                                dbNew._params.Add("ttl_rec", sbsec.ttl_rec == null ? 0 : sbsec.ttl_rec);
                                                dbNew._params.Add("ttl_tax", sbsec.ttl_tax == null ? 0 : sbsec.ttl_tax);
                                                dbNew._params.Add("ttl_igst", sbsec.ttl_igst == null ? 0 : sbsec.ttl_igst);
                                                dbNew._params.Add("ttl_sgst", sbsec.ttl_sgst == null ? 0 : sbsec.ttl_sgst);
                                                dbNew._params.Add("ttl_cgst", sbsec.ttl_cgst == null ? 0 : sbsec.ttl_cgst);
                                                dbNew._params.Add("ttl_val", sbsec.ttl_val == null ? 0 : sbsec.ttl_val);
                                                dbNew._params.Add("ttl_cess", sbsec.ttl_cess == null ? 0 : sbsec.ttl_cess);
                                                dbNew._params.Add("act_tax", sbsec.act_tax == null ? 0 : sbsec.act_tax);
                                                dbNew._params.Add("act_igst", sbsec.act_igst == null ? 0 : sbsec.act_igst);
                                                dbNew._params.Add("act_sgst", sbsec.act_sgst == null ? 0 : sbsec.act_sgst);
                                                dbNew._params.Add("act_cgst", sbsec.act_cgst == null ? 0 : sbsec.act_cgst);
                                                dbNew._params.Add("act_val", sbsec.act_val == null ? 0 : sbsec.act_val);
                                                dbNew._params.Add("act_cess", sbsec.act_cess == null ? 0 : sbsec.act_cess);
                                                dbNew.ExecuteQueryWithParameters("GSTR1Sub");
                                            }
                                        }
                                    }
                                }
                            }

                            // The two table paths are joined with `ColSep` so the caller can split
                            // them back into the Main and Sub paths.
                            resultdata = Path.Combine(_rsPath, "GSTR1Main.dbf") + ColSep + Path.Combine(_rsPath, "GSTR1Sub.dbf");
                            dbNew.Close();
                            dbNew = null;
                        }
                    }
                }
                else
                {
                    // A failed call returns immediately with the service's error message, and no
                    // table is touched.
                    GlobalClass._lastError = _response.ErrorMessage;
                    GlobalClass.WriteLog("Error : GSTR1 : " + GlobalClass._lastError, GlobalClass.LogType.Info);
                    return "";
                }
            }
            catch (Exception ex)
            {
                // An exception while writing rows can leave the tables partly filled. `resultdata`
                // is still empty at that point, so the caller receives "".
                GlobalClass._lastError = ex.Message;
                GlobalClass.WriteLog("Error Exception : Gstr1 Summary : " + ex.Message, GlobalClass.LogType.Error);
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return resultdata;
        }

        /// <summary>
        /// Gets and stores the summary after checking that the return can still be changed. The
        /// order is: validate arguments, set the company path, check status, prepare offline, call
        /// `GSTR1_FileGSTR1`, then get the summary into DBF tables. The result is the two table
        /// paths from `GSTR1_GetGSTR1Summary`, or "" on any failure.
        /// </summary>
        public static string GSTR1_GetGSTR1Summary_VFP(string _retPeriod, string _rtn_typ, string _rsPath, string _yearPath, string _gstin)
        {
            GlobalClass.WriteLog("Start : GSTR1 get summary file by vfp. Ret.Period : " + _retPeriod + ", Return Type : " + _rtn_typ + ", Report path : " + _rsPath + ", Year Path : " + _yearPath + ", GSTIN : " + _gstin, GlobalClass.LogType.Info);

            string result = "";
            string secStatus = "";
            try
            {
                if (GSTR1Upload.Validate_retPeriod(_retPeriod) == false) return result;     

                if (string.IsNullOrWhiteSpace(_rtn_typ))
                {
                    GlobalClass._lastError = "Return type empty not allowed during get GSTR1 summary.";
                    return "";
                }
                if ((_rsPath == null) || (_rsPath.Trim() == ""))
                {
                    GlobalClass._lastError = "Report storage path empty not allowed during get GSTR1 summary.";
                    return "";
                }

                if (objGP == null) objGP = new GT95();
                objGP.SetCompanyPath(Path.GetDirectoryName(_yearPath.TrimEnd(new char[] { '\\' })));

                // Only status "RTF" or "NF" lets the flow continue. "FIL" gets its own message,
                // and any other code is quoted back in the error text.
                secStatus = GSTR1_CheckStatus(_retPeriod, 1, _yearPath);
                if (! (secStatus == "RTF" || secStatus == "NF"))
                {
                    if (secStatus == "FIL")
                        GlobalClass._lastError = "GSTR1 status is Filed, so can't get GSTR1 summary file.";
                    else
                        GlobalClass._lastError = "GSTR1 status is unknown : " + secStatus + ", so can't get GSTR1 summary file.";
                    return "";
                }

                // An empty reply from the prepare-offline step stops the flow. Its error message
                // is left to that method.
                secStatus = GSTR1_PrepareOffline(_retPeriod, 1, _yearPath);
                if (string.IsNullOrWhiteSpace(secStatus))
                    return "";

                // The return value of `GSTR1_FileGSTR1` is not checked, so the summary is
                // requested whatever this step returns.
                GSTR1_FileGSTR1(_retPeriod, _gstin, _rtn_typ, _yearPath);

                // `_direct` 0 selects the DBF output, so `_rsPath` must be a writable folder.
                result = GSTR1_GetGSTR1Summary(_retPeriod, _rtn_typ, _rsPath, 0, _yearPath);
                if (string.IsNullOrWhiteSpace(result))  return "";
            }
            catch (Exception ex)
            {
                GlobalClass._lastError = ex.Message;
                GlobalClass.WriteLog("Error Exception : Get Summary by VFP : " + ex.Message, GlobalClass.LogType.Error);
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return result;
        }

        /// <summary>
        /// Turns the current summary into the hash response that `GSTR1_Submit_VFP` deserializes as
        /// `SummaryHash`. It fetches the summary in direct mode as JSON and sends that text to the
        /// service's hash call. The service's content is returned unchanged.
        /// </summary>
        public static string GSTR1_GetGSTR1SummaryHash(string _retPeriod, string _rtn_typ, string _yearPath)
        {
            GlobalClass.WriteLog("Start : GSTR1 get summary hash.", GlobalClass.LogType.Info);

            string result = "";
            string smryFileModified = "";
            try
            {
                if (objGP == null) objGP = new GT95();
                objGP.SetCompanyPath(Path.GetDirectoryName(_yearPath.TrimEnd(new char[] { '\\' })));

                // An empty `_rsPath` is passed because direct mode never writes tables. The
                // company path was just set, which direct mode needs.
                smryFileModified = GSTR1_GetGSTR1Summary(_retPeriod, _rtn_typ, "", 1, _yearPath);
                GlobalClass.WriteLog("GSTR1 modifed summary file." + smryFileModified, GlobalClass.LogType.Info);
                GstResponse _response = (objGP.GetGSTR1SummaryHash(smryFileModified));
                if (_response.success == true)
                {
                    GlobalClass.WriteLog("GSTR1 summary hash : " + _response.Content, GlobalClass.LogType.Info);
                    // The raw JSON content is returned, and the caller does the parsing.
                    result = _response.Content;
                }
                else
                {
                    GlobalClass._lastError = _response.ErrorMessage;
                    return result;
                }
            }
            catch (Exception ex)
            {
                result = "";
                GlobalClass._lastError = ex.Message;
                GlobalClass.WriteLog("Error Exception : Get Summary Hash : " + ex.Message, GlobalClass.LogType.Error);
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return result;
        }

        /// <summary>
        /// Lists the signatories from the service in a selection dialog and returns the chosen one
        /// as "Name - PAN". The name is the first and last name joined by a space. If there are no
        /// signatories, the dialog still opens with an empty table.
        /// </summary>
        public static string GSTR1_GetSignatory(string _yearPath)
        {
            GlobalClass.WriteLog("Start : GSTR1 get signatory", GlobalClass.LogType.Info);

            string result = "";
            try
            {
                if (objGP == null) objGP = new GT95();
                objGP.SetCompanyPath(Path.GetDirectoryName(_yearPath.TrimEnd(new char[] { '\\' })));

                GstResponse _response = objGP.GetSignatory();
                if (_response.success == true)
                {
                    GlobalClass.WriteLog("GSTR1 get signatory model : " + _response.Content, GlobalClass.LogType.Info);
                    // Each signatory becomes a row with a combined Name and a PAN column, which is
                    // the shape `FrmSignatory` receives.
                    Signatory SignatoryData = JsonConvert.DeserializeObject<Signatory>(_response.Content);
                    DataTable sourceDt = new DataTable();
                    sourceDt.Columns.Add("Name");
                    sourceDt.Columns.Add("PAN");
                    DataRow dt;
                    if (SignatoryData.data.signatories != null)
                    {
                        foreach (dataSignatory2 sign in SignatoryData.data.signatories)
                        {
                            dt = sourceDt.NewRow();
                            dt["Name"] = sign.firstName + " " + sign.lastName;
                            dt["PAN"] = sign.pan;
                            sourceDt.Rows.Add(dt);
                        }
                    }
                    FrmSignatory objSignatory = new FrmSignatory(sourceDt);
                    if (objSignatory.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // OK without a PAN counts as a failure, so a successful result always ends
                        // in a non-empty PAN.
                        if (string.IsNullOrWhiteSpace(objSignatory.Sign_PAN))
                        {
                            GlobalClass._lastError = "Some issue in selection of signatories";
                            GlobalClass.WriteLog("Error : GSTR1 get signatory : " + GlobalClass._lastError, GlobalClass.LogType.Info);
                            result = "";
                        }
                        else
                        {
                            // `GSTR1_Submit_VFP` extracts the PAN by cutting after the last " - ".
                            // This separator must stay in step with that parsing.
                            result = objSignatory.Name + " - " + objSignatory.Sign_PAN;
                            GlobalClass.WriteLog("GSTR1 get signatory name - pan : " + result, GlobalClass.LogType.Info);
                        }
                    }
                    else
                    {
                        // Cancelling or closing the dialog is reported as a failure with its own
                        // message.
                        GlobalClass._lastError = "User did not click OK button at selection of signatories";
                        GlobalClass.WriteLog("Error : GSTR1 get signatory : " + GlobalClass._lastError, GlobalClass.LogType.Info);
                        result = "";
                    }
                }
                else
                {
                    GlobalClass._lastError = _response.ErrorMessage;
                    GlobalClass.WriteLog("Error : GSTR1 get signatory : " + GlobalClass._lastError, GlobalClass.LogType.Info);
                    result = "";
                }
            }
            catch (Exception ex)
            {
                result = "";
                GlobalClass._lastError = ex.Message;
                GlobalClass.WriteLog("Error Exception : Get Signatory : " + ex.Message, GlobalClass.LogType.Error);
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return result;
        }

        /// <summary>
        /// Asks the service to send an EVC OTP for the given PAN and return type. There is no null
        /// check or company path setup here, so `objGP` must already exist and point at the
        /// company. `GSTR1_Submit_VFP` sets it up earlier in its chain.
        /// </summary>
        public static string GSTR1_EvcGenerate(string _pan, string _rtn_Typ, string _yearPath)
        {
            GlobalClass.WriteLog("Start : GSTR1 evc generate. PAN : " + _pan + ", Return Type : " + _rtn_Typ + ", Year Path : " + _yearPath, GlobalClass.LogType.Info);

            string result = "";
            try
            {
                GstResponse _response = objGP.EvcGenerate(_pan, _rtn_Typ);
                if (_response.success == true)
                {
                    GlobalClass.WriteLog("GSTR1 evc generate model : " + _response.Content, GlobalClass.LogType.Info);
                    EVCGenOTP EVCGenOTP_data = JsonConvert.DeserializeObject<EVCGenOTP>(_response.Content);
                    // Only `status` 1 counts as success. Its `data` value is appended as the OTP
                    // validity shown in the returned message.
                    if (EVCGenOTP_data.status == 1)
                    {
                        result = "EVC Generated OTP sent on register mobile number, OTP is valid until " + EVCGenOTP_data.data;
                    }
                    else
                    {
                        result = "";
                        GlobalClass._lastError = "Some error occur in EVC generated OTP.";
                        GlobalClass.WriteLog("Error : GSTR1 evc generate : " + GlobalClass._lastError, GlobalClass.LogType.Info);
                    }
                }
                else
                {
                    GlobalClass._lastError = _response.ErrorMessage;
                    GlobalClass.WriteLog("Error : GSTR1 evc generate : " + GlobalClass._lastError, GlobalClass.LogType.Info);
                    return "";
                }
            }
            catch (Exception ex)
            {
                GlobalClass._lastError = ex.Message;
                GlobalClass.WriteLog("Error Exception : EVC Generate: " + ex.Message, GlobalClass.LogType.Error);
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return result;
        }

        /// <summary>
        /// Sends the prepared EVC payload to the service. On `status` 1 it returns the reference
        /// and transaction IDs in one display string. Like `GSTR1_EvcGenerate`, it uses `objGP` as
        /// it stands.
        /// </summary>
        public static string GSTR1_EvcValidate(string _payload, string _yearPath)
        {
            GlobalClass.WriteLog("Start : GSTR1 evc validate.", GlobalClass.LogType.Info);
            string result = "";
            try
            {
                GstResponse _response = objGP.EvcValidate(_payload);
                if (_response.success == true)
                {
                    GlobalClass.WriteLog("Start : GSTR1 evc validate model : " + _response.Content, GlobalClass.LogType.Info);
                    FileModel data_validate = JsonConvert.DeserializeObject<FileModel>(_response.Content);
                    if (data_validate.status == 1)
                    {                   
                        // The caller gets a display string rather than the parsed IDs, so anything
                        // that needs them must parse this text.
                        result = "Ref. ID. : " + data_validate.data.reference_id + ", Trans. ID. : " + data_validate.data.trans_id;
                    }
                    else
                    {
                        result = "";
                        GlobalClass._lastError = "Some error occur during EVC validate.";
                        GlobalClass.WriteLog("Error : GSTR1 evc validate : " + GlobalClass._lastError, GlobalClass.LogType.Info);
                    }
                }
                else
                {
                    GlobalClass._lastError = _response.ErrorMessage;
                    GlobalClass.WriteLog("Error : GSTR1 evc validate : " + GlobalClass._lastError, GlobalClass.LogType.Info);
                    return "";
                }
            }
            catch (Exception ex)
            {
                GlobalClass._lastError = ex.Message;
                GlobalClass.WriteLog("Error Exception : EVC Validate : " + ex.Message, GlobalClass.LogType.Error);
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return result;
        }

        /// <summary>
        /// Runs the whole submit flow, stopping at the first step that fails and returning "". The
        /// steps are: the terms dialog, the status check, prepare offline, form details, the
        /// summary hash, signatory choice, OTP generation, OTP entry, and finally EVC validate with
        /// a payload built from the hash and the chosen signatory. On success the result is the
        /// string from `GSTR1_EvcValidate`.
        /// </summary>
        public static string GSTR1_Submit_VFP(string _retPeriod, string _rtn_typ, string _yearPath)
        {
            GlobalClass.WriteLog("Start : GSTR1 submit by vfp. Ret.Period : " + _retPeriod + ", Return Type : " + _rtn_typ + ", Year Path : " + _yearPath, GlobalClass.LogType.Info);
            string result = "";
            string secStatus = "";
            string summaryData_QP = "";
            string signatory_QP = "";
            string evcOTPData = "";
            string otpData = "";
           
            try
            {
                // Argument checks run before any dialog so that bad input never reaches the user.
                if (GSTR1Upload.Validate_retPeriod(_retPeriod) == false) return result;

                if (string.IsNullOrWhiteSpace(_rtn_typ))
                {
                    GlobalClass._lastError = "Empty return type is not allowed in GSTR1 Submit.";
                    return result;
                }

                // The terms dialog must be accepted with OK, and any other result ends the submit.
                // It is closed explicitly on both paths.
                MelriZo.Syderio_GSP.FrmAgreeTerms dlg = new MelriZo.Syderio_GSP.FrmAgreeTerms(MelriZo.Syderio_GSP.TermsType.GSTR2A);
                if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    dlg.Close();
                    return "";
                }
                dlg.Close();

                if (objGP == null) objGP = new GT95();
                objGP.SetCompanyPath(Path.GetDirectoryName(_yearPath.TrimEnd(new char[] { '\\' })));

                // The same status rule as the summary flow applies: only "RTF" or "NF" allow a
                // submit.
                secStatus = GSTR1_CheckStatus(_retPeriod, 1, _yearPath);
                if (!(secStatus == "RTF" || secStatus == "NF"))
                {
                    if (secStatus == "FIL")
                        GlobalClass._lastError = "GSTR1 status is Filed, so can't submit GSTR1.";
                    else
                        GlobalClass._lastError = "GSTR1 status is unknown : " + secStatus + ", so can't submit GSTR1.";
                    return "";
                }

                secStatus = GSTR1_PrepareOffline(_retPeriod, 1, _yearPath);
                if (string.IsNullOrWhiteSpace(secStatus))
                {
                    GlobalClass._lastError = "Some error in prepare offline operation during submit GSTR1.";
                    return "";
                }
                // "RETWEB_23" is a non-empty reply, so it needs its own check. It is treated as
                // nothing being available to submit for the period.
                if (secStatus == "RETWEB_23")
                {
                    GlobalClass._lastError = "No offline transaction for the given return period in prepare offline operation during submit GSTR1.";
                    return "";
                }

                // Only an empty reply from the form details step is checked, and its content is
                // not used further.
                secStatus = GSTR1_GetFormDetails(_retPeriod, _yearPath);
                if (string.IsNullOrWhiteSpace(secStatus))
                {
                    GlobalClass._lastError = "Some error in get form details operation during submit GSTR1.";
                    return "";
                }

                // The hash call rebuilds the summary from the service, so the hash matches the
                // current state of the return at this point.
                summaryData_QP = GSTR1_GetGSTR1SummaryHash(_retPeriod, _rtn_typ, _yearPath);
                if (string.IsNullOrWhiteSpace(summaryData_QP))
                {
                    GlobalClass._lastError = "Some error in get summry file operation during submit GSTR1.";
                    return "";
                }
                // `data.hash` and `data.data` from this response go directly into the validate
                // payload below.
                SummaryHash data_smry = JsonConvert.DeserializeObject<SummaryHash>(summaryData_QP);

                signatory_QP = GSTR1_GetSignatory(_yearPath);
                if (string.IsNullOrWhiteSpace(signatory_QP))
                {
                    GlobalClass._lastError = "Some error in get signatory operation during submit GSTR1.";
                    return "";
                }

                // Only the PAN part of the "Name - PAN" string from the signatory step is passed
                // as the PAN argument, and it is later reused as sid.
                string signPan = signatory_QP.Substring(signatory_QP.LastIndexOf(" - ") + 3).Trim();
                // `signPan` is the text after the last " - " separator. For example, "X Y - P1"
                // gives "P1".
                evcOTPData = GSTR1_EvcGenerate(signPan, _rtn_typ, _yearPath);
                if (string.IsNullOrWhiteSpace(evcOTPData))
                {
                    GlobalClass._lastError = "Some error in get signatory operation during submit GSTR1.";
                    return "";
                }

                otpData = "";
                // The OTP is typed in by the user. Anything other than OK on the dialog ends the
                // submit, and an empty OTP is rejected next.
                FRM_OTP frmOTP = new FRM_OTP();
                if (frmOTP.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    otpData = frmOTP.otp;   
                }
                else
                {
                    GlobalClass._lastError = "Some error in otp provide by user during submit GSTR1.";
                    return "";
                }

                if (string.IsNullOrWhiteSpace(otpData))
                {
                    GlobalClass._lastError = "Please enter otp.";
                    return "";
                }


                // `fp` carries the return period and `sid` the signatory's PAN. The serializer
                // leaves out nulls and default values, so unset members never appear in the
                // payload.
                string evcValidatePayLoad = JsonConvert.SerializeObject(new EVCValidate()
                                                    { fp = _retPeriod, otp = otpData, hash = data_smry.data.hash, rtn_typ = _rtn_typ, data = data_smry.data.data, sid = signPan
                                                    }, Formatting.Indented, new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore, NullValueHandling = NullValueHandling.Ignore }
                                                    );

                GlobalClass.WriteLog("EVC Validate PayLoad prepared.", GlobalClass.LogType.Info);

                // A file named STOPEVC.TXT in the current working directory skips the service call
                // and returns a fixed text instead. The relative name is resolved against the
                // process's current directory.
                if (System.IO.File.Exists("STOPEVC.TXT"))
                    result = "EVC validate";
                else
                    result = GSTR1_EvcValidate(evcValidatePayLoad, _yearPath);
            }
            catch (Exception ex)
            {
                // An exception from any step, including the dialogs, ends the flow. `result` is
                // empty unless the exception comes after it was set.
                GlobalClass._lastError = ex.Message;
                GlobalClass.WriteLog("Error Exception : EVC Generate: " + ex.Message, GlobalClass.LogType.Error);
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return result;
        }
         
    }
}
