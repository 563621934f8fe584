/*
 * Static entry points on the shared MR class that call the Syderio GSP service: a GSTR 2B
 * download, e-invoice generation and cancellation, e-way bill generation from an IRN, taxpayer
 * detail and return-status lookups, and a GSTR 2A download through the GT95 component. Most
 * methods follow the same order: check connectivity, validate the customer ID and GSTINs, require
 * a licence status of "N", build an ApiParameters request with a fresh request ID, headers and
 * query values, and then call ExecAPI or ExecAPI_V2. On success, results are saved through an
 * eInvoiceHandler or SyderioMDataHandler and often shown in an FrmEWayBill grid. Failures are
 * reported through the shared GlobalClass._lastError rather than by exceptions, and the
 * int-returning methods give 1 for success and 0 otherwise.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace MelriZo
{
    public partial class MR
    {
        /// <summary>
        /// Returns the GSTR 2B download result string. Early failures return "ERROR=" plus the
        /// message, which is also stored in _lastError. If the user declines the terms dialog, it
        /// returns an empty string with _lastError cleared, so callers can tell a cancel from a
        /// failure.
        /// </summary>
        public static string ExecGSP264(string CustomerID, string gstin, string username, string stateCode,
            string retPeriod, string downloadPath)
        {
            string result = "";

            int custId = 0;
            // A non-numeric CustomerID leaves custId at 0. Unlike the other methods, there is no
            // zero check here, so 0 goes straight to the licence check.
            int.TryParse(CustomerID, out custId);

            if (AxMRDLLST91.MR.Internet() != 1)
            {
                GlobalClass._lastError = NoInternet;
                return "ERROR=" + NoInternet;
            }

            // The licence status has three outcomes: "E" gets the basic licence alert, "N"
            // continues, and any other value gets the alert that names "GSTR 2B".
            var licStat = AxMRDLLST91.MR.SYDERIOLicensed(custId, gstin);
            if (licStat == "E")
            {
                GlobalClass._lastError = string.Format(SyderioLicAlert, custId, gstin);
                return "ERROR=" + GlobalClass._lastError;
            }
            else if (licStat != "N")
            {
                GlobalClass._lastError = string.Format(SyderioLicAlertNew, "GSTR 2B", custId, gstin);
                return "ERROR=" + GlobalClass._lastError;
            }

            GlobalClass.ClearLogFile(10);
            // The terms must be accepted with OK before any logging or API work happens; any other
            // dialog result ends the call.
            MelriZo.Syderio_GSP.FrmAgreeTerms ft = new MelriZo.Syderio_GSP.FrmAgreeTerms(MelriZo.Syderio_GSP.TermsType.GSTR2B);
            if (ft.ShowDialog() != DialogResult.OK)
            {
                GlobalClass._lastError = "";
                return result;
            }
            ft.Close();

            GlobalClass.WriteLog("ExecGSP261 - Started", GlobalClass.LogType.Info);

            // The first four characters are moved after characters five and six, so "202404"
            // becomes "042024". A value shorter than six characters throws
            // ArgumentOutOfRangeException, which this method does not catch.
            retPeriod = retPeriod.Substring(4, 2) + retPeriod.Substring(0, 4);

            GlobalClass.WriteLog(string.Format("Parameter Info :- CustomerID:\"{0}\" GSTIN:\"{1}\" USERNAME:\"{2}\" STATECODE:\"{3}\" RETPERIOD:\"{4}\" DOWNLOADPATH:\"{5}\" ",
                CustomerID, gstin, username, stateCode, retPeriod, downloadPath), GlobalClass.LogType.Info);

            // Every argument is trimmed before it is handed to the handler, so a null argument
            // throws a NullReferenceException here.
            GSP.Syderio.SyderioAPIHandler apiHandler = new GSP.Syderio.SyderioAPIHandler(CustomerID.Trim(), gstin.Trim(), username.Trim(), stateCode.Trim(), retPeriod.Trim(), downloadPath.Trim());
            if (apiHandler != null)
            {
                result = apiHandler.Download_GSTR2B();
            }
            // Result and _lastError are logged after the download whether or not it succeeded, so
            // the log records both the returned text and any error the handler set.
            GlobalClass.WriteLog("Result : " + result, GlobalClass.LogType.Info);
            GlobalClass.WriteLog("Error : " + GlobalClass._lastError, GlobalClass.LogType.Error);
            GlobalClass.WriteLog("ExecGSP261 - Ended", GlobalClass.LogType.Info);

            return result;
        }

        /// <summary>
        /// Builds an e-invoice from a stored voucher, validates it, uploads it through Syderio,
        /// saves the returned IRN and acknowledgement data, and shows the outcome in a grid. It
        /// returns 1 only after a successful upload and the result dialog closing; otherwise it
        /// returns 0, with the reason in _lastError.
        /// </summary>
        public static int GeneInvSyderio(string gstin, string legalName, string address1, string address2, string place,
            string state, string pinCode, string dbPath, string vouCode, string discount, string othChrg,
            string RndOffAmt, string tmpPath, string CustomerID, int isCnDnWoStk, string M70F01,
            string dispatchStatCd, int ewayBillRequired)
        {
            // Cleared first so a message left by an earlier call is never reported as this call's
            // error.
            GlobalClass._lastError = "";

            int ret = 0;

            int custId = 0;
            int.TryParse(CustomerID, out custId);

            if (AxMRDLLST91.MR.Internet() != 1)
            {
                GlobalClass._lastError = NoInternet;
                return 0;
            }

            // custId is 0 both for a literal "0" and for any CustomerID that int.TryParse could
            // not read.
            if (custId == 0)
            {
                GlobalClass._lastError = "Invalid CustomerID!";
                return ret;
            }
            if (string.IsNullOrWhiteSpace(gstin))
            {
                GlobalClass._lastError = "Invalid GSTIN!";
                return ret;
            }

            // Any licence status other than "N", including "E", is refused with the same alert
            // text here.
            if (AxMRDLLST91.MR.SYDERIOLicensed(custId, gstin) != "N")
            {
                GlobalClass._lastError = string.Format(SyderioLicAlert, CustomerID, gstin);
                return ret;
            }

            // If the user does not accept the e-invoice terms, the call returns 0 without setting
            // _lastError.
            MelriZo.Syderio_GSP.FrmAgreeTerms ft = new MelriZo.Syderio_GSP.FrmAgreeTerms(MelriZo.Syderio_GSP.TermsType.eInvoice);
            if (ft.ShowDialog() != DialogResult.OK)
            {
                ft.Close();
                return 0;
            }
            ft.Close();

            // Everything from here on runs inside one try, so any exception from data generation,
            // file writing or the API call is caught and its message becomes _lastError with a
            // return of 0.
            try
            {
                BelneBex.eInvoice.eInvoiceHandler eH = new BelneBex.eInvoice.eInvoiceHandler(dbPath);
                eH.Gstin = gstin.Trim();
                eH.LegalName = legalName.Trim();
                eH.Address1 = address1.Trim();
                eH.Address2 = address2.Trim();
                eH.Location = place.Trim();
                eH.State = state.Trim();

                // A blank or "0" pin code is stored as 0. A non-numeric value such as "abc" also
                // ends up as 0, because int.TryParse leaves pinCd at 0.
                if (string.IsNullOrWhiteSpace(pinCode.Trim()) || pinCode.Trim() == "0")
                {
                    eH.PinCode = 0;
                }
                else
                {
                    int pinCd = 0;
                    int.TryParse(pinCode.Trim(), out pinCd);
                    eH.PinCode = pinCd;
                }

                Decimal discAmt = 0;
                Decimal othChrgAmt = 0;
                Decimal RndOffAmtVal = 0;

                // Each amount that fails to parse under the current culture stays at 0 instead of
                // raising an error, so "" or "n/a" becomes a zero discount, charge or rounding.
                Decimal.TryParse(discount.Trim(), out discAmt);
                Decimal.TryParse(othChrg.Trim(), out othChrgAmt);
                Decimal.TryParse(RndOffAmt.Trim(), out RndOffAmtVal);

                eH.Discount = discAmt;
                eH.OthCharg = othChrgAmt;
                eH.RndOffAmt = RndOffAmtVal;
                eH.TempDbfPath = tmpPath.Trim();
                eH.M70F01 = M70F01;
                eH.dispatchStCd = dispatchStatCd;
                // Both flags are true only for the exact value 1; 0, 2 or any other number means
                // false.
                eH.isCNDNWoStk = isCnDnWoStk == 1;
                eH.eWayBillRequired = ewayBillRequired == 1;

                // GenerateData builds the invoice object from the voucher. ValidateData returns
                // the list of problems, and any non-empty list stops the upload before anything is
                // written or sent.
                var InvObj = eH.GenerateData(vouCode.Trim());

                var errors = eH.ValidateData(InvObj);

                if (errors != null && errors.Length > 0)
                {
                    // Validation messages are loaded into a one-column table, one row per message,
                    // for the error dialog.
                    DataTable dt = new DataTable();
                    dt.Columns.Add(new DataColumn()
                    {
                        Caption = "Error Description",
                        ColumnName = "errmsg"
                    });

                    foreach (string s in errors)
                    {
                        DataRow dr = dt.NewRow();
                        dr["errmsg"] = s;
                        dt.Rows.Add(dr);
                    }
                    dt.AcceptChanges();

                    BelneBex.EWAYBILL.FrmEWayBill fw = new BelneBex.EWAYBILL.FrmEWayBill(dt);
                    fw.Text = "E-Invoice Upload Failed for " + InvObj.DocDtls.No;

                    // Each grid column's current header text is used as a column name in dt and
                    // replaced with that column's Caption, so "errmsg" shows as "Error
                    // Description". A header with no matching column gets null from the indexer
                    // and throws.
                    foreach (DataGridViewColumn dgc in fw.dataGridView1.Columns)
                    {
                        dgc.HeaderText = dt.Columns[dgc.HeaderText].Caption;
                    }
                    fw.dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                    fw.ShowDialog();

                    // _lastError is cleared because the dialog has already shown the problems, so
                    // the caller sees 0 with no extra message.
                    GlobalClass._lastError = "";

                    return ret;
                }

                // The invoice is serialised with default and null members left out. The result is
                // written to LastWepeInvoice.json in the process's current directory, replacing
                // the copy from the previous call.
                var resObj = Newtonsoft.Json.JsonConvert.SerializeObject(InvObj, Newtonsoft.Json.Formatting.Indented,
                    new Newtonsoft.Json.JsonSerializerSettings
                    {
                        DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Ignore,
                        NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore
                    });

                if (File.Exists("LastWepeInvoice.json"))
                {
                    File.Delete("LastWepeInvoice.json");
                }
                File.WriteAllText("LastWepeInvoice.json", resObj);


                GSP.GspHandler gh = new GSP.GspHandler();
                gh.CustomerID = CustomerID;

                MelriZo.GSP.ApiParameters ap = new GSP.ApiParameters();

                ap.ApiRequestData = new GSP.Models.RequestData();

                // The request ID is a new GUID with dashes removed and letters upper-cased, giving
                // 32 hexadecimal characters that are unique per call.
                ap.ApiRequestData.RequestID = Guid.NewGuid().ToString().Replace("-", "").ToUpper();

                // The Location header comes from the seller details on the generated invoice.
                // ValueDetails is "Y" only when the invoice carries a value-details block.
                Dictionary<string, string> DicHeaders = new Dictionary<string, string>();
                DicHeaders.Add("gstin", gstin.Trim());
                DicHeaders.Add("sourcetype", "ERP");
                DicHeaders.Add("referenceno", "SYDERIO001");
                DicHeaders.Add("outputtype", "JSON");
                DicHeaders.Add("Location", InvObj.SellerDtls.Loc);
                DicHeaders.Add("SignedValue", "N");
                DicHeaders.Add("ValueDetails", InvObj.ValDtls == null ? "N" : "Y");

                ap.ApiRequestData.HeaderParameters = DicHeaders;
                ap.ApiRequestData.QueryParameters = new Dictionary<string, string>();
                ap.ApiRequestData.Body = InvObj;
                // The invoice object itself is the request body; ExecAPI serialises and sends it
                // and returns a ResultData with Success, ReturnObject and ReturnMessage.
                var res = gh.ExecAPI(GSP.GSP.Syderio, GSP.API.GEN_EINVOICE, ap, "");


                if (res.Success == true)
                {
                    // If ReturnObject is not an eInvoiceResponse, the cast throws
                    // InvalidCastException, which the outer catch turns into _lastError.
                    var dat = (GSP.Syderio.Response.eInvoiceResponse)res.ReturnObject;

                    DateTime acDt = new DateTime(1899, 12, 30);
                    DateTime ewDt = new DateTime(1899, 12, 30);
                    DateTime ewToDt = new DateTime(1899, 12, 30);

                    // The response dates are parsed only in the exact "yyyy-MM-dd HH:mm:ss" layout
                    // with the invariant culture, and are taken as local time.
                    DateTime.TryParseExact(dat.AckDt, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out acDt);
                    DateTime.TryParseExact(dat.EwbDt, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out ewDt);
                    DateTime.TryParseExact(dat.EwbValidTill, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out ewToDt);

                    // The response is saved against the voucher before any display. A status of
                    // "ACT" is stored as "A", and every other status as "C".
                    eH.SaveeInvoiceResponse(InvObj, vouCode, dat.Irn, dat.AckNo.ToString(), acDt,
                        dat.Status == "ACT" ? "A" : "C", dat.SignedQRCode,
                        dat.EwbNo, ewDt, ewToDt);

                    // Builds the one-row result table. The three e-way bill columns exist only
                    // when an e-way bill was requested, and the row fills them under the same
                    // condition so the column names always match.
                    DataTable dt = new DataTable();
                    dt.Columns.Add(new DataColumn()
                    {
                        Caption = "Invoice No.",
                        ColumnName = "invno"
                    });

                    dt.Columns.Add(new DataColumn()
                    {
                        Caption = "Ack. No.",
                        ColumnName = "ackno"
                    });

                    dt.Columns.Add(new DataColumn()
                    {
                        Caption = "Ack. Date",
                        ColumnName = "ackdate"
                    });

                    dt.Columns.Add(new DataColumn()
                    {
                        Caption = "IRN",
                        ColumnName = "irn"
                    });

                    if (ewayBillRequired == 1)
                    {
                        dt.Columns.Add(new DataColumn()
                        {
                            Caption = "E-Way Bill No.",
                            ColumnName = "ewbno"
                        });

                        dt.Columns.Add(new DataColumn()
                        {
                            Caption = "Valid From",
                            ColumnName = "ewbdate"
                        });

                        dt.Columns.Add(new DataColumn()
                        {
                            Caption = "Valid Till",
                            ColumnName = "ewbvalidto"
                        });
                    }

                    dt.Columns.Add(new DataColumn()
                    {
                        Caption = "Info.",
                        ColumnName = "info"
                    });

                    DataRow dr = dt.NewRow();
                    dr["invno"] = InvObj.DocDtls.No;
                    dr["ackno"] = dat.AckNo;
                    dr["ackdate"] = dat.AckDt;

                    dr["irn"] = dat.Irn;

                    if (ewayBillRequired == 1)
                    {
                        dr["ewbno"] = dat.EwbNo;
                        dr["ewbdate"] = dat.EwbDt;
                        dr["ewbvalidto"] = dat.EwbValidTill;
                    }

                    dr["info"] = res.ReturnMessage;

                    dt.Rows.Add(dr);
                    dt.AcceptChanges();

                    BelneBex.EWAYBILL.FrmEWayBill fw = new BelneBex.EWAYBILL.FrmEWayBill(dt);
                    // When an e-way bill was requested, an empty ReturnMessage is read as a
                    // generated bill. Any message text is titled as a failed e-way bill even
                    // though the e-invoice part succeeded.
                    if (ewayBillRequired == 1)
                    {
                        if (string.IsNullOrWhiteSpace(res.ReturnMessage))
                        {
                            fw.Text = "E-Invoice Uploaded Successfully/E-Way Bill Generated Successfully";
                        }
                        else
                        {
                            fw.Text = "E-Invoice Uploaded Successfully/E-Way Bill Generation Failed";
                        }
                    }
                    else
                    {
                        fw.Text = "E-Invoice Uploaded Successfully";
                    }

                    foreach (DataGridViewColumn dgc in fw.dataGridView1.Columns)
                    {
                        dgc.HeaderText = dt.Columns[dgc.HeaderText].Caption;
                    }
                    fw.ShowDialog();

                    // Success is reported only after the user closes the result dialog.
                    ret = 1;
                }
                else
                {
                    // On an API failure nothing is saved, and the service's message becomes the
                    // error text.
                    GlobalClass._lastError = res.ReturnMessage;
                }
            }
            catch (Exception e)
            {
                GlobalClass._lastError = e.Message;
            }

            return ret;
        }

        /// <summary>
        /// Cancels an e-invoice by IRN with the given reason and remarks. Unlike generation, there
        /// is no terms dialog, no voucher lookup and nothing saved locally; success is shown in a
        /// message box and returns 1.
        /// </summary>
        public static int CaneInvSyderio(string gstin, string irn, string CustomerID,
            string canResion, string canRemarks)
        {
            GlobalClass._lastError = "";

            int ret = 0;

            int custId = 0;
            int.TryParse(CustomerID, out custId);

            if (AxMRDLLST91.MR.Internet() != 1)
            {
                GlobalClass._lastError = NoInternet;
                return 0;
            }

            if (custId == 0)
            {
                GlobalClass._lastError = "Invalid CustomerID!";
                return ret;
            }
            if (string.IsNullOrWhiteSpace(gstin))
            {
                GlobalClass._lastError = "Invalid GSTIN!";
                return ret;
            }

            // The IRN is the only key sent for cancellation, so a blank value is refused before
            // the licence and network work.
            if (string.IsNullOrWhiteSpace(irn))
            {
                GlobalClass._lastError = "Invalid Irn!";
                return ret;
            }

            if (AxMRDLLST91.MR.SYDERIOLicensed(custId, gstin) != "N")
            {
                GlobalClass._lastError = string.Format(SyderioLicAlert, CustomerID, gstin);
                return ret;
            }

            try
            {
                GSP.GspHandler gh = new GSP.GspHandler();
                gh.CustomerID = CustomerID;

                MelriZo.GSP.ApiParameters ap = new GSP.ApiParameters();

                ap.ApiRequestData = new GSP.Models.RequestData();

                ap.ApiRequestData.RequestID = Guid.NewGuid().ToString().Replace("-", "").ToUpper();

                Dictionary<string, string> DicHeaders = new Dictionary<string, string>();
                DicHeaders.Add("gstin", gstin.Trim());
                DicHeaders.Add("sourcetype", "ERP");
                DicHeaders.Add("referenceno", "SYDERIO001");
                DicHeaders.Add("outputtype", "JSON");
                // Location is sent as an empty header because there is no invoice object here to
                // take the seller location from.
                DicHeaders.Add("Location", "");

                ap.ApiRequestData.HeaderParameters = DicHeaders;
                ap.ApiRequestData.QueryParameters = new Dictionary<string, string>();

                // The cancellation body carries only the IRN, the reason and the remarks, passed
                // through untrimmed as received.
                MelriZo.GSP.Models.eInvoice.CanceleInvoice cI = new GSP.Models.eInvoice.CanceleInvoice();

                cI.cnlrem = canRemarks;
                cI.cnlrsn = canResion;
                cI.irn = irn;

                ap.ApiRequestData.Body = cI;
                var res = gh.ExecAPI(GSP.GSP.Syderio, GSP.API.CAN_EINVOICE, ap, "");


                if (res.Success)
                {
                    MessageBox.Show("e-Invoice Cancelled Successfully.",
                        "Ledgerwise Books",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);

                    ret = 1;
                }
                else
                {
                    GlobalClass._lastError = res.ReturnMessage;
                }
            }
            catch (Exception e)
            {
                GlobalClass._lastError = e.Message;
            }

            return ret;

        }

        /// <summary>
        /// Generates an e-way bill for an existing IRN using transport details read from the
        /// voucher, saves the bill number and validity against the voucher, and shows them in a
        /// grid. It returns 1 on success and 0 otherwise.
        /// </summary>
        public static int GenewbSyderio(string gstin, string irn, string CustomerID,
            string dbPath, string vouCode)
        {
            GlobalClass._lastError = "";

            int ret = 0;

            int custId = 0;
            int.TryParse(CustomerID, out custId);

            if (AxMRDLLST91.MR.Internet() != 1)
            {
                GlobalClass._lastError = NoInternet;
                return 0;
            }

            if (custId == 0)
            {
                GlobalClass._lastError = "Invalid CustomerID!";
                return ret;
            }
            if (string.IsNullOrWhiteSpace(gstin))
            {
                GlobalClass._lastError = "Invalid GSTIN!";
                return ret;
            }

            if (string.IsNullOrWhiteSpace(irn))
            {
                GlobalClass._lastError = "Invalid Irn!";
                return ret;
            }


            try
            {
                // The licence check sits inside the try here, so an exception thrown by it is
                // reported through _lastError instead of escaping the method.
                if (AxMRDLLST91.MR.SYDERIOLicensed(custId, gstin) != "N")
                {
                    GlobalClass._lastError = string.Format(SyderioLicAlert, CustomerID, gstin);
                    return ret;
                }

                GSP.GspHandler gh = new GSP.GspHandler();
                gh.CustomerID = CustomerID;

                MelriZo.GSP.ApiParameters ap = new GSP.ApiParameters();

                ap.ApiRequestData = new GSP.Models.RequestData();

                ap.ApiRequestData.RequestID = Guid.NewGuid().ToString().Replace("-", "").ToUpper();

                // Only the gstin header is sent for this call, with no source, reference or
                // output-type headers.
                Dictionary<string, string> DicHeaders = new Dictionary<string, string>();
                DicHeaders.Add("gstin", gstin.Trim());

                ap.ApiRequestData.HeaderParameters = DicHeaders;
                ap.ApiRequestData.QueryParameters = new Dictionary<string, string>();

                BelneBex.eInvoice.eInvoiceHandler eH = new BelneBex.eInvoice.eInvoiceHandler(dbPath);

                MelriZo.GSP.Models.eInvoice.GenEwbFromIrn giEW = new GSP.Models.eInvoice.GenEwbFromIrn();

                // Transport details are loaded from the voucher database through eInvoiceHandler,
                // with an empty string as the second argument.
                var ewDtls = eH.GetEwayBillDetailsIRN(vouCode, 
                    "");

                giEW.Irn = irn;
                giEW.TrnDocDt = ewDtls.TransDocDt;
                // Transport document number, transporter ID and vehicle number are copied only
                // when non-blank, so blank values leave those request fields at their model
                // defaults. The other fields are always copied.
                if (!string.IsNullOrWhiteSpace(ewDtls.TransDocNo))
                {
                    giEW.TrnDocNO = ewDtls.TransDocNo;
                }
                if (!string.IsNullOrWhiteSpace(ewDtls.TransId))
                {
                    giEW.TransId = ewDtls.TransId;
                }
                giEW.TransMode = ewDtls.TransMode;
                giEW.TransName = ewDtls.TransName;
                if (!string.IsNullOrWhiteSpace(ewDtls.VehNo))
                {
                    giEW.VehNo = ewDtls.VehNo;
                }              
                giEW.VehType = ewDtls.VehType;
                giEW.Distance = ewDtls.Distance;

                ap.ApiRequestData.Body = giEW;
                var res = gh.ExecAPI(GSP.GSP.Syderio, GSP.API.GEN_EWB_FROM_IRN, ap, "");


                if (res.Success == true)
                {
                    // The response is cast to the e-way bill model; a different type throws and is
                    // reported through the catch.
                    var dat = (GSP.Models.Response.eWayBillResponse)res.ReturnObject;

                    DateTime ewDt = new DateTime(1899, 12, 30);
                    DateTime ewToDt = new DateTime(1899, 12, 30);

                    DateTime.TryParseExact(dat.EwbDt, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out ewDt);
                    DateTime.TryParseExact(dat.EwbValidTill, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out ewToDt);

                    // Only the bill number and the two parsed validity dates are saved for the
                    // voucher; the IRN is already stored from generation.
                    eH.SaveeWayBillResponse(dat.EwbNo, ewDt, ewToDt,
                        vouCode);

                    DataTable dt = new DataTable();
                    dt.Columns.Add(new DataColumn()
                    {
                        Caption = "Invoice No.",
                        ColumnName = "invno"
                    });

                    dt.Columns.Add(new DataColumn()
                    {
                        Caption = "IRN",
                        ColumnName = "irn"
                    });

                    dt.Columns.Add(new DataColumn()
                    {
                        Caption = "E-Way Bill No.",
                        ColumnName = "ewbno"
                    });

                    dt.Columns.Add(new DataColumn()
                    {
                        Caption = "Valid From",
                        ColumnName = "ewbdate"
                    });

                    dt.Columns.Add(new DataColumn()
                    {
                        Caption = "Valid Till",
                        ColumnName = "ewbvalidto"
                    });

                    DataRow dr = dt.NewRow();
                    // The invno cell is filled from the transport document number loaded above.
                    dr["invno"] = ewDtls.TransDocNo;
                    dr["irn"] = irn;
                    dr["ewbno"] = dat.EwbNo;
                    dr["ewbdate"] = dat.EwbDt;
                    dr["ewbvalidto"] = dat.EwbValidTill;

                    dt.Rows.Add(dr);
                    dt.AcceptChanges();

                    BelneBex.EWAYBILL.FrmEWayBill fw = new BelneBex.EWAYBILL.FrmEWayBill(dt);

                    fw.Text = "E-Way Bill from IRN Generated Successfully";

                    foreach (DataGridViewColumn dgc in fw.dataGridView1.Columns)
                    {
                        dgc.HeaderText = dt.Columns[dgc.HeaderText].Caption;
                    }
                    // As with e-invoice generation, ret becomes 1 only after the dialog is closed.
                    fw.ShowDialog();

                    ret = 1;
                }
                else
                {
                    GlobalClass._lastError = res.ReturnMessage;
                }
            }
            catch (Exception e)
            {
                GlobalClass._lastError = e.Message;
            }

            return ret;
        }

        /// <summary>
        /// Normalises login through LoginAssign and delegates to the shared single-party routine
        /// with both trailing flags true. The _GP variant below passes false for the first flag.
        /// </summary>
        public static int ShowTPDetailsSingle(string gstin, string CustomerID, string dbPath, string sgstin, 
            string fy, string accCode, string login)
        {
            login = LoginAssign(login);

            return ShowTPDetailsSingleCommon(gstin, CustomerID, dbPath, sgstin, fy, accCode,
                login, true,true);            
        }

        /// <summary>
        /// Multi-party counterpart that passes true as the final flag; ShowTPDetailsMulti_GP passes
        /// false.
        /// </summary>
        public static int ShowTPDetailsMulti(string gstin, string CustomerID, string dbPath, 
            string fy, string login)
        {
            login = LoginAssign(login);

            return ShowTPDetailsMultiCommon(gstin, CustomerID, dbPath, 
                fy, login, true);
            
        }

        /// <summary>
        /// Looks up the party GSTIN through ExecAPI_V2 and writes the returned details onto the
        /// given account in the company database. It returns 1 on success and 0 on any validation,
        /// licence, API or exception failure.
        /// </summary>
        public static int GetTPDetails(string gstin, string CustomerID, string dbPath, string sgstin, string accCode)
        {
            GlobalClass.WriteLog("Get TP Details.", GlobalClass.LogType.Info);

            GlobalClass._lastError = "";

            int ret = 0;

            int custId = 0;
            int.TryParse(CustomerID, out custId);

            if (AxMRDLLST91.MR.Internet() != 1)
            {
                GlobalClass._lastError = NoInternet;
                return 0;
            }

            if (custId == 0)
            {
                GlobalClass._lastError = "Invalid CustomerID!";
                return ret;
            }
            if (string.IsNullOrWhiteSpace(gstin))
            {
                GlobalClass._lastError = "Invalid GSTIN!";
                return ret;
            }

            // sgstin is the GSTIN being looked up, sent as a query parameter. gstin is the
            // caller's own registration, used for the licence check and set on the request data.
            if (string.IsNullOrWhiteSpace(sgstin))
            {
                GlobalClass._lastError = "Invalid Party GSTIN!";
                return ret;
            }


            try
            {
                if (AxMRDLLST91.MR.SYDERIOLicensed(custId, gstin) != "N")
                {
                    GlobalClass._lastError = string.Format(SyderioLicAlert, CustomerID, gstin);
                    return ret;
                }

                GSP.GspHandler gspH = new GSP.GspHandler();
                gspH.CustomerID = CustomerID;

                GSP.ApiParameters ap = new GSP.ApiParameters();

                ap.ApiRequestData = new GSP.Models.RequestData();

                ap.ApiRequestData.RequestID = Guid.NewGuid().ToString().Replace("-", "").ToUpper();
                // For the V2 call, the own GSTIN goes on the request data itself instead of into a
                // header, and the header dictionary is left empty.
                ap.ApiRequestData.GSTIN = gstin;

                Dictionary<string, string> DicHeaders = new Dictionary<string, string>();

                ap.ApiRequestData.HeaderParameters = DicHeaders;
                ap.ApiRequestData.QueryParameters = new Dictionary<string, string>();

                ap.ApiRequestData.QueryParameters.Add("gstin", sgstin);

                GSP.ResultData res = gspH.ExecAPI_V2(GSP.GSP.Syderio, GSP.API.GET_TPDETAILS, ap);

                if (res.Success)
                {
                    // The response is cast to the A0033 model and handed to SyderioMDataHandler,
                    // which updates the account identified by accCode.
                    var dat = (GSP.Models.Response.A0033)res.ReturnObject;

                    GSP.Syderio.SyderioMDataHandler wM = new MelriZo.GSP.Syderio.SyderioMDataHandler(dbPath);
                    wM.UpdateTaxpayerDetails(accCode, dat);                    

                    ret = 1;
                }
                else
                {
                    GlobalClass._lastError = res.ReturnMessage;
                }            
            }
            catch (Exception e)
            {
                GlobalClass._lastError = e.Message;
            }

            return ret;
        }

        /// <summary>
        /// Same flow as GetTPDetails, but it asks for the party's return-filing status for one
        /// financial year and stores it through UpdateReturnStatus.
        /// </summary>
        public static int GetTPReturnStatus(string gstin, string CustomerID, string dbPath, 
            string sgstin, string fy, string accCode)
        {
            GlobalClass._lastError = "";

            int ret = 0;

            int custId = 0;
            int.TryParse(CustomerID, out custId);

            if (AxMRDLLST91.MR.Internet() != 1)
            {
                GlobalClass._lastError = NoInternet;
                return 0;
            }

            if (custId == 0)
            {
                GlobalClass._lastError = "Invalid CustomerID!";
                return ret;
            }
            if (string.IsNullOrWhiteSpace(gstin))
            {
                GlobalClass._lastError = "Invalid GSTIN!";
                return ret;
            }

            if (string.IsNullOrWhiteSpace(sgstin))
            {
                GlobalClass._lastError = "Invalid Party GSTIN!";
                return ret;
            }


            try
            {
                if (AxMRDLLST91.MR.SYDERIOLicensed(custId, gstin) != "N")
                {
                    GlobalClass._lastError = string.Format(SyderioLicAlert, CustomerID, gstin);
                    return ret;
                }

                GSP.GspHandler gspH = new GSP.GspHandler();
                gspH.CustomerID = CustomerID;

                GSP.ApiParameters ap = new GSP.ApiParameters();

                ap.ApiRequestData = new GSP.Models.RequestData();

                ap.ApiRequestData.RequestID = Guid.NewGuid().ToString().Replace("-", "").ToUpper();
                ap.ApiRequestData.GSTIN = gstin;

                Dictionary<string, string> DicHeaders = new Dictionary<string, string>();

                ap.ApiRequestData.HeaderParameters = DicHeaders;
                ap.ApiRequestData.QueryParameters = new Dictionary<string, string>();

                ap.ApiRequestData.QueryParameters.Add("gstin", sgstin);
                // fy is passed through unchanged as the second query value alongside the party
                // GSTIN.
                ap.ApiRequestData.QueryParameters.Add("fy", fy);

                GSP.ResultData res = gspH.ExecAPI_V2(GSP.GSP.Syderio, GSP.API.GET_TPRETSTATUS, ap);

                if (res.Success)
                {
                    // The response is cast to the A0034 model; a different type throws and ends up
                    // in _lastError.
                    var dat = (GSP.Models.Response.A0034)res.ReturnObject;

                    GSP.Syderio.SyderioMDataHandler wM = new MelriZo.GSP.Syderio.SyderioMDataHandler(dbPath);
                    wM.UpdateReturnStatus(accCode, dat);

                    ret = 1;
                }
                else
                {
                    GlobalClass._lastError = res.ReturnMessage;
                }
            }
            catch (Exception e)
            {
                GlobalClass._lastError = e.Message;
            }

            return ret;
        }

        public static int ShowTPDetailsSingle_GP(string gstin, string CustomerID, string dbPath, string sgstin,
            string fy, string accCode, string login)
        {
            login = LoginAssign(login);

            return ShowTPDetailsSingleCommon(gstin, CustomerID, dbPath, sgstin, fy, accCode,
                login, false, true); 
        }

        public static int ShowTPDetailsMulti_GP(string gstin, string CustomerID, string dbPath,
            string fy, string login)
        {
            login = LoginAssign(login);

            return ShowTPDetailsMultiCommon(gstin, CustomerID, dbPath,
                fy, login, false);
        }

        

        /// <summary>
        /// Downloads GSTR 2A data through the GT95 component. With expType "J", the zipped JSON is
        /// unpacked, exported to DBF and saved as JSON. With "E", the Excel bytes are written
        /// directly. It returns 1 on success, 2 when the component reports error code "E0002", and
        /// 0 otherwise.
        /// </summary>
        public static int DownloadGSTR2A_GP(string gstn, string returnPeriod, string yearPath, string exportPath,
            string exportFilePath, string expType)
        {
            int ret = 0;

            try
            {
                GlobalClass._lastError = "";

                if (AxMRDLLST91.MR.Internet() != 1)
                {
                    GlobalClass._lastError = NoInternet;

                    return 0;
                }

                // objGP is created on first use and then reused by later calls, so the company
                // path set below must be reset on every call.
                if (objGP == null)
                {
                    objGP = new AxMRDLLGT95.GT95();
                }

                // The trailing backslash is trimmed first so GetDirectoryName returns the parent
                // folder: "C:\Data\Co\Year\" becomes "C:\Data\Co", not "C:\Data\Co\Year".
                objGP.SetCompanyPath(Path.GetDirectoryName(yearPath.TrimEnd('\\')));


                AxMRDLLGT95.GstResponse stRP = null;
                // expType is compared in upper case, so "j" and "J" behave the same. A null
                // expType throws and is caught below.
                if (expType.ToUpper() == "J")
                {
                    stRP = objGP.GSTR2AJSON(returnPeriod);

                    if (stRP.success)
                    {
                        // The temporary G2A folder is deleted and recreated on each call so files
                        // from an earlier download cannot be mixed into this one.
                        string jsonDir = Path.Combine(Path.GetTempPath(), "G2A");
                        if (Directory.Exists(jsonDir))
                        {
                            Directory.Delete(jsonDir, true);
                        }
                        Directory.CreateDirectory(jsonDir);

                        File.WriteAllBytes(Path.Combine(jsonDir, "G2A.zip"), stRP.RawContent);

                        using (Ionic.Zip.ZipFile zip1 = Ionic.Zip.ZipFile.Read(Path.Combine(jsonDir, "G2A.zip")))
                        {
                            zip1.ExtractAll(jsonDir, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                        }

                        string jsData = "";
                        // Only the first .json file found in the extracted folder is read. If
                        // there is none, jsData stays empty and the empty text is still passed on.
                        foreach (FileInfo fi in new DirectoryInfo(jsonDir).GetFiles("*.json"))
                        {
                            jsData = File.ReadAllText(fi.FullName);
                            break;
                        }


                        string errMsg = "";
                        // ExportDBF reports failure through its return value and errMsg instead of
                        // throwing, and that message becomes _lastError.
                        if (!new BelneBex.GSTR2.GSTR2AHandler(exportPath).ExportDBF(gstn, jsData, ref errMsg))
                        {
                            GlobalClass._lastError = errMsg;
                        }
                        else
                        {
                            MessageBox.Show("success");
                            ret = 1;
                        }

                        // The JSON text is written to exportFilePath whether or not the DBF export
                        // succeeded.
                        File.WriteAllText(exportFilePath, jsData);
                    }
                    else
                    {
                        // Error code "E0002" is singled out with return value 2 so the caller can
                        // treat it differently; every failure still sets _lastError.
                        if (stRP.ErrorCode != null && stRP.ErrorCode == "E0002")
                        {
                            ret = 2;
                        }
                        GlobalClass._lastError = stRP.ErrorMessage;
                    }
                }
                else if (expType.ToUpper() == "E")
                {
                    stRP = objGP.GSTR2AEXCEL(returnPeriod);

                    if (stRP.success)
                    {
                        // In Excel mode the downloaded bytes are written as-is to exportFilePath,
                        // with no unpacking.
                        File.WriteAllBytes(exportFilePath, stRP.RawContent);
                        ret = 1;
                    }
                    else
                    {
                        if (stRP.ErrorCode != null && stRP.ErrorCode == "E0002")
                        {
                            ret = 2;
                        }
                        GlobalClass._lastError = stRP.ErrorMessage;
                    }
                }
                else
                {
                    // Any type other than "J" or "E" sets this message and returns 0 without
                    // contacting the component.
                    GlobalClass._lastError = "Invalid export type.";
                }


            }
            catch (Exception e)
            {
                GlobalClass._lastError = e.Message;                
            }

            return ret;
        }
    }
}
