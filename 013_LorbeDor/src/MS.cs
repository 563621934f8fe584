using System.Windows.Forms;

namespace LorbeDor
{
    /// <summary>
    /// Entry for the sync DLL: each call opens this folder's form with the arguments given.
    /// CompanySetup holds the company settings the caller fills before SetUserRights.
    /// </summary>
    public static class MS
    {
        public static class CompanySetup
        {
            public static bool Con_Group_Filter;
            public static bool SollaRo;
            public static bool DualStockReq;
            public static bool ANDRPLST;
            public static string SyncDisplayID = "";
        }

        /// <summary>
        /// Returns true when full-data requests were queued in RKANDR02.
        /// </summary>
        public static bool SetUserRights(string CustomerID, string Companypath, string NodeId, string SyncId, string CurrentYear, bool OrderRequired, bool GE000132, string AppName, bool IsAssignVoucherSeries, bool ISAccountSelection, bool IsProductSelection, bool isProductGroupRequired, bool IsProductCategoryRequired, bool SolnoRio, bool LRGIMG, bool ANDRPLST, bool ConRpt)
        {
            using (FrmUserRights f = new FrmUserRights(CustomerID, Companypath, NodeId, SyncId, CurrentYear, OrderRequired, GE000132, AppName, IsAssignVoucherSeries, ISAccountSelection, IsProductSelection, isProductGroupRequired, IsProductCategoryRequired, SolnoRio, LRGIMG, ANDRPLST, ConRpt))
            {
                f.ShowDialog();
                return f.IsInsertRecordOnAndr02;
            }
        }

        /// <summary>
        /// Returns 1 when the order was approved.
        /// </summary>
        public static int RawMaterialSortage(string cmpPath, string cmpYr, string VoucherCode, bool IsPribevan, string UserCode)
        {
            using (frmShortage f = new frmShortage(cmpPath, cmpYr, "Shortage", VoucherCode, IsPribevan, UserCode))
            {
                return f.ShowDialog() == DialogResult.Yes ? 1 : 0;
            }
        }

        public static void StockReport(string cmpPath, string cmpYr, bool IsPribevan)
        {
            using (frmShortage f = new frmShortage(cmpPath, cmpYr, "Stock", "", IsPribevan, ""))
            {
                f.ShowDialog();
            }
        }

        public static void CostCalculationReport(string cmpPath, string cmpYr, bool IsPribevan)
        {
            using (frmCostCalc f = new frmCostCalc(cmpPath, cmpYr, IsPribevan))
            {
                f.ShowDialog();
            }
        }
    }
}
