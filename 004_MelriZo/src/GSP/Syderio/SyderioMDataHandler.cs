/*
 * Refreshes a local copy of tax registration and return-filing data for one account. The two
 * taxpayer methods replace an account's RKGSTR05 row with values mapped from a portal response and
 * carry over the row's existing GR05F18 value. The two return-status methods replace every
 * RKGSTR06 row for the account, then stamp GR05F18 with the current time, creating a mostly blank
 * RKGSTR05 row if none exists. Single statements go through small helpers that open and close
 * their own connection per call, while multi-column inserts collect named values on a
 * DbHandlerNew.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

using MelriZo.Class;
using MelriZo.GSP.Models.Response;
using MelriZo.GP;

namespace MelriZo.GSP.Syderio
{
    /// <summary>
    /// Writes portal registration and return-filing data into the RKGSTR05 and RKGSTR06 tables
    /// under dbPath, then queues an SOLMEZAE row for each changed account.
    /// </summary>
    class SyderioMDataHandler
    {
        /// <summary>
        /// Folder holding the RKGSTR05, RKGSTR06 and optional SOLMEZAE tables. GetRecordGUID reads
        /// from this folder's parent instead.
        /// </summary>
        private string dbPath          = "";

        public SyderioMDataHandler(string _dbPath)
        {
            dbPath = _dbPath;
        }

        /// <summary>
        /// Replaces the account's RKGSTR05 row with data from an A0033 response. The old GR05F18 is
        /// read before the delete so the new row keeps the last return-status refresh time that
        /// UpdateReturnStatus wrote.
        /// </summary>
        public void UpdateTaxpayerDetails(string accCode, A0033 objTP)
        {
            DbHandlerNew con    = new DbHandlerNew(dbPath);
            object       objDte = null;

            // The lookup trims the stored key but the delete below matches the raw accCode, so the
            // two can differ when the stored value has padding.
            DataTable dtExisting = GetDataWithParameters("Select GR05F18 From RKGSTR05 where Trim(GR05F01) = ?", accCode.Trim());

            if (dtExisting != null && dtExisting.Rows.Count > 0)
            {
                objDte = dtExisting.Rows[0][0];
            }

            ExecuteWithParameters("DELETE FROM RKGSTR05 WHERE GR05F01 = ?", accCode);

            con._params.Add("GR05F01"               , accCode);
            con._params.Add("GR05F02"               , "");
            con._params.Add("GR05F03"               , objTP.gstin);
            con._params.Add("GR05F04"               , objTP.sts);
            con._params.Add("GR05F05"               , DateTime.Now);
            con._params.Add("GR05F06"               , objTP.lgnm);
            con._params.Add("GR05F07"               , objTP.tradeNam);
            // Ten characters starting at index 2 of the GSTIN. A GSTIN shorter than 12 characters
            // makes Substring throw before anything is inserted, after the old row has already
            // been deleted.
            con._params.Add("GR05F08"               , objTP.gstin.Substring(2, 10));
            con._params.Add("GR05F09"               , STOVFPDATE(objTP.rgdt, '/'));

            // STOVFPDATE returns null for an empty or malformed cancellation date; the 1899-12-30
            // value is written in that case instead of null.
            if (STOVFPDATE(objTP.cxdt, '/').HasValue)
            {
                con._params.Add("GR05F10"           , STOVFPDATE(objTP.cxdt, '/'));
            } else {
                con._params.Add("GR05F10"           , new DateTime(1899, 12, 30));
            }

            con._params.Add("GR05F11"               , objTP.dty);
            con._params.Add("GR05F12"               , objTP.stj);
            con._params.Add("GR05F13"               , objTP.ctj);
            con._params.Add("GR05F14"               , GetPrincipalAddress(objTP.pradr.addr));
            con._params.Add("GR05F15"               , GetAdditionalPlace(objTP));

            // Replacing a null list with one empty string makes the join below yield "". This also
            // changes the caller's object.
            if (objTP.nba == null)
            {
                objTP.nba = new List<string>() { "" };
            }

            con._params.Add("GR05F16"               , string.Join(",", objTP.nba));
            con._params.Add("GR05F17"               , objTP.ctb);

            // No earlier row, or no GR05F18 in it, gets the same placeholder date used for other
            // missing dates.
            if (objDte == null)
            {
                con._params.Add("GR05F18"           , new DateTime(1899, 12, 30));
            } else {
                con._params.Add("GR05F18"           , objDte);
            }
            
            con.ExecuteQueryWithParameters("RKGSTR05", null);
            
            con.Close();
            con             = null;

            AddDSZoomingRecord(accCode);
        }

        /// <summary>
        /// Same replacement as UpdateTaxpayerDetails but fed from a TPDETLS object, and it also
        /// sets the GR05F19 active flag.
        /// </summary>
        public void UpdateTaxpayerDetails_GP(string accCode, TPDETLS objTP)
        {
            GlobalClass.WriteLog("Update Tax Payer Details - GP", GlobalClass.LogType.Info);

            DbHandlerNew con    = new DbHandlerNew(dbPath);
            object       objDte = null;

            // A code longer than 8 characters is taken as a GSTIN rather than an account code. The
            // row is then found by GR05F03, only rows whose GR05F01 is blank are deleted, and
            // GR05F01 is left out of the insert.
            if (accCode.Trim().Length > 8)
            {
                GlobalClass.WriteLog("Check for Cash GSTIN & Delete Record", GlobalClass.LogType.Info);

                DataTable dtExisting = GetDataWithParameters("Select GR05F18 From RKGSTR05 where Trim(GR05F03) = ?", accCode.Trim());

                if (dtExisting != null && dtExisting.Rows.Count > 0)
                {
                    objDte = dtExisting.Rows[0][0];
                }

                ExecuteWithParameters("DELETE FROM RKGSTR05 WHERE GR05F03 = ? AND LEN(TRIM(GR05F01)) = 0", accCode);
                con._params.Add("GR05F03"           , accCode);
            } else {
                GlobalClass.WriteLog("Check for GR05F01 & Delete Record", GlobalClass.LogType.Info);

                DataTable dtExisting = GetDataWithParameters("Select GR05F18 From RKGSTR05 where Trim(GR05F01) = ?", accCode.Trim());

                if (dtExisting != null && dtExisting.Rows.Count > 0)
                {
                    objDte = dtExisting.Rows[0][0];
                }

                ExecuteWithParameters("DELETE FROM RKGSTR05 WHERE GR05F01 = ?", accCode);
                con._params.Add("GR05F01"           , accCode);
                con._params.Add("GR05F03"           , objTP.reg.gstin);
            }

            con._params.Add("GR05F02"               , "");
            con._params.Add("GR05F04"               , objTP.reg.sts);
            con._params.Add("GR05F05"               , DateTime.Now);
            con._params.Add("GR05F06"               , objTP.reg.lgnm);
            con._params.Add("GR05F07"               , objTP.reg.tradeNam);
            con._params.Add("GR05F08"               , objTP.reg.gstin.Substring(2, 10));
            con._params.Add("GR05F09"               , STOVFPDATE(objTP.reg.rgdt, '/'));

            if (STOVFPDATE(objTP.reg.cxdt, '/').HasValue)
            {
                con._params.Add("GR05F10"           , STOVFPDATE(objTP.reg.cxdt, '/'));
            } else {
                con._params.Add("GR05F10"           , new DateTime(1899, 12, 30));
            }

            con._params.Add("GR05F11"               , objTP.reg.dty);
            con._params.Add("GR05F12"               , objTP.reg.stj);
            con._params.Add("GR05F13"               , objTP.reg.ctj);

            // Takes the principal address as one ready-made string; any missing level of the
            // nested address gives an empty value.
            if (objTP.address != null && objTP.address.pradr != null && objTP.address.pradr.adr != null)
            {
                con._params.Add("GR05F14"           , objTP.address.pradr.adr);
            } else {
                con._params.Add("GR05F14"           , "");
            }

            con._params.Add("GR05F15"               , GetAdditionalPlace_GP(objTP));

            if (objTP.reg.nba == null)
            {
                objTP.reg.nba = new List<string>() { "" };
            }

            con._params.Add("GR05F16"               , string.Join(",", objTP.reg.nba));
            con._params.Add("GR05F17"               , objTP.reg.ctb);

            // GR05F19 is "Y" only when the status reads ACTIVE, ignoring case and surrounding
            // spaces; any other status gives "N".
            if (objTP.reg.sts.Trim().ToUpper() == "ACTIVE")
            {
                con._params.Add("GR05F19", "Y");
            } else {
                con._params.Add("GR05F19", "N");
            }

            if (objDte == null)
            {
                con._params.Add("GR05F18"           , new DateTime(1899, 12, 30));
            } else {
                con._params.Add("GR05F18"           , objDte);
            }
                        
            GlobalClass.WriteLog("Insert into RKGSTR05", GlobalClass.LogType.Info);
            con.ExecuteQueryWithParameters("RKGSTR05", null);

            // For the COMPANY entry, every other RKGSTR05 row that shares its GSTIN is brought to
            // the same status and active flag. This runs after the insert, so the new COMPANY row
            // is updated as well.
            if (accCode.Trim() == "COMPANY")
            {
                GlobalClass.WriteLog("Update RKGSTR05 for COMPANY GSTIN = " + objTP.reg.gstin, GlobalClass.LogType.Info);

                if (objTP.reg.sts.Trim().ToUpper() == "ACTIVE")
                {
                    ExecuteWithParameters("UPDATE RKGSTR05 SET GR05F04 = ?, GR05F19 = 'Y' where TRIM(GR05F03) = ?", objTP.reg.sts, objTP.reg.gstin.Trim());
                } else {
                    ExecuteWithParameters("UPDATE RKGSTR05 SET GR05F04 = ?, GR05F19 = 'N'  where TRIM(GR05F03) = ?", objTP.reg.sts, objTP.reg.gstin.Trim());
                }
            }

            con.Close();
            con         = null;

            AddDSZoomingRecord(accCode);
        }

        /// <summary>
        /// Rebuilds the account's filed-return list in RKGSTR06 and records the refresh time in
        /// RKGSTR05.GR05F18. All earlier RKGSTR06 rows for the account are deleted first, so the
        /// table ends up holding exactly the entries in EFiledlist.
        /// </summary>
        public void UpdateReturnStatus(string accCode, A0034 objRD)
        {
            DbHandlerNew con = new DbHandlerNew(dbPath);
                        
            ExecuteWithParameters("DELETE FROM RKGSTR06 WHERE GR06F01 = ?", accCode);

            foreach (ReturnDetails rd in objRD.EFiledlist)
            {
                con._params.Add("GR06F01", accCode);
                con._params.Add("GR06F02", rd.ret_prd);
                con._params.Add("GR06F03", rd.rtntype);
                con._params.Add("GR06F04", rd.status);
                // Filing dates in this response use '-' as the separator, for example
                // "05-09-2021", while the registration dates use '/'.
                con._params.Add("GR06F05", STOVFPDATE(rd.dof, '-'));

                con.ExecuteQueryWithParameters("RKGSTR06", null);
            }

            DataTable dtExisting = GetDataWithParameters("Select GR05F01 From RKGSTR05 where Trim(GR05F01) = ?", accCode.Trim());

            // An existing row only gets its timestamp updated. Otherwise a placeholder row is
            // inserted with blank text fields and 1899-12-30 dates, so UpdateTaxpayerDetails can
            // later carry this GR05F18 forward.
            if (dtExisting != null && dtExisting.Rows.Count > 0)
            {
                ExecuteWithParameters("UPDATE rkgstr05 SET gr05f18 = ? where TRIM(gr05f01) = ?", DateTime.Now, accCode.Trim());
            } else {
                con._params.Add("GR05F01", accCode);
                con._params.Add("GR05F02", "");
                con._params.Add("GR05F03", "");
                con._params.Add("GR05F04", "");
                con._params.Add("GR05F05", new DateTime(1899, 12, 30));
                con._params.Add("GR05F06", "");
                con._params.Add("GR05F07", "");
                con._params.Add("GR05F08", "");
                con._params.Add("GR05F09", new DateTime(1899, 12, 30));
                con._params.Add("GR05F10", new DateTime(1899, 12, 30));
                con._params.Add("GR05F11", "");
                con._params.Add("GR05F12", "");
                con._params.Add("GR05F13", "");
                con._params.Add("GR05F14", "");
                con._params.Add("GR05F15", "");
                con._params.Add("GR05F16", "");
                con._params.Add("GR05F17", "");
                con._params.Add("GR05F18", DateTime.Now);

                con.ExecuteQueryWithParameters("RKGSTR05", null);
            }

            con.Close();
            con = null;

            AddDSZoomingRecord(accCode);
        }

        /// <summary>
        /// Like UpdateReturnStatus, but the response groups entries in nested lists and covers
        /// several financial years. Only entries whose fy equals the fy argument exactly are kept.
        /// </summary>
        public void UpdateReturnStatus_GP(string accCode, string fy, TP_RET_STATUS objRD)
        {
            // The year text is split on '-' so GetReturnPeriod_GP can choose between its first and
            // second part; a value without a '-' leaves only one part.
            List<string> finYear = fy.Split('-').ToList();
            DbHandlerNew  con = new DbHandlerNew(dbPath);
                       
            ExecuteWithParameters("DELETE FROM RKGSTR06 WHERE GR06F01 = ?", accCode);

            foreach(List<RET_STATUS> rs in objRD.filingStatus)
            {
                foreach (RET_STATUS r in rs)
                {
                    if (r.fy == fy)
                    {
                        con._params.Add("GR06F01", accCode);
                        // Converts the month name into the period code stored in GR06F02, taking
                        // the year from the fy pieces.
                        con._params.Add("GR06F02", GetReturnPeriod_GP(r.taxp, finYear));
                        con._params.Add("GR06F03", r.rtntype);
                        con._params.Add("GR06F04", r.status);
                        con._params.Add("GR06F05", STOVFPDATE(r.dof, '/'));

                        con.ExecuteQueryWithParameters("RKGSTR06", null);
                    }
                }
            }

            DataTable dtExisting = GetDataWithParameters("Select GR05F01 From RKGSTR05 where Trim(GR05F01) = ?", accCode.Trim());

            if (dtExisting != null && dtExisting.Rows.Count > 0)
            {
                ExecuteWithParameters("UPDATE rkgstr05 SET gr05f18 = ? where TRIM(gr05f01) = ?", DateTime.Now, accCode.Trim());
            } else {
                con._params.Add("GR05F01", accCode);
                con._params.Add("GR05F02", "");
                con._params.Add("GR05F03", "");
                con._params.Add("GR05F04", "");
                con._params.Add("GR05F05", new DateTime(1899, 12, 30));
                con._params.Add("GR05F06", "");
                con._params.Add("GR05F07", "");
                con._params.Add("GR05F08", "");
                con._params.Add("GR05F09", new DateTime(1899, 12, 30));
                con._params.Add("GR05F10", new DateTime(1899, 12, 30));
                con._params.Add("GR05F11", "");
                con._params.Add("GR05F12", "");
                con._params.Add("GR05F13", "");
                con._params.Add("GR05F14", "");
                con._params.Add("GR05F15", "");
                con._params.Add("GR05F16", "");
                con._params.Add("GR05F17", "");
                con._params.Add("GR05F18", DateTime.Now);

                con.ExecuteQueryWithParameters("RKGSTR05", null);
            }

            con.Close();
            con = null;

            AddDSZoomingRecord(accCode);
        }

        /// <summary>
        /// Runs only when SOLMEZAE.dbf exists in the data folder. Otherwise no sync record is
        /// written and no error is raised.
        /// </summary>
        public void AddDSZoomingRecord(string accCode)
        {
            // The file check is made once per call, so creating the file later starts queuing
            // records without any change here.
            if (File.Exists(Path.Combine(dbPath, "SOLMEZAE.dbf")))
            {
                DbHandler con = new DbHandler(dbPath, "");

                // The fifteen values are bound by position to the ? placeholders in the INSERT, so
                // their index order must match the column list.
                con.conManager.CreateParameters(15);
                con.conManager.AddParameter(0, "FIELD01", "S");
                con.conManager.AddParameter(1, "FIELD02", "ACCT");
                con.conManager.AddParameter(2, "FIELD03", "E");
                con.conManager.AddParameter(3, "FIELD04", accCode);
                con.conManager.AddParameter(4, "FIELD05", "A");
                con.conManager.AddParameter(5, "FIELD06", "M");
                con.conManager.AddParameter(6, "FIELD07", "U00000001");
                con.conManager.AddParameter(7, "FIELD08", "");
                con.conManager.AddParameter(8, "FIELD09", "P");
                con.conManager.AddParameter(9, "FIELD10", DateTime.Now);
                con.conManager.AddParameter(10, "FIELD11", "");
                // The GUID comes from RKACCGID in the parent folder; an account without a match,
                // or a failed lookup, stores an empty string here.
                con.conManager.AddParameter(11, "FIELD12", GetRecordGUID(accCode));
                con.conManager.AddParameter(12, "FIELD13", "");
                con.conManager.AddParameter(13, "FIELD14", "");
                con.conManager.AddParameter(14, "FIELD15", "");

                con.conManager.ExecuteNonQuery(CommandType.Text, "INSERT INTO SOLMEZAE(FIELD01,FIELD02,FIELD03,FIELD04,FIELD05,FIELD06,FIELD07,FIELD08,FIELD09,FIELD10,FIELD11,FIELD12,FIELD13,FIELD14,FIELD15) VALUES(?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)");
                con.conManager.Close();
            }
        }
        
        #region UTILITY FUNCTIONS

        /// <summary>
        /// Runs one statement on its own short-lived connection. The values fill the ? placeholders
        /// in order and get names P0, P1 and so on, so the argument order must follow the
        /// placeholder order in the SQL.
        /// </summary>
        private void ExecuteWithParameters(string sql, params object[] values)
        {
            DbHandler db = new DbHandler(dbPath, "");

            db.conManager.CreateParameters(values.Length);
            for (int i = 0; i < values.Length; i++)
            {
                db.conManager.AddParameter(i, "P" + i, values[i]);
            }

            db.conManager.ExecuteNonQuery(CommandType.Text, sql);
            db.conManager.Close();
        }

        /// <summary>
        /// Query counterpart of ExecuteWithParameters with the same positional binding. It returns
        /// the DataTable that GetData filled, which may have no rows.
        /// </summary>
        private DataTable GetDataWithParameters(string sql, params object[] values)
        {
            DbHandler db = new DbHandler(dbPath, "");
            DataTable dt = new DataTable();

            db.conManager.CreateParameters(values.Length);
            for (int i = 0; i < values.Length; i++)
            {
                db.conManager.AddParameter(i, "P" + i, values[i]);
            }

            db.conManager.GetData(sql, ref dt);
            db.conManager.Close();

            return dt;
        }

        /// <summary>
        /// Looks up FIELD03 in RKACCGID, which is read from the folder above dbPath, for the given
        /// account. It returns the trimmed value of the first matching row. If nothing matches, or
        /// any step throws, the exception is swallowed and the result is "".
        /// </summary>
        private string GetRecordGUID(string accCode)
        {
            try
            {
                DirectoryInfo _dir = new DirectoryInfo(dbPath);
                DbHandler _db = new DbHandler(_dir.Parent.FullName, "");
                
                DataTable dtGUIDS = new DataTable();
                _db.conManager.CreateParameters(1);
                _db.conManager.AddParameter(0, "FIELD02", accCode);
                _db.conManager.GetData("SELECT FIELD03 FROM RKACCGID WHERE FIELD02 = ?", ref dtGUIDS);
                _db.conManager.Close();

                if (dtGUIDS != null && dtGUIDS.Rows.Count > 0)
                {
                    return dtGUIDS.Rows[0][0].ToString().Trim();
                }
            }
            catch { }
            return "";
        }

        /// <summary>
        /// Joins the loc of every additional address with commas and then drops the trailing comma.
        /// For example, locs "North" and "East" give "North,East". A null list gives "".
        /// </summary>
        private string GetAdditionalPlace(A0033 objTP)
        {
            string placeOfBusiness       = "";

            if (objTP.adadr != null)
            {
                foreach (AddressDetails add in objTP.adadr)
                {
                    placeOfBusiness      += add.addr.loc + ",";
                }

                if (placeOfBusiness.Length > 1)
                {
                    placeOfBusiness       = placeOfBusiness.Substring(0, placeOfBusiness.Length - 1);
                }
            }

            return placeOfBusiness;
        }

        /// <summary>
        /// Builds one comma-separated line from the address parts in fixed order: building number,
        /// building name, street, locality, city, district, state and pin code. Blank parts are
        /// skipped. For example, bno "12", st "Main Road" and pncd "400001" give "12,Main
        /// Road,400001". A null address gives "".
        /// </summary>
        private string GetPrincipalAddress(AddressInfo objAddr)
        {
            string result       = "";

            if (objAddr != null)
            {
                if (!string.IsNullOrWhiteSpace(objAddr.bno))
                {
                    result  = result + objAddr.bno + ",";
                }

                if (!string.IsNullOrWhiteSpace(objAddr.bnm))
                {
                    result  = result + objAddr.bnm + ",";
                }

                if (!string.IsNullOrWhiteSpace(objAddr.st))
                {
                    result  = result + objAddr.st + ",";
                }

                if (!string.IsNullOrWhiteSpace(objAddr.loc))
                {
                    result  = result + objAddr.loc + ",";
                }

                if (!string.IsNullOrWhiteSpace(objAddr.city))
                {
                    result  = result + objAddr.city + ",";
                }

                if (!string.IsNullOrWhiteSpace(objAddr.dst))
                {
                    result  = result + objAddr.dst + ",";
                }

                if (!string.IsNullOrWhiteSpace(objAddr.stcd))
                {
                    result  = result + objAddr.stcd + ",";
                }

                if (!string.IsNullOrWhiteSpace(objAddr.pncd))
                {
                    result  = result + objAddr.pncd + ",";
                }

                // Every appended part ends with a comma, so removing the last character leaves no
                // comma at the end.
                if (result.Length > 1)
                {
                    result  = result.Substring(0, result.Length - 1);
                }
            }

            return result;
        }

        /// <summary>
        /// Parses a day-month-year string of exactly 10 characters using the given separator. For
        /// example, "15/08/2021" splits into 15, 8 and 2021 and gives 15 August 2021. A null value,
        /// any other length, or any part that is zero or not a number gives null.
        /// </summary>
        private DateTime? STOVFPDATE(string date, char seprator = '/')
        {
            int year    = 0;
            int month   = 0;
            int day     = 0;

            if (date != null && date.Length == 10)
            {
                string[] dtes = date.Split(seprator);

                int.TryParse(dtes[0], out day);
                int.TryParse(dtes[1], out month);
                int.TryParse(dtes[2], out year);
            }

            if (year != 0 && month != 0 && day != 0)
            {
                return new DateTime(year, month, day);
            }

            return null;
        }

        /// <summary>
        /// Maps an English month name, ignoring case, to a two-digit month plus a year part.
        /// January to March use the second part of the financial year and April to December use the
        /// first. With fy split from "2021-2022", APRIL gives "042021" and JANUARY gives "012022".
        /// An unknown name gives "".
        /// </summary>
        private string GetReturnPeriod_GP(string monthName, List<string> fy)
        {
            switch (monthName.ToUpper())
            {
                case "JANUARY":
                    return "01" + fy[1];
                case "FEBRUARY":
                    return "02" + fy[1];
                case "MARCH":
                    return "03" + fy[1];
                case "APRIL":
                    return "04" + fy[0];
                case "MAY":
                    return "05" + fy[0];
                case "JUNE":
                    return "06" + fy[0];
                case "JULY":
                    return "07" + fy[0];
                case "AUGUST":
                    return "08" + fy[0];
                case "SEPTEMBER":
                    return "09" + fy[0];
                case "OCTOBER":
                    return "10" + fy[0];
                case "NOVEMBER":
                    return "11" + fy[0];
                case "DECEMBER":
                    return "12" + fy[0];
            }

            return "";
        }

        /// <summary>
        /// Same comma joining as GetAdditionalPlace, but each entry's addr is already a single
        /// string. It returns "" when the address or its list is null.
        /// </summary>
        private string GetAdditionalPlace_GP(TPDETLS objTP)
        {
            string placeOfBusiness       = "";

            if (objTP.address != null && objTP.address.adadr != null)
            {
                foreach (TP_PRIMARY_ADDR_DETLS add in objTP.address.adadr)
                {
                    placeOfBusiness      += add.addr + ",";
                }

                if (placeOfBusiness.Length > 1)
                {
                    placeOfBusiness       = placeOfBusiness.Substring(0, placeOfBusiness.Length - 1);
                }
            }

            return placeOfBusiness;
        }
        #endregion
    }
}
