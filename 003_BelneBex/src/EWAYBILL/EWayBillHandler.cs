/*
 * Turns accounting rows loaded from a DBF database into e-way bill exports, and reads such exports
 * back for display. Rows come from DbHandler.LoadMiracleDataEWAYBILL and are cleaned by the
 * private regex and mapping helpers at the end of the class. They then become either a flat
 * DataTable for the Excel exporter or bill models grouped by UNIQUEID for JSON. The Excel builder
 * and the main JSON builder collect validation messages into MR.errorValidation, and ExportData
 * stops when MR.DisplayError returns true. Set the company properties before calling ExportData,
 * because the Excel path rewrites them in place and passes the handler itself to the exporter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using BelneBex.Class;
using BelneBex.E_WayBill;
using Newtonsoft.Json;

namespace BelneBex.EWAYBILL
{
    /// <summary>
    /// Holds the database path, the company details used by the Excel export, and three lookup
    /// tables for turning JSON codes back into labels. An instance keeps state between calls: each
    /// export method replaces dbH, and the Excel path overwrites Address, LegalName, Place and
    /// State with cleaned values.
    /// </summary>
    public class EWayBillHandler
    {
        #region Variables

        /// <summary>
        /// Set once by the constructor and passed to every DbHandler this class creates.
        /// </summary>
        private string _dbPath = "";
        /// <summary>
        /// Maps the numeric subSupplyType of an imported JSON bill to its label. It is read only by
        /// GenerateDataFromJSON, where a code outside 0 to 12 throws KeyNotFoundException, and that
        /// method then returns null.
        /// </summary>
        private Dictionary<int, string> subSupplyType = new Dictionary<int, string>() {
            { 0,""},
            { 1,"Supply"},
            { 2,"Import"},
            { 3,"Export"},
            { 4,"Job Work"},
            { 5,"For Own Use"},
            { 6,"Job work Returns"},
            { 7,"Sales Return"},
            { 8,"Others"},
                { 9,"SKD/CKD"},
                { 10,"Line Sales"},
                { 11,"Recipient  Not Known"},
                { 12,"Exhibition or Fairs"}
            };
        /// <summary>
        /// Maps transMode codes 1 to 4 to labels, with 0 giving an empty label.
        /// GenerateDataFromJSON looks codes up directly, so any other code throws
        /// KeyNotFoundException there.
        /// </summary>
        private Dictionary<int, string> transportMode = new Dictionary<int, string>() {
            { 0,""},
            { 1,"Road"},
            { 2,"Rail"},
            { 3,"Air"},
            { 4,"Ship"}
        };
        /// <summary>
        /// Keyed by the document type code carried in JSON, such as "INV" for Invoice. A code not
        /// listed here makes the lookup in GenerateDataFromJSON throw, and that method returns
        /// null.
        /// </summary>
        private Dictionary<string, string> documentType = new Dictionary<string, string>() {
            {"",""},
            {"INV","Invoice"},
            {"BIL","Bill"},
            {"BOE","Bill of Entry "},
            {"CHL","Challan"},
            {"CNT","Credit Note"},
            {"OTH","Others"},
        };

        #endregion

        #region CommonMethods
        /// <summary>
        /// Replaced by each call to ExportMiracleData, ExportEwayBillJsonModel and
        /// ExportEwayBillJsonModelMultiple. Only ExportMiracleData closes its connection manager
        /// afterwards.
        /// </summary>
        public DbHandler dbH;

        /// <summary>
        /// GSTIN of Current company
        /// </summary>
        public string MainGSTIN_or_TransporterId { get; set; }
        /// <summary>
        /// Returns True if Taxable
        /// </summary>
        public bool IsTaxPayer { get; set; }
		/// <summary>
		/// Returns Legal Name of Company
		/// </summary>
		public string LegalName { get; set; }
        /// <summary>
        /// Returns Address of Company
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// Returns Place of Company
        /// </summary>
        public string Place { get; set; }
        /// <summary>
        /// Returns State of Company
        /// </summary>
        public string State { get; set; }
        /// <summary>
        /// Returns Pin Code of Company
        /// </summary>
        public string PinCode { get; set; }
        /// <summary>
        /// Returns file path of template file name
        /// </summary>
        public string TemplateFilePath { get; set; }
        /// <summary>
        /// Yearly & Monthly Return Period
        /// </summary>
        public string ReturnPeriod { get; set; }

        /// <summary>
        /// Constructor method for initialisation
        /// </summary>
        /// <param name="dbPath">Miracle DBF Database file path</param>
        public EWayBillHandler(string dbPath)
        {
            // Kept so that each export can open its own DbHandler later, rather than holding one
            // connection for the life of the handler.
            _dbPath = dbPath;
            // Relative name of the template archive that ExportData passes to
            // DownloadHandler.CheckAndDownload before an Excel export. A caller may replace it
            // before exporting.
            TemplateFilePath = "EWAYBILL.ZIP";
        }

        /// <summary>
        /// Method to export Miracle Data into Excel or JSON file for EWB - MIS
        /// </summary>
        /// <param name="expPath">Exporting file path</param>
        /// <param name="exportType">Export Types -> 0.Excel 1.JSON</param>
        /// <returns></returns>
        public bool ExportMiracleData(string expPath, int exportType)
        {
            // Stays null if the connection fails, in which case nothing is exported.
            DataTable dt = null;
            try
            {
                // Updates the progress display before the database load, which can be slow on
                // large data sets.
                GlobalClass.ddl.ChangeProgress("Generating data...");
                // Unlike the JSON model exports, this passes an empty string instead of
                // ReturnPeriod as the second argument.
                dbH = new DbHandler(_dbPath, "");
                if (dbH.isConnected)
                {
                    // The loaded table carries both the display columns used by the Excel path and
                    // the code columns used by the JSON path, so either export type can run on it.
                    dt = dbH.LoadMiracleDataEWAYBILL();
                    return ExportData(dt, expPath, exportType);
                }
                else
                {
                    GlobalClass.WriteLog(new Exception("VFPOLEDB Connection Problem!"), GlobalClass.LogType.Error);
                    return false;
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return false;
            }
            finally
            {
                // Runs on every exit from the try block, including the early returns, so the
                // connection opened above is closed after the export finishes or fails.
                if (dbH.conManager != null)
                    dbH.conManager.Close();
            }
        }

        /// <summary>
        /// Method to export DataTable into Excel or JSON file for EWB - MIS
        /// </summary>
        /// <param name="dt">Input datatable</param>
        /// <param name="expPath">Exporting file path</param>
        /// <param name="exportType">Export Types -> 0.Excel 1.JSON</param>
        /// <returns></returns>
        public bool ExportData(DataTable dt, string expPath, int exportType)
        {
            // Both export types share one EWayBillExportManager, created before the switch. An
            // exportType other than 0 or 1 falls through to the default case and returns false.
            GlobalClass.WriteLog("Exporting data...", GlobalClass.LogType.Info);
            EWayBillExportManager obj = new EWayBillExportManager();
            DataTable dtMIS;
            switch (exportType)
            {
                case 0: // Excel
                    // These four assignments overwrite the public properties with cleaned values,
                    // so the Excel exporter, which receives this handler, reads the cleaned forms.
                    // Each cleaner gives the same result when run a second time, so calling
                    // ExportData again does no further harm. For example, State "ODISHA" becomes
                    // "ORISSA" on the first call and stays "ORISSA" after that.
                    Address = RemoveSpecialChars(Address);
					LegalName = RemoveNonAlphaChars(LegalName);
                    Place = RemoveSpecialChars(Place);
                    State = StateNameMapping(State);
                    // With a null table this branch is skipped and the method returns false,
                    // without building rows or updating MR.errorValidation.
                    if (dt != null)
                    {
                        // Fills MR.errorValidation as a side effect. The check on the next line
                        // therefore sees the messages from this table, not from an earlier export.
                        dtMIS = GenerateDataForExcelExport(dt);
                        // A true result from MR.DisplayError stops the export before the template
                        // download and the file write.
                        if (MR.DisplayError("E-Way Bill Upload Failed",""))
                        {
                            return false;
                        }
                        DownloadHandler download = new DownloadHandler();
                        // The Excel file is written only when the template check or download
                        // succeeds. Otherwise the method falls through to return false.
                        if (download.CheckAndDownload(TemplateFilePath, Templates.EWAYBILL))
                        {
                            return obj.Excel_Export(this, dtMIS, expPath);
                        }
                    }
                    return false;
                case 1: // JSON
                    // A null table gives a null model. MR.errorValidation is still reset to an
                    // empty list, and the null test below then returns false.
                    ModelEWayBill ewayModel = GenerateDataForJsonExport(dt);
                    // Same gate as in the Excel branch: validation messages stop the export before
                    // Json_Export runs.
                    if (MR.DisplayError("E-Way Bill Upload Failed", ""))
                    {
                        return false;
                    }
                    // The null test comes before the call, so Json_Export never receives a null
                    // model.
                    return (ewayModel != null && obj.Json_Export(ewayModel, expPath));
                default:
                    return false;
            }
        }

        /// <summary>
        /// Method to Show json file in E-Way Bill Form
        /// </summary>
        /// <param name="fname"></param>
        public void ShowJsonFileInForm(string fname)
        {
            try
            {
                GlobalClass.WriteLog(string.Format("Opening generated Json file:\"{0}\"", fname), GlobalClass.LogType.Info);
                // The whole file is read into memory and deserialized with Newtonsoft.Json. A
                // missing file or malformed JSON throws, lands in the catch below, and is logged
                // without showing the form.
                var swTest = File.ReadAllText(fname);
                ModelEWayBill ewayBill = (ModelEWayBill)JsonConvert.DeserializeObject(swTest, typeof(ModelEWayBill));
                // If GenerateDataFromJSON fails on an unknown code, it returns null and the form
                // receives a null table.
                FrmEWayBill frm = new FrmEWayBill(GenerateDataFromJSON(ewayBill));
                frm.ShowDialog();
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
        }
        #endregion

        #region ExcelMethods
        /// <summary>
        /// Method to generate datatable for E-WAY Bill - MIS Excel Export
        /// </summary>
        /// <param name="dtDBF"></param>
        /// <returns></returns>
        public DataTable GenerateDataForExcelExport(DataTable dtDBF)
        {
            // Stays null for a null or empty input table, and the caller then treats the export as
            // failed.
            DataTable dt = null;
            bool isBlankDate = false;

            // Each AppendLine adds one message plus Environment.NewLine. The split at the end of
            // the method turns every message into one array element.
            StringBuilder errorValidation = new StringBuilder();

            // For an empty table no checks run, including the goods HSN check, so
            // MR.errorValidation ends up as an empty array.
            if (dtDBF != null && dtDBF.Rows.Count > 0)
            {
                dt = GetDataTableStructure();
                bool isValidHSNFound = false;

                string toGSTUIN = "", toRegType = "";
                // Counts the source rows, which are item lines, so a single bill with 251 items
                // already triggers the message. The rows are still converted; MR.DisplayError
                // decides in ExportData whether the export stops.
                if (dtDBF.Rows.Count > 250){
                    errorValidation.AppendLine("More than 250 Items is not Allowed.");
                }

                // One output row per source row. Bill-level fields are repeated on every item row,
                // as in the flat MIS layout.
                foreach (DataRow dr in dtDBF.Rows)
                {
                    isBlankDate = false;
                    DataRow drNew = dt.NewRow();

                    drNew["SUPPLY_TYPE"] = dr["SUPPLY_TYPE"].ConvertToString();
                    drNew["SUBSUPPLY_TYPE"] = dr["SUBSUPPLY_TYPE"].ConvertToString();
                    drNew["DOC_TYPE"] = dr["DOC_TYPE"].ConvertToString();
                    // Keeps letters, digits, whitespace, hyphen and slash, and drops other marks.
                    // For example, "INV_001." becomes "INV001".
                    drNew["DOCNO"] = RemoveAllSpecialChars(dr["DOCNO"].ConvertToString());
                    // FormatDateString is an extension method; the pattern gives
                    // day/month/four-digit year.
                    drNew["DOCDATE"] = dr["DOCDATE"].FormatDateString("dd/MM/yyyy");
                    drNew["TRANSACTIONTYPE"] = GetTransactionTypeFromCode(dr["TRANSACTIONTYPE"].ConvertToString());
                    drNew["FROMPARTYNAME"] = RemoveNonAlphaChars(dr["FROMPARTYNAME"].ConvertToString().ToUpper());
                    drNew["FROMGSTIN"] = dr["FROMGSTIN"].ConvertToString();
                    drNew["FROMADD1"] = RemoveSpecialChars(dr["FROMADD1"].ConvertToString());
                    drNew["FROMADD2"] = RemoveSpecialChars(dr["FROMADD2"].ConvertToString());
                    drNew["FROMPLACE"] = RemoveSpecialChars(dr["FROMPLACE"].ConvertToString());

                    // A blank pin leaves FROMPINCODE unset. A non-blank pin is accepted only if
                    // FormatPinCode returns it unchanged, which means it is all digits, at most
                    // six long and not "0". For example, "400001" passes, while "400 001" and
                    // "4000012" fail because formatting changes them.
                    if (!string.IsNullOrWhiteSpace(dr["FROMPINCODE"].ConvertToString()))
                    {
                        // FormatPinCode is called twice on the same text; the second call gives
                        // the same string as the first.
                        if (dr["FROMPINCODE"].ConvertToString() == FormatPinCode(dr["FROMPINCODE"].ConvertToString()))
                        {
                            drNew["FROMPINCODE"] = FormatPinCode(dr["FROMPINCODE"].ConvertToString());
                        }
                        else
                            errorValidation.AppendLine("Enter Valid Pin code " + dr["FROMPINCODE"].ConvertToString() + " in Company Details");
                    }
                    drNew["FROMSTATE"] = StateNameMapping(dr["FROMSTATE"].ConvertToString());
                    // DISPATCHSTATE and SHIPTOSTATE are upper-cased after mapping, but FROMSTATE
                    // and TOSTATE are not. The check against "OTHER COUNTRIES" below depends on
                    // SHIPTOSTATE being upper case.
                    drNew["DISPATCHSTATE"] = StateNameMapping(dr["DISPATCHSTATE"].ConvertToString()).ToUpper();
                    drNew["TOPARTYNAME"] = RemoveNonAlphaChars(dr["TOPARTYNAME"].ConvertToString().ToUpper());
                    drNew["TOGSTIN"] = dr["TOGSTIN"].ConvertToString();
                    drNew["TOADD1"] = RemoveSpecialChars(dr["TOADD1"].ConvertToString());
                    drNew["TOADD2"] = RemoveSpecialChars(dr["TOADD2"].ConvertToString());
                    drNew["TOPLACE"] = RemoveSpecialChars(dr["TOPLACE"].ConvertToString());

                    // Unlike FROMPINCODE, the to pin is first filled with the formatted value
                    // whatever the check below decides. An invalid to pin is therefore both
                    // reported and written in its formatted form, for example "4000012" as
                    // "400001".
                    drNew["TOPINCODE"] = FormatPinCode(dr["TOPINCODE"].ConvertToString());
                    // Same acceptance rule as the from pin: the raw text must equal its formatted
                    // form. The error message names the party account as the place to correct it.
                    if (!string.IsNullOrWhiteSpace(dr["TOPINCODE"].ConvertToString()))
                    {
                        if (dr["TOPINCODE"].ConvertToString() == FormatPinCode(dr["TOPINCODE"].ConvertToString()))
                        {
                            drNew["TOPINCODE"] = FormatPinCode(dr["TOPINCODE"].ConvertToString());
                        }
                        else
                            errorValidation.AppendLine("Enter Valid Pin code " + dr["TOPINCODE"].ConvertToString() + " in Party Account");
                    }
                    drNew["TOSTATE"] = StateNameMapping(dr["TOSTATE"].ConvertToString());
                    drNew["SHIPTOSTATE"] = StateNameMapping(dr["SHIPTOSTATE"].ConvertToString()).ToUpper();

                    // RemoveInvalidChars is an extension on the raw cell value, not one of the
                    // private regex helpers below.
                    drNew["PRDNAME"] = dr["PRDNAME"].RemoveInvalidChars();
                    drNew["PRDDESC"] = dr["PRDDESC"].RemoveInvalidChars();
                    drNew["HSNCODE"] = dr["HSNCODE"].ConvertToString();
                    drNew["UNIT"] = dr["UNIT"].ConvertToString();
                    drNew["QTY"] = dr["QTY"].ConvertToString();
                    drNew["ASSEBALEVAL"] = dr["ASSEBALEVAL"].ConvertToString();
                    drNew["TAXRATE"] = dr["TAXRATE"].ConvertToString();
                    drNew["SGSTAMT"] = dr["SGSTAMT"].ConvertToString();
                    drNew["CGSTAMT"] = dr["CGSTAMT"].ConvertToString();
                    drNew["IGSTAMT"] = dr["IGSTAMT"].ConvertToString();
                    drNew["CESSAMT"] = dr["CESSAMT"].ConvertToString();
                    drNew["CESSNONADVOLAMT"] = dr["CESSNONADVOL"].ConvertToString();
                    drNew["OTHERAMT"] = dr["OTHERVALUE"].ConvertToString();
                    drNew["TOTALINVOICEVAL"] = dr["TOTALINVOICEVAL"].ConvertToString();


                    drNew["TRANSMODE"] = dr["TRANSMODE"].ConvertToString();
                    drNew["TRANSDISTANCE"] = dr["TRANSDISTANCE"].ConvertToString();
                    drNew["TRANSPORTERNAME"] = RemoveSpecialChars(dr["TRANSPORTERNAME"].ConvertToString());
                    drNew["TRANSPORTERID"] = dr["TRANSPORTERID"].ConvertToString();
                    // A transporter ID is optional, but when one is given, fewer than 15 non-space
                    // characters is reported. The message quotes the document number so the user
                    // can find the voucher.
                    if (!string.IsNullOrWhiteSpace(dr["TRANSPORTERID"].ConvertToString()) && dr["TRANSPORTERID"].ConvertToString().Trim().Length < 15)
                    {
                        errorValidation.AppendLine("Transporter ID must be with a minimum length of 15." +
                            " Transporter ID : " + drNew["TRANSPORTERID"] + " for Doc.No. : " + drNew["DOCNO"]);
                    }
                    // An ID that is all punctuation cleans down to an empty string. That string is
                    // then replaced with null so the cell is not an empty string.
                    drNew["TRANSDOCNO"] = RemoveAllSpecialChars(dr["TRANSDOCNO"].ConvertToString());
                    if (string.IsNullOrEmpty(drNew["TRANSDOCNO"].ConvertToString()))
                        drNew["TRANSDOCNO"] = null;
                    // A ship-to state that maps to "OTHER COUNTRIES", for example from "OUTSIDE
                    // INDIA", forces the to pin to 999998. This overrides any value set above.
                    if (drNew["SHIPTOSTATE"].ConvertToString() == "OTHER COUNTRIES")
                        drNew["TOPINCODE"] = "999998";
                    // Tells a real transport document date apart from a placeholder date.
                    try
                    {
                        // The unboxing cast throws for DBNull or any value that is not a DateTime.
                        // The catch treats that as not blank, so the raw value still goes to
                        // FormatDateString. A year of 1900 or earlier counts as blank and leaves
                        // TRANSDOCDATE unset.
                        if (((DateTime)dr["TRANSDOCDATE"]).Year <= 1900)
                            isBlankDate = true;
                    }
                    catch (Exception)
                    {
                        isBlankDate = false;
                    }
                    if (!isBlankDate)
                        drNew["TRANSDOCDATE"] = dr["TRANSDOCDATE"].FormatDateString("dd/MM/yyyy");

                    // Strips spaces and punctuation from the vehicle number; for example, "MH
                    // 12-AB 1234" becomes "MH12AB1234".
                    drNew["VEHICLENO"] = RemoveAllExceptLettersAndDigits(dr["VEHICLENO"].ConvertToString());
                    drNew["VEHICLETYPE"] = dr["VEHICLETYPE"].ConvertToString();
                    drNew["SUPPLY TYPE DESC"] = dr["SUPPLY_OTHER_SPECIFY"].ConvertToString();

                    // The flag latches to true once any row's HSN_GS is "G". A single goods item
                    // anywhere in the table is enough to pass the check after the loop.
                    if (!isValidHSNFound)
                        isValidHSNFound = dr["HSN_GS"].ConvertToString() == "G";
                    // These two values are read again for every row, so the check below applies to
                    // each row on its own.
                    toRegType = dr["TOREGTYPE"].ConvertToString();
                    toGSTUIN = dr["TOGSTUIN"].ConvertToString();

                    // For registration types "R" and "C", exactly one of TOGSTIN and TOGSTUIN must
                    // be filled. If only the UIN is present, it is copied into TOGSTIN. If both or
                    // neither are present, the row is reported. Other registration types skip this
                    // check.
                    if ((toRegType == "R" || toRegType == "C"))
                    {
                        if (string.IsNullOrWhiteSpace(dr["TOGSTIN"].ConvertToString()))
                        {
                            if (!string.IsNullOrWhiteSpace(toGSTUIN))
                            {
                                drNew["TOGSTIN"] = toGSTUIN;
                            }
                            else
                            {
                                errorValidation.AppendLine("Please enter valid buyer GSTIN/UIN.");
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(toGSTUIN))
                            {
                                errorValidation.AppendLine("Please enter only one GSTIN or UIN.");
                            }
                        }
                    }

                    // Rows that produced messages are still added. MR.DisplayError, not this
                    // method, decides whether the export goes ahead.
                    dt.Rows.Add(drNew);
                }

                // Reported once for the whole table, after every row has been seen.
                if (!isValidHSNFound)
                {
                    errorValidation.AppendLine("HSN code of at least one item should be of goods to generate e-Way Bill");
                }
            }
            // Replaces the previous validation list on every call, so messages from an earlier
            // export never carry over. RemoveEmptyEntries drops the trailing empty piece left by
            // the last AppendLine.
            MR.errorValidation = errorValidation.ToString().Split(new[] { Environment.NewLine },
            StringSplitOptions.RemoveEmptyEntries);
            return dt;
        }

        #endregion

        #region Json Export
        /// <summary>
        /// Method to generate model for E-WAY Bill JSON Export
        /// </summary>
        /// <param name="dtDBF"></param>
        /// <returns></returns>
        public ModelEWayBill GenerateDataForJsonExport(DataTable dtDBF)
        {
            // Stays null for a null or empty table; ExportData checks for null before writing.
            ModelEWayBill ewayBill = null;
            StringBuilder errorValidation = new StringBuilder();

            if (dtDBF != null && dtDBF.Rows.Count > 0)
            {
                bool isValidHSNFound = false;
                string toGSTUIN = "", toRegType = "";

                ewayBill = new ModelEWayBill();
                List<EWayBill> ewayBills = new List<EWayBill>();

                // Groups item rows into bills by UNIQUEID. Each distinct value becomes one
                // EWayBill whose header fields come from the group's first row.
                foreach (string uId in dtDBF.AsEnumerable().Select(s => s.Field<string>("UNIQUEID")).Distinct().ToList())
                {
                    EWayBill newEWayBill = new EWayBill();
                    var item = dtDBF.AsEnumerable().Where(r => r.Field<string>("UNIQUEID") == uId);
                    // Any() is true for every uId taken from the table itself, so dtItem always
                    // has at least one row here. CopyToDataTable would throw on an empty sequence,
                    // which this test guards against.
                    DataTable dtItem = item.Any() ? item.CopyToDataTable() : null;

                    // This tests the row count of the whole table, not of this bill. When the
                    // table exceeds 250 rows, the same message is therefore added once for every
                    // UNIQUEID.
                    if (dtDBF.Rows.Count > 250)
                    {
                        errorValidation.AppendLine("More than 250 Items is not Allowed.");
                    }
                    if (dtItem != null && dtItem.Rows.Count > 0)
                    {
                        //Party Details
                        newEWayBill.userGstin = dtItem.Rows[0]["USERGSTN"].ConvertToString();
                        // Unlike the Excel path, JSON uses the *_CODE columns, such as
                        // SUPPLY_TYPE_CODE and DOC_TYPE_CODE, instead of display text.
                        newEWayBill.supplyType = dtItem.Rows[0]["SUPPLY_TYPE_CODE"].ConvertToString();
                        // Convert.ToInt32 throws on DBNull or non-numeric text. The exception is
                        // not caught in this method, so it reaches the caller, which is the catch
                        // in ExportMiracleData when called from there.
                        newEWayBill.subSupplyType = Convert.ToInt32(dtItem.Rows[0]["SUBSUPPLY_TYPE_CODE"]);
                        newEWayBill.subSupplyDesc = dtItem.Rows[0]["SUPPLY_OTHER_SPECIFY"].ConvertToString();
                        newEWayBill.docType = dtItem.Rows[0]["DOC_TYPE_CODE"].ConvertToString();
                        newEWayBill.docNo = RemoveAllSpecialChars(dtItem.Rows[0]["DOCNO"].ConvertToString());
                        newEWayBill.docDate = dtItem.Rows[0]["DOCDATE"].FormatDateString("dd/MM/yyyy");
                        newEWayBill.transType = Convert.ToInt32(dtItem.Rows[0]["TRANSACTIONTYPE"]);
                        // A transaction type of 0 is sent as 1. GetTransactionTypeFromCode treats
                        // both as "Regular".
                        newEWayBill.transType = newEWayBill.transType == 0? 1 : newEWayBill.transType;
                        newEWayBill.fromGstin = dtItem.Rows[0]["FROMGSTIN"].ConvertToString();
                        newEWayBill.fromTrdName = RemoveNonAlphaChars(dtItem.Rows[0]["FROMPARTYNAME"].ConvertToString());
                        newEWayBill.fromAddr1 = RemoveSpecialChars(dtItem.Rows[0]["FROMADD1"].ConvertToString());
                        newEWayBill.fromAddr2 = RemoveSpecialChars(dtItem.Rows[0]["FROMADD2"].ConvertToString());
                        newEWayBill.fromPlace = RemoveSpecialChars(dtItem.Rows[0]["FROMPLACE"].ConvertToString());

                        if (!string.IsNullOrWhiteSpace(dtItem.Rows[0]["FROMPINCODE"].ConvertToString()))
                        {
                            // Same rule as the Excel path: the raw pin must already be digits
                            // only, six or fewer, and not "0". Only then is it converted to an
                            // int; otherwise fromPincode keeps its default value.
                            if (dtItem.Rows[0]["FROMPINCODE"].ConvertToString() == FormatPinCode(dtItem.Rows[0]["FROMPINCODE"].ConvertToString()))
                            {
                                newEWayBill.fromPincode = FormatPinCodeNumeric(dtItem.Rows[0]["FROMPINCODE"].ConvertToString());
                            }
                            else
                                errorValidation.AppendLine("Enter Valid Pin code " + dtItem.Rows[0]["FROMPINCODE"].ConvertToString() + " in Company Details");
                        }
                        newEWayBill.fromStateCode = Convert.ToInt32(dtItem.Rows[0]["FROMSTATECODE"]);
                        // An empty dispatch state code becomes 0 instead of throwing in
                        // Convert.ToInt32.
                        newEWayBill.actualFromStateCode = (string.IsNullOrEmpty(dtItem.Rows[0]["DISPATCHSTATECODE"].ConvertToString()) ? 0 : Convert.ToInt32(dtItem.Rows[0]["DISPATCHSTATECODE"]));

                        newEWayBill.toGstin = dtItem.Rows[0]["TOGSTIN"].ConvertToString();
                        toGSTUIN = dtItem.Rows[0]["TOGSTUIN"].ConvertToString();
                        toRegType = dtItem.Rows[0]["TOREGTYPE"].ConvertToString();

                        // Same exactly-one-of-GSTIN-or-UIN rule as the Excel path, but it works on
                        // the model field, which was just filled from TOGSTIN.
                        if ((toRegType.ConvertToString() == "R" ||
                           toRegType.ConvertToString() == "C"))
                        {
                            if (string.IsNullOrWhiteSpace(newEWayBill.toGstin.ConvertToString()))
                            {
                                if (!string.IsNullOrWhiteSpace(toGSTUIN.ConvertToString()))
                                {
                                    newEWayBill.toGstin = toGSTUIN.ConvertToString();
                                }
                                else
                                {
                                    errorValidation.AppendLine("Please enter valid buyer GSTIN/UIN.");
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrWhiteSpace(toGSTUIN.ConvertToString()))
                                {
                                    errorValidation.AppendLine("Please enter only one GSTIN or UIN.");
                                }
                            }
                        }

                        newEWayBill.toTrdName = RemoveNonAlphaChars(dtItem.Rows[0]["TOPARTYNAME"].ConvertToString());
                        newEWayBill.toAddr1 = RemoveSpecialChars(dtItem.Rows[0]["TOADD1"].ConvertToString());
                        newEWayBill.toAddr2 = RemoveSpecialChars(dtItem.Rows[0]["TOADD2"].ConvertToString());
                        newEWayBill.toPlace = RemoveSpecialChars(dtItem.Rows[0]["TOPLACE"].ConvertToString());
                        if (!string.IsNullOrWhiteSpace(dtItem.Rows[0]["TOPINCODE"].ConvertToString()))
                        {
                            if (dtItem.Rows[0]["TOPINCODE"].ConvertToString() == FormatPinCode(dtItem.Rows[0]["TOPINCODE"].ConvertToString()))
                            {
                                newEWayBill.toPincode = FormatPinCodeNumeric(dtItem.Rows[0]["TOPINCODE"].ConvertToString());
                            }
                            else
                                errorValidation.AppendLine("Enter Valid Pin code " + dtItem.Rows[0]["TOPINCODE"].ConvertToString() + " in Party Account");
                        }
                        newEWayBill.toStateCode = Convert.ToInt32(dtItem.Rows[0]["TOSTATECODE"]);
                        newEWayBill.actualToStateCode = (string.IsNullOrEmpty(dtItem.Rows[0]["SHIPTOSTATECODE"].ConvertToString()) ? 0 : Convert.ToInt32(dtItem.Rows[0]["SHIPTOSTATECODE"]));

                        // Bill totals are read from the first row of the group only; they are not
                        // summed from the item rows.
                        newEWayBill.totalValue = Convert.ToDecimal(dtItem.Rows[0]["TOTALVAL"]);
                        newEWayBill.cgstValue = Convert.ToDecimal(dtItem.Rows[0]["TOTALCGST"]);
                        newEWayBill.sgstValue = Convert.ToDecimal(dtItem.Rows[0]["TOTALSGST"]);
                        newEWayBill.igstValue = Convert.ToDecimal(dtItem.Rows[0]["TOTALIGST"]);
                        newEWayBill.cessValue = Convert.ToDecimal(dtItem.Rows[0]["TOTALCESS"]);
                        newEWayBill.totInvValue = Convert.ToDecimal(dtItem.Rows[0]["TOTALINVOICEVAL"]);

                        newEWayBill.TotNonAdvolVal = Convert.ToDecimal(dtItem.Rows[0]["TOTCESSNONADVOLVAL"]);
                        newEWayBill.OthValue = Convert.ToDecimal(dtItem.Rows[0]["OTHERVALUE"]);

                        // The numeric TRANSMODECODE is used here. GenerateDataFromJSON later maps
                        // it back through the transportMode dictionary.
                        newEWayBill.transMode = Convert.ToInt32(dtItem.Rows[0]["TRANSMODECODE"]);
                        newEWayBill.transDistance = Convert.ToDecimal(dtItem.Rows[0]["TRANSDISTANCE"]);
                        newEWayBill.transporterName = RemoveSpecialChars(dtItem.Rows[0]["TRANSPORTERNAME"].ConvertToString());
                        newEWayBill.transDocNo = RemoveAllSpecialChars(dtItem.Rows[0]["TRANSDOCNO"].ConvertToString());
                        newEWayBill.transporterId = dtItem.Rows[0]["TRANSPORTERID"].ConvertToString();
                        newEWayBill.vehicleNo = RemoveAllExceptLettersAndDigits(dtItem.Rows[0]["VEHICLENO"].ConvertToString());

                        // The message quotes transDocNo, the transport document number, where the
                        // Excel path quotes the invoice DOCNO.
                        if (!string.IsNullOrWhiteSpace(newEWayBill.transporterId) && newEWayBill.transporterId.Trim().Length < 15)
                        {
                            errorValidation.AppendLine("Transporter ID must be with a minimum length of 15." +
                                " Transporter ID : " + newEWayBill.transporterId + " for Doc.No. : " + newEWayBill.transDocNo);
                        }
                        // The placeholder-date test from the Excel path is not applied here, so
                        // any stored date is formatted.
                        newEWayBill.transDocDate = dtItem.Rows[0]["TRANSDOCDATE"].FormatDateString("dd/MM/yyyy");
                        // Any vehicle type other than "ODC" is sent as "R", including an empty
                        // one.
                        newEWayBill.vehicleType = (dtItem.Rows[0]["VEHICLETYPE"].ConvertToString() == "ODC" ? "O" : "R");
                        // Starts empty and is replaced inside the item loop by the HSN code of the
                        // highest-value item.
                        newEWayBill.mainHsnCode = string.Empty;
                        //Line Items
                        newEWayBill.itemList = new List<EWayBillItem>();
                        // State code 99 forces the to pin to 999998. This runs after the pin
                        // check, so it overrides whatever that check set.
                        if (newEWayBill.actualToStateCode == 99)
                        {
                            newEWayBill.toPincode = 999998;
                        }
                        // The running maximum starts at 0, so items whose value is zero or
                        // negative never set mainHsnCode, and a bill made only of such items keeps
                        // an empty main HSN.
                        decimal maxValue = 0;
                        // Every row of the group becomes one item, numbered from 1 in row order.
                        for (int i = 0; i < (dtItem.Rows.Count); i++)
                        {
                            // TAXRATE is split on '+' into five rates in the order SGST, CGST,
                            // IGST, cess, non-advalorem cess. For example, "9+9+0+0+0" gives SGST
                            // 9, CGST 9 and zero for the rest. A rate string with fewer than five
                            // parts throws IndexOutOfRangeException, and an empty part throws
                            // FormatException.
                            newEWayBill.itemList.Add(new EWayBillItem()
                            {
                                itemNo = (i + 1),
                                productName = dtItem.Rows[i]["PRDNAME"].RemoveInvalidChars(),
                                productDesc = dtItem.Rows[i]["PRDDESC"].RemoveInvalidChars(),
                                hsnCode = dtItem.Rows[i]["HSNCODE"].RemoveInvalidChars(),
                                quantity = (string.IsNullOrEmpty(dtItem.Rows[i]["QTY"].ConvertToString()) ? 0 : Convert.ToDecimal(dtItem.Rows[i]["QTY"].ConvertToString())),
                                qtyUnit = dtItem.Rows[i]["UNITCODE"].ConvertToString(),
                                taxableAmount = Convert.ToDecimal(dtItem.Rows[i]["ASSEBALEVAL"]),
                                sgstRate = Convert.ToDecimal(dtItem.Rows[i]["TAXRATE"].ConvertToString().Split('+')[0]),
                                cgstRate = Convert.ToDecimal(dtItem.Rows[i]["TAXRATE"].ConvertToString().Split('+')[1]),
                                igstRate = Convert.ToDecimal(dtItem.Rows[i]["TAXRATE"].ConvertToString().Split('+')[2]),
                                cessRate = Convert.ToDecimal(dtItem.Rows[i]["TAXRATE"].ConvertToString().Split('+')[3]),
                                cessNonAdvol = Convert.ToDecimal(dtItem.Rows[i]["TAXRATE"].ConvertToString().Split('+')[4])
                            });
                            // An item's value is its assessable value plus CGST, SGST, IGST and
                            // cess amounts. It is used only to pick the main HSN code and is not
                            // stored.
                            decimal itemValue = Convert.ToDecimal(dtItem.Rows[i]["ASSEBALEVAL"]) + Convert.ToDecimal(dtItem.Rows[i]["CGSTAMT"]) + Convert.ToDecimal(dtItem.Rows[i]["SGSTAMT"]) + Convert.ToDecimal(dtItem.Rows[i]["IGSTAMT"]) + Convert.ToDecimal(dtItem.Rows[i]["CESSAMT"]);
                            // The comparison is strict, so on a tie the earlier item keeps the
                            // main HSN. For example, items worth 118 and 236 give the second
                            // item's HSN, while 236 and 236 keep the first item's HSN.
                            if (maxValue < itemValue)
                            {
                                maxValue = itemValue;
                                newEWayBill.mainHsnCode = dtItem.Rows[i]["HSNCODE"].ConvertToString();
                            }
                            // The HSN_GS flag is shared across all bills, as in the Excel path.
                            if (!isValidHSNFound)
                            {
                                isValidHSNFound = dtItem.Rows[i]["HSN_GS"].ConvertToString() == "G";
                            }
                        }
                        ewayBills.Add(newEWayBill);
                    }
                }

                // The version string is written as it stands into every model this method returns.
                ewayBill.version = "1.0.0219";
                ewayBill.billLists = ewayBills;

                // Reported once for the whole table, and only when the table had rows.
                if (!isValidHSNFound)
                {
                    errorValidation.AppendLine("HSN code of at least one item should be of goods to generate e-Way Bill");
                }
            }
            // Replaces MR.errorValidation on every call, including the null-table case, where it
            // becomes an empty array.
            MR.errorValidation = errorValidation.ToString().Split(new[] { Environment.NewLine },
            StringSplitOptions.RemoveEmptyEntries);
            return ewayBill;
        }
        #endregion

        #region Json Export for SYDERIO
        /// <summary>
        /// Method to generate model for E-WAY Bill JSON Export (SYDERIO)
        /// </summary>
        /// <param name="dtDBF"></param>
        /// <returns></returns>
        public ModelEWayBill_SYDERIO GenerateDataForJsonExport_SYDERIO(DataTable dtDBF)
        {
            // Builds the SYDERIO model with no validation and without touching MR.errorValidation.
            // A null or empty table returns null.
            ModelEWayBill_SYDERIO ewayBill = null;

            if (dtDBF != null && dtDBF.Rows.Count > 0)
            {
                ewayBill = new ModelEWayBill_SYDERIO();

                // ewbValue holds a single bill and is overwritten on each pass, so with several
                // UNIQUEIDs only the last group's bill is returned.
                // GenerateDataForJsonExport_SYDERIO_Multiple keeps all of them.
                foreach (string uId in dtDBF.AsEnumerable().Select(s => s.Field<string>("UNIQUEID")).Distinct().ToList())
                {
                    EWayBill_SYDERIO newEWayBill = new EWayBill_SYDERIO();
                    var item = dtDBF.AsEnumerable().Where(r => r.Field<string>("UNIQUEID") == uId);
                    // Same grouping as GenerateDataForJsonExport: the first row of each group
                    // supplies the header fields.
                    DataTable dtItem = item.Any() ? item.CopyToDataTable() : null;

                    if (dtItem != null && dtItem.Rows.Count > 0)
                    {
                        //Party Details
                        newEWayBill.supplyType = dtItem.Rows[0]["SUPPLY_TYPE_CODE"].ConvertToString();
                        // There is no userGstin here, and transactionType below is passed through
                        // without the 0-to-1 remap of the main JSON path.
                        newEWayBill.subSupplyType = Convert.ToInt32(dtItem.Rows[0]["SUBSUPPLY_TYPE_CODE"]);
                        newEWayBill.subSupplyDesc = dtItem.Rows[0]["SUPPLY_OTHER_SPECIFY"].ConvertToString();
                        newEWayBill.docType = dtItem.Rows[0]["DOC_TYPE_CODE"].ConvertToString();
                        newEWayBill.docNo = RemoveAllSpecialChars(dtItem.Rows[0]["DOCNO"].ConvertToString());
                        newEWayBill.docDate = dtItem.Rows[0]["DOCDATE"].FormatDateString("dd/MM/yyyy");
                        newEWayBill.fromGstin = dtItem.Rows[0]["FROMGSTIN"].ConvertToString();
                        newEWayBill.fromTrdName = RemoveNonAlphaChars(dtItem.Rows[0]["FROMPARTYNAME"].ConvertToString());
                        newEWayBill.fromAddr1 = RemoveSpecialChars(dtItem.Rows[0]["FROMADD1"].ConvertToString());
                        newEWayBill.fromAddr2 = RemoveSpecialChars(dtItem.Rows[0]["FROMADD2"].ConvertToString());
                        newEWayBill.fromPlace = RemoveSpecialChars(dtItem.Rows[0]["FROMPLACE"].ConvertToString());
                        // Pins go straight to FormatPinCodeNumeric without the equality check used
                        // by the other paths. "0" or empty becomes 0, longer digit runs are cut to
                        // six, and a pin with no digits, such as "N/A", throws FormatException in
                        // Convert.ToInt32.
                        newEWayBill.fromPincode = FormatPinCodeNumeric(dtItem.Rows[0]["FROMPINCODE"].ConvertToString());
                        newEWayBill.fromStateCode = Convert.ToInt32(dtItem.Rows[0]["FROMSTATECODE"]);
                        newEWayBill.actFromStateCode = (string.IsNullOrEmpty(dtItem.Rows[0]["DISPATCHSTATECODE"].ConvertToString()) ? 0 : Convert.ToInt32(dtItem.Rows[0]["DISPATCHSTATECODE"]));
                        newEWayBill.toGstin = dtItem.Rows[0]["TOGSTIN"].ConvertToString();
                        newEWayBill.toTrdName = RemoveNonAlphaChars(dtItem.Rows[0]["TOPARTYNAME"].ConvertToString());
                        newEWayBill.toAddr1 = RemoveSpecialChars(dtItem.Rows[0]["TOADD1"].ConvertToString());
                        newEWayBill.toAddr2 = RemoveSpecialChars(dtItem.Rows[0]["TOADD2"].ConvertToString());
                        newEWayBill.toPlace = RemoveSpecialChars(dtItem.Rows[0]["TOPLACE"].ConvertToString());
                        newEWayBill.toPincode = FormatPinCodeNumeric(dtItem.Rows[0]["TOPINCODE"].ConvertToString());
                        newEWayBill.toStateCode = Convert.ToInt32(dtItem.Rows[0]["TOSTATECODE"]);
                        newEWayBill.actToStateCode = (string.IsNullOrEmpty(dtItem.Rows[0]["SHIPTOSTATECODE"].ConvertToString()) ? 0 : Convert.ToInt32(dtItem.Rows[0]["SHIPTOSTATECODE"]));
                        // TRANSACTIONTYPE is passed through as stored, so 0 stays 0 here.
                        newEWayBill.transactionType = Convert.ToInt32(dtItem.Rows[0]["TRANSACTIONTYPE"]);
                        newEWayBill.totalValue = Convert.ToDecimal(dtItem.Rows[0]["TOTALVAL"]);
                        newEWayBill.cgstValue = Convert.ToDecimal(dtItem.Rows[0]["TOTALCGST"]);
                        newEWayBill.sgstValue = Convert.ToDecimal(dtItem.Rows[0]["TOTALSGST"]);
                        newEWayBill.igstValue = Convert.ToDecimal(dtItem.Rows[0]["TOTALIGST"]);
                        newEWayBill.cessValue = Convert.ToDecimal(dtItem.Rows[0]["TOTALCESS"]);
                        newEWayBill.totInvValue = Convert.ToDecimal(dtItem.Rows[0]["TOTALINVOICEVAL"]);
                        newEWayBill.cessNonAdvolValue = Convert.ToDecimal(dtItem.Rows[0]["TOTCESSNONADVOLVAL"]);
                        newEWayBill.otherValue = Convert.ToDecimal(dtItem.Rows[0]["OTHERVALUE"]);
                        // When the mode code is 1 and no vehicle number is given, transMode is set
                        // to an empty string instead of the number. In every other case it gets
                        // the numeric code, so the field holds either text or an int.
                        if (dtItem.Rows[0]["VEHICLENO"].ConvertToString() == "" && Convert.ToInt32(dtItem.Rows[0]["TRANSMODECODE"]) == 1)
                        {
                            newEWayBill.transMode = "";
                        }
                        else
                            newEWayBill.transMode = Convert.ToInt32(dtItem.Rows[0]["TRANSMODECODE"]);
                        newEWayBill.transDistance = Convert.ToDecimal(dtItem.Rows[0]["TRANSDISTANCE"]);
                        newEWayBill.transporterName = RemoveSpecialChars(dtItem.Rows[0]["TRANSPORTERNAME"].ConvertToString());
                        newEWayBill.transporterId = dtItem.Rows[0]["TRANSPORTERID"].ConvertToString();
                        newEWayBill.transDocNo = RemoveAllSpecialChars(dtItem.Rows[0]["TRANSDOCNO"].ConvertToString());
                        newEWayBill.transDocDate = dtItem.Rows[0]["TRANSDOCDATE"].FormatDateString("dd/MM/yyyy");
                        newEWayBill.vehicleNo = RemoveAllExceptLettersAndDigits(dtItem.Rows[0]["VEHICLENO"].ConvertToString());
                        newEWayBill.vehicleType = (dtItem.Rows[0]["VEHICLETYPE"].ConvertToString() == "ODC" ? "O" : "R");
                        newEWayBill.mainHsnCode = string.Empty;
                        newEWayBill.itemList = new List<EWayBillItem_SYDERIO>();
                        // Starts at 0, so only items with positive value can set mainHsnCode, as
                        // in the main JSON path.
                        decimal maxValue = 0;
                        for (int i = 0; i < (dtItem.Rows.Count); i++)
                        {
                            // Only four rates come from TAXRATE here. The non-advalorem cess is
                            // read from the CESSNONADVOL column instead of a fifth '+' part. A
                            // TAXRATE with fewer than four parts throws.
                            newEWayBill.itemList.Add(new EWayBillItem_SYDERIO()
                            {
                                itemNo = (i + 1),
                                productName = dtItem.Rows[i]["PRDNAME"].RemoveInvalidChars(),
                                productDesc = dtItem.Rows[i]["PRDDESC"].RemoveInvalidChars(),
                                hsnCode = dtItem.Rows[i]["HSNCODE"].RemoveInvalidChars(),
                                quantity = (string.IsNullOrEmpty(dtItem.Rows[i]["QTY"].ConvertToString()) ? 0 : Convert.ToDecimal(dtItem.Rows[i]["QTY"].ConvertToString())),
                                qtyUnit = dtItem.Rows[i]["UNITCODE"].ConvertToString(),
                                taxableAmount = Convert.ToDecimal(dtItem.Rows[i]["ASSEBALEVAL"]),
                                sgstRate = Convert.ToDecimal(dtItem.Rows[i]["TAXRATE"].ConvertToString().Split('+')[0]),
                                cgstRate = Convert.ToDecimal(dtItem.Rows[i]["TAXRATE"].ConvertToString().Split('+')[1]),
                                igstRate = Convert.ToDecimal(dtItem.Rows[i]["TAXRATE"].ConvertToString().Split('+')[2]),
                                cessRate = Convert.ToDecimal(dtItem.Rows[i]["TAXRATE"].ConvertToString().Split('+')[3]),
                                cessNonAdvol = Convert.ToDecimal(dtItem.Rows[i]["CESSNONADVOL"])
                            });
                            // Same item value and strict-greater rule as the main JSON path: the
                            // highest-valued item gives mainHsnCode, and the earlier item wins a
                            // tie.
                            decimal itemValue = Convert.ToDecimal(dtItem.Rows[i]["ASSEBALEVAL"]) + Convert.ToDecimal(dtItem.Rows[i]["CGSTAMT"]) + Convert.ToDecimal(dtItem.Rows[i]["SGSTAMT"]) + Convert.ToDecimal(dtItem.Rows[i]["IGSTAMT"]) + Convert.ToDecimal(dtItem.Rows[i]["CESSAMT"]);
                            if (maxValue < itemValue)
                            {
                                maxValue = itemValue;
                                newEWayBill.mainHsnCode = dtItem.Rows[i]["HSNCODE"].ConvertToString();
                            }
                        }

                        // Assigning here, inside the loop, replaces the bill stored by the
                        // previous group.
                        ewayBill.ewbValue = newEWayBill;
                    }
                }
            }
            // Null only when the input table was null or empty.
            return ewayBill;
        }

        /// <summary>
        /// This works like GenerateDataForJsonExport_SYDERIO, but it keeps one wrapped model per
        /// UNIQUEID, tagged with its voucher code and document number. An empty or null table
        /// returns an empty list, not null.
        /// </summary>
        public List<SYDERIO_EWayBills> GenerateDataForJsonExport_SYDERIO_Multiple(DataTable dtDBF)
        {
            // Created up front so the caller always gets a list when no exception is thrown.
            List<SYDERIO_EWayBills> ewayBillJson_SYDERIO = new List<SYDERIO_EWayBills>();
            if (dtDBF != null && dtDBF.Rows.Count > 0)
            {

                foreach (string uId in dtDBF.AsEnumerable().Select(s => s.Field<string>("UNIQUEID")).Distinct().ToList())
                {
                    EWayBill_SYDERIO newEWayBill = new EWayBill_SYDERIO();
                    ModelEWayBill_SYDERIO ewayBill = new ModelEWayBill_SYDERIO();
                    // CopyToDataTable is called without the Any() test used in the single-bill
                    // version. Every uId comes from the table, so the sequence always has at least
                    // one row.
                    DataTable dtItem = dtDBF.AsEnumerable().Where(r => r.Field<string>("UNIQUEID") == uId).CopyToDataTable();

                    if (dtItem != null && dtItem.Rows.Count > 0)
                    {
                        //Party Details
                        newEWayBill.supplyType = dtItem.Rows[0]["SUPPLY_TYPE_CODE"].ConvertToString();
                        newEWayBill.subSupplyType = Convert.ToInt32(dtItem.Rows[0]["SUBSUPPLY_TYPE_CODE"]);
                        newEWayBill.subSupplyDesc = dtItem.Rows[0]["SUPPLY_OTHER_SPECIFY"].ConvertToString();
                        newEWayBill.docType = dtItem.Rows[0]["DOC_TYPE_CODE"].ConvertToString();
                        newEWayBill.docNo = RemoveAllSpecialChars(dtItem.Rows[0]["DOCNO"].ConvertToString());
                        newEWayBill.docDate = dtItem.Rows[0]["DOCDATE"].FormatDateString("dd/MM/yyyy");
                        newEWayBill.fromGstin = dtItem.Rows[0]["FROMGSTIN"].ConvertToString();
                        newEWayBill.fromTrdName = RemoveNonAlphaChars(dtItem.Rows[0]["FROMPARTYNAME"].ConvertToString());
                        newEWayBill.fromAddr1 = RemoveSpecialChars(dtItem.Rows[0]["FROMADD1"].ConvertToString());
                        newEWayBill.fromAddr2 = RemoveSpecialChars(dtItem.Rows[0]["FROMADD2"].ConvertToString());
                        newEWayBill.fromPlace = RemoveSpecialChars(dtItem.Rows[0]["FROMPLACE"].ConvertToString());
                        newEWayBill.fromPincode = FormatPinCodeNumeric(dtItem.Rows[0]["FROMPINCODE"].ConvertToString());
                        newEWayBill.fromStateCode = Convert.ToInt32(dtItem.Rows[0]["FROMSTATECODE"]);
                        newEWayBill.actFromStateCode = (string.IsNullOrEmpty(dtItem.Rows[0]["DISPATCHSTATECODE"].ConvertToString()) ? 0 : Convert.ToInt32(dtItem.Rows[0]["DISPATCHSTATECODE"]));
                        newEWayBill.toGstin = dtItem.Rows[0]["TOGSTIN"].ConvertToString();
                        newEWayBill.toTrdName = RemoveNonAlphaChars(dtItem.Rows[0]["TOPARTYNAME"].ConvertToString());
                        newEWayBill.toAddr1 = RemoveSpecialChars(dtItem.Rows[0]["TOADD1"].ConvertToString());
                        newEWayBill.toAddr2 = RemoveSpecialChars(dtItem.Rows[0]["TOADD2"].ConvertToString());
                        newEWayBill.toPlace = RemoveSpecialChars(dtItem.Rows[0]["TOPLACE"].ConvertToString());
                        newEWayBill.toPincode = FormatPinCodeNumeric(dtItem.Rows[0]["TOPINCODE"].ConvertToString());
                        newEWayBill.toStateCode = Convert.ToInt32(dtItem.Rows[0]["TOSTATECODE"]);
                        newEWayBill.actToStateCode = (string.IsNullOrEmpty(dtItem.Rows[0]["SHIPTOSTATECODE"].ConvertToString()) ? 0 : Convert.ToInt32(dtItem.Rows[0]["SHIPTOSTATECODE"]));
                        newEWayBill.transactionType = Convert.ToInt32(dtItem.Rows[0]["TRANSACTIONTYPE"]);
                        newEWayBill.totalValue = Convert.ToDecimal(dtItem.Rows[0]["TOTALVAL"]);
                        newEWayBill.cgstValue = Convert.ToDecimal(dtItem.Rows[0]["TOTALCGST"]);
                        newEWayBill.sgstValue = Convert.ToDecimal(dtItem.Rows[0]["TOTALSGST"]);
                        newEWayBill.igstValue = Convert.ToDecimal(dtItem.Rows[0]["TOTALIGST"]);
                        newEWayBill.cessValue = Convert.ToDecimal(dtItem.Rows[0]["TOTALCESS"]);
                        newEWayBill.totInvValue = Convert.ToDecimal(dtItem.Rows[0]["TOTALINVOICEVAL"]);
                        newEWayBill.cessNonAdvolValue = Convert.ToDecimal(dtItem.Rows[0]["TOTCESSNONADVOLVAL"]);
                        newEWayBill.otherValue = Convert.ToDecimal(dtItem.Rows[0]["OTHERVALUE"]);
                        // Same transMode rule as the single SYDERIO export: mode 1 with no vehicle
                        // number becomes an empty string.
                        if (dtItem.Rows[0]["VEHICLENO"].ConvertToString() == "" && Convert.ToInt32(dtItem.Rows[0]["TRANSMODECODE"]) == 1)
                        {
                            newEWayBill.transMode = "";
                        }
                        else
                            newEWayBill.transMode = Convert.ToInt32(dtItem.Rows[0]["TRANSMODECODE"]);
                        newEWayBill.transDistance = Convert.ToDecimal(dtItem.Rows[0]["TRANSDISTANCE"]);
                        newEWayBill.transporterName = RemoveSpecialChars(dtItem.Rows[0]["TRANSPORTERNAME"].ConvertToString());
                        newEWayBill.transporterId = dtItem.Rows[0]["TRANSPORTERID"].ConvertToString();
                        newEWayBill.transDocNo = RemoveAllSpecialChars(dtItem.Rows[0]["TRANSDOCNO"].ConvertToString());
                        newEWayBill.transDocDate = dtItem.Rows[0]["TRANSDOCDATE"].FormatDateString("dd/MM/yyyy");
                        newEWayBill.vehicleNo = RemoveAllExceptLettersAndDigits(dtItem.Rows[0]["VEHICLENO"].ConvertToString());
                        newEWayBill.vehicleType = (dtItem.Rows[0]["VEHICLETYPE"].ConvertToString() == "ODC" ? "O" : "R");
                        newEWayBill.mainHsnCode = string.Empty;
                        newEWayBill.itemList = new List<EWayBillItem_SYDERIO>();
                        decimal maxValue = 0;
                        for (int i = 0; i < (dtItem.Rows.Count); i++)
                        {
                            // Item rows are built exactly as in GenerateDataForJsonExport_SYDERIO,
                            // with four rates from TAXRATE and the non-advalorem cess from its own
                            // column.
                            newEWayBill.itemList.Add(new EWayBillItem_SYDERIO()
                            {
                                itemNo = (i + 1),
                                productName = dtItem.Rows[i]["PRDNAME"].RemoveInvalidChars(),
                                productDesc = dtItem.Rows[i]["PRDDESC"].RemoveInvalidChars(),
                                hsnCode = dtItem.Rows[i]["HSNCODE"].RemoveInvalidChars(),
                                quantity = (string.IsNullOrEmpty(dtItem.Rows[i]["QTY"].ConvertToString()) ? 0 : Convert.ToDecimal(dtItem.Rows[i]["QTY"].ConvertToString())),
                                qtyUnit = dtItem.Rows[i]["UNITCODE"].ConvertToString(),
                                taxableAmount = Convert.ToDecimal(dtItem.Rows[i]["ASSEBALEVAL"]),
                                sgstRate = Convert.ToDecimal(dtItem.Rows[i]["TAXRATE"].ConvertToString().Split('+')[0]),
                                cgstRate = Convert.ToDecimal(dtItem.Rows[i]["TAXRATE"].ConvertToString().Split('+')[1]),
                                igstRate = Convert.ToDecimal(dtItem.Rows[i]["TAXRATE"].ConvertToString().Split('+')[2]),
                                cessRate = Convert.ToDecimal(dtItem.Rows[i]["TAXRATE"].ConvertToString().Split('+')[3]),
                                cessNonAdvol = Convert.ToDecimal(dtItem.Rows[i]["CESSNONADVOL"])
                            });
                            decimal itemValue = Convert.ToDecimal(dtItem.Rows[i]["ASSEBALEVAL"]) + Convert.ToDecimal(dtItem.Rows[i]["CGSTAMT"]) + Convert.ToDecimal(dtItem.Rows[i]["SGSTAMT"]) + Convert.ToDecimal(dtItem.Rows[i]["IGSTAMT"]) + Convert.ToDecimal(dtItem.Rows[i]["CESSAMT"]);
                            if (maxValue < itemValue)
                            {
                                maxValue = itemValue;
                                newEWayBill.mainHsnCode = dtItem.Rows[i]["HSNCODE"].ConvertToString();
                            }
                        }

                        ewayBill.ewbValue = newEWayBill;
                        // VoucherCode is the raw UNIQUEID of the group, while DocumentNo is the
                        // cleaned document number. The same document number can therefore appear
                        // under two different voucher codes.
                        var objSYDERIO_EWayBills = new SYDERIO_EWayBills()
                        {
                            VoucherCode = dtItem.Rows[0]["UNIQUEID"].ConvertToString(),
                            DocumentNo = newEWayBill.docNo,
                            modelEWayBill_SYDERIO = ewayBill
                        };
                        ewayBillJson_SYDERIO.Add(objSYDERIO_EWayBills);
                    }

                }
            }
            // Any conversion exception in the loop is not caught here and reaches
            // ExportEwayBillJsonModelMultiple, which logs it and returns null.
            return ewayBillJson_SYDERIO;
        }
        #endregion

        #region ImportJson

        /// <summary>
        /// Method to generate datatable from E-WAY Bill JSON model
        /// </summary>
        /// <param name="ewayBillJson"></param>
        /// <returns></returns>
        public DataTable GenerateDataFromJSON(ModelEWayBill ewayBillJson)
        {
            // Stays null when the model is null or when any lookup or conversion fails; the catch
            // below also resets it to null.
            DataTable dt = null;
            try
            {
                if (ewayBillJson != null)
                {
                    dt = GetDataTableStructureForJson();

                    // Flattens the model into one row per item. The bill header fields are
                    // repeated on every item row of that bill.
                    foreach (EWayBill eBill in ewayBillJson.billLists)
                    {
                        foreach (EWayBillItem item in eBill.itemList)
                        {
                            DataRow dr = dt.NewRow();
                            // Only "I" reads as Inward; any other supply type, including null, is
                            // shown as Outward.
                            dr["SUPPLY TYPE"] = (eBill.supplyType == "I" ? "Inward" : "Outward");
                            // Indexing the dictionary throws KeyNotFoundException for a code it
                            // lacks. A single bad bill therefore makes the whole table null, with
                            // nothing partial returned.
                            dr["SUB SUPPLY TYPE"] = subSupplyType[eBill.subSupplyType];
                            dr["DOC TYPE"] = documentType[eBill.docType];
                            dr["DOC NO"] = eBill.docNo;
                            dr["DOC DATE"] = eBill.docDate;
                            dr["TRANSACTION TYPE"] = GetTransactionTypeFromCode(Convert.ToString(eBill.transType));
                            dr["FROM PARTY NAME"] = eBill.fromTrdName;
                            dr["FROM GSTIN"] = eBill.fromGstin;
                            dr["FROM ADDRESS1"] = eBill.fromAddr1;
                            dr["FROM ADDRESS2"] = eBill.fromAddr2;
                            dr["FROM PLACE"] = eBill.fromPlace;
                            // The int pin is stored in a string column, so 0 shows as "0" rather
                            // than blank.
                            dr["FROM PINCODE"] = eBill.fromPincode;
                            dr["FROM STATE"] = eBill.fromStateCode.ToString().GetStateNameWithCode();
                            dr["DISPATCH FROM STATE"] = eBill.actualFromStateCode.ToString().GetStateNameWithCode();
                            dr["TO PARTY NAME"] = eBill.toTrdName;
                            dr["TO GSTIN"] = eBill.toGstin;
                            dr["TO ADDRESS1"] = eBill.toAddr1;
                            dr["TO ADDRESS2"] = eBill.toAddr2;
                            dr["TO PLACE"] = eBill.toPlace;
                            dr["TO PINCODE"] = eBill.toPincode;
                            dr["TO STATE"] = eBill.toStateCode.ToString().GetStateNameWithCode();
                            dr["SHIP TO STATE"] = eBill.actualToStateCode.ToString().GetStateNameWithCode();
                            dr["PRODUCT NAME"] = item.productName;
                            dr["PRODUCT DESC."] = item.productDesc;
                            dr["HSN CODE"] = item.hsnCode;
                            dr["UNIT"] = item.qtyUnit;
                            dr["QTY"] = item.quantity;
                            dr["ASSEBALE VALUE"] = item.taxableAmount;
                            dr["CGST RATE"] = item.cgstRate;
                            dr["SGST RATE"] = item.sgstRate;
                            dr["IGST RATE"] = item.igstRate;
                            dr["CESS RATE"] = item.cessRate;
                            dr["CESS NON ADVOL VALUE"] = item.cessNonAdvol;
                            // Tax amounts come from the bill totals, not per item, so a bill with
                            // three items shows the same totals on all three rows.
                            dr["SGST AMOUNT"] = eBill.sgstValue;
                            dr["CGST AMOUNT"] = eBill.cgstValue;
                            dr["IGST AMOUNT"] = eBill.igstValue;
                            dr["CESS AMOUNT"] = eBill.cessValue;
                            dr["OTHER VALUE"] = eBill.OthValue;
                            dr["TOTAL CESS NON ADVOL VALUE"] = eBill.TotNonAdvolVal;
                            dr["TOTAL INVOICE VALUE"] = eBill.totInvValue;
                            // A transMode outside 0 to 4 throws here, and the whole import returns
                            // null.
                            dr["TRANSPORT MODE"] = transportMode[eBill.transMode];
                            dr["TRANSPORT DISTANCE"] = eBill.transDistance;
                            dr["TRANSPORTER NAME"] = eBill.transporterName;
                            dr["TRANSPORTER ID"] = eBill.transporterId;
                            dr["TRANSPORT DOCNO"] = eBill.transDocNo;
                            dr["TRANSPORT DOC DATE"] = eBill.transDocDate;
                            dr["VEHICLE NO"] = eBill.vehicleNo;
                            dr["VEHICLE TYPE"] = eBill.vehicleType;
                            dt.Rows.Add(dr);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Drops any rows built before the failure, so callers get either a complete table
                // or null.
                dt = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return dt;
        }

        /// <summary>
        /// EwayBill method to get all setting values
        /// </summary>
        /// <returns></returns>
        public ModelEWayBill_SYDERIO ExportEwayBillJsonModel()
        {
            try
            {
                DataTable dt = null;

                // Passes ReturnPeriod, so it must be set before this call; ExportMiracleData
                // passes an empty string instead.
                dbH = new DbHandler(_dbPath, ReturnPeriod);
                if (dbH.isConnected)
                {
                    dt = dbH.LoadMiracleDataEWAYBILL();
                    // Returns null for an empty result as well. With several bills in the table,
                    // only the last one is in the returned model.
                    return GenerateDataForJsonExport_SYDERIO(dt);
                }
                else
                {
                    GlobalClass.WriteLog(new Exception("VFPOLEDB Connection Problem!"), GlobalClass.LogType.Error);
                    return null;
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }

        /// <summary>
        /// Loads the same rows as ExportEwayBillJsonModel and returns one wrapped model per
        /// UNIQUEID. It returns null on connection failure or any exception, and an empty list when
        /// the table has no rows.
        /// </summary>
        public List<SYDERIO_EWayBills> ExportEwayBillJsonModelMultiple(bool Multiple = false)
        {
            try
            {
                DataTable dt = null;

                // Uses ReturnPeriod like the single-model export, so it must be set before this
                // call.
                dbH = new DbHandler(_dbPath, ReturnPeriod);
                if (dbH.isConnected)
                {
                    dt = dbH.LoadMiracleDataEWAYBILL();
                    // Exceptions from loading or building the list are caught below and turned
                    // into a null result.
                    return GenerateDataForJsonExport_SYDERIO_Multiple(dt);
                }
                else
                {
                    GlobalClass.WriteLog(new Exception("VFPOLEDB Connection Problem!"), GlobalClass.LogType.Error);
                    return null;
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }
        #endregion

        #region ExtensionMethods

        /// <summary>
        /// Column layout of the MIS Excel table built by GenerateDataForExcelExport. QTY,
        /// ASSEBALEVAL and the amount columns are decimal, so the string values written there are
        /// converted when assigned. TOGSTUIN and TOREGTYPE are defined but not filled by that
        /// method.
        /// </summary>
        private DataTable GetDataTableStructure()
        {
            return new DataTable("ewaybill")
            {
                Columns =
                {
                    {"SUPPLY_TYPE", typeof(string)},
                    {"SUBSUPPLY_TYPE", typeof(string)},
                    {"DOC_TYPE", typeof(string)},
                    {"DOCNO", typeof(string)},
                    {"DOCDATE", typeof(string)},
                    {"TRANSACTIONTYPE", typeof(string)},
                    {"FROMPARTYNAME", typeof(string)},
                    {"FROMGSTIN", typeof(string)},
                    {"FROMADD1", typeof(string)},
                    {"FROMADD2", typeof(string)},
                    {"FROMPLACE", typeof(string)},
                    {"FROMPINCODE", typeof(string)},
                    {"FROMSTATE", typeof(string)},
                    {"DISPATCHSTATE", typeof(string)},
                    {"TOPARTYNAME", typeof(string)},
                    {"TOGSTIN", typeof(string)},
                    {"TOADD1", typeof(string)},
                    {"TOADD2", typeof(string)},
                    {"TOPLACE", typeof(string)},
                    {"TOPINCODE", typeof(string)},
                    {"TOSTATE", typeof(string)},
                    {"SHIPTOSTATE", typeof(string)},

                    {"PRDNAME", typeof(string)},
                    {"PRDDESC", typeof(string)},
                    {"HSNCODE", typeof(string)},
                    {"UNIT", typeof(string)},
                    {"QTY", typeof(decimal)},
                    {"ASSEBALEVAL", typeof(decimal)},
                    {"TAXRATE", typeof(string)},
                    {"CGSTAMT", typeof(decimal)},
                    {"SGSTAMT", typeof(decimal)},
                    {"IGSTAMT", typeof(decimal)},
                    {"CESSAMT", typeof(decimal)},
                    {"CESSNONADVOLAMT", typeof(decimal)},
                    {"OTHERAMT", typeof(decimal)},
                    {"TOTALINVOICEVAL", typeof(decimal)},

                    {"TRANSMODE", typeof(string)},
                    {"TRANSDISTANCE", typeof(string)},
                    {"TRANSPORTERNAME", typeof(string)},
                    {"TRANSPORTERID", typeof(string)},
                    {"TRANSDOCNO", typeof(string)},
                    {"TRANSDOCDATE", typeof(string)},
                    {"VEHICLENO", typeof(string)},
                    {"VEHICLETYPE", typeof(string)},
                    {"SUPPLY TYPE DESC", typeof(string)}, // EWB (MIS) new Field
                    {"TOGSTUIN", typeof(string)},
                    {"TOREGTYPE", typeof(string)}
                }
            };
        }
        /// <summary>
        /// Column layout for showing imported JSON. The rate columns are strings while amounts are
        /// decimal, and the names use spaces, unlike the underscore names of the Excel layout.
        /// </summary>
        private DataTable GetDataTableStructureForJson()
        {
            return new DataTable("ewaybillJson")
            {
                Columns =
                {
                    {"SUPPLY TYPE", typeof(string)},
                    {"SUB SUPPLY TYPE", typeof(string)},
                    {"DOC TYPE", typeof(string)},
                    {"DOC NO", typeof(string)},
                    {"DOC DATE", typeof(string)},
                    {"TRANSACTION TYPE", typeof(string)},
                    {"FROM PARTY NAME", typeof(string)},
                    {"FROM GSTIN", typeof(string)},
                    {"FROM ADDRESS1", typeof(string)},
                    {"FROM ADDRESS2", typeof(string)},
                    {"FROM PLACE", typeof(string)},
                    {"FROM PINCODE", typeof(string)},
                    {"FROM STATE", typeof(string)},
                    {"DISPATCH FROM STATE", typeof(string)},
                    {"TO PARTY NAME", typeof(string)},
                    {"TO GSTIN", typeof(string)},
                    {"TO ADDRESS1", typeof(string)},
                    {"TO ADDRESS2", typeof(string)},
                    {"TO PLACE", typeof(string)},
                    {"TO PINCODE", typeof(string)},
                    {"TO STATE", typeof(string)},
                    {"SHIP TO STATE", typeof(string)},
                    {"PRODUCT NAME", typeof(string)},
                    {"PRODUCT DESC.", typeof(string)},
                    {"HSN CODE", typeof(string)},
                    {"UNIT", typeof(string)},
                    {"QTY", typeof(decimal)},
                    {"ASSEBALE VALUE", typeof(decimal)},
                    {"CGST RATE", typeof(string)},
                    {"SGST RATE", typeof(string)},
                    {"IGST RATE", typeof(string)},
                    {"CESS RATE", typeof(string)},
                    {"CGST AMOUNT", typeof(decimal)},
                    {"SGST AMOUNT", typeof(decimal)},
                    {"IGST AMOUNT", typeof(decimal)},
                    {"CESS AMOUNT", typeof(decimal)},
                    {"CESS NON ADVOL VALUE", typeof(decimal)},
                    {"OTHER VALUE", typeof(decimal)},
                    {"TOTAL CESS NON ADVOL VALUE", typeof(decimal)},
                    {"TOTAL INVOICE VALUE", typeof(decimal)},
                    {"TRANSPORT MODE", typeof(string)},
                    {"TRANSPORT DISTANCE", typeof(string)},
                    {"TRANSPORTER NAME", typeof(string)},
                    {"TRANSPORTER ID", typeof(string)},
                    {"TRANSPORT DOCNO", typeof(string)},
                    {"TRANSPORT DOC DATE", typeof(string)},
                    {"VEHICLE NO", typeof(string)},
                    {"VEHICLE TYPE", typeof(string)},
                    {"SUPPLY TYPE DESC", typeof(string)}
                }
            };
        }
        /// <summary>
        /// Rewrites four state names to the spelling these exports use, such as "OUTSIDE INDIA" to
        /// "OTHER COUNTRIES". The match is exact and case-sensitive, so "Odisha" is returned
        /// unchanged. A null or empty name is returned as it came.
        /// </summary>
        private string StateNameMapping(string stateName)
        {
            if (!string.IsNullOrEmpty(stateName))
            {
                switch (stateName)
                {
                    case ("ANDAMAN AND NICOBAR ISLANDS"):
                        return "ANDAMAN AND NICOBAR";
                    case ("OUTSIDE INDIA"):
                        return "OTHER COUNTRIES";
                    case ("ODISHA"):
                        return "ORISSA";
                    case ("JARKHAND"):
                        return "JHARKHAND";
                    default:
                        return stateName;
                }
            }
            else
            {
                return stateName;
            }
        }

        /// <summary>
        /// "0" and "1" both give "Regular"; any other code, including an empty string, gives an
        /// empty label. GenerateDataFromJSON calls this with the int code converted to text.
        /// </summary>
        private string GetTransactionTypeFromCode(string code)
        {
            switch (code)
            {
                case ("0"):
                case ("1"):
                    return "Regular";
                case ("2"):
                    return "Bill To-Ship To";
                case ("3"):
                    return "Bill From-Dispatch From";
                case ("4"):
                    return "Combination of 2 and 3";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Remove Special Chars
        /// </summary>
        /// <param name="mData"></param>
        /// <returns></returns>
        private static string RemoveSpecialChars(string mData)
        {
            // Keeps whitespace, letters, digits and the marks / , @ # & -, and drops everything
            // else. For example, "Shop No. 5 (East)" becomes "Shop No 5 East".
            mData = Regex.Replace(mData, @"[^\sA-Za-z0-9/,@#&\-]", "");
            return mData.Replace("%", "").Replace("$", "");
        }

        /// <summary>
        /// Remove Non Alpha Chars
        /// </summary>
        /// <param name="mData"></param>
        /// <returns></returns>
        private static string RemoveNonAlphaChars(string mData)
        {
            // Keeps only whitespace, letters and hyphens, so digits are removed as well. For
            // example, "ABC Traders (P) Ltd. 2" becomes "ABC Traders P Ltd ".
            mData = Regex.Replace(mData, @"[^\sA-Za-z-]", "");
            return mData.Replace("%", "").Replace("$", "");
        }

        private static string RemoveAllSpecialChars(string mData)
        {
            // Used for document numbers. Whitespace, letters, digits, hyphens and slashes remain,
            // and other marks such as dots, underscores and colons are removed.
            mData = Regex.Replace(mData, @"[^\sA-Za-z0-9-/]", "");
            return mData.Replace("%", "").Replace("$", "");
        }
        /// <summary>
        /// Remove Non Number
        /// </summary>
        /// <param name="mData"></param>
        /// <returns></returns>
        private static string RemoveNonNumeric(string mData)
        {
            // Used only by the two pin formatters; for example, "400 001" becomes "400001".
            return Regex.Replace(mData, "[^0-9]", "");
        }
        /// <summary>
        /// Remove all except letters and digits
        /// </summary>
        /// <param name="mData"></param>
        /// <returns></returns>
        private static string RemoveAllExceptLettersAndDigits(string mData)
        {
            // Removes whitespace too, unlike the other cleaners, so vehicle numbers come out as
            // one unbroken run of letters and digits.
            return Regex.Replace(mData, "[^A-Za-z0-9]", "");
        }
        /// <summary>
        /// Format Pin code
        /// </summary>
        /// <param name="pinCode"></param>
        /// <returns></returns>
        private static string FormatPinCode(string pinCode)
        {
            // "0" is treated as no pin and gives an empty string. Because the result differs from
            // "0", the callers' equality test reports "0" as an invalid pin.
            if (pinCode == "0")
            {
                return "";
            }
            // Only digits remain, so "PIN-400001" becomes "400001".
            pinCode = RemoveNonNumeric(pinCode);
            // Keeps the first six digits; for example, "4000012" becomes "400001".
            if (pinCode.Length > 6)
            {
                pinCode = pinCode.Substring(0, 6);
            }
            return pinCode;
        }
        /// <summary>
        /// Format Pin code
        /// </summary>
        /// <param name="pinCode"></param>
        /// <returns></returns>
        private static int FormatPinCodeNumeric(string pinCode)
        {
            // "0", null and empty all give 0.
            if (pinCode == "0" || string.IsNullOrEmpty(pinCode))
            {
                return 0;
            }
            else
            {
                // If no digits remain, for example from "N/A", the empty string makes
                // Convert.ToInt32 throw FormatException.
                pinCode = RemoveNonNumeric(pinCode);
                if (pinCode.Length > 6)
                {
                    pinCode = pinCode.Substring(0, 6);
                }
                // At most six digits remain, so the value always fits in an int; for example,
                // "400001" gives 400001.
                return Convert.ToInt32(pinCode);
            }
        }
        #endregion
    }
}
