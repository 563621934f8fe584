using BelneBex.Class;

namespace BelneBex.GSTR9
{
    public class frmG9ExpDlg : ExportDlg
    {
        public frmG9ExpDlg(string shortnm, string financialYear, string exportFileName_Prefix, string fullFinancialYear, bool isReportStorage)
            : base("GSTR9 Export", "GSTR9_" + fullFinancialYear, "GSTR9.zip", ".xlsm", shortnm, financialYear, exportFileName_Prefix, isReportStorage, "Excel")
        {
        }
    }
}

namespace BelneBex.GSTR9A
{
    public class frmG9AExpDlg : ExportDlg
    {
        public frmG9AExpDlg(string shortnm, string financialYear, string exportFileName_Prefix, string fullFinancialYear, bool isReportStorage)
            : base("GSTR9A Export", "GSTR9A_" + fullFinancialYear, "GSTR9A.zip", ".xlsm", shortnm, financialYear, exportFileName_Prefix, isReportStorage, "Excel")
        {
        }
    }

    public class frmGANX1ExpDlg : ExportDlg
    {
        public frmGANX1ExpDlg(string shortnm, string financialYear, string exportFileName_Prefix, string fullFinancialYear, bool isReportStorage)
            : base("GST ANX-1 Export", "GSTANX1_" + fullFinancialYear, "GSTANX1.zip", ".xlsx", shortnm, financialYear, exportFileName_Prefix, isReportStorage, "Excel")
        {
        }
    }
}

namespace BelneBex.GSTR3B
{
    public class frm3BExpDlg : ExportDlg
    {
        public frm3BExpDlg(string shortnm, string fYear, string monthName, string financialYear, string exportFileName_Prefix, bool isReportStorage)
            : base("GSTR3B Export", "GSTR3B_" + monthName + "_" + fYear.Replace("/", "-"), "GSTR3B.zip", ".xlsm", shortnm, financialYear, exportFileName_Prefix, isReportStorage, "Excel")
        {
        }
    }
}

namespace BelneBex.GSTR4
{
    public class frmG4ExpDlg : ExportDlg
    {
        public frmG4ExpDlg(string shortnm, string financialYear, string exportFileName_Prefix, bool is4A, bool isReportStorage)
            : base(is4A ? "GSTR4A Export" : "GSTR4 Export", is4A ? "GSTR4A" : "GSTR4", is4A ? "GSTR4A.zip" : "GSTR4.zip", ".xls", shortnm, financialYear, exportFileName_Prefix, isReportStorage, "Excel", "Json")
        {
        }
    }

    public class frmEWayBillExpDlg : ExportDlg
    {
        public frmEWayBillExpDlg(string shortnm, string billNo, string financialYear, string exportFileName_Prefix, bool isReportStorage)
            : base("E-Way Bill Export", "EWAYBILL_" + billNo, "EWAYBILL.ZIP", ".xlsm", shortnm, financialYear, exportFileName_Prefix, isReportStorage, "Json", "Excel")
        {
        }
    }
}

namespace BelneBex.GSTR7
{
    public class frm7ExpDlg : ExportDlg
    {
        public frm7ExpDlg(string shortnm, string financialYear, string monthName, string financialPeriod, string exportFileName_Prefix, bool isReportStorage)
            : base("GSTR7 Export", "GSTR7_" + financialPeriod, "GSTR7.zip", ".xlsm", shortnm, financialYear, exportFileName_Prefix, isReportStorage, "Excel")
        {
        }
    }
}

namespace BelneBex.eInvoice
{
    public class frmeInvExpDlg : ExportDlg
    {
        public frmeInvExpDlg(string shortnm, string financialYear, string exportFileName_Prefix, bool isReportStorage)
            : base("e-Invoice Export", "eInvoice", "", ".json", shortnm, financialYear, exportFileName_Prefix, isReportStorage, "Json")
        {
        }
    }
}

namespace BelneBex.GSTR2BMatch
{
    public class FrmG2BMatExp : ExportDlg
    {
        public FrmG2BMatExp(string financialYear, string exportFileName_Prefix, bool isReportStorage)
            : base("GSTR2B Match Export", "GSTR2B_Match", "", ".xlsx", "", financialYear, exportFileName_Prefix, isReportStorage, "Excel")
        {
        }
    }
}
