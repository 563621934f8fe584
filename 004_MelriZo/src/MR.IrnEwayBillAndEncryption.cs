/*
 * Wraps two e-Way Bill calls to a GSP service, a pair of AES text helpers and a guarded zip
 * extractor. Both e-Way Bill methods follow one path: clear GlobalClass._lastError, check
 * connectivity and required inputs, check the licence, build an ApiParameters request with
 * credential headers and a fresh request id, then hand it to GspHandler.ExecAPI. They return 1 on
 * success and 0 otherwise, leaving the reason in GlobalClass._lastError for the caller to read.
 * Encrypt and Decrypt derive the same 16-byte key from a string, so Decrypt reverses Encrypt only
 * when given the same key. ExtractZipFile relies on IsEntryInsideFolder to keep every extracted
 * entry under the destination folder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using BelneBex;
using MelriZo.GSP;
using MelriZo.GSP.Models.eInvoice;
using Ionic.Zlib;
using RestSharp;
using BelneBex.eInvoice;
using BelneBex.EWAYBILL;
using System.Text.RegularExpressions;
using AxMRDLLGT95;
namespace MelriZo
{
    public partial class MR
    {
        #region GSP_API
        private static GT95 objGP = null;
        private static GT95EWB objEP = null;
        private static GT95EINV objEINV = null;
        /// <summary>
        /// Format template shared by both GSP methods for a failed licence check: {0} takes the
        /// customer id and {1} the GSTIN.
        /// </summary>
        static string eInvLicAlert = "Customer Id {0} and/or GSTIN {1} are not registered for E-Invoice (Auto).";
        static string EwbLicAlert = "Customer Id {0} and/or GSTIN {1} are not registered for Ewaybill (Auto).";
        public static string ColSep = "#C#";
        public static string RawSep = "#R#";

        /// <summary>
        /// Cancel E-Way Bill which is generated from IRN.
        /// </summary>
        /// <param name="vouCode">Voucher Code</param>
        /// <param name="rsPath">Result Strings Path</param>
        public static int ExecGSP0031(string gstin, string ewbNo, string CustomerID, string UserName, string Password, string canResion, string canRemarks,
            string dbPath, string vouCode, string rsPath)
        {
            // The error text is cleared first, so a caller that sees 0 reads only the reason from
            // this call.
            GlobalClass._lastError = "";
            int ret = 0;
            int outValue = 0;
            // A non-numeric id leaves outValue at 0, the same as an id of "0", so both are
            // rejected by the check below.
            int.TryParse(CustomerID, out outValue);
            // The connectivity check is skipped when GSP_RKIT.txt exists in the current working
            // directory.
            if (File.Exists("GSP_RKIT.txt") == false)
            {
                if (AxMRDLLST91.MR.Internet() != 1)
                {
                    GlobalClass._lastError = NoInternet;
                    return 0;
                }
            }
            if (outValue == 0)
            {
                GlobalClass._lastError = "Invalid CustomerID!";
                return ret;
            }
            if (string.IsNullOrWhiteSpace(gstin))
            {
                GlobalClass._lastError = "Invalid GSTIN!";
                return ret;
            }
            if (string.IsNullOrWhiteSpace(UserName))
            {
                GlobalClass._lastError = "Invalid User!";
                return ret;
            }
            if (string.IsNullOrWhiteSpace(Password))
            {
                GlobalClass._lastError = "Invalid Password!";
                return ret;
            }
            if (string.IsNullOrWhiteSpace(ewbNo))
            {
                GlobalClass._lastError = "Invalid eWayBill Number!";
                return ret;
            }
            // The licence lookup runs only when neither GSP_RKIT.txt nor GSP_SANDBOX.TXT exists;
            // any result other than "N" stops the call here.
            if (!File.Exists("GSP_RKIT.txt") && !File.Exists("GSP_SANDBOX.TXT"))
            {
                if (AxMRDLLST91.MR.PAGLicensed(outValue, "A0031") != "N")
                {
                    GlobalClass._lastError = string.Format(eInvLicAlert, CustomerID, gstin);
                    return ret;
                }
            }
            try
            {
                GspHandler gsp = new GspHandler();
                gsp.CustomerID = CustomerID;

                ApiParameters reqObject = new ApiParameters();
                reqObject.ApiRequestData = new GSP.Models.RequestData();
                // A GUID with its hyphens removed and upper-cased gives a 32-character hex id,
                // sent both as a header and as the request's RequestID.
                reqObject.ApiRequestData.RequestID = Guid.NewGuid().ToString().Replace("-", "").ToUpper();
                Dictionary<string, string> dict = new Dictionary<string, string>();
                // Credentials and GSTIN are trimmed before they go into the headers; the blank
                // checks above already rejected whitespace-only values.
                dict.Add("user_name", UserName.Trim());
                dict.Add("password", Password.Trim());
                dict.Add("gstin", gstin.Trim());
                dict.Add("requestid", reqObject.ApiRequestData.RequestID);
                reqObject.ApiRequestData.HeaderParameters = dict;
                reqObject.ApiRequestData.QueryParameters = new Dictionary<string, string>();

                GSP.Models.eInvoice.CanceleEwayBill canceleIRNdocument = new GSP.Models.eInvoice.CanceleEwayBill();
                canceleIRNdocument.cancelRmrk = canRemarks;
                canceleIRNdocument.cancelRsnCode = canResion;
                canceleIRNdocument.ewbNo = ewbNo;

                reqObject.ApiRequestData.Body = canceleIRNdocument;
                reqObject.ApiRequestData.GSTIN = gstin;

                // Set Other Parameters
                reqObject.ApiRequestData.OtherParameters = gsp.GetVouDetails(dbPath, vouCode);
                // ExecAPI receives the voucher details from GetVouDetails together with rsPath; a
                // failed result's ReturnMessage becomes the last error and the method returns 0.
                ResultData rData = gsp.ExecAPI(GSP.GSP.Adaequare, API.CAN_EWB, reqObject, rsPath);
                if (rData.Success)
                {
                    MessageBox.Show(@"e-Way Bill Cancelled Successfully.", @"Brightbook Ledger Suite", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    ret = 1;
                }
                else
                {
                    GlobalClass._lastError = rData.ReturnMessage;
                }
            }
            catch (Exception ex)
            {
                GlobalClass._lastError = ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// Generate E-Way Bill from IRN.
        /// </summary>
        public static int ExecGSP0030(string gstin, string irn, string CustomerID,
           string UserName, string Password, string dbPath, string vouCode, string dispatchCode, string dispatchStatCd, string rsPath)
        {
            // Generates an e-Way Bill for an existing IRN from the voucher's transport and
            // dispatch data, validating that data locally before any API call.
            GlobalClass.WriteLog("GT92.GT257 Start", GlobalClass.LogType.Info);
            BelneBex.GlobalClass.LogRemove(GlobalClass.logFile);
            GlobalClass._lastError = "";
            int ret = 0;
            int outValue = 0;
            int.TryParse(CustomerID, out outValue);
            if (File.Exists("GSP_RKIT.txt") == false)
            {
                if (AxMRDLLST91.MR.Internet() != 1)
                {
                    GlobalClass._lastError = NoInternet;
                    return ret;
                }
            }
            if (outValue == 0)
            {
                GlobalClass._lastError = "Invalid CustomerID!";
                return ret;
            }
            if (string.IsNullOrWhiteSpace(gstin))
            {
                GlobalClass._lastError = "Invalid GSTIN!";
                return ret;
            }
            if (string.IsNullOrWhiteSpace(UserName))
            {
                GlobalClass._lastError = "Invalid User!";
                return ret;
            }
            if (string.IsNullOrWhiteSpace(Password))
            {
                GlobalClass._lastError = "Invalid Password!";
                return ret;
            }
            if (string.IsNullOrWhiteSpace(irn))
            {
                GlobalClass._lastError = "Invalid Irn!";
                return ret;
            }
            try
            {
                // Same licence rule as cancellation: skipped when either marker file exists,
                // otherwise any result other than "N" ends the call with 0.
                if (!File.Exists("GSP_RKIT.txt") && !File.Exists("GSP_SANDBOX.TXT"))
                {
                    if (AxMRDLLST91.MR.PAGLicensed(outValue, "A0030") != "N")
                    {
                        GlobalClass._lastError = string.Format(eInvLicAlert, CustomerID, gstin);
                        return ret;
                    }
                }
                GlobalClass.WriteLog("GSPHandler Process", GlobalClass.LogType.Info);
                GspHandler gsp = new GspHandler();
                gsp.CustomerID = CustomerID;

                ApiParameters reqObject = new ApiParameters();
                reqObject.ApiRequestData = new GSP.Models.RequestData();
                reqObject.ApiRequestData.RequestID = Guid.NewGuid().ToString().Replace("-", "").ToUpper();
                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("user_name", UserName.Trim());
                dict.Add("password", Password.Trim());
                dict.Add("gstin", gstin.Trim());
                dict.Add("requestid", reqObject.ApiRequestData.RequestID);
                reqObject.ApiRequestData.HeaderParameters = dict;
                reqObject.ApiRequestData.QueryParameters = new Dictionary<string, string>();

                // The handler is bound to dbPath and is reused after the API call. Its dVoucherDt
                // and cVoucherNo fields are read only after GetEwayBillDetailsIRN has run.
                eInvoiceHandler einvService = new eInvoiceHandler(dbPath);
                einvService.dispatchStCd = dispatchStatCd;

                GlobalClass.WriteLog("Generate EWB Details from IRN", GlobalClass.LogType.Info);
                GenEwbFromIrn genEWBIRNdocument = new GenEwbFromIrn();
                EwbdtlsIRN ewbData = einvService.GetEwayBillDetailsIRN(vouCode, dispatchCode);

                // Set EWB Details
                GlobalClass.WriteLog("Assign EWB Details from IRN", GlobalClass.LogType.Info);
                genEWBIRNdocument.Irn = irn;
                genEWBIRNdocument.TrnDocDt = ewbData.TransDocDt;
                // Dates are expected as dd/MM/yyyy. An unparseable date leaves outDate at
                // DateTime.MinValue, which fails the comparison unless the voucher date is also
                // MinValue.
                if (!string.IsNullOrWhiteSpace(ewbData.TransDocDt))
                {
                    DateTime outDate;
                    DateTime.TryParseExact(ewbData.TransDocDt, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out outDate);
                    if (outDate < einvService.dVoucherDt)
                    {
                        GlobalClass._lastError = "Transporter document date can not be earlier than the invoice date.";
                        return ret;
                    }
                }

                if (!string.IsNullOrWhiteSpace(ewbData.TransDocNo))
                {
                    genEWBIRNdocument.TrnDocNO = ewbData.TransDocNo;
                    // Validating transport document.
                    GlobalClass.WriteLog("EWB Details : TransDocNo Validation", GlobalClass.LogType.Info);
                    // The first character must be a letter or digit; later characters may also be
                    // '/' or '-'. For example "AB/12-3" passes and "/AB12" fails. The trimmed
                    // value is tested, but the untrimmed value is the one sent.
                    var regexTrnDocNo = new Regex("^[a-zA-Z0-9]{1}[a-zA-Z0-9/-]*$");
                    var regexTrnDocNoResult = regexTrnDocNo.Match(ewbData.TransDocNo.Trim());
                    if (!regexTrnDocNoResult.Success)
                    {
                        GlobalClass._lastError = @"The feild Transport document number must match the regular expression '^[a-zA-Z09]{1}[a-zA-Z0-9-/]*$'";
                        return ret;
                    }
                }
                if (!string.IsNullOrWhiteSpace(ewbData.TransId))
                {
                    // A 14-character transporter id is rejected; ids of 15 or more characters
                    // pass, and a blank id is left out of the request.
                    if (ewbData.TransId.Length < 15)
                    {
                        GlobalClass._lastError = "Transporter ID must be with a minimum length of 15. Transporter ID : " + ewbData.TransId;
                        return ret;
                    }
                    genEWBIRNdocument.TransId = ewbData.TransId;
                }
                genEWBIRNdocument.TransMode = ewbData.TransMode;
                genEWBIRNdocument.TransName = ewbData.TransName;
                if (!string.IsNullOrWhiteSpace(ewbData.VehNo))
                {
                    genEWBIRNdocument.VehNo = ewbData.VehNo;
                }
                genEWBIRNdocument.VehType = ewbData.VehType;
                genEWBIRNdocument.Distance = ewbData.Distance;

                // Dispatch details are optional. When present, name, Addr1 and location must each
                // be 3 to 100 characters. Addr2 is checked only when non-blank, and a lone "," in
                // Addr1 counts as empty.
                if (ewbData.DispDtls != null)
                {
                    if (string.IsNullOrWhiteSpace(ewbData.DispDtls.Nm))
                    {
                        GlobalClass._lastError = "Please enter valid dispatch name.";
                        return ret;
                    }
                    else if (ewbData.DispDtls.Nm.Length < 3 || ewbData.DispDtls.Nm.Length > 100)
                    {
                        GlobalClass._lastError = "The field Dispatch Name must be a string with a minimum length of 3 and a maximum length of 100.";
                        return ret;
                    }
                    if (string.IsNullOrWhiteSpace(ewbData.DispDtls.Addr1) || ewbData.DispDtls.Addr1 == ",")
                    {
                        GlobalClass._lastError = "Please enter valid dispatch address1.";
                        return ret;
                    }
                    else if (ewbData.DispDtls.Addr1.Length < 3 || ewbData.DispDtls.Addr1.Length > 100)
                    {
                        GlobalClass._lastError = "The field Dispatch Address1 must be a string with a minimum length of 3 and a maximum length of 100.";
                        return ret;
                    }
                    if (!string.IsNullOrWhiteSpace(ewbData.DispDtls.Addr2))
                    {
                        if (ewbData.DispDtls.Addr2.Length < 3 || ewbData.DispDtls.Addr2.Length > 100)
                        {
                            GlobalClass._lastError = "The field Dispatch Address2 must be a string with a minimum length of 3 and a maximum length of 100.";
                            return ret;
                        }
                    }
                    if (string.IsNullOrWhiteSpace(ewbData.DispDtls.Loc))
                    {
                        GlobalClass._lastError = "Please enter valid dispatch location.";
                        return ret;
                    }
                    else if (ewbData.DispDtls.Loc.Length < 3 || ewbData.DispDtls.Loc.Length > 100)
                    {
                        GlobalClass._lastError = "The field Dispatch City must be a string with a minimum length of 3 and a maximum length of 100.";
                        return ret;
                    }
                    // The PIN must print as exactly six digits. For example 560001 passes, while
                    // 56001 (five digits) and 0 fail.
                    if (ewbData.DispDtls.Pin == 0 || ewbData.DispDtls.Pin.ToString().Length != 6)
                    {
                        GlobalClass._lastError = "Please enter valid dispatch pincode.";
                        return ret;
                    }
                    if (string.IsNullOrWhiteSpace(ewbData.DispDtls.Stcd))
                    {
                        GlobalClass._lastError = "Please enter valid dispatch state.";
                        return ret;
                    }

                    // Set Dispatch Details
                    GlobalClass.WriteLog("Assign EWB Dispatch Details from IRN", GlobalClass.LogType.Info);
                    // Only fields that passed the checks above are copied into a fresh
                    // DispDetails, so invalid dispatch data never reaches the request.
                    genEWBIRNdocument.DispDtls = new DispDetails();
                    genEWBIRNdocument.DispDtls.Addr1 = ewbData.DispDtls.Addr1;
                    genEWBIRNdocument.DispDtls.Addr2 = ewbData.DispDtls.Addr2;
                    genEWBIRNdocument.DispDtls.Loc = ewbData.DispDtls.Loc;
                    genEWBIRNdocument.DispDtls.Nm = ewbData.DispDtls.Nm;
                    genEWBIRNdocument.DispDtls.Pin = ewbData.DispDtls.Pin;
                    genEWBIRNdocument.DispDtls.Stcd = ewbData.DispDtls.Stcd;
                }
                // Set Export Shipping Details
                if (ewbData.ExpShipDtls != null)
                {
                    GlobalClass.WriteLog("Assign Export Ship Details from IRN", GlobalClass.LogType.Info);
                    // Export shipping details are copied field by field without local validation,
                    // unlike dispatch details.
                    genEWBIRNdocument.ExpShipDtls = new ExpShipDetails();
                    genEWBIRNdocument.ExpShipDtls.Addr1 = ewbData.ExpShipDtls.Addr1;
                    genEWBIRNdocument.ExpShipDtls.Addr2 = ewbData.ExpShipDtls.Addr2;
                    genEWBIRNdocument.ExpShipDtls.Loc = ewbData.ExpShipDtls.Loc;
                    genEWBIRNdocument.ExpShipDtls.Pin = ewbData.ExpShipDtls.Pin;
                    genEWBIRNdocument.ExpShipDtls.Stcd = ewbData.ExpShipDtls.Stcd;
                }


                // Trasport Mode 
                if (genEWBIRNdocument.TransMode == "1" && string.IsNullOrWhiteSpace(genEWBIRNdocument.VehNo))
                {
                    genEWBIRNdocument.TransMode = null;
                }

                reqObject.ApiRequestData.Body = genEWBIRNdocument;
                reqObject.ApiRequestData.GSTIN = gstin;

                // Set Other Parameters
                reqObject.ApiRequestData.OtherParameters = gsp.GetVouDetails(dbPath, vouCode);
                GlobalClass.WriteLog("Execute API", GlobalClass.LogType.Info);
                ResultData resultObject = gsp.ExecAPI(GSP.GSP.Adaequare, API.GEN_EWB_FROM_IRN, reqObject, rsPath);
                if (resultObject.Success)
                {
                    GlobalClass.WriteLog("Execute API Succesfully", GlobalClass.LogType.Info);
                    // On success, ReturnObject is cast to eWayBillResponse; a result carrying
                    // another type would throw and be caught below as the last error.
                    GSP.Models.Response.eWayBillResponse objEWB = (GSP.Models.Response.eWayBillResponse)resultObject.ReturnObject;
                    DateTime outvalEWayBillDate = new DateTime(1899, 12, 30);
                    DateTime outvalEWayBillValidDate = new DateTime(1899, 12, 30);
                    // The e-Way Bill date is parsed as yyyy-MM-dd HH:mm:ss in local time.
                    DateTime.TryParseExact(objEWB.EwbDt, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeLocal, out outvalEWayBillDate);

                    // Handling month in date.
                    GlobalClass.WriteLog("EwbValidTill Date : " + objEWB.EwbValidTill, GlobalClass.LogType.Info);
                    // A validity value containing 'M', such as one ending in AM or PM, is parsed
                    // with Convert.ToDateTime under the current culture and rewritten as
                    // yyyy-MM-dd HH:mm:ss. The next exact parse and the displayed text then share
                    // one format.
                    if (objEWB.EwbValidTill.Contains('M'))
                    {
                        DateTime outValEwbValidTill = Convert.ToDateTime(objEWB.EwbValidTill);
                        objEWB.EwbValidTill = outValEwbValidTill.ToString("yyyy-MM-dd HH:mm:ss");
                        GlobalClass.WriteLog("EwbValidTill Date after format change : " + objEWB.EwbValidTill, GlobalClass.LogType.Info);
                    }
                    DateTime.TryParseExact(objEWB.EwbValidTill, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeLocal, out outvalEWayBillValidDate);
                    // The new e-Way Bill number and both dates are written back against vouCode
                    // before the result is shown.
                    einvService.SaveeWayBillResponse(objEWB.EwbNo, outvalEWayBillDate, outvalEWayBillValidDate, vouCode);

                    // Column names are the keys used to fill the row, while Captions hold the
                    // display titles applied to the grid headers below.
                    DataTable dtMsg = new DataTable();
                    dtMsg.Columns.Add(new DataColumn() { Caption = "Invoice No.", ColumnName = "invno" });
                    dtMsg.Columns.Add(new DataColumn() { Caption = "IRN", ColumnName = "irn" });
                    dtMsg.Columns.Add(new DataColumn() { Caption = "E-Way Bill No.", ColumnName = "ewbno" });
                    dtMsg.Columns.Add(new DataColumn() { Caption = "Valid From", ColumnName = "ewbdate" });
                    dtMsg.Columns.Add(new DataColumn() { Caption = "Valid Till", ColumnName = "ewbvalidto" });

                    var row = dtMsg.NewRow();
                    row["invno"] = einvService.cVoucherNo;
                    row["irn"] = irn;
                    row["ewbno"] = objEWB.EwbNo;
                    row["ewbdate"] = objEWB.EwbDt;
                    row["ewbvalidto"] = objEWB.EwbValidTill;
                    dtMsg.Rows.Add(row);
                    dtMsg.AcceptChanges();

                    var msgBox = new FrmEWayBill(dtMsg);
                    msgBox.Text = "E-Way Bill from IRN Generated Successfully";
                    foreach (DataGridViewColumn column in msgBox.dataGridView1.Columns)
                    {
                        // A header holding a column name is swapped for that column's Caption, so
                        // "ewbno" becomes "E-Way Bill No.".
                        column.HeaderText = dtMsg.Columns[column.HeaderText].Caption;
                    }
                    // The dialog is modal, so the method returns 1 only after the user closes it.
                    msgBox.ShowDialog();
                    ret = 1;
                }
                else
                {
                    GlobalClass.WriteLog("Execute API Failed" + resultObject.ReturnMessage, GlobalClass.LogType.Info);
                    GlobalClass._lastError = resultObject.ReturnMessage;
                }
            }
            catch (Exception ex)
            {
                GlobalClass._lastError = ex.Message;
            }
            return ret;
        }

        #endregion

        #region EncryptionTools
        /// <summary>
        /// Encrypt The Plain Text and return Encrypted Text.
        /// </summary>
        /// <param name="textToEncr">Text To Be Encrypted.</param>
        /// <param name="key">Encryption Key.</param>
        public static string Encrypt(string textToEncr, string key)
        {
            try
            {
                // Rijndael with a 128-bit block is AES; here it runs in CBC mode with PKCS7
                // padding and a 128-bit key.
                RijndaelManaged rijndaelManaged = new RijndaelManaged
                {
                    Mode = CipherMode.CBC,
                    Padding = PaddingMode.PKCS7,
                    KeySize = 128,
                    BlockSize = 128
                };

                // The key is taken as UTF-8 bytes, and the first 16 bytes are used. A 20-byte key
                // loses its last 4 bytes; a 10-byte key is padded with 6 zero bytes. Characters of
                // more than one byte count by bytes, not characters.
                var keyArr = Encoding.UTF8.GetBytes(key);
                byte[] keyBytes = new byte[16];
                int len = keyArr.Length;

                if (len > keyBytes.Length)
                {
                    len = keyBytes.Length;
                }

                Array.Copy(keyArr, keyBytes, len);
                rijndaelManaged.Key = keyBytes;
                rijndaelManaged.IV = keyBytes;

                ICryptoTransform encrTransform = rijndaelManaged.CreateEncryptor();

                var inputBytes = Encoding.UTF8.GetBytes(textToEncr);
                // The ciphertext is returned as Base64. Any exception, such as a null text or key,
                // yields "" instead of propagating.
                return Convert.ToBase64String(encrTransform.TransformFinalBlock(inputBytes, 0, inputBytes.Length));
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Decrypt the Encrypted Text and return Text.
        /// </summary>
        /// <param name="textToDecr">The Encrypted Test To decrypt.</param>
        /// <param name="key">Encryption Key.</param>
        public static string Decrypt(string textToDecr, string key)
        {
            try
            {
                RijndaelManaged rijndaelManaged = new RijndaelManaged
                {
                    Mode = CipherMode.CBC,
                    Padding = PaddingMode.PKCS7,
                    KeySize = 128,
                    BlockSize = 128
                };

                // Invalid Base64 throws here and is returned as "". A wrong key usually fails at
                // the padding check in TransformFinalBlock and gives "" as well.
                byte[] encryptedBytes = Convert.FromBase64String(textToDecr);

                var keyArr = Encoding.UTF8.GetBytes(key);
                byte[] keyBytes = new byte[16];
                int len = keyArr.Length;

                if (len > keyBytes.Length)
                {
                    len = keyBytes.Length;
                }

                // The key is derived exactly as in Encrypt, so the same key string must be given
                // to both methods.
                Array.Copy(keyArr, keyBytes, len);
                rijndaelManaged.Key = keyBytes;
                rijndaelManaged.IV = keyBytes;

                byte[] plainText = rijndaelManaged.CreateDecryptor().TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);
                return Encoding.UTF8.GetString(plainText);
            }
            catch
            {
                return "";
            }
        }
        #endregion

        #region GSTR1_Zip_file_download
        /// <summary>
        /// Unzip store excel file to the path specified
        /// </summary>
        /// <param name="sourcepath">path where zip file store</param>
        /// <param name="destinationpath">destinationpath where you want extract your file</param>
        /// <returns>Return extracted file name</returns>
        private static string ExtractZipFile(string sourcepath, string destinationpath)
        {
            string filename = "";
            try
            {
                // If the file is missing, nothing is extracted and "" is returned. An error during
                // reading or extraction is logged and also gives "", or the name of the last entry
                // extracted before the error.
                if (File.Exists(Path.Combine(sourcepath)))
                {
                    // The whole archive is read into memory first, so the zip file itself is not
                    // held open while entries are written.
                    using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(Path.Combine(sourcepath))))
                    {
                        using (Ionic.Zip.ZipFile zf = Ionic.Zip.ZipFile.Read(ms))
                        {
                            foreach (Ionic.Zip.ZipEntry z in zf)
                            {
                                // Entries whose resolved path would fall outside destinationpath
                                // are logged and skipped while the rest are still extracted.
                                if (!IsEntryInsideFolder(destinationpath, z.FileName))
                                {
                                    GlobalClass.WriteLog(string.Format("Skipped zip entry outside destination folder: {0}", z.FileName), GlobalClass.LogType.Error);
                                    continue;
                                }
                                z.Extract(destinationpath, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                                // Updated per entry, so with several entries only the last one's
                                // name is returned.
                                filename = z.FileName;
                            }
                        }
                        ms.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(string.Format("Error while extracting zip file: {0}", ex.Message), GlobalClass.LogType.Error);
            }
            return filename;
        }

        /// <summary>
        /// Resolves entryName against baseFolder and reports whether the result stays inside it.
        /// For example, with base C:\out, "..\x.txt" resolves to C:\x.txt and returns false.
        /// </summary>
        private static bool IsEntryInsideFolder(string baseFolder, string entryName)
        {
            try
            {
                // An empty or null base folder resolves against the current directory.
                string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
                // The trailing separator stops a sibling such as C:\outside from passing the
                // prefix test for C:\out.
                if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    root += Path.DirectorySeparatorChar;
                }
                string target = Path.GetFullPath(Path.Combine(root, entryName));
                // The comparison ignores case. Any path error, such as invalid characters, is
                // caught below and treated as outside.
                return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion
    }
}
