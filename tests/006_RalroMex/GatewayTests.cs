using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using BankGateway;
using Xunit;
using Act = RalroMex.Action;
using Cib = RalroMex.CIBAction;
using Req = RalroMex.Request_Model;
using CibReq = RalroMex.Request_Middle_Model;

namespace Enterprise.Tests.RalroMex
{
    // The jobs start behind the RKQ/RKA handshake, at the handlers each MR method calls, against
    // the gateway stand-in on a free loopback port.
    [Collection("RalroMex")]
    public class GatewayTests : IDisposable
    {
        const string Corp = "CORP1", AccA = "000101000111", AccB = "000101000222", AccC = "000101000333", Ifsc = "ICIC0000101";
        readonly GatewayServer server;

        public GatewayTests()
        {
            server = new GatewayServer(global::RalroMex.GlobalClass.jsonEncryptionKey, global::RalroMex.GlobalClass.prefix) { Log = TextWriter.Null };
            server.AddAccount(Corp, AccA, Ifsc, 50000m, "9876543210");
            server.AddAccount(Corp, AccB, Ifsc, 1000m, "9876543210");
            server.AddAccount(Corp, AccC, Ifsc, 0m, "9876543210");
            server.Start();
        }

        public void Dispose()
        {
            server.Dispose();
            File.Delete("ICICISANDBOX.txt");
            File.Delete("CIBSANDBOX.txt");
        }

        // The handler reads the marker files in the working directory when it is created.
        string Run(string handler, object request, object action)
        {
            File.WriteAllText("ICICISANDBOX.txt", server.BaseUrl);
            File.WriteAllText("CIBSANDBOX.txt", server.BaseUrl);
            Type t = typeof(global::RalroMex.MR).Assembly.GetType("RalroMex." + handler);
            return (string)t.GetMethod("Process").Invoke(Activator.CreateInstance(t), new[] { request, action });
        }

        string Icici(Act action, Req r = null, string acc = null)
        {
            r = r ?? new Req();
            r.CORPID = Corp; r.USERID = "USER1"; r.URN = "URN1"; r.ACCOUNTNO = r.ACCOUNTNO ?? acc;
            return Run("ProcessHandler", r, action);
        }

        string CibCall(Cib action, string acc, CibReq r = null)
        {
            r = r ?? new CibReq();
            r.BANK_ACCOUNTNO = acc; r.BANK_IFSCCODE = Ifsc; r.ACCOUNT_UNIQUEID = "ACC-" + acc; r.COMPANYGUID = "GUID1"; r.CUSTOMERID = "77";
            return Run("ProcessHandler_CIB", r, action);
        }

        [Fact]
        public void EveryCallRefusesBeforeTheHandshake()
        {
            Assert.Equal("RESPONSE=FAILURE~C~DATA=DLL_AUTHENTICATION_FAILED", global::RalroMex.MR.BalanceInquiry(Corp, "USER1", "URN1", AccA));
            Assert.Equal("RESPONSE=FAILURE~C~DATA=DLL_AUTHENTICATION_FAILED", global::RalroMex.MR.CIB_CheckStatus(AccA, Ifsc, "U1", "GUID1", "77"));
        }

        [Fact]
        public void Registration_DeregistrationAndStatus()
        {
            Assert.Equal("RESPONSE=SUCCESS~C~DATA=NOT REGISTERED", Icici(Act.RegistrationStatus));
            Assert.Equal("RESPONSE=SUCCESS~C~DATA=REGISTERED", Icici(Act.Registration, new Req { ALIASID = "ALIAS1", CUSTOMERID = "77" }));
            Assert.Equal("RESPONSE=FAILURE~C~DATA=User already registered.", Icici(Act.Registration, new Req { ALIASID = "ALIAS1", CUSTOMERID = "77" }));
            Assert.Equal("RESPONSE=SUCCESS~C~DATA=REGISTERED", Icici(Act.RegistrationStatus));
            Assert.Equal("RESPONSE=SUCCESS~C~DATA=DEREGISTERED", Icici(Act.Deregistration));
            Assert.Equal("RESPONSE=SUCCESS~C~DATA=NOT REGISTERED", Icici(Act.RegistrationStatus));

            Assert.Equal("RESPONSE=SUCCESS~C~DATA=REGISTERED", CibCall(Cib.R001, AccA, new CibReq { COMPANYNAME = "Alpha Traders" }));
            Assert.Equal("RESPONSE=SUCCESS~C~DATA=REGISTERED", CibCall(Cib.R002, AccA));
            Assert.Equal("RESPONSE=SUCCESS~C~DATA=DEREGISTERED", CibCall(Cib.R003, AccA));
            Assert.Equal("RESPONSE=SUCCESS~C~DATA=NOT REGISTERED", CibCall(Cib.R002, AccA));
        }

        [Fact]
        public void MobileLinkedAccountAndBalance()
        {
            Assert.Equal("RESPONSE=FAILURE~C~DATA=User not registered.", Icici(Act.MobileFetch));
            Icici(Act.Registration);
            Assert.Equal("RESPONSE=SUCCESS~C~DATA=9876543210", Icici(Act.MobileFetch));
            Assert.Equal("RESPONSE=SUCCESS~C~ACCOUNTLINKED=Y~C~ACCOUNTSTATUS=ACTIVE~C~ACCOUNTTYPE=CURRENT", Icici(Act.ValidateLinkedAccount, acc: AccB));
            Assert.Equal("RESPONSE=SUCCESS~C~ACCOUNTLINKED=N~C~ACCOUNTSTATUS=~C~ACCOUNTTYPE=", Icici(Act.ValidateLinkedAccount, acc: "999"));
            string today = DateTime.Now.ToString("dd-MM-yyyy");
            Assert.Equal("RESPONSE=SUCCESS~C~DATE=" + today + "~C~BAL=50000.00~C~CURRENCY=INR", Icici(Act.BalanceInquiry, acc: AccA));

            CibCall(Cib.R001, AccB);
            Assert.Equal("RESPONSE=SUCCESS~C~DATA=9876543210", CibCall(Cib.A003, AccB));
            Assert.Equal("RESPONSE=SUCCESS~C~DATE=" + today + "~C~BAL=1000.00~C~CURRENCY=INR", CibCall(Cib.A001, AccB));
            Assert.Equal("RESPONSE=FAILURE~C~DATA=Account not registered.", CibCall(Cib.A001, AccA));
        }

        // Pays from A to B with an OTP, then with the token, then through CIB from B to C.
        void Pay()
        {
            Icici(Act.Registration);
            Assert.StartsWith("RESPONSE=SUCCESS~C~DATA=OTP sent", Icici(Act.GenerateOTP, new Req { UNIQUEID = "P1", AMOUNT = "1500.00" }));
            string pay = Icici(Act.TransactionWithOTP, new Req { UNIQUEID = "P1", DEBITACC = AccA, CREDITACC = AccB, IFSC = Ifsc, AMOUNT = "1500.00", CURRENCY = "INR", TXNTYPE = "TPA", PAYEENAME = "Beta", OTP = server.Otps["P1"][0], REMARKS = "Bill 1" });
            Assert.Equal("RESPONSE=SUCCESS~C~UNIQUEID=P1~C~REQUESTID=000001~C~STATUS=SUCCESS~C~UTRNUMBER=" + server.Payments["P1"].Utr, pay);
            pay = Icici(Act.TransactionWithToken, new Req { UNIQUEID = "P2", DEBITACC = AccA, CREDITACC = AccB, IFSC = Ifsc, AMOUNT = "500", CURRENCY = "INR", TXNTYPE = "TPA", PAYEENAME = "Beta", TOKEN = server.Tokens[Corp + "|USER1|URN1"], REMARKS = "Bill 2" });
            Assert.StartsWith("RESPONSE=SUCCESS~C~UNIQUEID=P2~C~REQUESTID=000002~C~STATUS=SUCCESS", pay);

            CibCall(Cib.R001, AccB);
            Assert.StartsWith("RESPONSE=SUCCESS~C~DATA=OTP sent", CibCall(Cib.A004, AccB, new CibReq { TRANSACTION_UNIQUEID = "P3", TRANSACTION_AMOUNT = "250.50" }));
            pay = CibCall(Cib.A005, AccB, new CibReq { TRANSACTION_UNIQUEID = "P3", CREDIT_ACCOUNTNO = AccC, CREDIT_IFSCCODE = Ifsc, TRANSACTION_AMOUNT = "250.50", CURRENCY = "INR", TRANSACTION_TYPE = "TPA", PAYEENAME = "Gamma", OTP = server.Otps["P3"][0], REMARKS = "Refund" });
            Assert.StartsWith("RESPONSE=SUCCESS~C~UNIQUEID=P3~C~REQUESTID=000003~C~STATUS=SUCCESS~C~UTRNUMBER=UTR", pay);
        }

        [Fact]
        public void OtpAndPayment_MoveTheBalances()
        {
            Pay();
            Assert.Contains("~C~BAL=48000.00~C~", Icici(Act.BalanceInquiry, acc: AccA));
            Assert.Contains("~C~BAL=250.50~C~", Icici(Act.BalanceInquiry, acc: AccC));
            Assert.Contains("~C~BAL=2749.50~C~", CibCall(Cib.A001, AccB));
            Assert.Equal("RESPONSE=FAILURE~C~DATA=Invalid OTP.", Icici(Act.TransactionWithOTP, new Req { UNIQUEID = "P4", DEBITACC = AccA, CREDITACC = AccB, IFSC = Ifsc, AMOUNT = "1", OTP = "000000" }));
        }

        [Fact]
        public void TransactionInquiry_FindsThePaymentByItsUniqueId()
        {
            Pay();
            string utr = server.Payments["P1"].Utr;
            Assert.Equal("RESPONSE=SUCCESS~C~UNIQUEID=P1~C~UTRNUMBER=" + utr + "~C~STATUS=SUCCESS~C~REQUESTID=000001", Icici(Act.TransactionInquiry, new Req { UNIQUEID = "P1" }));
            Assert.Equal("RESPONSE=SUCCESS~C~UNIQUEID=P1~C~UTRNUMBER=" + utr + "~C~STATUS=SUCCESS~C~REQUESTID=000001", CibCall(Cib.A006, AccB, new CibReq { TRANSACTION_UNIQUEID = "P1" }));
            Assert.Equal("RESPONSE=FAILURE~C~DATA=Transaction not found.", Icici(Act.TransactionInquiry, new Req { UNIQUEID = "P9" }));
        }

        [Fact]
        public void BankStatement_ReplacesTheRowsOfRkacct16()
        {
            string year = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "yr" + Guid.NewGuid().ToString("N"))).FullName;
            using (var con = new OleDbConnection("Provider=vfpoledb;Data Source=" + year))
            {
                con.Open();
                new OleDbCommand("CREATE TABLE RKACCT16 (T16F01 C(10), T16F02 C(20), T16F03 T, T16F04 C(60), T16F05 N(14,2), T16F06 N(14,2), T16F07 D, T16F08 C(2), T16F09 C(30))", con).ExecuteNonQuery();
                new OleDbCommand("INSERT INTO RKACCT16 (T16F02, T16F04) VALUES ('OLD', 'old row')", con).ExecuteNonQuery();
            }
            Pay();
            string today = DateTime.Now.ToString("dd-MM-yyyy");
            Assert.Equal("RESPONSE=SUCCESS", CibCall(Cib.A002, AccB, new CibReq { FROMDATE = today, TODATE = today, YEARPATH = year }));
            Assert.Equal(new[] { "1500.00 CR 2500.00", "500.00 CR 3000.00", "250.50 DR 2749.50" }, Rows(year));
            // C has one entry: its record comes as a single object, not an array.
            Assert.Equal("RESPONSE=SUCCESS", Icici(Act.BankStatement, new Req { FROMDATE = today, TODATE = today, YEARPATH = year }, AccC));
            Assert.Equal(new[] { "250.50 CR 250.50" }, Rows(year));
            Assert.Equal("RESPONSE=FAILURE~C~DATA=Invalid date range.", CibCall(Cib.A002, AccB, new CibReq { FROMDATE = "x", TODATE = today, YEARPATH = year }));
        }

        static string[] Rows(string year)
        {
            var dt = new DataTable();
            using (var con = new OleDbConnection("Provider=vfpoledb;Data Source=" + year))
                new OleDbDataAdapter("SELECT * FROM RKACCT16", con).Fill(dt);
            var rows = new string[dt.Rows.Count];
            for (int i = 0; i < rows.Length; i++)
            {
                DataRow r = dt.Rows[i];
                Assert.Equal(DateTime.Today, Convert.ToDateTime(r["T16F07"]).Date);
                Assert.Equal(DateTime.Today, Convert.ToDateTime(r["T16F03"]).Date);
                rows[i] = Convert.ToDecimal(r["T16F05"]).ToString("0.00") + " " + r["T16F08"].ToString().Trim() + " " + Convert.ToDecimal(r["T16F06"]).ToString("0.00");
            }
            return rows;
        }

        [Theory]
        [InlineData("A005", "", "123456", "RESPONSE=FAILURE~C~DATA=Transaction Amount is invalid.")]
        [InlineData("A005", "0.00", "123456", "RESPONSE=FAILURE~C~DATA=Transaction Amount is invalid.")]
        [InlineData("A005", "10", "", "RESPONSE=FAILURE~C~DATA=Please enter OTP.")]
        [InlineData("A004", "", "", "RESPONSE=FAILURE~C~DATA=Invalid Transaction Amount.")]
        [InlineData("ICICI", "10", "123456", "RESPONSE=FAILURE~C~DATA=Debit/Credit Account number is empty.")]
        public void Payment_RefusedLocallyWithoutAnAmountOtpOrAccount(string api, string amount, string otp, string expected)
        {
            string got = api == "ICICI"
                ? Icici(Act.TransactionWithOTP, new Req { UNIQUEID = "P5", DEBITACC = "", CREDITACC = AccB, AMOUNT = amount, OTP = otp })
                : CibCall(api == "A004" ? Cib.A004 : Cib.A005, AccA, new CibReq { TRANSACTION_UNIQUEID = "P5", CREDIT_ACCOUNTNO = AccB, TRANSACTION_AMOUNT = amount, OTP = otp });
            Assert.Equal(expected, got);
            Assert.Empty(server.Payments);
        }
    }
}
