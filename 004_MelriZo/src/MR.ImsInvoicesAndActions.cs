/*
 * Fetches, stores and updates records in the GST Invoice Management System (IMS) by calling the
 * shared GT95 component or, when IMSOFFLINE.TXT exists in the working directory, by reading canned
 * JSON replies from text files. IMS_getInvoices reads per-section counts from ImsCount.dbf and
 * calls IMS_getInvoices_SectionWise for each section that has records, so that all of them land in
 * one ImsSection.dbf table. IMS_SaveAction and IMS_Reset both go through IMS_Action, which builds
 * a JSON payload from IMS_B2B.dbf, submits it, and then calls IMS_GetSavedActionStatus with the
 * returned reference id. Every method returns an empty string on failure and leaves the reason in
 * GlobalClass._lastError.
 */
using BelneBex;
using AxMRDLLGT95;
using MelriZo.Class;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using MelriZo.GP;
using MelriZo.Syderio_GSP;
using Newtonsoft.Json;
using System.Data.OleDb;
using System.Windows.Forms;
using static MelriZo.GP.GSTR1Upload;


namespace MelriZo
{
    public partial class MR
    {
        #region IMS

        /// <summary>
        /// Builds ImsSection.dbf for every section that has records and returns the last non-empty
        /// status text, or an empty string with GlobalClass._lastError set. The three path and
        /// GSTIN checks must pass before anything is fetched.
        /// </summary>
        public static String IMS_getInvoices(String _gstin, String _yearPath, String _rsPath)
        {
            String lRetVal = "";

            const string MethodName = "IMS get invoices";

            GlobalClass.WriteLog("Start : " + MethodName + " : GSTIN : " + _gstin + ", RS Path : " + _rsPath, GlobalClass.LogType.Info);
            //RESPONSE        ImsCount.DBF,Imssection.DBF

            if (String.IsNullOrWhiteSpace(_gstin))
            {
                GlobalClass._lastError = "Empty GSTIN not allowed during " + MethodName;
                return lRetVal;
            }
            if (String.IsNullOrWhiteSpace(_yearPath))
            {
                GlobalClass._lastError = "Year path empty not allowed during " + MethodName;
                return lRetVal;
            }
            if (String.IsNullOrWhiteSpace(_rsPath))
            {
                GlobalClass._lastError = "Report storage path empty not allowed during " + MethodName;
                return lRetVal;
            }

            // IMS_getCount must produce ImsCount.dbf in _rsPath before the loop below can read it.
            // If it returns an empty string, that failure is passed straight back. Otherwise its
            // text becomes the result whenever no section has a positive count.
            lRetVal = IMS_getCount(_gstin, _yearPath, _rsPath);
            if (String.IsNullOrWhiteSpace(lRetVal))
            {
                return lRetVal;
            }


            DataTable _dt;
            // The counts are read back from the DBF that IMS_getCount just wrote, not from its
            // return value.
            DbHandler objDbHandler = new DbHandler(_rsPath);
            if (objDbHandler.isConnected)
            {
                _dt = objDbHandler.LoadDBFInDataTable("ImsCount", "");
                if (_dt != null && _dt.Rows.Count > 0) { _dt.TableName = "ImsCount"; }
                else
                {
                    GlobalClass._lastError = "No data found in ImsCount" + MethodName;
                    return lRetVal;
                }
            }
            else
            {
                GlobalClass._lastError = "VFPOLEDB Connection Problem!";
                return lRetVal;
            }


            // Only the first section that is fetched may delete and recreate ImsSection.dbf. Each
            // later section appends to that table, so three sections with records give one table
            // holding all three.
            bool deleteFile = true;
            foreach (DataRow lRow in _dt.Rows)
            {
                // A section is fetched when any of its four status counts is above zero. A row
                // with noaction 0, reject 0, pending 3 and accept 0 is fetched, while an all-zero
                // row is skipped.
                if (Convert.ToDecimal(lRow["noaction"]) > 0 || Convert.ToDecimal(lRow["reject"]) > 0 ||
                    Convert.ToDecimal(lRow["pending"]) > 0 || Convert.ToDecimal(lRow["accept"]) > 0)
                {
                    // Section names are trimmed and upper-cased here because the section-wise
                    // method compares them exactly against B2B, B2BCN and the other names in its
                    // switches.
                    lRetVal = IMS_getInvoices_SectionWise(_gstin, _yearPath, _rsPath, Convert.ToString(lRow["sec_nm"]).Trim().ToUpper(), deleteFile);
                    if (String.IsNullOrWhiteSpace(lRetVal))
                    {
                        // The first failed section stops the loop. Sections already written stay
                        // in the table, and the empty result tells the caller to read
                        // GlobalClass._lastError.
                        break;
                    }
                    deleteFile = false;
                }
            }

            // The connection opened for reading ImsCount is closed only on this path, after all
            // section fetches have finished.
            objDbHandler.conManager.Close();

            return lRetVal;
        }

        /// <summary>
        /// Fetches one section's records, writes them as rows of ImsSection.dbf in _rsPath and
        /// returns the file location, or an empty string on failure. lDelFile decides whether an
        /// existing table is replaced or appended to.
        /// </summary>
        public static String IMS_getInvoices_SectionWise(String _gstin, String _yearPath, String _rsPath, string _section, bool lDelFile)
        {
            String lRetVal = "";
            const string MethodName = " IMS get invoices section wise";

            string lSectionName = "";
            // The fetch call takes the short section code, so B2BCN becomes CN and B2BDNA becomes
            // DNA. The unmapped name in _section is still what goes into sec_nm and what the
            // insert switch below tests.
            switch (_section)
            {
                case "B2BCN":
                    lSectionName = "CN"; break;
                case "B2BCNA":
                    lSectionName = "CNA"; break;
                case "B2BDN":
                    lSectionName = "DN"; break;
                case "B2BDNA":
                    lSectionName = "DNA"; break;
                default:
                    lSectionName = _section; break;
            }

            GlobalClass.WriteLog("Start : " + MethodName + " of section : " + _section + "/" + lSectionName + ", : GSTIN : " + _gstin + ", RS Path : " + _rsPath, GlobalClass.LogType.Info);

            try
            {
                // This check runs after the switch and the log line. A null or blank section has
                // already passed through the default branch unchanged by then.
                if (String.IsNullOrWhiteSpace(_section))
                {
                    GlobalClass._lastError = "Section name empty not allowed" + MethodName;
                    return lRetVal;
                }

                // objGP is a static instance shared by all IMS methods and is created only on
                // first use. Each method calls SetCompanyPath itself because an earlier call may
                // have pointed the instance at another company.
                if (objGP == null)
                {
                    objGP = new AxMRDLLGT95.GT95();
                }
                // The company path is the parent of the year folder, with any trailing backslash
                // removed first so GetDirectoryName goes up one level. For example,
                // C:\Data\Co1\Y1\ becomes C:\Data\Co1\Y1 and then C:\Data\Co1.
                objGP.SetCompanyPath(Path.GetDirectoryName(_yearPath.TrimEnd(new char[] { '\\' })));
                bool lOffline = false;
                // The marker file is checked with a relative path, so offline mode depends on the
                // process working directory and not on _rsPath.
                if (File.Exists("IMSOFFLINE.TXT"))
                {
                    lOffline = true;
                }
                else
                {
                    lOffline = false;
                }

                var lGSTResponse = new GstResponse();
                if (lOffline)
                {
                    if (!File.Exists("IMS_GetInvoices.TXT"))
                    {
                        GlobalClass._lastError = "IMS_GetInvoices file not available during  " + MethodName;
                        return lRetVal;
                    }

                    // Every leading and trailing double quote is stripped, so a JSON reply saved
                    // as one quoted string still deserializes. The canned reply is then treated as
                    // a successful call.
                    lGSTResponse.Content = File.ReadAllText("IMS_GetInvoices.TXT").TrimStart(new char[] { '"' }).TrimEnd(new char[] { '"' });
                    lGSTResponse.success = true;
                }
                else
                {
                    // Only the short section code is sent, together with the GSTIN. The reply's
                    // Content is expected to be JSON in the IMS_GetInvoices shape.
                    lGSTResponse = objGP.GetInvoices(_gstin, lSectionName);
                }
                if (lGSTResponse.success)
                {
                    GlobalClass.WriteLog("IMS Invoices model : " + lGSTResponse.Content, GlobalClass.LogType.Info);
                    IMS_GetInvoices _ims1 = JsonConvert.DeserializeObject<IMS_GetInvoices>(lGSTResponse.Content);
                    // A reply status of 1 is the only value that leads to writing rows. Any other
                    // status is logged and gives an empty result.
                    if (_ims1.status == 1)
                    {
                        DbHandlerNew objDbHandler = new DbHandlerNew(_rsPath);
                        String lQuery = "";
                        bool deleteFnCreate = false;
                        // There are three outcomes: the table exists and lDelFile is true, so it
                        // is deleted and recreated; the table exists and lDelFile is false, so
                        // rows are appended; the table is missing, so it is created whatever
                        // lDelFile says.
                        if (File.Exists(Path.Combine(_rsPath, "ImsSection.dbf")))
                        {
                            if (lDelFile)
                            {
                                File.Delete(Path.Combine(_rsPath, "ImsSection.dbf"));
                                deleteFnCreate = true;
                            }
                        }
                        else { deleteFnCreate = true; }
                        if (deleteFnCreate)
                        {
                            // This one layout holds invoices and notes alike, with note numbers
                            // and dates stored in inum and idt. sec_nm tells them apart, and
                            // IMS_Action later reads the same column names back from IMS_B2B.dbf.
                            lQuery = @"CREATE TABLE ImsSection(SRNO NUMERIC(8), gstin CHAR(60), sec_nm CHAR(15), stin char(15), tradenm CHAR(60),
                                            actblock CHAR(1), rtnprd CHAR(6), srcform CHAR(2), inum CHAR(25), idt CHAR(10), inv_typ CHAR(1), pos CHAR(2), 
                                            SRCSTAT CHAR(10) , val NUMERIC(17,2), txval NUMERIC(17,2), iamt NUMERIC(17,2),camt NUMERIC(17,2),
                                            samt NUMERIC(17,2),cess NUMERIC(17,2), ACT CHAR(1) , hash CHAR(100), act_prev CHAR(1) )";
                            objDbHandler.ExecQuery(lQuery);
                        }

                        // Only B2B, B2BCN and B2BDN insert rows. For any other section the table
                        // is still created or kept, and the ready message is still returned.
                        switch (_section)
                        {
                            case "B2B":
                                if (_ims1.data != null && _ims1.data.b2b != null)
                                {
                                    // SRNO starts again at 1 on each call, so it numbers rows only
                                    // within one section. Appended sections repeat the same serial
                                    // numbers.
                                    int _lSRNO = 0;
                                    foreach (var _trans in _ims1.data.b2b)
                                    {
                                        _lSRNO += 1;
                                        // The parameter names match the ImsSection columns one for
                                        // one, and each record's full set is added before the
                                        // insert for that row.
                                        objDbHandler._params.Add("SRNO", _lSRNO);
                                        objDbHandler._params.Add("gstin", _gstin);
                                        objDbHandler._params.Add("sec_nm", _section);
                                        objDbHandler._params.Add("stin", _trans.stin);
                                        objDbHandler._params.Add("tradenm", _trans.tradenm);
                                        // The reply's ispendactblocked value goes into the
                                        // one-character actblock column.
                                        objDbHandler._params.Add("actblock", _trans.ispendactblocked);
                                        objDbHandler._params.Add("rtnprd", _trans.rtnprd);
                                        objDbHandler._params.Add("srcform", _trans.srcform);
                                        objDbHandler._params.Add("inum", _trans.inum);
                                        objDbHandler._params.Add("idt", _trans.idt);
                                        objDbHandler._params.Add("inv_typ", _trans.inv_typ);
                                        objDbHandler._params.Add("pos", _trans.pos);
                                        objDbHandler._params.Add("SRCSTAT", _trans.srcfilstatus);
                                        objDbHandler._params.Add("val", _trans.val);
                                        objDbHandler._params.Add("txval", _trans.txval);
                                        objDbHandler._params.Add("iamt", _trans.iamt);
                                        objDbHandler._params.Add("camt", _trans.camt);
                                        objDbHandler._params.Add("samt", _trans.samt);
                                        objDbHandler._params.Add("cess", _trans.cess);
                                        objDbHandler._params.Add("ACT", _trans.action);
                                        objDbHandler._params.Add("hash", _trans.hash);
                                        // act_prev starts as a copy of the fetched action. After
                                        // the user edits ACT, IMS_Action sends act as the new
                                        // action and act_prev as prev_status.
                                        objDbHandler._params.Add("act_prev", _trans.action);
                                        objDbHandler.ExecuteQueryWithParameters("ImsSection");
                                    }
                                }
                                break;
                            case "B2BCN":
                                if (_ims1.data != null && _ims1.data.b2bcn != null)
                                {
                                    int _lSRNO = 0;
                                    foreach (var _trans in _ims1.data.b2bcn)
                                    {
                                        _lSRNO += 1;
                                        objDbHandler._params.Add("SRNO", _lSRNO);
                                        objDbHandler._params.Add("gstin", _gstin);
                                        objDbHandler._params.Add("sec_nm", _section);
                                        objDbHandler._params.Add("stin", _trans.stin);
                                        objDbHandler._params.Add("tradenm", _trans.tradenm);
                                        objDbHandler._params.Add("actblock", _trans.ispendactblocked);
                                        objDbHandler._params.Add("rtnprd", _trans.rtnprd);
                                        objDbHandler._params.Add("srcform", _trans.srcform);
                                        // Credit notes carry nt_num and nt_dt instead of inum and
                                        // idt, and these go into the shared inum and idt columns.
                                        // IMS_Action moves them back into note fields by section.
                                        objDbHandler._params.Add("inum", _trans.nt_num);
                                        objDbHandler._params.Add("idt", _trans.nt_dt);
                                        objDbHandler._params.Add("inv_typ", _trans.inv_typ);
                                        objDbHandler._params.Add("pos", _trans.pos);
                                        objDbHandler._params.Add("SRCSTAT", _trans.srcfilstatus);
                                        objDbHandler._params.Add("val", _trans.val);
                                        objDbHandler._params.Add("txval", _trans.txval);
                                        objDbHandler._params.Add("iamt", _trans.iamt);
                                        objDbHandler._params.Add("camt", _trans.camt);
                                        objDbHandler._params.Add("samt", _trans.samt);
                                        objDbHandler._params.Add("cess", _trans.cess);
                                        objDbHandler._params.Add("ACT", _trans.action);
                                        objDbHandler._params.Add("hash", _trans.hash);
                                        objDbHandler._params.Add("act_prev", _trans.action);
                                        objDbHandler.ExecuteQueryWithParameters("ImsSection");
                                    }
                                }
                                break;
                            case "B2BDN":
                                if (_ims1.data != null && _ims1.data.b2bdn != null)
                                {
                                    int _lSRNO = 0;
                                    foreach (var _trans in _ims1.data.b2bdn)
                                    {
                                        _lSRNO += 1;
                                        objDbHandler._params.Add("SRNO", _lSRNO);
                                        objDbHandler._params.Add("gstin", _gstin);
                                        objDbHandler._params.Add("sec_nm", _section);
                                        objDbHandler._params.Add("stin", _trans.stin);
                                        objDbHandler._params.Add("tradenm", _trans.tradenm);
                                        objDbHandler._params.Add("actblock", _trans.ispendactblocked);
                                        objDbHandler._params.Add("rtnprd", _trans.rtnprd);
                                        objDbHandler._params.Add("srcform", _trans.srcform);
                                        // Debit notes are mapped the same way as credit notes,
                                        // with nt_num and nt_dt stored in the inum and idt
                                        // columns.
                                        objDbHandler._params.Add("inum", _trans.nt_num);
                                        objDbHandler._params.Add("idt", _trans.nt_dt);
                                        objDbHandler._params.Add("inv_typ", _trans.inv_typ);
                                        objDbHandler._params.Add("pos", _trans.pos);
                                        objDbHandler._params.Add("SRCSTAT", _trans.srcfilstatus);
                                        objDbHandler._params.Add("val", _trans.val);
                                        objDbHandler._params.Add("txval", _trans.txval);
                                        objDbHandler._params.Add("iamt", _trans.iamt);
                                        objDbHandler._params.Add("camt", _trans.camt);
                                        objDbHandler._params.Add("samt", _trans.samt);
                                        objDbHandler._params.Add("cess", _trans.cess);
                                        objDbHandler._params.Add("ACT", _trans.action);
                                        objDbHandler._params.Add("hash", _trans.hash);
                                        objDbHandler._params.Add("act_prev",_trans.action);
                                        objDbHandler.ExecuteQueryWithParameters("ImsSection");
                                    }
                                }
                                break;
                        }

                        // The handler is closed only when status is 1. The other branches never
                        // open this handler.
                        objDbHandler.Close(); objDbHandler = null;

                        // This text is returned even when the reply had no records for the
                        // section, so a non-empty result does not mean any rows were inserted.
                        lRetVal = "IMS Section File is ready at : " + Path.Combine(_rsPath, "ImsSection.dbf");
                    }
                    else
                    {
                        lRetVal = "";
                        GlobalClass._lastError = "Some error occur during " + MethodName + ", status : " + _ims1.status.ToString();
                        GlobalClass.WriteLog("Error : " + MethodName + " : " + GlobalClass._lastError, GlobalClass.LogType.Info);
                    }
                }
                else
                {
                    // A failed transport call copies the component's ErrorMessage into _lastError.
                    // Callers see only the empty return value.
                    GlobalClass._lastError = lGSTResponse.ErrorMessage;
                    GlobalClass.WriteLog("Error : " + MethodName + " : " + GlobalClass._lastError, GlobalClass.LogType.Info);
                    return "";
                }
            }
            catch (Exception ex)
            {
                // Exceptions from file access, JSON parsing or the database are logged, not
                // rethrown. lRetVal is still empty at that point, so the caller gets the usual
                // failure result.
                GlobalClass._lastError = ex.Message;
                GlobalClass.WriteLog("Error Exception : " + MethodName + " : " + ex.Message, GlobalClass.LogType.Error);
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return lRetVal;
        }

     
         
        /// <summary>
        /// Submits the ACT values from IMS_B2B.dbf as the actions to save.
        /// </summary>
        public static String IMS_SaveAction(String _gstin, String _yearPath, String _filePath) 
        {
            return IMS_Action(_gstin, _yearPath, _filePath, "SAVE");
        }
     
        /// <summary>
        /// Sends the same rows as a RESET request. IMS_Action leaves out the action field for
        /// anything other than SAVE.
        /// </summary>
        public static String IMS_Reset(String _gstin, String _yearPath, String _filePath)
        {
            return IMS_Action(_gstin, _yearPath, _filePath, "RESET");
        }

         
        /// <summary>
        /// Reads IMS_B2B.dbf from _filePath, builds an IMS request of type _action, submits it, and
        /// then queries the status of the returned reference. Any _action other than SAVE is sent
        /// through the reset call. The return is "Reference_ID : id" on success and an empty string
        /// otherwise.
        /// </summary>
        public static String IMS_Action(String _gstin, String _yearPath, String _filePath, String _action)
        {
            String lRetVal = "";

            string MethodName = "IMS action " + _action;

            GlobalClass.WriteLog("Start : " + MethodName + " : GSTIN : " + _gstin + ", File Path : " + _filePath, GlobalClass.LogType.Info);

            try
            {
                if (String.IsNullOrWhiteSpace(_gstin))
                {
                    GlobalClass._lastError = "Empty GSTIN not allowed during " + MethodName;
                    return lRetVal;
                }
                if (String.IsNullOrWhiteSpace(_yearPath))
                {
                    GlobalClass._lastError = "Year path empty not allowed during " + MethodName;
                    return lRetVal;
                }
                if (String.IsNullOrWhiteSpace(_filePath))
                {
                    GlobalClass._lastError = "Directory path empty not allowed during " + MethodName;
                    return lRetVal;
                }
                // Unlike the invoice fetch, this method also requires the folder to exist, because
                // the DBF is opened from it.
                if (!Directory.Exists(_filePath))
                {
                    GlobalClass._lastError = "Directory path does not exist during " + MethodName;
                    return lRetVal;
                }

                // The user must accept the IMS terms in a modal dialog before anything is read or
                // sent. Any result other than OK stops the request with "Cancel by user.".
                FrmAgreeTerms _tandc = new FrmAgreeTerms(TermsType.IMS);
                if (_tandc.ShowDialog() != DialogResult.OK)
                {
                    _tandc.Close();
                    GlobalClass._lastError = "Cancel by user.";
                    return lRetVal;
                }
                _tandc.Close();

                DataTable _dt;
                DbHandler objDbHandler = new DbHandler(_filePath);
                if (objDbHandler.isConnected)
                {
                    // The table must have at least one row. An empty or missing IMS_B2B closes the
                    // connection and fails without calling the service.
                    _dt = objDbHandler.LoadDBFInDataTable("IMS_B2B", "SEC_NM");
                    if (_dt != null && _dt.Rows.Count > 0) { _dt.TableName = "IMS_B2B"; }
                    else
                    {

                        objDbHandler.conManager.Close();
                        GlobalClass._lastError = "No data found in IMS_B2B during IMS Action " + _action;
                        return lRetVal;
                    }
                }
                else
                {
                    GlobalClass._lastError = "VFPOLEDB Connection Problem!";
                    return lRetVal;
                }


                // Rows are sorted into one list per section. invData takes only the non-empty
                // lists, and the payload carries the caller's GSTIN as rtin.
                IMS_PayLoad _obj = new IMS_PayLoad();
                invData _item = new invData();
                List<IMS_PayLoad_Section> _b2b = new List<IMS_PayLoad_Section>();
                List<IMS_PayLoad_Section> _b2bCN = new List<IMS_PayLoad_Section>();
                List<IMS_PayLoad_Section> _b2bDN = new List<IMS_PayLoad_Section>();

                foreach (DataRow _lRow in _dt.Rows)
                {

                    IMS_PayLoad_Section _m = new IMS_PayLoad_Section();

                    String gstin = Convert.ToString(_lRow["gstin"]).Trim();
                    _m.stin = Convert.ToString(_lRow["stin"]).Trim();
                    _m.rtnprd = Convert.ToString(_lRow["rtnprd"]).Trim();
                    _m.srcform = Convert.ToString(_lRow["srcform"]).Trim();
                    string _idt = Convert.ToString(_lRow["idt"]).Trim();
                    _m.inv_typ = Convert.ToString(_lRow["inv_typ"]).Trim();
                    _m.pos = Convert.ToString(_lRow["pos"]).Trim();
                    _m.val = Convert.ToDecimal(_lRow["val"]);
                    _m.txval = Convert.ToDecimal(_lRow["txval"]);
                    _m.iamt = Convert.ToDecimal(_lRow["iamt"]);
                    _m.camt = Convert.ToDecimal(_lRow["camt"]);
                    _m.samt = Convert.ToDecimal(_lRow["samt"]);
                    _m.cess = Convert.ToDecimal(_lRow["cess"]);
                    // The action field is set only for SAVE. For RESET it stays unset, and the
                    // serializer settings below leave it out of the JSON.
                    if (_action == "SAVE") { _m.action = Convert.ToString(_lRow["act"]); }
                    _m.prev_status = Convert.ToString(_lRow["act_prev"]);

                    // Rows are routed by SEC_NM. B2BCN and B2BDN rows become note entries, and
                    // every other name, including B2B, falls into the invoice list.
                    switch (Convert.ToString(_lRow["SEC_NM"]).Trim().ToUpper())
                    {
                        case "B2BCN":
                            _m.nt_num = Convert.ToString(_lRow["inum"]).Trim();
                            // The stored date must be at least ten characters long. Characters
                            // 0-1, 3-4 and 6-9 are joined with hyphens, so dd/mm/yyyy becomes
                            // dd-mm-yyyy. A shorter value throws here and ends in the catch block.
                            _m.nt_dt = _idt.Substring(0, 2) + "-" + _idt.Substring(3, 2) + "-" + _idt.Substring(6, 4);
                            _b2bCN.Add(_m);
                            break;
                        case "B2BDN":
                            _m.nt_num = Convert.ToString(_lRow["inum"]).Trim();
                            _m.nt_dt = _idt.Substring(0, 2) + "-" + _idt.Substring(3, 2) + "-" + _idt.Substring(6, 4);
                            _b2bDN.Add(_m);
                            break;
                        default:
                            _m.inum = Convert.ToString(_lRow["inum"]).Trim();
                            _m.idt = _idt.Substring(0, 2) + "-" + _idt.Substring(3, 2) + "-" + _idt.Substring(6, 4);
                            _b2b.Add(_m);
                            break;
                    }
                }

                if (_b2b.Count > 0 || _b2bCN.Count > 0 || _b2bDN.Count > 0)
                {
                    // Empty lists are never assigned, so their properties stay null and are
                    // omitted from the serialized request.
                    if (_b2b.Count > 0) { _item.b2b = _b2b; }
                    if (_b2bCN.Count > 0) { _item.b2bcn = _b2bCN; }
                    if (_b2bDN.Count > 0) { _item.b2bdn = _b2bDN; }

                    _obj.rtin = _gstin;
                    _obj.reqtyp = _action;
                    _obj.invdata = _item;
                }

                // DefaultValueHandling.Ignore drops members that hold their default value, such as
                // null strings and zero amounts. Empty sections and a missing action therefore do
                // not appear in the payload.
                String lPayLoad = JsonConvert.SerializeObject(_obj, Formatting.Indented,
                new JsonSerializerSettings()
                {
                    DefaultValueHandling = DefaultValueHandling.Ignore,
                    NullValueHandling = NullValueHandling.Include,
                    Converters = new List<JsonConverter>() { new DoubleJsonConverter() }
                });
                GlobalClass.WriteLog("IMS PayLoad : " + lPayLoad, GlobalClass.LogType.Info);
                // The DBF connection is closed before the service call, so a slow or failing
                // request does not keep it open.
                objDbHandler.conManager.Close();

                if (objGP == null)
                {
                    objGP = new AxMRDLLGT95.GT95();
                }
                objGP.SetCompanyPath(Path.GetDirectoryName(_yearPath.TrimEnd(new char[] { '\\' })));

                bool lOffline = false;
                if (File.Exists("IMSOFFLINE.TXT"))
                {
                    lOffline = true;
                }
                else
                {
                    lOffline = false;
                }

                var lGSTResponse = new GstResponse();
                // In offline mode SAVE reads IMS_SaveAction.TXT and every other action reads
                // IMS_ResetAction.TXT, both relative to the working directory.
                if (lOffline)
                {
                    if (_action == "SAVE")
                    {
                        if (!File.Exists("IMS_SaveAction.TXT"))
                        {
                            GlobalClass._lastError = "IMS_SaveAction file not available during  " + MethodName;
                            return lRetVal;
                        }
                        lGSTResponse.Content = File.ReadAllText("IMS_SaveAction.TXT").TrimStart(new char[] { '"' }).TrimEnd(new char[] { '"' });
                    }
                    else
                    {
                        if (!File.Exists("IMS_ResetAction.TXT"))
                        {
                            GlobalClass._lastError = "IMS_ResetAction file not available during  " + MethodName;
                            return lRetVal;
                        }
                        lGSTResponse.Content = File.ReadAllText("IMS_ResetAction.TXT").TrimStart(new char[] { '"' }).TrimEnd(new char[] { '"' });
                    }
                    lGSTResponse.success = true;
                }
                else
                {
                    // The same JSON payload goes to either SaveAction or ResetIMS. The GSTIN
                    // reaches the service only inside the payload, as rtin.
                    switch (_action)
                    {
                        case "SAVE":
                            lGSTResponse = objGP.SaveAction(lPayLoad);
                            break;
                        default:
                            lGSTResponse = objGP.ResetIMS(lPayLoad);
                            break;
                    }
                }

                if (lGSTResponse.success)
                {
                    GlobalClass.WriteLog(MethodName + " model : " + lGSTResponse.Content, GlobalClass.LogType.Info);
                    IMS_SaveAction _ims1 = JsonConvert.DeserializeObject<IMS_SaveAction>(lGSTResponse.Content);
                    // Status 1 means the request was accepted and data.reference_id identifies it.
                    // The result is not known yet, so it is checked in the next step.
                    if (_ims1.status == 1)
                    {
                        // The status check gets _filePath as its report path, and it is done once
                        // with no polling or retry. If it fails, the whole action returns empty
                        // even though the request itself was accepted.
                        lRetVal = IMS_GetSavedActionStatus(_gstin, _yearPath, _filePath, _ims1.data.reference_id);
                        if (!String.IsNullOrWhiteSpace(lRetVal))
                        {
                            // The status text from IMS_GetSavedActionStatus is only logged by that
                            // method. What the caller gets here is the reference id.
                            lRetVal = "Reference_ID : " + _ims1.data.reference_id;
                        }
                    }
                    else
                    {
                        lRetVal = "";
                        GlobalClass._lastError = "Some error occur during " + MethodName + ", status : " + _ims1.status.ToString();
                        GlobalClass.WriteLog(GlobalClass._lastError, GlobalClass.LogType.Info);
                    }
                }
                else
                {
                    // The log line repeats _action, which MethodName already contains.
                    GlobalClass._lastError = lGSTResponse.ErrorMessage;
                    GlobalClass.WriteLog("Error : " + MethodName + " " + _action + " : " + GlobalClass._lastError, GlobalClass.LogType.Info);
                    return "";
                }
            }
            catch (Exception ex)
            {
                // Errors from building the payload, such as bad dates or non-numeric amounts,
                // arrive here. They return an empty result, and any DBF connection still open is
                // not closed on this path.
                GlobalClass._lastError = ex.Message;
                GlobalClass.WriteLog("Error Exception : " + MethodName + " : " + ex.Message, GlobalClass.LogType.Error);
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return lRetVal;
        }

         
        /// <summary>
        /// Asks the service how a saved or reset request identified by _refID was processed. It
        /// returns a summary with the status code, processed count and error count, or an empty
        /// string. It does not read or write any DBF, and no terms dialog is shown.
        /// </summary>
        public static String IMS_GetSavedActionStatus(String _gstin, String _yearPath, String _rsPath, String _refID)
        {
            String lRetVal = "";

            const string MethodName = "IMS Get Saved Action Status";

            GlobalClass.WriteLog("Start : " + MethodName + " : GSTIN : " + _gstin + ", RS Path : " + _rsPath + ", Ref.ID : " + _refID, GlobalClass.LogType.Info);
            try
            {
                if (String.IsNullOrWhiteSpace(_gstin))
                {
                    GlobalClass._lastError = "Empty GSTIN not allowed during " + MethodName;
                    return lRetVal;
                }
                if (String.IsNullOrWhiteSpace(_yearPath))
                {
                    GlobalClass._lastError = "Year path empty not allowed during " + MethodName;
                    return lRetVal;
                }
                if (String.IsNullOrWhiteSpace(_rsPath))
                {
                    GlobalClass._lastError = "Report storage path empty not allowed during " + MethodName;
                    return lRetVal;
                }
                // The reference id is passed straight to the service and is only checked for being
                // blank.
                if (String.IsNullOrWhiteSpace(_refID))
                {
                    GlobalClass._lastError = "Reference ID empty not allowed during " + MethodName;
                    return lRetVal;
                }

                if (objGP == null)
                {
                    objGP = new AxMRDLLGT95.GT95();
                }
                objGP.SetCompanyPath(Path.GetDirectoryName(_yearPath.TrimEnd(new char[] { '\\' })));

                bool lOffline = false;
                if (File.Exists("IMSOFFLINE.TXT"))
                {
                    lOffline = true;
                }
                else
                {
                    lOffline = false;
                }

                var lGSTResponse = new GstResponse();
                if (lOffline)
                {
                    if (!File.Exists("IMS_GetSavedActionStatus.TXT"))
                    {
                        GlobalClass._lastError = "IMS_GetSavedActionStatus file not available during  " + MethodName;
                        return lRetVal;
                    }

                    lGSTResponse.Content = File.ReadAllText("IMS_GetSavedActionStatus.TXT").TrimStart(new char[] { '"' }).TrimEnd(new char[] { '"' });
                    lGSTResponse.success = true;
                }
                else
                {
                    // The status is queried by GSTIN and reference id. In offline mode
                    // IMS_GetSavedActionStatus.TXT stands in for the reply.
                    lGSTResponse = objGP.GetSavedActionStatus(_gstin, _refID);
                }

                if (lGSTResponse.success)
                {
                    GlobalClass.WriteLog(MethodName + " :  Model : " + lGSTResponse.Content, GlobalClass.LogType.Info);
                    IMS_SavedActionStatus _ims1 = JsonConvert.DeserializeObject<IMS_SavedActionStatus>(lGSTResponse.Content);
                    // Two conditions are needed for success: the reply status must be 1 and the
                    // data block must be present. A status of 1 with null data is still a failure.
                    if (_ims1.status == 1)
                    {
                        if (_ims1.data != null)
                        {
                            // The summary is built straight from data.status_cd, proc_cnt and
                            // err_cnt. A request that was processed with errors still counts as
                            // success here, and the caller has to read err_cnt from the text.
                            return "IMS Saved Action Status : " + _ims1.data.status_cd + ", Count : " + _ims1.data.proc_cnt + ", Error Count : " + _ims1.data.err_cnt;
                        }
                        else
                        {
                            lRetVal = "";
                            GlobalClass._lastError = "Some error occur during " + MethodName + "(data is null)";
                            GlobalClass.WriteLog("Error : " + MethodName + " : " + GlobalClass._lastError, GlobalClass.LogType.Info);
                        }
                    }
                    else
                    {
                        lRetVal = "";
                        GlobalClass._lastError = "Some error occur during " + MethodName + ". status : " + _ims1.status.ToString();
                        GlobalClass.WriteLog("Error : " + MethodName + " : " + GlobalClass._lastError, GlobalClass.LogType.Info);
                    }
                }
                else
                {
                    // Transport failures are marked in the log with "(Response is not success)" so
                    // they can be told apart from a bad status in the reply.
                    GlobalClass._lastError = lGSTResponse.ErrorMessage;
                    GlobalClass.WriteLog("Error : " + MethodName + " : " + GlobalClass._lastError + ", (Response is not success)", GlobalClass.LogType.Info);
                    return "";
                }
            }
            catch (Exception ex)
            {
                GlobalClass._lastError = ex.Message;
                GlobalClass.WriteLog("Error Exception : " + MethodName + ": " + ex.Message, GlobalClass.LogType.Error);
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return lRetVal;
        }

     
        /// <summary>
        /// Asks the service to generate the 2B statement for the ITC period _itcPrd, after the user
        /// accepts the IMS terms. It returns the bare reference id from the reply, not a formatted
        /// message, and does not check the generation status.
        /// </summary>
        public static String IMS_Generate2B(String _gstin, String _yearPath, String _itcPrd)
        {
            String lRetVal = "";

            const string MethodName = " IMS generate 2B";

            GlobalClass.WriteLog("Start :" + MethodName + " : GSTIN : " + _gstin + ", yearPath : " + _yearPath + ", ITC Period : " + _itcPrd, GlobalClass.LogType.Info);

            try
            {
                if (String.IsNullOrWhiteSpace(_gstin))
                {
                    GlobalClass._lastError = "Empty GSTIN not allowed during" + MethodName;
                    return lRetVal;
                }
                if (String.IsNullOrWhiteSpace(_yearPath))
                {
                    GlobalClass._lastError = "Year path empty not allowed during" + MethodName;
                    return lRetVal;
                }
                if (String.IsNullOrWhiteSpace(_itcPrd))
                {
                    GlobalClass._lastError = "ITC period empty not allowed during" + MethodName;
                    return lRetVal;
                }

                // Like IMS_Action, this needs the user to accept the terms first. The period and
                // GSTIN are checked only for being blank before the dialog is shown.
                FrmAgreeTerms _tandc = new FrmAgreeTerms(TermsType.IMS);
                if (_tandc.ShowDialog() != DialogResult.OK)
                {
                    _tandc.Close();
                    GlobalClass._lastError = "Cancel by user.";
                    return lRetVal;
                }
                _tandc.Close();

                if (objGP == null)
                {
                    objGP = new AxMRDLLGT95.GT95();
                }
                objGP.SetCompanyPath(Path.GetDirectoryName(_yearPath.TrimEnd(new char[] { '\\' })));

                bool lOffline = false;
                if (File.Exists("IMSOFFLINE.TXT"))
                {
                    lOffline = true;
                }
                else
                {
                    lOffline = false;
                }

                var lGSTResponse = new GstResponse();
                if (lOffline)
                {
                    if (!File.Exists("IMS_Generate2B.TXT"))
                    {
                        GlobalClass._lastError = "IMS_Generate2B file not available during  " + MethodName;
                        return lRetVal;
                    }

                    lGSTResponse.Content = File.ReadAllText("IMS_Generate2B.TXT").TrimStart(new char[] { '"' }).TrimEnd(new char[] { '"' });
                    lGSTResponse.success = true;
                }
                else
                {
                    // The period string is passed to Generate2B unchanged, with no format check.
                    lGSTResponse = objGP.Generate2B(_gstin, _itcPrd);
                }

                if (lGSTResponse.success)
                {
                    GlobalClass.WriteLog(MethodName + " :  Model : " + lGSTResponse.Content, GlobalClass.LogType.Info);
                    // The reply is parsed with the same IMS_SaveAction model used for save and
                    // reset, because only status and data.reference_id are read from it.
                    IMS_SaveAction _ims1 = JsonConvert.DeserializeObject<IMS_SaveAction>(lGSTResponse.Content);
                    if (_ims1.status == 1)
                    {
                        if (_ims1.data != null)
                        {
                            // A successful call returns the reference id itself, which may be any
                            // string the service supplied. Callers separate success from failure
                            // only by whether the result is empty.
                            return _ims1.data.reference_id;
                        }
                        else
                        {
                            lRetVal = "";
                            GlobalClass._lastError = "Some error occur during" + MethodName + "(data is null)";
                            GlobalClass.WriteLog("Error : " + MethodName + " : " + GlobalClass._lastError, GlobalClass.LogType.Info);
                        }
                    }
                    else
                    {
                        lRetVal = "";
                        GlobalClass._lastError = "Some error occur during " + MethodName + "(status is " + _ims1.status.ToString() + ")";
                        GlobalClass.WriteLog("Error : " + MethodName + " : " + GlobalClass._lastError, GlobalClass.LogType.Info);
                    }
                }
                else
                {
                    GlobalClass._lastError = lGSTResponse.ErrorMessage;
                    GlobalClass.WriteLog("Error : " + MethodName + " : " + GlobalClass._lastError + ", (Response is not success)", GlobalClass.LogType.Info);
                    return "";
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including those raised while the terms dialog is shown, are logged
                // with the stack trace and give an empty result.
                GlobalClass._lastError = ex.Message;
                GlobalClass.WriteLog("Error Exception : " + MethodName + " : " + ex.Message, GlobalClass.LogType.Error);
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return lRetVal;
        }

        #endregion
    }
}
