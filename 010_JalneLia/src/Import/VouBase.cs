/*
 * Loads empty schemas of the year-specific voucher tables, fills them with one voucher's rows, and
 * writes, validates or deletes that voucher by a code shared across all of them. The constructor
 * picks the sub-processors from VouType: AEProcess, plus T05Process when the setup flag is on, for
 * BP/BR/CP/CR/BC, and IEProcess with T52Process for OS. The expected order is VouValid, then
 * PreSave (which sets VouCode and stamps it into every header row), then Save or Delete, with
 * ResetVoubase before the next voucher. GUID-to-code links are kept in RKACCGID, and the optional
 * Z01/ZC01 tables exist only when their dbf files do.
 */
using System;
using System.Data;
using JalneLia.Class;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
namespace JalneLia.Import
{
    public class VouBase : IVouBase
    {
        private DbHandler dbh;
        /// <summary>
        /// VouCode stays empty until PreSave or Delete sets it through GetVouCode. Every fill,
        /// delete and record-number lookup keys on it, so those methods need it set first.
        /// </summary>
        public string VouType = "", VouCode = "", YearNo = "", NodeId = "";
        public DataTable T41;
        public DataTable T40;
        public DataTable T14;
        public DataTable T49;
        /// <summary>
        /// Z01 and ZC01 stay null unless their dbf files exist in the year folder, so every use of
        /// them is guarded by a null check.
        /// </summary>
        public DataTable Z01;
        public DataTable MB1;
        /// <summary>
        /// Reused by GetVouNo; each call replaces its contents with the matching RKACCT92 rows.
        /// </summary>
        public DataTable dtvou;
        public DataTable T92;
        public DataTable ZC01;

        /// <summary>
        /// Compared by name with vd.OPR. A requires the GUID to be absent from RKACCGID, while E
        /// and D require it to be present. Only A generates a new code and inserts a GUID link, and
        /// only D removes that link.
        /// </summary>
        public enum ActionType
        {
            A, E, D
        }

        public AEProcess objT01;
        public IEProcess objT02;
        public T52Process objT52;
        public T05Process objT05;
        public T08Process objT08;
        public DsyncEProcess objdsync;
        public VoucherData vd;

        #region "Properties"
        private SyncConfig sConfig;
        #endregion "Properties"
        private msyncMain objMSync;
        #region "Constractor"
        /// <summary>
        /// The queries use WHERE 1=2, so each table comes back with its columns and no rows, ready
        /// to be filled for one voucher. AddExtraFields has to run last because it adds columns to
        /// the T01/T02 tables of the sub-processors created just above it.
        /// </summary>
        public VouBase(DbHandler _dbh, SyncConfig _sConfig, String _vouType, VoucherData _vd, msyncMain _objMSync)
        {
            dbh = _dbh;
            YearNo = _sConfig.CurrentYear;
            VouType = _vouType;
            vd = _vd;
            sConfig = _sConfig;
            objMSync = _objMSync;

            dbh.conManager.GetData("SELECT * FROM " + "YR" + YearNo + "\\RKACCT41" + " WHERE 1=2", ref T41);
            dbh.conManager.GetData("SELECT * FROM " + "YR" + YearNo + "\\RKACCT40" + " WHERE 1=2", ref T40);
            dbh.conManager.GetData("SELECT * FROM " + "YR" + YearNo + "\\RKACCT14" + " WHERE 1=2", ref T14);
            dbh.conManager.GetData("SELECT * FROM " + "YR" + YearNo + "\\RKACCT49" + " WHERE 1=2", ref T49);
            if (File.Exists(Path.Combine(dbh.dbPath, "YR" + YearNo, "RKACCZ01.dbf")))
            {
                dbh.conManager.GetData("SELECT * FROM " + "YR" + YearNo + "\\RKACCZ01" + " WHERE 1=2", ref Z01);
            }
            if (File.Exists(Path.Combine(dbh.dbPath, "YR" + YearNo, "RKZC01.dbf")))
            {
                dbh.conManager.GetData("SELECT * FROM " + "YR" + YearNo + "\\RKZC01" + " WHERE 1=2", ref ZC01);
            }
            dbh.conManager.GetData("SELECT * FROM " + "YR" + YearNo + "\\RKACAMB1" + " WHERE 1=2", ref MB1);

            if (VouType.SearchIn("BP,BR,CP,CR,BC"))
            {
                objT01 = new AEProcess(_dbh, this);
                if (sConfig._mSetup._GE000004)
                {
                    objT05 = new T05Process(_dbh, this, sConfig);
                }
            }
            if (VouType == "OS")
            {
                objT02 = new IEProcess(_dbh, this);
                objT52 = new T52Process(_dbh, this, sConfig._mStruct._GstExpense);
            }

            if (File.Exists(Path.Combine(dbh.dbPath, "YR" + YearNo, "SOLMEZAE.dbf")))
            {
                objdsync = new DsyncEProcess(_dbh, this, sConfig);
            }

            AddExtraFields();
        }

        #endregion "Constractor"

        #region "Methods"

        /// <summary>
        /// Adds a column for every incoming key that the loaded schema lacks, typed from that key's
        /// value. For the detail lists only the first element's keys are read, so keys that appear
        /// only in later rows get no column.
        /// </summary>
        private void AddExtraFields()
        {
            if (vd.RKACCT41 != null)
            {
                foreach (string strkey in vd.RKACCT41.Keys)
                {
                    if (!T41.Columns.Contains(strkey)) { T41.Columns.Add(strkey, vd.RKACCT41[strkey].GetType()); }
                }
            }
            if (objT02 != null)
            {
                if (vd.RKACCT02 != null && vd.RKACCT02.Count > 0)
                {
                    foreach (string strkey in vd.RKACCT02[0].Keys)
                    {
                        if (!objT02.T02.Columns.Contains(strkey)) { objT02.T02.Columns.Add(strkey, vd.RKACCT02[0][strkey].GetType()); }
                    }
                }
            }
            if (objT01 != null)
            {
                if (vd.RKACCT01 != null && vd.RKACCT01.Count > 0)
                {
                    foreach (string strkey in vd.RKACCT01[0].Keys)
                    {
                        if (!objT01.T01.Columns.Contains(strkey)) { objT01.T01.Columns.Add(strkey, vd.RKACCT01[0][strkey].GetType()); }
                    }
                }
            }
        }

        /// <summary>
        /// VouCode must be fixed before the FillDefaultValue calls, because each of them writes it
        /// into its row. T41 is filled before the sub-processors' PreSave, so the detail row counts
        /// it records are the counts at that moment.
        /// </summary>
        public void PreSave()
        {
            VouCode = GetVouCode(vd.GUID);
            FillDefaultValue_T41();
            FillDefaultValue_T40();
            FillDefaultValue_T14();
            FillDefaultValue_T49();
            if (Z01 != null) { FillDefaultValue_Z01(); }
            if (objT02 != null) { objT02.PreSave(); }
            if (objT01 != null) { objT01.PreSave(); }
            if (objT08 != null) { objT08.PreSave(); }
        }

        public void VouValid()
        {
            // The GUID is quoted with doubled single quotes, and a null GUID is looked up as an
            // empty string.
            bool IsVouGuidPresent = dbh.conManager.RecordExist(CommandType.Text, String.Format("SELECT COUNT(*) FROM RKACCGID WHERE FIELD03 = '{0}'", (vd.GUID ?? "").Replace("'", "''")));
            if (vd.OPR == ActionType.A.ToString()) { if (IsVouGuidPresent) { throw new Exception("VOUCHER GUID ALREADY EXISTS....!!!!"); } }
            else if (vd.OPR == ActionType.E.ToString() || vd.OPR == ActionType.D.ToString()) { if (!IsVouGuidPresent) { throw new Exception("VOUCHER GUID NOT EXISTS....!!!!"); } }

            if (String.IsNullOrEmpty(vd.RKACCT41["FIELD02"].ToString())) { throw new Exception("VOUCHER DATE BLANK IS NOT ALLOWED....!!!!"); }
            if (String.IsNullOrEmpty(vd.RKACCT41["FIELD04"].ToString())) { throw new Exception("PARTY CODE BLANK IS NOT ALLOWED....!!!!"); }

            // Only the first freeze row is read, and its FIELD01..FIELD02 range is inclusive at
            // both ends. A voucher dated inside the range is rejected outright when FIELD03 is
            // ALL. Otherwise it is rejected when the upper-cased FIELD03 contains the voucher's
            // FIELD99 as a substring: for example, FIELD03 "OS,CR" with FIELD99 "CR" throws.
            if (sConfig._mStruct._dtFreeze != null && sConfig._mStruct._dtFreeze.Rows.Count > 0)
            {
                var _MinDate = (DateTime)sConfig._mStruct._dtFreeze.Rows[0]["FIELD01"];
                var _MaxDate = (DateTime)sConfig._mStruct._dtFreeze.Rows[0]["FIELD02"];
                DateTime _VouDate = (DateTime)vd.RKACCT41["FIELD02"];
                if (_VouDate >= _MinDate && _VouDate <= _MaxDate)
                {
                    if (sConfig._mStruct._dtFreeze.Rows[0]["FIELD03"].ToString().ToUpper() == "ALL") { throw new Exception("All Data Freeze."); }

                    if (sConfig._mStruct._dtFreeze.Rows[0]["FIELD03"].ToString().ToUpper().Contains(vd.RKACCT41["FIELD99"].ToString()))
                        throw new Exception("Voucher Data Freeze..");
                }
            }
            if (objT01 != null)
            {
                objT01.VouValid();
            }
            if (objT02 != null)
            {
                objT02.VouValid();
            }
        }

        /// <summary>
        /// Header tables are written first, then the sub-processors, then the GUID link, and
        /// CanReadANDR02 is set only once every step has run without throwing. Table paths are
        /// passed to FillDBF wrapped in single quotes.
        /// </summary>
        public void Save()
        {
            dbh.FillDBF(T41, "'YR" + YearNo + "\\RKACCT41'");
            dbh.FillDBF(T40, "'YR" + YearNo + "\\RKACCT40'");
            dbh.FillDBF(T14, "'YR" + YearNo + "\\RKACCT14'");
            dbh.FillDBF(T49, "'YR" + YearNo + "\\RKACCT49'");
            if (Z01 != null) { dbh.FillDBF(Z01, "'YR" + YearNo + "\\RKACCZ01'"); }
            if (ZC01 != null)
            {
                if (ZC01.Rows.Count > 0) { dbh.FillDBF(ZC01, "'YR" + YearNo + "\\RKZC01'"); }
            }
            if (objT02 != null) { objT02.Save(); }
            if (objT01 != null) { objT01.Save(); }
            if (objT52 != null) { objT52.Save(); }
            if (objT05 != null) { objT05.Save(); }
            if (objT08 != null) { objT08.Save(); }
            // The GUID link is inserted only for A; an E voucher keeps its existing link and code.
            // The two inserts differ only by a seventh value, which is used when ExistsGuidF08 is
            // set.
            if (vd.OPR == ActionType.A.ToString())
            {
                if (sConfig._mSetup.ExistsGuidF08)
                    dbh.conManager.ExecuteNonQuery(CommandType.Text, "INSERT INTO " + "RKACCGID" + " VALUES ('YRT41','" + VouCode + "','" + (vd.GUID ?? "").Replace("'", "''") + "','F','E','01','1')");
                else
                    dbh.conManager.ExecuteNonQuery(CommandType.Text, "INSERT INTO " + "RKACCGID" + " VALUES ('YRT41','" + VouCode + "','" + (vd.GUID ?? "").Replace("'", "''") + "','F','E','01')");
            }
            if (objdsync != null)
            {
                objdsync.Save();
            }
            objMSync.CanReadANDR02 = true;
        }

        /// <summary>
        /// For D the code is looked up from the GUID. For other operations the VouCode already held
        /// is used, so PreSave or GetVouCode must have set it.
        /// </summary>
        public void Delete()
        {
            if (vd.OPR == ActionType.D.ToString())
            {
                VouCode = GetVouCode(vd.GUID);
                // The T41 record number is read and written into the first Z01 row before the T41
                // row is deleted, because afterwards it can no longer be found. Z01 must already
                // hold a row here.
                if (Z01 != null)
                {
                    DataTable _dt = new DataTable();
                    dbh.conManager.GetData(String.Format("SELECT recno() AS SrNo FROM " + "YR" + YearNo + "\\RKACCT41" + " WHERE FIELD01 = '{0}'", VouCode), ref _dt);
                    Z01.Rows[0]["ZM01F12"] = _dt.Rows.Count > 0 ? Convert.ToInt32(_dt.Rows[0]["SrNo"]) : 0;
                    dbh.FillDBF(Z01, "'YR" + YearNo + "\\RKACCZ01'");
                    if (ZC01 != null) { dbh.FillDBF(ZC01, "'YR" + YearNo + "\\RKZC01'"); }
                }
            }
            dbh.conManager.ExecuteNonQuery(CommandType.Text, "DELETE FROM " + "YR" + YearNo + "\\RKACCT41" + " WHERE FIELD01 = '" + VouCode + "' ");
            dbh.conManager.ExecuteNonQuery(CommandType.Text, "DELETE FROM " + "YR" + YearNo + "\\RKACCT40" + " WHERE T40F01 = '" + VouCode + "' ");
            dbh.conManager.ExecuteNonQuery(CommandType.Text, "DELETE FROM " + "YR" + YearNo + "\\RKACCT14" + " WHERE T14F01 = '" + VouCode + "' ");
            dbh.conManager.ExecuteNonQuery(CommandType.Text, "DELETE FROM " + "YR" + YearNo + "\\RKACCT49" + " WHERE T49F01 = '" + VouCode + "' ");
            dbh.conManager.ExecuteNonQuery(CommandType.Text, "DELETE FROM " + "YR" + YearNo + "\\RKACCT08" + " WHERE FIELD01 = '" + VouCode + "' ");

            if (objT52 != null) { objT52.Delete(); }
            if (objT01 != null) { objT01.Delete(); }
            if (objT02 != null) { objT02.Delete(); }
            if (objT05 != null && objT05.T05 != null) { objT05.Delete(); }
            // Only D removes the GUID link, so an E that deletes and then saves again keeps the
            // same voucher code.
            if (vd.OPR == ActionType.D.ToString())
            {
                dbh.conManager.ExecuteNonQuery(CommandType.Text, "DELETE FROM " + "RKACCGID" + " WHERE FIELD01='YRT41' AND FIELD02 = '" + VouCode + "'");
            }

        }

        /// <summary>
        /// For A a fresh code is generated from the voucher's FIELD99. Otherwise the code is read
        /// from RKACCGID by GUID, and an empty string is returned when no link exists.
        /// </summary>
        public String GetVouCode(String guid = "")
        {
            String strVouCode = "";
            if (vd.OPR == ActionType.A.ToString())
            {
                strVouCode = GenCode(vd.RKACCT41["FIELD99"].ToString(), 12);
            }
            else
            {
                DataTable dt = new DataTable();
                dbh.conManager.GetData("SELECT FIELD02 FROM " + "RKACCGID" + " WHERE FIELD01='YRT41' AND FIELD03 = '" + (guid ?? "").Replace("'", "''") + "'", ref dt);
                if (dt.Rows.Count > 0)
                {
                    strVouCode = dt.Rows[0][0].ToString();
                }
                dt = null;
            }
            return strVouCode;
        }

        private String GenCode(String _prefix, int len)
        {
            // Appends the 32 upper-case hex digits of a new GUID to the prefix and keeps the first
            // len characters. With prefix "OS" and len 12 this gives "OS" followed by 10 hex
            // digits; a prefix of len or more characters is simply cut to len.
            return (_prefix + Guid.NewGuid().ToString().Replace("-", "").ToUpper()).Substring(0, len);
        }

        /// <summary>
        /// Starts one past the highest record number in RKACCZ01, and an unparsable result counts
        /// as 0, giving 1. With a maximum of 41 the result is "0000000042", or "0000000043" if a
        /// pending row already holds 42.
        /// </summary>
        public String GenRandomNo()
        {
            int _maxId = 0;
            int.TryParse(dbh.conManager.GetValue("SELECT MAX(RECNO()) AS RNO FROM " + "YR" + YearNo + "\\RKACCZ01"), out _maxId);
            _maxId++;
            // Numbers already used by Z01 rows that are not saved yet are skipped.
            while (Z01.Select("ZM01F01 = '" + _maxId.ToString().PadLeft(10, '0') + "'").Length > 0) { _maxId++; }
            return _maxId.ToString().PadLeft(10, '0');
        }

        /// <summary>
        /// Only the first row is filled, and nothing happens when T41 has no rows. Only one of the
        /// two type blocks runs, since the constructor creates objT02 only for OS and objT01 only
        /// for BP/BR/CP/CR/BC. FIELD14 is always reset to "N" here, which is the field
        /// ISAuditedVoucher later checks for "A".
        /// </summary>
        public void FillDefaultValue_T41()
        {
            if (T41.Rows.Count > 0)
            {
                T41.Rows[0]["FIELD01"] = VouCode;
                T41.Rows[0]["FIELD14"] = "N";
                if (objT02 != null)
                {
                    T41.Rows[0]["FIELD16"] = vd.RKACCT41["FIELD16"].ConverttoString();
                    T41.Rows[0]["FIELD20"] = objT02.T02.Rows.Count;
                    T41.Rows[0]["FIELD21"] = "T";
                    T41.Rows[0]["FIELD74"] = "SE";
                    T41.Rows[0]["T41F84"] = "O";
                    T41.Rows[0]["T41F96"] = "G";
                }
                if (objT01 != null)
                {
                    T41.Rows[0]["FIELD16"] = vd.RKACCT41["FIELD16"].ConverttoString();
                    T41.Rows[0]["FIELD03"] = objT01.T01.Rows.Count;
                    T41.Rows[0]["FIELD21"] = "O";
                    T41.Rows[0]["FIELD74"] = "CB";
                    T41.Rows[0]["T41F96"] = "N";
                }

                // Set to 1 only for OS vouchers when IsPribevan is on, and 0 in every other case.
                T41.Rows[0]["FIELD75"] = (VouType == "OS" && sConfig._mSetup.IsPribevan) ? 1 : 0;

                T41.Rows[0]["T41F45"] = YearNo;

                T41.Rows[0]["T41F97"] = "01";
            }
        }

        public void FillDefaultValue_T40()
        {
            if (T40.Rows.Count > 0)
            {
                T40.Rows[0]["T40F01"] = VouCode;
                T40.Rows[0]["T40F09"] = "XXXX";
            }
        }

        /// <summary>
        /// T14F03 copies the voucher's FIELD16. For an OS voucher with FIELD16 "C", an empty
        /// FIELD31 overwrites T14F03 with "M"; otherwise FIELD31 is copied into T14F04 and T14F03
        /// stays "C".
        /// </summary>
        public void FillDefaultValue_T14()
        {
            if (T14.Rows.Count > 0)
            {
                T14.Rows[0]["T14F01"] = VouCode;
                T14.Rows[0]["T14F03"] = vd.RKACCT41["FIELD16"];
                if (VouType == "OS" && vd.RKACCT41["FIELD16"].ToString() == "C")
                {
                    if (vd.RKACCT41["FIELD31"].ToString() == "")
                        T14.Rows[0]["T14F03"] = "M";
                    else
                        T14.Rows[0]["T14F04"] = vd.RKACCT41["FIELD31"].ToString();
                }
            }
        }

        /// <summary>
        /// Stamps the first Z01 row with the voucher code, year and current time. Rows added by
        /// AddZ01AccountEffect are left as they were created.
        /// </summary>
        public void FillDefaultValue_Z01()
        {
            if (Z01.Rows.Count > 0)
            {
                Z01.Rows[0]["ZM01F03"] = "YR.RKACCT41";
                Z01.Rows[0]["ZM01F04"] = VouCode;
                Z01.Rows[0]["ZM01F05"] = "TRAN";
                Z01.Rows[0]["ZM01F07"] = YearNo;
                Z01.Rows[0]["ZM01F09"] = "Y";
                Z01.Rows[0]["ZM01F13"] = GlobalClass.STOD(DateTime.Now.ToString("yyyyMMddHHmmss"));
            }
        }

        public void FillDefaultValue_T49()
        {
            if (T49.Rows.Count > 0)
            {
                T49.Rows[0]["T49F00"] = "A";
                T49.Rows[0]["T49F01"] = VouCode;
            }
        }

        /// <summary>
        /// AcceptChanges after Clear leaves no pending row states, so the tables can be refilled
        /// for the next voucher. The GUID, code and OPR are blanked, so VouValid and PreSave must
        /// run again before any further Save.
        /// </summary>
        public void ResetVoubase()
        {
            vd.GUID = "";
            VouCode = "";
            vd.OPR = "";
            if (T41 != null) { T41.Rows.Clear(); T41.AcceptChanges(); }
            if (T40 != null) { T40.Rows.Clear(); T40.AcceptChanges(); }
            if (T14 != null) { T14.Rows.Clear(); T14.AcceptChanges(); }
            if (T49 != null) { T49.Rows.Clear(); T49.AcceptChanges(); }
            if (Z01 != null) { Z01.Rows.Clear(); Z01.AcceptChanges(); }
            if (ZC01 != null) { ZC01.Rows.Clear(); ZC01.AcceptChanges(); }
            if (objT01 != null) { objT01.Reset(); }
            if (objT02 != null) { objT02.Reset(); }
            if (objT52 != null) { objT52.Reset(); }
        }

        public String GetVouNo(String vouType, ref String prefix, ref int sufix, string VoucherPrefix = "")
        {
            // The prefix is trimmed and left-padded with spaces to 10 characters for
            // MiracleVersionNo 9.5, 9.6 or 9.7, and to 5 characters otherwise. For example, "AB"
            // becomes "   AB" with three spaces.
            VoucherPrefix = VoucherPrefix.Trim().PadLeft(((sConfig.MiracleVersionNo == "9.5" || sConfig.MiracleVersionNo == "9.6" || sConfig.MiracleVersionNo == "9.7") ? 10 : 5), ' ');
            String VouNo = "";
            dbh.conManager.GetData("SELECT * FROM " + "YR" + YearNo + "\\RKACCT92" + " WHERE FIELD01 = '" + vouType.ConverttoString() + "' AND FIELD02 = '" + VoucherPrefix + "' ", ref dtvou);
            // When a row is found, the stored padded prefix and the stored counter plus one are
            // returned through the refs. A counter of 7 gives sufix 8 and a number such as "
            // AB8". With no row, an empty string is returned and the refs are left unchanged. The
            // counter is not written back here; UpdateLastInsertedId does that.
            if (dtvou.Rows.Count > 0)
            {
                prefix = Convert.ToString(dtvou.Rows[0]["FIELD02"]);
                sufix = Convert.ToInt32(dtvou.Rows[0]["FIELD03"]) + 1;
                VouNo = prefix + sufix;
            }
            return VouNo;
        }

        public String GetVoucherSeries()
        {
            String strVouSeq = "";
            if (sConfig != null)
            {
                // Returns an empty string unless at least one of the two voucher-series flags is
                // set.
                if (!sConfig.IsConsumerVoucherSeries && !sConfig.IsSalesVoucherSeries) return strVouSeq;

                string columnName = "";
                // Only OS, CR and BR map to a column. Any other type leaves columnName empty, no
                // table contains that column, so no lookup runs and the result is empty.
                switch (Convert.ToString(vd.RKACCT41["FIELD99"]))
                {
                    case "OS":
                        columnName = "OS_Vno";
                        break;
                    case "CR":
                        columnName = "CR_Vno";
                        break;
                    case "BR":
                        columnName = "BR_Vno";
                        break;
                    default:
                        columnName = "";
                        break;
                }

                DataRow[] dr = null;
                // The sales-user table is tried first, and the consumer-app table only when that
                // gives no match. Both are filtered by Field09 equal to the voucher's RKACCT49
                // value, and the first matching row's series column is returned.
                if (sConfig.IsSalesAppRights && sConfig.IsSalesVoucherSeries && objMSync.dtSalesUser != null && objMSync.dtSalesUser.Rows.Count > 0 && objMSync.dtSalesUser.Columns.Contains(columnName))
                {
                    dr = objMSync.dtSalesUser.Select("Field09='" + vd.RKACCT49 + "'");
                }
                if (dr == null || dr.Length == 0)
                {
                    if (sConfig.IsConsumerAppRights && sConfig.IsConsumerVoucherSeries && objMSync.dtConsumarAppUser != null && objMSync.dtConsumarAppUser.Rows.Count > 0 && objMSync.dtConsumarAppUser.Columns.Contains(columnName))
                    {
                        dr = objMSync.dtConsumarAppUser.Select("Field09='" + vd.RKACCT49 + "'");
                    }
                }
                if (dr != null && dr.Length > 0) strVouSeq = dr[0][columnName].ToString();
            }
            return strVouSeq;
        }
        /// <summary>
        /// Writes the counter back only when it is non-zero. The prefix has to be the padded form
        /// returned by GetVouNo to match FIELD02; both refs are only read.
        /// </summary>
        public void UpdateLastInsertedId(ref string prefix, ref int lastInsertedId, string vouType)
        {
            if (lastInsertedId != 0)
                dbh.conManager.ExecuteNonQuery(CommandType.Text, string.Format("UPDATE " + "YR" + YearNo + "\\RKACCT92" + " SET FIELD03 = {0} WHERE FIELD01='{1}' AND FIELD02 = '{2}' ", lastInsertedId, vouType, prefix));
        }

        /// <summary>
        /// Needs VouCode set and the T41 row already saved, since the record number comes from the
        /// stored row. It updates every RKACCZ01 row whose ZM01F04 is the voucher code, and also
        /// the RKZC01 rows when the flag is set.
        /// </summary>
        public void InsertZ01RecNo(bool IsChildZoominEffect = false)
        {
            DataTable _dt = new DataTable();
            if (!String.IsNullOrEmpty(VouCode))
            {
                dbh.conManager.GetData(String.Format("SELECT recno() AS SrNo FROM " + "YR" + YearNo + "\\RKACCT41" + " WHERE FIELD01 = '{0}'", VouCode), ref _dt);
                if (_dt.Rows.Count > 0)
                {
                    dbh.conManager.ExecuteNonQuery(CommandType.Text, String.Format("UPDATE " + "YR" + YearNo + "\\RKACCZ01" + " SET ZM01F12 = {0} WHERE ZM01F04 = '{1}'", Convert.ToInt32(_dt.Rows[0]["SrNo"]), VouCode));
                    if (IsChildZoominEffect)
                    {
                        dbh.conManager.ExecuteNonQuery(CommandType.Text, String.Format("UPDATE " + "YR" + YearNo + "\\RKZC01" + " SET ZC01F06 = {0} WHERE ZC01F02 = '{1}'", Convert.ToInt32(_dt.Rows[0]["SrNo"]), VouCode));
                    }
                }
            }
        }
        public void InsertReflactEffectRequest(string _AccountCode = "")
        {
            // Does nothing unless both RKANDR02.dbf and RKANDR04.dbf exist in the year folder.
            if (File.Exists(Path.Combine(dbh.dbPath, "YR" + YearNo, "RKANDR02.dbf")) && File.Exists(Path.Combine(dbh.dbPath, "YR" + YearNo, "RKANDR04.dbf")))
            {
                if (VouType == "OS")
                {
                    dbh.conManager.InsertANDR02Request("RKACCT41", "E", "S", YearNo, vd.RKACCT49, VouCode, vd.GUID, "");
                }
                else if (VouType.SearchIn("BP,BR,CP,CR,BC"))
                {
                    dbh.conManager.InsertANDR02Request("RKACCT41", "E", "S", YearNo, vd.RKACCT49, VouCode, vd.GUID, "");
                    DataTable _dtAccountGuid = new DataTable();
                    // A request for the account itself is added only when exactly one YRM01 GUID
                    // link exists for the account code; zero or several matches skip it.
                    dbh.conManager.GetData("SELECT FIELD03 FROM rkaccgid WHERE FIELD02 ='" + _AccountCode + "' AND field01='YRM01'", ref _dtAccountGuid);
                    if (_dtAccountGuid.Rows.Count == 1)
                    {
                        dbh.conManager.InsertANDR02Request("RKACCM01", "E", "S", YearNo, "", _AccountCode, _dtAccountGuid.Rows[0]["FIELD03"].ToString(), "M01OP");
                    }
                }
            }
        }

        /// <summary>
        /// Z01 must already be loaded, which the constructor does only when RKACCZ01.dbf exists.
        /// The row is added to Z01 straight away, so a later GenRandomNo call skips this number.
        /// ZM01F12 starts at 0.
        /// </summary>
        public void AddZ01AccountEffect(String AccountCode, bool IsZC01Entry, String _T41ZCode)
        {
            DataRow row = Z01.NewRow();
            var _randomNo = GenRandomNo();
            row["ZM01F01"] = _randomNo;
            row["ZM01F02"] = _randomNo;
            row["ZM01F03"] = "YR.RKACCM01";
            row["ZM01F04"] = AccountCode;
            row["ZM01F05"] = "M01OP";
            row["ZM01F06"] = "E";
            row["ZM01F07"] = YearNo;
            row["ZM01F08"] = "";
            row["ZM01F09"] = "";
            row["ZM01F12"] = 0;
            row["ZM01F13"] = GlobalClass.STOD(DateTime.Now.ToString("yyyyMMddHHmmss"));

            Z01.Rows.Add(row);
            if (IsZC01Entry) { AddZC01Entry(_T41ZCode, AccountCode); }
        }
        /// <summary>
        /// The first parameter is stored as ZC01F01; AddZ01AccountEffect passes its _T41ZCode value
        /// here. ZC01F05 records the operation, for example "TRAN-E". ZC01F06 holds the saved T41
        /// record number as text, or "0" when the T41 row is not stored yet. Nothing is added while
        /// VouCode is empty.
        /// </summary>
        public void AddZC01Entry(String _randomNo, String _AccCode)
        {
            DataTable _dt = new DataTable();
            if (!String.IsNullOrEmpty(VouCode))
            {
                dbh.conManager.GetData(String.Format("SELECT recno() AS SrNo FROM " + "YR" + YearNo + "\\RKACCT41" + " WHERE FIELD01 = '{0}'", VouCode), ref _dt);
                DataRow row = ZC01.NewRow();
                row["ZC01F01"] = _randomNo;
                row["ZC01F02"] = VouCode;
                row["ZC01F03"] = "AA";
                row["ZC01F04"] = _AccCode;
                row["ZC01F05"] = "TRAN-" + vd.OPR;
                row["ZC01F06"] = _dt.Rows.Count > 0 ? _dt.Rows[0]["SrNo"].ToString() : "0";

                ZC01.Rows.Add(row);
            }
        }

        /// <summary>
        /// Reads the stored T41 row rather than the in-memory one, so it is true only when the
        /// saved FIELD14 is "A". It returns false when VouCode is empty or no row matches.
        /// </summary>
        public Boolean ISAuditedVoucher()
        {
            Boolean IsAudited = false;
            if (!String.IsNullOrEmpty(VouCode))
            {
                DataTable _dt = new DataTable();
                dbh.conManager.GetData(String.Format("SELECT FIELD14 FROM " + "YR" + YearNo + "\\RKACCT41" + " WHERE FIELD01 = '{0}'", VouCode), ref _dt);
                if (_dt.Rows.Count > 0 && _dt.Rows[0]["FIELD14"].ToString() == "A") { IsAudited = true; }
            }
            return IsAudited;
        }

        /// <summary>
        /// Looks the account up by the given code and is true when its M01F03 is "A". It returns
        /// false without querying while VouCode is empty.
        /// </summary>
        public Boolean ISAuditedAccount(String Field01)
        {
            Boolean IsAudited = false;
            if (!String.IsNullOrEmpty(VouCode))
            {
                DataTable _dt = new DataTable();
                dbh.conManager.GetData(String.Format("SELECT FIELD02, M01F03 FROM " + "YR" + YearNo + "\\RKACCM01" + " WHERE FIELD01 = '{0}'", Field01), ref _dt);
                if (_dt.Rows.Count > 0 && _dt.Rows[0]["M01F03"].ToString() == "A") { IsAudited = true; }
            }
            return IsAudited;
        }

        /// <summary>
        /// Finds the highest value of the given column among rows whose field02 equals the
        /// voucher's exact date and time, adds one, and left-pads the result with spaces to four
        /// characters. A maximum of "7" gives "   8", and no matching rows gives "   1".
        /// </summary>
        public String GetVouSequence(DateTime _Voudate, String _TableName, String _ColumnName)
        {
            int _VouSeq = 1;
            String Sql = String.Format("SELECT MAX({0})" + " From " + "YR{1}" + "\\{2} WHERE " + "field02" + " = DATETIME({3})", _ColumnName, YearNo, _TableName, _Voudate.ToString("yyyy,MM,dd,HH,mm,ss"));
            String maxVoucherSequence = dbh.conManager.GetValue(Sql);
            if (maxVoucherSequence.Trim() != "")
            {
                _VouSeq = int.Parse(maxVoucherSequence) + 1;
            }
            return _VouSeq.ToString().PadLeft(4);
        }
        #endregion "Methods"
    }
}
