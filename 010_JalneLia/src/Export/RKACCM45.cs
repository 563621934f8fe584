/*
 * Produces a packet table from a stored expense-type or invoice-type file rather than from a
 * database query. The constructor fixes which file is read. GeneratePacket reads that file from
 * the current year's folder, or returns a table with no rows and one int column per packet field
 * when the file is absent or the operation is a delete.
 */
using System.Data;
using System.IO;
using JalneLia.Class;

namespace JalneLia.Export
{
    class RKACCM45 : MPacket
    {
        #region FIELDS

        SyncConfig synConfig;

        string FileName = "";
        #endregion

        #region CONSTRUCTOR

        public RKACCM45(bool IsExpense, SyncConfig _sConfig)
        {
            synConfig = _sConfig;

            // The flag is fixed per instance, so expense and invoice types each need their own
            // instance.
            if (IsExpense)
                FileName = GlobalClass.FetchStoreFileName(StoreFile.ExpenseType);
            else
                FileName = GlobalClass.FetchStoreFileName(StoreFile.InvoiceType);
        }

        #endregion

        #region OVERRIDE METHODS

        public DataTable GeneratePacket(DbHandler dbh, MobileDataTable mPacket, string _condition, string OPR, string P_GUID, string APP)
        {
            DataTable Dt = new DataTable();

            if (OPR != "D")
            {
                ReadExpenseInvoiceType rInvExp = new ReadExpenseInvoiceType();
                // The path is CompanyPath\YR<CurrentYear>\<FileName>.
                var path = Path.Combine(synConfig.CompanyPath, "YR" + synConfig.CurrentYear, FileName);
                if (File.Exists(path))
                {
                    Dt = rInvExp.ReadSelectedINVExp(path, mPacket,synConfig.CompanyPath);
                }
                else
                {
                    // Columns are named by each field's FIELD12 and typed int; the table has no
                    // rows.
                    foreach (var f in mPacket._fields)
                    {
                        DataColumn col = new DataColumn();
                        col.ColumnName = f.FIELD12;
                        col.DataType = typeof(int);
                        Dt.Columns.Add(col);
                    }
                }
            }
            else
            {
                foreach (var f in mPacket._fields)
                {
                    DataColumn col = new DataColumn();
                    col.ColumnName = f.FIELD12;
                    col.DataType = typeof(int);
                    Dt.Columns.Add(col);
                }
            }
            return Dt;
        }

        #endregion
    }
}
