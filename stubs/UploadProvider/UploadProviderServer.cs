// Stands in for the GST upload provider's own services that MelriZo (004) calls, on one loopback
// address (SYDERIOTEST.TXT holds it):
//   POST /asp/gstr1/save, /asp/gstr2/save      {gstValue: <return JSON>} checked record by record;
//        the reply counts, per section (ActionType), the records and lists the rejected ones with
//        their error, as the summary forms read it.
//   POST /asp/ewaybill/generate|cancel|updatevehicle|extendvalidity, GET /asp/ewaybill/details
//        e-way bills it issues and keeps (numbers, dates and validity made from the request).
//   POST /sa/gsp/taxpayerapi/v1.0/authenticate (OTPREQUEST, AUTHTOKEN, REFRESHTOKEN) and
//   PUT/POST /sa/gsp/taxpayerapi/v1.1/returns/gstr1 (RETSAVE, RETSUBMIT, RETFILE): the taxpayer API,
//        encrypted as the API is: the app key RSA-encrypted with the public key of the key pair
//        this server makes at start, the OTP and the session key AES-256 under the app key, the
//        payloads AES-256 under the session key with an HMAC-SHA256, the replies under a key of
//        their own (rek) sent encrypted under the session key.
// All state is in memory.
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
using System.Text.RegularExpressions;

namespace UploadProvider
{
    public class EwayBill
    {
        public long No;
        public string Gstin, DocType, DocNo, Status = "ACT", VehicleNo;
        public int Distance;
        public bool Odc;
        public DateTime Date, CancelDate;
        public DateTime? ValidUpto;
    }

    public class GstReturn
    {
        public string Gstin, Period, Status = "SAVED", ReferenceId, AckNo;
        public JObject Data;
    }

    public class Session
    {
        public string User, Gstin, Period;
        public byte[] AppKey, Sek;
    }

    public class UploadProviderServer : IDisposable
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        const string EwbFormat = "dd/MM/yyyy hh:mm:ss tt";
        static readonly Regex GstinRx = new Regex(@"^[0-9]{2}[A-Z]{5}[0-9]{4}[A-Z][1-9A-Z]Z[0-9A-Z]$");
        static readonly decimal[] Rates = { 0, 0.1m, 0.25m, 1, 1.5m, 3, 5, 6, 7.5m, 12, 18, 28 };
        readonly object sync = new object();
        readonly Random random = new Random();
        readonly RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(2048);
        Stubs.LoopbackListener listener;
        long nextEwb = 351000000001, nextRef = 1;

        /// <summary>The clock of the service; tests move it to reach an e-way bill's expiry.</summary>
        public Func<DateTime> Now = () => DateTime.Now;
        /// <summary>OTPs sent, by user name.</summary>
        public readonly Dictionary<string, string> Otps = new Dictionary<string, string>();
        public readonly Dictionary<string, Session> Sessions = new Dictionary<string, Session>();
        public readonly Dictionary<long, EwayBill> EwayBills = new Dictionary<long, EwayBill>();
        /// <summary>Returns saved through the taxpayer API, by GSTIN|period.</summary>
        public readonly Dictionary<string, GstReturn> Returns = new Dictionary<string, GstReturn>();
        /// <summary>The records accepted by the save services, by GSTR1|GSTIN|period (and GSTR2|...).</summary>
        public readonly Dictionary<string, JObject> Uploads = new Dictionary<string, JObject>();
        public string Url { get; private set; }
        public TextWriter Log = Console.Out;

        public string PublicKeyXml { get { return rsa.ToXmlString(false); } }

        /// <summary>Listens on 127.0.0.1 at the port given, or at a free one when it is 0.</summary>
        public void Start(int port = 0)
        {
            listener = new Stubs.LoopbackListener(port);
            listener.Start(Answer);
            Url = listener.Url.TrimEnd('/');
        }

        /// <summary>Writes SYDERIOTEST.TXT (the address) and GSTN_PUBLICKEY.TXT (the public key) into dir.</summary>
        public void WriteSettings(string dir)
        {
            File.WriteAllText(Path.Combine(dir, "SYDERIOTEST.TXT"), Url);
            File.WriteAllText(Path.Combine(dir, "GSTN_PUBLICKEY.TXT"), PublicKeyXml);
        }

        public void Dispose()
        {
            if (listener != null) listener.Dispose();
        }

        void Answer(HttpListenerContext ctx)
        {
            int status = 200;
            string body;
            try
            {
                string text = Stubs.LoopbackListener.ReadBody(ctx.Request);
                lock (sync) body = Handle(ctx.Request, text, ref status);
            }
            catch (Exception ex)
            {
                status = 400;
                body = "Bad request: " + ex.Message;
            }
            Stubs.LoopbackListener.Send(ctx.Response, status, status == 200 ? "application/json" : "text/plain", Encoding.UTF8.GetBytes(body));
        }

        string Handle(HttpListenerRequest req, string text, ref int status)
        {
            string path = req.Url.AbsolutePath.TrimEnd('/').ToLowerInvariant();
            string gstin = req.Headers["GSTINNO"] ?? "";
            switch (path)
            {
                case "/asp/gstr1/save": return SaveReturn("GSTR1", gstin, JObject.Parse(text), ref status);
                case "/asp/gstr2/save": return SaveReturn("GSTR2", gstin, JObject.Parse(text), ref status);
                case "/asp/ewaybill/generate": return Generate(gstin, (JObject)JObject.Parse(text)["ewbValue"]);
                case "/asp/ewaybill/cancel": return Cancel(gstin, (JObject)JObject.Parse(text)["ewbValue"]);
                case "/asp/ewaybill/updatevehicle": return UpdateVehicle(gstin, (JObject)JObject.Parse(text)["ewbValue"]);
                case "/asp/ewaybill/extendvalidity": return Extend(gstin, (JObject)JObject.Parse(text)["ewbValue"]);
                case "/asp/ewaybill/details": return Details(gstin, req.QueryString["ewbNo"]);
                case "/sa/gsp/taxpayerapi/v1.0/authenticate": return Authenticate(req, JObject.Parse(text));
                case "/sa/gsp/taxpayerapi/v1.1/returns/gstr1": return ReturnAction(req, JObject.Parse(text));
            }
            status = 404;
            return "No such service: " + path;
        }

        #region GSTR-1 / GSTR-2 save

        static readonly Dictionary<string, string> G1Actions = new Dictionary<string, string>
        { { "b2b", "B2B" }, { "b2cl", "B2CL" }, { "b2cs", "B2CS" }, { "cdnr", "CDNR" }, { "cdnur", "CDNUR" }, { "exp", "EXP" },
          { "nil", "NIL" }, { "at", "AT" }, { "doc_issue", "DOC_ISSUE" }, { "hsn", "HSN" } };
        static readonly Dictionary<string, string> G2Actions = new Dictionary<string, string>
        { { "b2b", "B2B" }, { "b2bur", "B2BUR" }, { "cdn", "CDN" }, { "cdnur", "CDNUR" }, { "hsnsum", "HSNSUM" }, { "imp_g", "IMPG" },
          { "imp_s", "IMPS" }, { "nil_supplies", "NIL" }, { "itc_rvsl", "ITCRVSL" }, { "txi", "TXI" }, { "txpd", "TXPD" } };

        string SaveReturn(string ret, string gstin, JObject body, ref int status)
        {
            JObject value = body["gstValue"] as JObject;
            string fp = value == null ? "" : (string)value["fp"] ?? "";
            DateTime? period = Period(fp);
            string refused = value == null ? "gstValue is missing" : (string)value["gstin"] != gstin ? "GSTIN of the return differs from GSTINNO" : !period.HasValue ? "Invalid return period " + fp : null;
            if (refused != null)
            {
                status = 400;
                return refused;
            }
            Dictionary<string, string> actions = ret == "GSTR1" ? G1Actions : G2Actions;
            JArray actionList = new JArray();
            JObject accepted = new JObject { ["gstin"] = gstin, ["fp"] = fp };
            foreach (JProperty section in value.Properties().Where(p => p.Value is JArray || p.Value is JObject))
            {
                List<JObject> records = Records(section.Value, new JObject()).ToList();
                JArray errors = new JArray();
                foreach (JObject rec in records)
                {
                    string[] error = Check(ret, gstin, period.Value, rec);
                    if (error == null) continue;
                    rec["gstin"] = gstin;
                    rec["fp"] = fp;
                    rec["errorcode"] = error[0];
                    rec["errormessage"] = error[1];
                    errors.Add(rec);
                }
                if (errors.Count < records.Count) accepted[section.Name] = section.Value;
                string actionType;
                actionList.Add(new JObject
                {
                    ["ActionType"] = actions.TryGetValue(section.Name, out actionType) ? actionType : section.Name.ToUpperInvariant(),
                    ["Details"] = new JArray(new JObject
                    {
                        ["TotalRecordsCount"] = records.Count,
                        ["ProcessedRecordscount"] = records.Count - errors.Count,
                        ["ErrorRecordsCount"] = errors.Count,
                        ["ErrorRecords"] = errors.Count > 0 ? errors : null
                    })
                });
            }
            Uploads[ret + "|" + gstin + "|" + fp] = accepted;
            return new JObject { ["OutputResponse"] = new JObject { ["Actions"] = actionList } }.ToString(Formatting.None);
        }

        /// <summary>
        /// The records of a section: each invoice, note or line with the fields of what holds it
        /// (the recipient, the place) and of its first item.
        /// </summary>
        static IEnumerable<JObject> Records(JToken token, JObject carry)
        {
            if (token is JArray)
            {
                foreach (JToken t in token)
                    foreach (JObject r in Records(t, carry)) yield return r;
                yield break;
            }
            JObject o = token as JObject;
            if (o == null) yield break;
            JObject rec = (JObject)carry.DeepClone();
            foreach (JProperty p in o.Properties().Where(p => p.Value is JValue)) rec[p.Name] = p.Value;
            List<JProperty> children = o.Properties().Where(p => p.Name != "itms" && (p.Value is JObject || p.Value is JArray && p.Value.Any(v => v is JObject))).ToList();
            if (children.Count > 0)
            {
                foreach (JProperty c in children)
                    foreach (JObject r in Records(c.Value, rec)) yield return r;
                yield break;
            }
            JArray itms = o["itms"] as JArray;
            if (itms != null)
            {
                rec["items"] = new JArray(itms.OfType<JObject>().Select(Flat));
                if (itms.Count > 0) rec.Merge(Flat((JObject)itms[0]));
            }
            yield return rec;
        }

        static JObject Flat(JObject item)
        {
            JObject f = new JObject();
            foreach (JProperty p in item.Properties())
            {
                if (p.Value is JValue) f[p.Name] = p.Value;
                else if (p.Value is JObject)
                    foreach (JProperty q in ((JObject)p.Value).Properties().Where(q => q.Value is JValue)) f[q.Name] = q.Value;
            }
            return f;
        }

        static DateTime? Period(string fp)
        {
            DateTime d;
            return DateTime.TryParseExact(fp ?? "", "MMyyyy", Inv, DateTimeStyles.None, out d) ? d : (DateTime?)null;
        }

        static string S(JObject o, string name)
        {
            JToken t = o[name];
            return t == null || t.Type == JTokenType.Null ? null : t.ToString();
        }

        static decimal D(JObject o, string name)
        {
            decimal d;
            string s = S(o, name);
            return s != null && decimal.TryParse(s, NumberStyles.Any, Inv, out d) ? d : 0;
        }

        /// <summary>The first rule a record breaks, as {code, message}; null when it passes.</summary>
        static string[] Check(string ret, string gstin, DateTime period, JObject rec)
        {
            string party = ret == "GSTR1" ? "recipient" : "supplier";
            foreach (string f in new[] { "ctin", "stin" })
            {
                string v = S(rec, f);
                if (v == null) continue;
                if (!GstinRx.IsMatch(v)) return new[] { "E01", "Invalid GSTIN/UIN of the " + party + ": " + v };
                if (v == gstin) return new[] { "E02", "GSTIN of the " + party + " cannot be the taxpayer's own GSTIN" };
            }
            foreach (string f in new[] { "inum", "nt_num", "boe_num" })
            {
                string v = S(rec, f);
                if (v != null && !Regex.IsMatch(v, @"^[A-Za-z0-9/\-]{1,16}$")) return new[] { "E03", "Invalid document number: " + v };
            }
            foreach (string f in new[] { "idt", "nt_dt", "boe_dt", "sbdt" })
            {
                string v = S(rec, f);
                DateTime d;
                if (v == null || v == "") continue;
                if (!DateTime.TryParseExact(v, "dd-MM-yyyy", Inv, DateTimeStyles.None, out d)) return new[] { "E04", "Invalid date " + v + " (dd-mm-yyyy)" };
                if (d >= period.AddMonths(1)) return new[] { "E05", "Document date " + v + " is after the return period" };
            }
            string pos = S(rec, "pos");
            int posCode;
            if (pos != null && !(pos.Length == 2 && int.TryParse(pos, out posCode) && (posCode >= 1 && posCode <= 38 || posCode == 96 || posCode == 97)))
                return new[] { "E06", "Invalid place of supply: " + pos };
            string hsn = S(rec, "hsn_sc");
            if (hsn != null && !Regex.IsMatch(hsn, @"^[0-9]{4,8}$")) return new[] { "E07", "Invalid HSN/SAC: " + hsn };
            string supplierState = ret == "GSTR1" ? gstin.Substring(0, 2) : (S(rec, "ctin") ?? "").Length >= 2 ? S(rec, "ctin").Substring(0, 2) : null;
            string sply = S(rec, "sply_ty");
            bool? intra = sply == "INTRA" ? true : sply == "INTER" ? false : pos != null && supplierState != null ? pos == supplierState : (bool?)null;
            JArray items = rec["items"] as JArray ?? new JArray(rec);
            foreach (JObject item in items)
            {
                if (item["rt"] != null && !Rates.Contains(D(item, "rt"))) return new[] { "E08", "Invalid rate of tax: " + S(item, "rt") };
                decimal iamt = D(item, "iamt"), camt = D(item, "camt"), samt = D(item, "samt");
                if (intra == true && iamt != 0) return new[] { "E09", "IGST is not applicable to an intra-state supply" };
                if (intra == false && (camt != 0 || samt != 0)) return new[] { "E10", "CGST/SGST are not applicable to an inter-state supply" };
                if (camt != samt) return new[] { "E11", "CGST and SGST must be equal" };
                if (item["rt"] != null && item["txval"] != null && Math.Abs(D(item, "txval") * D(item, "rt") / 100 - (iamt + camt + samt)) > 1)
                    return new[] { "E12", "Tax amount does not match the rate and the taxable value" };
            }
            return null;
        }

        #endregion

        #region E-way bills

        static string Reply(JObject output)
        {
            return new JObject { ["OutputResponse"] = output }.ToString(Formatting.None);
        }

        static JObject Refuse(string code, string description)
        {
            return new JObject { ["Success"] = "N", ["errorCodes"] = code, ["errorDescription"] = description };
        }

        /// <summary>Valid for one day per 200 km (20 km for over-dimensional cargo) from the time given, to the end of the day after the last day.</summary>
        static DateTime Validity(DateTime from, int distance, bool odc)
        {
            int days = Math.Max(1, (int)Math.Ceiling(distance / (odc ? 20m : 200m)));
            return from.Date.AddDays(days + 1).AddSeconds(-1);
        }

        static string Ewb(DateTime d) { return d.ToString(EwbFormat, Inv); }

        string Generate(string gstin, JObject e)
        {
            List<string[]> errors = new List<string[]>();
            Action<bool, string, string> need = (ok, code, msg) => { if (!ok) errors.Add(new[] { code, msg }); };
            string docNo = S(e, "docNo") ?? "", docDate = S(e, "docDate") ?? "", supply = S(e, "supplyType"), from = S(e, "fromGstin") ?? "", to = S(e, "toGstin") ?? "";
            DateTime dd;
            need(supply == "O" || supply == "I", "101", "Invalid supply type " + supply);
            need(Regex.IsMatch(docNo, @"^[A-Za-z0-9/\-]{1,16}$"), "102", "Invalid document number " + docNo);
            need(DateTime.TryParseExact(docDate, "dd/MM/yyyy", Inv, DateTimeStyles.None, out dd) && dd <= Now().Date, "103", "Invalid or future document date " + docDate);
            need(GstinRx.IsMatch(from) || from == "URP", "104", "Invalid GSTIN of the consignor " + from);
            need(GstinRx.IsMatch(to) || to == "URP", "105", "Invalid GSTIN of the consignee " + to);
            need((supply == "I" ? to : from) == gstin, "106", "The GSTIN of the user is neither the consignor nor the consignee");
            foreach (string pin in new[] { "fromPincode", "toPincode" })
                need(D(e, pin) >= 100000 && D(e, pin) <= 999999, "107", "Invalid " + pin + " " + S(e, pin));
            foreach (string st in new[] { "fromStateCode", "toStateCode" })
                need(D(e, st) >= 1 && D(e, st) <= 38 || D(e, st) == 96 || D(e, st) == 97 || D(e, st) == 99, "108", "Invalid " + st + " " + S(e, st));
            decimal taxes = D(e, "totalValue") + D(e, "cgstValue") + D(e, "sgstValue") + D(e, "igstValue") + D(e, "cessValue") + D(e, "cessNonAdvolValue") + D(e, "otherValue");
            need(D(e, "totInvValue") + 2 >= taxes, "109", "Total invoice value is less than the value and taxes");
            need(D(e, "transDistance") >= 0 && D(e, "transDistance") <= 4000, "110", "Invalid distance " + S(e, "transDistance"));
            JArray items = e["itemList"] as JArray;
            need(items != null && items.Count > 0, "111", "No items");
            foreach (JObject item in items ?? new JArray())
                need(Regex.IsMatch(S(item, "hsnCode") ?? "", @"^[0-9]{4,8}$"), "112", "Invalid HSN code " + S(item, "hsnCode") + " of item " + S(item, "itemNo"));
            string vehicle = S(e, "vehicleNo") ?? "";
            if (errors.Count > 0)
            {
                return Reply(new JObject
                {
                    ["Success"] = "N", ["docNo"] = docNo, ["TotalRecordsCount"] = 1, ["ProcessedRecordscount"] = 0, ["ErrorRecordsCount"] = 1,
                    ["ErrorRecords"] = new JArray(errors.Select(x => new JObject { ["errorcode"] = x[0], ["errormessage"] = x[1] }))
                });
            }
            EwayBill same = EwayBills.Values.FirstOrDefault(b => b.Gstin == gstin && b.DocNo == docNo && b.DocType == S(e, "docType") && b.Status == "ACT");
            if (same != null)
            {
                JObject refusal = Refuse("604", "An e-way bill (" + same.No + ") is already generated for this document");
                refusal["docNo"] = docNo;
                return Reply(refusal);
            }
            EwayBill ewb = new EwayBill
            {
                No = nextEwb++, Gstin = gstin, DocType = S(e, "docType"), DocNo = docNo, Date = Now(), VehicleNo = vehicle,
                Distance = (int)D(e, "transDistance"), Odc = S(e, "vehicleType") == "O"
            };
            if (vehicle != "") ewb.ValidUpto = Validity(ewb.Date, ewb.Distance, ewb.Odc);
            EwayBills[ewb.No] = ewb;
            return Reply(new JObject
            {
                ["Success"] = "Y", ["docNo"] = docNo, ["ewayBillNo"] = ewb.No.ToString(), ["ewayBillDate"] = Ewb(ewb.Date),
                ["validUpto"] = ewb.ValidUpto.HasValue ? Ewb(ewb.ValidUpto.Value) : ""
            });
        }

        /// <summary>The user's active e-way bill of that number, or the refusal.</summary>
        EwayBill Find(string gstin, string ewbNo, out JObject refusal)
        {
            long no;
            EwayBill ewb;
            refusal = null;
            if (!long.TryParse(ewbNo, out no) || !EwayBills.TryGetValue(no, out ewb) || ewb.Gstin != gstin)
                refusal = Refuse("325", "No e-way bill " + ewbNo + " of this GSTIN");
            else if (ewb.Status != "ACT")
                refusal = Refuse("312", "E-way bill " + ewbNo + " is cancelled");
            else
                return ewb;
            return null;
        }

        string Cancel(string gstin, JObject e)
        {
            JObject refusal;
            EwayBill ewb = Find(gstin, S(e, "ewbNo"), out refusal);
            if (ewb == null) return Reply(refusal);
            if (!new[] { "1", "2", "3", "4" }.Contains(S(e, "cancelRsnCode")))
                return Reply(Refuse("313", "Invalid cancel reason code " + S(e, "cancelRsnCode")));
            if (Now() > ewb.Date.AddHours(24))
                return Reply(Refuse("315", "An e-way bill can be cancelled only within 24 hours of its generation"));
            ewb.Status = "CNL";
            ewb.CancelDate = Now();
            return Reply(new JObject { ["Success"] = "Y", ["ewayBillNo"] = ewb.No.ToString(), ["cancelDate"] = Ewb(ewb.CancelDate) });
        }

        string UpdateVehicle(string gstin, JObject e)
        {
            JObject refusal;
            EwayBill ewb = Find(gstin, S(e, "ewbNo"), out refusal);
            if (ewb == null) return Reply(refusal);
            string vehicle = S(e, "vehicleNo") ?? "";
            if (!Regex.IsMatch(vehicle, @"^[A-Z]{2}[0-9A-Z]{1,6}[0-9]{4}$"))
                return Reply(Refuse("316", "Invalid vehicle number " + vehicle));
            if (!new[] { "1", "2", "3", "4" }.Contains(S(e, "reasonCode")))
                return Reply(Refuse("317", "Invalid reason code " + S(e, "reasonCode")));
            if (ewb.ValidUpto.HasValue && Now() > ewb.ValidUpto.Value)
                return Reply(Refuse("318", "The validity of e-way bill " + ewb.No + " has expired"));
            ewb.VehicleNo = vehicle;
            ewb.Odc = S(e, "vehicleType") == "O" || ewb.Odc;
            DateTime now = Now();
            if (!ewb.ValidUpto.HasValue) ewb.ValidUpto = Validity(now, ewb.Distance, ewb.Odc);
            return Reply(new JObject
            {
                ["Success"] = "Y", ["ewayBillNo"] = ewb.No.ToString(), ["validUpto"] = Ewb(ewb.ValidUpto.Value), ["vehUpdDate"] = Ewb(now)
            });
        }

        string Extend(string gstin, JObject e)
        {
            JObject refusal;
            EwayBill ewb = Find(gstin, S(e, "ewbNo"), out refusal);
            if (ewb == null) return Reply(refusal);
            DateTime now = Now();
            int distance = (int)D(e, "remainingDistance");
            if (!ewb.ValidUpto.HasValue || ewb.VehicleNo == "" && S(e, "vehicleNo") == null)
                return Reply(Refuse("319", "Part-B of e-way bill " + ewb.No + " is not given"));
            if (!new[] { "1", "2", "3", "4", "5", "99" }.Contains(S(e, "extnRsnCode")))
                return Reply(Refuse("320", "Invalid extension reason code " + S(e, "extnRsnCode")));
            if (distance <= 0 || distance > ewb.Distance)
                return Reply(Refuse("321", "The remaining distance must be more than 0 and at most " + ewb.Distance + " km"));
            if (now < ewb.ValidUpto.Value.AddHours(-8) || now > ewb.ValidUpto.Value.AddHours(8))
                return Reply(Refuse("322", "The validity can be extended only within 8 hours before or after it ends (" + Ewb(ewb.ValidUpto.Value) + ")"));
            ewb.ValidUpto = Validity(now, distance, ewb.Odc);
            return Reply(new JObject { ["Success"] = "Y", ["validUpto"] = Ewb(ewb.ValidUpto.Value), ["UpdatedDate"] = Ewb(now) });
        }

        string Details(string gstin, string ewbNo)
        {
            long no;
            EwayBill ewb;
            if (!long.TryParse(ewbNo, out no) || !EwayBills.TryGetValue(no, out ewb) || ewb.Gstin != gstin)
                return Refuse("325", "No e-way bill " + ewbNo + " of this GSTIN").ToString(Formatting.None);
            return new JObject
            {
                ["ewbNo"] = ewb.No.ToString(), ["status"] = ewb.Status, ["docNo"] = ewb.DocNo, ["ewayBillDate"] = Ewb(ewb.Date),
                ["vehicleNo"] = ewb.VehicleNo, ["validUpto"] = ewb.ValidUpto.HasValue ? Ewb(ewb.ValidUpto.Value) : ""
            }.ToString(Formatting.None);
        }

        #endregion

        #region Taxpayer API

        static ICryptoTransform Aes(byte[] key, bool encrypt)
        {
            Aes aes = System.Security.Cryptography.Aes.Create();
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = key;
            return encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor();
        }

        static string Encrypt(byte[] data, byte[] key)
        {
            using (ICryptoTransform t = Aes(key, true)) return Convert.ToBase64String(t.TransformFinalBlock(data, 0, data.Length));
        }

        static byte[] Decrypt(string base64, byte[] key)
        {
            byte[] data = Convert.FromBase64String(base64);
            using (ICryptoTransform t = Aes(key, false)) return t.TransformFinalBlock(data, 0, data.Length);
        }

        static string Hmac(byte[] data, byte[] key)
        {
            using (HMACSHA256 h = new HMACSHA256(key)) return Convert.ToBase64String(h.ComputeHash(data));
        }

        byte[] NewKey()
        {
            byte[] k = new byte[32];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) rng.GetBytes(k);
            return k;
        }

        static string Fail(string code, string message)
        {
            return new JObject { ["status_cd"] = "0", ["error"] = new JObject { ["error_cd"] = code, ["message"] = message } }.ToString(Formatting.None);
        }

        string Authenticate(HttpListenerRequest req, JObject body)
        {
            if (string.IsNullOrEmpty(req.Headers["clientid"]) || string.IsNullOrEmpty(req.Headers["client-secret"]))
                return Fail("AUTH4031", "Invalid client id or secret");
            string user = S(body, "username") ?? "", action = S(body, "action");
            if (action == "REFRESHTOKEN")
            {
                Session old;
                if (!Sessions.TryGetValue(S(body, "auth_token") ?? "", out old) || old.User != user)
                    return Fail("AUTH4037", "Invalid auth token");
                byte[] appKey = Decrypt(S(body, "app_key"), old.Sek);
                Sessions.Remove(S(body, "auth_token"));
                return Token(new Session { User = user, AppKey = appKey, Gstin = old.Gstin, Period = old.Period });
            }
            byte[] key;
            try { key = rsa.Decrypt(Convert.FromBase64String(S(body, "app_key") ?? ""), false); }
            catch (CryptographicException) { return Fail("AUTH4032", "The app key is not encrypted with the API's public key"); }
            if (key.Length != 32) return Fail("AUTH4032", "The app key is not a 256-bit key");
            if (action == "OTPREQUEST")
            {
                Otps[user] = random.Next(100000, 999999).ToString(Inv);
                Log.WriteLine("OTP for " + user + ": " + Otps[user]);
                return new JObject { ["status_cd"] = "1" }.ToString(Formatting.None);
            }
            if (action == "AUTHTOKEN")
            {
                string otp;
                try { otp = Encoding.UTF8.GetString(Decrypt(S(body, "otp") ?? "", key)); }
                catch (CryptographicException) { otp = null; }
                string sent;
                if (!Otps.TryGetValue(user, out sent) || otp != sent)
                    return Fail("AUTH4033", "Invalid OTP");
                Otps.Remove(user);
                return Token(new Session { User = user, AppKey = key });
            }
            return Fail("AUTH4030", "Unknown action " + action);
        }

        string Token(Session s)
        {
            s.Sek = NewKey();
            string token = Guid.NewGuid().ToString("N");
            Sessions[token] = s;
            return new JObject { ["status_cd"] = "1", ["auth_token"] = token, ["sek"] = Encrypt(s.Sek, s.AppKey), ["expiry"] = "360" }.ToString(Formatting.None);
        }

        /// <summary>The reply data under a new rek, the rek under the session key, and the HMAC.</summary>
        string Seal(Session s, JObject data)
        {
            byte[] rek = NewKey();
            byte[] plain = Encoding.UTF8.GetBytes(Convert.ToBase64String(Encoding.UTF8.GetBytes(data.ToString(Formatting.None))));
            return new JObject { ["status_cd"] = "1", ["data"] = Encrypt(plain, rek), ["rek"] = Encrypt(rek, s.Sek), ["hmac"] = Hmac(plain, rek) }.ToString(Formatting.None);
        }

        string ReturnAction(HttpListenerRequest req, JObject body)
        {
            Session s;
            if (!Sessions.TryGetValue(req.Headers["auth-token"] ?? "", out s) || s.User != req.Headers["username"])
                return Fail("AUTH4037", "Invalid auth token");
            string action = S(body, "action");
            byte[] plain;
            try { plain = Decrypt(S(body, "data") ?? "", s.Sek); }
            catch (Exception) { return Fail("RET11401", "The data is not encrypted with the session key"); }
            if (action != "RETFILE" && Hmac(plain, s.Sek) != S(body, "hmac"))
                return Fail("RET11402", "HMAC does not match the data");
            string json = Encoding.UTF8.GetString(Convert.FromBase64String(Encoding.UTF8.GetString(plain)));
            string gstin = string.IsNullOrEmpty(req.Headers["gstin"]) ? s.Gstin : req.Headers["gstin"];
            string period = string.IsNullOrEmpty(req.Headers["ret_period"]) ? s.Period : req.Headers["ret_period"];
            GstReturn ret;
            Returns.TryGetValue(gstin + "|" + period, out ret);
            switch (action)
            {
                case "RETSAVE":
                    {
                        JObject value = JObject.Parse(json)["gstValue"] as JObject;
                        if (value == null || (string)value["gstin"] != gstin || (string)value["fp"] != period)
                            return Fail("RET11403", "The GSTIN or period of the data differs from the request");
                        if (ret != null && ret.Status != "SAVED")
                            return Fail("RET11404", "GSTR-1 for " + period + " is already " + ret.Status.ToLowerInvariant());
                        JObject report = ErrorReport(gstin, value);
                        ret = ret ?? new GstReturn { Gstin = gstin, Period = period };
                        ret.Data = value;
                        ret.ReferenceId = "REF" + (nextRef++).ToString("D8", Inv);
                        Returns[gstin + "|" + period] = ret;
                        s.Gstin = gstin;
                        s.Period = period;
                        JObject reply = new JObject { ["reference_id"] = ret.ReferenceId, ["form_typ"] = "GSTR1", ["action"] = "SAVE", ["status_cd"] = report.HasValues ? "PE" : "P" };
                        if (report.HasValues) reply["error_report"] = report;
                        return Seal(s, reply);
                    }
                case "RETSUBMIT":
                    if (ret == null || ret.Status != "SAVED")
                        return Fail("RET11405", "No saved GSTR-1 of " + gstin + " for " + period + " to submit");
                    ret.Status = "SUBMITTED";
                    s.Gstin = gstin;
                    s.Period = period;
                    return Seal(s, new JObject { ["reference_id"] = "REF" + (nextRef++).ToString("D8", Inv), ["ret_period"] = period });
                case "RETFILE":
                    if (ret == null || ret.Status != "SUBMITTED")
                        return Fail("RET11406", "No submitted GSTR-1 of " + gstin + " for " + period + " to file");
                    ret.Status = "FILED";
                    ret.AckNo = "AA" + gstin.Substring(0, 2) + period + (nextRef++).ToString("D7", Inv);
                    return Seal(s, new JObject { ["ack_num"] = ret.AckNo, ["ret_period"] = period });
            }
            return Fail("RET11400", "Unknown action " + action);
        }

        /// <summary>
        /// The sections' rejected entries with their error, as the return status reports them:
        /// b2b/cdnr per recipient with its invoices or notes, b2cl per place, exp per type, the
        /// others per line.
        /// </summary>
        static JObject ErrorReport(string gstin, JObject value)
        {
            JObject report = new JObject();
            DateTime period = Period((string)value["fp"]) ?? DateTime.MinValue;
            foreach (JProperty section in value.Properties().Where(p => p.Value is JArray || p.Value is JObject))
            {
                string name = section.Name == "hsn" ? "hsnsum" : section.Name;
                JArray rejected = new JArray();
                foreach (JObject holder in section.Value is JArray ? section.Value.OfType<JObject>() : new[] { (JObject)section.Value })
                {
                    JProperty inner = holder.Properties().FirstOrDefault(p => (p.Name == "inv" || p.Name == "nt" || p.Name == "data") && p.Value is JArray);
                    JObject carry = new JObject(holder.Properties().Where(p => p.Value is JValue));
                    IEnumerable<JObject> entries = inner == null ? new[] { holder } : inner.Value.OfType<JObject>();
                    JArray bad = new JArray();
                    string[] first = null;
                    foreach (JObject entry in entries)
                    {
                        string[] error = Records(entry, carry).Select(r => Check("GSTR1", gstin, period, r)).FirstOrDefault(x => x != null);
                        if (error == null) continue;
                        first = first ?? error;
                        bad.Add(entry.DeepClone());
                    }
                    if (first == null) continue;
                    JObject item = inner == null ? (JObject)holder.DeepClone() : new JObject(carry.Properties()) { [inner.Name] = bad };
                    item["error_cd"] = first[0];
                    item["error_msg"] = first[1];
                    // whole amounts are written as whole numbers, as the report gives them
                    foreach (JValue v in item.Descendants().OfType<JValue>().Where(v => v.Type == JTokenType.Float && Convert.ToDecimal(v.Value) % 1 == 0).ToList())
                        v.Value = Convert.ToInt64(v.Value);
                    rejected.Add(item);
                }
                if (rejected.Count > 0) report[name] = rejected;
            }
            return report;
        }

        #endregion
    }
}
