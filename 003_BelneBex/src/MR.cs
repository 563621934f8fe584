/*
 * Exposes static entry points that return an integer and drive GST return exports: GSTR-1, IFF,
 * GSTR-2, 3B, 4, 4A, 9, 9A, 7, ANX-1, ITC-04, EWayBill, e-invoice and the GSTR-2A/2B match
 * reports. It also turns downloaded GSTR-2A/2B JSON into DBF data and offers helpers for GSTIN
 * look-up, check digits, zip extraction and file download. Most export methods clear
 * GlobalClass._lastError and read an optional "KEY#C#VALUE#R#..." string into GlobalClass flags.
 * They show an agreement form and an export dialog, then pass the chosen values as a positional
 * object array to a BackgroundWorker whose DoWork builds the matching handler and calls its
 * ExportMiracleData. The worker's outcome comes back only through the static Export_Result, which
 * each entry point reads after GlobalClass.ddl.ShowDlg returns and returns as 1 or 0. Cancelling
 * any dialog returns 0 at once, and messages left in errorValidation are shown in a grid by
 * DisplayError.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using BelneBex.Class;
using System.Runtime.InteropServices;
using Ionic.Zip;
using System.ComponentModel;
using BelneBex.EWAYBILL;

namespace BelneBex
{
    public class MR
    {
        /// <summary>
        /// Shared result slot. Every DoWork handler in this class writes its handler's boolean
        /// outcome here, and the public export methods read it after the wait dialog returns and
        /// pass it through Convert.ToInt32, so true becomes 1 and false 0. Being static, it holds
        /// whatever the most recently finished worker wrote.
        /// </summary>
        private static bool Export_Result = false;
        /// <summary>
        /// Messages that DisplayError shows as grid rows; null or an empty array means there is
        /// nothing to show. The e-invoice entry points set it to null before starting their worker,
        /// so their DisplayError call sees only what was stored after that reset.
        /// </summary>
        public static string[] errorValidation = null;
        /// <summary>
        /// Document number text placed in the title of the e-invoice error grid. It starts empty,
        /// and this class only reads it.
        /// </summary>
        public static string eInvDocNo = "";

        #region miscellaneous functions
        /// <summary>
        /// Returns the text last stored in GlobalClass._lastError. The entry points clear it when
        /// they start and set it when an input check fails (blank GSTIN, missing extra parameter,
        /// Excel not creatable and so on), so a caller that got 0 can call this next for the
        /// reason. A plain cancel by the user leaves it empty.
        /// </summary>
        public static string GetLastError()
        {
            return GlobalClass._lastError;
        }

        /// <summary>
        /// Tests whether the vfpoledb OLE DB provider can be used by opening and closing a
        /// connection on the application's startup folder. Returns 1 on success and 0 if building,
        /// opening or closing the connection throws for any reason, so 0 does not separate a
        /// missing provider from other failures.
        /// </summary>
        public static int VFPOledbAvailable()
        {
            try
            {
                // The collating sequence is "machine" when a file named machine.txt exists, else
                // "general". File.Exists gets a relative name here, so it looks in the process's
                // current directory, which need not be the startup folder used as Data Source.
                string VFPConnectionString = string.Format("Provider=vfpoledb;Data Source=" + Application.StartupPath + ";Collating Sequence={0};", File.Exists("machine.txt") ? "machine" : "general");
                using (OleDbConnection oledbCon = new OleDbConnection(VFPConnectionString))
                {
                    // Open is the real test. The using block disposes the connection even if Open
                    // throws, and the catch turns that throw into 0.
                    oledbCon.Open();
                    oledbCon.Close();
                }
                return 1;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Opens the GSTINSearch dialog modally for a non-empty GSTIN; null or empty input does
        /// nothing at all. _lastError is cleared first, so GetLastError reports empty afterwards
        /// unless something stores a message while the dialog is open.
        /// </summary>
        public static void SearchTaxpayer(string gstin)
        {
            if (!string.IsNullOrEmpty(gstin))
            {
                GlobalClass._lastError = "";
                SearchGSTIN.GSTINSearch gS = new SearchGSTIN.GSTINSearch(gstin);
                gS.ShowDialog();
            }
        }

        /// <summary>
        /// Builds a GSTIN prefix by string concatenation of state code, PAN and entity number, asks
        /// Utilities.getGSTINWithCheckDigit for the full number and returns only its last
        /// character. Example: 24, "ABCDE1234F" and "1Z" give the input "24ABCDE1234F1Z", and the
        /// last character of what the helper returns is the result. The int state code is turned
        /// into text with no padding. A null or empty PAN, an empty helper result or any exception
        /// from the helper yields an empty string.
        /// </summary>
        public static string GetChecksumDigit(int stateCode, string panNo, string entityNumber)
        {
            string cksum = string.Empty;
            if (!string.IsNullOrEmpty(panNo))
            {
                try
                {
                    cksum = Utilities.getGSTINWithCheckDigit(stateCode + panNo + entityNumber);
                    if (!string.IsNullOrEmpty(cksum))
                    {
                        cksum = cksum.Substring(cksum.Length - 1);
                    }
                }
                catch (Exception) { }
            }
            return cksum;
        }

        /// <summary>
        /// Search Taxpayer with gstin detail in Chrome
        /// </summary>
        /// <param name="gstin">GSTIN</param>
        public static void SearchTaxpayerWithChrome(string gstin)
        {
            // Searches every folder under the LocalAppData google\chrome\ tree for a directory
            // named with the verifier extension's id, then starts chrome.exe on the GST portal's
            // taxpayer search for this GSTIN. If the extension is found, the browser is sent to
            // the profile that holds it. If not, the search page opens anyway and the user is
            // offered the extension's store page. A null or empty gstin does nothing.
            if (!string.IsNullOrEmpty(gstin))
            {
                try
                {
                    // GetDirectories with AllDirectories throws if the chrome root folder does not
                    // exist. That throw, like a failure to start chrome.exe, lands in the catch
                    // below and shows the install-Chrome message.
                    string[] directories = System.IO.Directory.GetDirectories(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"google\chrome\"), "dpikdbbngedfedkdjaomfmcmnbomlhmi", System.IO.SearchOption.AllDirectories);
                    if (directories == null || directories.Length == 0)
                    {
                        //Chrome Extension is not installed, open the search page directly
                        Process.Start("chrome.exe", "https://services.gst.gov.in/services/searchtp?gstin=" + gstin);
                        // The search page has already been opened before this prompt. Only Yes
                        // opens the store page; No, Cancel or closing the box do nothing more.
                        if (DialogResult.Yes == MessageBox.Show("Extension 'Miracle GSTIN Verifier' is not found.\nDo you want to install ? ", "Miracle", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
                        {
                            Process.Start("chrome.exe", "https://chrome.google.com/webstore/detail/miracle-gstin-verifier/dpikdbbngedfedkdjaomfmcmnbomlhmi");
                        }
                    }
                    else
                    {
                        // For a match shaped like <profile>\Extensions\<id>, going up two folders
                        // and taking the folder name gives the profile. For example, ...\User
                        // Data\Profile 2\Extensions\<id> gives "Profile 2". When several profiles
                        // hold the extension, the first match returned wins, and an empty name
                        // falls back to "Default".
                        string profileName = new DirectoryInfo(Path.GetDirectoryName(Path.GetDirectoryName(directories[0]))).Name;
                        if (string.IsNullOrEmpty(profileName))
                        {
                            profileName = "Default";
                        }
                        // The profile switch is written into the same argument string after the
                        // query, so chrome.exe receives both on one command line. The profile name
                        // is quoted because names such as "Profile 2" contain spaces.
                        Process.Start("chrome.exe", string.Format("https://services.gst.gov.in/services/searchtp?gstin={0} --profile-directory=\"{1}\"", gstin, profileName));
                    }
                }
                catch (Exception)
                {
                    // Any exception from the folder search or from starting the browser ends here
                    // and is reported to the user as Chrome missing; the exception itself is not
                    // logged.
                    System.Windows.Forms.MessageBox.Show("Please install 'Google Chrome'.", "Miracle GSTIN Verify", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
        }
        #endregion

        #region GSTR1 Functions

        /// <summary>
        /// Oldest GSTR-1 entry point. It forwards gstin, fp, dbPath, exportSection, exportFilePath
        /// (used as the file name prefix), shortNm, isNewMethod and isJson to GSTR1Export, with
        /// createExcelTemplate false, no financial year, quarter 0, no first month, no extra
        /// parameters and IFF off. gt, cur_gt, readType, exportType and templatePath are not passed
        /// on.
        /// </summary>
        public static int ExportMiracleGstr1(string gstin, string fp, string gt, string cur_gt, string readType, string dbPath, int exportType, string exportSection, string templatePath, string exportFilePath, string shortNm, int isNewMethod, int isJson, int isReportStorage)
        {
            return GSTR1Export(gstin, fp, dbPath, exportSection, exportFilePath, shortNm, isNewMethod, isJson, false, "", 0, "", "", false, isReportStorage == 1);
        }

        /// <summary>
        /// To create excel template for editing and re-verifying the generated json. This function will create
        /// excel template with the same data of the sent json.
        /// </summary>
        /// <param name="gstin">Company GSTIN</param>
        /// <param name="fp">Month(MM)Year(YYYY)</param>
        /// <param name="gt">Gross Turnover</param>
        /// <param name="cur_gt">G.T. for Current Year</param>
        /// <param name="readType">This parameter is no longer used. Pass any blank value('').</param>
        /// <param name="dbPath">Sales data diractory path</param>
        /// <param name="exportType">This parameter is no longer managed. Pass any numeric value(0/1).</param>
        /// <param name="exportSection">This parameter is no longer managed. Pass empty string('') value.</param>
        /// <param name="templatePath">This parameter is no longer managed. Pass empty string('') value.</param>
        /// <param name="exportFilePath">No need to pass extention. Pass excel file path or full path with file name.</param>
        /// <param name="shortNm">Short name of company.</param>
        /// <param name="isNewMethod">Pass 1 if hsn wise summary is VFP master based else pass 0.</param>
        /// <param name="isJson">Generated json should show in GUI or not. Pass 1 for yes else pass 0.</param>
        /// <param name="isReportStorage">Show dialog of Report Storage.</param>
        /// <returns></returns>
        public static int ExportMiracleGstr1_CreateExcelTemplate(string gstin, string fp, string gt, string cur_gt, string readType, string dbPath, int exportType, string exportSection, string templatePath, string exportFilePath, string shortNm, int isNewMethod, int isJson, int isReportStorage)
        {
            // Same forwarding as ExportMiracleGstr1 except that createExcelTemplate is true;
            // GSTR1Export hands that flag to both the export dialog and the handler's
            // CreateExcelTemplate property.
            return GSTR1Export(gstin, fp, dbPath, exportSection, exportFilePath, shortNm, isNewMethod, isJson, true, "", 0, "", "", false, isReportStorage == 1);
        }

        /// <summary>
        /// Template-building export that also passes financial year, quarter flag and first month.
        /// Its extra-parameter string is empty, so showAgreeForm stays true and both dialogs are
        /// always shown; with isQuarter 1 the month is taken from the export dialog.
        /// </summary>
        public static int ExportMiracleGstr1_CreateExcelTemplateNew(string gstin, string fp, string dbPath, string exportSection, string exportFileName_Prefix, string shortNm, int isNewMethod, int isJson, string financialYear, int isQuarter, string firstMonth, int isReportStorage)
        {
            GlobalClass.WriteLog("start GT021", GlobalClass.LogType.Info);
            return GSTR1Export(gstin, fp, dbPath, exportSection, exportFileName_Prefix, shortNm, isNewMethod, isJson, true, financialYear, isQuarter, firstMonth, "", false, isReportStorage == 1);
        }

        /// <summary>
        /// Same as ExportMiracleGstr1_CreateExcelTemplateNew but forwards extraParam. A caller can
        /// therefore pass SHOWGUI#C#0 to skip the forms and write JSON straight to
        /// exportFileName_Prefix plus ".json".
        /// </summary>
        public static int ExportMiracleGstr1_CreateExcelTemplateNew_GT043(string gstin, string fp, string dbPath, string exportSection, string exportFileName_Prefix, string shortNm, int isNewMethod, int isJson, string financialYear, int isQuarter, string firstMonth, int isReportStorage, string extraParam)
        {
            GlobalClass.WriteLog("start GT043", GlobalClass.LogType.Info);
            return GSTR1Export(gstin, fp, dbPath, exportSection, exportFileName_Prefix, shortNm, isNewMethod, isJson, true, financialYear, isQuarter, firstMonth, extraParam, false, isReportStorage == 1);
        }

        /// <summary>
        /// Variant that requires an extra-parameter string: a null or empty extraParam sets
        /// _lastError and returns 0 before any form is shown or any folder is created.
        /// </summary>
        public static int ExportMiracleGstr1_CreateExcelTemplateNew2(string gstin, string fp, string dbPath, string exportSection, string exportFileName_Prefix, string shortNm, int isNewMethod, int isJson, string financialYear, int isQuarter, string firstMonth, int isReportStorage, string extraParam)
        {
            GlobalClass.WriteLog("start GT040", GlobalClass.LogType.Info);
            if (string.IsNullOrEmpty(extraParam))
            {
                GlobalClass._lastError = "Extra parameter is missing.";
                return 0;
            }

            // Creates the folder part of the prefix so a silent run can write
            // exportFileName_Prefix + ".json" there. The prefix must contain a directory, because
            // an empty folder name makes Directory.CreateDirectory throw, and nothing in this
            // method catches that.
            string directory = Path.GetDirectoryName(exportFileName_Prefix);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            return GSTR1Export(gstin, fp, dbPath, exportSection, exportFileName_Prefix, shortNm, isNewMethod, isJson, true, financialYear, isQuarter, firstMonth, extraParam, false, isReportStorage == 1);
        }

        /// <summary>
        /// IFF counterpart of ExportMiracleGstr1_CreateExcelTemplateNew. isIFF true gives the
        /// agreement form the "IFF" tag and is passed to the export dialog, to the worker's handler
        /// and to the JSON viewer.
        /// </summary>
        public static int ExportMiracleGstr1_IFFOld(string gstin, string fp, string dbPath, string exportSection, string exportFileName_Prefix, string shortNm, int isNewMethod, int isJson, string financialYear, int isQuarter, string firstMonth, int isReportStorage)
        {
            GlobalClass.WriteLog("start GT033", GlobalClass.LogType.Info);
            return GSTR1Export(gstin, fp, dbPath, exportSection, exportFileName_Prefix, shortNm, isNewMethod, isJson, true, financialYear, isQuarter, firstMonth, "", true, isReportStorage == 1);
        }

        /// <summary>
        /// IFF export that forwards extraParam. Unlike ExportMiracleGstr1_IFF2, it accepts an empty
        /// extraParam and does not create the target folder.
        /// </summary>
        public static int ExportMiracleGstr1_IFF(string gstin, string fp, string dbPath, string exportSection, string exportFileName_Prefix, string shortNm, int isNewMethod, int isJson, string financialYear, int isQuarter, string firstMonth, int isReportStorage, string extraParam)
        {
            GlobalClass.WriteLog("start GT033", GlobalClass.LogType.Info);
            return GSTR1Export(gstin, fp, dbPath, exportSection, exportFileName_Prefix, shortNm, isNewMethod, isJson, true, financialYear, isQuarter, firstMonth, extraParam, true, isReportStorage == 1);
        }

        /// <summary>
        /// IFF export that rejects an empty extraParam and makes sure the prefix's folder exists,
        /// in the same way as ExportMiracleGstr1_CreateExcelTemplateNew2.
        /// </summary>
        public static int ExportMiracleGstr1_IFF2(string gstin, string fp, string dbPath, string exportSection, string exportFileName_Prefix, string shortNm, int isNewMethod, int isJson, string financialYear, int isQuarter, string firstMonth, int isReportStorage, string extraParam)
        {
            GlobalClass.WriteLog("start GT033", GlobalClass.LogType.Info);
            if (string.IsNullOrEmpty(extraParam))
            {
                GlobalClass._lastError = "Extra parameter is missing.";
                return 0;
            }

            string directory = Path.GetDirectoryName(exportFileName_Prefix);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            return GSTR1Export(gstin, fp, dbPath, exportSection, exportFileName_Prefix, shortNm, isNewMethod, isJson, true, financialYear, isQuarter, firstMonth, extraParam, true, isReportStorage == 1);
        }

        /// <summary>
        /// Shows a saved GSTR-1 JSON file in the handler's viewer form. The handler is built from
        /// filepath before the existence check, and a missing file returns without any message
        /// after _lastError has been cleared.
        /// </summary>
        public static void Open_GSTR1_JsonFile_In_Form(string filepath)
        {
            GlobalClass._lastError = "";
            GSTR1.GSTR1Handler handler = new GSTR1.GSTR1Handler(filepath);
            if (File.Exists(filepath))
            {
                handler.ShowJsonFileInForm(filepath);
            }
        }

        /// <summary>
        /// To export Gstr1 excel template or json from sales data available in specified path.
        /// </summary>
        /// <param name="gstin">Company GSTIN</param>
        /// <param name="fp">Month(MM)Year(YYYY)</param>
        /// <param name="dbPath">Sales data diractory path</param>
        /// <param name="exportSection">Export Section. Pass 'all' to export data of whole month else pass specific section name as 'b2b', 'hsn', 'itcr'</param>
        /// <param name="exportFileName_Prefix">No need to pass extention. Pass full file path with filename only.</param>
        /// <param name="shortNm">Short name of company.</param>
        /// <param name="isNewMethod">Pass 1 if hsn wise summary is VFP master based else pass 0.</param>
        /// <param name="isJson">Show export type option as Json in Export dialog</param>
        /// <param name="createExcelTemplate">To create excel template from json. Pass true/false.</param>
        /// <param name="financialYear">Pass Financial Year</param>
        /// <param name="isReportStorage">Show dialog of Report Storage.</param>
        /// <returns></returns>
        private static int GSTR1Export(string gstin, string fp, string dbPath, string exportSection, string exportFileName_Prefix, string shortNm, int isNewMethod, int isJson, bool createExcelTemplate, string financialYear, int isQuarter, string firstMonth, string extraParam, bool isIFF = false, bool isReportStorage = false)
        {
            // Runs one GSTR-1 or IFF export in stages. It logs the arguments, resets shared flags,
            // rejects a blank GSTIN and applies extraParam. It then takes the export type and path
            // from the dialogs, or from fixed defaults when SHOWGUI is 0, runs the handler on a
            // worker behind the wait dialog, optionally opens the result and shows validation
            // messages. Returns 1 only when Export_Result is true and no blocking messages were
            // shown. A caught exception is logged and the current Export_Result is returned.
            try
            {
                GlobalClass.WriteLog("GSTR1 Export : GSTIN : " + gstin + ", FP : " + fp + ", DBPath : " + dbPath + ", ExportSection : " + exportSection + ", ExportFileName : " + exportFileName_Prefix + ", ShortName : " + shortNm + ", NewMethod? : " + ((isNewMethod == 1) ? "TRUE" : "FALSE") + ", Json? : " + ((isJson == 1) ? "TRUE" : "FALSE") + ", ExcelTemplate? : " + createExcelTemplate.ToString() + ", Fin.Year : " + financialYear + ", Quarter?: " + isQuarter.ToString() + ", FirstMonth : " + firstMonth + ", IIF ? : " + isIFF.ToString() + ", R.Storage? : " + isReportStorage.ToString() + ", ExtraParam : " + extraParam, GlobalClass.LogType.Info);
                GlobalClass._lastError = "";
                // _Gstr1Qtr and lRestfold are process-wide flags and are set on every call, so a
                // previous run's values do not carry over. lNEWHSN keeps its earlier value unless
                // NEWHSN is passed. _Gstr1Month is changed only by GSTR1MONTH, by the quarterly
                // dialog or by the silent quarterly reset below.
                GlobalClass._Gstr1Qtr = isQuarter == 1;
                int exportType;
                string exportFilePath = "";
                bool showAgreeForm = true;
                bool monthGiven = false;
                GlobalClass.lRestfold = false;
                // IsNullOrWhiteSpace also rejects a GSTIN of only spaces; the message goes to
                // _lastError and no form is shown.
                if (string.IsNullOrWhiteSpace(gstin))
                {
                    GlobalClass._lastError = "Company GSTIN empty not allowed.";
                    return 0;
                }

                // extraParam holds KEY#C#VALUE pairs joined by #R#. Single quotes are removed
                // first, and keys are matched without regard to case through ToUpper. Pieces that
                // do not split into exactly two parts, and unknown keys, are ignored. For flags,
                // "0" means false and any other value true, and a repeated key keeps its last
                // value. Example: "showgui#C#0#R#GSTR1MONTH#C#04#R#RESTFOLD#C#1" turns the forms
                // off, stores "04" in _Gstr1Month and sets lRestfold.
                if (!string.IsNullOrEmpty(extraParam))
                {
                    extraParam = extraParam.Replace("'", "");
                    foreach (var item in extraParam.Split(new string[] { "#R#" }, StringSplitOptions.None))
                    {
                        string[] keys = item.Split(new string[] { "#C#" }, StringSplitOptions.None);
                        if (keys.Length == 2)
                        {
                            switch (keys[0].ToUpper())
                            {
                                case "SHOWGUI":
                                    showAgreeForm = keys[1] != "0";
                                    break;
                                case "GSTR1MONTH":
                                    GlobalClass._Gstr1Month = keys[1];
                                    monthGiven = true;
                                    break;
                                case "RESTFOLD":
                                    GlobalClass.lRestfold = (keys[1] == "0" ? false : true);
                                    break;
                                case "NEWHSN":
                                    GlobalClass.lNEWHSN = (keys[1] == "0" ? false : true);
                                    break;
                            }
                        }
                    }
                }
                bool Open_In_GenerateFile = false;
                // With the GUI on, the user must accept FrmAgree and then confirm frmG1ExpDlg.
                // Cancelling either returns 0 with _lastError still empty.
                if (showAgreeForm)
                {
                    GSTR1.FrmAgree fd = new GSTR1.FrmAgree(false, isIFF ? "IFF" : "");
                    if (fd.ShowDialog() != DialogResult.OK)
                    {
                        return 0;
                    }
                    fd.Close();

                    // The dialog receives the prefix, quarter flag, first month, IFF flag and
                    // GSTIN. Its _expType, _path, _filename and openFile are read back only after
                    // OK.
                    GSTR1.frmG1ExpDlg gfo = new GSTR1.frmG1ExpDlg(fp, shortNm.Trim(), createExcelTemplate, financialYear, exportFileName_Prefix, isQuarter, firstMonth, isIFF, gstin, isReportStorage);

                    // The JSON type is added to the dialog only when isJson is exactly 1;
                    // otherwise the dialog keeps only the types it offers on its own.
                    if (isJson == 1)
                        gfo.AddJsonExportType();
                    if (gfo.ShowDialog() == DialogResult.OK)
                    {
                        exportType = gfo._expType;
                        // For quarterly returns, the month chosen in the dialog replaces any
                        // GSTR1MONTH value that came in extraParam.
                        if (isQuarter == 1)
                        {
                            GlobalClass._Gstr1Month = gfo.GetMonth();
                        }
                        exportFilePath = Path.Combine(gfo._path, gfo._filename);
                        Open_In_GenerateFile = gfo.openFile;
                        gfo.Close();
                    }
                    else
                    {
                        gfo.Close();
                        return 0;
                    }
                }
                else
                {
                    // Silent mode uses export type 1, which the log line below names Json. The
                    // file is the prefix with ".json" appended, e.g. prefix "C:\Out\G1" gives
                    // "C:\Out\G1.json". The result is never opened in this mode.
                    exportType = 1;
                    exportFilePath = exportFileName_Prefix + ".json";
                    Open_In_GenerateFile = false;
                    // A quarterly silent run without GSTR1MONTH clears the shared month, so a
                    // value left by an earlier call is not used.
                    if (isQuarter == 1 && !monthGiven)
                    {
                        GlobalClass._Gstr1Month = "";
                    }
                }

                // The log maps export types as 1 Json, 0 Excel and anything else Csv. The open
                // step and the DisplayError branch below use the same numbers, with 2 as the CSV
                // type.
                GlobalClass.WriteLog(string.Format("Export FilePath:\"{0}\" Export Type:\"{1}\" ", exportFilePath, exportType == 1 ? "Json" : exportType == 0 ? "Excel" : "Csv"), GlobalClass.LogType.Info);
                // The section is lowercased before the worker sees it, so "B2B" and "b2b" reach
                // ExportMiracleData in the same form.
                exportSection = exportSection.ToLower();

                // The export runs on a BackgroundWorker while the wait dialog is shown. The object
                // array is positional: Bw_DoWork reads it by index 0 to 8, so adding or reordering
                // an element here must be matched there.
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += Bw_DoWork;
                bw.RunWorkerCompleted += Bw_RunWorkerCompleted;
                bw.RunWorkerAsync(new object[]{ 
                    gstin,
                    fp, 
                    dbPath, 
                    exportType, 
                    exportSection,  
                    exportFilePath, 
                    isNewMethod,
                    createExcelTemplate, 
                    isIFF
                });

                // The Export_Result check just after this depends on ShowDlg returning only after
                // Bw_RunWorkerCompleted has called CloseDlg, which happens after Bw_DoWork has
                // written its result.
                GlobalClass.ddl.ShowDlg();
                GlobalClass.ddl.ChangeTitle("Exporting Data. Please Wait...");

                // The file is opened only when the dialog's open option was ticked, the worker
                // reported success and the file exists. JSON goes to the GSTR-1 viewer with the
                // IFF flag set, Excel is started with its default program through Process.Start,
                // and CSV is not opened. Errors here are logged at Info level and do not change
                // the return value.
                if (Open_In_GenerateFile && Export_Result && File.Exists(exportFilePath))
                {
                    try
                    {
                        if (exportType == 1)
                        {
                            GSTR1.GSTR1Handler handler = new GSTR1.GSTR1Handler(exportFilePath);
                            handler.IsIFF = isIFF;
                            if (File.Exists(exportFilePath))
                            {
                                handler.ShowJsonFileInForm(exportFilePath);
                            }
                        }
                        else if (exportType == 0)
                        {
                            Process.Start(exportFilePath);
                            GlobalClass.WriteLog(string.Format("Generated file opened:\"{0}\"", exportFilePath), GlobalClass.LogType.Info);
                        }
                    }
                    catch (Exception y)
                    {
                        GlobalClass.WriteLog(y, GlobalClass.LogType.Info);
                    }
                }

                // For JSON and CSV, any collected validation messages are treated as errors: if
                // DisplayError shows them, the method returns 0 even when the worker reported
                // success. For Excel they are shown under a warning title and the worker's result
                // is still returned.
                if (exportType == 1 || exportType == 2)
                {
                    if (DisplayError("Error : GSTR1 mandatory field.", ""))
                    {
                        return 0;
                    }
                }
                else if (exportType == 0)
                {
                    DisplayError("Warning : GSTR1 mandatory field.", "Warning Description");
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            // Reached on success, on the Excel-warning path and after a caught exception; true
            // becomes 1 and false 0.
            return Convert.ToInt32(Export_Result);
        }

        /// <summary>
        /// Raised when Bw_DoWork finishes, whether it returned or threw. Closing the wait dialog
        /// here is what lets GSTR1Export go on past ShowDlg.
        /// </summary>
        private static void Bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            GlobalClass.ddl.CloseDlg();
        }

        /// <summary>
        /// Unpacks the nine positional values from GSTR1Export, builds a GSTR1Handler on dbPath
        /// with both turnover fields fixed at "0", and stores the boolean from ExportMiracleData in
        /// Export_Result. isNewMethod arrives as an int, and Convert.ToBoolean makes any non-zero
        /// value true. If anything here throws, the assignment is skipped and Export_Result keeps
        /// its earlier value.
        /// </summary>
        private static void Bw_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] arg = e.Argument as object[];
            string gstin = Convert.ToString(arg[0]);
            string fp = Convert.ToString(arg[1]);
            string dbPath = Convert.ToString(arg[2]);
            int exportType = Convert.ToInt32(arg[3]);
            string exportSection = Convert.ToString(arg[4]);
            string exportFilePath = Convert.ToString(arg[5]);
            bool isNewMethod = Convert.ToBoolean(arg[6]);
            bool createExcelTemplate = Convert.ToBoolean(arg[7]);
            bool isIFF = Convert.ToBoolean(arg[8]);
            GSTR1.GSTR1Handler handler = new GSTR1.GSTR1Handler(dbPath)
            {
                GSTIN = gstin,
                ReturnPeriod = fp,
                GrossTurnover = "0",
                Current_GrossTurnover = "0",
                IsNewMethod = isNewMethod,
                CreateExcelTemplate = createExcelTemplate,
                IsIFF = isIFF
            };
            Export_Result = handler.ExportMiracleData(exportSection, exportType, exportFilePath);
        }
        #endregion

        #region GSTR2 Function
        /// <summary>
        /// Oldest GSTR-2 entry point. It forwards to GSTR2Export with an empty prefix, no financial
        /// year and no extra parameters; exportType and exportFilePath are not passed on, because
        /// the dialog picks both.
        /// </summary>
        public static int ExportMiracleGstr2(string gstin, string fp, string dbPath, int exportType, string exportSection, string exportFilePath, string shortNm, int isJson, int isReportStorage)
        {
            return GSTR2Export(gstin, fp, dbPath, exportSection, "", shortNm, isJson, "", isReportStorage == 1, "");
        }

        /// <summary>
        /// Forwards the prefix and financial year without extra parameters, so GSTR2Export leaves
        /// lRestfold false for this run.
        /// </summary>
        public static int ExportMiracleGstr2NewOld(string gstin, string fp, string dbPath, string exportSection, string exportFileName_Prefix, string shortNm, int isJson, string financialYear, int isReportStorage)
        {
            GlobalClass.WriteLog("Start : GSTR2 : GT022 ", GlobalClass.LogType.Info);
            return GSTR2Export(gstin, fp, dbPath, exportSection, exportFileName_Prefix, shortNm, isJson, financialYear, isReportStorage == 1, "");
        }

        /// <summary>
        /// Full GSTR-2 entry point; extraParam may carry RESTFOLD.
        /// </summary>
        public static int ExportMiracleGstr2New(string gstin, string fp, string dbPath, string exportSection, string exportFileName_Prefix, string shortNm, int isJson, string financialYear, int isReportStorage, string extraParam)
        {
            GlobalClass.WriteLog("Start : GSTR2 : GT046 ", GlobalClass.LogType.Info);
            return GSTR2Export(gstin, fp, dbPath, exportSection, exportFileName_Prefix, shortNm, isJson, financialYear, isReportStorage == 1, extraParam);
        }

        /// <summary>
        /// Runs a GSTR-2 export through the same stages as GSTR1Export, with three differences. The
        /// "G2" agreement form and frmG2ExpDlg are always shown, RESTFOLD is the only extra key
        /// read, and no validation grid follows. Returns Export_Result as 1 or 0, or 0 when either
        /// dialog is cancelled.
        /// </summary>
        public static int GSTR2Export(string gstin, string fp, string dbPath, string exportSection, string exportFileName_Prefix, string shortNm, int isJson, string financialYear, bool isReportStorage, string extraParam)
        {
            try
            {
                GlobalClass.WriteLog("Start : GSTR2 :  GSTING " + gstin + ", FP : " + fp + ", dbPath : " + dbPath + ", exprotSection : " + exportSection + ", exportFileNamePrefix : " + exportFileName_Prefix + ", shortNm : " + shortNm + ", Json? : " + isJson.ToString() + ", financialYear : " + financialYear + ", ReportStorage? : " + isReportStorage.ToString() + ", extraParam : " + extraParam, GlobalClass.LogType.Info);
                GlobalClass._lastError = "";
                int exportType;
                string exportFilePath = "";
                // lRestfold is reset before parsing, so it is true only when this call passes
                // RESTFOLD with a value other than "0", e.g. "RESTFOLD#C#1".
                GlobalClass.lRestfold = false;
                if (!string.IsNullOrEmpty(extraParam))
                {
                    extraParam = extraParam.Replace("'", "");
                    foreach (var item in extraParam.Split(new string[] { "#R#" }, StringSplitOptions.None))
                    {
                        string[] keys = item.Split(new string[] { "#C#" }, StringSplitOptions.None);
                        if (keys.Length == 2)
                        {
                            switch (keys[0].ToUpper())
                            {
                                case "RESTFOLD":
                                    GlobalClass.lRestfold = (keys[1] == "0" ? false : true);
                                    break;
                            }
                        }
                    }
                }
                GSTR1.FrmAgree fd = new GSTR1.FrmAgree(false, "G2");
                if (fd.ShowDialog() != DialogResult.OK)
                {
                    return 0;
                }
                bool Open_In_GenerateFile = false;
                fd.Close();

                GSTR2.frmG2ExpDlg gfo = new GSTR2.frmG2ExpDlg(fp, shortNm.Trim(), financialYear, exportFileName_Prefix, isReportStorage);
                if (isJson == 1)
                    gfo.AddJsonExportType();
                if (gfo.ShowDialog() == DialogResult.OK)
                {
                    exportType = gfo._expType;
                    exportFilePath = Path.Combine(gfo._path, gfo._filename);
                    Open_In_GenerateFile = gfo.openFile;
                    gfo.Close();
                }
                else
                {
                    gfo.Close();
                    return 0;
                }

                GlobalClass.WriteLog(string.Format("Export FilePath:\"{0}\" Export Type:\"{1}\" ", exportFilePath, exportType == 1 ? "Json" : exportType == 0 ? "Excel" : "Csv"), GlobalClass.LogType.Info);
                exportSection = exportSection.ToLower();

                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += BwGstr2_DoWork;
                bw.RunWorkerCompleted += BwGstr2_RunWorkerCompleted;
                // Positional values for BwGstr2_DoWork, which reads indices 0 to 5 in this order.
                bw.RunWorkerAsync(new object[]{
                    gstin, 
                    fp, 
                    dbPath, 
                    exportType, 
                    exportSection,  
                    exportFilePath
                });

                GlobalClass.ddl.ShowDlg();
                GlobalClass.ddl.ChangeTitle("Exporting Data. Please Wait...");

                // JSON results open in the GSTR-2 viewer through Open_GSTR2_JsonFile_In_Form,
                // Excel files open in their default program, and CSV is not opened.
                if (Open_In_GenerateFile && Export_Result && File.Exists(exportFilePath))
                {
                    try
                    {
                        if (exportType == 1)
                        {
                            Open_GSTR2_JsonFile_In_Form(exportFilePath);
                        }
                        else if (exportType == 0)
                        {
                            Process.Start(exportFilePath);
                            GlobalClass.WriteLog(string.Format("Generated file opened:\"{0}\"", exportFilePath), GlobalClass.LogType.Info);
                        }
                    }
                    catch (Exception y)
                    {
                        GlobalClass.WriteLog(y, GlobalClass.LogType.Info);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return Convert.ToInt32(Export_Result);
        }

        /// <summary>
        /// Builds a GSTR2Handler on dbPath with only GSTIN and return period set. It stores the
        /// export outcome in Export_Result for GSTR2Export to read after the wait dialog closes.
        /// </summary>
        private static void BwGstr2_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] arg = e.Argument as object[];
            string gstin = Convert.ToString(arg[0]);
            string fp = Convert.ToString(arg[1]);
            string dbPath = Convert.ToString(arg[2]);
            int exportType = Convert.ToInt32(arg[3]);
            string exportSection = Convert.ToString(arg[4]);
            string exportFilePath = Convert.ToString(arg[5]);
            GSTR2.GSTR2Handler handler = new GSTR2.GSTR2Handler(dbPath)
            {
                GSTIN = gstin,
                ReturnPeriod = fp
            };
            Export_Result = handler.ExportMiracleData(exportSection, exportType, exportFilePath);
        }

        /// <summary>
        /// Closes the wait dialog when the GSTR-2 worker ends, which lets GSTR2Export continue.
        /// </summary>
        private static void BwGstr2_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            GlobalClass.ddl.CloseDlg();
        }

        /// <summary>
        /// Shows a saved GSTR-2 JSON file in the viewer if it exists; a missing file returns
        /// silently after _lastError has been cleared.
        /// </summary>
        public static void Open_GSTR2_JsonFile_In_Form(string filepath)
        {
            GlobalClass._lastError = "";
            GSTR2.GSTR2Handler handler = new GSTR2.GSTR2Handler(filepath);
            if (File.Exists(filepath))
            {
                handler.ShowJsonFileInForm(filepath);
            }
        }
        #endregion

        #region Gstr3B Function
        /// <summary>
        /// Oldest GSTR-3B entry point. monthName is passed both as the month and as the file name
        /// prefix, with no financial year and no extra parameters.
        /// </summary>
        public static int ExportMiracleGstr3B(string gstin, string personName, string dbPath, string fYear, string monthName, string shortNm, int isReportStorage)
        {
            return GSTR3BExport(gstin, personName, dbPath, fYear, monthName, shortNm, monthName, "", isReportStorage == 1, "");
        }

        /// <summary>
        /// Forwards to GSTR3BExport without extra parameters, so lRestfold is false for this run.
        /// </summary>
        public static int ExportMiracleGstr3BNewOld(string gstin, string personName, string dbPath, string fYear, string monthName, string shortNm, string exportFileName_Prefix, string financialYear, int isReportStorage)
        {
            GlobalClass.WriteLog("start : GSTR3B : GT049 ", GlobalClass.LogType.Info);
            return GSTR3BExport(gstin, personName, dbPath, fYear, monthName, shortNm, exportFileName_Prefix, financialYear, isReportStorage == 1, "");
        }

        public static int ExportMiracleGstr3BNew(string gstin, string personName, string dbPath, string fYear, string monthName, string shortNm, string exportFileName_Prefix, string financialYear, int isReportStorage, string extraParam)
        {
            GlobalClass.WriteLog("start : GSTR3B : GT049 ", GlobalClass.LogType.Info);
            return GSTR3BExport(gstin, personName, dbPath, fYear, monthName, shortNm, exportFileName_Prefix, financialYear, isReportStorage == 1, extraParam);
        }

        /// <summary>
        /// GSTR-3B export. It resets lRestfold and reads RESTFOLD, requires the "3B" agreement
        /// form, and lets frm3BExpDlg choose type and path. It then runs G3BHandler on a worker and
        /// waits, and opens an Excel result if asked. fYear goes to the handler, while
        /// financialYear and the prefix go only to the dialog. No JSON viewer or validation grid is
        /// used.
        /// </summary>
        public static int GSTR3BExport(string gstin, string personName, string dbPath, string fYear, string monthName, string shortNm, string exportFileName_Prefix, string financialYear, bool isReportStorage, string extraParam)
        {
            try
            {
                GlobalClass.WriteLog("GSTR3B : GSTIN : " + gstin + ", personName : " + personName + ", DBPath : " + dbPath + ", fYear : " + fYear + ", monthName : " + monthName + ", ShortName : " + shortNm + ", ExportFileName : " + exportFileName_Prefix + ", Fin.Year : " + financialYear + ", R.Storage? : " + isReportStorage.ToString() + ", ExtraParam : " + extraParam, GlobalClass.LogType.Info);
                GlobalClass._lastError = "";
                GlobalClass.lRestfold = false;
                if (!string.IsNullOrEmpty(extraParam))
                {
                    extraParam = extraParam.Replace("'", "");
                    foreach (var item in extraParam.Split(new string[] { "#R#" }, StringSplitOptions.None))
                    {
                        string[] keys = item.Split(new string[] { "#C#" }, StringSplitOptions.None);
                        if (keys.Length == 2)
                        {
                            switch (keys[0].ToUpper())
                            {
                                case "RESTFOLD":
                                    GlobalClass.lRestfold = (keys[1] == "0" ? false : true);
                                    break;
                            }
                        }
                    }
                }
                GSTR1.FrmAgree fd = new GSTR1.FrmAgree(false, "3B");
                if (fd.ShowDialog() != DialogResult.OK)
                {
                    return 0;
                }
                bool Open_In_GenerateFile = false;
                fd.Close();
                GlobalClass.WriteLog(string.Format("Parameter Info :- Path:\"{0}\" ", dbPath), GlobalClass.LogType.Info);
                GSTR3B.frm3BExpDlg gfo = new GSTR3B.frm3BExpDlg(shortNm.Trim(), fYear, monthName, financialYear, exportFileName_Prefix, isReportStorage);

                int _expType;
                string exportFilePath = "";
                if (gfo.ShowDialog() == DialogResult.OK)
                {
                    _expType = gfo._expType;
                    exportFilePath = Path.Combine(gfo._path, gfo._filename);
                    Open_In_GenerateFile = gfo.openFile;
                    gfo.Close();
                }
                else
                {
                    gfo.Close();
                    return 0;
                }

                GlobalClass.WriteLog(string.Format("Export FilePath:\"{0}\" Export Type:\"{1}\" ", exportFilePath, _expType == 1 ? "Json" : _expType == 0 ? "Excel" : "Csv"), GlobalClass.LogType.Info);
                
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += BwGstr3B_DoWork;
                bw.RunWorkerCompleted += BwGstr3B_RunWorkerCompleted;
                // Positional: BwGstr3B_DoWork reads gstin, personName, fYear, monthName, dbPath,
                // type and path from indices 0 to 6.
                bw.RunWorkerAsync(new object[]{ 
                    gstin,
                    personName,
                    fYear, 
                    monthName, 
                    dbPath, 
                    _expType, 
                    exportFilePath
                });

                GlobalClass.ddl.ShowDlg();
                GlobalClass.ddl.ChangeTitle("Exporting Data. Please Wait...");

                if (Open_In_GenerateFile && Export_Result && File.Exists(exportFilePath))
                {
                    try
                    {
                        // Only Excel output (type 0) is opened; JSON and CSV files are left on
                        // disk.
                        if (_expType == 0)
                        {
                            Process.Start(exportFilePath);
                            GlobalClass.WriteLog(string.Format("Generated file opened:\"{0}\"", exportFilePath), GlobalClass.LogType.Info);
                        }
                    }
                    catch (Exception y)
                    {
                        GlobalClass.WriteLog(y, GlobalClass.LogType.Info);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return Convert.ToInt32(Export_Result);
        }

        /// <summary>
        /// Builds the G3BHandler. The value stored as FinancialYear is GSTR3BExport's fYear
        /// argument, not its financialYear parameter. This handler's ExportMiracleData takes the
        /// path first and the type second.
        /// </summary>
        private static void BwGstr3B_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] arg = e.Argument as object[];
            string gstin = Convert.ToString(arg[0]);
            string personName = Convert.ToString(arg[1]);
            string financialYear = Convert.ToString(arg[2]);
            string monthName = Convert.ToString(arg[3]);
            string dbPath = Convert.ToString(arg[4]);
            int exportType = Convert.ToInt32(arg[5]);
            string exportFilePath = Convert.ToString(arg[6]);
            GSTR3B.G3BHandler handler = new GSTR3B.G3BHandler(dbPath)
            {
                GSTIN = gstin,
                PersonName = personName,
                FinancialYear = financialYear,
                MonthName = monthName
            };
            Export_Result = handler.ExportMiracleData(exportFilePath, exportType);
        }

        /// <summary>
        /// Closes the wait dialog when the GSTR-3B worker ends.
        /// </summary>
        private static void BwGstr3B_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            GlobalClass.ddl.CloseDlg();
        }
        #endregion

        #region Gstr4 Function
        /// <summary>
        /// To export GSTR4 excel template or json from data available in specified path.
        /// </summary>
        /// <param name="gstin">Company GSTIN</param>
        /// <param name="dbPath">data file diractory path. Put seperate data for each month.</param>
        /// <param name="fYear">Financial year(YYYY/YY)</param>
        /// <param name="shortNm">Short name of company</param>
        /// <param name="isReportStorage">Show dialog of Report Storage.</param>
        public static int ExportMiracleGstr4(string gstin, string dbPath, string fYear, string shortNm, string monthName, int isReportStorage)
        {
            // monthName doubles as the file name prefix; no financial year is given to the dialog
            // and no extra parameters are passed.
            return GSTR4Export(gstin, dbPath, fYear, shortNm, monthName, monthName, "", isReportStorage == 1, "");
        }

        /// <summary>
        /// Forwards without extra parameters, so lRestfold is false for this run.
        /// </summary>
        public static int ExportMiracleGstr4NewOld(string gstin, string dbPath, string fYear, string shortNm, string monthName, string exportFileName_Prefix, string financialYear, int isReportStorage)
        {
            GlobalClass.WriteLog("Start : GSTR4 : GT024 ", GlobalClass.LogType.Info);
            return GSTR4Export(gstin, dbPath, fYear, shortNm, monthName, exportFileName_Prefix, financialYear, isReportStorage == 1, "");
        }

        public static int ExportMiracleGstr4New(string gstin, string dbPath, string fYear, string shortNm, string monthName, string exportFileName_Prefix, string financialYear, int isReportStorage, string extraParam)
        {
            GlobalClass.WriteLog("Start : GSTR4 : GT047 ", GlobalClass.LogType.Info);
            return GSTR4Export(gstin, dbPath, fYear, shortNm, monthName, exportFileName_Prefix, financialYear, isReportStorage == 1, extraParam);
        }

        /// <summary>
        /// GSTR-4 export. It first requires Excel to be creatable through COM interop: if
        /// IsExcelInstalled fails, _lastError is set and 0 returned before any form. RESTFOLD is
        /// read next, then the untagged agreement form and frmG4ExpDlg are shown, with the dialog's
        /// fourth argument false, unlike the GSTR-4A path. GSTR4Handler runs on a worker, and the
        /// result opens in Excel or in the GSTR-4 JSON viewer.
        /// </summary>
        public static int GSTR4Export(string gstin, string dbPath, string fYear, string shortNm, string monthName, string exportFileName_Prefix, string financialYear, bool isReportStorage, string extraParam)
        {
            try
            {
                GlobalClass.WriteLog("Start : GSTR4 : gstin : " + gstin + ", dbPath : " + dbPath + ", fYear : " + fYear + ", shortNm : " + shortNm + ", monthName : " + monthName + ", exportFileName_Prefix : " + exportFileName_Prefix + ", financialYear : " + financialYear + ", isReportStorage? : " + isReportStorage.ToString() + ", extraParam : " + extraParam, GlobalClass.LogType.Info);
                GlobalClass._lastError = "";
                // The Excel check comes before lRestfold is reset, so a run that stops here leaves
                // that flag as an earlier call set it.
                if (!IsExcelInstalled())
                {
                    GlobalClass._lastError = "Excel is not installed.";
                    return 0;
                }
                GlobalClass.lRestfold = false;
                if (!string.IsNullOrEmpty(extraParam))
                {
                    extraParam = extraParam.Replace("'", "");
                    foreach (var item in extraParam.Split(new string[] { "#R#" }, StringSplitOptions.None))
                    {
                        string[] keys = item.Split(new string[] { "#C#" }, StringSplitOptions.None);
                        if (keys.Length == 2)
                        {
                            switch (keys[0].ToUpper())
                            {
                                case "RESTFOLD":
                                    GlobalClass.lRestfold = (keys[1] == "0" ? false : true);
                                    break;
                            }
                        }
                    }
                }
                GSTR1.FrmAgree fd = new GSTR1.FrmAgree(false, "");
                if (fd.ShowDialog() != System.Windows.Forms.DialogResult.OK) { return 0; }

                bool Open_In_GenerateFile = false;
                fd.Close();
                GlobalClass.WriteLog(string.Format("Parameter Info :- Path:\"{0}\" ", dbPath), GlobalClass.LogType.Info);

                GSTR4.frmG4ExpDlg gfo = new GSTR4.frmG4ExpDlg(shortNm.Trim(), financialYear, exportFileName_Prefix, false, isReportStorage);
                int _expType;
                string exportFilePath = "";
                if (gfo.ShowDialog() == DialogResult.OK)
                {
                    _expType = gfo._expType;
                    exportFilePath = (Path.Combine(gfo._path, gfo._filename));
                    Open_In_GenerateFile = gfo.openFile;
                    gfo.Close();
                }
                else
                {
                    gfo.Close();
                    return 0;
                }

                GlobalClass.WriteLog(string.Format("Export FilePath:\"{0}\" Export Type:\"{1}\" ", exportFilePath, _expType == 1 ? "Json" : _expType == 0 ? "Excel" : "Csv"), GlobalClass.LogType.Info);

                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += BwGstr4_DoWork;
                bw.RunWorkerCompleted += BwGstr4_RunWorkerCompleted;
                // Positional values for BwGstr4_DoWork: gstin, fYear, dbPath, type, path and
                // monthName at indices 0 to 5.
                bw.RunWorkerAsync(new object[]{ 
                    gstin,
                    fYear, 
                    dbPath, 
                    _expType, 
                    exportFilePath,
                    monthName
                });

                GlobalClass.ddl.ShowDlg();
                GlobalClass.ddl.ChangeTitle("Exporting Data. Please Wait...");

                if (Open_In_GenerateFile && Export_Result && File.Exists(exportFilePath))
                {
                    try
                    {
                        if (_expType == 0)
                        {
                            Process.Start(exportFilePath);
                            GlobalClass.WriteLog(string.Format("Generated file opened:\"{0}\"", exportFilePath), GlobalClass.LogType.Info);
                        }
                        else if (_expType == 1)
                        {
                            GSTR4.GSTR4Handler handler = new GSTR4.GSTR4Handler(exportFilePath);
                            if (File.Exists(exportFilePath))
                            {
                                handler.ShowJsonFileInForm(exportFilePath);
                            }
                        }
                    }
                    catch (Exception y)
                    {
                        GlobalClass.WriteLog(y, GlobalClass.LogType.Info);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return Convert.ToInt32(Export_Result);
        }

        /// <summary>
        /// Builds GSTR4Handler with fYear as FinancialYear plus the month, and calls
        /// ExportMiracleData with false as its third argument. BwGstr4a_DoWork calls the same
        /// method with true and no month.
        /// </summary>
        private static void BwGstr4_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] arg = e.Argument as object[];
            string gstin = Convert.ToString(arg[0]);
            string financialYear = Convert.ToString(arg[1]);
            string dbPath = Convert.ToString(arg[2]);
            int exportType = Convert.ToInt32(arg[3]);
            string exportFilePath = Convert.ToString(arg[4]);
            string monthName = Convert.ToString(arg[5]);
            GSTR4.GSTR4Handler handler = new GSTR4.GSTR4Handler(dbPath)
            {
                GSTIN = gstin,
                FinancialYear = financialYear,
                MonthName = monthName
            };
            Export_Result = handler.ExportMiracleData(exportFilePath, exportType, false);
        }

        /// <summary>
        /// Closes the wait dialog. It is also the completion handler of the GSTR-4A worker.
        /// </summary>
        private static void BwGstr4_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            GlobalClass.ddl.CloseDlg();
        }
        #endregion

        #region Gstr4A Function
        /// <summary>
        /// To export GSTR4 excel template or json from data available in specified path.
        /// </summary>
        /// <param name="gstin">Company GSTIN</param>
        /// <param name="dbPath">data file diractory path. Put seperate data for each month.</param>
        /// <param name="fYear">Financial year(YYYY/YY)</param>
        /// <param name="shortNm">Short name of company</param>
        /// <param name="isReportStorage">Show dialog of Report Storage.</param>
        public static int ExportMiracleGSTR4AOld(string gstin, string dbPath, string fYear, string shortNm, string exportFileName_Prefix, int isReportStorage)
        {
            // Forwards to ExportMiracleGSTR4A_Wrapper with no extra parameters, so lRestfold ends
            // up false.
            GlobalClass.WriteLog("start : GSTR4A : GT048", GlobalClass.LogType.Info);
            return ExportMiracleGSTR4A_Wrapper(gstin, dbPath, fYear, shortNm, exportFileName_Prefix, isReportStorage, "");
        }

        public static int ExportMiracleGSTR4A(string gstin, string dbPath, string fYear, string shortNm, string exportFileName_Prefix, int isReportStorage, string extraParam)
        {
            GlobalClass.WriteLog("start : GSTR4A : GT048", GlobalClass.LogType.Info);
            return ExportMiracleGSTR4A_Wrapper(gstin, dbPath, fYear, shortNm, exportFileName_Prefix, isReportStorage, extraParam);
        }

        /// <summary>
        /// GSTR-4A export. Like GSTR4Export, it needs Excel through COM interop and reads RESTFOLD,
        /// but it shows no agreement form. The dialog is frmG4ExpDlg with its fourth argument true
        /// and fYear as the year. The worker uses GSTR4Handler in its true mode, and only an Excel
        /// result is opened, without a log line.
        /// </summary>
        public static int ExportMiracleGSTR4A_Wrapper(string gstin, string dbPath, string fYear, string shortNm, string exportFileName_Prefix, int isReportStorage, string extraParam)
        {
            try
            {
                GlobalClass.WriteLog("GSTR4A : GSTIN : " + gstin + ", DBPath : " + dbPath + ", fYear : " + fYear + ", ShortName : " + shortNm + ", ExportFileName : " + exportFileName_Prefix + ", R.Storage? : " + isReportStorage.ToString() + ", ExtraParam : " + extraParam, GlobalClass.LogType.Info);
                GlobalClass._lastError = "";
                if (!IsExcelInstalled())
                {
                    GlobalClass._lastError = "Excel is not installed.";
                    return 0;
                }
                GlobalClass.lRestfold = false;
                if (!string.IsNullOrEmpty(extraParam))
                {
                    extraParam = extraParam.Replace("'", "");
                    foreach (var item in extraParam.Split(new string[] { "#R#" }, StringSplitOptions.None))
                    {
                        string[] keys = item.Split(new string[] { "#C#" }, StringSplitOptions.None);
                        if (keys.Length == 2)
                        {
                            switch (keys[0].ToUpper())
                            {
                                case "RESTFOLD":
                                    GlobalClass.lRestfold = (keys[1] == "0" ? false : true);
                                    break;
                            }
                        }
                    }
                }

                bool Open_In_GenerateFile = false;
                GSTR4.frmG4ExpDlg gfo = new GSTR4.frmG4ExpDlg(shortNm.Trim(), fYear, exportFileName_Prefix, true, isReportStorage == 1);

                int _expType;
                string exportFilePath = "";
                if (gfo.ShowDialog() == DialogResult.OK)
                {
                    _expType = gfo._expType;
                    exportFilePath = (Path.Combine(gfo._path, gfo._filename));
                    Open_In_GenerateFile = gfo.openFile;
                    gfo.Close();
                }
                else
                {
                    gfo.Close();
                    return 0;
                }

                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += BwGstr4a_DoWork;
                // The GSTR-4 completion handler is reused, since all it does is close the wait
                // dialog.
                bw.RunWorkerCompleted += BwGstr4_RunWorkerCompleted;
                
                // Positional values for BwGstr4a_DoWork: gstin, fYear, dbPath, type and path at
                // indices 0 to 4.
                bw.RunWorkerAsync(new object[]{ 
                    gstin,
                    fYear, 
                    dbPath, 
                    _expType, 
                    exportFilePath
                });

                GlobalClass.ddl.ShowDlg();
                GlobalClass.ddl.ChangeTitle("Exporting Data. Please Wait...");

                if (Open_In_GenerateFile && Export_Result && File.Exists(exportFilePath))
                {
                    try
                    {
                        if (_expType == 0)
                        {
                            Process.Start(exportFilePath);
                        }
                    }
                    catch (Exception y)
                    {
                        GlobalClass.WriteLog(y, GlobalClass.LogType.Info);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return Convert.ToInt32(Export_Result);
        }

        /// <summary>
        /// Same handler as GSTR-4, but without MonthName and with true as the third
        /// ExportMiracleData argument.
        /// </summary>
        private static void BwGstr4a_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] arg = e.Argument as object[];
            string gstin = Convert.ToString(arg[0]);
            string financialYear = Convert.ToString(arg[1]);
            string dbPath = Convert.ToString(arg[2]);
            int exportType = Convert.ToInt32(arg[3]);
            string exportFilePath = Convert.ToString(arg[4]);
            GSTR4.GSTR4Handler handler = new GSTR4.GSTR4Handler(dbPath)
            {
                GSTIN = gstin,
                FinancialYear = financialYear
            };
            Export_Result = handler.ExportMiracleData(exportFilePath, exportType, true);
        }
        #endregion

        #region EWayBill Function
        /// <summary>
        /// To export EWayBill excel template or json from data available in specified path.
        /// </summary>
        /// <param name="dbPath">data file diractory path. Put seperate data for each month.</param>
        /// <param name="isReportStorage">Show dialog of Report Storage.</param>
        public static int ExportMiracleEWayBill(string gstin, int isTaxPayer, string legalName, string address, string place, string state, string pinCode, string dbPath, string shortNm, string billNo, int showAgreeForm, int isReportStorage)
        {
            // Older EWayBill entry point: shortNm is reused as the file name prefix and no
            // financial year is given.
            return EWAYBILLExport(gstin, isTaxPayer, legalName, address, place, state, pinCode, dbPath, shortNm, billNo, showAgreeForm, shortNm, "", isReportStorage == 1);
        }

        /// <summary>
        /// Forwards every argument unchanged, apart from turning isReportStorage 1 into true.
        /// </summary>
        public static int ExportMiracleEWayBillNew(string gstin, int isTaxPayer, string legalName, string address, string place, string state, string pinCode, string dbPath, string shortNm, string billNo, int showAgreeForm, string exportFileName_Prefix, string financialYear, int isReportStorage)
        {
            return EWAYBILLExport(gstin, isTaxPayer, legalName, address, place, state, pinCode, dbPath, shortNm, billNo, showAgreeForm, exportFileName_Prefix, financialYear, isReportStorage == 1);
        }

        /// <summary>
        /// EWayBill export. The agreement form, flagged true, is shown only when showAgreeForm is
        /// 1; frmEWayBillExpDlg then picks type and path. EWayBillHandler runs on a worker with the
        /// taxpayer or transporter details, and the result opens in Excel or in the EWayBill JSON
        /// viewer. No extra parameters are read and lRestfold is not touched.
        /// </summary>
        public static int EWAYBILLExport(string gstin, int isTaxPayer, string legalName, string address, string place, string state, string pinCode, string dbPath, string shortNm, string billNo, int showAgreeForm, string exportFileName_Prefix, string financialYear, bool isReportStorage)
        {
            try
            {
                GlobalClass._lastError = "";
                // Any value of showAgreeForm other than 1, including 2, skips the agreement form.
                if (showAgreeForm == 1)
                {
                    GSTR1.FrmAgree fd = new GSTR1.FrmAgree(true, "");
                    if (fd.ShowDialog() != DialogResult.OK)
                    {
                        return 0;
                    }
                    fd.Close();
                }
                bool Open_In_GenerateFile = false;

                GlobalClass.WriteLog(string.Format("Parameter Info :- Path:\"{0}\" ", dbPath), GlobalClass.LogType.Info);
                GSTR4.frmEWayBillExpDlg gfo = new GSTR4.frmEWayBillExpDlg(shortNm.Trim(), billNo, financialYear, exportFileName_Prefix, isReportStorage);

                int _expType;
                string exportFilePath = "";
                if (gfo.ShowDialog() == DialogResult.OK)
                {
                    _expType = gfo._expType;
                    exportFilePath = (Path.Combine(gfo._path, gfo._filename));
                    Open_In_GenerateFile = gfo.openFile;
                    gfo.Close();
                }
                else
                {
                    gfo.Close();
                    return 0;
                }

                GlobalClass.WriteLog(string.Format("Export FilePath:\"{0}\" Export Type:\"{1}\" ", exportFilePath, _expType == 1 ? "Json" : _expType == 0 ? "Excel" : "Csv"), GlobalClass.LogType.Info);

                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += bwEWayBill_DoWork;
                bw.RunWorkerCompleted += bwEWayBill_RunWorkerCompleted;
                // Ten positional values: bwEWayBill_DoWork reads dbPath, type and path from
                // indices 7 to 9 and the party details from 0 to 6, so the order here is fixed.
                bw.RunWorkerAsync(new object[]{gstin,
                    isTaxPayer,
                    legalName,
                    address,
                    place,
                    state, 
                    pinCode,
                    dbPath,
                    _expType,
                    exportFilePath
                });

                GlobalClass.ddl.ShowDlg();
                GlobalClass.ddl.ChangeTitle("Exporting Data. Please Wait...");

                if (Open_In_GenerateFile && Export_Result && File.Exists(exportFilePath))
                {
                    try
                    {
                        if (_expType == 0)
                        {
                            Process.Start(exportFilePath);
                            GlobalClass.WriteLog(string.Format("Generated file opened:\"{0}\"", exportFilePath), GlobalClass.LogType.Info);
                        }
                        else if (_expType == 1)
                        {
                            GlobalClass._lastError = "";
                            EWayBillHandler Ewaybillhandler = new EWayBillHandler(exportFilePath);
                            if (File.Exists(exportFilePath))
                            {
                                Ewaybillhandler.ShowJsonFileInForm(exportFilePath);
                            }
                        }
                    }
                    catch (Exception y)
                    {
                        GlobalClass.WriteLog(y, GlobalClass.LogType.Info);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return Convert.ToInt32(Export_Result);
        }

        /// <summary>
        /// Builds EWayBillHandler with trimmed party details and stores its outcome in
        /// Export_Result. isTaxPayer arrives as an int, and Convert.ToBoolean makes any non-zero
        /// value true.
        /// </summary>
        private static void bwEWayBill_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] arg = e.Argument as object[];
            string dbPath = Convert.ToString(arg[7]);
            int exportType = Convert.ToInt32(arg[8]);
            string exportFilePath = Convert.ToString(arg[9]);
            EWayBillHandler handler = new EWayBillHandler(dbPath)
            {
                MainGSTIN_or_TransporterId = Convert.ToString(arg[0]).Trim(),
                IsTaxPayer = Convert.ToBoolean(arg[1]),
                LegalName = Convert.ToString(arg[2]).Trim(),
                Address = Convert.ToString(arg[3]).Trim(),
                Place = Convert.ToString(arg[4]).Trim(),
                State = Convert.ToString(arg[5]).Trim(),
                PinCode = Convert.ToString(arg[6]).Trim()
            };
            // A pin code that is "0" after trimming is stored as empty text, while any other
            // value, such as a six-digit code, is kept as given.
            if (handler.PinCode == "0")
            {
                handler.PinCode = "";
            }
            Export_Result = handler.ExportMiracleData(exportFilePath, exportType);
        }

        private static void bwEWayBill_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            GlobalClass.ddl.CloseDlg();
        }
        #endregion

        #region ITC04 Function
        /// <summary>
        /// To export ITC04 excel template or json from data available in specified path.
        /// </summary>
        /// <param name="gstin">Company GSTIN</param>
        /// <param name="fYear">Financial year(YYYY/YY)</param>
        /// <param name="dbPath">data file diractory path. Put seperate data for each month.</param>
        /// <param name="shortNm">Short name of company</param>
        /// <param name="isReportStorage">Show dialog of Report Storage.</param>
        public static int ExportITC04(string gstin, int isSEZ, string fYear, string monthName, string dbPath, string shortNm, int isReportStorage)
        {
            // Oldest ITC-04 entry point: monthName also serves as the file name prefix, with no
            // financial year and no extra parameters.
            return ITC04Export(gstin, isSEZ, fYear, monthName, dbPath, shortNm, monthName, "", isReportStorage == 1, "");
        }

        public static int ExportITC04NewOld(string gstin, int isSEZ, string fYear, string monthName, string dbPath, string shortNm, string exportFileName_Prefix, string financialYear, int isReportStorage)
        {
            GlobalClass.WriteLog("start : ITC-04 : GT026", GlobalClass.LogType.Info);
            return ITC04Export(gstin, isSEZ, fYear, monthName, dbPath, shortNm, exportFileName_Prefix, financialYear, isReportStorage == 1, "");
        }

        public static int ExportITC04New(string gstin, int isSEZ, string fYear, string monthName, string dbPath, string shortNm, string exportFileName_Prefix, string financialYear, int isReportStorage, string extraParam)
        {
            GlobalClass.WriteLog("start : ITC-04 : GT050", GlobalClass.LogType.Info);
            return ITC04Export(gstin, isSEZ, fYear, monthName, dbPath, shortNm, exportFileName_Prefix, financialYear, isReportStorage == 1, extraParam);
        }

        /// <summary>
        /// ITC-04 export. It reads RESTFOLD, requires the "ITC" agreement form and gets type and
        /// path from frmITC04, which receives financialYear and the prefix. It then runs
        /// ITC04Handler on a worker with gstin, the SEZ flag, fYear and month, and opens only Excel
        /// output.
        /// </summary>
        public static int ITC04Export(string gstin, int isSEZ, string fYear, string monthName, string dbPath, string shortNm, string exportFileName_Prefix, string financialYear, bool isReportStorage, string extraParam)
        {
            try
            {
                GlobalClass._lastError = "";
                GlobalClass.WriteLog("ITC-04 : GSTIN : " + gstin + ", isSEZ : " + isSEZ.ToString() + ", fYear : " + fYear + ", monthName : " + monthName + ", DBPath : " + dbPath + ", ShortName : " + shortNm + ", ExportFileName : " + exportFileName_Prefix + ", financialYear? : " + financialYear + ", R.Storage? : " + isReportStorage.ToString() + ", ExtraParam : " + extraParam, GlobalClass.LogType.Info);
                bool Open_In_GenerateFile = false;
                GlobalClass.lRestfold = false;
                if (!string.IsNullOrEmpty(extraParam))
                {
                    extraParam = extraParam.Replace("'", "");
                    foreach (var item in extraParam.Split(new string[] { "#R#" }, StringSplitOptions.None))
                    {
                        string[] keys = item.Split(new string[] { "#C#" }, StringSplitOptions.None);
                        if (keys.Length == 2)
                        {
                            switch (keys[0].ToUpper())
                            {
                                case "RESTFOLD":
                                    GlobalClass.lRestfold = (keys[1] == "0" ? false : true);
                                    break;
                            }
                        }
                    }
                }
                GSTR1.FrmAgree fd = new GSTR1.FrmAgree(false, "ITC");
                if (fd.ShowDialog() != DialogResult.OK)
                {
                    return 0;
                }
                fd.Close();

                GlobalClass.WriteLog(string.Format("Parameter Info :- Path:\"{0}\" ", dbPath), GlobalClass.LogType.Info);
                ITC04.frmITC04 gfo = new ITC04.frmITC04(shortNm.Trim(), financialYear, exportFileName_Prefix, isReportStorage);

                int _expType;
                string exportFilePath = "";
                if (gfo.ShowDialog() == DialogResult.OK)
                {
                    _expType = gfo._expType;
                    exportFilePath = (Path.Combine(gfo._path, gfo._filename));
                    Open_In_GenerateFile = gfo.openFile;
                    gfo.Close();
                }
                else
                {
                    gfo.Close();
                    return 0;
                }

                GlobalClass.WriteLog(string.Format("Export FilePath:\"{0}\" Export Type:\"{1}\" ", exportFilePath, _expType == 1 ? "Json" : _expType == 0 ? "Excel" : "Csv"), GlobalClass.LogType.Info);

                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += bwITC04_DoWork;
                bw.RunWorkerCompleted += bwITC04_RunWorkerCompleted;
                // Positional values for bwITC04_DoWork: indices 0 to 3 hold the handler's identity
                // fields, and 4 to 6 hold dbPath, type and path.
                bw.RunWorkerAsync(new object[] { gstin,
                    isSEZ,
                    fYear,
                    monthName,
                    dbPath,
                    _expType,
                    exportFilePath
                });

                GlobalClass.ddl.ShowDlg();
                GlobalClass.ddl.ChangeTitle("Exporting Data. Please Wait...");

                if (Open_In_GenerateFile && Export_Result && File.Exists(exportFilePath))
                {
                    try
                    {
                        if (_expType == 0)
                        {
                            Process.Start(exportFilePath);
                            GlobalClass.WriteLog(string.Format("Generated file opened:\"{0}\"", exportFilePath), GlobalClass.LogType.Info);
                        }
                    }
                    catch (Exception y)
                    {
                        GlobalClass.WriteLog(y, GlobalClass.LogType.Info);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return Convert.ToInt32(Export_Result);
        }

        /// <summary>
        /// isSEZ arrives as an int at index 1, so Convert.ToBoolean treats any non-zero value as
        /// true. Text values are trimmed before they reach the handler.
        /// </summary>
        private static void bwITC04_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] arg = e.Argument as object[];
            string dbPath = Convert.ToString(arg[4]);
            int exportType = Convert.ToInt32(arg[5]);
            string exportFilePath = Convert.ToString(arg[6]);
            ITC04.ITC04Handler handler = new ITC04.ITC04Handler(dbPath)
            {
                GSTIN = Convert.ToString(arg[0]).Trim(),
                Is_SEZ = Convert.ToBoolean(arg[1]),
                FinancialYear = Convert.ToString(arg[2]).Trim(),
                MonthName = Convert.ToString(arg[3]).Trim()
            };
            Export_Result = handler.ExportMiracleData(exportFilePath, exportType);
        }

        private static void bwITC04_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            GlobalClass.ddl.CloseDlg();
        }
        #endregion

        #region DBF Function
        public static int GenerateDBFFromGSTR2AJson(string exportPath)
        {
            // Interactive GSTR-2A import: asks the user for the zip and passes a null gstin and no
            // year folder, so Is_GstinOpen is true and the zip is not copied anywhere.
            return GenerateDBFFromGSTR2AJson_New(exportPath, null, null, "Y", null);
        }

        public static int GenerateDBFFromGSTR2AJson_New(string exportPath, [Optional] string gstin, [Optional] string yearPath, [Optional]string isFileDialog, [Optional]string zipPath)
        {
            // Converts a GSTR-2A zip into DBF data under exportPath. It extracts the zip to the
            // temp folder, checks that the extracted name ends in .json, calls
            // ReadJsonAndCreateDBF, and on success copies the zip into yearPath\GSTR2A.
            // isFileDialog "Y" asks for the zip; any other value, including null, uses zipPath.
            // Returns 1 on success and 0 if exportPath is missing, no zip is chosen, extraction
            // yields no .json, the handler fails or anything throws before success.
            bool Result = false;
            // Is_GstinOpen is true when no year folder is given. It is passed on to
            // ReadJsonAndCreateDBF, and in the dialog branch it also decides whether the zip is
            // copied.
            bool Is_GstinOpen = string.IsNullOrWhiteSpace(yearPath);
            string extractedFilePath = "";
            try
            {
                // exportPath must be an existing folder, because the handler is built on it;
                // otherwise only a log entry is written and 0 is returned.
                if (Directory.Exists(exportPath))
                {
                    GlobalClass._lastError = "";
                    GSTR2.GSTR2AHandler Handler = new GSTR2.GSTR2AHandler(exportPath);

                    if (isFileDialog == "Y")
                    {
                        OpenFileDialog openFileDialog = new OpenFileDialog();
                        openFileDialog.Title = "Please select GSTR2A Zip file";
                        openFileDialog.Filter = "Zip File (*.zip)|*.zip";
                        if (openFileDialog.ShowDialog() == DialogResult.OK)
                        {
                            // The zip is unpacked into the user's temp folder. ExtractZipFile
                            // returns only the name of the last entry it wrote, so with several
                            // entries only that last one is checked and read.
                            var tempPath = Path.GetTempPath();
                            string extractedFileName = ExtractZipFile(openFileDialog.FileName, tempPath);
                            if (!string.IsNullOrEmpty(extractedFileName))
                            {
                                extractedFilePath = Path.Combine(tempPath, extractedFileName);
                                // The extension test ignores case, so "RETURNS.JSON" passes. A
                                // missing file or another extension is logged and leaves the
                                // result 0.
                                if (File.Exists(extractedFilePath)
                                        && Path.GetExtension(extractedFilePath).Equals(".json", StringComparison.OrdinalIgnoreCase))
                                {
                                    Result = Handler.ReadJsonAndCreateDBF(extractedFilePath, Path.GetFileName(openFileDialog.FileName), gstin, Is_GstinOpen);
                                    if (Result && !string.IsNullOrWhiteSpace(yearPath))
                                    {
                                        // On success, the chosen zip is copied to yearPath\GSTR2A,
                                        // overwriting a same-named file and creating the folder if
                                        // needed. For example, yearPath "D:\Data\FY" gives
                                        // "D:\Data\FY\GSTR2A\<zip name>".
                                        var selectedGSTR2AFolder = yearPath + "\\GSTR2A";
                                        Directory.CreateDirectory(selectedGSTR2AFolder);
                                        File.Copy(openFileDialog.FileName, selectedGSTR2AFolder + "\\" + Path.GetFileName(openFileDialog.FileName), true);
                                    }
                                }
                                else
                                {
                                    GlobalClass.WriteLog("Json file does not extracted from selected zip file.", GlobalClass.LogType.Error);
                                }
                            }
                        }
                        else
                        {
                            GlobalClass.WriteLog("Zip file is not selected.", GlobalClass.LogType.Error);
                        }
                    }
                    else
                    {
                        // Non-interactive branch: zipPath is needed, since a null or missing path
                        // makes ExtractZipFile return an empty name and the method returns 0
                        // without a further log line here.
                        var tempPath = Path.GetTempPath();
                        string extractedFileName = ExtractZipFile(zipPath, tempPath);
                        if (!string.IsNullOrEmpty(extractedFileName))
                        {
                            extractedFilePath = Path.Combine(tempPath, extractedFileName);
                            if (File.Exists(extractedFilePath)
                                    && Path.GetExtension(extractedFilePath).Equals(".json", StringComparison.OrdinalIgnoreCase))
                            {
                                Result = Handler.ReadJsonAndCreateDBF(extractedFilePath, Path.GetFileName(zipPath), gstin, Is_GstinOpen);
                                // Unlike the dialog branch, the copy to yearPath\GSTR2A follows
                                // every success, so this branch needs a yearPath.
                                if (Result)
                                {
                                    var selectedGSTR2AFolder = yearPath + "\\GSTR2A";
                                    Directory.CreateDirectory(selectedGSTR2AFolder);
                                    File.Copy(zipPath, selectedGSTR2AFolder + "\\" + Path.GetFileName(zipPath), true);
                                }
                            }
                            else
                            {
                                GlobalClass.WriteLog("Json file does not extracted from selected zip file.", GlobalClass.LogType.Error);
                            }
                        }
                    }
                }
                else
                {
                    GlobalClass.WriteLog(string.Format("Export directory path \"{0}\" does not exists.", exportPath), GlobalClass.LogType.Error);
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged. If copying throws after a successful conversion,
                // Result is already true and 1 is still returned.
                GlobalClass.WriteLog(ex.Message, GlobalClass.LogType.Error);
            }
            finally
            {
                // The extracted JSON is deleted from the temp folder whatever the outcome, and a
                // failed delete is ignored.
                try
                {
                    if (File.Exists(extractedFilePath))
                    {
                        File.Delete(extractedFilePath);
                    }
                }
                catch
                {

                }
            }
            return Convert.ToInt32(Result);
        }

        /// <summary>
        /// This function for WEB APP to generate DBF only for selected gstin.
        /// </summary>
        /// <param name="exportPath">Location of Json File</param>
        /// <param name="gstin">Selected Gstin</param>
        /// <param name="isFileDialog">S for Select File</param>
        /// <returns>1 for Success, 0 for Failure</returns>
        public static int WebGenerateDBFFromGSTR2AJson_New(string exportPath, [Optional]string gstin, [Optional]string isFileDialog)
        {
            // Reads GSTR-2A JSON files from a folder instead of a zip. The folder must hold at
            // least one *.json file at its top level before ReadJsonAndCreateDBF_New is called
            // with the folder and gstin. Returns 1 on that call's success, otherwise 0.
            bool Result = false;
            string extractedFilePath = "";
            try
            {
                // exportPath must exist even when the folder picker is used, because the handler
                // is built on it.
                if (Directory.Exists(exportPath))
                {
                    GlobalClass._lastError = "";
                    GSTR2.GSTR2AHandler Handler = new GSTR2.GSTR2AHandler(exportPath);

                    // Only the exact value "Y" opens the folder picker; anything else, including
                    // null, reads exportPath itself.
                    if (isFileDialog == "Y")
                    {
                        FolderBrowserDialog fbd = new FolderBrowserDialog();

                        if (fbd.ShowDialog() == DialogResult.OK)
                        {
                            if (Directory.GetFiles(fbd.SelectedPath, "*.json").Length != 0)
                                Result = Handler.ReadJsonAndCreateDBF_New(fbd.SelectedPath, gstin);
                            else
                                GlobalClass.WriteLog("Json file does not available from selected directory.", GlobalClass.LogType.Error);
                        }
                        else
                        {
                            GlobalClass.WriteLog("Directory is not selected.", GlobalClass.LogType.Error);
                        }
                    }
                    else
                    {
                        if (Directory.GetFiles(exportPath, "*.json").Length != 0)
                            Result = Handler.ReadJsonAndCreateDBF_New(exportPath, gstin);
                        else
                            GlobalClass.WriteLog("Json file not availble in Selected Directory.", GlobalClass.LogType.Error);
                    }
                }
                else
                {
                    GlobalClass.WriteLog(string.Format("Export directory path \"{0}\" does not exists.", exportPath), GlobalClass.LogType.Error);
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex.Message, GlobalClass.LogType.Error);
            }
            finally
            {
                try
                {
                    if (File.Exists(extractedFilePath))
                    {
                        File.Delete(extractedFilePath);
                    }
                }
                catch { }
            }
            return Convert.ToInt32(Result);

        }

        public static int GenerateDBFFromGSTR2BJson(string exportPath)
        {
            // Interactive GSTR-2B import with a null GSTIN, no year folder and no zip path.
            return GenerateDBFFromGSTR2BJson_New(exportPath, null, null, "Y", null);
        }

        public static int GenerateDBFFromGSTR2BJson_New(string exportPath, [Optional] string gstin, [Optional] string yearPath, [Optional] string isFileDialog, [Optional] string zipPath)
        {
            // Same flow as GenerateDBFFromGSTR2AJson_New, but for GSTR-2B. The file dialog also
            // accepts a bare .json file, and the copy goes to yearPath\GSTR2B. The arguments are
            // logged first.
            GlobalClass.WriteLog("GT91.GT035 -> GSTIN : exportPath : " + exportPath + ", gstin : " + gstin + ", yearPath : " + yearPath + ", isFileDialog : " + isFileDialog + ", zipPath : " + zipPath, GlobalClass.LogType.Info);
            bool Result = false;
            bool Is_GstinOpen = string.IsNullOrWhiteSpace(yearPath);
            string extractedFilePath = "";
            try
            {
                if (Directory.Exists(exportPath))
                {
                    GlobalClass._lastError = "";
                    GSTR2B.GSTR2BHandler handler = new GSTR2B.GSTR2BHandler(exportPath);

                    if (isFileDialog == "Y")
                    {
                        OpenFileDialog openFileDialog = new OpenFileDialog();
                        openFileDialog.Title = "Please select GSTR2B Zip/Json file";
                        openFileDialog.Filter = "Zip/Json File (*.zip;*.json)|*.zip;*.json";
                        if (openFileDialog.ShowDialog() == DialogResult.OK)
                        {
                            // A .json choice skips extraction: the file is copied into the temp
                            // folder under its own name, so the same path check, conversion and
                            // temp clean-up apply as for a zip. This copy does not overwrite; a
                            // same-named file already in the temp folder makes it throw, the outer
                            // catch logs that, and 0 is returned.
                            bool Is_Json = Path.GetExtension(openFileDialog.FileName).Equals(".json", StringComparison.OrdinalIgnoreCase);
                            var tempPath = Path.GetTempPath();
                            if (Is_Json)
                            {
                                File.Copy(openFileDialog.FileName, tempPath + "\\" + Path.GetFileName(openFileDialog.FileName));
                            }
                            // For a zip, the name is that of the last entry ExportZipFile wrote;
                            // for JSON, it is the chosen file's own name.
                            string extractedFileName = Is_Json ? Path.GetFileName(openFileDialog.FileName) : ExtractZipFile(openFileDialog.FileName, tempPath);
                            if (!string.IsNullOrEmpty(extractedFileName))
                            {
                                extractedFilePath = Path.Combine(tempPath, extractedFileName);
                                if (File.Exists(extractedFilePath)
                                        && Path.GetExtension(extractedFilePath).Equals(".json", StringComparison.OrdinalIgnoreCase))
                                {
                                    Result = handler.ReadJsonAndCreateDBF(extractedFilePath, Path.GetFileName(openFileDialog.FileName), gstin, Is_GstinOpen);
                                    if (Result && !string.IsNullOrWhiteSpace(yearPath))
                                    {
                                        var selectedGSTR2BFolder = yearPath + "\\GSTR2B";
                                        Directory.CreateDirectory(selectedGSTR2BFolder);
                                        // The chosen file itself, zip or JSON, is what gets copied
                                        // into yearPath\GSTR2B.
                                        File.Copy(openFileDialog.FileName, selectedGSTR2BFolder + "\\" + Path.GetFileName(openFileDialog.FileName), true);
                                    }
                                }
                                else
                                {
                                    GlobalClass.WriteLog("Json file does not extracted from selected zip file.", GlobalClass.LogType.Error);
                                }
                            }
                        }
                        else
                        {
                            GlobalClass.WriteLog("Zip/Json file is not selected.", GlobalClass.LogType.Error);
                        }
                    }
                    else
                    {
                        var tempPath = Path.GetTempPath();
                        // The non-interactive branch takes only a zip in zipPath. A plain JSON
                        // path would not open as a zip, ExtractZipFile would return an empty name,
                        // and 0 would result.
                        string extractedFileName = ExtractZipFile(zipPath, tempPath);
                        if (!string.IsNullOrEmpty(extractedFileName))
                        {
                            extractedFilePath = Path.Combine(tempPath, extractedFileName);
                            if (File.Exists(extractedFilePath)
                                    && Path.GetExtension(extractedFilePath).Equals(".json", StringComparison.OrdinalIgnoreCase))
                            {
                                Result = handler.ReadJsonAndCreateDBF(extractedFilePath, Path.GetFileName(zipPath), gstin, Is_GstinOpen);
                                // As in the GSTR-2A branch, the copy follows every success, so
                                // yearPath is needed here.
                                if (Result)
                                {
                                    var selectedGSTR2BFolder = yearPath + "\\GSTR2B";
                                    Directory.CreateDirectory(selectedGSTR2BFolder);
                                    File.Copy(zipPath, selectedGSTR2BFolder + "\\" + Path.GetFileName(zipPath), true);
                                }
                            }
                            else
                            {
                                GlobalClass.WriteLog("Json file does not extracted from selected zip file.", GlobalClass.LogType.Error);
                            }
                        }
                    }
                }
                else
                {
                    GlobalClass.WriteLog(string.Format("Export directory path \"{0}\" does not exists.", exportPath), GlobalClass.LogType.Error);
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex.Message, GlobalClass.LogType.Error);
            }
            finally
            {
                try
                {
                    // Removes the temp copy or the extracted JSON; errors while deleting are
                    // ignored.
                    if (File.Exists(extractedFilePath))
                    {
                        File.Delete(extractedFilePath);
                    }
                }
                catch
                {

                }
            }
            return Convert.ToInt32(Result);
        }
        #endregion

        #region Gstr2B Match Function
        public static int ExportMiracleGstr2bMatchOld(string fp, string financialYear, string dbPath, string exportFileName_Prefix, int isReportStorage)
        {
            GlobalClass.WriteLog("start : GSTR2B : GT036", GlobalClass.LogType.Info);
            // Forwards with no extra parameters. lRestfold then keeps whatever value an earlier
            // call left, since the wrapper assigns it only when RESTFOLD is passed.
            return ExportMiracleGstr2bMatch_Wrapper(fp, financialYear, dbPath, exportFileName_Prefix, isReportStorage, "");
        }

        public static int ExportMiracleGstr2bMatch(string fp, string financialYear, string dbPath, string exportFileName_Prefix, int isReportStorage, string extraParam)
        {
            GlobalClass.WriteLog("start : GSTR2B : GT053", GlobalClass.LogType.Info);
            return ExportMiracleGstr2bMatch_Wrapper(fp, financialYear, dbPath, exportFileName_Prefix, isReportStorage, extraParam);
        }

        /// <summary>
        /// GSTR-2B match report. It reads RESTFOLD, shows FrmG2BMatExp without an agreement form,
        /// runs GSTR2BMatchHandler on a worker with the return period, and opens only Excel output.
        /// Returns Export_Result as 1 or 0, or 0 when the dialog is cancelled.
        /// </summary>
        public static int ExportMiracleGstr2bMatch_Wrapper(string fp, string financialYear, string dbPath, string exportFileName_Prefix, int isReportStorage, string extraParam)
        {
            try
            {
                GlobalClass._lastError = "";
                GlobalClass.WriteLog("GSTR2B : FP : " + fp + ", financialYear : " + financialYear + ", DBPath : " + dbPath + ", ExportFileName : " + exportFileName_Prefix + isReportStorage.ToString() + ", ExtraParam : " + extraParam, GlobalClass.LogType.Info);
                int exportType;
                if (!string.IsNullOrEmpty(extraParam))
                {
                    extraParam = extraParam.Replace("'", "");
                    foreach (var item in extraParam.Split(new string[] { "#R#" }, StringSplitOptions.None))
                    {
                        string[] keys = item.Split(new string[] { "#C#" }, StringSplitOptions.None);
                        if (keys.Length == 2)
                        {
                            switch (keys[0].ToUpper())
                            {
                                case "RESTFOLD":
                                    GlobalClass.lRestfold = (keys[1] == "0" ? false : true);
                                    break;
                            }
                        }
                    }
                }
                bool Open_In_GenerateFile = false;
                GSTR2BMatch.FrmG2BMatExp gfo = new GSTR2BMatch.FrmG2BMatExp(financialYear, exportFileName_Prefix, isReportStorage == 1);
                if (gfo.ShowDialog() == DialogResult.OK)
                {
                    exportType = gfo._expType;
                    // After OK, exportFileName_Prefix is replaced by the full chosen path; that
                    // value is what the worker writes to and what the open step checks.
                    exportFileName_Prefix = Path.Combine(gfo._path, gfo._filename);
                    Open_In_GenerateFile = gfo.openFile;
                    gfo.Close();
                }
                else
                {
                    gfo.Close();
                    return 0;
                }

                GlobalClass.WriteLog(string.Format("Export FilePath:\"{0}\" Export Type:\"{1}\" ", exportFileName_Prefix, exportType == 1 ? "Json" : exportType == 0 ? "Excel" : "Csv"), GlobalClass.LogType.Info);

                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += Bwg2bm_DoWork;
                bw.RunWorkerCompleted += Bwg2bm_RunWorkerCompleted;
                // Positional values for Bwg2bm_DoWork: dbPath, type, full path and return period
                // at indices 0 to 3.
                bw.RunWorkerAsync(new object[]{ 
                    dbPath, 
                    exportType, 
                    exportFileName_Prefix, 
                    fp
                });

                GlobalClass.ddl.ShowDlg();
                GlobalClass.ddl.ChangeTitle("Exporting Data. Please Wait...");

                if (Open_In_GenerateFile && Export_Result && File.Exists(exportFileName_Prefix))
                {
                    try
                    {
                        if (exportType == 0)
                        {
                            Process.Start(exportFileName_Prefix);
                            GlobalClass.WriteLog(string.Format("Generated file opened:\"{0}\"", exportFileName_Prefix), GlobalClass.LogType.Info);
                        }
                    }
                    catch (Exception y)
                    {
                        GlobalClass.WriteLog(y, GlobalClass.LogType.Info);
                    }
                }

            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return Convert.ToInt32(Export_Result);
        }
        private static void Bwg2bm_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            GlobalClass.ddl.CloseDlg();
        }

        /// <summary>
        /// Sets only ReturnPeriod on the handler. Here ExportMiracleData takes the type before the
        /// path, the reverse of most handlers in this class.
        /// </summary>
        private static void Bwg2bm_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] arg = e.Argument as object[];
            string dbPath = Convert.ToString(arg[0]);
            int exportType = Convert.ToInt32(arg[1]);
            string exportFilePath = Convert.ToString(arg[2]);
            GSTR2BMatch.GSTR2BMatchHandler handler = new GSTR2BMatch.GSTR2BMatchHandler(dbPath)
            {
                ReturnPeriod = Convert.ToString(arg[3])
            };
            Export_Result = handler.ExportMiracleData(exportType, exportFilePath);
        }
        #endregion

        #region WebJsonGeneration
        /// <summary>
        /// This function for WEB APP to generate DBF only for selected gstin.
        /// </summary>
        /// <param name="exportPath">Location of Json File</param>
        /// <param name="gstin">Selected Gstin</param>
        /// <param name="isFileDialog">S for Select File</param>
        /// <returns>1 for Success, 0 for Failure</returns>
        public static int WebGenerateDBFFromGSTR2BJson_New(string exportPath, [Optional] string gstin, [Optional] string isFileDialog)
        {
            // Folder-based GSTR-2B import matching WebGenerateDBFFromGSTR2AJson_New. Only "Y"
            // opens the folder picker, the folder must contain a top-level *.json file, and
            // ReadJsonAndCreateDBF_New receives the folder and gstin. Returns 1 on its success,
            // else 0.
            bool Result = false;
            string mainzipfile = "";

            try
            {
                if (Directory.Exists(exportPath))
                {
                    GlobalClass._lastError = "";
                    GSTR2B.GSTR2BHandler handler = new GSTR2B.GSTR2BHandler(exportPath);

                    if (isFileDialog == "Y")
                    {
                        FolderBrowserDialog fbd = new FolderBrowserDialog();

                        if (fbd.ShowDialog() == DialogResult.OK)
                        {
                            if (Directory.GetFiles(fbd.SelectedPath, "*.json").Length != 0)
                                Result = handler.ReadJsonAndCreateDBF_New(fbd.SelectedPath, gstin);
                            else
                                GlobalClass.WriteLog("Json file does not available from selected directory.", GlobalClass.LogType.Error);
                        }
                        else
                        {
                            GlobalClass.WriteLog("Directory is not selected.", GlobalClass.LogType.Error);
                        }
                    }
                    else
                    {
                        if (Directory.GetFiles(exportPath, "*.json").Length != 0)
                            Result = handler.ReadJsonAndCreateDBF_New(exportPath, gstin);
                        else
                            GlobalClass.WriteLog("Json file not availble in Selected Directory.", GlobalClass.LogType.Error);

                    }
                }
                else
                {
                    GlobalClass.WriteLog(string.Format("Export directory path \"{0}\" does not exists.", exportPath), GlobalClass.LogType.Error);
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex.Message, GlobalClass.LogType.Error);
            }
            finally
            {
                try
                {
                    if (File.Exists(mainzipfile))
                    {
                        File.Delete(mainzipfile);
                    }
                }
                catch { }
            }
            return Convert.ToInt32(Result);

        }
        #endregion

        #region GSTR9 Functions
        public static int ExportMiracleGstr9Old(string gstin, string dbPath, string shortNm, string exportFileName_Prefix, string financialYear, string fullFinancialYear, int isReportStorage)
        {
            GlobalClass.WriteLog("start : GSTR9 : GT018", GlobalClass.LogType.Info);
            // Forwards without extra parameters; lRestfold then keeps whatever an earlier call
            // left.
            return ExportMiracleGstr9_Wrapper(gstin, dbPath, shortNm, exportFileName_Prefix, financialYear, fullFinancialYear, isReportStorage, "");
        }

        public static int ExportMiracleGstr9(string gstin, string dbPath, string shortNm, string exportFileName_Prefix, string financialYear, string fullFinancialYear, int isReportStorage, string extraParam)
        {
            GlobalClass.WriteLog("start : GSTR9 : GT051", GlobalClass.LogType.Info);
            return ExportMiracleGstr9_Wrapper(gstin, dbPath, shortNm, exportFileName_Prefix, financialYear, fullFinancialYear, isReportStorage, extraParam);
        }

        /// <summary>
        /// GSTR-9 annual export. It reads RESTFOLD when given, without resetting it first, and
        /// requires the "G9" agreement form. It passes both financialYear and fullFinancialYear to
        /// frmG9ExpDlg, then runs GSTR9Handler with gstin and financialYear only. Excel output is
        /// opened on request.
        /// </summary>
        public static int ExportMiracleGstr9_Wrapper(string gstin, string dbPath, string shortNm, string exportFileName_Prefix, string financialYear, string fullFinancialYear, int isReportStorage, string extraParam)
        {
            try
            {
                GlobalClass.WriteLog(string.Format("GSTR9 : gstin : " + gstin + ", dbPath : " + dbPath + ", shortNm : " + shortNm + ", exportFileName_Prefix : " + exportFileName_Prefix + ", financialYear : " + financialYear + ", fullFinancialYear : " + fullFinancialYear + ", isReportStorage? : " + isReportStorage.ToString() + ", extraParam : " + extraParam), GlobalClass.LogType.Info);
                GlobalClass._lastError = "";
                if (!string.IsNullOrEmpty(extraParam))
                {
                    extraParam = extraParam.Replace("'", "");
                    foreach (var item in extraParam.Split(new string[] { "#R#" }, StringSplitOptions.None))
                    {
                        string[] keys = item.Split(new string[] { "#C#" }, StringSplitOptions.None);
                        if (keys.Length == 2)
                        {
                            switch (keys[0].ToUpper())
                            {
                                case "RESTFOLD":
                                    GlobalClass.lRestfold = (keys[1] == "0" ? false : true);
                                    break;
                            }
                        }
                    }
                }
                GSTR1.FrmAgree fd = new GSTR1.FrmAgree(false, "G9");
                if (fd.ShowDialog() != DialogResult.OK)
                {
                    return 0;
                }
                bool Open_In_GenerateFile = false;
                fd.Close();
                GSTR9.frmG9ExpDlg gfo = new GSTR9.frmG9ExpDlg(shortNm.Trim(), financialYear, exportFileName_Prefix, fullFinancialYear, isReportStorage == 1);

                int _expType;
                string exportFilePath = "";
                if (gfo.ShowDialog() == DialogResult.OK)
                {
                    _expType = gfo._expType;
                    exportFilePath = (Path.Combine(gfo._path, gfo._filename));
                    Open_In_GenerateFile = gfo.openFile;
                    gfo.Close();
                }
                else
                {
                    gfo.Close();
                    return 0;
                }

                GlobalClass.WriteLog(string.Format("Export FilePath:\"{0}\" Export Type:\"{1}\" ", exportFilePath, _expType == 1 ? "Json" : _expType == 0 ? "Excel" : "Csv"), GlobalClass.LogType.Info);

                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += BwGstr9_DoWork;
                bw.RunWorkerCompleted += BwGstr9_RunWorkerCompleted;
                // Positional values for BwGstr9_DoWork: gstin, financialYear, dbPath, type and
                // path at indices 0 to 4.
                bw.RunWorkerAsync(new object[]{ 
                    gstin,
                    financialYear, 
                    dbPath, 
                    _expType, 
                    exportFilePath
                });

                GlobalClass.ddl.ShowDlg();
                GlobalClass.ddl.ChangeTitle("Exporting Data. Please Wait...");

                if (Open_In_GenerateFile && Export_Result && File.Exists(exportFilePath))
                {
                    try
                    {
                        if (_expType == 0)
                        {
                            Process.Start(exportFilePath);
                            GlobalClass.WriteLog(string.Format("Generated file opened:\"{0}\"", exportFilePath), GlobalClass.LogType.Info);
                        }
                    }
                    catch (Exception y)
                    {
                        GlobalClass.WriteLog(y, GlobalClass.LogType.Info);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return Convert.ToInt32(Export_Result);
        }

        private static void BwGstr9_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] arg = e.Argument as object[];
            string gstin = Convert.ToString(arg[0]);
            string financialYear = Convert.ToString(arg[1]);
            string dbPath = Convert.ToString(arg[2]);
            int exportType = Convert.ToInt32(arg[3]);
            string exportFilePath = Convert.ToString(arg[4]);
            GSTR9.GSTR9Handler handler = new GSTR9.GSTR9Handler(dbPath)
            {
                GSTIN = gstin,
                FinancialYear = financialYear
            };
            Export_Result = handler.ExportMiracleData(exportFilePath, exportType);
        }

        private static void BwGstr9_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            GlobalClass.ddl.CloseDlg();
        }
        #endregion

        #region Gstr2A Match Function
        public static int ExportMiracleGstr2aMatchOld(string fp, string financialYear, string dbPath, string exportFileName_Prefix, int isReportStorage)
        {
            GlobalClass.WriteLog("start : GSTR2A Match : GT028", GlobalClass.LogType.Info);
            // Forwards without extra parameters; lRestfold is left as an earlier call set it.
            return ExportMiracleGstr2aMatch_Wrapper(fp, financialYear, dbPath, exportFileName_Prefix, isReportStorage, "");
        }

        public static int ExportMiracleGstr2aMatch(string fp, string financialYear, string dbPath, string exportFileName_Prefix, int isReportStorage, string extraParam)
        {
            GlobalClass.WriteLog("start : GSTR2A Match : GT052", GlobalClass.LogType.Info);
            return ExportMiracleGstr2aMatch_Wrapper(fp, financialYear, dbPath, exportFileName_Prefix, isReportStorage, extraParam);
        }

        /// <summary>
        /// GSTR-2A match report, built like the GSTR-2B one. RESTFOLD is read when passed,
        /// FrmG2AMatExp is shown without an agreement form, and GSTR2AMatchHandler gets the return
        /// period. The chosen path replaces exportFileName_Prefix after OK, and only Excel output
        /// is opened.
        /// </summary>
        public static int ExportMiracleGstr2aMatch_Wrapper(string fp, string financialYear, string dbPath, string exportFileName_Prefix, int isReportStorage, string extraParam)
        {
            try
            {
                GlobalClass.WriteLog("GSTR2A Match :  FP : " + fp + ", financialYear : " + financialYear + ", DBPath : " + dbPath + ", ExportFileName : " + exportFileName_Prefix + ", R.Storage? : " + isReportStorage.ToString() + ", ExtraParam : " + extraParam, GlobalClass.LogType.Info);
                GlobalClass._lastError = "";
                int exportType;
                if (!string.IsNullOrEmpty(extraParam))
                {
                    extraParam = extraParam.Replace("'", "");
                    foreach (var item in extraParam.Split(new string[] { "#R#" }, StringSplitOptions.None))
                    {
                        string[] keys = item.Split(new string[] { "#C#" }, StringSplitOptions.None);
                        if (keys.Length == 2)
                        {
                            switch (keys[0].ToUpper())
                            {
                                case "RESTFOLD":
                                    GlobalClass.lRestfold = (keys[1] == "0" ? false : true);
                                    break;
                            }
                        }
                    }
                }

                bool Open_In_GenerateFile = false;
                GSTR2A_Match.FrmG2AMatExp gfo = new GSTR2A_Match.FrmG2AMatExp(financialYear, exportFileName_Prefix, isReportStorage == 1);
                if (gfo.ShowDialog() == DialogResult.OK)
                {
                    exportType = gfo._expType;
                    exportFileName_Prefix = Path.Combine(gfo._path, gfo._filename);
                    Open_In_GenerateFile = gfo.openFile;
                    gfo.Close();
                }
                else
                {
                    gfo.Close();
                    return 0;
                }

                GlobalClass.WriteLog(string.Format("Export FilePath:\"{0}\" Export Type:\"{1}\" ", exportFileName_Prefix, exportType == 1 ? "Json" : exportType == 0 ? "Excel" : "Csv"), GlobalClass.LogType.Info);

                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += Bwg2am_DoWork;
                bw.RunWorkerCompleted += Bwg2am_RunWorkerCompleted;
                bw.RunWorkerAsync(new object[]{ 
                    dbPath, 
                    exportType, 
                    exportFileName_Prefix, 
                    fp
                });

                GlobalClass.ddl.ShowDlg();
                GlobalClass.ddl.ChangeTitle("Exporting Data. Please Wait...");

                if (Open_In_GenerateFile && Export_Result && File.Exists(exportFileName_Prefix))
                {
                    try
                    {
                        if (exportType == 0)
                        {
                            Process.Start(exportFileName_Prefix);
                            GlobalClass.WriteLog(string.Format("Generated file opened:\"{0}\"", exportFileName_Prefix), GlobalClass.LogType.Info);
                        }
                    }
                    catch (Exception y)
                    {
                        GlobalClass.WriteLog(y, GlobalClass.LogType.Info);
                    }
                }

            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return Convert.ToInt32(Export_Result);
        }
        private static void Bwg2am_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            GlobalClass.ddl.CloseDlg();
        }

        /// <summary>
        /// As in Bwg2bm_DoWork, the type comes before the path in the ExportMiracleData call.
        /// </summary>
        private static void Bwg2am_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] arg = e.Argument as object[];
            string dbPath = Convert.ToString(arg[0]);
            int exportType = Convert.ToInt32(arg[1]);
            string exportFilePath = Convert.ToString(arg[2]);
            GSTR2A_Match.GSTR2AMatchHandler handler = new GSTR2A_Match.GSTR2AMatchHandler(dbPath)
            {
                ReturnPeriod = Convert.ToString(arg[3])
            };
            Export_Result = handler.ExportMiracleData(exportType, exportFilePath);
        }
        #endregion

        #region GSTR9A Function
        public static int ExportMiracleGstr9AOld(string gstin, string dbPath, string shortNm, string exportFileName_Prefix, string financialYear, string fullFinancialYear, int isReportStorage)
        {
            GlobalClass.WriteLog("Start : GSTR9A : GT019", GlobalClass.LogType.Info);
            // Forwards without extra parameters; lRestfold keeps its earlier value.
            return ExportMiracleGstr9A_Wrapper(gstin, dbPath, shortNm, exportFileName_Prefix, financialYear, fullFinancialYear, isReportStorage, "");
        }

        public static int ExportMiracleGstr9A(string gstin, string dbPath, string shortNm, string exportFileName_Prefix, string financialYear, string fullFinancialYear, int isReportStorage, string extraParam)
        {
            GlobalClass.WriteLog("Start : GSTR9A : GT045", GlobalClass.LogType.Info);
            return ExportMiracleGstr9A_Wrapper(gstin, dbPath, shortNm, exportFileName_Prefix, financialYear, fullFinancialYear, isReportStorage, extraParam);
        }

        /// <summary>
        /// GSTR-9A export with the same stages as GSTR-9, but using the untagged agreement form,
        /// frmG9AExpDlg and GSTR9AHandler. fullFinancialYear goes only to the dialog.
        /// </summary>
        public static int ExportMiracleGstr9A_Wrapper(string gstin, string dbPath, string shortNm, string exportFileName_Prefix, string financialYear, string fullFinancialYear, int isReportStorage, string extraParam)
        {
            try
            {
                GlobalClass.WriteLog("Start : GSTR9A : GSTIN : " + gstin + ", dbPath : " + dbPath + ", shortNm : " + shortNm + ", exportfileName Prefix : " + exportFileName_Prefix + ", financialYear : " + financialYear + ", financialYear : " + fullFinancialYear + ", ReportStorage : " + isReportStorage.ToString() + ", extraParam : " + extraParam, GlobalClass.LogType.Info);
                GlobalClass._lastError = "";
                if (!string.IsNullOrEmpty(extraParam))
                {
                    extraParam = extraParam.Replace("'", "");
                    foreach (var item in extraParam.Split(new string[] { "#R#" }, StringSplitOptions.None))
                    {
                        string[] keys = item.Split(new string[] { "#C#" }, StringSplitOptions.None);
                        if (keys.Length == 2)
                        {
                            switch (keys[0].ToUpper())
                            {
                                case "RESTFOLD":
                                    GlobalClass.lRestfold = (keys[1] == "0" ? false : true);
                                    break;
                            }
                        }
                    }
                }
                GSTR1.FrmAgree fd = new GSTR1.FrmAgree(false, "");
                if (fd.ShowDialog() != DialogResult.OK)
                {
                    return 0;
                }
                bool Open_In_GenerateFile = false;
                fd.Close();
                GSTR9A.frmG9AExpDlg gfo = new GSTR9A.frmG9AExpDlg(shortNm.Trim(), financialYear, exportFileName_Prefix, fullFinancialYear, isReportStorage == 1);

                int _expType;
                string exportFilePath = "";
                if (gfo.ShowDialog() == DialogResult.OK)
                {
                    _expType = gfo._expType;
                    exportFilePath = (Path.Combine(gfo._path, gfo._filename));
                    Open_In_GenerateFile = gfo.openFile;
                    gfo.Close();
                }
                else
                {
                    gfo.Close();
                    return 0;
                }

                GlobalClass.WriteLog(string.Format("Export FilePath:\"{0}\" Export Type:\"{1}\" ", exportFilePath, _expType == 1 ? "Json" : _expType == 0 ? "Excel" : "Csv"), GlobalClass.LogType.Info);

                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += BwGstr9A_DoWork;
                bw.RunWorkerCompleted += BwGstr9A_RunWorkerCompleted;
                bw.RunWorkerAsync(new object[]{ 
                    gstin,
                    financialYear, 
                    dbPath, 
                    _expType, 
                    exportFilePath
                });

                GlobalClass.ddl.ShowDlg();
                GlobalClass.ddl.ChangeTitle("Exporting Data. Please Wait...");

                if (Open_In_GenerateFile && Export_Result && File.Exists(exportFilePath))
                {
                    try
                    {
                        if (_expType == 0)
                        {
                            Process.Start(exportFilePath);
                            GlobalClass.WriteLog(string.Format("Generated file opened:\"{0}\"", exportFilePath), GlobalClass.LogType.Info);
                        }
                    }
                    catch (Exception y)
                    {
                        GlobalClass.WriteLog(y, GlobalClass.LogType.Info);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return Convert.ToInt32(Export_Result);
        }

        /// <summary>
        /// Builds GSTR9AHandler with gstin and financialYear and stores its outcome in
        /// Export_Result.
        /// </summary>
        private static void BwGstr9A_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] arg = e.Argument as object[];
            string gstin = Convert.ToString(arg[0]);
            string financialYear = Convert.ToString(arg[1]);
            string dbPath = Convert.ToString(arg[2]);
            int exportType = Convert.ToInt32(arg[3]);
            string exportFilePath = Convert.ToString(arg[4]);
            GSTR9A.GSTR9AHandler handler = new GSTR9A.GSTR9AHandler(dbPath)
            {
                GSTIN = gstin,
                FinancialYear = financialYear
            };
            Export_Result = handler.ExportMiracleData(exportFilePath, exportType);
        }

        private static void BwGstr9A_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            GlobalClass.ddl.CloseDlg();
        }

        #region Anx-1
        /// <summary>
        /// ANX-1 export. It takes no extra parameters and leaves lRestfold alone. It uses the
        /// untagged agreement form and frmGANX1ExpDlg from the GSTR9A namespace, runs GAnx1Handler
        /// on a worker, and opens Excel output on request.
        /// </summary>
        public static int ExportMiracleGstAnx1(string gstin, string dbPath, string shortNm, string exportFileName_Prefix, string financialYear, string fullFinancialYear, int isReportStorage)
        {
            try
            {
                GlobalClass._lastError = "";
                GSTR1.FrmAgree fd = new GSTR1.FrmAgree(false, "");
                if (fd.ShowDialog() != DialogResult.OK)
                {
                    return 0;
                }
                bool Open_In_GenerateFile = false;
                fd.Close();
                GlobalClass.WriteLog(string.Format("Parameter Info :- Path:\"{0}\" ", dbPath), GlobalClass.LogType.Info);
                GSTR9A.frmGANX1ExpDlg gfo = new GSTR9A.frmGANX1ExpDlg(shortNm.Trim(), financialYear, exportFileName_Prefix, fullFinancialYear, isReportStorage == 1);

                int _expType;
                string exportFilePath = "";
                if (gfo.ShowDialog() == DialogResult.OK)
                {
                    _expType = gfo._expType;
                    exportFilePath = (Path.Combine(gfo._path, gfo._filename));
                    Open_In_GenerateFile = gfo.openFile;
                    gfo.Close();
                }
                else
                {
                    gfo.Close();
                    return 0;
                }

                GlobalClass.WriteLog(string.Format("Export FilePath:\"{0}\" Export Type:\"{1}\" ", exportFilePath, _expType == 1 ? "Json" : _expType == 0 ? "Excel" : "Csv"), GlobalClass.LogType.Info);

                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += bwGstAnx1_DoWork;
                bw.RunWorkerCompleted += bwGstAnx1_RunWorkerCompleted;
                bw.RunWorkerAsync(new object[]{ 
                    gstin,
                    financialYear, 
                    dbPath, 
                    _expType, 
                    exportFilePath
                });

                GlobalClass.ddl.ShowDlg();
                GlobalClass.ddl.ChangeTitle("Exporting Data. Please Wait...");

                if (Open_In_GenerateFile && Export_Result && File.Exists(exportFilePath))
                {
                    try
                    {
                        if (_expType == 0)
                        {
                            Process.Start(exportFilePath);
                            GlobalClass.WriteLog(string.Format("Generated file opened:\"{0}\"", exportFilePath), GlobalClass.LogType.Info);
                        }
                    }
                    catch (Exception y)
                    {
                        GlobalClass.WriteLog(y, GlobalClass.LogType.Info);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return Convert.ToInt32(Export_Result);
        }

        /// <summary>
        /// Builds GAnx1Handler with gstin and financialYear and stores its outcome in
        /// Export_Result.
        /// </summary>
        private static void bwGstAnx1_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] arg = e.Argument as object[];
            string gstin = Convert.ToString(arg[0]);
            string financialYear = Convert.ToString(arg[1]);
            string dbPath = Convert.ToString(arg[2]);
            int exportType = Convert.ToInt32(arg[3]);
            string exportFilePath = Convert.ToString(arg[4]);
            GANX1.GAnx1Handler handler = new GANX1.GAnx1Handler(dbPath)
            {
                GSTIN = gstin,
                FinancialYear = financialYear
            };
            Export_Result = handler.ExportMiracleData(exportFilePath, exportType);
        }

        private static void bwGstAnx1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            GlobalClass.ddl.CloseDlg();
        }
        #endregion

        #endregion

        #region GST7 Functions
        /// <summary>
        /// GSTR-7 export whose arguments all arrive in one KEY#C#VALUE#R#... string, parsed like
        /// extraParam elsewhere: quotes removed, keys upper-cased, malformed pieces ignored. After
        /// the required values are checked, the "GSTR7" agreement form and frm7ExpDlg choose type
        /// and path. GSTR7Handler runs on a worker, and the result opens in the JSON viewer or in
        /// Excel.
        /// </summary>
        public static int ExportMiracleGstr7(string _cMultiParams)
        {
            try
            {
                GlobalClass.WriteLog("Start : GSTR 7 : Paramas : " + _cMultiParams, GlobalClass.LogType.Info);
                string gstin = "";
                string dbPath = "";
                string shortNm = "";
                string exportFileName_Prefix = "";
                string financialyear = "";
                string financialPeriod = "";
                string monthName = "";
                string exportSection = "";
                string _monthWithYear = "";
                bool isReportStorage = false;
                GlobalClass._lastError = "";

                // A null or empty string fails here. A string with no recognised keys passes this
                // check and fails on the empty GSTIN below.
                if (string.IsNullOrEmpty(_cMultiParams))
                {
                    GlobalClass._lastError = "Parameter is missing.";
                    return 0;
                }
                _cMultiParams = _cMultiParams.Replace("'", "");

                // Example:
                // "GSTIN#C#<gstin>#R#DBPATH#C#D:\Data#R#EXPORTFILENAME_PREFIX#C#G7#R#EXPORTSECTION#C#"
                // fills the three required values and, because the section is blank, uses "All". A
                // key given twice keeps its last value.
                foreach (var item in _cMultiParams.Split(new string[] { "#R#" }, StringSplitOptions.None))
                {
                    string[] keys = item.Split(new string[] { "#C#" }, StringSplitOptions.None);
                    if (keys.Length == 2)
                    {
                        switch (keys[0].ToUpper())
                        {
                            case "GSTIN":
                                gstin = keys[1];
                                break;
                            case "DBPATH":
                                dbPath = keys[1];
                                break;
                            case "SHORTNM":
                                shortNm = keys[1];
                                break;
                            case "EXPORTFILENAME_PREFIX":
                                exportFileName_Prefix = keys[1];
                                break;
                            case "FINANCIALYEAR":
                                financialyear = keys[1];
                                break;
                            // FULLFINANCIALYEAR is stored in financialPeriod, which only the
                            // export dialog receives. FINANCIALPERIOD, below, goes to
                            // _monthWithYear and reaches the handler's financialPeriod property.
                            case "FULLFINANCIALYEAR":
                                financialPeriod = keys[1];
                                break;
                            case "ISREPORTSTORAGE":
                                // Only "1", after trimming, turns report storage on; any other
                                // value leaves it false.
                                isReportStorage = (keys[1].Trim() == "1") ? true : false;
                                break;
                            case "MONTHNAME":
                                monthName = keys[1];
                                break;
                            // A blank EXPORTSECTION value becomes "All"; if the key is absent, the
                            // section stays empty.
                            case "EXPORTSECTION":
                                exportSection = keys[1];
                                if (string.IsNullOrWhiteSpace(exportSection))
                                    exportSection = "All";
                                break;
                            case "FINANCIALPERIOD":
                                _monthWithYear = keys[1];
                                break;
                        }
                    }
                }

                // GSTIN, DBPATH and EXPORTFILENAME_PREFIX are checked only for emptiness, in that
                // order, before any form appears. The first one missing sets its message and
                // returns 0.
                if (string.IsNullOrEmpty(gstin))
                {
                    GlobalClass._lastError = "Empty GST TDS No. not allowed.";
                    return 0;
                }
                if (string.IsNullOrEmpty(dbPath))
                {
                    GlobalClass._lastError = "Data path not available.";
                    return 0;
                }
                if (string.IsNullOrEmpty(exportFileName_Prefix))
                {
                    GlobalClass._lastError = "File name not available.";
                    return 0;
                }
                GSTR1.FrmAgree fd = new GSTR1.FrmAgree(false, "GSTR7");
                if (fd.ShowDialog() != DialogResult.OK)
                {
                    return 0;
                }
                bool Open_In_GenerateFile = false;
                fd.Close();

                GSTR7.frm7ExpDlg gfo = new GSTR7.frm7ExpDlg(shortNm.Trim(), financialyear, monthName, financialPeriod, exportFileName_Prefix, isReportStorage);
                // JSON is always offered for GSTR-7, unlike the GSTR-1 and GSTR-2 dialogs, where
                // isJson decides.
                gfo.AddJsonExportType();

                int _expType;
                string exportFilePath = "";
                if (gfo.ShowDialog() == DialogResult.OK)
                {
                    _expType = gfo._expType;
                    exportFilePath = (Path.Combine(gfo._path, gfo._filename));
                    Open_In_GenerateFile = gfo.openFile;
                    gfo.Close();
                }
                else
                {
                    gfo.Close();
                    return 0;
                }

                GlobalClass.WriteLog(string.Format("Export FilePath:\"{0}\" Export Type:\"{1}\" ", exportFilePath, _expType == 1 ? "Json" : _expType == 0 ? "Excel" : "Csv"), GlobalClass.LogType.Info);

                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += bwGstr7_DoWork;
                bw.RunWorkerCompleted += bwGstr7_RunWorkerCompleted;
                // Eight positional values; bwGstr7_DoWork reads them with a running index in
                // exactly this order.
                bw.RunWorkerAsync(new object[]{ 
                    gstin,
                    financialyear, 
                    monthName,
                    dbPath,
                    _expType,
                    exportFilePath,
                    exportSection,
                    _monthWithYear
                });

                GlobalClass.ddl.ShowDlg();
                GlobalClass.ddl.ChangeTitle("Exporting Data. Please Wait...");

                if (Open_In_GenerateFile && Export_Result && File.Exists(exportFilePath))
                {
                    try
                    {
                        if (_expType == 1)
                        {
                            GSTR7.GSTR7Handler handler = new GSTR7.GSTR7Handler(exportFilePath);
                            if (File.Exists(exportFilePath))
                            {
                                handler.ShowJsonFileInForm(exportFilePath);
                            }
                        }
                        else if (_expType == 0)
                        {
                            Process.Start(exportFilePath);
                            GlobalClass.WriteLog(string.Format("Generated file opened:\"{0}\"", exportFilePath), GlobalClass.LogType.Info);
                        }
                    }
                    catch (Exception y)
                    {
                        GlobalClass.WriteLog(y, GlobalClass.LogType.Info);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return Convert.ToInt32(Export_Result);
        }

        /// <summary>
        /// Reads the eight values by stepping argIndex, so the order must match
        /// ExportMiracleGstr7's array. The section is passed as given, not lowercased as for
        /// GSTR-1, to ExportMiracleData(section, type, path).
        /// </summary>
        private static void bwGstr7_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] arg = e.Argument as object[];
            int argIndex = 0;
            string gstin = Convert.ToString(arg[argIndex]);
            argIndex++;
            string financialYear = Convert.ToString(arg[argIndex]);
            argIndex++;
            string tax_Period_Month = Convert.ToString(arg[argIndex]);
            argIndex++;
            string dbPath = Convert.ToString(arg[argIndex]);
            argIndex++;
            int exportType = Convert.ToInt32(arg[argIndex]);
            argIndex++;
            string exportFilePath = Convert.ToString(arg[argIndex]);
            argIndex++;
            string exportSection = Convert.ToString(arg[argIndex]);
            argIndex++;
            string _strFinancialDtRng = Convert.ToString(arg[argIndex]);
            argIndex++;
            GSTR7.GSTR7Handler handler = new GSTR7.GSTR7Handler(dbPath)
            {
                GSTIN = gstin,
                Financial_Year = financialYear,
                Tax_Period_Month = tax_Period_Month,
                financialPeriod = _strFinancialDtRng
            };
            Export_Result = handler.ExportMiracleData(exportSection, exportType, exportFilePath);
        }

        private static void bwGstr7_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            GlobalClass.ddl.CloseDlg();
        }
        #endregion

        /// <summary>
        /// Dispatches by name. Only "EXPORTGST9", compared after ToUpper, is recognised, and it
        /// returns whatever ExportGst9 returns. Any other name, and any exception while logging or
        /// dispatching (a null name throws at ToUpper), ends in a return of 1.
        /// </summary>
        public static int callDllwithParam(string cDllFunctionName, string _cMultiParams)
        {
            try
            {
                GlobalClass.WriteLog("Start : Function Name : " + cDllFunctionName + ", Parameters : " + _cMultiParams, GlobalClass.LogType.Info);
                if (cDllFunctionName.ToUpper() == "EXPORTGST9")
                {
                    return ExportGst9(_cMultiParams);
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return 1;
        }

        /// <summary>
        /// Returns 0 for any input without reading _cMultiParams.
        /// </summary>
        public static int ExportGst9(string _cMultiParams)
        {
            return 0;
        }

        #region EInvoice Function
        /// <summary>
        /// Exports one e-invoice identified by vouCode. After the "EINVOICE" agreement form, it
        /// reads table t02_&lt;vouCode&gt; from tmpPath to learn whether the voucher is part of a
        /// multi run. The export dialog is shown only for a single voucher or the first of a multi
        /// run. The worker fills eInvoiceHandler with seller details, amounts and flags and calls
        /// ExportMiracleData with the voucher code; collected messages then make the result 0.
        /// </summary>
        public static int ExporteInvoice(string gstin,
            string legalName,
            string address1,
            string address2,
            string place,
            string state,
            string pinCode,
            string dbPath,
            string shortNm,
            string exportFileName_Prefix,
            string financialYear,
            string vouCode,
            string discount,
            string othChrg,
            string RndOffAmt,
            string tmpPath,
            int isCnDnWoStk,
            string M70F01,
            string dispatchStatCd,
            int ewayBillRequired,
            int isReportStorage,
            int isGarment)
        {
            try
            {
                GlobalClass.LogRemove(GlobalClass.LogFilePath);
                GlobalClass.WriteLog("Start GT031", GlobalClass.LogType.Info);
                GlobalClass._lastError = "";
                GSTR1.FrmAgree fd = new GSTR1.FrmAgree(false, "EINVOICE");
                if (fd.ShowDialog() != DialogResult.OK)
                {
                    return 0;
                }
                GlobalClass.WriteLog("Check T02", GlobalClass.LogType.Info);

                int _expType;
                string exportFilePath = "";
                string multiCheck = "0";
                string multi1st = "0";

                // vouCode is reduced to letters, digits and underscores for the table name, and
                // null counts as empty; e.g. "INV-01/7" reads table t02_INV017. The unfiltered
                // code is still used for the row filter below.
                string tableSuffix = new string((vouCode ?? "").Where(ch => char.IsLetterOrDigit(ch) || ch == '_').ToArray());
                DataTable T02 = new DataTable();
                DbHandler handler = new DbHandler(tmpPath, "");
                // GetData fills T02 by reference, and the connection is closed right after the
                // read, before any dialog is shown.
                handler.conManager.GetData("SELECT * FROM t02_" + tableSuffix, ref T02);
                handler.conManager.Close();

                GlobalClass.WriteLog("Checking Multi Call", GlobalClass.LogType.Info);
                // The filter uses DataTable.Select syntax, where a quote inside a literal must be
                // doubled, so O'1 is written as 'O''1'. Only the first matching row is used.
                var row = T02.Select("T02F01='" + (vouCode ?? "").Replace("'", "''") + "'");

                if (row != null && row.Length > 0)
                {
                    // Column lookup by name ignores case when the name is unique, so either
                    // spelling finds the column. MULTI1ST is then read as well, so a table with
                    // ISMULTI needs MULTI1ST too. With no matching row or no ISMULTI column, both
                    // values stay "0".
                    if (row[0].Table.Columns["ismulti"] != null || row[0].Table.Columns["ISMULTI"] != null)
                    {
                        multiCheck = row[0]["ISMULTI"].ConvertToString();
                        multi1st = row[0]["MULTI1ST"].ConvertToString();
                    }
                }

                GlobalClass.WriteLog("Check Multi Value", GlobalClass.LogType.Info);
                eInvoice.frmeInvExpDlg gfo = new eInvoice.frmeInvExpDlg(shortNm.Trim(), financialYear, exportFileName_Prefix, isReportStorage == 1);

                // && binds tighter than ||, so the dialog is shown when ISMULTI is "0", or when
                // ISMULTI and MULTI1ST are both "1". Example: ISMULTI "1" with MULTI1ST "0" skips
                // the dialog, and so does any other ISMULTI value, such as "2".
                if (multiCheck == "1" && multi1st == "1" || multiCheck == "0")
                {
                    if (gfo.ShowDialog() == DialogResult.OK)
                    {
                        _expType = gfo._expType;
                        exportFilePath = (Path.Combine(gfo._path, gfo._filename));
                        gfo.Close();
                    }
                    else
                    {
                        gfo.Close();
                        return 0;
                    }
                }
                else
                {
                    // Without the dialog being shown, type and path are taken from whatever the
                    // form holds right after construction.
                    _expType = gfo._expType;
                    exportFilePath = (Path.Combine(gfo._path, gfo._filename));
                    gfo.Close();
                }

                // errorValidation is cleared before the worker starts, so the DisplayError call
                // afterwards shows only what was stored after this point.
                errorValidation = null;
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += BweInv_DoWork;
                bw.RunWorkerCompleted += BweInv_RunWorkerCompleted;

                // Twenty positional values: BweInv_DoWork reads them by index 0 to 19, with
                // dbPath, type and path at 7 to 9 and vouCode at 10.
                bw.RunWorkerAsync(new object[]{ 
                    gstin, legalName,
                    address1, address2,
                    place,
                    state, 
                    pinCode,
                    dbPath,
                    _expType,
                    exportFilePath, vouCode, discount, othChrg, RndOffAmt, tmpPath, isCnDnWoStk, M70F01, dispatchStatCd, ewayBillRequired, isGarment
                });

                GlobalClass.ddl.ShowDlg();
                // If messages were collected, the grid titled with eInvDocNo is shown and 0
                // returned; otherwise Export_Result is returned. E-invoices have no open-file
                // step.
                if (DisplayError("E-Invoice Upload Failed for " + eInvDocNo, ""))
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return Convert.ToInt32(Export_Result);
        }

        private static void BweInv_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            GlobalClass.ddl.CloseDlg();
        }

        /// <summary>
        /// Fills eInvoiceHandler from the positional array and runs ExportMiracleData(path, type,
        /// vouCode). Exceptions are logged here, and Export_Result is then left as it was.
        /// </summary>
        private static void BweInv_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                GlobalClass.WriteLog("Assign Parameter", GlobalClass.LogType.Info);
                object[] arg = e.Argument as object[];
                string dbPath = Convert.ToString(arg[7]);
                int exportType = Convert.ToInt32(arg[8]);
                string exportFilePath = Convert.ToString(arg[9]);
                eInvoice.eInvoiceHandler handler = new eInvoice.eInvoiceHandler(dbPath);
                handler.Gstin = Convert.ToString(arg[0]).Trim();
                handler.LegalName = Convert.ToString(arg[1]).Trim();
                handler.Address1 = Convert.ToString(arg[2]).Trim();
                handler.Address2 = Convert.ToString(arg[3]).Trim();
                handler.Location = Convert.ToString(arg[4]).Trim();
                handler.State = Convert.ToString(arg[5]).Trim();
                // A blank or "0" pin gives 0. Any other text goes through int.TryParse, and text
                // that does not parse also ends as 0, e.g. "12 345" gives 0.
                if (string.IsNullOrWhiteSpace(Convert.ToString(arg[6]).Trim()) || Convert.ToString(arg[6]).Trim() == "0")
                {
                    handler.PinCode = 0;
                }
                else
                {
                    int pinCode = 0;
                    int.TryParse(Convert.ToString(arg[6]).ConvertToString(), out pinCode);
                    handler.PinCode = pinCode;
                }
                // decimal.TryParse uses the current culture and sets its out value to 0 on
                // failure. An empty or malformed discount, other charge or round-off amount
                // therefore becomes 0 instead of raising an error.
                decimal discount = 0;
                decimal othChrg = 0;
                decimal rndOffAmt = 0;
                decimal.TryParse(Convert.ToString(arg[11]).ConvertToString(), out discount);
                decimal.TryParse(Convert.ToString(arg[12]).ConvertToString(), out othChrg);
                decimal.TryParse(Convert.ToString(arg[13]).ConvertToString(), out rndOffAmt);

                handler.Discount = discount;
                handler.OthCharg = othChrg;
                handler.RndOffAmt = rndOffAmt;
                handler.TempDbfPath = Convert.ToString(arg[14]).ConvertToString();
                // These int flags count as true only when exactly 1; any other value, such as 2,
                // is false.
                handler.isCNDNWoStk = Convert.ToInt32(arg[15]) == 1 ? true : false;
                handler.M70F01 = Convert.ToString(arg[16]).ConvertToString();
                handler.dispatchStCd = Convert.ToString(arg[17]).ConvertToString();
                handler.eWayBillRequired = Convert.ToInt32(arg[18]) == 1 ? true : false;
                handler.isGarment = Convert.ToInt32(arg[19]) == 1 ? true : false;

                Export_Result = handler.ExportMiracleData(exportFilePath, exportType, Convert.ToString(arg[10]));
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
        }

        /// <summary>
        /// Batch e-invoice export. After the "EINVOICE" agreement form and the export dialog, a
        /// worker sets up eInvoiceHandler with seller details and flags and calls
        /// ExportMultipleMiracleData with the chosen path. It has no voucher code, amounts,
        /// multi-run check or DisplayError call, so the result is simply Export_Result.
        /// </summary>
        public static int ExportMultipleeInvoice(string gstin,
            string legalName,
            string address1,
            string address2,
            string place,
            string state,
            string pinCode,
            string dbPath,
            string shortNm,
            string exportFileName_Prefix,
            string financialYear,
            string tmpPath,
            int isCnDnWoStk,
            int isReportStorage,
            int isGarment)
        {
            try
            {
                GlobalClass._lastError = "";
                GSTR1.FrmAgree fd = new GSTR1.FrmAgree(false, "EINVOICE");
                if (fd.ShowDialog() != DialogResult.OK)
                {
                    return 0;
                }

                int _expType;
                string exportFilePath = "";

                eInvoice.frmeInvExpDlg gfo = new eInvoice.frmeInvExpDlg(shortNm.Trim(), financialYear, exportFileName_Prefix, isReportStorage == 1);
                if (gfo.ShowDialog() == DialogResult.OK)
                {
                    _expType = gfo._expType;
                    exportFilePath = (Path.Combine(gfo._path, gfo._filename));
                    gfo.Close();
                }
                else
                {
                    gfo.Close();
                    return 0;
                }

                errorValidation = null;
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += BwMeInv_DoWork;
                bw.RunWorkerCompleted += BwMeInv_RunWorkerCompleted;

                // Thirteen positional values: BwMeInv_DoWork reads dbPath, type and path at 7 to
                // 9, and tmpPath, isCnDnWoStk and isGarment at 10 to 12.
                bw.RunWorkerAsync(new object[]{ 
                    gstin, legalName,
                    address1, address2,
                    place,
                    state, 
                    pinCode,
                    dbPath,
                    _expType,
                    exportFilePath,
                    tmpPath, isCnDnWoStk, isGarment
                });

                GlobalClass.ddl.ShowDlg();
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return Convert.ToInt32(Export_Result);
        }

        private static void BwMeInv_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            GlobalClass.ddl.CloseDlg();
        }

        /// <summary>
        /// Same seller and pin handling as BweInv_DoWork, with flags true only for 1.
        /// ExportMultipleMiracleData receives just the chosen path.
        /// </summary>
        private static void BwMeInv_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                object[] arg = e.Argument as object[];
                string dbPath = Convert.ToString(arg[7]);
                int exportType = Convert.ToInt32(arg[8]);
                string exportFilePath = Convert.ToString(arg[9]);
                eInvoice.eInvoiceHandler handler = new eInvoice.eInvoiceHandler(dbPath);
                handler.Gstin = Convert.ToString(arg[0]).Trim();
                handler.LegalName = Convert.ToString(arg[1]).Trim();
                handler.Address1 = Convert.ToString(arg[2]).Trim();
                handler.Address2 = Convert.ToString(arg[3]).Trim();
                handler.Location = Convert.ToString(arg[4]).Trim();
                handler.State = Convert.ToString(arg[5]).Trim();
                if (string.IsNullOrWhiteSpace(Convert.ToString(arg[6]).Trim()) || Convert.ToString(arg[6]).Trim() == "0")
                {
                    handler.PinCode = 0;
                }
                else
                {
                    int pinCode = 0;
                    int.TryParse(Convert.ToString(arg[6]).ConvertToString(), out pinCode);
                    handler.PinCode = pinCode;
                }
                handler.TempDbfPath = Convert.ToString(arg[10]).ConvertToString();
                handler.isCNDNWoStk = Convert.ToInt32(arg[11]) == 1 ? true : false;
                handler.isGarment = Convert.ToInt32(arg[12]) == 1 ? true : false;
                Export_Result = handler.ExportMultipleMiracleData(exportFilePath);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
        }

        /// <summary>
        /// Lets the user pick an e-invoice response JSON and passes it to
        /// eInvoiceHandler.ImporteInvoiceResponse, with the handler built on dbPath. Returns 1 and
        /// shows the handler's docNo on success. Returns 0 when the handler fails, the dialog is
        /// cancelled or anything throws. GlobalClass.LogRemove is called on the log file first, as
        /// in ExporteInvoice.
        /// </summary>
        public static int ImporteInvoiceResponse(string dbPath)
        {
            try
            {
                GlobalClass.LogRemove(GlobalClass.LogFilePath);
                GlobalClass.WriteLog("Start GT032, Path : " + dbPath, GlobalClass.LogType.Info);
                GlobalClass._lastError = "";
                using (System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog())
                {
                    openFileDialog.Title = "Select eInvoice Response";
                    openFileDialog.Filter = "json files(*.json)|*.json";
                    GlobalClass.WriteLog("Set Dialog Box", GlobalClass.LogType.Info);
                    if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        GlobalClass.WriteLog("Dialog Box Ok Click", GlobalClass.LogType.Info);
                        eInvoice.eInvoiceHandler handler = new eInvoice.eInvoiceHandler(dbPath);
                        GlobalClass.WriteLog("File Name : " + openFileDialog.FileName, GlobalClass.LogType.Info);
                        // The success message uses handler.docNo, read after the import has run.
                        if (handler.ImporteInvoiceResponse(openFileDialog.FileName))
                        {
                            System.Windows.Forms.MessageBox.Show("Process completed successfully with document number : " + handler.docNo, "Miracle", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                            return 1;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return 0;
        }
        #endregion

        /// <summary>
        /// Checks export arguments in a fixed order and writes a message to _lastError for each
        /// failure. Later failures overwrite earlier ones, so only the last failing check's message
        /// remains, and the result is true only when no check failed. Example: a bad GSTIN and a
        /// missing folder leave "Specified Database File Path Does Not Exists.".
        /// </summary>
        private static bool ValidateParameters(string gstin, string fp, string dbPath, int exportType, string exportFilePath, string templatePath)
        {
            GlobalClass._lastError = "";

            // The template file is checked only for Excel exports (type 0).
            if (exportType == 0 && !File.Exists(templatePath))
            {
                GlobalClass._lastError = "Excel Template File Not Exists.";
            }
            if (!Utilities.validGSTIN(gstin))
            {
                GlobalClass._lastError = "Invalid Taxpayer's GSTIN.";
            }
            if (!Directory.Exists(dbPath))
            {
                GlobalClass._lastError = "Specified Database File Path Does Not Exists.";
            }
            if (exportType != 0 && exportType != 1 && exportType != 2)
            {
                GlobalClass._lastError = "Invalid Export Type.";
            }
            if (!string.IsNullOrEmpty(fp))
            {
                // fp must be a two-digit month followed by a four-digit year, and periods before
                // the cutoff date in the code are rejected. A value not in MMyyyy form makes
                // ParseExact throw, and this method does not catch it.
                if (DateTime.ParseExact(fp, "MMyyyy", null) < new DateTime(2017, 7, 1))
                {
                    GlobalClass._lastError = "Invalid Return Period.";
                }
            }
            else
            {
                GlobalClass._lastError = "Return Period Not Provided.";
            }
            if (string.IsNullOrEmpty(exportFilePath))
            {
                GlobalClass._lastError = "Export File Path Not Provided.";

            }
            else
            {
                // First the extension must be .xlsx, .csv or .json, in any letter case.
                if (!Path.GetExtension(exportFilePath).Equals(".xlsx", StringComparison.OrdinalIgnoreCase) &&
                        !Path.GetExtension(exportFilePath).Equals(".csv", StringComparison.OrdinalIgnoreCase) &&
                        !Path.GetExtension(exportFilePath).Equals(".json", StringComparison.OrdinalIgnoreCase))
                {
                    GlobalClass._lastError = "Invalid ExportFile Extension.";
                }
                // Then it must match the type: 0 with .xlsx, 1 with .json, 2 with .csv; the three
                // && pairs are joined by ||. Example: type 1 with "out.xlsx" passes the first test
                // and fails this one.
                if (exportType == 0 && !Path.GetExtension(exportFilePath).Equals(".xlsx", StringComparison.OrdinalIgnoreCase) ||
                        exportType == 1 && !Path.GetExtension(exportFilePath).Equals(".json", StringComparison.OrdinalIgnoreCase) ||
                        exportType == 2 && !Path.GetExtension(exportFilePath).Equals(".csv", StringComparison.OrdinalIgnoreCase))
                {
                    GlobalClass._lastError = "Mismatch in Export Type and ExportFilePath extension.";
                }
            }
            if (string.IsNullOrEmpty(GlobalClass._lastError))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Excel counts as installed only if its COM class can be created through the interop.
        /// Any failure is logged and treated as absent.
        /// </summary>
        private static bool IsExcelInstalled()
        {
            try
            {
                // The interop's Application creates Excel's COM class (CLSID 00024500-0000-0000-C000-000000000046).
                Microsoft.Office.Interop.Excel.Application xlApp = new Microsoft.Office.Interop.Excel.Application();

                if (xlApp == null)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Callers turn a false result into "Excel is not installed." in _lastError; the
                // COM error text appears only in the log.
                GlobalClass.WriteLog(string.Format("Excel is not installed properly: {0}", ex.Message), GlobalClass.LogType.Error);
                return false;
            }
        }

        /// <summary>
        /// Extracts every entry of the zip at sourcepath into destinationpath, overwriting existing
        /// files. Returns the name of the last entry written, which may include a folder part such
        /// as "data/r.json". Returns an empty string when the path is null or missing, no entry is
        /// written or anything throws.
        /// </summary>
        private static string ExtractZipFile(string sourcepath, string destinationpath)
        {
            string strFileUnzip = "";
            try
            {
                if (File.Exists(Path.Combine(sourcepath)))
                {
                    // The whole zip is read into memory first, so the zip file itself is not held
                    // open while entries are written.
                    using (MemoryStream memStream = new MemoryStream(File.ReadAllBytes(Path.Combine(sourcepath))))
                    {
                        using (ZipFile zip1 = ZipFile.Read(memStream))
                        {
                            // The destination is made absolute and given a trailing separator, so
                            // the prefix test below cannot accept a sibling folder. With
                            // destination C:\Temp\, an entry resolving to C:\Temp2\a.json fails
                            // the test.
                            string destinationFull = Path.GetFullPath(destinationpath);
                            if (!destinationFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
                            {
                                destinationFull += Path.DirectorySeparatorChar;
                            }
                            foreach (ZipEntry e in zip1)
                            {
                                // Each entry name is resolved against the destination. Names that
                                // climb out, such as "..\a.json", or absolute names resolve
                                // outside it and are skipped with a log entry, and a skipped entry
                                // never becomes the returned name.
                                string entryFullPath = Path.GetFullPath(Path.Combine(destinationFull, e.FileName));
                                if (!entryFullPath.StartsWith(destinationFull, StringComparison.OrdinalIgnoreCase))
                                {
                                    GlobalClass.WriteLog(string.Format("Zip entry \"{0}\" is outside the extraction folder and was skipped.", e.FileName), GlobalClass.LogType.Error);
                                    continue;
                                }
                                // Extraction uses destinationpath as given, which names the same
                                // folder that destinationFull was built from.
                                e.Extract(destinationpath, ExtractExistingFileAction.OverwriteSilently);
                                strFileUnzip = e.FileName;
                            }
                        }
                        memStream.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(string.Format("Error while extracting zip file: {0}", ex.Message), GlobalClass.LogType.Error);
            }
            return strFileUnzip;
        }

        /// <summary>
        /// Downloads the file of a download code (HSNEXCEL, PORTCODEEXCEL, PINCODEEXCEL) from the
        /// URL the look-up service gives for it into destFolder\fileName. Returns "1" when the
        /// file is there afterwards, else "0".
        /// </summary>
        public static string DownloadMZip(string dwndCode, string destFolder, string fileName)
        {
            try
            {
                // The URL comes from GlobalClass.GetDownLoadURL for the code. A blank result, or
                // one not starting with "http" (which "https" also does), is logged and gives "0"
                // without touching the disk.
                string url = GlobalClass.GetDownLoadURL(dwndCode);
                if (string.IsNullOrWhiteSpace(url) || !url.StartsWith("http"))
                {
                    GlobalClass.WriteLog("Download URL not found for " + dwndCode, GlobalClass.LogType.Error);
                    return "0";
                }
                // WebClient.DownloadFile writes to destFolder\fileName synchronously and throws on
                // network or file errors, such as a destFolder that does not exist. The catch logs
                // these and returns "0", and success is confirmed by checking that the file exists
                // afterwards.
                using (var c = new System.Net.WebClient())
                {
                    c.DownloadFile(url, Path.Combine(destFolder, fileName));
                }
                return File.Exists(Path.Combine(destFolder, fileName)) ? "1" : "0";
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return "0";
            }
        }

        /// <summary>
        /// Shows the messages in errorValidation, one per grid row, in a modal FrmEWayBill titled
        /// Title, then clears _lastError and returns true. With null or no messages it only logs
        /// and returns false. GSTR1Export (for JSON and CSV) and ExporteInvoice return 0 when this
        /// returns true. errorValidation itself is left as it was.
        /// </summary>
        public static bool DisplayError(string Title, string _caption)
        {
            if (errorValidation != null && errorValidation.Length > 0)
            {
                // An empty caption falls back to "Error Description"; GSTR1Export passes "Warning
                // Description" for Excel exports.
                if (string.IsNullOrWhiteSpace(_caption))
                {
                    _caption = "Error Description";
                }
                GlobalClass.WriteLog("Display error start ", GlobalClass.LogType.Info);
                DataTable dt = new DataTable();
                // The single column is named "errmsg" and carries the caption that becomes the
                // grid header.
                dt.Columns.Add(new DataColumn { Caption = _caption, ColumnName = "errmsg" });
                foreach (string item in errorValidation)
                {
                    DataRow row = dt.NewRow();
                    row["errmsg"] = item;
                    GlobalClass.WriteLog(item, GlobalClass.LogType.Info);
                    dt.Rows.Add(row);
                }
                dt.AcceptChanges();
                EWAYBILL.FrmEWayBill ewayBillForm = new EWAYBILL.FrmEWayBill(dt);
                ewayBillForm.Text = Title;

                foreach (DataGridViewColumn column in ewayBillForm.dataGridView1.Columns)
                {
                    column.HeaderText = dt.Columns[column.HeaderText].Caption;
                }
                ewayBillForm.dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                ewayBillForm.ShowDialog();
                // After the messages have been shown, _lastError is cleared, so GetLastError
                // returns empty after this call.
                GlobalClass._lastError = "";
                return true;
            }
            else
            {
                GlobalClass.WriteLog("There is no error for display", GlobalClass.LogType.Info);
                return false;
            }
        }
    }
}
