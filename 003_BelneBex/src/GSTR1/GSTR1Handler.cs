using BelneBex.Class;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace BelneBex.GSTR1
{
    /// <summary>
    /// GSTR-1 and IFF export on the pattern of GSTR2Handler: the section tables the host prepares
    /// (G1B2B, G1CDNR, ...) go through the section classes to the Excel workbook, the JSON (MGSTR1)
    /// or one CSV file per section. The sections' missing-field messages go to MR.errorValidation.
    /// </summary>
    public class GSTR1Handler
    {
        public DbHandler dbH;
        public string GSTIN { get; set; }
        /// <summary>Return period "MMyyyy".</summary>
        public string ReturnPeriod { get; set; }
        public string GrossTurnover { get; set; }
        public string Current_GrossTurnover { get; set; }
        /// <summary>True reads the section tables in the B2b002... layout (the ...New methods).</summary>
        public bool IsNewMethod { get; set; }
        /// <summary>True creates the Excel workbook; false fills the downloaded GSTR1 template.</summary>
        public bool CreateExcelTemplate { get; set; }
        /// <summary>The invoice furnishing facility: b2b, b2ba, cdnr and cdnra only.</summary>
        public bool IsIFF { get; set; }
        private string _dbPath = "";

        /// <summary>The sections in the order of the return; the names are MR's section names.</summary>
        public static readonly string[] SectionNames = { "b2b", "b2ba", "b2cl", "b2cla", "b2cs", "b2csa", "cdnr", "cdnra", "cdnur", "cdnura",
            "exp", "expa", "at", "atadj", "exemp", "hsn", "docs", "eco" };
        static readonly string[] IffSections = { "b2b", "b2ba", "cdnr", "cdnra" };

        public GSTR1Handler(string dbPath)
        {
            _dbPath = dbPath;
        }

        private class Section
        {
            public string Name;
            public Func<DataTable, DataTable> Excel;
            public Func<DataTable, DataTable, DataTable> Json;
            public Action<MGSTR1, DataTable> Model;
            public Func<MGSTR1, DataTable> FromModel;
            public Func<string> Errors;
        }

        private List<Section> GetSections()
        {
            bool n = IsNewMethod;
            var b2b = new G1B2B(); var b2ba = new G1B2BA(); var b2cl = new G1B2cl(); var b2cla = new G1B2CLA(); var b2cs = new G1B2CS(); var b2csa = new G1B2CSA();
            var cdnr = new G1CDNR(); var cdnra = new G1CDNRA(); var cdnur = new G1CDNUR(); var cdnura = new G1CDNURA(); var exp = new G1Export(); var expa = new G1ExportA();
            var at = new G1AT(); var atadj = new G1ATADJ(); var exemp = new G1Exempted(); var docs = new G1Docs(); var eco = new G1ECO();
            DateTime rp;
            var hsn = new G1Hsn(DateTime.TryParseExact(ReturnPeriod, "MMyyyy", null, System.Globalization.DateTimeStyles.None, out rp) && rp > new DateTime(2021, 4, 1));
            return new List<Section>
            {
                new Section { Name = "b2b", Excel = d => n ? b2b.GetExcelDataNew(d) : b2b.GetExcelData(d), Json = (s, d) => n ? b2b.GetJsonDataNew(s, d) : b2b.GetJsonData(s, d),
                    Model = (m, d) => m.b2b = b2b.GetModel(d, GSTIN), FromModel = m => m.b2b == null ? null : b2b.GetDataTableFromJson(m.b2b), Errors = () => b2b.errString },
                new Section { Name = "b2ba", Excel = b2ba.GetExcelDataNew, Json = b2ba.GetJsonDataNew,
                    Model = (m, d) => m.b2ba = b2ba.GetModel(d, GSTIN), FromModel = m => m.b2ba == null ? null : b2ba.GetDataTableFromJson(m.b2ba), Errors = () => b2ba.errString },
                new Section { Name = "b2cl", Excel = d => n ? b2cl.GetExcelDataNew(d) : b2cl.GetExcelData(d), Json = (s, d) => n ? b2cl.GetJsonDataNew(s, d) : b2cl.GetJsonData(s, d),
                    Model = (m, d) => m.b2cl = b2cl.GetModel(d), FromModel = m => m.b2cl == null ? null : b2cl.GetDataTableFromJson(m.b2cl), Errors = () => b2cl.errString },
                new Section { Name = "b2cla", Excel = b2cla.GetExcelDataNew, Json = b2cla.GetJsonDataNew,
                    Model = (m, d) => m.b2cla = b2cla.GetModel(d), FromModel = m => m.b2cla == null ? null : b2cla.GetDataTableFromJson(m.b2cla), Errors = () => b2cla.errString },
                new Section { Name = "b2cs", Excel = b2cs.GetExcelDataNew, Json = b2cs.GetJsonDataNew,
                    Model = (m, d) => m.b2cs = b2cs.GetModel(d), FromModel = m => m.b2cs == null ? null : b2cs.GetDataTableFromJson(m.b2cs), Errors = () => b2cs.errString },
                new Section { Name = "b2csa", Excel = b2csa.GetExcelDataNew, Json = b2csa.GetJsonDataNew,
                    Model = (m, d) => m.b2csa = b2csa.GetModel(d, GSTIN), FromModel = m => m.b2csa == null ? null : b2csa.GetDataTableFromJson(m.b2csa), Errors = () => b2csa.errString },
                new Section { Name = "cdnr", Excel = d => n ? cdnr.GetExcelDataNew(d) : cdnr.GetExcelData(d), Json = (s, d) => n ? cdnr.GetJsonDataNew(s, d) : cdnr.GetJsonData(s, d),
                    Model = (m, d) => m.cdnr = cdnr.GetModel(d), FromModel = m => m.cdnr == null ? null : cdnr.GetDataTableFromJson(m.cdnr), Errors = () => cdnr.errString },
                new Section { Name = "cdnra", Excel = cdnra.GetExcelDataNew, Json = cdnra.GetJsonDataNew,
                    Model = (m, d) => m.cdnra = cdnra.GetModel(d), FromModel = m => m.cdnra == null ? null : cdnra.GetDataTableFromJson(m.cdnra), Errors = () => cdnra.errString },
                new Section { Name = "cdnur", Excel = d => n ? cdnur.GetExcelDataNew(d) : cdnur.GetExcelData(d), Json = (s, d) => n ? cdnur.GetJsonDataNew(s, d) : cdnur.GetJsonData(s, d),
                    Model = (m, d) => m.cdnur = cdnur.GetModel(d), FromModel = m => m.cdnur == null ? null : cdnur.GetDataTableFromJson(m.cdnur), Errors = () => cdnur.errString },
                new Section { Name = "cdnura", Excel = cdnura.GetExcelDataNew, Json = cdnura.GetJsonDataNew,
                    Model = (m, d) => m.cdnura = cdnura.GetModel(d), FromModel = m => m.cdnura == null ? null : cdnura.GetDataTableFromJson(m.cdnura), Errors = () => cdnura.errString },
                new Section { Name = "exp", Excel = d => n ? exp.GetExcelDataNew(d) : exp.GetExcelData(d), Json = (s, d) => n ? exp.GetJsonDataNew(s, d) : exp.GetJsonData(s, d),
                    Model = (m, d) => m.exp = exp.GetModel(d), FromModel = m => m.exp == null ? null : exp.GetDataTableFromJson(m.exp), Errors = () => exp.errString },
                new Section { Name = "expa", Excel = expa.GetExcelDataNew, Json = expa.GetJsonDataNew,
                    Model = (m, d) => m.expa = expa.GetModel(d), FromModel = m => m.expa == null ? null : expa.GetDataTableFromJson(m.expa), Errors = () => expa.errString },
                new Section { Name = "at", Excel = d => n ? at.GetExcelDataNew(d) : at.GetExcelData(d), Json = (s, d) => n ? at.GetJsonDataNew(s, d) : at.GetJsonData(s, d),
                    Model = (m, d) => m.at = at.GetModel(d), FromModel = m => m.at == null ? null : at.GetDataTableFromJson(m.at), Errors = () => at.errString },
                new Section { Name = "atadj", Excel = d => n ? atadj.GetExcelDataNew(d) : atadj.GetExcelData(d), Json = (s, d) => n ? atadj.GetJsonDataNew(s, d) : atadj.GetJsonData(s, d),
                    Model = (m, d) => m.txpd = atadj.GetModel(d), FromModel = m => m.txpd == null ? null : atadj.GetDataTableFromJson(m.txpd), Errors = () => atadj.errString },
                new Section { Name = "exemp", Excel = d => n ? exemp.GetExcelDataNew(d) : exemp.GetExcelData(d), Json = (s, d) => n ? exemp.GetJsonDataNew(s, d) : exemp.GetJsonData(s, d),
                    Model = (m, d) => m.nil = exemp.GetModel(d), FromModel = m => m.nil == null ? null : exemp.GetDataTableFromJson(m.nil), Errors = () => exemp.errString },
                new Section { Name = "hsn", Excel = d => n ? hsn.GetExcelDataNew(d) : hsn.GetExcelData(d), Json = (s, d) => n ? hsn.GetJsonDataNew(s, d) : hsn.GetJsonData(s, d),
                    Model = (m, d) => m.hsn = hsn.GetModel(d), FromModel = m => m.hsn == null ? null : hsn.GetDataTableFromJson(m.hsn), Errors = () => hsn.errString },
                new Section { Name = "docs", Excel = d => n ? docs.GetExcelDataNew(d) : docs.GetExcelData(d), Json = (s, d) => n ? docs.GetJsonDataNew(s, d) : docs.GetJsonData(s, d),
                    Model = (m, d) => m.doc_issue = docs.GetModel(d), FromModel = m => m.doc_issue == null ? null : docs.GetDataTableFromJson(m.doc_issue), Errors = () => docs.errString },
                new Section { Name = "eco", Excel = d => n ? eco.GetExcelDataNew(d) : eco.GetExcelData(d), Json = (s, d) => n ? eco.GetJsonDataNew(s, d) : eco.GetJsonData(s, d),
                    Model = (m, d) => m.supeco = eco.GetModel(d), FromModel = m => m.supeco == null ? null : eco.GetDataTableFromJson(m.supeco), Errors = () => eco.errString },
            };
        }

        /// <summary>The sections asked for: one by name, or all ("" or "all"); IFF has its four only.</summary>
        private List<Section> Selected(string sectionName)
        {
            string name = string.IsNullOrWhiteSpace(sectionName) || sectionName.Equals("all", StringComparison.OrdinalIgnoreCase) ? "" : sectionName.ToLower();
            if (name != "" && !SectionNames.Contains(name))
                throw new ArgumentException("Unknown GSTR1 section: " + sectionName);
            return GetSections().Where(s => (name == "" || s.Name == name) && (!IsIFF || IffSections.Contains(s.Name))).ToList();
        }

        /// <summary>
        /// expType 0 is Excel, 1 is JSON and 2 is CSV (one file per section beside expPath, named
        /// GSTR1_&lt;period&gt;_&lt;section&gt;.csv). Returns false when nothing was written.
        /// </summary>
        public bool ExportMiracleData(string sectionName, int expType, string expPath)
        {
            List<Section> sections = null;
            return DbHandler.Export(_dbPath, ReturnPeriod, dbH => dbH.LoadMiracleDataGSTR1((sections = Selected(sectionName)).Select(s => s.Name).ToArray()), dsAll =>
            {
                GSTR1ExportManager exportManager = new GSTR1ExportManager();
                bool result = false;
                switch (expType)
                {
                    case 0:
                        DataSet ds = ProcessMiracleData(sections, dsAll);
                        if (CreateExcelTemplate)
                            result = exportManager.Excel_Export(ds, expPath);
                        else if (new DownloadHandler().CheckAndDownload("GSTR1.zip", Templates.GSTR1))
                            result = exportManager.Excel_Export_Template(ds, "GSTR1.zip", expPath);
                        break;
                    case 1:
                        result = exportManager.Json_Export(GetJsonModel(sections, dsAll), expPath);
                        break;
                    case 2:
                        result = true;
                        foreach (DataTable dt in ProcessMiracleData(sections, dsAll).Tables)
                        {
                            string path = Path.Combine(Path.GetDirectoryName(expPath), "GSTR1_" + ReturnPeriod + "_" + dt.TableName + ".csv");
                            result &= exportManager.Csv_Export(dt, path);
                        }
                        break;
                }
                MR.errorValidation = sections.Select(s => s.Errors()).Where(e => !string.IsNullOrWhiteSpace(e)).ToArray();
                return result;
            });
        }

        /// <summary>The JSON model of the sections; null when the connection fails.</summary>
        public MGSTR1 ExportJsonModel(string sectionName)
        {
            try
            {
                List<Section> sections = Selected(sectionName);
                dbH = new DbHandler(_dbPath, ReturnPeriod);
                if (!dbH.isConnected)
                {
                    GlobalClass.WriteLog(new Exception("VFPOLEDB Connection Problem!"), GlobalClass.LogType.Error);
                    return null;
                }
                MGSTR1 mdl = GetJsonModel(sections, dbH.LoadMiracleDataGSTR1(sections.Select(s => s.Name).ToArray()));
                MR.errorValidation = sections.Select(s => s.Errors()).Where(e => !string.IsNullOrWhiteSpace(e)).ToArray();
                return mdl;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return null;
        }

        /// <summary>One Excel-shaped table per section that has rows, named after the section.</summary>
        private DataSet ProcessMiracleData(List<Section> sections, DataSet dsAll)
        {
            DataSet dsExport = new DataSet();
            foreach (Section s in sections.Where(s => dsAll.Tables.Contains(s.Name)))
            {
                DataTable dt = s.Excel(dsAll.Tables[s.Name]);
                if (dt != null && dt.Rows.Count > 0)
                {
                    dt.TableName = s.Name;
                    dsExport.Tables.Add(dt);
                }
            }
            return dsExport;
        }

        private MGSTR1 GetJsonModel(List<Section> sections, DataSet dsAll)
        {
            MGSTR1 mdl = new MGSTR1 { gstin = GSTIN, fp = ReturnPeriod };
            bool any = false;
            foreach (Section s in sections.Where(s => dsAll.Tables.Contains(s.Name)))
            {
                DataTable dt = s.Json(GetJsonDataTableStructure(), dsAll.Tables[s.Name]);
                if (dt != null && dt.Rows.Count > 0)
                {
                    s.Model(mdl, dt);
                    any = true;
                }
            }
            return any ? mdl : null;
        }

        /// <summary>Shows a GSTR-1 JSON file's sections in the grid viewer.</summary>
        public void ShowJsonFileInForm(string filePath)
        {
            try
            {
                MGSTR1 mdl = JsonConvert.DeserializeObject<MGSTR1>(File.ReadAllText(filePath));
                DataSet ds = new DataSet();
                foreach (Section s in GetSections())
                {
                    DataTable dt = s.FromModel(mdl);
                    if (dt != null)
                    {
                        dt.TableName = s.Name;
                        ds.Tables.Add(dt);
                    }
                }
                new FrmGstr1(this, ds).ShowDialog();
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
        }

        /// <summary>The columns the sections' JSON tables carry and their models read.</summary>
        private static DataTable GetJsonDataTableStructure()
        {
            string[] amounts = { "CGST_Amount", "CGST_Rate", "Cess_Amount", "Exempted_Value", "Gross_Advanced_Received", "IGST_Amount", "Invoice_Value",
                "Net_Value_of_Supplies", "Nil_Value", "NonGST_Value", "Note_Refund_Voucher_Value", "Note_Value", "Rate", "Rate_Of_Tax", "SGST_Amount", "SGST_Rate",
                "Taxable_Value", "Total_Quantity", "Total_Value", "Total_Number", "Cancelled", "Applicable_Percent_of_TaxRate" };
            string[] texts = { "B2cs_Type", "Description", "Document_Type", "ECommerceGSTN", "Ecomm_operator_name", "Export_Type", "Financial_Year", "GSTIN_of_Recipient",
                "Gstin_of_ecomm_operator", "HSN", "HSNDescription", "HSNUserDescription", "HSN_GCODE", "HSN_NM", "Inter_Intra_Flag", "Invoice_Date", "Invoice_Number",
                "Invoice_Type", "Nature_of_Doc", "Nature_of_supply", "Note_Date", "Note_Number", "Note_Refund_Voucher_Date", "Note_Refund_Voucher_No", "Note_Supply_Type",
                "Note_Type", "Original_Invoice_Date", "Original_Invoice_Number", "Original_Month", "Original_Note_Date", "Original_Note_Number", "Original_Place_Of_Supply",
                "Place_Of_Supply", "Port_Code", "PreGST", "Receiver_Name", "Reverse_Charge", "Revised_Invoice_Date", "Revised_Invoice_Number", "Revised_Note_Date",
                "Revised_Note_Number", "Revised_Place_Of_Supply", "Shipping_Bill_Date", "Shipping_Bill_Number", "Sr_no_From", "Sr_no_To", "Supply_Type", "Types_of_Good",
                "UQC", "UR_Type" };
            DataTable dt = new DataTable("JsonDT");
            foreach (string c in amounts) dt.Columns.Add(c, typeof(decimal));
            foreach (string c in texts) dt.Columns.Add(c, typeof(string));
            return dt;
        }
    }

    /// <summary>The sections of a GSTR-1 JSON file.</summary>
    public class FrmGstr1 : FrmJsonView
    {
        public FrmGstr1(GSTR1Handler g1, DataSet dsjson)
            : base("GST Return Offline : - Check Json Data for " + (g1.IsIFF ? "IFF" : "GSTR1"), dsjson)
        {
        }
    }

    public class frmG1ExpDlg : ExportDlg
    {
        private readonly System.Windows.Forms.CheckBox[] months = new System.Windows.Forms.CheckBox[0];

        /// <summary>
        /// For a quarterly return (isQuarter 1) the quarter's months starting at firstMonth (a
        /// number or a month name) are offered to tick as already furnished through IFF.
        /// </summary>
        public frmG1ExpDlg(string fp, string shortnm, bool createExcelTemplate, string financialYear, string exportFileName_Prefix, int isQuarter, string firstMonth, bool isIFF, string gstin, bool isReportStorage)
            : base(isIFF ? "IFF Export" : "GSTR1 Export", (isIFF ? "IFF_" : "GSTR1_") + fp, createExcelTemplate ? "" : "GSTR1.zip", ".xlsx", shortnm, financialYear, exportFileName_Prefix, isReportStorage, "Excel", "Csv")
        {
            int first;
            if (isQuarter == 1 && (int.TryParse(firstMonth, out first) || (first = Utilities.GetMonthNumber(firstMonth)) > 0))
            {
                months = Enumerable.Range(0, 3).Select(i => new System.Windows.Forms.CheckBox
                {
                    Text = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName((first + i - 1) % 12 + 1) + " (IFF)",
                    Tag = ((first + i - 1) % 12 + 1).ToString(),
                    AutoSize = true,
                    Location = new System.Drawing.Point(12 + 140 * i, 150)
                }).ToArray();
                Controls.AddRange(months);
                ClientSize = new System.Drawing.Size(ClientSize.Width, ClientSize.Height + 30);
            }
        }

        /// <summary>
        /// The ticked months, e.g. "4,5", whose rows the quarterly export leaves out
        /// (GlobalClass._Gstr1Month).
        /// </summary>
        public string GetMonth()
        {
            return string.Join(",", months.Where(m => m.Checked).Select(m => (string)m.Tag));
        }
    }
}
