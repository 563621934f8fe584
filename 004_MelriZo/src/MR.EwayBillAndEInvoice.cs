/*
 * Exposes e-way bill and e-invoice operations as static entry points on the partial class MR. Most
 * return 1 on success and 0 otherwise, leave error text in GlobalClass._lastError, and catch
 * exceptions instead of letting them escape. The EP_ methods work through the shared objects objEP
 * and objEINV, which are created on first use and get a company path before most calls; results
 * are written back through the handlers and shown in summary dialogs. ExecGSP001 and ExecGSP004
 * switch to that route when EWBP.txt exists in the working directory. Otherwise they validate
 * input, check connectivity and licence, ask for terms acceptance and call GspHandler.ExecAPI,
 * with the marker files GSP_DALREVAN.txt and GSP_SANDBOX.TXT relaxing some of those checks.
 */
using BelneBex;
using BelneBex.eInvoice;
using MelriZo.E_WayBill;
using MelriZo.GSP;
using MelriZo.GSP.Models;
using MelriZo.GSP.Models.EwayBill;
using MelriZo.GSP.Models.Response;
using MelriZo.Syderio_GSP;
using AxMRDLLGT95;
using Ionic.Zip;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MelriZo
{
    public partial class MR
    {
        #region GT95 USE

        /// <summary>
        /// Generates an e-way bill through objEP. The voucher is loaded and converted by the
        /// E_WayBill handler, then exported to a temporary JSON file by the BelneBex handler,
        /// submitted with GENEWB, and the returned number and dates are written back. The result
        /// becomes 1 only after a successful response has been written back. An export that returns
        /// false or an unsuccessful response returns 0 without setting _lastError.
        /// </summary>
        public static int EP_GENEWB(string dbPath, string VouCode, string yrPath, string GSTIN)
        {
            int rtnType = 0;
            try
            {
                // objEP is static and shared by all the EP_ e-way bill methods, so the instance
                // and its company path carry over between calls.
                if (objEP == null)
                    objEP = new GT95EWB();

                // TrimEnd removes a trailing backslash so that GetDirectoryName returns the parent
                // of the year folder. For example, "C:\Data\Co1\Y1\" becomes "C:\Data\Co1\Y1",
                // which gives "C:\Data\Co1".
                objEP.SetCompanyPath(Path.GetDirectoryName(yrPath.TrimEnd('\\')));

                eWayBillHandler _eWayBillHandler = new eWayBillHandler(VouCode, yrPath, "", dbPath, GSTIN);
                // The list built here is used only for the seller details below. The actual upload
                // goes through the BelneBex handler's export.
                List<MultiEwayBill> multiEwayBills = _eWayBillHandler.GenerateData(_eWayBillHandler.LoadMiracleData());

                BelneBex.EWAYBILL.EWayBillHandler eWayBillHandler = new BelneBex.EWAYBILL.EWayBillHandler(dbPath);
                // Seller fields come from the first entry only. If the list is empty or its data
                // is null, these properties are not assigned here.
                if (multiEwayBills.Count > 0 && multiEwayBills[0].ewaybillData != null)
                {
                    eWayBillHandler.LegalName = multiEwayBills[0].ewaybillData.fromTrdName;
                    // The two address lines are joined with no separator, so "12 Main St" and
                    // "Block B" become "12 Main StBlock B".
                    eWayBillHandler.Address = multiEwayBills[0].ewaybillData.fromAddr1 + multiEwayBills[0].ewaybillData.fromAddr2;
                    eWayBillHandler.Place = multiEwayBills[0].ewaybillData.fromPlace;
                    eWayBillHandler.State = multiEwayBills[0].ewaybillData.fromStateCode.ToString();
                    eWayBillHandler.PinCode = multiEwayBills[0].ewaybillData.fromPincode.ToString();
                    // A numeric pin code of zero is treated as absent and passed on as an empty
                    // string.
                    if (eWayBillHandler.PinCode == "0")
                        eWayBillHandler.PinCode = "";
                }


                // Every call writes to the same Test.json in the temp folder, overwriting the
                // previous export.
                string strJSONPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Test.json");
                if (eWayBillHandler.ExportMiracleData(strJSONPath, 1))
                {
                    GstResponse gstResponse = objEP.GENEWB(strJSONPath);
                    if (gstResponse.success)
                    {
                        DataTable TableContent = new DataTable();
                        TableContent.Columns.Add("Status");
                        TableContent.Columns.Add("Document No");
                        TableContent.Columns.Add("Eway Bill No");
                        TableContent.Columns.Add("Eway Bill Date");
                        TableContent.Columns.Add("Valid Upto Date");
                        TableContent.Columns.Add("Info");
                        string DocNo = "";
                        string EwbNo = "";
                        string EwayBillDate = "";
                        string ValidUpto = "";
                        // If the response table is empty, EwbNo stays "". long.Parse below then
                        // throws a FormatException, which the outer catch turns into _lastError,
                        // and 0 is returned before anything is written back.
                        if (gstResponse.TableContent != null && gstResponse.TableContent.Rows.Count > 0)
                        {
                            // These column names must match the returned table exactly. A missing
                            // column makes the DataRow indexer throw, and that also ends in the
                            // outer catch.
                            DocNo = Convert.ToString(gstResponse.TableContent.Rows[0]["Doc No"]);
                            EwbNo = Convert.ToString(gstResponse.TableContent.Rows[0]["EWB No"]);
                            EwayBillDate = Convert.ToString(gstResponse.TableContent.Rows[0]["EWD Date"]);
                            ValidUpto = Convert.ToString(gstResponse.TableContent.Rows[0]["Valid Till Date"]);
                        }

                        // The response is packed into A0001_RESP, the same type the GSP route in
                        // ExecGSP001 receives, so UpdateDetailsInMiracle handles both routes.
                        A0001_RESP rESP = new A0001_RESP();
                        rESP.ewayBillNo = long.Parse(EwbNo);
                        rESP.ewayBillDate = EwayBillDate;
                        rESP.validUpto = ValidUpto;
                        _eWayBillHandler.VouCode = VouCode;
                        _eWayBillHandler.UpdateDetailsInMiracle(EWResType.Generate, rESP, true);
                        TableContent.Rows.Add("Success", DocNo, EwbNo, EwayBillDate, ValidUpto, "");


                        // rtnType is set before the modal summary opens. An exception raised while
                        // showing the dialog therefore still returns 1.
                        rtnType = 1;
                        MelriZo.E_WayBill.frmShowSummary frmShowSummary = new E_WayBill.frmShowSummary(TableContent);
                        frmShowSummary.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalClass._lastError = ex.Message;
            }
            return rtnType;
        }

        /// <summary>
        /// Cancels an e-way bill through objEP. cancelCode must parse as an int; otherwise a
        /// FormatException is caught and 0 is returned. On success a summary is shown and 1
        /// returned. On failure the gateway message is shown in a message box and stored in
        /// _lastError.
        /// </summary>
        public static int EP_CENEWB(string ewbNo, string cancelCode, string remarks, string yrPath)
        {
            int rtnVal = 0;
            try
            {
                if (objEP == null)
                    objEP = new GT95EWB();

                objEP.SetCompanyPath(Path.GetDirectoryName(yrPath.TrimEnd('\\')));

                GstResponse gstResponse = objEP.CANEWB(ewbNo, int.Parse(cancelCode), remarks);
                if (gstResponse.success)
                {
                    DataTable TableContent = new DataTable();
                    TableContent.Columns.Add("Status");
                    TableContent.Columns.Add("Eway Bill No");
                    TableContent.Columns.Add("Cancelled Date");
                    // The cancellation date shown is the local clock formatted dd/MM/yyyy, not a
                    // value taken from the response.
                    TableContent.Rows.Add("Success", ewbNo, DateTime.Now.ToString("dd/MM/yyyy"));

                    rtnVal = 1;
                    MelriZo.E_WayBill.frmShowSummary frmShowSummary = new E_WayBill.frmShowSummary(TableContent);
                    frmShowSummary.ShowDialog();
                }
                else
                {
                    MessageBox.Show(gstResponse.ErrorMessage, "Miracle EWB", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    GlobalClass._lastError = gstResponse.ErrorMessage;
                }
            }
            catch (Exception ex)
            {
                GlobalClass._lastError = ex.Message;
            }
            return rtnVal;
        }

        /// <summary>
        /// Fetches the current details of an e-way bill through objEP and writes the returned
        /// number and validity back to the voucher as a Refresh. No dialog is shown on success; a
        /// failure is shown in a message box and stored in _lastError.
        /// </summary>
        public static int EP_GETEWB(string ewbNo, string vouCode, string yrPath, string GSTIN)
        {
            int rtnVal = 0;
            try
            {
                // Like the other EP_ methods, this one creates objEP when needed and sets the
                // company path before the call.
                if (objEP == null)
                    objEP = new GT95EWB();

                objEP.SetCompanyPath(Path.GetDirectoryName(yrPath.TrimEnd('\\')));

                GstResponse gstResponse = objEP.GETEWB(ewbNo);
                if (gstResponse.success)
                {
                    string ewbNo1 = "";
                    string validUpTo = "";
                    if (gstResponse.TableContent != null && gstResponse.TableContent.Rows.Count > 0)
                    {
                        // The column names, including their trailing colons, must match the
                        // returned table exactly. If the table is empty, ewbNo1 stays "" and
                        // long.Parse below throws, so the method returns 0 through the catch.
                        ewbNo1 = Convert.ToString(gstResponse.TableContent.Rows[0]["E-Way Bill No:"]);
                        validUpTo = Convert.ToString(gstResponse.TableContent.Rows[0]["Valid Untill:"]);
                    }
                    // The handler is built with an empty database path, unlike EP_GENEWB, because
                    // only the update call is needed here.
                    eWayBillHandler eWayBillHandler = new eWayBillHandler(vouCode, yrPath, "", "", GSTIN);
                    A0009_RESP rESP = new A0009_RESP();
                    rESP.EwbNo = long.Parse(ewbNo1);
                    rESP.ValidUpto = validUpTo;

                    eWayBillHandler.UpdateDetailsInMiracle(EWResType.Refresh, rESP, true);
                    rtnVal = 1;
                }
                else
                {
                    MessageBox.Show(gstResponse.ErrorMessage, "Miracle EWB", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    GlobalClass._lastError = gstResponse.ErrorMessage;
                }
            }
            catch (Exception ex)
            {
                GlobalClass._lastError = ex.Message;
            }
            return rtnVal;
        }

        public static void EP_LOGOUTEWB()
        {
        }
        #endregion

        #region GT95 USE - EINV
        /// <summary>
        /// Generates a single e-invoice through objEINV. Seller and amount fields are set on
        /// eInvoiceHandler, the voucher is exported to temp\vouCode.json and submitted with
        /// GENEINV. The zip returned in RawContent is extracted and one JSON file from it is
        /// imported. 1 is returned only when that import succeeds and the success dialog has been
        /// shown.
        /// </summary>
        public static int EP_GENEINV(string gstin, string legalName, string address1, string address2, string place, string state, string pinCode, string dbPath, string vouCode, string discount, string othChrg, string RndOffAmt, string tmpPath, string CustomerID, string UserName, string Password, int isCnDnWoStk, string M70F01, string dispatchStatCd, int ewayBillRequired)
        {
            int rtnVal = 0;
            try
            {
                if (objEINV == null)
                    objEINV = new GT95EINV();

                // The company path here comes from dbPath, whereas the e-way bill methods derive
                // it from yrPath.
                objEINV.SetCompanyPath(Path.GetDirectoryName(dbPath.TrimEnd('\\')));

                eInvoiceHandler eInvoiceHandler = new eInvoiceHandler(dbPath);
                eInvoiceHandler.Gstin = gstin;
                eInvoiceHandler.LegalName = legalName;
                eInvoiceHandler.Address1 = address1;
                eInvoiceHandler.Address2 = address2;
                eInvoiceHandler.Location = place;
                eInvoiceHandler.State = state;

                // A blank pin code or "0" gives 0. Otherwise TryParse yields the number, so
                // "123456" gives 123456, and any unparseable text also gives 0.
                if (string.IsNullOrWhiteSpace(pinCode) || pinCode.Trim() == "0")
                    eInvoiceHandler.PinCode = 0;
                else
                {
                    int iPinCode = 0;
                    int.TryParse(pinCode.Trim(), out iPinCode);
                    eInvoiceHandler.PinCode = iPinCode;
                }

                decimal dDis;
                decimal dOthCharge;
                decimal dRndOff;

                // decimal.TryParse uses the current culture and sets the output to 0 on failure,
                // so an empty or malformed amount is sent as 0 rather than raising an error.
                decimal.TryParse(discount, out dDis);
                decimal.TryParse(othChrg, out dOthCharge);
                decimal.TryParse(RndOffAmt, out dRndOff);

                eInvoiceHandler.Discount = dDis;
                eInvoiceHandler.OthCharg = dOthCharge;
                eInvoiceHandler.RndOffAmt = dRndOff;
                eInvoiceHandler.TempDbfPath = tmpPath;
                // Only the exact value 1 turns these integer flags on; any other number means
                // false.
                eInvoiceHandler.isCNDNWoStk = isCnDnWoStk == 1 ? true : false;
                eInvoiceHandler.M70F01 = M70F01;
                eInvoiceHandler.dispatchStCd = dispatchStatCd;
                eInvoiceHandler.eWayBillRequired = ewayBillRequired == 1 ? true : false;

                // The export file is named after the voucher code, so repeating the same voucher
                // overwrites its earlier JSON.
                string strJsonPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), vouCode + ".json");

                // Export_Result is a static field, so its value stays visible to other code after
                // this method returns.
                Export_Result = eInvoiceHandler.ExportMiracleData(strJsonPath, 1, vouCode);

                // The gateway call runs when the export succeeded, or when it failed but
                // DisplayError returns false for the message naming BelneBex.MR.eInvDocNo. A
                // true return from DisplayError stops the upload.
                if (Export_Result || !BelneBex.MR.DisplayError("E-Invoice Upload Failed for " + BelneBex.MR.eInvDocNo, ""))
                {
                    GstResponse gstResponse = objEINV.GENEINV(strJsonPath);
                    if (gstResponse.success)
                    {
                        // The zip file and the extraction folder are also named after the voucher
                        // code inside the temp folder.
                        string zipPath = Path.Combine(Path.GetTempPath(), vouCode + ".zip");
                        string tempPath = Path.Combine(Path.GetTempPath(), vouCode);
                        // If RawContent is not a readable zip, opening it throws. The catch then
                        // records the error, and the folder deletion below never runs.
                        File.WriteAllBytes(zipPath, gstResponse.RawContent);

                        using (ZipFile zip = new ZipFile(zipPath))
                        {
                            // OverwriteSilently lets a leftover folder from an earlier run of the
                            // same voucher be reused without failing the extraction.
                            zip.ExtractAll(tempPath, ExtractExistingFileAction.OverwriteSilently);
                        }

                        DirectoryInfo directory = new DirectoryInfo(tempPath);
                        // Only the first matching file is imported. GetFiles does not guarantee
                        // any order, so with several JSON files the one picked is not fixed.
                        FileInfo[] files = directory.GetFiles("*.json");
                        if (files.Length > 0)
                        {
                            eInvoiceHandler eInvoiceHandler1 = new eInvoiceHandler(dbPath);
                            if (eInvoiceHandler1.ImporteInvoiceResponse(files[0].FullName))
                            {
                                Form fr = new BelneBex.EWAYBILL.FrmEWayBill(gstResponse.TableContent);
                                fr.Text = "E-Invoice Uploaded Successfully";
                                fr.ShowDialog();
                                rtnVal = 1;
                            }
                        }
                        // Only the extraction folder is removed. The zip and the exported JSON
                        // stay in the temp folder.
                        Directory.Delete(tempPath, true);
                    }
                    else
                    {
                        // On a failed generation the gateway table is shown and 0 is returned;
                        // _lastError is not set on this path.
                        Form fr = new BelneBex.EWAYBILL.FrmEWayBill(gstResponse.TableContent);
                        fr.Text = "E-Invoice Generation Failed";
                        fr.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalClass._lastError = ex.Message;
            }
            return rtnVal;
        }

        /// <summary>
        /// Multi-document form of EP_GENEINV. ExportMultipleMiracleData builds one JSON for all
        /// pending documents, the temp files are named after gstin rather than a voucher, and the
        /// discount, charge and dispatch settings are not applied. Every JSON file in the returned
        /// zip is imported.
        /// </summary>
        public static int EP_GENEINV_Multi(string gstin, string legalName, string address1, string address2, string place, string state, string pinCode, string dbPath, string tmpPath, string CustomerID, string UserName, string Password, int isCnDnWoStk)
        {
            int rtnVal = 0;
            try
            {
                if (objEINV == null)
                    objEINV = new GT95EINV();

                objEINV.SetCompanyPath(Path.GetDirectoryName(dbPath.TrimEnd('\\')));

                eInvoiceHandler eInvoiceHandler = new eInvoiceHandler(dbPath);
                eInvoiceHandler.Gstin = gstin;
                eInvoiceHandler.LegalName = legalName;
                eInvoiceHandler.Address1 = address1;
                eInvoiceHandler.Address2 = address2;
                eInvoiceHandler.Location = place;
                eInvoiceHandler.State = state;

                if (string.IsNullOrWhiteSpace(pinCode) || pinCode.Trim() == "0")
                    eInvoiceHandler.PinCode = 0;
                else
                {
                    int iPinCode = 0;
                    // int.TryParse accepts surrounding white space by default, so the missing Trim
                    // gives the same result as in EP_GENEINV; unparseable text gives 0.
                    int.TryParse(pinCode, out iPinCode);
                    eInvoiceHandler.PinCode = iPinCode;
                }

                eInvoiceHandler.TempDbfPath = tmpPath;
                eInvoiceHandler.isCNDNWoStk = isCnDnWoStk == 1 ? true : false;

                // Because the names use gstin, repeated runs for the same GSTIN reuse the same
                // JSON, zip and folder paths.
                string strJsonPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), gstin + ".json");
                Export_Result = eInvoiceHandler.ExportMultipleMiracleData(strJsonPath);

                if (Export_Result)
                {
                    GstResponse gstResponse = objEINV.GENEINV(strJsonPath);
                    if (gstResponse.success)
                    {
                        string zipPath = Path.Combine(Path.GetTempPath(), gstin + ".zip");
                        string tempPath = Path.Combine(Path.GetTempPath(), gstin);
                        File.WriteAllBytes(zipPath, gstResponse.RawContent);

                        using (ZipFile zip = new ZipFile(zipPath))
                        {
                            zip.ExtractAll(tempPath, ExtractExistingFileAction.OverwriteSilently);
                        }

                        DirectoryInfo directory = new DirectoryInfo(tempPath);
                        FileInfo[] files = directory.GetFiles("*.json");
                        // Success is reported only when at least one JSON file was found and
                        // imported.
                        if (files.Length > 0)
                        {
                            eInvoiceHandler eInvoiceHandler1 = new eInvoiceHandler(dbPath);
                            bool anyImported = false;
                            foreach (FileInfo file in files)
                            {
                                // One file failing does not stop the others.
                                if (eInvoiceHandler1.ImporteInvoiceResponse(file.FullName))
                                    anyImported = true;
                            }
                            if (anyImported)
                            {
                                Form fr = new BelneBex.EWAYBILL.FrmEWayBill(gstResponse.TableContent);
                                fr.Text = "E-Invoice Uploaded Successfully";
                                fr.ShowDialog();
                                rtnVal = 1;
                            }
                        }
                        Directory.Delete(tempPath, true);
                    }
                    else
                    {
                        Form fr = new BelneBex.EWAYBILL.FrmEWayBill(gstResponse.TableContent);
                        fr.Text = "E-Invoice Generation Failed";
                        fr.ShowDialog();
                    }
                }
                else
                    GlobalClass._lastError = "Error while generating multiple einvoice json.";
            }
            catch (Exception ex)
            {
                GlobalClass._lastError = ex.Message;
            }
            return rtnVal;
        }

        /// <summary>
        /// Cancels an e-invoice by IRN through objEINV. reasonCode must parse as an int, or the
        /// catch returns 0. Success shows a message box and returns 1; a gateway failure only sets
        /// _lastError.
        /// </summary>
        public static int EP_CANEINV(string irn, string reasonCode, string remarks, string dbPath)
        {
            int rtnVal = 0;
            try
            {
                if (objEINV == null)
                    objEINV = new GT95EINV();

                // The company path is set only when dbPath is an existing directory. Otherwise
                // objEINV keeps whatever path an earlier call gave it.
                if (Directory.Exists(dbPath))
                    objEINV.SetCompanyPath(Path.GetDirectoryName(dbPath.TrimEnd('\\')));

                GstResponse gstResponse = objEINV.CANEINV(irn, int.Parse(reasonCode), remarks);
                if (gstResponse.success)
                {
                    MessageBox.Show("e-Invoice Cancelled Successfully.", "Miracle Accouning Software", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    rtnVal = 1;
                }
                else
                    GlobalClass._lastError = gstResponse.ErrorMessage;
            }
            catch (Exception ex)
            {
                GlobalClass._lastError = ex.Message;
            }
            return rtnVal;
        }

        /// <summary>
        /// Asks objEINV to search the e-invoice status for a GSTIN. A blank GSTIN is rejected with
        /// a message box. Any exception is swallowed without setting _lastError, so the caller gets
        /// no signal of failure.
        /// </summary>
        public static void EP_EINVSTATUS(string gstin)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(gstin))
                {
                    MessageBox.Show("Invalid GST Number.", "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                if (objEINV == null)
                    objEINV = new GT95EINV();

                objEINV.SearchEinvStatus(gstin);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the distance between two pin codes from objEINV. It returns -1 with _lastError
        /// set to NoInternet when the connectivity check fails, 0 if anything throws, and otherwise
        /// whatever GetP2PDistance returns. Each step is logged so that a hang can be located. No
        /// company path is set before this call.
        /// </summary>
        public static int EP_P2PDistance(int fromPin, int toPin)
        {
            GlobalClass.WriteLog("Start P2P Search", GlobalClass.LogType.Info);

            try
            {
                GlobalClass.WriteLog("Check Internet", GlobalClass.LogType.Info);

                if (AxMRDLLST91.MR.Internet() != 1)
                {
                    GlobalClass._lastError = NoInternet;
                    return -1;
                }

                GlobalClass.WriteLog("Assign 2nd DLL", GlobalClass.LogType.Info);
                if (objEINV == null)
                    objEINV = new GT95EINV();

                GlobalClass.WriteLog("Call 2nd DLL", GlobalClass.LogType.Info);
                return objEINV.GetP2PDistance(fromPin, toPin);
            }
            catch
            {
                return 0;
            }

        }
        #endregion


        #region GSP

        /// <summary>
        /// Generate EWay Bill
        /// </summary>
        public static int ExecGSP001(string CustomerID, string GSTIN, string USERNAME, string PASSWORD, string dbPath, string VouCode, string yrPath, string rsPath)
        {
            GlobalClass.WriteLog("GT92.GT250", GlobalClass.LogType.Info);
            // The relative path is resolved against the process working directory. On the EWBP
            // route the customer id, credentials and rsPath are not used.
            if (System.IO.File.Exists("EWBP.txt"))
                return EP_GENEWB(dbPath, VouCode, yrPath, GSTIN);
            else
            {
                int rtnType = 0;
                int _customerId = 0;
                // A non-numeric CustomerID leaves _customerId at 0 and is rejected just below.
                int.TryParse(CustomerID, out _customerId);
                // GSP_DALREVAN.txt also turns off the connectivity check, so a missing connection
                // then surfaces as an ExecAPI failure.
                if (!System.IO.File.Exists("GSP_DALREVAN.txt") && AxMRDLLST91.MR.Internet() != 1)
                {
                    GlobalClass._lastError = NoInternet;
                    return rtnType;
                }
                if (_customerId == 0)
                {
                    GlobalClass._lastError = "Invalid CustomerID!";
                    return rtnType;
                }
                if (string.IsNullOrWhiteSpace(GSTIN))
                {
                    GlobalClass._lastError = "Invalid GSTIN!";
                    return rtnType;
                }
                // The licence check runs only when neither GSP_DALREVAN.txt nor GSP_SANDBOX.TXT
                // exists. Any reply other than "N", including "E", blocks generation with the same
                // EwbLicAlert text.
                if (!System.IO.File.Exists("GSP_DALREVAN.txt") && !System.IO.File.Exists("GSP_SANDBOX.TXT"))
                {
                    // The licence is checked with the code "A0001" here; ExecGSP004 passes "A0004"
                    // for cancellation.
                    string _strLic = AxMRDLLST91.MR.PAGLicensed(_customerId, "A0001");
                    if (_strLic == "E")
                    {
                        GlobalClass._lastError = string.Format(EwbLicAlert, _customerId, GSTIN);
                        return 0;
                    }
                    else if (_strLic != "N")
                    {
                        GlobalClass._lastError = string.Format(EwbLicAlert, _customerId, GSTIN);
                        return 0;
                    }
                }
                if (string.IsNullOrWhiteSpace(USERNAME))
                {
                    GlobalClass._lastError = "Invalid User!";
                    return rtnType;
                }
                if (string.IsNullOrWhiteSpace(PASSWORD))
                {
                    GlobalClass._lastError = "Invalid Password!";
                    return rtnType;
                }

                GlobalClass.WriteLog("ShowDialog", GlobalClass.LogType.Info);
                // The terms dialog appears on every call. Declining it returns 0 without setting
                // _lastError.
                FrmAgreeTerms frmAgreeTerms = new FrmAgreeTerms(TermsType.EWayBill);
                if (frmAgreeTerms.ShowDialog() != DialogResult.OK)
                {
                    frmAgreeTerms.Close();
                    return rtnType;
                }
                frmAgreeTerms.Close();

                try
                {
                    GspHandler _gspHandler = new GspHandler();
                    _gspHandler.CustomerID = CustomerID;
                    eWayBillHandler _eWayBillHandler = new eWayBillHandler(VouCode, yrPath, "", dbPath, GSTIN);
                    List<MultiEwayBill> multiEwayBills = _eWayBillHandler.GenerateData(_eWayBillHandler.LoadMiracleData());
                    // A true return from DisplayError stops the upload with 0 before any request
                    // is made; _lastError is not set here.
                    if (BelneBex.MR.DisplayError("E-WayBill Upload Failed", ""))
                    {
                        return rtnType;
                    }

                    DataTable TableContent = new DataTable();
                    TableContent.Columns.Add("Status");
                    TableContent.Columns.Add("Document No");
                    TableContent.Columns.Add("Eway Bill No");
                    TableContent.Columns.Add("Eway Bill Date");
                    TableContent.Columns.Add("Valid Upto Date");
                    TableContent.Columns.Add("Info");
                    // These hold the first failure whose message contains "2311 : ". It is applied
                    // after the loop and overrides the result.
                    bool isTurnOver5CroreLimitMessageShow = false;
                    string Turn_Over_5_Crore_Limit_Message = "";
                    // With a null or empty list, no request or dialog happens and 0 is returned,
                    // with _lastError unchanged unless set elsewhere.
                    if (multiEwayBills != null && multiEwayBills.Count > 0)
                    {
                        foreach (var multiEwayBill in multiEwayBills)
                        {
                            try
                            {
                                ApiParameters _apiParams = new ApiParameters();
                                _apiParams.ApiRequestData = new RequestData();
                                // Each document gets a fresh request id: a GUID with its hyphens
                                // removed and upper-cased, 32 hex characters.
                                _apiParams.ApiRequestData.RequestID = Guid.NewGuid().ToString().Replace("-", "").ToUpper();
                                _apiParams.ApiRequestData.GSTIN = GSTIN;
                                Dictionary<string, string> header_params = new Dictionary<string, string>();
                                // The header key here is "user_name", while ExecGSP002 sends
                                // "username".
                                header_params.Add("user_name", USERNAME);
                                header_params.Add("password", PASSWORD);
                                header_params.Add("gstin", GSTIN);
                                _apiParams.ApiRequestData.HeaderParameters = header_params;
                                _apiParams.ApiRequestData.QueryParameters = new Dictionary<string, string>();
                                _apiParams.ApiRequestData.Body = multiEwayBill.ewaybillData;
                                // Voucher details always come from the outer VouCode, even though
                                // the loop covers several documents.
                                _apiParams.ApiRequestData.OtherParameters = _gspHandler.GetVouDetails(yrPath, VouCode);

                                ResultData _resultData = _gspHandler.ExecAPI(GSP.GSP.Adaequare, API.GENEWAYBILL, _apiParams, rsPath);
                                if (_resultData.Success)
                                {
                                    A0001_RESP aOO1_RESP = (A0001_RESP)_resultData.ReturnObject;
                                    // The shared handler's VouCode is switched to this entry's
                                    // voucher before writing back, so each result lands on its own
                                    // voucher.
                                    _eWayBillHandler.VouCode = multiEwayBill.voucherCode;
                                    _eWayBillHandler.UpdateDetailsInMiracle(EWResType.Generate, aOO1_RESP);
                                    TableContent.Rows.Add("Success", multiEwayBill.ewaybillData.docNo, aOO1_RESP.ewayBillNo, aOO1_RESP.ewayBillDate, aOO1_RESP.validUpto, "");
                                }
                                else
                                {
                                    // Only the first such message is kept. Later ones are still
                                    // added to the table but do not replace it.
                                    if (_resultData.ReturnMessage.Contains("2311 : ") && !isTurnOver5CroreLimitMessageShow)
                                    {
                                        isTurnOver5CroreLimitMessageShow = true;
                                        Turn_Over_5_Crore_Limit_Message = _resultData.ReturnMessage;
                                        GlobalClass.WriteLog("Turn Over 5 Crore Limit Message ; " + _resultData.ReturnMessage, GlobalClass.LogType.Info);
                                    }
                                    TableContent.Rows.Add("Failed", multiEwayBill.ewaybillData.docNo, "", "", "", _resultData.ReturnMessage);
                                }
                            }
                            catch (Exception exDoc)
                            {
                                // A per-document catch records the failure as a row, so one bad
                                // document does not stop the rest.
                                TableContent.Rows.Add("Failed", multiEwayBill.ewaybillData.docNo, "", "", "", exDoc.Message);
                            }
                        }

                        // Only a single-row table with a failed status is treated as a failure.
                        // For example, two documents that both fail give two rows, so the summary
                        // is shown and 1 is returned.
                        if (TableContent.Rows.Count == 1 && TableContent.Rows[0]["Status"].ToString() == "Failed")
                        {
                            rtnType = 0;
                            GlobalClass._lastError = TableContent.Rows[0]["Info"].ToString();
                        }
                        else
                        {
                            rtnType = 1;
                            frmShowSummary frmShowSummary = new E_WayBill.frmShowSummary(TableContent);
                            frmShowSummary.ShowDialog();
                        }
                    }
                    // This runs after the summary, so even when other documents succeeded and 1
                    // was set, the result becomes 0 with the remembered message in _lastError.
                    if (isTurnOver5CroreLimitMessageShow)
                    {
                        rtnType = 0;
                        GlobalClass._lastError = Turn_Over_5_Crore_Limit_Message;
                    }
                }
                catch (Exception ex)
                {
                    GlobalClass._lastError = ex.Message;
                }
                return rtnType;
            }

        }

        /// <summary>
        /// Sends a vehicle update request. It checks credentials and terms, builds a VEHEWB request
        /// with a fresh request id in both the data and the headers, and calls ExecAPI with no
        /// response path. A success is saved and written back; either outcome is shown in a summary
        /// dialog. When logReq is "Y", the parameters are logged with the password masked and the
        /// request body is exported to ADQR_VEHEWB.txt.
        /// </summary>
        public static void ExecGSP002(string CustomerID, string GSTIN, string USERNAME, string PASSWORD, string dbPath, string VouCode, string yrPath, [Optional] string logReq)
        {

            // Unlike ExecGSP001, this check uses IsNullOrEmpty, so credentials made only of spaces
            // pass.
            if (string.IsNullOrEmpty(USERNAME) || string.IsNullOrEmpty(PASSWORD))
            {
                MessageBox.Show("Please Provide GSP Details (Username & Password)", "GSP EWay Bill", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            FrmAgreeTerms frmAgreeTerms = new FrmAgreeTerms(TermsType.EWayBill);
            if (frmAgreeTerms.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            frmAgreeTerms.Close();

            CustomerID = "39531";

            DataTable DT = new DataTable();
            if (logReq == "Y")
            {
                // The password is replaced by "****" before logging, while the user name and paths
                // are written as given.
                GlobalClass.WriteLog(string.Format("Parameter Info :- CustomerID:\"{0}\" GSTIN:\"{1}\" USERNAME:\"{2}\" PASSWORD:\"{3}\" dbPath:\"{4}\" VoucherCode:\"{5}\" YearPath:\"{6}\" ", CustomerID, GSTIN, USERNAME, "****", dbPath, VouCode, yrPath), GlobalClass.LogType.Info);
            }

            GspHandler _gspHandler = new GspHandler();
            _gspHandler.CustomerID = CustomerID;
            ApiParameters _apiParams = new ApiParameters();
            _apiParams.Testing = true;
            _apiParams.ApiRequestData = new RequestData();
            GlobalClass.WriteLog("ExecGSP002 - Started In " + (_apiParams.Testing ? "TEST" : "LIVE") + " MODE", GlobalClass.LogType.Info);

            _apiParams.ApiRequestData.RequestID = Guid.NewGuid().ToString().Replace("-", "").ToUpper();

            Dictionary<string, string> query_params = new Dictionary<string, string>();
            query_params.Add("action", "VEHEWB");
            _apiParams.ApiRequestData.QueryParameters = query_params;

            Dictionary<string, string> header_params = new Dictionary<string, string>();
            header_params.Add("username", USERNAME);
            header_params.Add("password", PASSWORD);
            header_params.Add("gstin", GSTIN);
            header_params.Add("requestid", _apiParams.ApiRequestData.RequestID);
            _apiParams.ApiRequestData.HeaderParameters = header_params;
            // This handler receives the request id as its third argument, where the other methods
            // pass an empty string.
            eWayBillHandler eWayBillHandler = new eWayBillHandler(VouCode, yrPath, _apiParams.ApiRequestData.RequestID, dbPath, GSTIN);
            if (eWayBillHandler != null)
            {
                UpdateVehicle updateVehicle = new UpdateVehicle();
                updateVehicle.EwbNo = "9876543210";
                updateVehicle.VehicleNo = "";
                updateVehicle.FromPlace = "";
                updateVehicle.FromState = 0;
                updateVehicle.ReasonCode = "";
                updateVehicle.ReasonRem = "";
                updateVehicle.TransDocNo = "";
                updateVehicle.TransDocDate = "";
                updateVehicle.TransMode = "";

                _apiParams.ApiRequestData.Body = updateVehicle;

                if (logReq == "Y")
                {
                    Class.Utilities.Json_Export(_apiParams.ApiRequestData.Body, "ADQR_VEHEWB.txt");
                }

                ResultData _resultData = _gspHandler.ExecAPI(GSP.GSP.Adaequare, API.VEHEWB, _apiParams, "");
                if (_resultData.Success)
                {
                    A0002_RESP _resp = (A0002_RESP)_resultData.ReturnObject;
                    eWayBillHandler.SaveResponse(JsonConvert.SerializeObject(_resp, Formatting.Indented), EWResType.Generate);
                    eWayBillHandler.UpdateDetailsInMiracle(EWResType.UpdtVehicle, _resp);

                    DT.Columns.Add("Status");
                    DT.Columns.Add("Eway Bill No");
                    DT.Columns.Add("Veh. Update Date");
                    DT.Columns.Add("Veh. Valid Upto Date");

                    DT.Rows.Add("Success", updateVehicle.EwbNo, _resp.vehUpdDate, _resp.validUpto);

                    frmShowSummary frmShowSummary = new E_WayBill.frmShowSummary(DT);
                    frmShowSummary.ShowDialog();
                }
                else
                {
                    // The error table has its own two columns, so the same summary form shows
                    // either layout.
                    DT.Columns.Add("Status");
                    DT.Columns.Add("Error Message");
                    DT.Rows.Add("Error", _resultData.ReturnMessage);

                    frmShowSummary frmShowSummary = new E_WayBill.frmShowSummary(DT);
                    frmShowSummary.ShowDialog();
                }
            }
            else
            {
                GlobalClass.WriteLog("Input Data Not Found (Null eWayBillHandler)", GlobalClass.LogType.Info);
            }
            // The method returns nothing, so the caller learns the outcome only from the dialogs
            // and the log.
            GlobalClass.WriteLog("ExecGSP002 - Finished", GlobalClass.LogType.Info);

        }

        /// <summary>
        /// Cancel EWayBill
        /// </summary>
        public static int ExecGSP004(string CustomerID, string GSTIN, string USERNAME, string PASSWORD, string ewbNo, string cancelCode, string cancelRemark, string VouCode, string yrPath, string rsPath)
        {
            // Cancels an e-way bill. With EWBP.txt present it delegates to EP_CENEWB; otherwise it
            // runs the same connectivity, customer, GSTIN, licence, credential and terms gate as
            // ExecGSP001 and then calls ExecAPI with a CancelEWB body. 1 is returned only on a
            // successful response.
            if (System.IO.File.Exists("EWBP.txt"))
                return EP_CENEWB(ewbNo, cancelCode, cancelRemark, yrPath);
            else
            {
                int rtnType = 0;
                int _customerId;
                // If CustomerID is not numeric, TryParse sets _customerId to 0, and the check
                // below rejects it.
                int.TryParse(CustomerID, out _customerId);
                if (!System.IO.File.Exists("GSP_DALREVAN.txt") && AxMRDLLST91.MR.Internet() != 1)
                {
                    GlobalClass._lastError = NoInternet;
                    return 0;
                }
                if (_customerId == 0)
                {
                    GlobalClass._lastError = "Invalid CustomerID!";
                    return rtnType;
                }
                if (string.IsNullOrWhiteSpace(GSTIN))
                {
                    GlobalClass._lastError = "Invalid GSTIN!";
                    return rtnType;
                }
                if (!System.IO.File.Exists("GSP_DALREVAN.txt") && !System.IO.File.Exists("GSP_SANDBOX.TXT"))
                {
                    string _strLic = AxMRDLLST91.MR.PAGLicensed(_customerId, "A0004");
                    if (_strLic == "E")
                    {
                        GlobalClass._lastError = string.Format(EwbLicAlert, _customerId, GSTIN);
                        return 0;
                    }
                    else if (_strLic != "N")
                    {
                        GlobalClass._lastError = string.Format(EwbLicAlert, _customerId, GSTIN);
                        return 0;
                    }
                }
                if (string.IsNullOrWhiteSpace(USERNAME))
                {
                    GlobalClass._lastError = "Invalid User!";
                    return rtnType;
                }
                if (string.IsNullOrWhiteSpace(PASSWORD))
                {
                    GlobalClass._lastError = "Invalid Password!";
                    return rtnType;
                }

                FrmAgreeTerms frmAgreeTerms = new FrmAgreeTerms(TermsType.EWayBill);
                if (frmAgreeTerms.ShowDialog() != DialogResult.OK)
                {
                    return rtnType;
                }
                frmAgreeTerms.Close();
                try
                {
                    GspHandler _gspHandler = new GspHandler();
                    _gspHandler.CustomerID = CustomerID;
                    ApiParameters _apiParams = new ApiParameters();
                    _apiParams.ApiRequestData = new RequestData();
                    _apiParams.ApiRequestData.RequestID = Guid.NewGuid().ToString().Replace("-", "").ToUpper();
                    Dictionary<string, string> header_params = new Dictionary<string, string>();
                    header_params.Add("user_name", USERNAME);
                    header_params.Add("password", PASSWORD);
                    header_params.Add("gstin", GSTIN);
                    _apiParams.ApiRequestData.HeaderParameters = header_params;
                    _apiParams.ApiRequestData.QueryParameters = new Dictionary<string, string>();
                    _apiParams.ApiRequestData.GSTIN = GSTIN;
                    // Voucher details are attached so the request can be associated with the
                    // voucher being cancelled.
                    _apiParams.ApiRequestData.OtherParameters = _gspHandler.GetVouDetails(yrPath, VouCode);

                    CancelEWB cancelEWB = new CancelEWB();
                    // A non-numeric e-way bill number or cancel code throws here, and the catch
                    // returns 0 with the parse error in _lastError.
                    cancelEWB.ewbNo = long.Parse(ewbNo);
                    cancelEWB.cancelRmrk = cancelRemark;
                    cancelEWB.cancelRsnCode = Convert.ToInt32(cancelCode);
                    _apiParams.ApiRequestData.Body = cancelEWB;

                    ResultData _resultData = _gspHandler.ExecAPI(GSP.GSP.Adaequare, API.CANEWB, _apiParams, rsPath);
                    if (_resultData.Success)
                    {
                        A0004_RESP cancelResp = (A0004_RESP)_resultData.ReturnObject;

                        DataTable TableContent = new DataTable();
                        TableContent.Columns.Add("Status");
                        TableContent.Columns.Add("Eway Bill No");
                        TableContent.Columns.Add("Cancelled Date");
                        // Unlike EP_CENEWB, the number and date shown here come from the response
                        // rather than from the input and the local clock.
                        TableContent.Rows.Add("Success", cancelResp.EwayBillNo, cancelResp.CancelDate);

                        rtnType = 1;
                        frmShowSummary frmShowSummary = new E_WayBill.frmShowSummary(TableContent);
                        frmShowSummary.ShowDialog();
                    }
                    else
                    {
                        // A gateway failure is both shown to the user and kept in _lastError, and
                        // 0 is returned.
                        MessageBox.Show(_resultData.ReturnMessage, "Miracle EWB", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        GlobalClass._lastError = _resultData.ReturnMessage;
                    }

                }
                catch (Exception ex)
                {
                    GlobalClass._lastError = ex.Message;
                }
                return rtnType;
            }
        }
        #endregion

    }
}
