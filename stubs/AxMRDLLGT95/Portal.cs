// Stands in for the GST portal that AxMRDLLGT95.dll signs in to (returns, IMS, e-way bills,
// e-invoices), with no portal window. What the portal keeps is a folder of JSON files,
// GT95PORTAL under the working directory:
//   taxpayers\<GSTIN>.json  registration of a taxpayer as the portal holds it (gstin, lgnm,
//                           tradeNam, sts, rgdt, dty, stj, ctj, nba, ctb, pradr, adadr, and the
//                           signatories [{firstName, lastName, pan, mobile}])
//   returns\<GSTIN>_<MMYYYY>.json  GSTR-1 of a period: the saved invoices, the uploads with their
//                           errors, the error report, the state (NF, RTF, FIL) and the filing
//   ims\<GSTIN>.json        the recipient's IMS actions and the action requests saved
//   gstr2b\<GSTIN>_<MMYYYY>.json  GSTR-2B statements generated
//   ewb\<number>.json, einv\<IRN>.json  e-way bills and e-invoices issued
//   otp\<PAN>.txt           the EVC OTP the portal "sent" to the signatory's mobile
//   pincodes.json           {"pin": [latitude, longitude]} for distances
// A company signs in with the GSTIN written on the first line of GT95LOGIN.TXT in its company
// folder (the folder SetCompanyPath is given), in place of the portal's sign-in window.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AxMRDLLGT95
{
    internal static class Portal
    {
        internal static string Root
        {
            get { return Path.Combine(Directory.GetCurrentDirectory(), "GT95PORTAL"); }
        }

        internal static string FilePath(string folder, string name)
        {
            string dir = Path.Combine(Root, folder);
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        internal static JObject Read(string folder, string name)
        {
            string path = FilePath(folder, name);
            return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : null;
        }

        internal static void Write(string folder, string name, JToken data)
        {
            File.WriteAllText(FilePath(folder, name), data.ToString(Formatting.Indented));
        }

        internal static IEnumerable<JObject> All(string folder)
        {
            string dir = Path.Combine(Root, folder);
            if (!Directory.Exists(dir)) return new JObject[0];
            return Directory.GetFiles(dir, "*.json").OrderBy(f => f).Select(f => JObject.Parse(File.ReadAllText(f)));
        }

        internal static JObject Taxpayer(string gstin)
        {
            return Read("taxpayers", gstin + ".json");
        }

        /// <summary>
        /// The GSTIN signed in for a company folder, or null when the folder has no GT95LOGIN.TXT.
        /// </summary>
        internal static string SignIn(string companyPath)
        {
            if (string.IsNullOrEmpty(companyPath)) return null;
            string file = Path.Combine(companyPath, "GT95LOGIN.TXT");
            if (!File.Exists(file)) return null;
            string gstin = File.ReadAllLines(file).Select(l => l.Trim()).FirstOrDefault(l => l != "");
            return string.IsNullOrEmpty(gstin) ? null : gstin.ToUpper();
        }

        /// <summary>
        /// The GSTIN signed in, or null with the portal's refusal (its error code) when there is none.
        /// </summary>
        internal static string SignIn(string companyPath, string code, string portalName, out GstResponse refused)
        {
            string gstin = SignIn(companyPath);
            refused = gstin == null ? GstResponse.Fail(code, "Not signed in to the " + portalName + ": no GT95LOGIN.TXT in " + companyPath) : null;
            return gstin;
        }

        internal static string Sha256(string text)
        {
            using (SHA256 sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        internal static string NewId(string prefix)
        {
            return prefix + DateTime.Now.ToString("yyMMddHHmmss") + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();
        }

        internal static decimal Dec(JToken t)
        {
            return t == null || t.Type == JTokenType.Null ? 0m : (decimal)t;
        }

        /// <summary>
        /// Period MMYYYY of a date dd-MM-yyyy or dd/MM/yyyy.
        /// </summary>
        internal static string PeriodOf(string date)
        {
            string d = (date ?? "").Replace('/', '-');
            return d.Length == 10 ? d.Substring(3, 2) + d.Substring(6, 4) : "";
        }

        /// <summary>
        /// The GSTR-1 records of all suppliers, each with the GSTIN and period it belongs to.
        /// </summary>
        internal static IEnumerable<JObject> Gstr1Returns()
        {
            return All("returns").Where(r => r["data"] != null);
        }
    }
}
