// Stands in for the two bank gateway servers that RalroMex (006) calls: the per-action API
// (POST api/Icici/<action>) and the CIB API (POST Api/CIB/ExecuteRequest, the action in APICODE),
// both on one loopback port. Each request body is a JSON string holding Base64 of
// AES-128-CBC(prefix + request JSON), with key = IV = the first 16 bytes of the key the client
// holds; the reply is the same envelope around {"IsError":..,"ResponseData":..}. Accounts,
// balances, registrations, OTPs, payments and statements are kept in memory, and every answer is
// computed from that state.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace BankGateway
{
    public class Account
    {
        public string CorpId, AccountNo, Ifsc, Mobile;
        public decimal Balance;
        public List<JObject> Entries = new List<JObject>();
    }

    public class Payment
    {
        public string UniqueId, RequestId, Utr, Status;
    }

    public class GatewayServer : IDisposable
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        readonly string key, prefix;
        readonly object sync = new object();
        readonly Random random = new Random();
        Stubs.LoopbackListener listener;
        int sequence;

        public readonly List<Account> Accounts = new List<Account>();
        /// <summary>Per-action API users (CORPID|USERID|URN) and the token issued to each.</summary>
        public readonly Dictionary<string, string> Tokens = new Dictionary<string, string>();
        /// <summary>CIB registrations: account number to COMPANYGUID.</summary>
        public readonly Dictionary<string, string> CibAccounts = new Dictionary<string, string>();
        /// <summary>OTPs sent, by transaction unique id (the OTP and the amount it was asked for).</summary>
        public readonly Dictionary<string, string[]> Otps = new Dictionary<string, string[]>();
        public readonly Dictionary<string, Payment> Payments = new Dictionary<string, Payment>();
        public string BaseUrl { get; private set; }
        public TextWriter Log = Console.Out;

        public GatewayServer(string key, string prefix)
        {
            this.key = key;
            this.prefix = prefix;
        }

        public Account AddAccount(string corpId, string accountNo, string ifsc, decimal balance, string mobile)
        {
            Account a = new Account { CorpId = corpId, AccountNo = accountNo, Ifsc = ifsc, Balance = balance, Mobile = mobile };
            lock (sync) Accounts.Add(a);
            return a;
        }

        /// <summary>Listens on 127.0.0.1 at the port given, or at a free one when it is 0.</summary>
        public void Start(int port = 0)
        {
            listener = new Stubs.LoopbackListener(port);
            listener.Start(Answer);
            BaseUrl = listener.Url;
        }

        public void Dispose()
        {
            listener?.Dispose();
        }

        void Answer(HttpListenerContext ctx)
        {
            int status = 200;
            string body;
            try
            {
                string raw = Stubs.LoopbackListener.ReadBody(ctx.Request);
                string plain = Crypt(JsonConvert.DeserializeObject<string>(raw), false);
                if (!plain.StartsWith(prefix)) throw new InvalidDataException("BAD REQUEST");
                JObject req = JObject.Parse(plain.Substring(prefix.Length));
                string path = ctx.Request.Url.AbsolutePath;
                JObject reply;
                lock (sync)
                {
                    if (path.StartsWith("/api/Icici/", StringComparison.OrdinalIgnoreCase))
                        reply = Icici(path.Substring("/api/Icici/".Length), req);
                    else if (path.Equals("/Api/CIB/ExecuteRequest", StringComparison.OrdinalIgnoreCase))
                        reply = Cib(req);
                    else { status = 404; reply = null; }
                }
                body = reply == null ? "NOT FOUND" : JsonConvert.SerializeObject(Crypt(prefix + reply.ToString(Formatting.None), true));
                Log.WriteLine(path + " " + (string)req["APICODE"] + " -> " + (reply == null ? "404" : (string)reply["ResponseData"]));
            }
            catch (Exception ex)
            {
                status = 400;
                body = ex.Message;
            }
            Stubs.LoopbackListener.Send(ctx.Response, status, "application/json", Encoding.UTF8.GetBytes(body));
        }

        string Crypt(string text, bool encrypt)
        {
            byte[] k = new byte[16];
            byte[] kb = Encoding.UTF8.GetBytes(key);
            Array.Copy(kb, k, Math.Min(16, kb.Length));
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = k;
                aes.IV = k;
                if (encrypt)
                {
                    byte[] p = Encoding.UTF8.GetBytes(text);
                    return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(p, 0, p.Length));
                }
                byte[] c = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(c, 0, c.Length));
            }
        }

        static JObject Ok(object data) { return new JObject { ["IsError"] = false, ["ResponseData"] = data is JObject ? ((JObject)data).ToString(Formatting.None) : (string)data }; }
        static JObject Fail(string message) { return new JObject { ["IsError"] = true, ["ResponseData"] = message }; }
        static string S(JObject req, string name) { return ((string)req[name] ?? "").Trim(); }

        Account Find(string accountNo, string corpId = null)
        {
            return Accounts.FirstOrDefault(a => a.AccountNo == accountNo && (corpId == null || a.CorpId == corpId));
        }

        // ----- per-action API: failures come back with IsError and a plain message -----
        JObject Icici(string action, JObject req)
        {
            string corp = S(req, "CORPID"), user = corp + "|" + S(req, "USERID") + "|" + S(req, "URN");
            bool registered = Tokens.ContainsKey(user);
            switch (action)
            {
                case "Register":
                    if (!Accounts.Any(a => a.CorpId == corp)) return Fail("Invalid CORPID.");
                    if (registered) return Fail("User already registered.");
                    Tokens[user] = random.Next(100000, 1000000).ToString(Inv);
                    Log.WriteLine("token for " + user + ": " + Tokens[user]);
                    return Ok("REGISTERED");
                case "RegisterStatus":
                    return Ok(registered ? "REGISTERED" : "NOT REGISTERED");
            }
            if (!registered) return Fail("User not registered.");
            Account acc = Find(S(req, "ACCOUNTNO"), corp);
            switch (action)
            {
                case "DeRegister":
                    Tokens.Remove(user);
                    return Ok("DEREGISTERED");
                case "MobileFetch":
                    return Ok(Accounts.First(a => a.CorpId == corp).Mobile);
                case "ValidateLinkedAccount":
                    return Ok(new JObject { ["ACCOUNTLINKED"] = acc != null ? "Y" : "N", ["ACCOUNTSTATUS"] = acc != null ? "ACTIVE" : "", ["ACCOUNTTYPE"] = acc != null ? "CURRENT" : "" });
                case "BalanceInquiry":
                    if (acc == null) return Fail("Invalid account number.");
                    return Ok(new JObject { ["DATE"] = DateTime.Now.ToString("dd-MM-yyyy", Inv), ["EFFECTIVEBAL"] = acc.Balance.ToString("0.00", Inv), ["CURRENCY"] = "INR" });
                case "BankStatement":
                    if (acc == null) return Fail("Invalid account number.");
                    string error;
                    JObject st = Statement(acc, S(req, "FROMDATE"), S(req, "TODATE"), out error);
                    if (st == null) return Fail(error);
                    st["CORP_ID"] = corp; st["USER_ID"] = S(req, "USERID"); st["URN"] = S(req, "URN");
                    return Ok(st);
                case "GenerateOTP":
                    return SendOtp(S(req, "UNIQUEID"), S(req, "AMOUNT"), Accounts.First(a => a.CorpId == corp).Mobile, out error) ? Ok(error) : Fail(error);
                case "Transaction":
                case "TransactionWithToken":
                    string uid = S(req, "UNIQUEID");
                    if (action == "Transaction" ? !CheckOtp(uid, S(req, "OTP"), S(req, "AMOUNT")) : Tokens[user] != S(req, "TOKEN"))
                        return Fail(action == "Transaction" ? "Invalid OTP." : "Invalid token.");
                    Payment p = Pay(Find(S(req, "DEBITACC"), corp), uid, S(req, "CREDITACC"), S(req, "IFSC"), S(req, "AMOUNT"), S(req, "PAYEENAME"), S(req, "REMARKS"), out error);
                    if (p == null) return Fail(error);
                    return Ok(new JObject { ["UNIQUEID"] = p.UniqueId, ["REQID"] = p.RequestId, ["STATUS"] = p.Status, ["UTRNUMBER"] = p.Utr });
                case "TransactionInquiry":
                    Payment q;
                    if (!Payments.TryGetValue(S(req, "UNIQUEID"), out q)) return Fail("Transaction not found.");
                    return Ok(new JObject { ["UNIQUEID"] = q.UniqueId, ["REQUESTID"] = q.RequestId, ["UTRNUMBER"] = q.Utr, ["STATUS"] = q.Status });
            }
            return Fail("Unknown action " + action + ".");
        }

        // ----- CIB API: the client passes ResponseData through, so it is the finished string -----
        JObject Cib(JObject req)
        {
            string code = S(req, "APICODE"), accNo = S(req, "BANK_ACCOUNTNO"), guid = S(req, "COMPANYGUID"), error;
            Account acc = Accounts.FirstOrDefault(a => a.AccountNo == accNo && a.Ifsc == S(req, "BANK_IFSCCODE"));
            if (acc == null) return Ok("RESPONSE=FAILURE~C~DATA=Invalid bank account.");
            string owner;
            bool registered = CibAccounts.TryGetValue(accNo, out owner) && owner == guid;
            if (code == "R001")
            {
                if (CibAccounts.ContainsKey(accNo)) return Ok("RESPONSE=FAILURE~C~DATA=Account already registered.");
                CibAccounts[accNo] = guid;
                return Ok("RESPONSE=SUCCESS~C~DATA=REGISTERED");
            }
            if (code == "R002") return Ok("RESPONSE=SUCCESS~C~DATA=" + (registered ? "REGISTERED" : "NOT REGISTERED"));
            if (!registered) return Ok("RESPONSE=FAILURE~C~DATA=Account not registered.");
            switch (code)
            {
                case "R003":
                    CibAccounts.Remove(accNo);
                    return Ok("RESPONSE=SUCCESS~C~DATA=DEREGISTERED");
                case "A001":
                    return Ok("RESPONSE=SUCCESS~C~DATE=" + DateTime.Now.ToString("dd-MM-yyyy", Inv) + "~C~BAL=" + acc.Balance.ToString("0.00", Inv) + "~C~CURRENCY=INR");
                case "A002":
                    JObject st = Statement(acc, S(req, "FROMDATE"), S(req, "TODATE"), out error);
                    return Ok(st != null ? (object)st : "RESPONSE=FAILURE~C~DATA=" + error);
                case "A003":
                    return Ok("RESPONSE=SUCCESS~C~DATA=" + acc.Mobile);
                case "A004":
                    bool sent = SendOtp(S(req, "TRANSACTION_UNIQUEID"), S(req, "TRANSACTION_AMOUNT"), acc.Mobile, out error);
                    return Ok((sent ? "RESPONSE=SUCCESS~C~DATA=" : "RESPONSE=FAILURE~C~DATA=") + error);
                case "A005":
                    string uid = S(req, "TRANSACTION_UNIQUEID");
                    if (!CheckOtp(uid, S(req, "OTP"), S(req, "TRANSACTION_AMOUNT"))) return Ok("RESPONSE=FAILURE~C~DATA=Invalid OTP.");
                    Payment p = Pay(acc, uid, S(req, "CREDIT_ACCOUNTNO"), S(req, "CREDIT_IFSCCODE"), S(req, "TRANSACTION_AMOUNT"), S(req, "PAYEENAME"), S(req, "REMARKS"), out error);
                    if (p == null) return Ok("RESPONSE=FAILURE~C~DATA=" + error);
                    return Ok("RESPONSE=SUCCESS~C~UNIQUEID=" + p.UniqueId + "~C~REQUESTID=" + p.RequestId + "~C~STATUS=" + p.Status + "~C~UTRNUMBER=" + p.Utr);
                case "A006":
                    Payment q;
                    if (!Payments.TryGetValue(S(req, "TRANSACTION_UNIQUEID"), out q)) return Ok("RESPONSE=FAILURE~C~DATA=Transaction not found.");
                    return Ok("RESPONSE=SUCCESS~C~UNIQUEID=" + q.UniqueId + "~C~UTRNUMBER=" + q.Utr + "~C~STATUS=" + q.Status + "~C~REQUESTID=" + q.RequestId);
            }
            return Ok("RESPONSE=FAILURE~C~DATA=Invalid API code.");
        }

        // ----- shared bank logic -----
        bool SendOtp(string uniqueId, string amount, string mobile, out string message)
        {
            if (uniqueId == "") { message = "Unique id is empty."; return false; }
            if (Payments.ContainsKey(uniqueId)) { message = "Duplicate unique id."; return false; }
            string otp = random.Next(100000, 1000000).ToString(Inv);
            Otps[uniqueId] = new[] { otp, amount };
            Log.WriteLine("OTP for " + uniqueId + " sent to " + mobile + ": " + otp);
            message = "OTP sent to mobile ending " + mobile.Substring(Math.Max(0, mobile.Length - 4));
            return true;
        }

        /// <summary>An OTP is good once, for its unique id, and for the amount it was asked for if one was given.</summary>
        bool CheckOtp(string uniqueId, string otp, string amount)
        {
            string[] sent;
            if (!Otps.TryGetValue(uniqueId, out sent) || sent[0] != otp) return false;
            decimal asked, paid;
            if (sent[1] != "" && !(decimal.TryParse(sent[1], NumberStyles.Number, Inv, out asked) && decimal.TryParse(amount, NumberStyles.Number, Inv, out paid) && asked == paid)) return false;
            Otps.Remove(uniqueId);
            return true;
        }

        Payment Pay(Account debit, string uniqueId, string creditNo, string ifsc, string amountText, string payee, string remarks, out string error)
        {
            decimal amount;
            error = null;
            if (debit == null) error = "Invalid debit account.";
            else if (uniqueId == "" || Payments.ContainsKey(uniqueId)) error = "Duplicate or empty unique id.";
            else if (!decimal.TryParse(amountText, NumberStyles.Number, Inv, out amount) || amount <= 0) error = "Invalid amount.";
            else if (debit.Balance < amount) error = "Insufficient balance.";
            else
            {
                Payment p = new Payment { UniqueId = uniqueId, RequestId = (++sequence).ToString("D6", Inv), Status = "SUCCESS" };
                p.Utr = "UTR" + DateTime.Now.ToString("yyMMdd", Inv) + p.RequestId;
                Post(debit, -amount, "DR", p.Utr, payee + "/" + remarks);
                Account credit = Accounts.FirstOrDefault(a => a.AccountNo == creditNo && a.Ifsc == ifsc);
                if (credit != null) Post(credit, amount, "CR", p.Utr, debit.AccountNo + "/" + remarks);
                Payments[uniqueId] = p;
                return p;
            }
            return null;
        }

        void Post(Account acc, decimal amount, string type, string transactionId, string remarks)
        {
            acc.Balance += amount;
            DateTime now = DateTime.Now;
            acc.Entries.Add(new JObject
            {
                ["CHEQUENO"] = "",
                ["TXNDATE"] = now.ToString("dd-MM-yyyy HH:mm:ss", Inv),
                ["REMARKS"] = remarks,
                ["AMOUNT"] = Math.Abs(amount).ToString("0.00", Inv),
                ["BALANCE"] = acc.Balance.ToString("0.00", Inv),
                ["VALUEDATE"] = now.ToString("dd-MM-yyyy", Inv),
                ["TYPE"] = type,
                ["TRANSACTIONID"] = transactionId
            });
        }

        /// <summary>The entries between the two dates (dd-MM-yyyy, both days included); one entry comes as an object, several as an array.</summary>
        JObject Statement(Account acc, string from, string to, out string error)
        {
            DateTime f, t;
            error = null;
            if (!DateTime.TryParseExact(from, "dd-MM-yyyy", Inv, DateTimeStyles.None, out f) || !DateTime.TryParseExact(to, "dd-MM-yyyy", Inv, DateTimeStyles.None, out t) || f > t)
            {
                error = "Invalid date range.";
                return null;
            }
            List<JObject> rows = acc.Entries.Where(e => DateTime.ParseExact((string)e["VALUEDATE"], "dd-MM-yyyy", Inv) >= f && DateTime.ParseExact((string)e["VALUEDATE"], "dd-MM-yyyy", Inv) <= t).ToList();
            JObject st = new JObject { ["RESPONSE"] = "SUCCESS", ["MESSAGE"] = rows.Count + " records", ["ACCOUNTNO"] = acc.AccountNo };
            if (rows.Count == 1) st["Record"] = rows[0];
            else if (rows.Count > 1) st["Record"] = new JArray(rows);
            return st;
        }
    }
}
