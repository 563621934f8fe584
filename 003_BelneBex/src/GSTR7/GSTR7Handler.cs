using BelneBex.Class;
using BelneBex.GSTR7_Jul25;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace BelneBex.GSTR7
{
    /// <summary>
    /// Loads the TDS deductions (G7TDS) and their amendments (G7TDSA) of the month and writes them
    /// to the GSTR7 template ("3 TDS", "4 Amend") or to the GSTR-7 JSON.
    /// </summary>
    public class GSTR7Handler
    {
        public string GSTIN { get; set; }
        public string Financial_Year { get; set; }
        public string Tax_Period_Month { get; set; }
        /// <summary>Return period "MMyyyy".</summary>
        public string financialPeriod { get; set; }
        private string _dbPath = "";

        public GSTR7Handler(string dbPath)
        {
            _dbPath = dbPath;
        }

        /// <summary>
        /// expType 0 is Excel, 1 is JSON. An empty section means all sections.
        /// </summary>
        public bool ExportMiracleData(string sectionName, int expType, string expPath)
        {
            return DbHandler.Export(_dbPath, "", dbH => dbH.LoadMiracleDataGSTR7(), dsAll =>
            {
                GSTR7Section section = GSTR7Section.All;
                if (!string.IsNullOrEmpty(sectionName))
                    section = (GSTR7Section)Enum.Parse(typeof(GSTR7Section), sectionName, true);
                GSTR7ExportManager exportManager = new GSTR7ExportManager();
                switch (expType)
                {
                    case 0:
                        return exportManager.Excel_Export(ProcessMiracleData(section, dsAll), expPath, this);
                    case 1:
                        return exportManager.Json_Export(GetJsonModel(section, dsAll), expPath);
                }
                return false;
            });
        }

        /// <summary>
        /// The sheet tables: "3 TDS" (deductee GSTIN, name, invoice number, date, value, amount
        /// deducted, IGST, CGST, SGST) and "4 Amend" (original month, original GSTIN, original
        /// amount, GSTIN, amount deducted, IGST, CGST, SGST).
        /// </summary>
        public DataSet ProcessMiracleData(GSTR7Section section, DataSet dsAll)
        {
            DataSet ds = new DataSet();
            if ((section == GSTR7Section.TDS || section == GSTR7Section.All) && dsAll.Tables.Contains("TDS") && dsAll.Tables["TDS"].Rows.Count > 0)
            {
                DataTable dt = TdsStructure();
                foreach (DataRow dr in dsAll.Tables["TDS"].Rows)
                    dt.Rows.Add(dr["GSTIN_DED"].ConvertToString(), dr["DED_NAME"].ConvertToString(), dr["INUM"].ConvertToString(),
                        dr["IDT"].FormatDateString("dd-MM-yyyy"), dr["IVAL"].ConvertToDecimal(), dr["AMT_DED"].ConvertToDecimal(),
                        dr["IAMT"].ConvertToDecimal(), dr["CAMT"].ConvertToDecimal(), dr["SAMT"].ConvertToDecimal());
                ds.Tables.Add(dt);
            }
            if ((section == GSTR7Section.Amend || section == GSTR7Section.All) && dsAll.Tables.Contains("TDSA") && dsAll.Tables["TDSA"].Rows.Count > 0)
            {
                DataTable dt = TdsaStructure();
                foreach (DataRow dr in dsAll.Tables["TDSA"].Rows)
                    dt.Rows.Add(dr["OMONTH"].ConvertToString(), dr["OGSTIN_DED"].ConvertToString(), dr["OAMT_DED"].ConvertToDecimal(),
                        dr["GSTIN_DED"].ConvertToString(), dr["AMT_DED"].ConvertToDecimal(), dr["IAMT"].ConvertToDecimal(),
                        dr["CAMT"].ConvertToDecimal(), dr["SAMT"].ConvertToDecimal());
                ds.Tables.Add(dt);
            }
            return ds;
        }

        /// <summary>The JSON model; null when no section has rows.</summary>
        public MGSTR7 GetJsonModel(GSTR7Section section, DataSet dsAll)
        {
            DataSet ds = ProcessMiracleData(section, dsAll);
            if (ds.Tables.Count == 0)
                return null;
            MGSTR7 mdl = new MGSTR7 { gstin = GSTIN, fp = financialPeriod };
            if (ds.Tables.Contains("3 TDS"))
            {
                mdl.tds = ds.Tables["3 TDS"].AsEnumerable().GroupBy(r => r.Field<string>(0)).Select(g => new TDS
                {
                    gstin_ded = g.Key,
                    deductee_name = g.First().Field<string>(1),
                    inv = g.Select(r => new INV
                    {
                        inum = r.Field<string>(2),
                        idt = r.Field<string>(3),
                        ival = (double)r.Field<decimal>(4),
                        amt_ded = (double)r.Field<decimal>(5),
                        iamt = (double)r.Field<decimal>(6),
                        camt = (double)r.Field<decimal>(7),
                        samt = (double)r.Field<decimal>(8)
                    }).ToList()
                }).ToList();
            }
            if (ds.Tables.Contains("4 Amend"))
            {
                mdl.tdsa = ds.Tables["4 Amend"].AsEnumerable().Select(r => new TDSA
                {
                    omonth = r.Field<string>(0),
                    ogstin_ded = r.Field<string>(1),
                    oamt_ded = (double)r.Field<decimal>(2),
                    gstin_ded = r.Field<string>(3),
                    amt_ded = (double)r.Field<decimal>(4),
                    iamt = (double)r.Field<decimal>(5),
                    camt = (double)r.Field<decimal>(6),
                    samt = (double)r.Field<decimal>(7)
                }).ToList();
            }
            return mdl;
        }

        /// <summary>Shows a GSTR-7 JSON file's sections in the grid viewer.</summary>
        public void ShowJsonFileInForm(string filePath)
        {
            try
            {
                MGSTR7 mdl = JsonConvert.DeserializeObject<MGSTR7>(File.ReadAllText(filePath));
                DataSet ds = new DataSet();
                DataTable tds = TdsStructure();
                foreach (TDS t in mdl.tds ?? new List<TDS>())
                    foreach (INV i in t.inv ?? new List<INV>())
                        tds.Rows.Add(t.gstin_ded, t.deductee_name, i.inum, i.idt, i.ival, i.amt_ded, i.iamt ?? 0, i.camt ?? 0, i.samt ?? 0);
                ds.Tables.Add(tds);
                DataTable tdsa = TdsaStructure();
                foreach (TDSA a in mdl.tdsa ?? new List<TDSA>())
                    tdsa.Rows.Add(a.omonth, a.ogstin_ded, a.oamt_ded, a.gstin_ded, a.amt_ded, a.iamt, a.camt, a.samt);
                ds.Tables.Add(tdsa);
                new FrmJsonView("GSTR-7 " + mdl.gstin + " " + mdl.fp, ds).ShowDialog();
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
        }

        private static DataTable TdsStructure()
        {
            return new DataTable("3 TDS")
            {
                Columns = { { "GSTIN of Deductee", typeof(string) }, { "Deductee Name", typeof(string) }, { "Invoice Number", typeof(string) },
                    { "Invoice Date", typeof(string) }, { "Invoice Value", typeof(decimal) }, { "Amount Deducted", typeof(decimal) },
                    { "IGST", typeof(decimal) }, { "CGST", typeof(decimal) }, { "SGST", typeof(decimal) } }
            };
        }

        private static DataTable TdsaStructure()
        {
            return new DataTable("4 Amend")
            {
                Columns = { { "Original Month", typeof(string) }, { "Original GSTIN of Deductee", typeof(string) }, { "Original Amount Deducted", typeof(decimal) },
                    { "GSTIN of Deductee", typeof(string) }, { "Amount Deducted", typeof(decimal) },
                    { "IGST", typeof(decimal) }, { "CGST", typeof(decimal) }, { "SGST", typeof(decimal) } }
            };
        }
    }
}
