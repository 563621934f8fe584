/*
 * Runs one banking request for the MR entry points. It serializes the Request_Model to JSON,
 * encrypts it and sends it through APIHandler under the given Action. It then converts the reply
 * into the DLL's tilde-delimited RESPONSE=...~C~... string. The network work runs inside a lambda
 * handed to a ControlLibrary.FrmWait form, and its outcome comes back through the responseString
 * field and the captured errorMessage local, read after ShowDialog returns. Bank statement rows
 * are not returned to the caller; they are written into a local database through VFPOledb.
 */
using RalroMex.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Windows.Forms;
using System.Data;

namespace RalroMex
{
    class ProcessHandler
    {
        APIHandler apiHandler = new APIHandler();
        ApiResponse objResponse = new ApiResponse();
        /// <summary>
        /// Starts as the format template and is overwritten by the finished reply, so an instance
        /// can produce only one reply.
        /// </summary>
        string responseString = "RESPONSE={0}~C~DATA={1}";

        // Encrypt the request object and send it to the server via API
        // Output is decrypted and converted to the DLL string response
        public string Process(Request_Model objRequest, Action action)
        {
            // Collects an exception message from either catch block; when it is non-empty, it is
            // folded into the reply at the end.
            string errorMessage = "";

            try
            {
                // Checked before the wait form appears, so a transfer with a missing account fails
                // at once without any network call.
                if (action == Action.TransactionWithOTP || action == Action.TransactionWithToken)
                {
                    if (string.IsNullOrEmpty(objRequest.CREDITACC) || string.IsNullOrEmpty(objRequest.DEBITACC))
                    {
                        return string.Format(responseString, "FAILURE", "Debit/Credit Account number is empty.");
                    }
                }

                using (ControlLibrary.FrmWait objFrm = new ControlLibrary.FrmWait("Please Wait...", "", ControlLibrary.WaitImages.TurningIndicator, () =>
                {

                    try
                    {
                        // The local IP is read inside the try, so a failure here becomes a FAILURE
                        // reply rather than an exception for the caller.
                        objRequest.CLIENTLOCALIP = GlobalClass.rkGetClientLocalIP();

                        // DefaultValueHandling.Ignore leaves out properties still at their
                        // default, so string fields that were never assigned (null) are omitted
                        // from the JSON.
                        string json = JsonConvert.SerializeObject(objRequest, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings
                        {
                            DefaultValueHandling = DefaultValueHandling.Ignore
                        });

                        // GlobalClass.prefix is placed in front of the JSON, and the combined text
                        // is encrypted with GlobalClass.jsonEncryptionKey.
                        json = EncryptionHandler.Encrypt(GlobalClass.prefix + json, GlobalClass.jsonEncryptionKey);

                        objResponse = apiHandler.InvokeApi(action, json);

                        // A null reply skips every branch below and becomes
                        // RESPONSE=FAILURE~C~DATA=INTERNAL ERROR; an action matched by none of the
                        // branches produces an empty reply.
                        if (objResponse != null)
                        {
                            // An API error passes its text through as DATA, so an error text X
                            // gives RESPONSE=FAILURE~C~DATA=X.
                            if (objResponse.IsError)
                                responseString = string.Format(responseString, "FAILURE", objResponse.ResponseData);

                            else if (action == Action.Registration || action == Action.Deregistration || action == Action.RegistrationStatus || action == Action.GenerateOTP || action == Action.MobileFetch)
                                responseString = string.Format(responseString, "SUCCESS", objResponse.ResponseData);

                            else if (action == Action.ValidateLinkedAccount)
                            {
                                // ResponseData is parsed as JSON only on success; malformed JSON
                                // throws, and the catch below turns it into a FAILURE reply.
                                Response_LinkedAccount objTemp = JsonConvert.DeserializeObject<Response_LinkedAccount>(objResponse.ResponseData);
                                responseString = string.Format("RESPONSE=SUCCESS~C~ACCOUNTLINKED={0}~C~ACCOUNTSTATUS={1}~C~ACCOUNTTYPE={2}", objTemp.ACCOUNTLINKED, objTemp.ACCOUNTSTATUS, objTemp.ACCOUNTTYPE);
                            }
                            else if (action == Action.BalanceInquiry)
                            {
                                Response_BalanceInquiry objTemp = JsonConvert.DeserializeObject<Response_BalanceInquiry>(objResponse.ResponseData);
                                responseString = string.Format("RESPONSE=SUCCESS~C~DATE={0}~C~BAL={1}~C~CURRENCY={2}", objTemp.DATE, objTemp.EFFECTIVEBAL, objTemp.CURRENCY);
                            }
                            else if (action == Action.BankStatement)
                            {
                                Response_BankStatement objTemp = JsonConvert.DeserializeObject<Response_BankStatement>(objResponse.ResponseData);

                                // The column names and types define what FillDBF writes into
                                // RKACCT16, so every parsed value below must convert to these
                                // types.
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
                                        // Transaction dates must be exactly dd-MM-yyyy HH:mm:ss
                                        // and value dates dd-MM-yyyy. Any other shape throws
                                        // FormatException, which becomes a FAILURE reply. No rows
                                        // are written in that case, because the database work
                                        // comes after the loop.
                                        nRow["T16F03"] = DateTime.ParseExact(record.TXNDATE, @"dd-MM-yyyy HH:mm:ss", null);
                                        nRow["T16F04"] = record.REMARKS;
                                        // AMOUNT and BALANCE are converted using the current
                                        // culture, so the reply's decimal separator has to match
                                        // the machine's settings.
                                        nRow["T16F05"] = Convert.ToDecimal(record.AMOUNT);
                                        nRow["T16F06"] = Convert.ToDecimal(record.BALANCE);
                                        nRow["T16F07"] = DateTime.ParseExact(record.VALUEDATE, @"dd-MM-yyyy", null).Date;
                                        nRow["T16F08"] = record.TYPE;
                                        nRow["T16F09"] = record.TRANSACTIONID;

                                        dt.Rows.Add(nRow);
                                    }
                                }

                                VFPOledb dbclass = new VFPOledb(objRequest.YEARPATH);
                                // DeleteOldData runs even when the reply holds no records, so an
                                // empty statement still performs the delete and then writes no
                                // rows.
                                dbclass.DeleteOldData();
                                dbclass.FillDBF(dt, "RKACCT16");
                                dbclass.Close();

                                responseString = "RESPONSE=SUCCESS";
                            }
                            else if (action == Action.TransactionWithOTP || action == Action.TransactionWithToken)
                            {
                                Response_Transaction objTemp = JsonConvert.DeserializeObject<Response_Transaction>(objResponse.ResponseData);
                                responseString = string.Format("RESPONSE=SUCCESS~C~UNIQUEID={0}~C~REQUESTID={1}~C~STATUS={2}~C~UTRNUMBER={3}", objTemp.UNIQUEID, objTemp.REQID, objTemp.STATUS, objTemp.UTRNUMBER);
                            }
                            else if (action == Action.TransactionInquiry)
                            {
                                Response_TransactionInquiry objTemp = JsonConvert.DeserializeObject<Response_TransactionInquiry>(objResponse.ResponseData);
                                responseString = string.Format("RESPONSE=SUCCESS~C~UNIQUEID={0}~C~UTRNUMBER={1}~C~STATUS={2}~C~REQUESTID={3}", objTemp.UNIQUEID, objTemp.UTRNUMBER, objTemp.STATUS, objTemp.REQUESTID);
                            }
                            else
                                responseString = string.Empty;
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
                    // ShowDialog keeps this call waiting while the form is open, and
                    // responseString is read only after it returns.
                    objFrm.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // Catches failures from creating or showing the wait form itself, which happen
                // outside the lambda.
                errorMessage = ex.Message;
            }

            // While responseString still holds the template, a caught message X becomes
            // RESPONSE=FAILURE~C~DATA=X.
            if (!string.IsNullOrWhiteSpace(errorMessage))
                responseString = string.Format(responseString, "FAILURE", errorMessage);

            return responseString;
        }
    }

}
