/*
 * Reads active price lists from a year-specific table through DbHandler and records product rates
 * into an in-memory DataTable of updated prices. GetPriceLIst keeps rows whose date range covers
 * today. UpdatePriceList, when enabled, calls UpdateRate once per account row, and UpdateRate
 * either edits a matching row or appends a new one.
 */
using System;
using System.Data;
using System.Linq;

namespace LorbeDor.Class {
    class PriceList
    {
        private DbHandler dbh;
        private string CurrentYear = "";
        /// <summary>
        /// The caller's DbHandler instance is stored, and CurrentYear selects the YR{0} folder used
        /// in the query.
        /// </summary>
        public PriceList(ref DbHandler _dbh, String _CurrentYear)
        {
            CurrentYear = _CurrentYear;
            dbh = _dbh;
        }
        public DataTable GetPriceLIst()
        {
            DataTable dt = new DataTable();
            // Today's date is formatted year, month and day separated by commas, so it fills the
            // Datetime( ) call as three arguments.
            string _sqlQry = string.Format(@"Select M24.FIELD01 AS PriceListCode, M24.FIELD02  AS PriceListName, M24.FIELD11 AS StartDate, M24.FIELD12 AS EndDate, 
                M24.FIELD28 AS PriceLevel, M24.M24F15, M24.M24F16, M24.FIELD21, M24.FIELD22 
                FROM YR{0}/rkaccm24 M24 
                WHERE Datetime({1}) BETWEEN M24.FIELD11 AND M24.FIELD12 AND M24.FIELD27 = 'S' AND M24.FIELD06 = 'D' AND M24.FIELD28 ='S' 
                    AND field21 = '#FIELD01' AND M24F18 = 'Y' AND M24F19 = 'M' AND M24F20 >= 2",CurrentYear, DateTime.Now.ToString("yyyy,MM,dd"));
            dbh.conManager.GetData(_sqlQry, ref dt);
            return dt;
        }
        /// <summary>
        /// Rates are only written when IsPribevan is true; otherwise the table just has its changes
        /// accepted.
        /// </summary>
        public void UpdatePriceList(string PriceListCode, string ProductCode, string S_PR,string FinalAmt, DataRow drPriceList, bool IsPribevan, ref DataTable _dtM01, ref DataTable _dtUpdatedPrice)
        {
            
            if (IsPribevan)
            {
                if (_dtM01 != null)
                {
                    // Each account row's Field01 becomes the account code; a null table instead
                    // writes one rate with an empty account code.
                    foreach (DataRow dr in _dtM01.Rows)
                    {
                        UpdateRate(PriceListCode, FinalAmt, S_PR, ProductCode, dr["Field01"].ToString(), ref _dtUpdatedPrice);
                    }
                }
                else
                {
                    UpdateRate(PriceListCode, FinalAmt, S_PR, ProductCode, "", ref _dtUpdatedPrice);
                }
            }              
            _dtUpdatedPrice.AcceptChanges();
        }
        private void UpdateRate(string PriceListCode, string FinalAmt, string S_PR, string ProductCode,string AccountCode, ref DataTable _dtUpdatedPrice)
        {
            // Single quotes are doubled, so a code such as A'B becomes A''B inside the filter
            // string. Exactly one match is edited; zero or several matches add a new row.
            DataRow[] dr = _dtUpdatedPrice.Select("FIELD01='" + (AccountCode ?? "").Replace("'", "''") +"' AND FIELD02 = '" + (ProductCode ?? "").Replace("'", "''") +"'");
            if(dr.Length==1)
            {
                dr[0]["MRPF01"] = FinalAmt;
                dr[0]["MRPF02"] = S_PR;
            }
            else
            {
                DataRow drNew = _dtUpdatedPrice.NewRow();
                drNew["FIELD01"] = AccountCode;
                drNew["FIELD02"] = ProductCode;
                drNew["FIELD24"] = "01";
                drNew["FIELD31"] = PriceListCode;
                drNew["MRPF01"] = FinalAmt;
                drNew["MRPF02"] = S_PR;
                _dtUpdatedPrice.Rows.Add(drNew);
            }
            // Accepting changes marks added and edited rows Unchanged, so the table no longer
            // reports them through GetChanges or row state.
            _dtUpdatedPrice.AcceptChanges();
        }
    }
}
