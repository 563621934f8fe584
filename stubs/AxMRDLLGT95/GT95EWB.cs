// Stands in for AxMRDLLGT95.GT95EWB, the e-way bill portal client: it issues, cancels and shows
// e-way bills, kept in GT95PORTAL\ewb (see Portal.cs).
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AxMRDLLGT95
{
    public class GT95EWB
    {
        internal const string DateFormat = "dd/MM/yyyy hh:mm:ss tt";
        private string companyPath;

        public void SetCompanyPath(string path)
        {
            companyPath = path;
        }

        public void LogOut()
        {
        }

        /// <summary>
        /// A bill is valid to the end of the day after one day per 200 km (or part) of distance.
        /// </summary>
        internal static JObject Issue(string gstin, string docNo, string docDate, decimal distance, JToken bill)
        {
            if (Portal.All("ewb").Any(e => (string)e["gstin"] == gstin && (string)e["docNo"] == docNo && (string)e["status"] == "ACT"))
                throw new InvalidOperationException("604: An e-way bill is already generated for document " + docNo);
            if (distance <= 0 || distance > 4000)
                throw new InvalidOperationException("702: Invalid distance " + distance);
            long no = Portal.All("ewb").Select(e => (long)e["ewbNo"]).DefaultIfEmpty(141000000000L).Max() + 1;
            DateTime now = DateTime.Now;
            DateTime till = now.Date.AddDays((int)Math.Ceiling(distance / 200m)).AddHours(23).AddMinutes(59).AddSeconds(59);
            JObject ewb = new JObject
            {
                ["ewbNo"] = no, ["gstin"] = gstin, ["docNo"] = docNo, ["docDate"] = docDate,
                ["ewbDate"] = now.ToString(DateFormat, CultureInfo.InvariantCulture), ["validUpto"] = till.ToString(DateFormat, CultureInfo.InvariantCulture),
                ["status"] = "ACT", ["bill"] = bill
            };
            Portal.Write("ewb", no + ".json", ewb);
            return ewb;
        }

        public GstResponse GENEWB(string jsonPath)
        {
            GstResponse refused;
            string me = Portal.SignIn(companyPath, "238", "e-way bill portal", out refused);
            if (me == null) return refused;
            JObject model = JObject.Parse(File.ReadAllText(jsonPath));
            DataTable table = new DataTable();
            foreach (string c in new[] { "Doc No", "EWB No", "EWD Date", "Valid Till Date", "Error" }) table.Columns.Add(c);
            int issued = 0;
            foreach (JObject bill in (JArray)model["billLists"] ?? new JArray())
            {
                string docNo = (string)bill["docNo"];
                try
                {
                    string user = (string)bill["userGstin"] ?? (string)bill["fromGstin"];
                    if (user != me) throw new InvalidOperationException("210: GSTIN " + user + " is not the GSTIN signed in " + me);
                    if (string.IsNullOrWhiteSpace(docNo)) throw new InvalidOperationException("206: Document number is empty");
                    JObject ewb = Issue(me, docNo, (string)bill["docDate"], Portal.Dec(bill["transDistance"]), bill);
                    table.Rows.Add(docNo, (string)ewb["ewbNo"], (string)ewb["ewbDate"], (string)ewb["validUpto"], "");
                    issued++;
                }
                catch (InvalidOperationException ex)
                {
                    table.Rows.Add(docNo, "", "", "", ex.Message);
                }
            }
            GstResponse resp = new GstResponse { success = issued > 0, TableContent = table };
            if (issued == 0)
                resp.ErrorMessage = table.Rows.Count == 0 ? "No e-way bill in the file" : string.Join(Environment.NewLine, table.Rows.Cast<DataRow>().Select(r => (string)r["Error"]));
            return resp;
        }

        private JObject Bill(string ewbNo, out GstResponse refused)
        {
            string me = Portal.SignIn(companyPath, "238", "e-way bill portal", out refused);
            if (me == null) return null;
            JObject ewb = Portal.Read("ewb", (ewbNo ?? "").Trim() + ".json");
            if (ewb == null || (string)ewb["gstin"] != me)
                refused = GstResponse.Fail("325", "No e-way bill " + ewbNo + " of GSTIN " + me);
            return refused == null ? ewb : null;
        }

        /// <summary>
        /// Only a bill of the GSTIN signed in, still active, within 24 hours of its generation.
        /// </summary>
        public GstResponse CANEWB(string ewbNo, int cancelCode, string remarks)
        {
            GstResponse refused;
            JObject ewb = Bill(ewbNo, out refused);
            if (ewb == null) return refused;
            if ((string)ewb["status"] != "ACT") return GstResponse.Fail("312", "E-way bill " + ewbNo + " is already cancelled");
            if (cancelCode < 1 || cancelCode > 4) return GstResponse.Fail("313", "Invalid cancellation reason " + cancelCode);
            if (DateTime.ParseExact((string)ewb["ewbDate"], DateFormat, CultureInfo.InvariantCulture).AddHours(24) < DateTime.Now)
                return GstResponse.Fail("315", "E-way bill " + ewbNo + " can be cancelled only within 24 hours");
            ewb["status"] = "CNL";
            ewb["cancelDate"] = DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture);
            ewb["cancelRsnCode"] = cancelCode;
            ewb["cancelRmrk"] = remarks;
            Portal.Write("ewb", (string)ewb["ewbNo"] + ".json", ewb);
            return new GstResponse { success = true, Content = (string)ewb["cancelDate"] };
        }

        public GstResponse GETEWB(string ewbNo)
        {
            GstResponse refused;
            JObject ewb = Bill(ewbNo, out refused);
            if (ewb == null) return refused;
            DataTable table = new DataTable();
            foreach (string c in new[] { "E-Way Bill No:", "E-Way Bill Date:", "Valid Untill:", "Status:", "Document No:" }) table.Columns.Add(c);
            table.Rows.Add((string)ewb["ewbNo"], (string)ewb["ewbDate"], (string)ewb["validUpto"], (string)ewb["status"], (string)ewb["docNo"]);
            return new GstResponse { success = true, TableContent = table };
        }
    }
}
