// Stands in for AxMRDLLGT95.GT95, the GST portal client of the returns: GSTR-1 upload, summary,
// EVC and filing, its e-invoice data, IMS, GSTR-2A/2B downloads and taxpayer details. Each call
// answers from what the portal keeps (see Portal.cs) and what it is given.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OfficeOpenXml;

namespace AxMRDLLGT95
{
    public class GT95
    {
        private string companyPath;
        private bool signedIn;

        static readonly Regex GstinPattern = new Regex("^[0-9]{2}[A-Z]{5}[0-9]{4}[A-Z][1-9A-Z]Z[0-9A-Z]$");

        public void SetCompanyPath(string path)
        {
            companyPath = path;
        }

        public bool IsLoginGP()
        {
            return signedIn;
        }

        public void LogOut()
        {
            signedIn = false;
        }

        private string Me(out GstResponse refused)
        {
            string gstin = Portal.SignIn(companyPath, "AUTH4033", "GST portal", out refused);
            signedIn = gstin != null;
            return gstin;
        }

        private static GstResponse Json(object data)
        {
            return GstResponse.Ok(JsonConvert.SerializeObject(data));
        }

        private static JObject PortalError(string code, string message)
        {
            return new JObject { ["status"] = 0, ["error"] = new JObject { ["errorCode"] = code, ["detailMessage"] = message } };
        }

        #region GSTR-1

        private static string ReturnName(string gstin, string retPrd)
        {
            return gstin + "_" + retPrd + ".json";
        }

        private static JObject EmptyReturn(string gstin, string retPrd)
        {
            return new JObject { ["gstin"] = gstin, ["fp"] = retPrd, ["state"] = "NF", ["uploads"] = new JArray() };
        }

        private static JObject Return(string gstin, string retPrd)
        {
            return Portal.Read("returns", ReturnName(gstin, retPrd)) ?? EmptyReturn(gstin, retPrd);
        }

        private static void Save(JObject ret)
        {
            Portal.Write("returns", ReturnName((string)ret["gstin"], (string)ret["fp"]), ret);
        }

        public GstResponse GetStatus(string retPrd)
        {
            GstResponse refused;
            string me = Me(out refused);
            if (me == null) return refused;
            DateTime due = DateTime.ParseExact("01" + retPrd, "ddMMyyyy", CultureInfo.InvariantCulture).AddMonths(1).AddDays(10);
            JObject ret = Return(me, retPrd);
            return Json(new JObject
            {
                ["status"] = 1,
                ["data"] = new JObject { ["user"] = new JArray(new JObject { ["returns"] = new JArray(
                    new JObject { ["return_ty"] = "GSTR1", ["due_dt"] = due.ToString("dd-MM-yyyy"), ["status"] = ret["state"] }) }) }
            });
        }

        public GstResponse PrepareOffline(string retPrd)
        {
            GstResponse refused;
            string me = Me(out refused);
            if (me == null) return refused;
            JArray uploads = (JArray)Return(me, retPrd)["uploads"];
            if (uploads.Count == 0)
                return Json(PortalError("RETWEB_23", "No offline upload found for the return period " + retPrd));
            return Json(new JObject
            {
                ["status"] = 1,
                ["data"] = new JObject { ["upload"] = new JArray(uploads.Select(u => new JObject {
                    ["num"] = u["num"], ["date"] = u["date"], ["time"] = u["time"], ["ref_id"] = u["ref_id"], ["status"] = u["status"] })) }
            });
        }

        /// <summary>
        /// Each invoice and note is checked (the party's GSTIN, a date inside or before the
        /// period); the good ones are saved over the earlier ones of the same number, the others
        /// are kept as the upload's errors.
        /// </summary>
        public GstResponse UploadGSTR1(string retPrd, string jsonPath)
        {
            GstResponse refused;
            string me = Me(out refused);
            if (me == null) return refused;
            if (!File.Exists(jsonPath)) return GstResponse.Fail("RET191106", "File not found : " + jsonPath);
            JObject upload = JObject.Parse(File.ReadAllText(jsonPath));
            if ((string)upload["gstin"] != me) return GstResponse.Fail("RET191110", "GSTIN of the file " + (string)upload["gstin"] + " is not the GSTIN signed in " + me);
            if ((string)upload["fp"] != retPrd) return GstResponse.Fail("RET191111", "Return period of the file " + (string)upload["fp"] + " is not " + retPrd);
            JObject ret = Return(me, retPrd);
            if ((string)ret["state"] == "FIL") return GstResponse.Fail("RET191112", "GSTR1 for " + retPrd + " is already filed");

            DateTime periodEnd = DateTime.ParseExact("01" + retPrd, "ddMMyyyy", CultureInfo.InvariantCulture).AddMonths(1).AddDays(-1);
            JObject data = (JObject)ret["data"] ?? new JObject { ["gstin"] = me, ["fp"] = retPrd };
            JArray errors = new JArray();
            foreach (JProperty sec in upload.Properties().ToList())
            {
                string docs = sec.Name == "b2b" ? "inv" : sec.Name == "cdnr" ? "nt" : sec.Name == "exp" ? "inv" : null;
                if (sec.Name == "gstin" || sec.Name == "fp") continue;
                if (docs == null || !(sec.Value is JArray))
                {
                    data[sec.Name] = sec.Value;
                    continue;
                }
                string party = sec.Name == "exp" ? "exp_typ" : "ctin";
                JArray saved = (JArray)data[sec.Name] ?? new JArray();
                foreach (JObject grp in sec.Value)
                {
                    foreach (JObject doc in (JArray)grp[docs] ?? new JArray())
                    {
                        string num = (string)(doc["inum"] ?? doc["nt_num"]);
                        string date = (string)(doc["idt"] ?? doc["nt_dt"]);
                        DateTime dt;
                        string err = null;
                        if (party == "ctin" && (!GstinPattern.IsMatch((string)grp["ctin"] ?? "") || (string)grp["ctin"] == me))
                            err = "Invalid recipient GSTIN " + (string)grp["ctin"];
                        else if (string.IsNullOrWhiteSpace(num) || num.Length > 16)
                            err = "Invalid document number " + num;
                        else if (!DateTime.TryParseExact(date, "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt) || dt > periodEnd)
                            err = "Document date " + date + " is not in or before the return period";
                        if (err != null)
                        {
                            errors.Add(new JObject { ["section"] = sec.Name.ToUpper(), [party] = grp[party], ["num"] = num, ["date"] = date, ["error_cd"] = "RET191113", ["error_msg"] = err });
                            continue;
                        }
                        JObject into = saved.OfType<JObject>().FirstOrDefault(g => (string)g[party] == (string)grp[party]);
                        if (into == null)
                        {
                            into = (JObject)grp.DeepClone();
                            into[docs] = new JArray();
                            saved.Add(into);
                        }
                        JArray list = (JArray)into[docs];
                        JToken old = list.FirstOrDefault(d => (string)(d["inum"] ?? d["nt_num"]) == num);
                        if (old != null) old.Remove();
                        list.Add(doc);
                    }
                }
                data[sec.Name] = saved;
            }
            ret["data"] = data;
            JArray uploads = (JArray)ret["uploads"];
            string refId = Portal.NewId("R1");
            uploads.Add(new JObject
            {
                ["num"] = uploads.Count + 1, ["date"] = DateTime.Now.ToString("dd-MM-yyyy"), ["time"] = DateTime.Now.ToString("HH:mm:ss"),
                ["ref_id"] = refId, ["status"] = errors.Count == 0 ? "P" : "PE", ["errors"] = errors
            });
            ret["errorReport"] = null;
            if ((string)ret["state"] == "RTF") ret["state"] = "NF";
            Save(ret);
            return Json(new JObject { ["status"] = 1, ["data"] = new JObject { ["reference_id"] = refId } });
        }

        public GstResponse GetFormDetails(string retPrd)
        {
            GstResponse refused;
            string me = Me(out refused);
            if (me == null) return refused;
            JObject ret = Return(me, retPrd);
            if (ret["data"] == null || ret["data"].Type == JTokenType.Null)
                return Json(PortalError("RET11416", "No data saved for the return period " + retPrd));
            return Json(new JObject { ["status"] = 1, ["data"] = new JObject { ["gstin"] = me, ["ret_period"] = retPrd, ["state"] = ret["state"] } });
        }

        public GstResponse ResetGSTR1(string retPrd, string gstin)
        {
            GstResponse refused;
            string me = Me(out refused);
            if (me == null) return refused;
            if (gstin != me) return GstResponse.Fail("RET191110", "GSTIN " + gstin + " is not the GSTIN signed in " + me);
            JObject ret = Return(me, retPrd);
            if ((string)ret["state"] == "FIL") return Json(PortalError("RET191112", "GSTR1 for " + retPrd + " is already filed"));
            Save(EmptyReturn(me, retPrd));
            return Json(new JObject { ["status"] = 1, ["data"] = new JObject { ["reference_id"] = Portal.NewId("RS"), ["trans_id"] = Portal.NewId("TR") } });
        }

        private static JArray UploadErrors(JObject ret)
        {
            return new JArray(((JArray)ret["uploads"]).SelectMany(u => (JArray)u["errors"] ?? new JArray()));
        }

        /// <summary>
        /// flag "1" (or no report made yet) makes the error report of the uploads and answers its
        /// file number; flag "0" with a report already made answers the link of its file.
        /// </summary>
        public GstResponse GenerateErrorFile(string flag, string retPrd)
        {
            GstResponse refused;
            string me = Me(out refused);
            if (me == null) return refused;
            JObject ret = Return(me, retPrd);
            JArray errors = UploadErrors(ret);
            if (errors.Count == 0)
                return Json(PortalError("RET13506", "No error in the uploads of the return period " + retPrd));
            if (flag == "0" && ret["errorReport"] != null && ret["errorReport"].Type != JTokenType.Null)
                return Json(new JObject { ["status"] = 1, ["data"] = new JObject { ["status"] = 0,
                    ["url"] = new JArray("gt95portal://errors/" + me + "_" + retPrd + "_1.zip") } });
            ret["errorReport"] = new JObject { ["made"] = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss"), ["errors"] = errors };
            Save(ret);
            return Json(new JObject { ["status"] = 1, ["data"] = new JObject { ["status"] = 1, ["msg"] = "1" } });
        }

        public GstResponse DownloadGSTR1ErrorFile(string retPrd, string fileNo)
        {
            GstResponse refused;
            string me = Me(out refused);
            if (me == null) return refused;
            JObject ret = Return(me, retPrd);
            if (ret["errorReport"] == null || ret["errorReport"].Type == JTokenType.Null || fileNo != "1")
                return GstResponse.Fail("RET13507", "No error report file " + fileNo + " for the return period " + retPrd);
            JObject report = new JObject { ["gstin"] = me, ["fp"] = retPrd, ["error_report"] = ret["errorReport"]["errors"] };
            return new GstResponse { success = true, RawContent = Zip(me + "_" + retPrd + "_R1_error_" + fileNo + ".json", report.ToString()) };
        }

        internal static byte[] Zip(string name, string text)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                using (StreamWriter w = new StreamWriter(zip.CreateEntry(name).Open()))
                    w.Write(text);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// The documents of a section with their value and the amounts of their items.
        /// </summary>
        private static IEnumerable<JObject[]> Documents(string sec, JToken section)
        {
            if (section == null) yield break;
            if (sec == "hsn")
            {
                foreach (JObject row in (JArray)section["data"] ?? new JArray()) yield return new[] { row, row };
                yield break;
            }
            if (!(section is JArray)) yield break;
            foreach (JObject grp in section)
            {
                JArray docs = (JArray)(grp["inv"] ?? grp["nt"]);
                if (docs == null)
                {
                    yield return new[] { grp, grp };
                    continue;
                }
                foreach (JObject doc in docs)
                {
                    JArray itms = (JArray)doc["itms"] ?? new JArray();
                    yield return new[] { doc }.Concat(itms.Select(i => (JObject)(i["itm_det"] ?? i))).ToArray();
                }
            }
        }

        private static JObject Totals(string name, IEnumerable<JObject[]> docs)
        {
            List<JObject[]> list = docs.ToList();
            Func<string, decimal> sum = f => list.Sum(d => d.Skip(1).Sum(i => Portal.Dec(i[f])));
            return new JObject
            {
                ["sec_nm"] = name,
                ["chksum"] = Portal.Sha256(JsonConvert.SerializeObject(list.Select(d => d[0]))),
                ["ttl_rec"] = list.Count,
                ["ttl_val"] = list.Sum(d => Portal.Dec(d[0]["val"])),
                ["ttl_tax"] = sum("txval"),
                ["ttl_igst"] = sum("iamt"),
                ["ttl_cgst"] = sum("camt"),
                ["ttl_sgst"] = sum("samt"),
                ["ttl_cess"] = sum("csamt")
            };
        }

        /// <summary>The sub-section of the summary a B2B invoice counts in.</summary>
        private static string SubKey(JObject inv)
        {
            return (string)inv["inv_typ"] == "SEWP" || (string)inv["inv_typ"] == "SEWOP" ? "B2B_6B" : (string)inv["inv_typ"] == "DE" ? "B2B_6C" : (string)inv["rchrg"] == "Y" ? "B2B_4B" : "B2B_4A";
        }

        private static JObject Summary(JObject ret)
        {
            JObject data = (JObject)ret["data"] ?? new JObject();
            JArray secs = new JArray();
            foreach (JProperty sec in data.Properties().Where(p => p.Name != "gstin" && p.Name != "fp" && p.Name != "gt" && p.Name != "cur_gt"))
            {
                List<JObject[]> docs = Documents(sec.Name, sec.Value).ToList();
                JObject s = Totals(sec.Name.ToUpper(), docs);
                if (sec.Name == "b2b")
                    s["sub_sections"] = new JArray(docs.GroupBy(d => SubKey(d[0])).OrderBy(g => g.Key).Select(g => Totals(g.Key, g)));
                secs.Add(s);
            }
            return new JObject
            {
                ["gstin"] = ret["gstin"], ["ret_period"] = ret["fp"],
                ["chksum"] = Portal.Sha256(secs.ToString(Formatting.None)),
                ["isCptyLimitExceeded"] = false, ["newSumFlag"] = true, ["sec_sum"] = secs
            };
        }

        public GstResponse GetGSTR1Summary(string retPrd)
        {
            GstResponse refused;
            string me = Me(out refused);
            if (me == null) return refused;
            return Json(new JObject { ["status"] = 1, ["data"] = Summary(Return(me, retPrd)) });
        }

        /// <summary>
        /// The hash the EVC signs: SHA-256 of the summary given, with the summary itself in base64.
        /// </summary>
        public GstResponse GetGSTR1SummaryHash(string json)
        {
            GstResponse refused;
            string me = Me(out refused);
            if (me == null) return refused;
            if (string.IsNullOrWhiteSpace(json)) return GstResponse.Fail("RET11417", "Summary is empty");
            return Json(new JObject { ["data"] = new JObject { ["hash"] = Portal.Sha256(json), ["data"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(json)) } });
        }

        private static JArray Signatories(string gstin)
        {
            JObject tp = Portal.Taxpayer(gstin);
            return tp == null ? new JArray() : (JArray)tp["signatories"] ?? new JArray();
        }

        public GstResponse GetSignatory()
        {
            GstResponse refused;
            string me = Me(out refused);
            if (me == null) return refused;
            return Json(new JObject { ["status"] = 1, ["data"] = new JObject { ["signatories"] = new JArray(Signatories(me).Select(s =>
                new JObject { ["firstName"] = s["firstName"], ["lastName"] = s["lastName"], ["pan"] = s["pan"] })) } });
        }

        /// <summary>
        /// The signatory named by its PAN, or by a text that ends with " - " and the PAN.
        /// </summary>
        private static JToken Signatory(string gstin, string pan)
        {
            return Signatories(gstin).FirstOrDefault(s => (string)s["pan"] == pan || (pan ?? "").EndsWith(" - " + (string)s["pan"]));
        }

        public GstResponse EvcGenerate(string pan, string rtnTyp)
        {
            GstResponse refused;
            string me = Me(out refused);
            if (me == null) return refused;
            JToken sign = Signatory(me, pan);
            if (sign == null) return Json(PortalError("EVC1001", "No signatory with PAN " + pan));
            string otp = new Random().Next(100000, 1000000).ToString();
            DateTime until = DateTime.Now.AddMinutes(10);
            File.WriteAllText(Portal.FilePath("otp", (string)sign["pan"] + ".txt"), otp + Environment.NewLine + until.ToString("dd-MM-yyyy HH:mm:ss"));
            return Json(new JObject { ["status"] = 1, ["data"] = until.ToString("dd-MM-yyyy HH:mm:ss") });
        }

        /// <summary>
        /// Files the return: the OTP sent to the signatory, the hash of the summary sent with it,
        /// and that summary the one of the return as saved.
        /// </summary>
        public GstResponse EvcValidate(string payload)
        {
            GstResponse refused;
            string me = Me(out refused);
            if (me == null) return refused;
            JObject p = JObject.Parse(payload);
            JToken sign = Signatory(me, (string)p["sid"]);
            string otpFile = sign == null ? null : Portal.FilePath("otp", (string)sign["pan"] + ".txt");
            if (otpFile == null || !File.Exists(otpFile)) return Json(PortalError("EVC1002", "No OTP was sent to the signatory"));
            string[] otp = File.ReadAllLines(otpFile);
            if (otp[0] != (string)p["otp"] || DateTime.ParseExact(otp[1], "dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture) < DateTime.Now)
                return Json(PortalError("EVC1003", "Invalid or expired OTP"));
            string summary = Encoding.UTF8.GetString(Convert.FromBase64String((string)p["data"] ?? ""));
            if (Portal.Sha256(summary) != (string)p["hash"]) return Json(PortalError("RET11418", "Hash does not match the summary"));
            string fp = (string)p["fp"];
            JObject ret = Return(me, fp);
            if ((string)ret["state"] == "FIL") return Json(PortalError("RET191112", "GSTR1 for " + fp + " is already filed"));
            if ((string)JObject.Parse(summary)["smry"]["chksum"] != (string)Summary(ret)["chksum"])
                return Json(PortalError("RET11419", "The summary signed is not the summary of the saved return"));
            File.Delete(otpFile);
            string arn = "AA" + me.Substring(0, 2) + fp + Portal.NewId("").Substring(0, 7);
            ret["state"] = "FIL";
            ret["filing"] = new JObject { ["reference_id"] = arn, ["trans_id"] = Portal.NewId("TR"), ["dof"] = DateTime.Now.ToString("dd/MM/yyyy"), ["rtn_typ"] = p["rtn_typ"] };
            Save(ret);
            return Json(new JObject { ["status"] = 1, ["data"] = new JObject { ["reference_id"] = arn, ["trans_id"] = ret["filing"]["trans_id"] } });
        }

        /// <summary>
        /// Proceed to file: the saved return is frozen for its summary (state RTF).
        /// </summary>
        public GstResponse FileGSTR1(string retPrd, string gstin, string rtnTyp)
        {
            GstResponse refused;
            string me = Me(out refused);
            if (me == null) return refused;
            if (gstin != me) return GstResponse.Fail("RET191110", "GSTIN " + gstin + " is not the GSTIN signed in " + me);
            JObject ret = Return(me, retPrd);
            if ((string)ret["state"] == "FIL")
                return Json(new JObject { ["status_cd"] = "0", ["message"] = "GSTR1 for " + retPrd + " is already filed", ["error_cd"] = "RET191112" });
            if (ret["data"] == null || ret["data"].Type == JTokenType.Null)
                return Json(new JObject { ["status_cd"] = "0", ["message"] = "No data saved for the return period " + retPrd, ["error_cd"] = "RET11416" });
            ret["state"] = "RTF";
            ret["proceed"] = new JObject { ["reference_id"] = Portal.NewId("PF"), ["trans_id"] = Portal.NewId("TR"), ["rtn_typ"] = rtnTyp };
            Save(ret);
            return Json(new JObject { ["status"] = 1, ["data"] = new JObject { ["reference_id"] = ret["proceed"]["reference_id"], ["trans_id"] = ret["proceed"]["trans_id"] } });
        }

        /// <summary>
        /// The e-invoices issued by the GSTIN signed in with a date in the period, as GSTR-1
        /// auto-drafted data.
        /// </summary>
        public GstResponse DownloadeInvData(string retPrd)
        {
            GstResponse refused;
            string me = Me(out refused);
            if (me == null) return refused;
            List<JObject> einvs = Portal.All("einv").Where(e => (string)e["invoice"]["SellerDtls"]["Gstin"] == me
                && Portal.PeriodOf((string)e["invoice"]["DocDtls"]["Dt"]) == retPrd && (string)e["Status"] == "ACT").ToList();
            JArray b2b = new JArray(), cdnr = new JArray(), exp = new JArray();
            Dictionary<string, JObject> hsn = new Dictionary<string, JObject>();
            foreach (JObject e in einvs)
            {
                JObject inv = (JObject)e["invoice"];
                string typ = (string)inv["DocDtls"]["Typ"], sup = (string)inv["TranDtls"]["SupTyp"] ?? "B2B";
                string ctin = (string)inv["BuyerDtls"]["Gstin"];
                JArray itms = new JArray(((JArray)inv["ItemList"]).Select((it, i) => new JObject
                {
                    ["num"] = i + 1,
                    ["itm_det"] = new JObject { ["rt"] = Portal.Dec(it["GstRt"]), ["txval"] = Portal.Dec(it["AssAmt"]), ["iamt"] = Portal.Dec(it["IgstAmt"]),
                        ["camt"] = Portal.Dec(it["CgstAmt"]), ["samt"] = Portal.Dec(it["SgstAmt"]), ["csamt"] = Portal.Dec(it["CesAmt"]) }
                }));
                JObject doc = new JObject
                {
                    ["chksum"] = Portal.Sha256(inv.ToString(Formatting.None)), ["val"] = Portal.Dec(inv["ValDtls"]["TotInvVal"]),
                    ["pos"] = inv["BuyerDtls"]["Pos"], ["rchrg"] = (string)inv["TranDtls"]["RegRev"] ?? "N", ["irn"] = e["Irn"],
                    ["irngendate"] = DateTime.ParseExact((string)e["AckDt"], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture).ToString("dd-MM-yyyy"), ["einvstatus"] = "GEN",
                    ["autodft"] = "Y", ["autodftdt"] = DateTime.Now.ToString("dd-MM-yyyy"), ["srctyp"] = "e-Invoice"
                };
                if (sup.StartsWith("EXP"))
                {
                    doc["inum"] = inv["DocDtls"]["No"]; doc["idt"] = ((string)inv["DocDtls"]["Dt"]).Replace('/', '-');
                    doc["itm_det"] = new JArray(itms.Select(i => i["itm_det"]));
                    exp.Add(new JObject { ["exp_typ"] = sup == "EXPWP" ? "WPAY" : "WOPAY", ["inv"] = new JArray(doc) });
                }
                else if (typ == "CRN" || typ == "DBN")
                {
                    doc["ntty"] = typ == "CRN" ? "C" : "D"; doc["nt_num"] = inv["DocDtls"]["No"]; doc["nt_dt"] = ((string)inv["DocDtls"]["Dt"]).Replace('/', '-');
                    doc["inv_typ"] = "R"; doc["itms"] = itms;
                    cdnr.Add(new JObject { ["ctin"] = ctin, ["trdname"] = inv["BuyerDtls"]["LglNm"], ["nt"] = new JArray(doc) });
                }
                else
                {
                    doc["inum"] = inv["DocDtls"]["No"]; doc["idt"] = ((string)inv["DocDtls"]["Dt"]).Replace('/', '-'); doc["itms"] = itms;
                    b2b.Add(new JObject { ["ctin"] = ctin, ["trdname"] = inv["BuyerDtls"]["LglNm"], ["inv"] = new JArray(doc) });
                }
                foreach (JToken it in (JArray)inv["ItemList"])
                {
                    string key = (string)it["HsnCd"] + "|" + (string)it["GstRt"];
                    JObject h;
                    if (!hsn.TryGetValue(key, out h))
                        hsn[key] = h = new JObject { ["num"] = hsn.Count + 1, ["hsn_sc"] = it["HsnCd"], ["desc"] = it["PrdDesc"], ["uqc"] = it["Unit"], ["rt"] = Portal.Dec(it["GstRt"]),
                            ["qty"] = 0m, ["txval"] = 0m, ["iamt"] = 0m, ["camt"] = 0m, ["samt"] = 0m, ["csamt"] = 0m };
                    foreach (var f in new[] { new[] { "qty", "Qty" }, new[] { "txval", "AssAmt" }, new[] { "iamt", "IgstAmt" }, new[] { "camt", "CgstAmt" }, new[] { "samt", "SgstAmt" }, new[] { "csamt", "CesAmt" } })
                        h[f[0]] = Portal.Dec(h[f[0]]) + Portal.Dec(it[f[1]]);
                }
            }
            return Json(new JObject
            {
                ["status"] = 1,
                ["data"] = new JObject { ["gstin"] = me, ["fp"] = retPrd, ["b2b"] = b2b, ["cdnr"] = cdnr, ["exp"] = exp, ["hsn"] = new JArray(hsn.Values) }
            });
        }

        #endregion

        #region IMS

        /// <summary>
        /// The invoices and notes the suppliers' GSTR-1 holds for the recipient, with their
        /// section (B2B, CN, DN), supplier, period and the recipient's action (N, A, R, P), from
        /// its IMS record (read when not given).
        /// </summary>
        private static List<JObject> Inward(string gstin, JObject ims = null)
        {
            ims = ims ?? Portal.Read("ims", gstin + ".json") ?? new JObject();
            JObject actions = (JObject)ims["actions"] ?? new JObject();
            List<JObject> list = new List<JObject>();
            foreach (JObject ret in Portal.Gstr1Returns())
            {
                JObject tp = Portal.Taxpayer((string)ret["gstin"]);
                foreach (string sec in new[] { "b2b", "cdnr" })
                    foreach (JObject grp in ((JArray)ret["data"][sec] ?? new JArray()).Where(g => (string)g["ctin"] == gstin))
                        foreach (JObject doc in (JArray)grp[sec == "b2b" ? "inv" : "nt"])
                        {
                            string section = sec == "b2b" ? "B2B" : (string)doc["ntty"] == "D" ? "DN" : "CN";
                            string num = (string)(doc["inum"] ?? doc["nt_num"]);
                            string key = section + "|" + (string)ret["gstin"] + "|" + num;
                            JArray itms = (JArray)doc["itms"] ?? new JArray();
                            Func<string, decimal> sum = f => itms.Sum(i => Portal.Dec(i["itm_det"][f]));
                            list.Add(new JObject
                            {
                                ["section"] = section, ["key"] = key, ["stin"] = ret["gstin"], ["tradenm"] = tp == null ? "" : tp["tradeNam"],
                                ["ispendactblocked"] = "N", ["rtnprd"] = ret["fp"], ["srcform"] = "R1",
                                [section == "B2B" ? "inum" : "nt_num"] = num, [section == "B2B" ? "idt" : "nt_dt"] = doc["idt"] ?? doc["nt_dt"],
                                ["inv_typ"] = doc["inv_typ"], ["pos"] = doc["pos"], ["srcfilstatus"] = (string)ret["state"] == "FIL" ? "Filed" : "Not Filed",
                                ["val"] = Portal.Dec(doc["val"]), ["txval"] = sum("txval"), ["iamt"] = sum("iamt"), ["camt"] = sum("camt"), ["samt"] = sum("samt"),
                                ["cess"] = sum("csamt"), ["action"] = (string)actions[key] ?? "N", ["hash"] = Portal.Sha256(key + doc.ToString(Formatting.None)),
                                ["supfildt"] = (string)ret["state"] == "FIL" ? ((string)ret["filing"]["dof"]).Replace('/', '-') : "",
                                ["items"] = new JArray(itms.Select(i => i["itm_det"]).Select(d => new JObject { ["rt"] = d["rt"], ["txval"] = Portal.Dec(d["txval"]),
                                    ["igst"] = Portal.Dec(d["iamt"]), ["cgst"] = Portal.Dec(d["camt"]), ["sgst"] = Portal.Dec(d["samt"]), ["cess"] = Portal.Dec(d["csamt"]) }))
                            });
                        }
            }
            return list;
        }

        public GstResponse GetActionCount(string group)
        {
            GstResponse refused;
            string me = Me(out refused);
            if (me == null) return refused;
            List<JObject> inward = Inward(me);
            JObject tp = Portal.Taxpayer(me);
            Func<string, JObject> counts = s => new JObject
            {
                ["noaction"] = inward.Count(i => (string)i["section"] == s && (string)i["action"] == "N"),
                ["reject"] = inward.Count(i => (string)i["section"] == s && (string)i["action"] == "R"),
                ["pending"] = inward.Count(i => (string)i["section"] == s && (string)i["action"] == "P"),
                ["accept"] = inward.Count(i => (string)i["section"] == s && (string)i["action"] == "A")
            };
            return Json(new JObject
            {
                ["status"] = 1,
                ["data"] = new JObject
                {
                    ["tradenm"] = tp == null ? "" : tp["tradeNam"], ["legalnm"] = tp == null ? "" : tp["lgnm"], ["gstin"] = me,
                    ["all_oth"] = new JObject { ["ttl_cnt"] = inward.Count, ["b2b"] = counts("B2B"), ["b2bcn"] = counts("CN"), ["b2bdn"] = counts("DN") }
                }
            });
        }

        public GstResponse GetInvoices(string gstin, string section)
        {
            GstResponse refused;
            string me = Me(out refused);
            if (me == null) return refused;
            if (gstin != me) return GstResponse.Fail("RET191110", "GSTIN " + gstin + " is not the GSTIN signed in " + me);
            JArray rows = new JArray(Inward(me).Where(i => (string)i["section"] == section).Select(i =>
            {
                JObject r = (JObject)i.DeepClone();
                r.Remove("section"); r.Remove("key"); r.Remove("supfildt"); r.Remove("items");
                return r;
            }));
            string name = section == "B2B" ? "b2b" : section == "CN" ? "b2bcn" : section == "DN" ? "b2bdn" : section.ToLower();
            return Json(new JObject { ["status"] = 1, ["data"] = new JObject { [name] = rows } });
        }

        private GstResponse Act(string payload, bool reset)
        {
            GstResponse refused;
            string me = Me(out refused);
            if (me == null) return refused;
            JObject p = JObject.Parse(payload);
            if ((string)p["rtin"] != me) return GstResponse.Fail("RET191110", "GSTIN " + (string)p["rtin"] + " is not the GSTIN signed in " + me);
            JObject ims = Portal.Read("ims", me + ".json") ?? new JObject { ["actions"] = new JObject(), ["requests"] = new JObject() };
            List<JObject> inward = Inward(me, ims);
            int proc = 0, err = 0;
            JArray errors = new JArray();
            foreach (var sec in new[] { new[] { "b2b", "B2B" }, new[] { "b2bcn", "CN" }, new[] { "b2bdn", "DN" } })
                foreach (JObject row in (JArray)(p["invdata"] ?? new JObject())[sec[0]] ?? new JArray())
                {
                    string key = sec[1] + "|" + (string)row["stin"] + "|" + (string)(row["inum"] ?? row["nt_num"]);
                    JObject inv = inward.FirstOrDefault(i => (string)i["key"] == key);
                    string action = reset ? "N" : (string)row["action"];
                    if (inv == null || !new[] { "N", "A", "R", "P" }.Contains(action))
                    {
                        err++;
                        errors.Add(new JObject { ["key"] = key, ["error"] = inv == null ? "Document not found" : "Invalid action " + action });
                        continue;
                    }
                    ims["actions"][key] = action;
                    proc++;
                }
            string refId = Portal.NewId("IMS");
            ims["requests"][refId] = new JObject { ["status_cd"] = err == 0 ? "P" : proc == 0 ? "ER" : "PE", ["proc_cnt"] = proc, ["err_cnt"] = err, ["errors"] = errors };
            Portal.Write("ims", me + ".json", ims);
            return Json(new JObject { ["status"] = 1, ["data"] = new JObject { ["reference_id"] = refId } });
        }

        public GstResponse SaveAction(string payload)
        {
            return Act(payload, false);
        }

        public GstResponse ResetIMS(string payload)
        {
            return Act(payload, true);
        }

        public GstResponse GetSavedActionStatus(string gstin, string refId)
        {
            GstResponse refused;
            string me = Me(out refused);
            if (me == null) return refused;
            JObject ims = Portal.Read("ims", gstin + ".json");
            JToken req = ims == null || gstin != me ? null : ims["requests"][refId];
            if (req == null) return Json(PortalError("RET13510", "No request with reference " + refId));
            return Json(new JObject { ["status"] = 1, ["data"] = new JObject { ["status_cd"] = req["status_cd"], ["proc_cnt"] = req["proc_cnt"], ["err_cnt"] = req["err_cnt"] } });
        }

        /// <summary>
        /// The ITC period is the latest period the suppliers' returns hold for the recipient (the
        /// month before this one when none); flag Y once its GSTR-2B is generated.
        /// </summary>
        public GstResponse Get2BGenStatus(string gstin)
        {
            GstResponse refused;
            string me = Me(out refused);
            if (me == null) return refused;
            string prd = Inward(gstin).Select(i => (string)i["rtnprd"]).OrderBy(p => p.Substring(2) + p.Substring(0, 2)).LastOrDefault()
                ?? DateTime.Today.AddMonths(-1).ToString("MMyyyy");
            bool made = File.Exists(Portal.FilePath("gstr2b", gstin + "_" + prd + ".json"));
            return Json(new JObject { ["status"] = 1, ["data"] = new JObject { ["flag"] = made ? "Y" : "N", ["itc_prd"] = prd } });
        }

        /// <summary>
        /// GSTR-2B of a period: the invoices and notes of the suppliers' GSTR-1 of that period,
        /// filed, that are accepted or left without action; rejected and pending ones stay out.
        /// </summary>
        private static JObject Make2B(string gstin, string prd)
        {
            List<JObject> docs = Inward(gstin).Where(i => (string)i["rtnprd"] == prd && (string)i["srcfilstatus"] == "Filed"
                && ((string)i["action"] == "A" || (string)i["action"] == "N")).ToList();
            Func<JObject, JObject> doc = i => new JObject
            {
                ["val"] = i["val"], ["pos"] = i["pos"], ["rev"] = "N", ["itcavl"] = "Y", ["rsn"] = "", ["diffprcnt"] = 1, ["srctyp"] = "",
                ["txval"] = i["txval"], ["igst"] = i["iamt"], ["cgst"] = i["camt"], ["sgst"] = i["samt"], ["cess"] = i["cess"], ["imsStatus"] = i["action"], ["items"] = i["items"]
            };
            JArray b2b = new JArray(docs.Where(i => (string)i["section"] == "B2B").GroupBy(i => (string)i["stin"]).Select(g => new JObject
            {
                ["ctin"] = g.Key, ["trdnm"] = g.First()["tradenm"], ["supfildt"] = g.First()["supfildt"], ["supprd"] = prd,
                ["inv"] = new JArray(g.Select(i => { JObject d = doc(i); d["inum"] = i["inum"]; d["typ"] = i["inv_typ"]; d["dt"] = i["idt"]; return d; }))
            }));
            JArray cdnr = new JArray(docs.Where(i => (string)i["section"] != "B2B").GroupBy(i => (string)i["stin"]).Select(g => new JObject
            {
                ["ctin"] = g.Key, ["trdnm"] = g.First()["tradenm"], ["supfildt"] = g.First()["supfildt"], ["supprd"] = prd,
                ["nt"] = new JArray(g.Select(i => { JObject d = doc(i); d["ntnum"] = i["nt_num"]; d["typ"] = (string)i["section"] == "CN" ? "C" : "D"; d["suptyp"] = "R"; d["dt"] = i["nt_dt"]; return d; }))
            }));
            return new JObject
            {
                ["chksum"] = Portal.Sha256(b2b.ToString() + cdnr),
                ["data"] = new JObject { ["gstin"] = gstin, ["rtnprd"] = prd, ["version"] = "1.0", ["gendt"] = DateTime.Now.ToString("dd-MM-yyyy"),
                    ["docdata"] = new JObject { ["b2b"] = b2b, ["cdnr"] = cdnr } }
            };
        }

        public GstResponse Generate2B(string gstin, string prd)
        {
            GstResponse refused;
            string me = Me(out refused);
            if (me == null) return refused;
            if (gstin != me) return GstResponse.Fail("RET191110", "GSTIN " + gstin + " is not the GSTIN signed in " + me);
            Portal.Write("gstr2b", gstin + "_" + prd + ".json", Make2B(gstin, prd));
            return Json(new JObject { ["status"] = 1, ["data"] = new JObject { ["reference_id"] = Portal.NewId("2B") } });
        }

        #endregion

        #region GSTR-2A and GSTR-2B

        public GstResponse GSTR2BJSON(string retPrd)
        {
            GstResponse refused;
            string me = Me(out refused);
            if (me == null) return refused;
            JObject made = Portal.Read("gstr2b", me + "_" + retPrd + ".json") ?? Make2B(me, retPrd);
            return GstResponse.Ok(made.ToString());
        }

        /// <summary>
        /// GSTR-2A of a period: what the suppliers' GSTR-1 of that period holds for the recipient.
        /// </summary>
        private static JObject Make2A(string gstin, string retPrd)
        {
            JArray b2b = new JArray(), cdn = new JArray();
            foreach (JObject ret in Portal.Gstr1Returns().Where(r => (string)r["fp"] == retPrd))
            {
                string cfs = (string)ret["state"] == "FIL" ? "Y" : "N";
                foreach (JObject grp in ((JArray)ret["data"]["b2b"] ?? new JArray()).Where(g => (string)g["ctin"] == gstin))
                    b2b.Add(new JObject { ["ctin"] = ret["gstin"], ["cfs"] = cfs, ["inv"] = new JArray(((JArray)grp["inv"]).Select(i => { JObject d = (JObject)i.DeepClone(); d["chksum"] = Portal.Sha256(i.ToString()); return d; })) });
                foreach (JObject grp in ((JArray)ret["data"]["cdnr"] ?? new JArray()).Where(g => (string)g["ctin"] == gstin))
                    cdn.Add(new JObject { ["ctin"] = ret["gstin"], ["cfs"] = cfs, ["nt"] = new JArray(((JArray)grp["nt"]).Select(i => { JObject d = (JObject)i.DeepClone(); d["chksum"] = Portal.Sha256(i.ToString()); return d; })) });
            }
            if (b2b.Count == 0 && cdn.Count == 0) return null;
            return new JObject { ["gstin"] = gstin, ["fp"] = retPrd, ["b2b"] = b2b, ["cdn"] = cdn };
        }

        public GstResponse GSTR2AJSON(string retPrd)
        {
            GstResponse refused;
            string me = Me(out refused);
            if (me == null) return refused;
            JObject g2a = Make2A(me, retPrd);
            if (g2a == null) return GstResponse.Fail("E0002", "No records found for the return period " + retPrd);
            return new GstResponse { success = true, RawContent = Zip(me + "_" + retPrd + "_R2A.json", g2a.ToString()) };
        }

        public GstResponse GSTR2AEXCEL(string retPrd)
        {
            GstResponse refused;
            string me = Me(out refused);
            if (me == null) return refused;
            JObject g2a = Make2A(me, retPrd);
            if (g2a == null) return GstResponse.Fail("E0002", "No records found for the return period " + retPrd);
            using (ExcelPackage xl = new ExcelPackage())
            {
                ExcelWorksheet ws = xl.Workbook.Worksheets.Add("B2B");
                string[] head = { "GSTIN of supplier", "Invoice number", "Invoice Date", "Invoice Value", "Place of supply", "Reverse Charge", "Rate", "Taxable Value", "Integrated Tax", "Central Tax", "State/UT tax", "Cess", "GSTR-1 filing status" };
                for (int c = 0; c < head.Length; c++) ws.Cells[1, c + 1].Value = head[c];
                int r = 2;
                foreach (JObject grp in g2a["b2b"])
                    foreach (JObject inv in grp["inv"])
                        foreach (JObject it in (JArray)inv["itms"] ?? new JArray())
                        {
                            JToken d = it["itm_det"];
                            object[] row = { (string)grp["ctin"], (string)inv["inum"], (string)inv["idt"], Portal.Dec(inv["val"]), (string)inv["pos"], (string)inv["rchrg"], Portal.Dec(d["rt"]),
                                Portal.Dec(d["txval"]), Portal.Dec(d["iamt"]), Portal.Dec(d["camt"]), Portal.Dec(d["samt"]), Portal.Dec(d["csamt"]), (string)grp["cfs"] };
                            for (int c = 0; c < row.Length; c++) ws.Cells[r, c + 1].Value = row[c];
                            r++;
                        }
                return new GstResponse { success = true, RawContent = xl.GetAsByteArray() };
            }
        }

        #endregion

        #region Taxpayer details

        private static JObject Registration(JObject tp)
        {
            JObject reg = new JObject();
            foreach (string f in new[] { "gstin", "sts", "lgnm", "tradeNam", "rgdt", "cxdt", "dty", "stj", "ctj", "nba", "ctb" })
                reg[f] = tp[f];
            return reg;
        }

        private static JObject Places(JObject tp)
        {
            return new JObject { ["pradr"] = tp["pradr"], ["adadr"] = tp["adadr"] ?? new JArray() };
        }

        private GstResponse Details(string gstin, bool signIn, Func<JObject, JObject> part)
        {
            GstResponse refused;
            if (signIn && Me(out refused) == null) return refused;
            JObject tp = Portal.Taxpayer((gstin ?? "").Trim().ToUpper());
            if (tp == null) return GstResponse.Fail("SWEB_9035", "No records found for GSTIN " + gstin);
            return GstResponse.Ok(part(tp).ToString());
        }

        public GstResponse TPDETAILS(string gstin)
        {
            return Details(gstin, true, Registration);
        }

        public GstResponse TPDETAILS_BUSPLACE(string gstin)
        {
            return Details(gstin, true, Places);
        }

        public GstResponse TPDETAILSDIRECT(string gstin, string type)
        {
            return Details(gstin, false, tp => { JObject all = Registration(tp); all.Merge(Places(tp)); return all; });
        }

        /// <summary>
        /// The returns the portal holds as filed for the GSTIN, one list per financial year (from
        /// fyStart when given).
        /// </summary>
        private GstResponse ReturnDetails(string gstin, bool signIn, string fyStart)
        {
            GstResponse refused;
            if (signIn && Me(out refused) == null) return refused;
            var filed = Portal.All("returns").Where(r => (string)r["gstin"] == gstin && (string)r["state"] == "FIL").Select(r =>
            {
                DateTime p = DateTime.ParseExact("01" + (string)r["fp"], "ddMMyyyy", CultureInfo.InvariantCulture);
                int fy = p.Month >= 4 ? p.Year : p.Year - 1;
                return new { fy, row = new JObject { ["fy"] = fy + "-" + (fy + 1), ["taxp"] = p.ToString("MMMM", CultureInfo.InvariantCulture),
                    ["rtntype"] = "GSTR1", ["status"] = "Filed", ["dof"] = r["filing"]["dof"] } };
            }).Where(f => string.IsNullOrEmpty(fyStart) || f.fy.ToString() == fyStart).ToList();
            if (filed.Count == 0) return GstResponse.Fail("SWEB_9035", "No return filed by GSTIN " + gstin);
            return Json(new JObject { ["filingStatus"] = new JArray(filed.GroupBy(f => f.fy).OrderByDescending(g => g.Key).Select(g => new JArray(g.Select(f => f.row)))) });
        }

        public GstResponse TPRETDETAILS(string gstin)
        {
            return ReturnDetails(gstin, true, null);
        }

        public GstResponse TPRETDETAILSDIRECT(string gstin, string fyStart)
        {
            return ReturnDetails(gstin, false, fyStart);
        }

        #endregion
    }
}
