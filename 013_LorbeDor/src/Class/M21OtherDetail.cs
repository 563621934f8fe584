/*
 * Reads product rows for one year from year-prefixed tables, left-joining each to its year image
 * record, a detail row and a shared company image row, and returns them as a DataTable. The
 * constructor stores the handler and year the query uses; failures are logged rather than thrown.
 */
using LorbeDor.Class;
using System;
using System.Data;
using System.Data.OleDb;

namespace LorbeDor.Class
{
    public class M21OtherDetail
    {
        DbHandler dbh;
        string CurrentYear = "";
        bool IsPribevan;
        public M21OtherDetail(ref DbHandler _dbh, string _CurrentYear,bool _IsPribevan = false)
        {
            CurrentYear = _CurrentYear;
            dbh = _dbh;
            IsPribevan = _IsPribevan;
        }

        public DataTable GetProductImageDetail(bool IsForPribevan,string ProductCode = "")
        {
            DataTable dtResult = new DataTable();
            try
            {
                string strSQL = "";
                    // Placeholder {1} adds M21.ACMF01 only when IsForPribevan is set, and {2} adds
                    // a ? filter only for a non-empty ProductCode; Closing is always 0.00 here.
                    strSQL = string.Format(@"SELECT M21.FIELD01, M21.Field02, mdi.mdif02c As PUM21F58, M21.PUM21F59, YIMG.FIELD05, CIMG.FIELD08, 0.00 As Closing {1}
                                     FROM yr{0}/rkACCM21 M21
                                         LEFT JOIN yr{0}/rkyrimg YIMG ON YIMG.field01 = 'RKACCM21' AND YIMG.Field02 = 'PUM21F59' AND YIMG.Field03 = M21.Field01 AND YIMG.Field04 = M21.PUM21F59
                                         LEFT JOIN yr{0}/rkaccmdi mdi on mdi.mdif01 = M21.field01 AND mdi.mdif00='F'                                         
                                         LEFT JOIN rkcmpimg CIMG ON CIMG.Field01 = YIMG.FIELD05 {2}
                                         ", CurrentYear, (IsForPribevan ? ",M21.ACMF01" : ""), (ProductCode != "" ? " WHERE M21.FIELD01 = ?" : ""));

                if (ProductCode == "")
                {
                    dbh.conManager.GetData(strSQL, ref dtResult);
                }
                else
                {
                    // OleDb binds parameters by position, so the single added value fills the one
                    // ? placeholder.
                    using (OleDbDataAdapter da = new OleDbDataAdapter(strSQL, (OleDbConnection)dbh.conManager.Connection))
                    {
                        da.SelectCommand.Parameters.Add(new OleDbParameter("@FIELD01", ProductCode));
                        da.Fill(dtResult);
                    }
                }

            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, dbh.dbPath);
            }
            // After a logged failure the table may be empty or partly filled.
            return dtResult;
        }
    }
}
