/*
 * Exports GSTR4 or GSTR4A return data from a database to an Excel template or a JSON file, and
 * loads a JSON file back into tables for on-screen display. ExportMiracleData opens a DbHandler
 * and loads one DataSet of section tables. For Excel it makes sure a template is present, then
 * passes the data to GSTR4ExportManager. For JSON it reshapes the tables with
 * ProcessMiracleDataForJson and builds an MGSTR4 model in JsonExport. Per-section helpers (G4B2b,
 * G4B2bur, G4Imps, G4Cdnr, G4Cdnur, G4Txos) convert each table, and the handler routes by table
 * name. GSTIN, FinancialYear and MonthName must be set before exporting because they feed the
 * output.
 */
using BelneBex.Class;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace BelneBex.GSTR4
{
    public class GSTR4Handler
    {
        /// <summary>
        /// Replaced with a new DbHandler on every ExportMiracleData call, and its connection is
        /// closed in that call's finally block. It stays referenced afterwards but is not reopened.
        /// </summary>
        public DbHandler dbH;
        /// <summary>
        /// Copied into the MGSTR4 model and passed to both Excel export paths.
        /// </summary>
        public string GSTIN { get; set; }
        /// <summary>
        /// JsonExport splits this on '-' and expects at least two parts, such as "2017-18". A value
        /// without a dash throws there.
        /// </summary>
        public string FinancialYear { get; set; }
        /// <summary>
        /// JsonExport maps one of four quarter labels to a return-period month, and it is passed to
        /// the GSTR4 Excel export. It is not used for GSTR4A.
        /// </summary>
        public string MonthName { get; set; }
        /// <summary>
        /// Passed as the first argument to DbHandler when an export starts.
        /// </summary>
        private string _dbPath = "";
        /// <summary>
        /// Starts as "GSTR4.zip". A GSTR4A export overwrites it with "GSTR4A.zip" and nothing sets
        /// it back, so later calls on the same instance keep the GSTR4A name.
        /// </summary>
        public string TemplateFilePath { get; set; }

        /// <summary>
        /// Only stores the path. No connection is opened until ExportMiracleData runs.
        /// </summary>
        public GSTR4Handler(string dbPath)
        {
            _dbPath = dbPath;
            TemplateFilePath = "GSTR4.zip";
        }

        /// <summary>
        /// exportType 0 writes Excel and 1 writes JSON. Any other value falls through to the final
        /// return false. Errors are logged rather than thrown, so false covers every failure: no
        /// connection, missing template, an exception or an unknown export type.
        /// </summary>
        public bool ExportMiracleData(string expPath, int exportType, bool isGSTR4A = false)
        {
            try
            {
                if (isGSTR4A)
                {
                    TemplateFilePath = "GSTR4A.zip";
                }
                GlobalClass.ddl.ChangeProgress("Generating data...");
                DataSet ds = null;
                DataSet dsAll = null;
                // Every export uses the All section, so each filter in the Process methods passes
                // and only table presence decides what is included.
                GSTR4Section section = GSTR4Section.All;
                dbH = new DbHandler(_dbPath, "");
                // The DataSet is loaded only after the connection check succeeds. The finally
                // block still closes conManager on the failure path, provided it exists.
                if (dbH.isConnected == true)
                {
                    if (isGSTR4A)
                    {
                        ds = dbH.LoadMiracleDataGSTR4A(section);
                    }
                    else
                    {
                        ds = dbH.LoadMiracleDataGSTR4(section);
                    }

                }
                else
                {
                    GlobalClass.WriteLog(new Exception("VFPOLEDB Connection Problem!"), GlobalClass.LogType.Error);
                    return false;
                }

                // The progress text shown through GlobalClass.ddl was set above. From this point
                // on, messages only go to the log.
                GlobalClass.WriteLog("Exporting data...", GlobalClass.LogType.Info);

                GSTR4ExportManager exMan = new GSTR4ExportManager();
                switch (exportType)
                {

                    case 0: //excel file
                        DownloadHandler dh = new DownloadHandler();
                        // The template name and template kind both follow isGSTR4A. If
                        // CheckAndDownload reports failure, nothing is exported.
                        if (dh.CheckAndDownload(TemplateFilePath, isGSTR4A ? Templates.GSTR4A : Templates.GSTR4))
                        {
                            if (isGSTR4A)
                            {
                                // GSTR4A data goes straight to the exporter without passing
                                // through ProcessMiracleData, and no MonthName is passed.
                                return exMan.Excel_Export4A(GSTIN, FinancialYear, ds, expPath);
                            }
                            else
                            {
                                // Only the GSTR4 Excel path reshapes the loaded tables first. This
                                // is also where b2brev rows get merged into b2b.
                                dsAll = ProcessMiracleData(section, ds);
                                return exMan.Excel_Export(GSTIN, FinancialYear, MonthName, dsAll, expPath);
                            }
                        }
                        else
                        {
                            return false;
                        }

                    case 1: //json file
                        // JsonExport needs tables named by section ("b2b", "b2bur" and so on), so
                        // the JSON path always reshapes first.
                        dsAll = ProcessMiracleDataForJson(section, ds);
                        return JsonExport(dsAll, expPath);
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);

            }
            finally
            {
                // Runs on every exit, including the early returns inside the switch, so the
                // connection is released whichever path returned.
                if (dbH != null && dbH.conManager != null)
                {
                    dbH.conManager.Close();
                }
            }
            return false;
        }
      
        /// <summary>
        /// Builds a new DataSet of converted section tables and leaves dsAll unchanged. A table is
        /// added only when its source table exists in dsAll and the helper returns at least one
        /// row, so empty sections are absent rather than empty. The caller picks one section or
        /// All. Tables are added in the order b2b, b2brev, b2bur, imps, cdnr, cdnur, txos. A
        /// DataSet rejects a second table with the same name, so each helper's output must be
        /// uniquely named.
        /// </summary>
        public DataSet ProcessMiracleData(GSTR4Section section, DataSet dsAll)
        {
            DataSet dsFinal = new DataSet();
            //b2b
            if (section == GSTR4Section.Section_b2b || section == GSTR4Section.All)
            {
                if (dsAll.Tables.Contains("b2b"))
                {

                    G4B2b gb2b = new G4B2b();
                    DataTable dtResult = gb2b.GetExcelData(dsAll.Tables["b2b"]);
                    if (dtResult != null && dtResult.Rows.Count > 0)
                    {
                        dsFinal.Tables.Add(dtResult);
                    }
                }
            }
            //b2brev
            if (section == GSTR4Section.b2brev || section == GSTR4Section.All)
            {
                if (dsAll.Tables.Contains("b2brev"))
                {
                    G4B2brev b2brev= new G4B2brev();
                    DataTable dtResult = b2brev.GetExcelData(dsAll.Tables["b2brev"]);
                    // Collects the reverse-charge invoice numbers with blanks removed. An empty or
                    // null number can therefore never match a b2b row, even one whose
                    // Invoice_Number is DBNull (which Convert.ToString turns into "").
                    List<string> invListr = dtResult.AsEnumerable().Select(s => s.Field<string>("Invoice_Number")).ToList();
                    invListr.RemoveAll(s => string.IsNullOrEmpty(s));

                    if (dtResult != null && dtResult.Rows.Count > 0)
                    {
                        // When b2b rows exist, b2brev rows are not added themselves. They only
                        // mark matching b2b invoices. For example, if b2b holds A1 and A2 and
                        // b2brev holds A2, then A2 gets Reverse_Charge "Y" and A1 is unchanged.
                        // Matching is an exact, case-sensitive string comparison.
                        if (dsFinal.Tables.Contains("b2b"))
                        {
                            for (int i = 0; i < dsFinal.Tables["b2b"].Rows.Count; i++)
                            {
                                string invNo = Convert.ToString(dsFinal.Tables["b2b"].Rows[i]["Invoice_Number"]);
                                if (invListr.Contains(invNo))
                                {
                                    dsFinal.Tables["b2b"].Rows[i]["Reverse_Charge"] = "Y";
                                }
                            }
                        }
                        else
                        {
                            // With no b2b table yet, the reverse-charge rows stand in as the b2b
                            // table, so later b2b lookups by name find them.
                            dtResult.TableName = "b2b";
                            dsFinal.Tables.Add(dtResult);
                        }

                    }
                    
                }
            }
            //b2bur
            if (section == GSTR4Section.b2bur || section == GSTR4Section.All)
            {
                if (dsAll.Tables.Contains("b2bur"))
                {
                    G4B2bur gb2bur = new G4B2bur();
                    DataTable dtResult = gb2bur.GetExcelData(dsAll.Tables["b2bur"]);
                    if (dtResult != null && dtResult.Rows.Count > 0)
                    {
                        dsFinal.Tables.Add(dtResult);
                    }
                }
            }
            //imps
            if (section ==GSTR4Section.imps || section == GSTR4Section.All)
            {
                if (dsAll.Tables.Contains("imps"))
                {
                    G4Imps gimps = new G4Imps();
                    DataTable dtResult = gimps.GetExcelData(dsAll.Tables["imps"]);
                    if (dtResult != null && dtResult.Rows.Count > 0)
                    {
                        dsFinal.Tables.Add(dtResult);
                    }
                }
            }
            //cdnr
            if (section == GSTR4Section.cdnr || section == GSTR4Section.All)
            {
                if (dsAll.Tables.Contains("cdnr"))
                {
                    G4Cdnr gcdnr = new G4Cdnr();
                    DataTable dtResult = gcdnr.GetExcelData(dsAll.Tables["cdnr"]);
                    if (dtResult != null && dtResult.Rows.Count > 0)
                    {
                        dsFinal.Tables.Add(dtResult);
                    }

                }
            }
            //cdnur
            if (section == GSTR4Section.cdnur || section == GSTR4Section.All)
            {
                if (dsAll.Tables.Contains("cdnur"))
                {
                    G4Cdnur gcdnur = new G4Cdnur();

                    DataTable dtResult = gcdnur.GetExcelData(dsAll.Tables["cdnur"]);
                    if (dtResult != null && dtResult.Rows.Count > 0)
                    {
                        dsFinal.Tables.Add(dtResult);
                    }


                }
            }


             //txos
            if (section ==GSTR4Section.txos || section == GSTR4Section.All)
            {
                if (dsAll.Tables.Contains("txos"))
                {
                    G4Txos gtxos = new G4Txos();
                    DataTable dtResult = gtxos.GetExcelData(dsAll.Tables["txos"]);
                    if (dtResult != null && dtResult.Rows.Count > 0)
                    {
                        dsFinal.Tables.Add(dtResult);
                    }
                }
            }
            return dsFinal;
        }

        /// <summary>
        /// Follows the same section order and filters as ProcessMiracleData. Most sections are
        /// filled into a fresh copy of the shared JSON column layout through GetJsonData, and only
        /// non-empty results are kept. b2brev gets the same merge into b2b. txos goes through
        /// GetExcelData here as in the Excel path. JsonExport later finds each table by section
        /// name, so the names the helpers return decide which sections reach the JSON.
        /// </summary>
        public DataSet ProcessMiracleDataForJson(GSTR4Section section, DataSet dsAll)
        {
            DataSet dsFinal = new DataSet();
            //b2b
            if (section == GSTR4Section.Section_b2b || section == GSTR4Section.All)
            {
                if (dsAll.Tables.Contains("b2b"))
                {

                    G4B2b gb2b = new G4B2b();
                    // A new structure is made for each section so rows from different sections
                    // never share one table. A single shared instance also could not be added to
                    // the DataSet twice.
                    DataTable dtTemp = GetJsonDataTableStructure();
                    dtTemp = gb2b.GetJsonData(dsAll.Tables["b2b"], dtTemp);
                    if (dtTemp != null && dtTemp.Rows.Count > 0)
                    {
                        dsFinal.Tables.Add(dtTemp);
                    }
                }
            }
            //b2brev
            if (section == GSTR4Section.b2brev || section == GSTR4Section.All)
            {
                if (dsAll.Tables.Contains("b2brev"))
                {
                    G4B2brev b2brev= new G4B2brev();
                    DataTable dtResult = b2brev.GetJsonData(dsAll.Tables["b2brev"]);
                    // Same reverse-charge merge as the Excel path: matching b2b invoices are
                    // flagged "Y", or the b2brev result becomes the b2b table when there is none.
                    List<string> invListr = dtResult.AsEnumerable().Select(s => s.Field<string>("Invoice_Number")).ToList();
                    invListr.RemoveAll(s => string.IsNullOrEmpty(s));

                    if (dtResult != null && dtResult.Rows.Count > 0)
                    {
                        if (dsFinal.Tables.Contains("b2b"))
                        {
                            for (int i = 0; i < dsFinal.Tables["b2b"].Rows.Count; i++)
                            {
                                string invNo = Convert.ToString(dsFinal.Tables["b2b"].Rows[i]["Invoice_Number"]);
                                if (invListr.Contains(invNo))
                                {
                                    dsFinal.Tables["b2b"].Rows[i]["Reverse_Charge"] = "Y";
                                }
                            }
                        }
                        else
                        {
                            dtResult.TableName = "b2b";
                            dsFinal.Tables.Add(dtResult);
                        }

                    }
                }
            }
           
            //b2bur
            if (section == GSTR4Section.b2bur || section == GSTR4Section.All)
            {
                if (dsAll.Tables.Contains("b2bur"))
                {
                    G4B2bur gb2bur= new G4B2bur();
                    DataTable dtTemp = GetJsonDataTableStructure();
                    dtTemp = gb2bur.GetJsonData(dsAll.Tables["b2bur"],dtTemp);
                    if (dtTemp != null && dtTemp.Rows.Count > 0)
                    {
                        dsFinal.Tables.Add(dtTemp);
                    }
                }
            }
            //imps
            if (section ==GSTR4Section.imps || section == GSTR4Section.All)
            {
                if (dsAll.Tables.Contains("imps"))
                {
                    G4Imps gimps = new G4Imps();
                    DataTable dtTemp = GetJsonDataTableStructure();
                    dtTemp = gimps.GetJsonData(dsAll.Tables["imps"], dtTemp);
                    if (dtTemp != null && dtTemp.Rows.Count > 0)
                    {
                        dsFinal.Tables.Add(dtTemp);
                    }
                }
            }
            //cdnr
            if (section == GSTR4Section.cdnr || section == GSTR4Section.All)
            {
                if (dsAll.Tables.Contains("cdnr"))
                {
                    G4Cdnr gcdnr= new G4Cdnr();
                    DataTable dtTemp = GetJsonDataTableStructure();
                    dtTemp = gcdnr.GetJsonData(dsAll.Tables["cdnr"], dtTemp);
                    if (dtTemp != null && dtTemp.Rows.Count > 0)
                    {
                        dsFinal.Tables.Add(dtTemp);
                    }
                }
            }
            //cdnur
            if (section == GSTR4Section.cdnur || section == GSTR4Section.All)
            {
                if (dsAll.Tables.Contains("cdnur"))
                {
                    G4Cdnur gcdnur= new G4Cdnur();
                    DataTable dtTemp = GetJsonDataTableStructure();
                    dtTemp = gcdnur.GetJsonData(dsAll.Tables["cdnur"],dtTemp);
                    if (dtTemp != null && dtTemp.Rows.Count > 0)
                    {
                        dsFinal.Tables.Add(dtTemp);
                    }
                }
            }
             //txos
            if (section ==GSTR4Section.txos || section == GSTR4Section.All)
            {
                if (dsAll.Tables.Contains("txos"))
                {
                    G4Txos gtxos = new G4Txos();
                    DataTable dtResult = gtxos.GetExcelData(dsAll.Tables["txos"]);
                    if (dtResult != null && dtResult.Rows.Count > 0)
                    {
                        dsFinal.Tables.Add(dtResult);
                    }
                }
            }
            return dsFinal;
        }

        /// <summary>
        /// Builds the MGSTR4 model and writes it through GSTR4ExportManager.Json_Export, which
        /// decides the returned result. The return period fp is worked out before the empty-data
        /// check, so a bad FinancialYear or a null MonthName throws even when there is nothing to
        /// export. When called from ExportMiracleData, that exception is caught and logged there.
        /// </summary>
        public bool JsonExport(DataSet ds, string destinationFilePath)
        {      
            MGSTR4 mgstr4 = new MGSTR4();
            mgstr4.gstin = this.GSTIN;
            String[] toks = this.FinancialYear.Split('-');
            // The short second year gets a century prefix: "2017-18" becomes tokens "2017" and
            // "2018".
            toks[1] = "20" + toks[1];
            string monthOfTax="";
            // Matching is case-insensitive and ignores surrounding spaces. Any other label leaves
            // monthOfTax empty.
            switch(MonthName.Trim().ToUpper())
            {
                case "JAN-MAR":
                    monthOfTax = "03";
                    break;
                case "APR-JUNE":
                    monthOfTax = "06";
                    break;
                case "JULY-SEP":
                    monthOfTax = "09";
                    break;
                case "OCT-DEC":
                    monthOfTax="12";
                    break;
            }
            // The January to March quarter belongs to the second calendar year of the financial
            // year and the others to the first. For "2017-18", "JAN-MAR" gives "032018" and
            // "APR-JUNE" gives "062017". An unrecognised label gives only the year, "2017".
            mgstr4.fp = monthOfTax + (monthOfTax == "03"? toks[1]:toks[0]);
            GlobalClass.WriteLog(string.Format("Json file generation process started."), GlobalClass.LogType.Info);
      
            if (ds == null || ds.Tables.Count == 0)
            {
                GlobalClass.WriteLog(string.Format("No data found for generating Json file."), GlobalClass.LogType.Info);
                return false;
            }
            // A section property is assigned only when its table exists and has rows. Otherwise
            // that part of the model keeps its default.
            if (ds.Tables.Contains("b2b") && ds.Tables["b2b"].Rows.Count > 0)
            {
                G4B2b b2b = new G4B2b();
                mgstr4.b2b= b2b.GetModel(ds.Tables["b2b"]);
            }
            if (ds.Tables.Contains("b2bur") && ds.Tables["b2bur"].Rows.Count > 0)
            {
                G4B2bur b2bur = new G4B2bur();
                mgstr4.b2bur= b2bur.GetModel(ds.Tables["b2bur"]);
            }
            if (ds.Tables.Contains("imps") && ds.Tables["imps"].Rows.Count > 0)
            {
                G4Imps gimps = new G4Imps();
                mgstr4.imp_s= gimps.GetModel(ds.Tables["imps"]);
            }
            if (ds.Tables.Contains("cdnr") && ds.Tables["cdnr"].Rows.Count > 0)
            {
                G4Cdnr gcdnr = new G4Cdnr();
                mgstr4.cdnr=gcdnr.GetModel(ds.Tables["cdnr"]);
            }
            if (ds.Tables.Contains("cdnur") && ds.Tables["cdnur"].Rows.Count > 0)
            {
                G4Cdnur gcdnur = new G4Cdnur();
                mgstr4.cdnur= gcdnur.GetModel(ds.Tables["cdnur"]);
            }
            if (ds.Tables.Contains("txos") && ds.Tables["txos"].Rows.Count > 0)
            {
                G4Txos gtxos = new G4Txos();
                mgstr4.txos= gtxos.GetModel(ds.Tables["txos"]);
            }
            GSTR4ExportManager exManager = new GSTR4ExportManager();
            return exManager.Json_Export(mgstr4, destinationFilePath);
        }

        /// <summary>
        /// Reads the file, deserialises it with Json.NET into MGSTR4, rebuilds display tables and
        /// shows them in a modal FrmGstr4 that receives this handler. Any failure is logged and
        /// swallowed, so the caller gets no signal. A file holding only the JSON literal null
        /// deserialises to null and fails inside GenerateDataFromModel, which ends up in the same
        /// catch.
        /// </summary>
        public void ShowJsonFileInForm(string fname)
        {
            try
            {

                GlobalClass.WriteLog(string.Format("Opening generated Json file:\"{0}\"", fname), GlobalClass.LogType.Info);
                // This empty DataSet is replaced by GenerateDataFromModel below before it is used.
                DataSet ds = new DataSet();
                string jsonString = File.ReadAllText(fname);
               
                MGSTR4 mgstr4 = (MGSTR4)JsonConvert.DeserializeObject(jsonString, typeof(MGSTR4));

                ds = GenerateDataFromModel(mgstr4);

                FrmGstr4 frmTest = new FrmGstr4(this,ds);
                // ShowDialog blocks until the form closes, so the second log line marks the form
                // being closed.
                frmTest.ShowDialog();
                GlobalClass.WriteLog(string.Format("Generated file opened:\"{0}\"", fname), GlobalClass.LogType.Info);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
        }

        /// <summary>
        /// This is the reverse of JsonExport. Each non-null section of the model is turned back
        /// into a table by its helper, and only tables with rows are added. The order is b2b,
        /// b2bur, cdnr, cdnur, imps, txos. A null model throws a NullReferenceException on the
        /// first check.
        /// </summary>
        public DataSet GenerateDataFromModel(MGSTR4 mgstr4)
        {
            DataSet ds= new DataSet();
            if (mgstr4.b2b != null)
            {
                G4B2b b2b= new G4B2b();
                DataTable dt= b2b.GetDataTableFromJson(mgstr4.b2b);
                if (dt != null && dt.Rows.Count > 0)
                {
                    ds.Tables.Add(dt);
                }
            }

            if(mgstr4.b2bur != null)
            {
                G4B2bur b2bur= new G4B2bur();
                DataTable dt = b2bur.GetDataTableFromJson(mgstr4.b2bur);
                if (dt != null && dt.Rows.Count > 0)
                {
                    ds.Tables.Add(dt);
                }
            }

            if (mgstr4.cdnr != null)
            {
                G4Cdnr gCdnr= new G4Cdnr();
                DataTable dt = gCdnr.GetDataTableFromJson(mgstr4.cdnr);
                if (dt != null && dt.Rows.Count > 0)
                {
                    ds.Tables.Add(dt);
                }
            }

            if (mgstr4.cdnur != null)
            {
                G4Cdnur gCdnur= new G4Cdnur();
                DataTable dt = gCdnur.GetDataTableFromJson(mgstr4.cdnur);
                if (dt != null && dt.Rows.Count > 0)
                {
                    ds.Tables.Add(dt);
                }
            }

            if (mgstr4.imp_s != null)
            {
                G4Imps gImps= new G4Imps();
                DataTable dt = gImps.GetDataTableFromJson(mgstr4.imp_s);
                if (dt != null && dt.Rows.Count > 0)
                {
                    ds.Tables.Add(dt);
                }
            }

            if (mgstr4.txos != null)
            {
                G4Txos gTxos= new G4Txos();
                DataTable dt = gTxos.GetDataTableFromJson(mgstr4.txos);
                if (dt != null && dt.Rows.Count > 0)
                {
                    ds.Tables.Add(dt);
                }
            }
            return ds;
        }
        /// <summary>
        /// Returns a new empty table named "JsonDT" that holds the union of columns used by the
        /// section helpers' GetJsonData. Most sections fill only part of the columns. Amount
        /// columns are decimal and document counts are Int64, so values written into them must
        /// convert to those types. Column names are matched exactly, including the one written with
        /// spaces, "Reason For Issue Document".
        /// </summary>
        private DataTable GetJsonDataTableStructure()
        {

            DataTable dt = new DataTable()
            {
                TableName = "JsonDT",
                Columns =
                            {
                            {"GSTIN_of_Recipient",typeof(string)},
                            {"Inward_Supply_Type",typeof(string)},
                            {"GSTIN_of_Supplier",typeof(string)},
                            {"Invoice_Number",typeof(string)},
                            { "Invoice_Date", typeof(string) },
                            {"Invoice_Value",typeof(decimal)},
                            {"Place_Of_Supply",typeof(string)},
                            {"Reverse_Charge",typeof(string)},
                            {"Invoice_Type",typeof(string)},
                            {"ECommerceGSTN",typeof(string)},
                            {"Taxable_Value",typeof(decimal)},
                            {"Cess_Amount",typeof(decimal)},
                            {"IGST_Amount",typeof(decimal)},
                            {"CGST_Amount",typeof(decimal)},
                            {"SGST_Amount",typeof(decimal)},
                            {"Inter_Intra_Flag",typeof(string)},
                            {"Rate",typeof(decimal)},
                            {"SGST_Rate",typeof(decimal)},
                            {"CGST_Rate",typeof(decimal)},
                            {"B2cs_Type",typeof(string)},
                            {"Export_Type",typeof(string)},
                            {"Port_Code",typeof(string)},
                            {"Shipping_Bill_Number",typeof(string)},
                            {"Shipping_Bill_Date",typeof(string)},
                            {"HSN",typeof(string)},
                            {"HSNDescription",typeof(string)},
                            {"UQC",typeof(string)},
                            {"Total_Quantity",typeof(decimal)},
                            {"Total_Value",typeof(decimal)},
                            {"Note_Refund_Voucher_No",typeof(string)},
                            {"Note_Refund_Voucher_Date",typeof(string)},
                            {"Note_Refund_Voucher_Value",typeof(decimal)},
                            {"Document_Type",typeof(string)},
                            {"Reason For Issue Document", typeof(string) },
                            {"PreGST", typeof(string) },
                            {"UR_Type",typeof(string)},
                            {"Gross_Advanced_Received",typeof(decimal)},
                            {"Description",typeof(string)},
                            {"Nil_Value",typeof(decimal)},
                            {"Exempted_Value",typeof(decimal)},
                            {"NonGST_Value",typeof(decimal)},
                            {"Nature_of_Doc",typeof(string)},
                            {"Sr_no_From",typeof(string)},
                            {"Sr_no_To",typeof(string)},
                            {"Total_Number",typeof(Int64)},
                            {"Cancelled",typeof(Int64)},
                            { "Receiver_Name", typeof(string) },
                            { "Original_Invoice_Number", typeof(string) },
                            { "Original_Invoice_Date", typeof(string) },
                            { "Revised_Invoice_Number", typeof(string) },
                            { "Revised_Invoice_Date", typeof(string) },
                            { "Original_Place_Of_Supply", typeof(string) },
                            { "Revised_Place_Of_Supply", typeof(string) },
                            { "Financial_Year", typeof(string) },
                            { "Original_Month", typeof(string) },
                            { "Original_Note_Refund_Voucher_No", typeof(string) },
                            { "Original_Note_Refund_Voucher_Date", typeof(string) },
                            { "Revised_Note_Refund_Voucher_No", typeof(string) },
                            { "Revised_Note_Refund_Voucher_Date", typeof(string) },
                            { "Supply_Type", typeof(string) }
                            }

            };
            return dt;

        }



    }
}
