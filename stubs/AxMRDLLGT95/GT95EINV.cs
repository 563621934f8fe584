// Stands in for AxMRDLLGT95.GT95EINV, the e-invoice portal client: it registers invoices (IRN,
// acknowledgement, QR text, and the e-way bill when the invoice asks for one), cancels them,
// lists them and gives the distance between two pin codes. Kept in GT95PORTAL\einv (see Portal.cs).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AxMRDLLGT95
{
    public class GT95EINV
    {
        private const string AckFormat = "yyyy-MM-dd HH:mm:ss";
        private string companyPath;

        public void SetCompanyPath(string path)
        {
            companyPath = path;
        }

        public void LogOut()
        {
        }

        private static string B64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        /// <summary>An e-way bill's date as the e-invoice portal sends it, in the format of AckDt.</summary>
        private static string EinvDate(JToken ewbDate)
        {
            return DateTime.ParseExact((string)ewbDate, GT95EWB.DateFormat, CultureInfo.InvariantCulture).ToString(AckFormat);
        }

        /// <summary>
        /// The IRN is the SHA-256 of the seller's GSTIN, the financial year, the document type and
        /// number, so one document gets one IRN.
        /// </summary>
        private static JObject Register(string me, JObject inv)
        {
            string gstin = (string)inv["SellerDtls"]?["Gstin"], typ = (string)inv["DocDtls"]?["Typ"], no = (string)inv["DocDtls"]?["No"];
            DateTime dt;
            if (gstin != me) throw new InvalidOperationException("2163: Seller GSTIN " + gstin + " is not the GSTIN signed in " + me);
            if (string.IsNullOrWhiteSpace(no) || no.Length > 16) throw new InvalidOperationException("2174: Invalid document number " + no);
            if (!DateTime.TryParseExact((string)inv["DocDtls"]["Dt"], "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt) || dt > DateTime.Today)
                throw new InvalidOperationException("2176: Invalid document date " + (string)inv["DocDtls"]["Dt"]);
            int fy = dt.Month >= 4 ? dt.Year : dt.Year - 1;
            string irn = Portal.Sha256(gstin + fy + "-" + (fy + 1) + typ + no.ToUpper());
            JObject old = Portal.Read("einv", irn + ".json");
            if (old != null) throw new InvalidOperationException("2150: Duplicate IRN " + irn + " for document " + no);

            long ack = Portal.All("einv").Select(e => (long)e["AckNo"]).DefaultIfEmpty(112410000000000L).Max() + 1;
            DateTime now = DateTime.Now;
            JObject qr = new JObject
            {
                ["SellerGstin"] = gstin, ["BuyerGstin"] = inv["BuyerDtls"]?["Gstin"], ["DocNo"] = no, ["DocTyp"] = typ, ["DocDt"] = inv["DocDtls"]["Dt"],
                ["TotInvVal"] = inv["ValDtls"]?["TotInvVal"], ["ItemCnt"] = ((JArray)inv["ItemList"] ?? new JArray()).Count,
                ["MainHsnCode"] = inv["ItemList"]?[0]?["HsnCd"], ["Irn"] = irn, ["IrnDt"] = now.ToString(AckFormat)
            };
            JObject rec = new JObject
            {
                ["AckNo"] = ack, ["AckDt"] = now.ToString(AckFormat), ["Irn"] = irn,
                ["SignedInvoice"] = B64("{\"alg\":\"none\"}") + "." + B64(inv.ToString(Formatting.None)) + ".",
                ["SignedQRCode"] = B64("{\"alg\":\"none\"}") + "." + B64(new JObject { ["data"] = qr.ToString(Formatting.None) }.ToString(Formatting.None)) + ".",
                ["Status"] = "ACT", ["EwbNo"] = null, ["EwbDt"] = null, ["EwbValidTill"] = null,
                ["DocDtls"] = inv["DocDtls"], ["invoice"] = inv
            };
            if (inv["EwbDtls"] != null && inv["EwbDtls"].Type == JTokenType.Object)
            {
                JObject ewb = GT95EWB.Issue(me, no, (string)inv["DocDtls"]["Dt"], Portal.Dec(inv["EwbDtls"]["Distance"]), inv["EwbDtls"]);
                rec["EwbNo"] = ewb["ewbNo"];
                rec["EwbDt"] = EinvDate(ewb["ewbDate"]);
                rec["EwbValidTill"] = EinvDate(ewb["validUpto"]);
            }
            Portal.Write("einv", irn + ".json", rec);
            return rec;
        }

        /// <summary>
        /// The file holds one invoice or a list of them; the reply is a zip of one JSON per
        /// invoice (the acknowledgement, or its errors) and a table of them.
        /// </summary>
        public GstResponse GENEINV(string jsonPath)
        {
            GstResponse refused;
            string me = Portal.SignIn(companyPath, "1005", "e-invoice portal", out refused);
            if (me == null) return refused;
            JToken file = JToken.Parse(File.ReadAllText(jsonPath));
            JArray invoices = file as JArray ?? new JArray(file);
            DataTable table = new DataTable();
            foreach (string c in new[] { "Doc No", "Doc Date", "IRN", "Ack No", "Ack Date", "EWB No", "Status", "Error" }) table.Columns.Add(c);
            int done = 0;
            using (MemoryStream ms = new MemoryStream())
            {
                using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                {
                    foreach (JObject inv in invoices)
                    {
                        string no = (string)inv["DocDtls"]?["No"], dt = (string)inv["DocDtls"]?["Dt"];
                        JObject reply;
                        try
                        {
                            JObject rec = Register(me, inv);
                            reply = (JObject)rec.DeepClone();
                            reply.Remove("invoice");
                            table.Rows.Add(no, dt, (string)rec["Irn"], (string)rec["AckNo"], (string)rec["AckDt"], (string)rec["EwbNo"], "ACT", "");
                            done++;
                        }
                        catch (InvalidOperationException ex)
                        {
                            string[] err = ex.Message.Split(new[] { ": " }, 2, StringSplitOptions.None);
                            reply = new JObject { ["DocDtls"] = inv["DocDtls"], ["ErrorDetails"] = new JArray(new JObject { ["ErrorCode"] = err[0], ["ErrorMessage"] = err[1] }) };
                            table.Rows.Add(no, dt, "", "", "", "", "ERR", ex.Message);
                        }
                        using (StreamWriter w = new StreamWriter(zip.CreateEntry((no ?? "invoice").Replace('/', '_') + ".json").Open()))
                            w.Write(reply.ToString());
                    }
                }
                GstResponse resp = new GstResponse { success = done > 0, TableContent = table, RawContent = ms.ToArray() };
                if (done == 0) resp.ErrorMessage = string.Join(Environment.NewLine, table.Rows.Cast<DataRow>().Select(r => (string)r["Error"]));
                return resp;
            }
        }

        /// <summary>
        /// Only an active e-invoice of the GSTIN signed in, within 24 hours of its acknowledgement.
        /// </summary>
        public GstResponse CANEINV(string irn, int reasonCode, string remarks)
        {
            GstResponse refused;
            string me = Portal.SignIn(companyPath, "1005", "e-invoice portal", out refused);
            if (me == null) return refused;
            JObject rec = Portal.Read("einv", (irn ?? "").Trim() + ".json");
            if (rec == null || (string)rec["invoice"]["SellerDtls"]["Gstin"] != me) return GstResponse.Fail("2148", "No e-invoice with IRN " + irn);
            if ((string)rec["Status"] != "ACT") return GstResponse.Fail("9999", "E-invoice " + irn + " is already cancelled");
            if (reasonCode < 1 || reasonCode > 4) return GstResponse.Fail("2271", "Invalid cancellation reason " + reasonCode);
            if (DateTime.ParseExact((string)rec["AckDt"], AckFormat, CultureInfo.InvariantCulture).AddHours(24) < DateTime.Now)
                return GstResponse.Fail("2270", "E-invoice " + irn + " can be cancelled only within 24 hours");
            rec["Status"] = "CNL";
            rec["CancelDate"] = DateTime.Now.ToString(AckFormat);
            rec["CnlRsn"] = reasonCode;
            rec["CnlRem"] = remarks;
            Portal.Write("einv", irn.Trim() + ".json", rec);
            return new GstResponse { success = true, Content = new JObject { ["Irn"] = irn, ["CancelDate"] = rec["CancelDate"] }.ToString() };
        }

        /// <summary>
        /// The e-invoices the GSTIN issued, as a table (the portal's status page, with no window).
        /// </summary>
        public GstResponse SearchEinvStatus(string gstin)
        {
            DataTable table = new DataTable();
            foreach (string c in new[] { "Doc No", "Doc Date", "IRN", "Ack No", "Ack Date", "Status" }) table.Columns.Add(c);
            foreach (JObject rec in Portal.All("einv").Where(e => (string)e["invoice"]["SellerDtls"]["Gstin"] == gstin))
                table.Rows.Add((string)rec["DocDtls"]["No"], (string)rec["DocDtls"]["Dt"], (string)rec["Irn"], (string)rec["AckNo"], (string)rec["AckDt"], (string)rec["Status"]);
            return new GstResponse { success = true, TableContent = table };
        }

        /// <summary>
        /// Great-circle distance in km between the pin codes of GT95PORTAL\pincodes.json; 0 when
        /// either pin code is unknown.
        /// </summary>
        public int GetP2PDistance(int fromPin, int toPin)
        {
            JObject pins = Portal.Read("", "pincodes.json") ?? new JObject();
            JToken a = pins[fromPin.ToString()], b = pins[toPin.ToString()];
            if (a == null || b == null) return 0;
            Func<JToken, double> rad = t => (double)t * Math.PI / 180;
            double dLat = rad(b[0]) - rad(a[0]), dLon = rad(b[1]) - rad(a[1]);
            double h = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(rad(a[0])) * Math.Cos(rad(b[0])) * Math.Pow(Math.Sin(dLon / 2), 2);
            return (int)Math.Round(2 * 6371 * Math.Asin(Math.Sqrt(h)));
        }
    }
}
