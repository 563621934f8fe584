/*
 * Exposes the export entry point behind a challenge-response gate: RKQ issues an encoded random
 * challenge, RKA accepts an answer and unlocks exports when it decodes back to that challenge, and
 * GenerateXMLFile then runs the XML build on a background worker while the shared progress dialog
 * blocks the calling thread. Errors reach callers only through GetLastError, and results come back
 * as 1 for success and 0 otherwise. All state is static, so every caller in the process shares it.
 */
using System;
using System.IO;
using System.Linq;

namespace TelneTo
{
    public class MR
    {
        #region Authentication Section

        private static string rkq = "", rka = "";
        private static string qkey = "", akey = "";
        private static string isAuth = "";
        private static bool isGenerate = false;

        /// <summary>
        /// The challenge is generated once per process; later calls return the same encoded GUID,
        /// so the stored qkey does not change under a pending answer.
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
        /// Compares the decoded answer with the stored challenge; a match sets the flag
        /// GenerateXMLFile checks, while a mismatch leaves an earlier success in place. Calling
        /// this before RKQ never authenticates, because qkey is still empty.
        /// </summary>
        public static void RKA(string answer)
        {
            rka = answer;
            akey = GlobalClass.rkDecrypt(answer, GlobalClass.cAuthKey);

            if (!string.IsNullOrEmpty(qkey) && qkey == akey)
            {
                isAuth = "vendorsoft";
            }
        }

        #endregion Authentication Section

        #region Error Message

        /// <summary>
        /// RETURNS LAST ERROR MESSAGE FROM LOG FILE
        /// </summary>
        /// <returns>LOG</returns>
        ///
        public static string GetLastError()
        {
            return GlobalClass._lastError;
        }

        #endregion Error Message

        #region XML Generation

        /// <summary>
        /// Generate XML File For Tally ERP 9 , M - Master Export , T - Transaction Export
        /// </summary>
        /// <param name="dbPath">Source DBF/Database File Path</param>
        /// <param name="exportFilePath">XML File Will be Saved To</param>
        /// <param name="exportType">M - Master,T - Transaction</param>
        public static int GenerateXMLFile(string dbPath, string exportFilePath, string exportType)
        {
            // Convert.ToInt32 of a bool gives 1 for true and 0 for false, which is the method's
            // return contract.
            bool result = true;

            if (isAuth != "vendorsoft") //  Authentication Failed
            {
                GlobalClass._lastError = "Authentication Failed...!!!";
                result = false;
                return Convert.ToInt32(result);
            }

            if (dbPath == "" || exportFilePath == "" || exportType == "")
            {
                GlobalClass._lastError = "Please Select Valid Path...!!!!! ";
                result = false;
                return Convert.ToInt32(result);
            }

            try
            {
                System.Windows.Forms.MessageBox.Show(
                string.Join(Environment.NewLine, new[]
                {
                    "1. Special Characters are not allowed in Account, Product, Group Or Category. EX : - (ABC & ABC. : Then Only Export ABC)",
                    "",
                    "2. Blank Name Or Special Characters are not allowed in Account, Product, Group,Category.",
                    "",
                    "3. If Any Transaction has zero amount then its not exported in XML File.",
                    "",
                    "4. Products without 'GST Product Unit' are not allowed."
                }),
                    "Tally Export", System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Information
                );

                GlobalClass.WriteLog(string.Format("Parameter Info :- Source Path (DBF):\"{0}\" Destination FilePath):\"{1}\" Export Type(M-Master,T-Transaction):\"{2}\""
                    , dbPath, exportFilePath, exportType), GlobalClass.LogType.Info);

                // The worker builds the file; ShowDlg blocks here until BwXML_RunWorkerCompleted
                // closes the dialog, so isGenerate is already set when the result is computed.
                var bw = new System.ComponentModel.BackgroundWorker();
                bw.DoWork += new System.ComponentModel.DoWorkEventHandler(BwXML_DoWork);
                bw.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(BwXML_RunWorkerCompleted);
                // Reset so that a result from an earlier run cannot leak into this one.
                isGenerate = false;
                bw.RunWorkerAsync(new object[] { dbPath, exportFilePath, exportType });
                GlobalClass.ddl.ShowDlg();
                GlobalClass.ddl.ChangeTitle("Exporting XML File");
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }

            // Gives 1 only when the checks passed and the worker reported success; an exception
            // before the worker ran leaves isGenerate false.
            return Convert.ToInt32(result && isGenerate);
        }

        private static void BwXML_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            GlobalClass.ddl.CloseDlg();
        }

        private static void BwXML_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            var param = (object[])e.Argument;
            var _dbPath = Convert.ToString(param[0]);
            var _expPath = Convert.ToString(param[1]);
            var _expType = Convert.ToString(param[2]);
            Tally_XML.XMLHandler xmlHndlr = new Tally_XML.XMLHandler();
            isGenerate = xmlHndlr.PrepareXMLFile(_dbPath, _expPath, _expType);
        }

        #endregion XML Generation
    }
}
