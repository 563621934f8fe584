/*
 * Exposes static entry points that a host calls to upload GSTR1 or GSTR2 data, to upload, cancel,
 * update, extend or fetch E-Way Bills, to save, submit or file GSTR1 through the GSP handler, to
 * show GSP error data, and to download GSTR 2A sections. Most entry points run the same steps:
 * check AxMRDLLST91.MR.Internet, check the subscription status (some entry points only), show the
 * terms dialog, log the parameters, wrap a parameter object in a one-element object array, and
 * start a BackgroundWorker whose DoWork builds a handler and calls it. Several then show
 * GlobalClass.ddl and pump messages in WaitForWorker until the worker ends. Worker results reach
 * the caller only through the static fields Export_Result, Eway_Export_Result and Eway_getData,
 * which every call shares, while failure text goes to GlobalClass._lastError. ExecGSP260 alone
 * runs its work on the calling thread and returns a string.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;
using MelriZo.Syderio_GSTR1;
using MelriZo.Syderio_GSTR2;
using MelriZo.E_WayBill;
using MelriZo.Models;
using Newtonsoft.Json.Linq;
using MelriZo.Syderio_GSP;
using RestSharp;
using Newtonsoft.Json;
using MelriZo.GSP.Syderio;

namespace MelriZo
{
    public partial class MR
    {
        /// <summary>
        /// Static and shared by all fetch calls, so it keeps the last fetched value between calls;
        /// it starts at 0.
        /// </summary>
        private static int Eway_getData = 0;
        /// <summary>
        /// Shared by the GSTR1 and GSTR2 flows. A worker body writes true or false, and the entry
        /// point turns it into 1 or 0 with Convert.ToInt32.
        /// </summary>
        private static bool Export_Result = false;
        /// <summary>
        /// Shared by the E-Way upload, cancel, vehicle update and validity extension flows; true is
        /// returned to the host as 1 and false as 0.
        /// </summary>
        private static bool Eway_Export_Result = false;
        /// <summary>
        /// Used when the licence check returns "E"; {0} is the parsed numeric client id and {1} is
        /// the GSTIN.
        /// </summary>
        private static string SyderioLicAlert = "Subscription has expired for Client ID : {0}, GSTIN : {1}. To renew, please contact ZalvaRa.";
        /// <summary>
        /// Used for any licence status other than "E" or "N"; {0} is the service label passed in
        /// ("GSTR1", "E-Way Bill" or "GSTR 2A"), {1} is the client id and {2} is the GSTIN.
        /// </summary>
        private static string SyderioLicAlertNew = "Your ClientId does not have any active subscriptions for {0} service. \n" +
                                               "Please contact the Dealer / ZalvaRa to activate your ClientId for {0} \n" +
                                               "\n\nClientId : {1} \n" +
                                               "GSTIN : {2}";
        /// <summary>
        /// Stored in _lastError whenever Internet() returns anything but 1; ExecGSP260 also returns
        /// it with an "ERROR=" prefix.
        /// </summary>
        private static string NoInternet = "Sorry! Internet Not Available. \nTo use ‘SYDERIO GSP Connector’, to upload transactions or download latest GSTR 2A Transactions, you need to be connected to internet.";

        #region modified Nov 5th

        /// <summary>
        /// Lets the host read the failure text after an entry point returns 0. A null message is
        /// returned as an empty string. Only SYDERIO_EWAY, SYDERIO_CancelEwayBill and
        /// SYDERIO_FetchEWBDetails reset the message to empty on entry, so after the other entry
        /// points it can still hold text from an earlier call.
        /// </summary>
        public static string GetLastError()
        {
            if (GlobalClass._lastError != null)
            {
                return GlobalClass._lastError;
            }

            return "";
        }

        /// <summary>
        /// Returns 1 only when the upload handler reports success. It returns 0 when there is no
        /// internet, when the licence status is not "N", or when the user declines the terms; in
        /// each of those cases no worker starts.
        /// </summary>
        public static int SYDERIO_GSTR1(string gstin, string fp, string gt, string cur_gt,
                                    string dbPath, string exportSection, string customerID)
        {

            try
            {
                int customerIdNum = 0;
                // TryParse never throws here: "123" gives 123, while "abc", an empty string or
                // null gives 0, and that 0 is what the licence check and the messages then
                // receive.
                int.TryParse(customerID, out customerIdNum);
                // Only an exact 1 from Internet() counts as connected; every other value stops the
                // call.
                if (AxMRDLLST91.MR.Internet() != 1)
                {
                    GlobalClass._lastError = NoInternet;
                    return 0;
                }

                // The status string picks one of three outcomes. "E" gives the expiry message, any
                // other value except "N" gives the no-subscription message, and only "N" lets the
                // upload continue.
                string strActive = AxMRDLLST91.MR.SYDERIOLicensed(customerIdNum, gstin);

                if (strActive == "E")
                {
                    GlobalClass._lastError = string.Format(MR.SyderioLicAlert, customerIdNum, gstin);
                    return 0;
                }

                if (strActive != "N")
                {
                    GlobalClass._lastError = string.Format(MR.SyderioLicAlertNew, "GSTR1", customerIdNum, gstin);
                    return 0;
                }

                // The EULA must be accepted on every call. If the dialog returns anything but OK,
                // the method returns 0 and leaves _lastError unchanged.
                FrmAgreeTerms frm = new FrmAgreeTerms(TermsType.EULA);
                if (frm.ShowDialog() != DialogResult.OK)
                {
                    return 0;
                }
                frm.Close();

                // The customer id is not in this log line; every other argument is written as
                // given.
                GlobalClass.WriteLog($"Parameter Info :- GSTIN:\"{gstin}\" Financial Period:\"{fp}\" Gross TurnOver:\"{gt}\" Current Gross TurnOver:\"{cur_gt}\" DataBase Path:\"{dbPath}\" ExportSection:\"{exportSection}\" ", GlobalClass.LogType.Info);

                // Only the fields this upload needs are filled; SubscriptionKey and ReferenceNo
                // stay unset for GSTR1.
                SYDERIO_Params_G1 syderioParams = new SYDERIO_Params_G1();
                syderioParams.Gstin = gstin;
                syderioParams.FinancialPeriod = fp;
                syderioParams.GrossTurnover = gt;
                syderioParams.Current_GrossTurnover = cur_gt;
                syderioParams.DatabasePath = dbPath;
                syderioParams.ExportSectionName = exportSection;

                // Each call creates and wires a new worker, so handlers never pile up on a shared
                // instance. The parameter object goes in element 0 of the argument array.
                BackgroundWorker Bgmain = new BackgroundWorker();
                Bgmain.DoWork += Bgmain_DoWork;
                Bgmain.RunWorkerCompleted += Bgmain_RunWorkerCompleted;
                Bgmain.RunWorkerAsync(new object[] { syderioParams });

                // The worker is already running when the dialog appears; the title is set after
                // ShowDlg returns.
                GlobalClass.ddl.ShowDlg();
                GlobalClass.ddl.ChangeTitle("Preparing for Upload...");
                // Blocks the caller until the worker ends, which is what lets the return below
                // read the result the worker wrote.
                WaitForWorker(Bgmain);
            }
            catch (Exception ex)
            {
                // Exceptions on this thread are logged and not rethrown; control then falls
                // through to return the current value of Export_Result.
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            // Export_Result is read only after the worker ends. On the early-return paths above, 0
            // is returned instead, and the reason is left in _lastError.
            return Convert.ToInt32(MR.Export_Result);
        }

        // The handler closes the progress dialog before its result window; the result is set
        // when the worker ends.
        private static void WaitForWorker(BackgroundWorker worker)
        {
            // When a Windows Forms synchronization context is present, BackgroundWorker posts
            // RunWorkerCompleted to this thread's message queue, and DoEvents lets it and the
            // progress dialog run during the wait. The 20 ms sleep keeps the loop from spinning a
            // core.
            while (worker.IsBusy) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
        }

        /// <summary>
        /// Runs on a thread-pool thread. An exception thrown by ProcessUpload is caught by
        /// BackgroundWorker and passed to RunWorkerCompleted as e.Error, so it never reaches the
        /// caller's catch block, and in that case Export_Result is not assigned in this run.
        /// </summary>
        private static void Bgmain_DoWork(object sender, DoWorkEventArgs e)
        {
            // The worker argument is a one-element object array. The cast here must match the
            // array built in SYDERIO_GSTR1.
            SYDERIO_Params_G1 syderioParams = (SYDERIO_Params_G1)((object[])e.Argument)[0];

            SYDERIO_G1Handler g1Handler = new SYDERIO_G1Handler(syderioParams);
            MR.Export_Result = g1Handler.ProcessUpload();
        }

        /// <summary>
        /// Closes the progress dialog that SYDERIO_GSTR1 opened; it runs whether or not the work
        /// succeeded, since e.Error is not checked.
        /// </summary>
        private static void Bgmain_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            GlobalClass.ddl.CloseDlg();
        }

        /// <summary>
        /// Follows the GSTR1 steps without a licence check and writes its result to the same
        /// Export_Result field. Returns 1 only when the GSTR2 handler reports success.
        /// </summary>
        public static int SYDERIO_GSTR2(string gstin, string fp, string dbPath, string exportSection,
            string subScriptionKey, string referenceNo)
        {
            try
            {

                if (AxMRDLLST91.MR.Internet() != 1)
                {
                    GlobalClass._lastError = NoInternet;
                    return 0;
                }

                FrmAgreeTerms frm = new FrmAgreeTerms(TermsType.EULA);
                if (frm.ShowDialog() != DialogResult.OK)
                {
                    return 0;
                }
                frm.Close();

                // A non-empty subscription key is logged as "****" and an empty or null key as an
                // empty string, so the key itself never reaches the log.
                GlobalClass.WriteLog(string.Format(
                    "Parameter Info :- GSTIN:\"{0}\" RetunPeriod:\"{1}\" Source Path (DBF):\"{2}\" ExportSection:\"{3}\" SubScriptionKey:\"{4}\" ReferenceNo:\"{5}\"",
                    gstin, fp, dbPath, exportSection, string.IsNullOrEmpty(subScriptionKey) ? "" : "****", referenceNo), GlobalClass.LogType.Info);

                // Reuses the GSTR1 parameter type; the turnover fields stay unset and the
                // subscription key and reference number are added.
                SYDERIO_Params_G1 syderioParams = new SYDERIO_Params_G1();
                syderioParams.Gstin = gstin;
                syderioParams.FinancialPeriod = fp;
                syderioParams.DatabasePath = dbPath;
                syderioParams.ExportSectionName = exportSection;
                syderioParams.SubscriptionKey = subScriptionKey;
                syderioParams.ReferenceNo = referenceNo;

                BackgroundWorker Bgmain = new BackgroundWorker();
                Bgmain.DoWork += Bgmain2_DoWork;
                Bgmain.RunWorkerCompleted += Bgmain2_RunWorkerCompleted;
                Bgmain.RunWorkerAsync(new object[] { syderioParams });


                GlobalClass.ddl.ShowDlg();
                GlobalClass.ddl.ChangeTitle("Preparing for Upload...");
                WaitForWorker(Bgmain);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            // Same result path as GSTR1: 1 only if the GSTR2 handler returned true.
            return Convert.ToInt32(MR.Export_Result);
        }

        private static void Bgmain2_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            GlobalClass.ddl.CloseDlg();
        }

        /// <summary>
        /// Builds the GSTR2 handler from the unpacked parameters on the worker thread and stores
        /// its boolean result for the waiting entry point.
        /// </summary>
        private static void Bgmain2_DoWork(object sender, DoWorkEventArgs e)
        {
            SYDERIO_Params_G1 syderioParams = (SYDERIO_Params_G1)((object[])e.Argument)[0];

            SYDERIO_G2Handler g2Handler = new SYDERIO_G2Handler(syderioParams);
            MR.Export_Result = g2Handler.ProcessUpload();
        }

        /// <summary>
        /// Runs on the calling thread with no internet, licence or terms check. The handler is
        /// built with null parameters and is used only to show the summary for the given file.
        /// </summary>
        public static void ViewSyderioG1UploadSummary(string fileName)
        {
            SYDERIO_G1Handler g1Handler = new SYDERIO_G1Handler(null);
            g1Handler.ShowSummary(fileName);
        }

        // Added On Nov 5th 2017
        // Eway Bill
        public static int SYDERIO_EWAY(string gstin, string dbPath, string location, string vouCode, string yrPath, string customerID)
        {
            // Uploads an E-Way Bill. It checks internet, then licence (labelled "E-Way Bill"),
            // then the E-Way Bill terms, and returns 1 only when EwayBillProcessUpload returns
            // true.
            try
            {
                int customerIdNum = 0;
                // Clearing the message here means that a later GetLastError reflects only this
                // call.
                GlobalClass._lastError = "";

                int.TryParse(customerID, out customerIdNum);

                if (AxMRDLLST91.MR.Internet() != 1)
                {
                    GlobalClass._lastError = NoInternet;
                    return 0;
                }

                // The same three-way status check as GSTR1: "E" gives the expiry text, anything
                // but "N" gives the no-subscription text, and only "N" continues.
                string strActive = AxMRDLLST91.MR.SYDERIOLicensed(customerIdNum, gstin);
                if (strActive == "E")
                {
                    GlobalClass._lastError = string.Format(MR.SyderioLicAlert, customerIdNum, gstin);
                    return 0;
                }

                if (strActive != "N")
                {
                    GlobalClass._lastError = string.Format(MR.SyderioLicAlertNew, "E-Way Bill", customerIdNum, gstin);
                    return 0;
                }


                // Shows the E-Way Bill terms rather than the EULA used by the GSTR flows.
                FrmAgreeTerms frm = new FrmAgreeTerms(TermsType.EWayBill);
                if (frm.ShowDialog() != DialogResult.OK)
                {
                    return 0;
                }
                frm.Close();
                GlobalClass.WriteLog(string.Format(
                    "Parameter Info :- GSTIN:\"{0}\" Source Path (DBF):\"{1}\" Location:\"{2}\" VoucherCode:\"{3}\" YearPath:\"{4}\" ",
                    gstin, dbPath, location, vouCode, yrPath), GlobalClass.LogType.Info);

                // Here the database path goes to DatabasePath and the year path to its own
                // yearPath field; the cancel and vehicle update flows place the year path
                // differently.
                SYDERIO_Params_Eway syderioParams = new SYDERIO_Params_Eway();
                syderioParams.Gstin = gstin;
                syderioParams.DatabasePath = dbPath;
                syderioParams.Location = location;
                syderioParams.voucherCode = vouCode;
                syderioParams.yearPath = yrPath;

                BackgroundWorker Bgmain = new BackgroundWorker();
                Bgmain.DoWork += Bgewaybill_DoWork;
                Bgmain.RunWorkerCompleted += Bgewaybill_RunWorkerCompleted;
                Bgmain.RunWorkerAsync(new object[] { syderioParams });

                GlobalClass.ddl.ShowDlg();
                GlobalClass.ddl.ChangeTitle("Preparing for Upload...");
                WaitForWorker(Bgmain);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            // Reports the shared E-Way result; the early exits above return 0 directly instead.
            return Convert.ToInt32(MR.Eway_Export_Result);
        }

        private static void Bgewaybill_DoWork(object sender, DoWorkEventArgs e)
        {
            SYDERIO_Params_Eway syderioParams = (SYDERIO_Params_Eway)((object[])e.Argument)[0];

            Wewb_Handler wehandler = new Wewb_Handler(syderioParams);
            if (wehandler != null)
            {
                // The upload returns a boolean that is stored as is, unlike the cancel, vehicle
                // and validity calls, whose int results are compared with 1.
                MR.Eway_Export_Result = wehandler.EwayBillProcessUpload();
            }
        }

        private static void Bgewaybill_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            GlobalClass.ddl.CloseDlg();
        }

        // Cancel Eway Bill
        public static int SYDERIO_CancelEwayBill(string gstin, string location,
            string ewbNo, string cancelCode, string cancelRemark,
            string vouCode, string yrPath, string customerID)
        {
            // Cancels an E-Way Bill after only an internet check, with no licence check and no
            // terms dialog. It returns 1 only when CancelEwayBill returns exactly 1.
            try
            {
                int customerIdNum = 0;
                GlobalClass._lastError = "";
                int.TryParse(customerID, out customerIdNum);

                if (AxMRDLLST91.MR.Internet() != 1)
                {
                    GlobalClass._lastError = NoInternet;
                    return 0;
                }

                GlobalClass.WriteLog(string.Format(
                   "Parameter Info :- GSTIN:\"{0}\" Location:\"{1}\" EWBNo:\"{2}\" CancelCode:\"{3}\"  CancelRemark:\"{4}\" VoucherCode:\"{5}\" YearPath:\"{6}\" ",
                   gstin, location, ewbNo, cancelCode, cancelRemark, vouCode, yrPath), GlobalClass.LogType.Info);

                SYDERIO_Params_Eway syderioParams = new SYDERIO_Params_Eway();
                syderioParams.Gstin = gstin;
                syderioParams.Location = location;
                syderioParams.EWB_No = ewbNo;
                syderioParams.CancelCode = cancelCode;
                syderioParams.CancelRemark = cancelRemark;
                syderioParams.voucherCode = vouCode;
                // The year path is stored in DatabasePath here, while SYDERIO_EWAY puts it in
                // yearPath. The handler therefore receives it under a different field depending on
                // the action.
                syderioParams.DatabasePath = yrPath;

                BackgroundWorker Bgmain = new BackgroundWorker();
                Bgmain.DoWork += BgCancleewaybill_DoWork;
                Bgmain.RunWorkerCompleted += BgCancleewaybill_RunWorkerCompleted;
                // The handler is created on the calling thread and passed to the worker as the
                // argument, instead of the parameters, so that the same instance can show its
                // result after the wait.
                Wewb_Handler wehandler = new Wewb_Handler(syderioParams);
                Bgmain.RunWorkerAsync(new object[] { wehandler });

                GlobalClass.ddl.ShowDlg();
                GlobalClass.ddl.ChangeTitle("Preparing for Upload...");
                WaitForWorker(Bgmain);
                // Runs on the calling thread once the worker has ended, whatever CancelEwayBill
                // returned; it is skipped only if an exception is thrown earlier in this block.
                wehandler.ShowCancelResult();
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return Convert.ToInt32(MR.Eway_Export_Result);
        }
        private static void BgCancleewaybill_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            GlobalClass.ddl.CloseDlg();
        }

        private static void BgCancleewaybill_DoWork(object sender, DoWorkEventArgs e)
        {
            Wewb_Handler wehandler = (Wewb_Handler)((object[])e.Argument)[0];
            // Only a return of exactly 1 counts as success; 0, 2 or any other value makes the
            // entry point return 0.
            MR.Eway_Export_Result = wehandler.CancelEwayBill() == 1;
        }


        // Update Vehicle No
        public static int SYDERIO_UpdateVehicleNo(string gstin, string location,
            string ewbNo, string newVehicleNo, string vehicleCancleCode,
            string vehicleRemark, string vouCode, string yrPath)
        {
            // Changes the vehicle number on an existing E-Way Bill. It runs the internet check and
            // the E-Way Bill terms but no licence check, and returns 1 only when UpdateVehicleNo
            // returns 1.
            try
            {
                if (AxMRDLLST91.MR.Internet() != 1)
                {
                    GlobalClass._lastError = NoInternet;
                    return 0;
                }

                FrmAgreeTerms frm = new FrmAgreeTerms(TermsType.EWayBill);
                if (frm.ShowDialog() != DialogResult.OK)
                {
                    return 0;
                }
                frm.Close();

                GlobalClass.WriteLog(string.Format(
                   "Parameter Info :- GSTIN:\"{0}\" Location:\"{1}\" EWBNo:\"{2}\" " +
                   "NewVehicleNo:\"{3}\" VehicleCancleCode:\"{4}\" VehicleRemark:\"{5}\" " +
                   "VoucherCode:\"{6}\" YearPath:\"{7}\"  ",
                   gstin, location, ewbNo, newVehicleNo, vehicleCancleCode, vehicleRemark,
                   vouCode, yrPath), GlobalClass.LogType.Info);

                SYDERIO_Params_Eway syderioParams = new SYDERIO_Params_Eway();
                syderioParams.Gstin = gstin;
                syderioParams.Location = location;
                syderioParams.EWB_No = ewbNo;
                syderioParams.VehicleNo = newVehicleNo;
                // The vehicle reason code goes into the same CancelCode field that the cancel flow
                // uses; VehicleRemark has a field of its own.
                syderioParams.CancelCode = vehicleCancleCode;
                syderioParams.VehicleRemark = vehicleRemark;
                syderioParams.voucherCode = vouCode;
                // As in the cancel flow, the year path is carried in DatabasePath, and yearPath is
                // left unset.
                syderioParams.DatabasePath = yrPath;

                BackgroundWorker Bgmain = new BackgroundWorker();
                Bgmain.DoWork += BgUpdateVehicleNo_DoWork;
                Bgmain.RunWorkerCompleted += BgUpdateVehicleNo_RunWorkerCompleted;
                Bgmain.RunWorkerAsync(new object[] { syderioParams });

                GlobalClass.ddl.ShowDlg();
                GlobalClass.ddl.ChangeTitle("Preparing for Upload...");
                WaitForWorker(Bgmain);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return Convert.ToInt32(MR.Eway_Export_Result);
        }

        private static void BgUpdateVehicleNo_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            GlobalClass.ddl.CloseDlg();
        }

        private static void BgUpdateVehicleNo_DoWork(object sender, DoWorkEventArgs e)
        {
            SYDERIO_Params_Eway syderioParams = (SYDERIO_Params_Eway)((object[])e.Argument)[0];

            Wewb_Handler wehandler = new Wewb_Handler(syderioParams);
            // Maps the handler's int result to the shared boolean: 1 becomes true and any other
            // value becomes false.
            MR.Eway_Export_Result = wehandler.UpdateVehicleNo() == 1;

        }

        //Extend Validation
        public static int SYDERIO_ExtendValidity(string gstin, string location,
           string ewbNo, string extnReasonCode, string extnReasonRemarks,
           string transDocNo, string transDocDate, string transMode, int remainingDistance)
        {
            // Extends an E-Way Bill's validity with the internet check and the E-Way Bill terms
            // but no licence check. It returns 1 only when ExtendValidity returns 1.
            try
            {
                if (AxMRDLLST91.MR.Internet() != 1)
                {
                    GlobalClass._lastError = NoInternet;
                    return 0;
                }

                FrmAgreeTerms frm = new FrmAgreeTerms(TermsType.EWayBill);
                if (frm.ShowDialog() != DialogResult.OK)
                {
                    return 0;
                }
                frm.Close();

                GlobalClass.WriteLog(string.Format(
                   "Parameter Info :- GSTIN:\"{0}\" Location:\"{1}\" EWBNo:\"{2}\" " +
                   "ExtendReasonCode:\"{3}\" ExtendReasonRemarks:\"{4}\" TransDocNo:\"{5}\" " +
                   "TransDocDate:\"{6}\" TransMode:\"{7}\" RemainingDistance:\"{8}\" ",
                   gstin, location, ewbNo, extnReasonCode, extnReasonRemarks,
                   transDocNo, transDocDate, transMode, remainingDistance), GlobalClass.LogType.Info);

                // Neither DatabasePath, yearPath nor voucherCode is set for this action; only the
                // E-Way Bill number and the extension details are passed.
                SYDERIO_Params_Eway syderioParams = new SYDERIO_Params_Eway();
                syderioParams.Gstin = gstin;
                syderioParams.Location = location;
                syderioParams.EWB_No = ewbNo;

                syderioParams.extendReasonCode = extnReasonCode;
                syderioParams.extnReasonRemarks = extnReasonRemarks;
                syderioParams.transDocNo = transDocNo;
                syderioParams.transDocDate = transDocDate;
                syderioParams.transMode = transMode;
                // The only integer argument among the E-Way parameters; it is copied without any
                // range check.
                syderioParams.remainingDistance = remainingDistance;

                BackgroundWorker Bgmain = new BackgroundWorker();
                Bgmain.DoWork += BgExtendValidity_DoWork;
                Bgmain.RunWorkerCompleted += BgExtendValidity_RunWorkerCompleted;
                Bgmain.RunWorkerAsync(new object[] { syderioParams });

                GlobalClass.ddl.ShowDlg();
                GlobalClass.ddl.ChangeTitle("Preparing for Upload...");
                WaitForWorker(Bgmain);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return Convert.ToInt32(MR.Eway_Export_Result);
        }

        private static void BgExtendValidity_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            GlobalClass.ddl.CloseDlg();
        }

        private static void BgExtendValidity_DoWork(object sender, DoWorkEventArgs e)
        {
            SYDERIO_Params_Eway syderioParams = (SYDERIO_Params_Eway)((object[])e.Argument)[0];

            Wewb_Handler wehandler = new Wewb_Handler(syderioParams);
            // As with the other E-Way actions, only a handler result of exactly 1 is treated as
            // success.
            MR.Eway_Export_Result = wehandler.ExtendValidity() == 1;

        }

        // Fetch EWB Details
        public static int SYDERIO_FetchEWBDetails(string gstin, string ewbNo, string location,
            string vouCode, string yrPath, string customerID)
        {
            // Fetches details of one E-Way Bill. It clears _lastError, checks internet, the
            // licence and the terms, then starts a worker whose int result is kept in
            // Eway_getData.
            string strActive = string.Empty;
            try
            {
                int customerIdNum = 0;
                GlobalClass._lastError = "";

                int.TryParse(customerID, out customerIdNum);

                if (AxMRDLLST91.MR.Internet() != 1)
                {
                    GlobalClass._lastError = NoInternet;
                    return 0;
                }

                strActive = AxMRDLLST91.MR.SYDERIOLicensed(customerIdNum, gstin);
                if (strActive == "E")
                {
                    GlobalClass._lastError = string.Format(MR.SyderioLicAlert, customerIdNum, gstin);
                    return 0;
                }

                if (strActive != "N")
                {
                    GlobalClass._lastError = string.Format(MR.SyderioLicAlertNew, "E-Way Bill", customerIdNum, gstin);
                    return 0;
                }

                FrmAgreeTerms frm = new FrmAgreeTerms(TermsType.EWayBill);
                if (frm.ShowDialog() != DialogResult.OK)
                {
                    return 0;
                }
                frm.Close();

                GlobalClass.WriteLog(string.Format(
                    "Parameter Info :- GSTIN:\"{0}\" EWBNo:\"{1}\" " +
                    "Location:\"{2}\" VoucherCode:\"{3}\" YearPath:\"{4}\" ",
                    gstin, ewbNo, location, vouCode, yrPath), GlobalClass.LogType.Info);

                SYDERIO_Params_Eway syderioParams = new SYDERIO_Params_Eway();
                syderioParams.Gstin = gstin;
                syderioParams.EWB_No = ewbNo;
                syderioParams.Location = location;
                syderioParams.voucherCode = vouCode;
                syderioParams.DatabasePath = yrPath;
                // The year path is stored in both DatabasePath and yearPath, so the handler finds
                // it under either field.
                syderioParams.yearPath = yrPath;

                BackgroundWorker Bgmain = new BackgroundWorker();
                Bgmain.DoWork += BgGetEWBDetails_DoWork;
                Bgmain.RunWorkerCompleted += BgGetEWBDetails_RunWorkerCompleted;
                Bgmain.RunWorkerAsync(new object[] { syderioParams });

                GlobalClass.ddl.ShowDlg();
                // The dialog title differs from the upload flows so that the user sees a fetch in
                // progress.
                GlobalClass.ddl.ChangeTitle("Fetching E-way Bill Details...");
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            // Returns the static Eway_getData; the early exits above return 0 directly instead.
            return Eway_getData;
        }

        private static void BgGetEWBDetails_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            GlobalClass.ddl.CloseDlg();
        }

        /// <summary>
        /// Unpacks the parameters in the same one-element array layout that the entry point builds.
        /// </summary>
        private static void BgGetEWBDetails_DoWork(object sender, DoWorkEventArgs e)
        {
            SYDERIO_Params_Eway syderioParams = (SYDERIO_Params_Eway)((object[])e.Argument)[0];

            Wewb_Handler wehandler = new Wewb_Handler(syderioParams);
            // Writes the fetch result to the static field that SYDERIO_FetchEWBDetails returns. This
            // is the only place the field is assigned.
            Eway_getData = wehandler.FetchEWBDetails();
        }

        //GSP Code 

        public static int SYDERIO_GSP_GSTR1Save(string gstin, string fp, string gt, string cur_gt,
                    string dbPath, string exportSection, string subScriptionKey,
                    string clientId, string clientSecret, string stateCode)
        {
            // Starts a GSTR1 save through the GSP handler after the internet check and the EULA,
            // with no licence check and no parameter log. The method returns 0 on every path.
            try
            {
                if (AxMRDLLST91.MR.Internet() != 1)
                {
                    GlobalClass._lastError = NoInternet;
                    return 0;
                }

                FrmAgreeTerms frm = new FrmAgreeTerms(TermsType.EULA);
                if (frm.ShowDialog() != DialogResult.OK)
                {
                    return 0;
                }
                frm.Close();

                SYDERIO_GSP_Params_G1 syderioParams = new SYDERIO_GSP_Params_G1();
                syderioParams.Gstin = gstin;
                syderioParams.FinancialPeriod = fp;
                syderioParams.GrossTurnover = gt;
                syderioParams.Current_GrossTurnover = cur_gt;
                syderioParams.DatabasePath = dbPath;
                syderioParams.ExportSectionName = exportSection;

                // The client credentials, subscription key and state code go only into the
                // parameter object and are not written to the log.
                syderioParams.ClientId = clientId;
                syderioParams.ClientSecret = clientSecret;
                syderioParams.SubscriptionKey = subScriptionKey;
                syderioParams.StateCode = stateCode;

                BackgroundWorker Bgmain = new BackgroundWorker();
                Bgmain.DoWork += BgGstr1Save_DoWork;
                Bgmain.RunWorkerCompleted += BgGstr1Save_RunWorkerCompleted;
                Bgmain.RunWorkerAsync(new object[] { syderioParams });

                GlobalClass.ddl.ShowDlg();
                GlobalClass.ddl.ChangeTitle("Preparing for Upload...");
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return 0;
        }

        private static void BgGstr1Save_DoWork(object sender, DoWorkEventArgs e)
        {
            SYDERIO_GSP_Params_G1 syderioParams = (SYDERIO_GSP_Params_G1)((object[])e.Argument)[0];

            SYDERIO_GSP_G1Handler g1Handler = new SYDERIO_GSP_G1Handler(syderioParams);
            // The handler's return value, if it has one, is not stored in any of the shared result
            // fields.
            g1Handler.GSP_ProcessUploadForSave();
        }

        private static void BgGstr1Save_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            GlobalClass.ddl.CloseDlg();
        }

        public static int SYDERIO_GSP_GSTR1Submit(string gstin,
                    string dbPath, string subScriptionKey,
                    string clientId, string clientSecret, string stateCode)
        {
            // Starts a GSTR1 submit through the GSP handler. Only the GSTIN, the database path and
            // the credentials are passed; period, turnover and export section stay unset. The
            // method returns 0 on every path.
            try
            {
                if (AxMRDLLST91.MR.Internet() != 1)
                {
                    GlobalClass._lastError = NoInternet;
                    return 0;
                }

                FrmAgreeTerms frm = new FrmAgreeTerms(TermsType.EULA);
                if (frm.ShowDialog() != DialogResult.OK)
                {
                    return 0;
                }
                frm.Close();

                SYDERIO_GSP_Params_G1 syderioParams = new SYDERIO_GSP_Params_G1();
                syderioParams.Gstin = gstin;
                syderioParams.DatabasePath = dbPath;
                syderioParams.ClientId = clientId;
                syderioParams.ClientSecret = clientSecret;
                syderioParams.SubscriptionKey = subScriptionKey;
                syderioParams.StateCode = stateCode;

                BackgroundWorker Bgmain = new BackgroundWorker();
                Bgmain.DoWork += BgGstr1Submit_DoWork;
                Bgmain.RunWorkerCompleted += BgGstr1Submit_RunWorkerCompleted;
                Bgmain.RunWorkerAsync(new object[] { syderioParams });

                GlobalClass.ddl.ShowDlg();
                GlobalClass.ddl.ChangeTitle("Preparing for Upload...");
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return 0;
        }

        private static void BgGstr1Submit_DoWork(object sender, DoWorkEventArgs e)
        {
            SYDERIO_GSP_Params_G1 syderioParams = (SYDERIO_GSP_Params_G1)((object[])e.Argument)[0];

            SYDERIO_GSP_G1Handler g1Handler = new SYDERIO_GSP_G1Handler(syderioParams);
            g1Handler.GSP_ProcessUploadForSubmit();
        }

        private static void BgGstr1Submit_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            GlobalClass.ddl.CloseDlg();
        }

        /// <summary>
        /// Files GSTR1 through the GSP handler after the EULA alone, with no internet check. The
        /// parameter object is passed with no fields set, no progress dialog is shown here, and the
        /// method returns 0.
        /// </summary>
        public static int SYDERIO_GSP_GSTR1File()
        {
            try
            {
                FrmAgreeTerms frm = new FrmAgreeTerms(TermsType.EULA);
                if (frm.ShowDialog() != DialogResult.OK)
                {
                    return 0;
                }
                frm.Close();

                SYDERIO_GSP_Params_G1 syderioParams = new SYDERIO_GSP_Params_G1();

                BackgroundWorker Bgmain = new BackgroundWorker();
                Bgmain.DoWork += BgGstr1File_DoWork;
                Bgmain.RunWorkerCompleted += BgGstr1File_RunWorkerCompleted;
                Bgmain.RunWorkerAsync(new object[] { syderioParams });


            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            return 0;
        }

        private static void BgGstr1File_DoWork(object sender, DoWorkEventArgs e)
        {
            SYDERIO_GSP_Params_G1 syderioParams = (SYDERIO_GSP_Params_G1)((object[])e.Argument)[0];

            SYDERIO_GSP_G1Handler g1Handler = new SYDERIO_GSP_G1Handler(syderioParams);
            // The handler is built from the empty parameter object that SYDERIO_GSP_GSTR1File
            // created.
            g1Handler.GSP_ProcessUploadForFile();
        }

        private static void BgGstr1File_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            GlobalClass.ddl.CloseDlg();
        }

        /// <summary>
        /// Starts a worker that shows GSP error data from a fresh, empty parameter object. The
        /// method returns at once, with no internet check, no terms dialog and no wait.
        /// </summary>
        public static void SYDERIO_ShowErrorData()
        {
            SYDERIO_GSP_Params_G1 syderioParams = new SYDERIO_GSP_Params_G1();

            BackgroundWorker Bgmain = new BackgroundWorker();
            Bgmain.DoWork += BgShowErrorData_DoWork;
            Bgmain.RunWorkerCompleted += BgShowErrorData_RunWorkerCompleted;
            Bgmain.RunWorkerAsync(new object[] { syderioParams });
        }

        private static void BgShowErrorData_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            GlobalClass.ddl.CloseDlg();
        }

        private static void BgShowErrorData_DoWork(object sender, DoWorkEventArgs e)
        {
            SYDERIO_GSP_Params_G1 syderioParams = (SYDERIO_GSP_Params_G1)((object[])e.Argument)[0];

            SYDERIO_GSP_G1Handler g1Handler = new SYDERIO_GSP_G1Handler(syderioParams);
            g1Handler.ShowErrorDataInForm();
        }

        /// <summary>
        /// Downloads GSTR 2A sections on the calling thread and returns the handler's status
        /// string. Failed checks return "ERROR=" followed by the message, which is also kept in
        /// _lastError; declining the terms returns an empty string with _lastError cleared.
        /// </summary>
        public static string ExecGSP260(string CustomerID, string gstin, string username, string stateCode,
                                           string retPeriod, string sectionName, string downloadPath)
        {

            string returnStatus = "";

            int customerIdNum = 0;

            // A non-numeric CustomerID becomes 0 for the licence check, but the original string,
            // trimmed, is what the API handler receives.
            int.TryParse(CustomerID, out customerIdNum);

            if (AxMRDLLST91.MR.Internet() != 1)
            {
                GlobalClass._lastError = NoInternet;
                return $"ERROR={NoInternet}";
            }

            string strActive = AxMRDLLST91.MR.SYDERIOLicensed(customerIdNum, gstin);
            if (strActive == "E")
            {
                GlobalClass._lastError = string.Format(MR.SyderioLicAlert, customerIdNum, gstin);
                return $"ERROR={GlobalClass._lastError}";
            }

            if (strActive != "N")
            {
                GlobalClass._lastError = string.Format(MR.SyderioLicAlertNew, "GSTR 2A", customerIdNum, gstin);
                return $"ERROR={GlobalClass._lastError}";
            }

            // Runs only after the internet and licence checks pass, and before the terms dialog.
            GlobalClass.ClearLogFile(10);

            FrmAgreeTerms frm = new FrmAgreeTerms(TermsType.GSTR2A);
            if (frm.ShowDialog() != DialogResult.OK)
            {
                GlobalClass._lastError = "";
                return "";
            }
            frm.Close();

            GlobalClass.WriteLog("ExecGSP260 - Started", GlobalClass.LogType.Info);

            // Moves the last two of the first six characters to the front, so "123456" becomes
            // "561234". A value shorter than six characters makes Substring throw, and this method
            // has no try block to catch it.
            retPeriod = retPeriod.Substring(4, 2) + retPeriod.Substring(0, 4);
            GlobalClass.WriteLog(string.Format("Parameter Info :- CustomerID:\"{0}\" GSTIN:\"{1}\" USERNAME:\"{2}\" STATECODE:\"{3}\" RETPERIOD:\"{4}\" SECTIONNAME:\"{5}\" DOWNLOADPATH:\"{6}\" ", CustomerID, gstin, username, stateCode, retPeriod, sectionName, downloadPath), GlobalClass.LogType.Info);

            // Every argument is trimmed before use, so a null argument throws here. The reordered
            // period is the value that was logged above.
            SyderioAPIHandler syderioApiHandler = new SyderioAPIHandler(CustomerID.Trim(), gstin.Trim(), username.Trim(),
                                                stateCode.Trim(), retPeriod.Trim(), downloadPath.Trim());

            if (syderioApiHandler != null)
            {
                // The section list is trimmed as a whole and then split on commas, so the parts
                // themselves are not trimmed: "A, B" gives "A" and " B".
                returnStatus = syderioApiHandler.Download_GSTR2A(sectionName.Trim().Split(','));
            }

            GlobalClass.WriteLog("Result : " + returnStatus, GlobalClass.LogType.Info);
            // Written on every run, at error level, even when _lastError is empty.
            GlobalClass.WriteLog("Error : " + GlobalClass._lastError, GlobalClass.LogType.Error);
            GlobalClass.WriteLog("ExecGSP260 - Ended", GlobalClass.LogType.Info);

            return returnStatus;

        }


        #endregion modified Nov 5th

    }
}
