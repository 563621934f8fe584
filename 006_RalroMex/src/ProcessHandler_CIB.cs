/*
 * Runs one CIB banking request for MR's CIB_ entry points. Process first rejects requests missing
 * common or action-specific fields with a FAILURE reply. Then, inside a ControlLibrary.FrmWait
 * wait form, it stamps the payload with the action name, the API version and client machine
 * details, serializes and encrypts it, and sends it through APIHandler_CIB. Most replies are
 * returned exactly as received. Only A002 statement replies are parsed and written into a local
 * database, leaving a bare success status for the caller. As in ProcessHandler, results leave the
 * lambda through the responseString field and the errorMessage local.
 */
using RalroMex.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.IO;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace RalroMex
{
    class ProcessHandler_CIB
    {
        APIHandler_CIB apiHandler = new APIHandler_CIB();
        ApiResponse objResponse = new ApiResponse();
        /// <summary>
        /// This template is overwritten by the final reply, so one instance serves one call.
        /// </summary>
        string responseString = "RESPONSE={0}~C~DATA={1}";

        // Encrypt the request object and send it to the server via API
        // Output is decrypted and converted to the DLL string response

        public string Process(Request_Middle_Model objRequest, CIBAction action)
        {
            string errorMessage = "";

            try
            {
                #region "Check Required Parameters"
                // MR trims every value before calling, so an argument of only spaces, such as "
                // ", arrives here as "" and fails with "Invalid Parameters.".
                if (objRequest.BANK_ACCOUNTNO == "" || objRequest.BANK_IFSCCODE == "" || objRequest.COMPANYGUID == "" || objRequest.CUSTOMERID == "")
                {
                    return string.Format(responseString, "FAILURE", "Invalid Parameters.");
                }
                #endregion

                #region "Check Special Parameters"
                // Action-specific checks. R001, R002, R003, A001 and A003 have no branch here and
                // need only the common fields above.
                if (action == CIBAction.A002) // Bank Statement
                {
                    if (string.IsNullOrEmpty(objRequest.FROMDATE) || string.IsNullOrEmpty(objRequest.TODATE))
                    {
                        return string.Format(responseString, "FAILURE", "Invalid Date Range.");
                    }
                }                
                else if(action == CIBAction.A004) // Generate OTP V2
                {
                    if(string.IsNullOrEmpty(objRequest.TRANSACTION_AMOUNT))
                    {
                        return string.Format(responseString, "FAILURE", "Invalid Transaction Amount.");
                    }

                    if (string.IsNullOrEmpty(objRequest.TRANSACTION_UNIQUEID))
                    {
                        return string.Format(responseString, "FAILURE", "Transaction Unique Id is Empty.");
                    }
                }
                else if (action == CIBAction.A005) // Transaction
                {
                    if (string.IsNullOrEmpty(objRequest.CREDIT_ACCOUNTNO))
                    {
                        return string.Format(responseString, "FAILURE", "Credit Account number is empty.");
                    }

                    if (string.IsNullOrEmpty(objRequest.OTP))
                    {
                        return string.Format(responseString, "FAILURE", "Please enter OTP.");
                    }

                    // Only the exact texts "0" and "0.00" count as a zero amount here; any other
                    // text, for example "0.0", is passed on to the server.
                    if (string.IsNullOrEmpty(objRequest.TRANSACTION_AMOUNT) || objRequest.TRANSACTION_AMOUNT == "0" || objRequest.TRANSACTION_AMOUNT == "0.00")
                    {
                        return string.Format(responseString, "FAILURE", "Transaction Amount is invalid.");
                    }

                    if (string.IsNullOrEmpty(objRequest.TRANSACTION_UNIQUEID))
                    {
                        return string.Format(responseString, "FAILURE", "Transaction Unique Id is Empty.");
                    }
                }
                else if (action == CIBAction.A006) // Transaction Inquiry
                {
                    if (string.IsNullOrEmpty(objRequest.TRANSACTION_UNIQUEID))
                    {
                        return string.Format(responseString, "FAILURE", "Transaction Unique Id is Empty.");
                    }
                }
                #endregion

                using (ControlLibrary.FrmWait objFrm = new ControlLibrary.FrmWait("Please Wait...", "", ControlLibrary.WaitImages.TurningIndicator, () =>
                {                    

                    try
                    {
                        // The enum member name becomes APICODE, so CIBAction.A005 sends "A005";
                        // the version is fixed at V1.
                        objRequest.APICODE = action.ToString();
                        objRequest.APIVERSION = "V1";

                        // Client details are collected on a best-effort basis: the empty catch
                        // lets the request continue if any lookup fails, and fields left null are
                        // then dropped from the JSON.
                        try
                        {
                            objRequest.CLIENTSYSNAME = Environment.MachineName;
                            objRequest.CLIENTUSERNAME = Environment.UserName;
                            objRequest.CLIENTLOCALIP = GlobalClass.rkGetClientLocalIP();
                            objRequest.CLIENTMACADD = GetMacAddress();
                        }
                        catch
                        { }

                        string json = JsonConvert.SerializeObject(objRequest, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings
                        {
                            DefaultValueHandling = DefaultValueHandling.Ignore
                        });

                        // The unencrypted JSON is written only if MIRACLEPARAM.txt already exists
                        // in the current working directory; otherwise no file is created.
                        if (File.Exists("MIRACLEPARAM.txt"))
                        {
                            File.WriteAllText("MIRACLEPARAM.txt", json);
                        }

                        // As in ProcessHandler, GlobalClass.prefix is added to the JSON and the
                        // combined text is encrypted with GlobalClass.jsonEncryptionKey.
                        json = EncryptionHandler.Encrypt(GlobalClass.prefix + json, GlobalClass.jsonEncryptionKey);

                        objResponse = apiHandler.InvokeApi(json);

                        // A null reply gives INTERNAL ERROR. A non-error reply for any action
                        // other than A002 is returned exactly as the server sent it.
                        if (objResponse != null)
                        {
                            if (objResponse.IsError)
                                responseString = string.Format(responseString, "FAILURE", objResponse.ResponseData);

                            

                            // Bank Statement
                            else if (action == CIBAction.A002)
                            {
                                // A failure string from the server is passed through unchanged
                                // instead of being parsed as JSON.
                                if(objResponse.ResponseData.StartsWith("RESPONSE=FAILURE"))
                                {
                                    responseString = objResponse.ResponseData;
                                }
                                else
                                {
                                    // Same parsing as ProcessHandler's statement branch: a date or
                                    // amount in an unexpected format throws and becomes a FAILURE
                                    // reply before any row is written.
                                    Response_BankStatement objTemp = JsonConvert.DeserializeObject<Response_BankStatement>(objResponse.ResponseData);

                                    DataTable dt = new DataTable();
                                    dt.Columns.Add("T16F02", typeof(string));
                                    dt.Columns.Add("T16F03", typeof(DateTime));
                                    dt.Columns.Add("T16F04", typeof(string));
                                    dt.Columns.Add("T16F05", typeof(decimal));
                                    dt.Columns.Add("T16F06", typeof(decimal));
                                    dt.Columns.Add("T16F07", typeof(DateTime));
                                    dt.Columns.Add("T16F08", typeof(string));
                                    dt.Columns.Add("T16F09", typeof(string));

                                    if (objTemp != null && objTemp.Record != null && objTemp.Record.Count > 0)
                                    {
                                        foreach (var record in objTemp.Record)
                                        {
                                            DataRow nRow = dt.NewRow();
                                            nRow["T16F02"] = record.CHEQUENO;
                                            nRow["T16F03"] = DateTime.ParseExact(record.TXNDATE, @"dd-MM-yyyy HH:mm:ss", null);
                                            nRow["T16F04"] = record.REMARKS;
                                            nRow["T16F05"] = Convert.ToDecimal(record.AMOUNT);
                                            nRow["T16F06"] = Convert.ToDecimal(record.BALANCE);
                                            nRow["T16F07"] = DateTime.ParseExact(record.VALUEDATE, @"dd-MM-yyyy", null).Date;
                                            nRow["T16F08"] = record.TYPE;
                                            nRow["T16F09"] = record.TRANSACTIONID;

                                            dt.Rows.Add(nRow);
                                        }
                                    }

                                    // YEARPATH selects the database; DeleteOldData runs before
                                    // FillDBF even when the statement is empty.
                                    VFPOledb dbclass = new VFPOledb(objRequest.YEARPATH);
                                    dbclass.DeleteOldData();
                                    dbclass.FillDBF(dt, "RKACCT16");
                                    dbclass.Close();

                                    responseString = "RESPONSE=SUCCESS";
                                }
                            }
                            
                            else
                                responseString = objResponse.ResponseData;
                        }
                        else
                            responseString = string.Format(responseString, "FAILURE", "INTERNAL ERROR");
                    }
                    catch (Exception ex)
                    {
                        errorMessage = ex.Message;
                    }
                }))
                {
                    objFrm.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
            }

            // While responseString still holds the template, a caught message X becomes
            // RESPONSE=FAILURE~C~DATA=X.
            if (!string.IsNullOrWhiteSpace(errorMessage))
                responseString = string.Format(responseString, "FAILURE", errorMessage);

            return responseString;

        }

        // Get MAC Address
        private string GetMacAddress()
        {
            // Returns the physical address of the first interface, in GetAllNetworkInterfaces
            // order, that is up and is neither loopback nor tunnel. PhysicalAddress.ToString gives
            // uppercase hex with no separators, for example 001A2B3C4D5E. If no interface
            // qualifies, the result is an empty string.
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback && nic.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                {
                    return nic.GetPhysicalAddress().ToString();
                }
            }

            return string.Empty;
        }

    }
}
