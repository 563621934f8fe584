/*
 * Static entry points for the voucher log. AddVoucherLog and LogCompareReport check their inputs,
 * turn the setup flag letters into a Parameters object and pass it to ProcessHandler or
 * ReportHandlerV1. Both build the year folder as the company path joined with "YR" plus the year
 * number. Both stop and write an error log entry at the first failed check. RKQ and RKA form a
 * challenge and answer pair over static fields: RKQ has to run first to create and cache the
 * encrypted challenge, and RKA decrypts an answer and compares it with that challenge.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using RenteZo.ModelClass;
using System.IO;

namespace RenteZo
{
    public class MR
    {
        /// <summary>
        /// Encrypted challenge cached by RKQ. An empty value means no challenge has been made yet.
        /// </summary>
        private static string rkq = "";
        /// <summary>
        /// Last answer passed to RKA.
        /// </summary>
        private static string rka = "";
        /// <summary>
        /// Plain GUID text behind the cached challenge.
        /// </summary>
        private static string qkey = "";
        /// <summary>
        /// Decrypted form of the last answer, compared with qkey.
        /// </summary>
        private static string akey = "";
        private static string isAuth = "obnolor";

        /// <summary>
        /// Call MRDLL to insert voucherlog for changes in existing or creation time
        /// </summary>
        /// <param name="voucherCode">4 digit Voucher Code. Ex : 0001-0001</param>
        /// <param name="action">Operations are editing, Updated, Deleted, Inserted</param>
        /// <param name="userName">Mr. Miracle UserName from main form</param>
        /// <param name="source">Ex : Accounting, Inventory, Cost Sheet etc</param>
        /// <param name="companyPath">Internal Code : CompanyFullPath</param>
        /// <param name="yearNo">Internal Code : Year.YearNo</param>
        /// <param name="setupFlags">Internal Code : Setup.EntryFlags -> MJNSE</param>
        /// <param name="vouDesc">External Project</param>
        /// <param name="expVouType">External Project</param>
        public static int AddVoucherLog(string voucherCode, string action, string userName, string source, string companyPath, string yearNo, string setupFlags, string vouDesc, string expVouType)
        {
            // The checks run in order, and only the first failure is recorded because the later
            // branches are else-if.
            string validationMessage = "";

            if(String.IsNullOrWhiteSpace(voucherCode))
            {
                validationMessage = "Voucher Code Parameter Is Empty.";
            }
            else if(String.IsNullOrWhiteSpace(action))
            {
                validationMessage = "Action Parameter Is Empty.";
            }
            else if(!Directory.Exists(companyPath))
            {
                validationMessage = "Company Path Is Not Valid.";
            }
            else if(!Directory.Exists(Path.Combine(companyPath, "YR" + yearNo)))
            {
                validationMessage = "Year Path Is Not Valid.";
            }

            // A failed check returns 0, the same value as a failed ProcessHandler run. A result of
            // 1 means success.
            if(!String.IsNullOrWhiteSpace(validationMessage))
            {
                GlobalClass.WriteLog(validationMessage, LogType.Error);
                return 0;
            }

            Parameters paramObj = new Parameters();
            paramObj.VoucherCode = voucherCode;
            paramObj.Action = action;
            paramObj.UserName = userName;
            paramObj.SourceOfVoucher = source;
            paramObj.CompanyPath = companyPath;
            paramObj.YearPath = Path.Combine(companyPath, "YR" + yearNo);
            // Each setup flag letter switches on one option. For example, flags "MJ" set
            // multi-currency and job work and leave the rest false. setupFlags must not be null
            // here.
            paramObj.IsMultiCurrency = setupFlags.Contains("M");
            paramObj.IsJobWork = setupFlags.Contains("J");
            paramObj.IsGold = setupFlags.Contains("N");
            paramObj.IsShare = setupFlags.Contains("S");
            paramObj.IsEmbroidery = setupFlags.Contains("E");
            paramObj.VoucherDescription = vouDesc;
            paramObj.ExpenseVoucherType = expVouType;
            // Either G or H marks the company as non-English.
            paramObj.IsNonEnglishCompny = setupFlags.Contains("G") || setupFlags.Contains("H");

            ProcessHandler prcHleObj = new ProcessHandler(paramObj);

            if (prcHleObj.Process())
                return 1;

            return 0;
        }

        /// <summary>
        /// Call MRDLL to compare two versions of an existing voucher
        /// </summary>
        /// <param name="entType">Name of Voucher. Ex : Journal. Internal Code : Setup.EntryType</param>
        /// <param name="exportFilepath">Internal Code : Export Voucher Change Compare To Excel File</param>
        public static void LogCompareReport(string voucherCode, int version, string companyPath, string yearNo, string entType, string setupFlags, string exportFilepath, string subVouType)
        {
            // Only the first failed check is recorded, because the branches are chained with
            // else-if.
            string validationMessage = "";

            if (String.IsNullOrWhiteSpace(voucherCode))
            {
                validationMessage = "Voucher Code Parameter Is Empty.";
            }
            else if(String.IsNullOrWhiteSpace(version.ToString()))
            {
                validationMessage = "Version Is Not Valid : " + version.ToString();
            }
            else if (!Directory.Exists(companyPath))
            {
                validationMessage = "Company Path Is Not Valid.";
            }
            else if (!Directory.Exists(Path.Combine(companyPath, "YR" + yearNo)))
            {
                validationMessage = "Year Path Is Not Valid.";
            }

            if (!String.IsNullOrWhiteSpace(validationMessage))
            {
                GlobalClass.WriteLog(validationMessage, LogType.Error);
                return;
            }

            Parameters paramObj = new Parameters();
            paramObj.VoucherCode = voucherCode;
            paramObj.CompanyPath = companyPath;
            paramObj.YearPath = Path.Combine(companyPath, "YR" + yearNo);
            // The requested version goes to the report handler as the version to compare.
            paramObj.LogCompareVersion = version;
            paramObj.EntryType = entType;
            paramObj.IsMultiCurrency = setupFlags.Contains("M");
            paramObj.IsJobWork = setupFlags.Contains("J");
            paramObj.IsGold = setupFlags.Contains("N");
            paramObj.IsShare = setupFlags.Contains("S");
            paramObj.IsEmbroidery = setupFlags.Contains("E");
            paramObj.ExportPath = exportFilepath;
            paramObj.SubVoucherType = subVouType;

            // Report errors are shown in a message box and written to the log instead of reaching
            // the caller.
            try
            {
                ReportHandlerV1 reportObj = new ReportHandlerV1(paramObj);
                reportObj.ShowLog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Audit Trail", MessageBoxButtons.OK, MessageBoxIcon.Error);
                GlobalClass.WriteLog(ex);
            }
        }

        /// <summary>
        /// A new GUID challenge is made only on the first call. Later calls return the same
        /// encrypted text.
        /// </summary>
        public static string RKQ()
        {
            if (rkq == "")
            {
                qkey = Guid.NewGuid().ToString();
                rkq = GlobalClass.rkEncrypt(qkey, GlobalClass.cAuthKey);
            }

            return rkq;
        }

        /// <summary>
        /// Stores the answer, decrypts it with the same key RKQ used and compares it with RKQ's
        /// GUID, so a match is possible only after RKQ has run.
        /// </summary>
        public static void RKA(string answer)
        {
            rka = answer;
            akey = GlobalClass.rkDecrypt(answer, GlobalClass.cAuthKey);

            if (qkey == akey)
            {
                isAuth = "obnolor";
            }
        }

    }
}
