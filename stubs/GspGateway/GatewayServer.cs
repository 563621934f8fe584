// Stands in for the GSP gateway that MelriZo (004) calls through GspApiHandler: one URL on a
// loopback port taking POST of the request GspHandler builds (CustomerID, GspCode, ApiCode,
// ApiVersion, RequestID, GSTIN, HeaderParameters, QueryParameters, Body) and answering as the
// gateway does: the returns APIs (A0018, A0026, A0027, A0032) with the portal's own body, the
// others with {success, message, result[, info]}. GET api/url/app002/U0014 (the URL look-up that
// GETURLTEST.txt points GspHandler at) answers with that URL.
// It keeps in memory the OTPs it sent and the sessions they opened, the e-way bills and e-invoices
// it issued (numbers, dates and IRNs made from the request), and answers later calls from them.
// What the portal holds about other taxpayers is read from the data folder when asked for:
//   <gstin>_<MMYYYY>_<SECTION>.json  a GSTR-2A section (B2B, CDN, B2BA, ...) as the portal sends it
//   <gstin>_<MMYYYY>_2B.json         a GSTR-2B statement
//   <gstin>_TP.json                  registration details (the A0033 fields)
//   <gstin>_RET.json                 filed returns [{ret_prd, rtntype, status, dof}]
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

namespace GspGateway
{
    public class EwayBill
    {
        public long No;
        public string Gstin, DocKey, Irn, Status = "ACT", VehicleNo;
        public DateTime Date, CancelDate;
        public DateTime? ValidUpto;
    }

    public class EInvoice
    {
        public string Irn, SellerGstin, DocNo, Status = "ACT";
        public long AckNo;
        public DateTime AckDt, CancelDate;
        public long EwbNo;
    }

    public class GatewayServer : IDisposable
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        const string EwbFormat = "dd/MM/yyyy hh:mm:ss tt";
        const string EinvFormat = "yyyy-MM-dd HH:mm:ss";
        readonly object sync = new object();
        readonly Random random = new Random();
        readonly string dataDir;
        Stubs.LoopbackListener listener;
        long nextEwb = 331000000001, nextAck = 112410000000001;

        /// <summary>OTPs sent, by GSTIN|user name.</summary>
        public readonly Dictionary<string, string> Otps = new Dictionary<string, string>();
        /// <summary>Open sessions (GSTIN|user name) and the token each got.</summary>
        public readonly Dictionary<string, string> Sessions = new Dictionary<string, string>();
        public readonly Dictionary<long, EwayBill> EwayBills = new Dictionary<long, EwayBill>();
        public readonly Dictionary<string, EInvoice> EInvoices = new Dictionary<string, EInvoice>();
        /// <summary>Each request as received, latest last.</summary>
        public readonly List<JObject> Requests = new List<JObject>();
        public string Url { get; private set; }
        public TextWriter Log = Console.Out;

        public GatewayServer(string dataDir)
        {
            this.dataDir = dataDir;
        }

        /// <summary>Listens on 127.0.0.1 at the port given, or at a free one when it is 0.</summary>
        public void Start(int port = 0)
        {
            listener = new Stubs.LoopbackListener(port);
            listener.Start(Answer);
            Url = listener.Url;
        }

        public void Dispose()
        {
            if (listener != null) listener.Dispose();
        }

        void Answer(HttpListenerContext ctx)
        {
            if (ctx.Request.HttpMethod == "GET" && ctx.Request.Url.AbsolutePath.Equals("/api/url/app002/U0014", StringComparison.OrdinalIgnoreCase))
            {
                Stubs.LoopbackListener.Send(ctx.Response, 200, "text/plain", Encoding.UTF8.GetBytes(Url));
                return;
            }
            int status = 200;
            string body;
            try
            {
                JObject req = JObject.Parse(Stubs.LoopbackListener.ReadBody(ctx.Request));
                lock (sync)
                {
                    Requests.Add(req);
                    body = Handle(req, ref status);
                }
            }
            catch (Exception ex)
            {
                status = 400;
                body = Error("Bad request: " + ex.Message, "GW400");
            }
            Stubs.LoopbackListener.Send(ctx.Response, status, "application/json", Encoding.UTF8.GetBytes(body));
        }

        static string P(JObject req, string group, string name)
        {
            JObject g = req[group] as JObject;
            if (g == null) return "";
            JProperty p = g.Properties().FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
            return p == null || p.Value.Type == JTokenType.Null ? "" : (string)p.Value;
        }

        static string Error(string message, string code)
        {
            return new JObject { ["message"] = message, ["error_cd"] = code }.ToString(Formatting.None);
        }

        static string Fail(string message)
        {
            return new JObject { ["success"] = false, ["message"] = message }.ToString(Formatting.None);
        }

        static string Ok(JToken result, string message = "")
        {
            return new JObject { ["success"] = true, ["message"] = message, ["result"] = result }.ToString(Formatting.None);
        }

        string Handle(JObject req, ref int status)
        {
            if (string.IsNullOrWhiteSpace((string)req["CustomerID"]) || string.IsNullOrWhiteSpace((string)req["GspCode"]))
            {
                status = 401;
                return Error("Customer or GSP not given", "GW401");
            }
            string api = (string)req["ApiCode"];
            JObject body = req["Body"] as JObject;
            switch (api)
            {
                case "A0026": return CheckAuth(req);
                case "A0027": return GenerateToken(req, ref status);
                case "A0018": return Returns(req, ref status, P(req, "QueryParameters", "ret_period"), P(req, "QueryParameters", "action").Trim().ToUpper());
                case "A0032": return Returns(req, ref status, P(req, "QueryParameters", "rtnprd"), "2B");
                case "A0033": return TaxpayerDetails(P(req, "QueryParameters", "gstin"));
                case "A0034": return ReturnStatus(P(req, "QueryParameters", "gstin"), P(req, "QueryParameters", "fy"));
            }
            // The e-way bill gateway (G001) signs in with the user's portal credentials on each call.
            if ((string)req["GspCode"] == "G001" && (string.IsNullOrWhiteSpace(P(req, "HeaderParameters", "user_name") + P(req, "HeaderParameters", "username"))
                || string.IsNullOrWhiteSpace(P(req, "HeaderParameters", "password"))))
                return Fail("106 : Invalid user name or password");
            string gstin = P(req, "HeaderParameters", "gstin");
            switch (api)
            {
                case "A0001": return GenerateEwb(gstin, body);
                case "A0002": return UpdateVehicle(gstin, body);
                case "A0004": return CancelEwb(gstin, body == null ? "" : (string)body["ewbNo"]);
                case "A0009": return EwbDetails(gstin, P(req, "QueryParameters", "ewbNo"));
                case "A0028": return GenerateIrn(gstin, body);
                case "A0029": return CancelIrn(gstin, body);
                case "A0030": return EwbFromIrn(gstin, body);
                case "A0031": return CancelEwb(gstin, body == null ? "" : (string)body["ewbNo"]);
                case "A0035": return IrnDetails(P(req, "QueryParameters", "irn"));
            }
            status = 404;
            return Error("API " + api + " is not served", "GW404");
        }

        #region Returns: sign-in by OTP and downloads

        string CheckAuth(JObject req)
        {
            string key = P(req, "HeaderParameters", "gstin") + "|" + P(req, "HeaderParameters", "username");
            if (Sessions.ContainsKey(key)) return "OK";
            string otp = random.Next(100000, 999999).ToString(Inv);
            Otps[key] = otp;
            Log.WriteLine("OTP for " + key + ": " + otp);
            return "OTP";
        }

        string GenerateToken(JObject req, ref int status)
        {
            string key = P(req, "HeaderParameters", "gstin") + "|" + P(req, "HeaderParameters", "username");
            string otp;
            if (!Otps.TryGetValue(key, out otp) || otp != P(req, "HeaderParameters", "otp"))
            {
                status = 401;
                return Error("Invalid OTP", "AUTH4033");
            }
            Otps.Remove(key);
            string token = Guid.NewGuid().ToString("N");
            Sessions[key] = token;
            return new JObject { ["status_cd"] = "1", ["auth_token"] = token, ["expiry"] = 360 }.ToString(Formatting.None);
        }

        string Returns(JObject req, ref int status, string period, string section)
        {
            string gstin = P(req, "HeaderParameters", "gstin");
            if (!Sessions.ContainsKey(gstin + "|" + P(req, "HeaderParameters", "username")))
            {
                status = 401;
                return Error("Unauthorized User!", "AUTH4033");
            }
            string file = Path.Combine(dataDir, gstin + "_" + period + "_" + section + ".json");
            if (!File.Exists(file))
            {
                status = 404;
                return Error("No invoices found for the provided inputs", "RET11416");
            }
            return File.ReadAllText(file);
        }

        string TaxpayerDetails(string gstin)
        {
            string file = Path.Combine(dataDir, gstin + "_TP.json");
            if (!File.Exists(file)) return Fail("No records found for the provided GSTIN.");
            JObject tp = JObject.Parse(File.ReadAllText(file));
            tp["success"] = true;
            tp["message"] = "";
            return tp.ToString(Formatting.None);
        }

        string ReturnStatus(string gstin, string fy)
        {
            string file = Path.Combine(dataDir, gstin + "_RET.json");
            if (!File.Exists(file)) return Fail("No records found for the provided GSTIN.");
            int start;
            if (fy.Length < 4 || !int.TryParse(fy.Substring(0, 4), out start)) return Fail("Invalid financial year " + fy);
            JArray filed = new JArray(JArray.Parse(File.ReadAllText(file)).Where(r =>
            {
                string p = (string)r["ret_prd"] ?? "";
                int m, y;
                if (p.Length != 6 || !int.TryParse(p.Substring(0, 2), out m) || !int.TryParse(p.Substring(2), out y)) return false;
                return (y == start && m >= 4) || (y == start + 1 && m <= 3);
            }));
            return new JObject { ["success"] = true, ["message"] = "", ["EFiledlist"] = filed }.ToString(Formatting.None);
        }

        #endregion

        #region E-way bills

        /// <summary>Valid to the end of the day after one day per 200 km (or part); none without a
        /// vehicle or transport document (Part-B).</summary>
        static DateTime? Validity(DateTime from, decimal distance, string vehicleNo, string transDocNo)
        {
            if (string.IsNullOrWhiteSpace(vehicleNo) && string.IsNullOrWhiteSpace(transDocNo)) return null;
            int days = Math.Max(1, (int)Math.Ceiling(distance / 200m));
            return from.Date.AddDays(days).AddHours(23).AddMinutes(59);
        }

        EwayBill Issue(string gstin, string docKey, decimal distance, string vehicleNo, string transDocNo)
        {
            EwayBill e = new EwayBill { No = nextEwb++, Gstin = gstin, DocKey = docKey, Date = DateTime.Now, VehicleNo = vehicleNo };
            e.Date = e.Date.AddTicks(-(e.Date.Ticks % TimeSpan.TicksPerSecond));
            e.ValidUpto = Validity(e.Date, distance, vehicleNo, transDocNo);
            EwayBills[e.No] = e;
            return e;
        }

        string GenerateEwb(string gstin, JObject b)
        {
            if (b == null) return Fail("Request body is missing");
            if ((string)b["fromGstin"] != gstin && (string)b["userGstin"] != gstin) return Fail("238 : Invalid auth token: the GSTIN of the bill is not the user's");
            if (string.IsNullOrWhiteSpace((string)b["docNo"])) return Fail("207 : Invalid document number");
            string docKey = gstin + "|" + (string)b["docType"] + "|" + ((string)b["docNo"]).ToUpper();
            if (EwayBills.Values.Any(x => x.DocKey == docKey && x.Status == "ACT"))
                return Fail("604 : E-way bill(s) are already generated for the same document number");
            EwayBill e = Issue(gstin, docKey, b.Value<decimal?>("transDistance") ?? 0, (string)b["vehicleNo"], (string)b["transDocNo"]);
            return Ok(new JObject
            {
                ["ewayBillNo"] = e.No,
                ["ewayBillDate"] = e.Date.ToString(EwbFormat, Inv),
                ["validUpto"] = e.ValidUpto.HasValue ? e.ValidUpto.Value.ToString(EwbFormat, Inv) : ""
            }, "E-way bill generated");
        }

        EwayBill Own(string gstin, string ewbNo, out string error)
        {
            long no;
            EwayBill e;
            error = null;
            if (!long.TryParse((ewbNo ?? "").Trim(), out no) || !EwayBills.TryGetValue(no, out e) || e.Gstin != gstin)
            {
                error = "325 : Could not retrieve data for the e-way bill number";
                return null;
            }
            return e;
        }

        string CancelEwb(string gstin, string ewbNo)
        {
            string error;
            EwayBill e = Own(gstin, ewbNo, out error);
            if (e == null) return Fail(error);
            if (e.Status != "ACT") return Fail("312 : This eway bill is either not generated by you or cancelled");
            e.Status = "CNL";
            e.CancelDate = DateTime.Now;
            return Ok(new JObject { ["ewayBillNo"] = e.No.ToString(Inv), ["cancelDate"] = e.CancelDate.ToString(EwbFormat, Inv) }, "E-way bill cancelled");
        }

        string EwbDetails(string gstin, string ewbNo)
        {
            string error;
            EwayBill e = Own(gstin, ewbNo, out error);
            if (e == null) return Fail(error);
            return Ok(new JObject
            {
                ["EwbNo"] = e.No,
                ["EwayBillDate"] = e.Date.ToString(EwbFormat, Inv),
                ["Status"] = e.Status,
                ["ValidUpto"] = e.ValidUpto.HasValue ? e.ValidUpto.Value.ToString(EwbFormat, Inv) : ""
            });
        }

        string UpdateVehicle(string gstin, JObject b)
        {
            if (b == null) return Fail("Request body is missing");
            string error;
            EwayBill e = Own(gstin, (string)b["EwbNo"], out error);
            if (e == null) return Fail(error);
            if (e.Status != "ACT") return Fail("312 : This eway bill is either not generated by you or cancelled");
            if (string.IsNullOrWhiteSpace((string)b["VehicleNo"])) return Fail("211 : Invalid vehicle number");
            e.VehicleNo = (string)b["VehicleNo"];
            DateTime now = DateTime.Now;
            if (!e.ValidUpto.HasValue) e.ValidUpto = Validity(now, 0, e.VehicleNo, "");
            return Ok(new JObject { ["vehUpdDate"] = now.ToString(EwbFormat, Inv), ["validUpto"] = e.ValidUpto.Value.ToString(EwbFormat, Inv) });
        }

        #endregion

        #region E-invoices

        static string FinancialYear(DateTime d)
        {
            int y = d.Month >= 4 ? d.Year : d.Year - 1;
            return y.ToString(Inv) + "-" + ((y + 1) % 100).ToString("00", Inv);
        }

        static string Sha256(string s)
        {
            using (SHA256 sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(s)).Select(x => x.ToString("x2")));
        }

        JObject Reply(EInvoice inv)
        {
            JObject r = new JObject
            {
                ["AckNo"] = inv.AckNo,
                ["AckDt"] = inv.AckDt.ToString(EinvFormat, Inv),
                ["Irn"] = inv.Irn,
                ["Status"] = inv.Status,
                ["SignedQRCode"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(new JObject
                {
                    ["SellerGstin"] = inv.SellerGstin, ["DocNo"] = inv.DocNo, ["Irn"] = inv.Irn, ["IrnDt"] = inv.AckDt.ToString(EinvFormat, Inv)
                }.ToString(Formatting.None)))
            };
            EwayBill e;
            if (inv.EwbNo != 0 && EwayBills.TryGetValue(inv.EwbNo, out e))
            {
                r["EwbNo"] = e.No.ToString(Inv);
                r["EwbDt"] = e.Date.ToString(EinvFormat, Inv);
                r["EwbValidTill"] = e.ValidUpto.HasValue ? e.ValidUpto.Value.ToString(EinvFormat, Inv) : "";
            }
            return r;
        }

        string GenerateIrn(string gstin, JObject b)
        {
            if (b == null || b["DocDtls"] == null || b["SellerDtls"] == null) return Fail("Invoice details are missing");
            string seller = (string)b["SellerDtls"]["Gstin"];
            if (seller != gstin) return Fail("2211 : The seller GSTIN is not the GSTIN of the user");
            string docNo = (string)b["DocDtls"]["No"], docTyp = (string)b["DocDtls"]["Typ"];
            DateTime docDt;
            if (!DateTime.TryParseExact((string)b["DocDtls"]["Dt"], "dd/MM/yyyy", Inv, DateTimeStyles.None, out docDt))
                return Fail("2173 : Invalid document date");
            string irn = Sha256(seller + FinancialYear(docDt) + docTyp + (docNo ?? "").ToUpper());
            EInvoice inv;
            if (EInvoices.TryGetValue(irn, out inv))
            {
                JArray info = new JArray(new JObject { ["InfCd"] = "DUPIRN", ["Desc"] = new JObject { ["AckNo"] = inv.AckNo, ["AckDt"] = inv.AckDt.ToString(EinvFormat, Inv), ["Irn"] = inv.Irn } });
                return new JObject { ["success"] = false, ["message"] = "2150 : Duplicate IRN", ["result"] = info }.ToString(Formatting.None);
            }
            DateTime now = DateTime.Now;
            inv = new EInvoice { Irn = irn, SellerGstin = seller, DocNo = docNo, AckNo = nextAck++, AckDt = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond)) };
            JObject ewb = b["EwbDtls"] as JObject;
            if (ewb != null && ewb.Value<decimal?>("Distance") > 0)
                inv.EwbNo = Issue(gstin, gstin + "|" + docTyp + "|" + docNo.ToUpper(), ewb.Value<decimal>("Distance"), (string)ewb["VehNo"], (string)ewb["TransDocNo"]).No;
            EInvoices[irn] = inv;
            return Ok(Reply(inv));
        }

        EInvoice OwnIrn(string gstin, string irn)
        {
            EInvoice inv;
            return irn != null && EInvoices.TryGetValue(irn, out inv) && inv.SellerGstin == gstin ? inv : null;
        }

        string CancelIrn(string gstin, JObject b)
        {
            EInvoice inv = OwnIrn(gstin, b == null ? null : (string)b["irn"]);
            if (inv == null) return Fail("2140 : The IRN is not generated by you or does not exist");
            if (inv.Status != "ACT") return Fail("9999 : Invoice is already cancelled");
            if (inv.EwbNo != 0 && EwayBills[inv.EwbNo].Status == "ACT") return Fail("2270 : The e-way bill of this IRN is active; cancel it first");
            inv.Status = "CNL";
            inv.CancelDate = DateTime.Now;
            return Ok(new JObject { ["Irn"] = inv.Irn, ["CancelDate"] = inv.CancelDate.ToString(EinvFormat, Inv) });
        }

        string EwbFromIrn(string gstin, JObject b)
        {
            EInvoice inv = OwnIrn(gstin, b == null ? null : (string)b["Irn"]);
            if (inv == null) return Fail("4002 : The IRN is not generated by you or does not exist");
            if (inv.Status != "ACT") return Fail("4003 : The IRN is cancelled");
            if (inv.EwbNo != 0 && EwayBills[inv.EwbNo].Status == "ACT") return Fail("4009 : E-way bill is already generated for this IRN");
            inv.EwbNo = Issue(gstin, gstin + "|IRN|" + inv.Irn, b.Value<decimal?>("Distance") ?? 0, (string)b["VehNo"], (string)b["TrnDocNO"]).No;
            EwayBill e = EwayBills[inv.EwbNo];
            e.Irn = inv.Irn;
            return Ok(new JObject
            {
                ["EwbNo"] = e.No.ToString(Inv),
                ["EwbDt"] = e.Date.ToString(EinvFormat, Inv),
                ["EwbValidTill"] = e.ValidUpto.HasValue ? e.ValidUpto.Value.ToString(EinvFormat, Inv) : ""
            });
        }

        string IrnDetails(string irn)
        {
            EInvoice inv;
            if (irn == null || !EInvoices.TryGetValue(irn, out inv)) return Fail("2283 : IRN details are not found");
            return Ok(Reply(inv));
        }

        #endregion
    }
}
