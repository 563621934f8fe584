/*
 * Exposes the DLL's public static entry points for bank operations, all behind one gate: a caller
 * must first take a challenge from RKQ and answer it through RKA, which sets the static isAuth
 * flag that IsMiracleRequest checks. Until then every entry point returns the fixed errorMessage
 * string and does no other work. Once past the gate, a method trims its string arguments into a
 * request model and passes it, with an action code, to one of two handlers. Plain operations go to
 * ProcessHandler as a Request_Model with an Action, and CIB_ operations go to ProcessHandler_CIB
 * as a Request_Middle_Model with a CIBAction. The handler's string result is returned unchanged.
 * All authentication state lives in static fields, so every caller in the process shares it.
 */
using System;

namespace RalroMex
{
    /// <summary>
    /// Stateless facade: each call builds its own handler and request model, so calls share only
    /// the static authentication fields at the bottom.
    /// </summary>
    public class MR
    {
        /// <summary>
        /// True only after RKA has accepted an answer; the literal compared here must stay
        /// identical to the one RKA stores in isAuth, or no call can ever pass the gate.
        /// </summary>
        private static bool IsMiracleRequest()
        {
            return isAuth.Equals("obnolor");
        }

        // Registration
        public static string Registration(string CORPID, string USERID, string URN, string ALIASID, int CUSTOMERID)
        {
            // Every public operation begins with this check; an unauthenticated call returns
            // errorMessage and never builds a request or contacts the server.
            if (!IsMiracleRequest())
            {
                return errorMessage;
            }

            // A fresh handler per call is required, because ProcessHandler formats its
            // responseString field in place and a reused instance would no longer hold the
            // RESPONSE={0}~C~DATA={1} template.
            ProcessHandler objHandler = new ProcessHandler();

            Request_Model ReqModel = new Request_Model();

            // Trim is called directly on each argument, so a null argument throws
            // NullReferenceException here, before any handler runs and outside the handlers' try
            // blocks; callers must pass empty strings instead of null. Surrounding spaces are
            // stripped, so " ABC1 " is sent as "ABC1".
            ReqModel.CORPID = CORPID.Trim();
            ReqModel.USERID = USERID.Trim();
            ReqModel.URN = URN.Trim();
            ReqModel.ALIASID = ALIASID.Trim();
            // The integer customer id travels as text, so 42 is sent as "42".
            ReqModel.CUSTOMERID = Convert.ToString(CUSTOMERID);

            // The caller receives exactly what ProcessHandler.Process produced, in the
            // RESPONSE=...~C~... layout.
            return objHandler.Process(ReqModel, Action.Registration);

        }

        // Deregistration
        public static string Deregistration(string CORPID, string USERID, string URN)
        {
            if (!IsMiracleRequest())
            {
                return errorMessage;
            }

            ProcessHandler objHandler = new ProcessHandler();

            Request_Model ReqModel = new Request_Model();

            ReqModel.CORPID = CORPID.Trim();
            ReqModel.USERID = USERID.Trim();
            ReqModel.URN = URN.Trim();

            return objHandler.Process(ReqModel, Action.Deregistration);
        }

        // Registration Status
        public static string RegistrationStatus(string CORPID, string USERID, string URN)
        {
            if (!IsMiracleRequest())
            {
                return errorMessage;
            }

            ProcessHandler objHandler = new ProcessHandler();

            Request_Model ReqModel = new Request_Model();

            ReqModel.CORPID = CORPID.Trim();
            ReqModel.USERID = USERID.Trim();
            ReqModel.URN = URN.Trim();

            return objHandler.Process(ReqModel, Action.RegistrationStatus);
        }

        // Mobile Number Fetch
        public static string FetchMobileNumber(string CORPID, string USERID, string URN)
        {
            if (!IsMiracleRequest())
            {
                return errorMessage;
            }

            ProcessHandler objHandler = new ProcessHandler();

            Request_Model ReqModel = new Request_Model();

            ReqModel.CORPID = CORPID.Trim();
            ReqModel.USERID = USERID.Trim();
            ReqModel.URN = URN.Trim();

            // Mobile fetch, like registration, deregistration, registration status and OTP
            // generation, returns the server's ResponseData unchanged as the DATA part of a
            // SUCCESS reply.
            return objHandler.Process(ReqModel, Action.MobileFetch);
        }

        // Balance Inquiry
        public static string BalanceInquiry(string CORPID, string USERID, string URN, string ACCNO)
        {
            if (!IsMiracleRequest())
            {
                return errorMessage;
            }

            ProcessHandler objHandler = new ProcessHandler();

            Request_Model ReqModel = new Request_Model();

            ReqModel.CORPID = CORPID.Trim();
            ReqModel.USERID = USERID.Trim();
            ReqModel.URN = URN.Trim();
            // On success, ProcessHandler rewrites the reply as separate DATE, BAL and CURRENCY
            // fields instead of a single DATA field.
            ReqModel.ACCOUNTNO = ACCNO.Trim();

            return objHandler.Process(ReqModel, Action.BalanceInquiry);
        }

        // Validate Linked Account
        public static string LinkedAccount(string CORPID, string USERID, string URN, string ACCNO)
        {
            if (!IsMiracleRequest())
            {
                return errorMessage;
            }

            ProcessHandler objHandler = new ProcessHandler();

            Request_Model ReqModel = new Request_Model();

            ReqModel.CORPID = CORPID.Trim();
            ReqModel.USERID = USERID.Trim();
            ReqModel.URN = URN.Trim();
            ReqModel.ACCOUNTNO = ACCNO.Trim();

            // On success, the reply comes back as ACCOUNTLINKED, ACCOUNTSTATUS and ACCOUNTTYPE
            // fields.
            return objHandler.Process(ReqModel, Action.ValidateLinkedAccount);
        }

        // Generate OTP
        public static string GenerateOTP(string CORPID, string USERID, string URN, string UNIQUEID)
        {
            if (!IsMiracleRequest())
            {
                return errorMessage;
            }

            ProcessHandler objHandler = new ProcessHandler();

            Request_Model ReqModel = new Request_Model();

            ReqModel.CORPID = CORPID.Trim();
            ReqModel.USERID = USERID.Trim();
            ReqModel.URN = URN.Trim();
            ReqModel.UNIQUEID = UNIQUEID.Trim();

            return objHandler.Process(ReqModel, Action.GenerateOTP);
        }

        // Bank Statement
        public static string BankStatement(string CORPID, string USERID, string URN, string ACCNO, string FROMDATE, string TODATE, string YEARPATH)
        {
            if (!IsMiracleRequest())
            {
                return errorMessage;
            }

            ProcessHandler objHandler = new ProcessHandler();

            Request_Model ReqModel = new Request_Model();

            ReqModel.CORPID = CORPID.Trim();
            ReqModel.USERID = USERID.Trim();
            ReqModel.URN = URN.Trim();
            ReqModel.ACCOUNTNO = ACCNO.Trim();
            ReqModel.FROMDATE = FROMDATE.Trim();
            ReqModel.TODATE = TODATE.Trim();
            // YEARPATH is stored as given. ProcessHandler passes it to VFPOledb, which receives
            // the fetched statement rows. The caller gets only RESPONSE=SUCCESS and not the rows
            // themselves.
            ReqModel.YEARPATH = YEARPATH;

            return objHandler.Process(ReqModel, Action.BankStatement);
        }

        // OTP Based Transaction
        public static string Transaction(string CORPID, string USERID, string URN, string UNIQUEID, string DebitAccNo, string CreditAccNo, string IFSC, string Amount, string Currency, string TransactionType, string PayeeName, string OTP, string Remarks, int CUSTOMERID)
        {
            if (!IsMiracleRequest())
            {
                return errorMessage;
            }

            ProcessHandler objHandler = new ProcessHandler();

            Request_Model ReqModel = new Request_Model();

            ReqModel.CORPID = CORPID.Trim();
            ReqModel.USERID = USERID.Trim();
            ReqModel.URN = URN.Trim();
            ReqModel.UNIQUEID = UNIQUEID.Trim();
            // Both account numbers must be non-empty after trimming. For example, a blank
            // CreditAccNo makes ProcessHandler return "Debit/Credit Account number is empty."
            // before any wait form is shown.
            ReqModel.DEBITACC = DebitAccNo.Trim();
            ReqModel.CREDITACC = CreditAccNo.Trim();
            ReqModel.IFSC = IFSC.Trim();
            ReqModel.AMOUNT = Amount.Trim();
            ReqModel.CURRENCY = Currency.Trim();
            ReqModel.TXNTYPE = TransactionType.Trim();
            ReqModel.PAYEENAME = PayeeName.Trim();
            ReqModel.OTP = OTP;
            ReqModel.REMARKS = Remarks.Trim();
            ReqModel.CUSTOMERID = Convert.ToString(CUSTOMERID);

            // A successful reply is reformatted as UNIQUEID, REQUESTID, STATUS and UTRNUMBER
            // fields.
            return objHandler.Process(ReqModel, Action.TransactionWithOTP);
        }

        // Transaction Inquiry
        public static string TransactionInquiry(string CORPID, string USERID, string URN, string UNIQUEID)
        {
            if (!IsMiracleRequest())
            {
                return errorMessage;
            }

            ProcessHandler objHandler = new ProcessHandler();

            Request_Model ReqModel = new Request_Model();

            ReqModel.CORPID = CORPID.Trim();
            ReqModel.USERID = USERID.Trim();
            ReqModel.URN = URN.Trim();
            ReqModel.UNIQUEID = UNIQUEID.Trim();

            // This reply carries the same kinds of fields as a transaction reply, but in the order
            // UNIQUEID, UTRNUMBER, STATUS, REQUESTID.
            return objHandler.Process(ReqModel, Action.TransactionInquiry);
        }

        // Generate OTP V2
        public static string GenerateOTP_2(string CORPID, string USERID, string URN, string UNIQUEID, string AMOUNT)
        {
            if (!IsMiracleRequest())
            {
                return errorMessage;
            }

            ProcessHandler objHandler = new ProcessHandler();

            Request_Model ReqModel = new Request_Model();

            ReqModel.CORPID = CORPID.Trim();
            ReqModel.USERID = USERID.Trim();
            ReqModel.URN = URN.Trim();
            ReqModel.UNIQUEID = UNIQUEID.Trim();
            ReqModel.AMOUNT = AMOUNT.Trim();

            // Uses the same Action.GenerateOTP as GenerateOTP. The only difference in the request
            // is the AMOUNT field: JSON serialization drops null properties, so GenerateOTP's
            // requests carry no amount at all.
            return objHandler.Process(ReqModel, Action.GenerateOTP);
        }

        // Token Based Transaction
        public static string TransactionWithToken(string CORPID, string USERID, string URN, string UNIQUEID, string DebitAccNo, string CreditAccNo, string IFSC, string Amount, string Currency, string TransactionType, string PayeeName, string OTP, string Remarks, int CUSTOMERID, string Token)
        {
            if (!IsMiracleRequest())
            {
                return errorMessage;
            }

            ProcessHandler objHandler = new ProcessHandler();

            Request_Model ReqModel = new Request_Model();

            ReqModel.CORPID = CORPID.Trim();
            ReqModel.USERID = USERID.Trim();
            ReqModel.URN = URN.Trim();
            ReqModel.UNIQUEID = UNIQUEID.Trim();
            ReqModel.DEBITACC = DebitAccNo.Trim();
            ReqModel.CREDITACC = CreditAccNo.Trim();
            ReqModel.IFSC = IFSC.Trim();
            ReqModel.AMOUNT = Amount.Trim();
            ReqModel.CURRENCY = Currency.Trim();
            ReqModel.TXNTYPE = TransactionType.Trim();
            ReqModel.PAYEENAME = PayeeName.Trim();
            ReqModel.OTP = OTP;
            ReqModel.REMARKS = Remarks.Trim();
            ReqModel.CUSTOMERID = Convert.ToString(CUSTOMERID);
            // Builds the same request as Transaction plus TOKEN, sent under
            // Action.TransactionWithToken; ProcessHandler applies the same empty-account check and
            // the same reply format to both.
            ReqModel.TOKEN = Token.Trim();

            return objHandler.Process(ReqModel, Action.TransactionWithToken);
        }

        // CIB API

        public static string CIB_RegisterNewAccount(string B_ACCNO, string B_IFSC, string ACCUNIQUEID, string COMPGUID, string COMPNAME, string CUSTOMERID)
        {
            if (!IsMiracleRequest())
            {
                return errorMessage;
            }

            // The CIB methods use ProcessHandler_CIB, which first rejects the call if the bank
            // account, IFSC, company GUID or customer id is empty after trimming, so an all-space
            // argument fails with "Invalid Parameters."
            ProcessHandler_CIB objHandler = new ProcessHandler_CIB();

            Request_Middle_Model ReqModel = new Request_Middle_Model();

            ReqModel.BANK_ACCOUNTNO = B_ACCNO.Trim();
            ReqModel.BANK_IFSCCODE = B_IFSC.Trim();
            ReqModel.ACCOUNT_UNIQUEID = ACCUNIQUEID.Trim();
            ReqModel.CUSTOMERID = Convert.ToString(CUSTOMERID);
            ReqModel.COMPANYGUID = COMPGUID.Trim();
            ReqModel.COMPANYNAME = COMPNAME.Trim();

            // The name of the CIBAction member, here R001, becomes APICODE inside the payload;
            // this is the only way the operation is identified, because APIHandler_CIB.InvokeApi
            // takes only the encrypted text.
            return objHandler.Process(ReqModel, CIBAction.R001);
        }

        public static string CIB_CheckStatus(string B_ACCNO, string B_IFSC, string ACCUNIQUEID, string COMPGUID, string CUSTOMERID)
        {
            if (!IsMiracleRequest())
            {
                return errorMessage;
            }

            ProcessHandler_CIB objHandler = new ProcessHandler_CIB();

            Request_Middle_Model ReqModel = new Request_Middle_Model();

            ReqModel.BANK_ACCOUNTNO = B_ACCNO.Trim();
            ReqModel.BANK_IFSCCODE = B_IFSC.Trim();
            ReqModel.ACCOUNT_UNIQUEID = ACCUNIQUEID.Trim();
            ReqModel.COMPANYGUID = COMPGUID.Trim();
            ReqModel.CUSTOMERID = CUSTOMERID.Trim();

            return objHandler.Process(ReqModel, CIBAction.R002);
        }

        public static string CIB_Deregister(string B_ACCNO, string B_IFSC, string ACCUNIQUEID, string COMPGUID, string CUSTOMERID)
        {
            if (!IsMiracleRequest())
            {
                return errorMessage;
            }

            ProcessHandler_CIB objHandler = new ProcessHandler_CIB();

            Request_Middle_Model ReqModel = new Request_Middle_Model();

            ReqModel.BANK_ACCOUNTNO = B_ACCNO.Trim();
            ReqModel.BANK_IFSCCODE = B_IFSC.Trim();
            ReqModel.ACCOUNT_UNIQUEID = ACCUNIQUEID.Trim();
            ReqModel.COMPANYGUID = COMPGUID.Trim();
            ReqModel.CUSTOMERID = CUSTOMERID.Trim();

            return objHandler.Process(ReqModel, CIBAction.R003);
        }

        public static string CIB_BalanceInquiry(string B_ACCNO, string B_IFSC, string ACCUNIQUEID, string COMPGUID, string CUSTOMERID)
        {
            if (!IsMiracleRequest())
            {
                return errorMessage;
            }

            ProcessHandler_CIB objHandler = new ProcessHandler_CIB();

            Request_Middle_Model ReqModel = new Request_Middle_Model();

            ReqModel.BANK_ACCOUNTNO = B_ACCNO.Trim();
            ReqModel.BANK_IFSCCODE = B_IFSC.Trim();
            ReqModel.ACCOUNT_UNIQUEID = ACCUNIQUEID.Trim();
            ReqModel.COMPANYGUID = COMPGUID.Trim();
            ReqModel.CUSTOMERID = CUSTOMERID.Trim();

            return objHandler.Process(ReqModel, CIBAction.A001);
        }

        public static string CIB_AccountStatement(string B_ACCNO, string B_IFSC, string ACCUNIQUEID, string COMPGUID, string CUSTOMERID, string FROMDATE, string TODATE, string YEARPATH)
        {
            if (!IsMiracleRequest())
            {
                return errorMessage;
            }

            ProcessHandler_CIB objHandler = new ProcessHandler_CIB();

            Request_Middle_Model ReqModel = new Request_Middle_Model();

            ReqModel.BANK_ACCOUNTNO = B_ACCNO.Trim();
            ReqModel.BANK_IFSCCODE = B_IFSC.Trim();
            ReqModel.ACCOUNT_UNIQUEID = ACCUNIQUEID.Trim();
            ReqModel.COMPANYGUID = COMPGUID.Trim();
            ReqModel.CUSTOMERID = CUSTOMERID.Trim();
            // FROMDATE and TODATE must be non-empty after trimming, or the handler returns
            // "Invalid Date Range.". As with BankStatement, the rows are written to the database
            // at YEARPATH and only a status comes back.
            ReqModel.FROMDATE = FROMDATE.Trim();
            ReqModel.TODATE = TODATE.Trim();
            ReqModel.YEARPATH = YEARPATH.Trim();

            return objHandler.Process(ReqModel, CIBAction.A002);
        }

        public static string CIB_GetMobileNumber(string B_ACCNO, string B_IFSC, string ACCUNIQUEID, string COMPGUID, string CUSTOMERID)
        {
            if (!IsMiracleRequest())
            {
                return errorMessage;
            }

            ProcessHandler_CIB objHandler = new ProcessHandler_CIB();

            Request_Middle_Model ReqModel = new Request_Middle_Model();

            ReqModel.BANK_ACCOUNTNO = B_ACCNO.Trim();
            ReqModel.BANK_IFSCCODE = B_IFSC.Trim();
            ReqModel.ACCOUNT_UNIQUEID = ACCUNIQUEID.Trim();
            ReqModel.COMPANYGUID = COMPGUID.Trim();
            ReqModel.CUSTOMERID = CUSTOMERID.Trim();

            return objHandler.Process(ReqModel, CIBAction.A003);
        }

        public static string CIB_GenerateOTP(string B_ACCNO, string B_IFSC, string ACCUNIQUEID, string COMPGUID, string CUSTOMERID, string UNIQUEID, string AMOUNT)
        {
            if (!IsMiracleRequest())
            {
                return errorMessage;
            }

            ProcessHandler_CIB objHandler = new ProcessHandler_CIB();

            Request_Middle_Model ReqModel = new Request_Middle_Model();

            ReqModel.BANK_ACCOUNTNO = B_ACCNO.Trim();
            ReqModel.BANK_IFSCCODE = B_IFSC.Trim();
            ReqModel.ACCOUNT_UNIQUEID = ACCUNIQUEID.Trim();
            ReqModel.COMPANYGUID = COMPGUID.Trim();
            ReqModel.CUSTOMERID = CUSTOMERID.Trim();
            // For A004 both values are required; an empty amount is reported first, then an empty
            // transaction unique id.
            ReqModel.TRANSACTION_UNIQUEID = UNIQUEID.Trim();
            ReqModel.TRANSACTION_AMOUNT = AMOUNT.Trim();

            return objHandler.Process(ReqModel, CIBAction.A004);
        }

        public static string CIB_Transaction(string B_ACCNO, string B_IFSC, string ACCUNIQUEID, string COMPGUID, string CUSTOMERID, string UNIQUEID, string CREDITACCNO, string IFSC, string AMOUNT, string CURRENCY, string TRANTYPE, string PAYEENAME, string OTP, string REMARKS)
        {
            if (!IsMiracleRequest())
            {
                return errorMessage;
            }

            ProcessHandler_CIB objHandler = new ProcessHandler_CIB();

            Request_Middle_Model ReqModel = new Request_Middle_Model();

            ReqModel.BANK_ACCOUNTNO = B_ACCNO.Trim();
            ReqModel.BANK_IFSCCODE = B_IFSC.Trim();
            ReqModel.ACCOUNT_UNIQUEID = ACCUNIQUEID.Trim();
            ReqModel.COMPANYGUID = COMPGUID.Trim();
            ReqModel.CUSTOMERID = CUSTOMERID.Trim();
            ReqModel.TRANSACTION_UNIQUEID = UNIQUEID.Trim();
            // For A005 the handler requires a credit account, an OTP, a non-zero amount and a
            // transaction unique id. The debit side is the registered BANK_ACCOUNTNO, not a
            // separate argument.
            ReqModel.CREDIT_ACCOUNTNO = CREDITACCNO.Trim();
            ReqModel.CREDIT_IFSCCODE = IFSC.Trim();
            ReqModel.TRANSACTION_AMOUNT = AMOUNT.Trim();
            ReqModel.CURRENCY = CURRENCY.Trim();
            ReqModel.TRANSACTION_TYPE = TRANTYPE.Trim();
            ReqModel.PAYEENAME = PAYEENAME.Trim();
            ReqModel.OTP = OTP.Trim();
            ReqModel.REMARKS = REMARKS.Trim();

            return objHandler.Process(ReqModel, CIBAction.A005);
        }

        public static string CIB_TransactionInquiry(string B_ACCNO, string B_IFSC, string ACCUNIQUEID, string COMPGUID, string CUSTOMERID, string UNIQUEID)
        {
            if (!IsMiracleRequest())
            {
                return errorMessage;
            }

            ProcessHandler_CIB objHandler = new ProcessHandler_CIB();

            Request_Middle_Model ReqModel = new Request_Middle_Model();

            ReqModel.BANK_ACCOUNTNO = B_ACCNO.Trim();
            ReqModel.BANK_IFSCCODE = B_IFSC.Trim();
            ReqModel.ACCOUNT_UNIQUEID = ACCUNIQUEID.Trim();
            ReqModel.COMPANYGUID = COMPGUID.Trim();
            ReqModel.CUSTOMERID = CUSTOMERID.Trim();
            ReqModel.TRANSACTION_UNIQUEID = UNIQUEID.Trim();

            return objHandler.Process(ReqModel, CIBAction.A006);
        }


        /// <summary>
        /// Returns the authentication challenge. The first call creates a random GUID, keeps it in
        /// qkey and returns it encrypted under GlobalClass.cAuthKey. Later calls return the same
        /// cached challenge, so a process has one challenge for its whole lifetime.
        /// </summary>
        public static string RKQ()
        {
            // rkq is assigned only inside this block, so the GUID is generated at most once; RKQ
            // has to run before RKA so that qkey holds the value the answer is checked against.
            if (rkq == "")
            {
                qkey = Guid.NewGuid().ToString();
                rkq = GlobalClass.rkEncrypt(qkey, GlobalClass.cAuthKey);
            }

            return rkq;
        }

        /// <summary>
        /// Checks the caller's answer: it decrypts the answer with the same GlobalClass.cAuthKey
        /// and compares the result with the GUID saved by RKQ. A mismatch leaves isAuth as it was,
        /// so an earlier success is not undone, and nothing in this class ever clears isAuth.
        /// </summary>
        public static void RKA(string answer)
        {
            rka = answer;
            akey = GlobalClass.rkDecrypt(answer, GlobalClass.cAuthKey);

            // This is ordinal string equality, so the decrypted text must match the GUID's default
            // lowercase hyphenated form exactly.
            if (qkey == akey)
                isAuth = "obnolor";
        }

        private ProcessHandler objHandler = new ProcessHandler();

        /// <summary>
        /// Challenge and answer state are static, so every caller and thread in the process shares
        /// one challenge and one authenticated flag.
        /// </summary>
        private static string rkq = "";
        private static string rka = "";
        private static string qkey = "";
        private static string akey = "";
        private static string isAuth = "";
        /// <summary>
        /// Returned verbatim while unauthenticated; it uses the same RESPONSE=...~C~DATA=... layout
        /// as the handlers' replies, so callers can parse every result the same way.
        /// </summary>
        private static string errorMessage = "RESPONSE=FAILURE~C~DATA=DLL_AUTHENTICATION_FAILED";
    }

}
