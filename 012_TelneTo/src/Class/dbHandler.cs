/*
 * Reads Visual FoxPro .dbf tables from one data folder over a VFP OLE DB connection and returns
 * them as DataSets of named DataTables. The constructor turns an optional MMyyyy period into
 * first-day and last-day strings, probes the provider, and then opens the ConnectionManager that
 * every loader queries. TallXMLMaster_LoadData and TallyXMLVoucher_LoadData each call a fixed
 * series of LoadDBFInDataTable_TallyXML_* loaders, rename each non-empty result and add it to
 * their set. Every loader logs any exception and returns null, and several pick between query
 * variants by checking which .dbf files exist in filePath. Loading the master set also runs an
 * UPDATE on rkaccm11 before reading it.
 */
using TelneTo.Class;
using System;
using System.Data;
using System.IO;
using LorbeDor;

namespace TelneTo.Class
{
    public class DbHandler
    {
        /// <summary>
        /// Becomes true only on the last step of the constructor, after Open returns without
        /// throwing. It stays false if the period fails to parse, the provider probe fails or
        /// opening throws.
        /// </summary>
        public bool isConnected = false;
        /// <summary>
        /// First day of the parsed period as "yyyy-MM-dd". It stays null when no period string is
        /// passed.
        /// </summary>
        public string startDate;
        /// <summary>
        /// Last day of the same month, in the same "yyyy-MM-dd" format.
        /// </summary>
        public string endDate;
        /// <summary>
        /// Filter text on t52.T52F02 that spans startDate to endDate using VFP {^...} date
        /// literals. It is assigned only when the connection opens.
        /// </summary>
        public string dateCondition;
        /// <summary>
        /// Shared by every loader. It stays null when the probe fails, and each loader's GetData
        /// call then throws; the loader logs that and returns null, and the LoadData methods skip
        /// the table.
        /// </summary>
        public ConnectionManager conManager;
        /// <summary>
        /// Holds dbPath. The loaders combine it with .dbf file names to test, with File.Exists,
        /// which optional tables are present.
        /// </summary>
        public string filePath = "";
        /// <summary>
        /// Never throws: every failure is logged and leaves isConnected false, so callers must test
        /// that flag. dbPath is the data folder and fp is an optional period in MMyyyy form.
        /// </summary>
        public DbHandler(string dbPath, string fp)
        {
            try
            {
                // Assigned before anything that can throw, so filePath is set even when parsing or
                // connecting fails.
                filePath = dbPath;
                if (!String.IsNullOrEmpty(fp))
                {
                    // A null provider means the current culture. For example, "022024" parses to
                    // February 2024. A string of any other shape throws FormatException, which
                    // jumps to the catch and skips the connection entirely.
                    DateTime mPeriodStartDate = DateTime.ParseExact(fp, "MMyyyy", null);
                    this.startDate = new DateTime(mPeriodStartDate.Year, mPeriodStartDate.Month, 1).ToString("yyyy-MM-dd");
                    // Taking the first of the month, adding one month and subtracting one day
                    // gives the true last day. For "022024" that is 2024-03-01 minus one day,
                    // which is 2024-02-29, so month lengths and leap years are handled without a
                    // table.
                    this.endDate = new DateTime(mPeriodStartDate.Year, mPeriodStartDate.Month, 1).AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd");
                }
                // A separate VFPOledb object is used to test the folder first. The
                // ConnectionManager is created only if that test succeeds.
                if (VFPOledbAvailable(dbPath))
                {
                    conManager = new ConnectionManager(DataProvider.VFPOledb);
                    // The relative path resolves against the process's current directory. The
                    // presence of the marker file selects the "machine" collating sequence instead
                    // of "general".
                    string type = File.Exists("machine.txt") ? "machine" : "general";
                    // dbPath is concatenated in directly. Only the collation name goes through the
                    // {0} placeholder.
                    conManager.ConnectionString = string.Format("Provider=vfpoledb;Data Source=" + dbPath + ";Collating Sequence={0};", type);
                    conManager.Open();
                    // Built with a leading and a trailing space so the text can be spliced into a
                    // WHERE clause. For example, with fp "022024" it reads t52.T52F02
                    // >={^2024-02-01} AND t52.T52F02 <={^2024-02-29}.
                    dateCondition = " t52.T52F02 >={^" + startDate + "} AND t52.T52F02 <={^" + endDate + "} ";
                    isConnected = true;
                }
            }
            catch (Exception ex)
            {
                // Fields assigned before the failure keep their values. Only isConnected signals
                // whether the handler is usable.
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
        }
        /// <summary>
        /// Only clears the reference to the connection manager. It calls nothing on the manager
        /// itself.
        /// </summary>
        ~DbHandler()
        {
            conManager = null;
        }
        /// <summary>
        /// Returns true when a VFPOledb object can be built for dbPath and closed again. Any
        /// exception on either step makes it return false.
        /// </summary>
        public bool VFPOledbAvailable(string dbPath)
        {
            try
            {
                var conn = new VFPOledb(dbPath);
                conn.Close();
                return true;
            }
            catch (Exception ex)
            {
                // Logged at Info level, because the failure is reported to the constructor through
                // the false return value.
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Info);
                return false;
            }
        }
        /// <summary>
        /// Builds the master set. Loaders run in a fixed order, and a table is added only when it
        /// is non-null and has rows. The set can therefore hold anywhere from zero to nine tables,
        /// under the names M00, M01, M28, AcctGrp, Acct, item, bill_lgr, batch_loc and stkCatGrp.
        /// </summary>
        public DataSet TallXMLMaster_LoadData()
        {
            DataSet accountMasterDS = new DataSet();
            DataTable mM00Dt = LoadDBFInDataTable_TallyXML_M00("rkaccm00");
            // A null result means the loader caught an exception. A zero-row result means the
            // query or file matched nothing. In both cases the table is left out rather than added
            // empty.
            if (mM00Dt != null && mM00Dt.Rows.Count > 0)
            {
                // The loader returns an unnamed table. Naming it before Tables.Add gives each
                // table a fixed key to look it up by.
                mM00Dt.TableName = "M00";
                accountMasterDS.Tables.Add(mM00Dt);
            }
            DataTable mm01Dt = LoadDBFInDataTable_TallyXML_M01("rkaccm01");
            if (mm01Dt != null && mm01Dt.Rows.Count > 0)
            {
                mm01Dt.TableName = "M01";
                accountMasterDS.Tables.Add(mm01Dt);
            }
            DataTable mm28Dt = LoadDBFInDataTable_TallyXML_M28("rkaccm28");
            if (mm28Dt != null && mm28Dt.Rows.Count > 0)
            {
                mm28Dt.TableName = "M28";
                accountMasterDS.Tables.Add(mm28Dt);
            }
            // This loader writes to rkaccm11 (it fills blank Field04 values) before it reads from
            // it, so loading the master set changes the data on disk.
            DataTable mm11Dt = LoadDBFInDataTable_TallyXML_M11("rkaccm11");
            if (mm11Dt != null && mm11Dt.Rows.Count > 0)
            {
                mm11Dt.TableName = "AcctGrp";
                accountMasterDS.Tables.Add(mm11Dt);
            }
            DataTable mMSTDt = LoadDBFInDataTable_TallyXML_Acct("acct");
            if (mMSTDt != null && mMSTDt.Rows.Count > 0)
            {
                mMSTDt.TableName = "Acct";
                accountMasterDS.Tables.Add(mMSTDt);
            }
            DataTable itemDt = LoadDBFInDataTable_TallyXML_Item("item");
            if (itemDt != null && itemDt.Rows.Count > 0)
            {
                itemDt.TableName = "item";
                accountMasterDS.Tables.Add(itemDt);
            }
            // The ledger variant of the bill loader is used here. The voucher set uses
            // LoadDBFInDataTable_TallyXML_Bill instead.
            DataTable billDt = LoadDBFInDataTable_TallyXML_Bill_ledger("bill");
            if (billDt != null && billDt.Rows.Count > 0)
            {
                billDt.TableName = "bill_lgr";
                accountMasterDS.Tables.Add(billDt);
            }
            DataTable batchLocDt = LoadDBFInDataTable_TallyXML_BatchLoc("batchloc");
            if (batchLocDt != null && batchLocDt.Rows.Count > 0)
            {
                batchLocDt.TableName = "batch_loc";
                accountMasterDS.Tables.Add(batchLocDt);
            }
            // When neither rkaccm26.dbf nor rkaccm27.dbf exists, this loader returns an empty
            // table, so stkCatGrp is left out of the set.
            DataTable stkCatDt = LoadDBFInDataTable_TallyXML_StkCatGrp("stkCatGrp");
            if (stkCatDt != null && stkCatDt.Rows.Count > 0)
            {
                stkCatDt.TableName = "stkCatGrp";
                accountMasterDS.Tables.Add(stkCatDt);
            }
            // The set may be empty if the connection never opened, because every loader then
            // returns null.
            return accountMasterDS;
        }
        /// <summary>
        /// Builds the voucher set using the same add-if-non-empty rule. The possible tables are
        /// M00, T01, T02, T65, T41, T08, bill, batch and T40.
        /// </summary>
        public DataSet TallyXMLVoucher_LoadData()
        {
            DataSet trnMainDS = new DataSet();
            DataTable mM00Dt = LoadDBFInDataTable_TallyXML_M00("rkaccm00");
            if (mM00Dt != null && mM00Dt.Rows.Count > 0)
            {
                mM00Dt.TableName = "M00";
                trnMainDS.Tables.Add(mM00Dt);
            }
            DataTable mt01Dt = LoadDBFInDataTable_TallyXML_T01("rkacct01");
            if (mt01Dt != null && mt01Dt.Rows.Count > 0)
            {
                mt01Dt.TableName = "T01";
                trnMainDS.Tables.Add(mt01Dt);
            }
            DataTable mt02Dt = LoadDBFInDataTable_TallyXML_T02("rkacct02");
            if (mt02Dt != null && mt02Dt.Rows.Count > 0)
            {
                mt02Dt.TableName = "T02";
                trnMainDS.Tables.Add(mt02Dt);
            }
            DataTable mt65Dt = LoadDBFInDataTable_TallyXML_T65("rkacct65");
            if (mt65Dt != null && mt65Dt.Rows.Count > 0)
            {
                mt65Dt.TableName = "T65";
                trnMainDS.Tables.Add(mt65Dt);
            }
            DataTable mt41Dt = LoadDBFInDataTable_TallyXML_T41("rkacct41");
            if (mt41Dt != null && mt41Dt.Rows.Count > 0)
            {
                mt41Dt.TableName = "T41";
                trnMainDS.Tables.Add(mt41Dt);
            }
            DataTable mt08Dt = LoadDBFInDataTable_TallyXML_T08("rkacct08");
            if (mt08Dt != null && mt08Dt.Rows.Count > 0)
            {
                mt08Dt.TableName = "T08";
                trnMainDS.Tables.Add(mt08Dt);
            }
            DataTable billDt = LoadDBFInDataTable_TallyXML_Bill("bill");
            if (billDt != null && billDt.Rows.Count > 0)
            {
                billDt.TableName = "bill";
                trnMainDS.Tables.Add(billDt);
            }
            DataTable batchDt = LoadDBFInDataTable_TallyXML_Batch("batch");
            if (batchDt != null && batchDt.Rows.Count > 0)
            {
                batchDt.TableName = "batch";
                trnMainDS.Tables.Add(batchDt);
            }
            // Unlike the other loaders, this one takes no argument. It checks for rkacct40.dbf
            // itself.
            DataTable mT40Dt = LoadDBFInDataTable_TallyXML_T40();
            if (mT40Dt != null && mT40Dt.Rows.Count > 0)
            {
                mT40Dt.TableName = "T40";
                trnMainDS.Tables.Add(mT40Dt);
            }
            return trnMainDS;
        }
        /// <summary>
        /// Reads party details for each voucher from RKACCT08. It queries only when rkacct08.dbf is
        /// present in filePath.
        /// </summary>
        public DataTable LoadDBFInDataTable_TallyXML_T08(string dbName)
        {
            try
            {
                DataTable t08 = new DataTable();
                if (File.Exists(Path.Combine(filePath, "rkacct08.dbf")))
                {
                    conManager.GetData(@"SELECT t08.FIELD01 as Vno,
                                            t08.FIELD02 as PartyName, 
                                            t08.FIELD03 as PartyTin,
                                            t08.FIELD04 as PartyCst,
                                            t08.FIELD05 as PartyCity,
                                            t08.FIELD06 as PartyAdd1,
                                            t08.FIELD07 as PartyAdd2,
                                            t08.FIELD08 as PartyAdd3,
                                            t08.FIELD10 as PartyPincode,
                                            t08.FIELD11 as PartyMobileNo,
                                            t08.T08F12 as PartyPanNo,
                                            t08.T08F13 as PartyGSTIN,
                                            t08.T08F14 as PartyStateCode,
                                            t08.T08F15 as PartyStateName,
                                            t08.T08F16 as PartyAdharNo,
                                            t08.T08F17 as PartyRegType,
                                            t08.T08F18 as PartyUIN,
                                            t08.T08F20 as PartyCin
                                       From RKACCT08 t08 ", ref t08);
                }
                // When the file is missing, the table comes back empty rather than null, and the
                // caller leaves T08 out.
                return t08;

            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }
        /// <summary>
        /// Reads the company name and GUID from RKACCM00. It has no file check, so a missing table
        /// surfaces as a logged exception and a null result.
        /// </summary>
        public DataTable LoadDBFInDataTable_TallyXML_M00(string dbName)
        {
            try
            {
                DataTable m00 = new DataTable();
                conManager.GetData(@"SELECT FIELD02 as CompanyName,FIELD03 as GUID FROM RKACCM00 ", ref m00);
                return m00;

            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }
        public DataTable LoadDBFInDataTable_TallyXML_M01(string dbName)
        {
            try
            {
                DataTable m01 = new DataTable();
                // The left join to RKACCM02 adds no columns, so its only effect is on row count:
                // an account with several matching RKACCM02 rows appears once for each of them.
                conManager.GetData(@" SELECT m01.FIELD01 as AcctCode, m01.FIELD02 as LedgerName, 
                                      m01.FIELD07 as AcctStatus,m01.M01F05 as GSTIN
                                      FROM RKACCM01 m01 
                                      LEFT JOIN RKACCM02 m02 on m01.FIELD01 = m02.FIELD01 ", ref m01);
                return m01;

            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }
        /// <summary>
        /// Returns account groups with their parent group names. Blank parent codes are repaired in
        /// the file before the self-join reads them.
        /// </summary>
        public DataTable LoadDBFInDataTable_TallyXML_M11(string dbName)
        {
            try
            {
                DataTable m11 = new DataTable();
                // Selects the same blank-Field04 rows into m11 before the update. The later
                // GetData call is handed this same table, so whatever these rows leave in m11 is
                // there when the joined result is loaded.
                string verifyQuery = "SELECT * FROM rkaccm11 WHERE Field04='        '";
                conManager.GetData(verifyQuery, ref m11);
                // A group whose Field04 is the eight-space blank value gets Field05 copied into
                // it. The inner self-join below needs a parent code in Field04 for the group to
                // appear in the result at all.
                string updateQuery = "UPDATE rkaccm11 SET Field04=Field05 WHERE Field04='        '";
                conManager.ExecuteNonQuery(CommandType.Text, updateQuery);
                // Each group m11b is paired with the group m11a whose code equals its Field04.
                // ParentName is blank when the two codes match after trimming. For example, a
                // group "G1" whose Field04 is "G1" is treated as top-level, while "G2" under "G1"
                // gets G1's name. A group whose Field04 matches no code is dropped.
                conManager.GetData(@"SELECT m11a.FIELD01,IIF(TRIM(m11a.FIELD01) == TRIM(m11b.FIELD01),'', m11a.FIELD02) as ParentName,
                                    m11b.FIELD01 as AcctGrpCode,m11b.FIELD02 as ChildName,m11b.Ei_guid as GUID
                                    FROM RKACCM11 m11a 
                                    JOIN RKACCM11 m11b ON m11a.FIELD01=m11b.FIELD04", ref m11);
                // The returned table is the same one the verify query filled, so it may also hold
                // the columns and rows that query loaded.
                return m11;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }
        /// <summary>
        /// Reads the location (godown) code, name and GUID from RKACCM28.
        /// </summary>
        public DataTable LoadDBFInDataTable_TallyXML_M28(string dbName)
        {
            try
            {
                DataTable m28 = new DataTable();
                conManager.GetData(@" Select M28F01 as LocCode,M28F02 as LocName,Ei_guid as GUID From RKACCM28 ", ref m28);
                return m28;

            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }
        /// <summary>
        /// Reads voucher entry lines with their account and group. Both variants inner-join
        /// RKACCM01 and RKACCM11, so a line whose account or account group is missing is dropped.
        /// Rows are sorted by t01.FIELD09.
        /// </summary>
        public DataTable LoadDBFInDataTable_TallyXML_T01(string dbName)
        {
            try
            {
                DataTable t01 = new DataTable();
                // With rkaccm02.dbf present, address and state come from RKACCM02 through a left
                // join. Without it, the second query returns the same column names filled with
                // blanks.
                if (File.Exists(Path.Combine(filePath, "rkaccm02.dbf")))
                {
                    // Amount is rounded to two decimals in the query. For example, 1250.456
                    // becomes 1250.46 before it reaches the DataTable.
                    conManager.GetData(@" Select t01.FIELD01 as Vno,t01.FIELD02 as Date,Round(t01.FIELD05,2) as Amount, t01.FIELD06 as CrDr,
                                                 t01.FIELD21 as AcctName,t01.FIELD15 as InstrumentNo,
                                                 m01.FIELD01 as AcctCode,m01.FIELD02 as LedgerName,m01.M01F14 as PartyRegType,
                                                 m01.M01F05 as GSTIN,m11.FIELD01 as AcctGrpCode,M02.FIELD53 as State,
                                                 m02.FIELD02 as Address1, m02.FIELD03 as Address2,M02.FIELD52 as StateCode,
                                                 m02.FIELD04 as Address3, m02.FIELD15 as Address4,t01.FIELD09
                                                From RKACCT01 t01
                                                JOIN RKACCM01 m01 ON m01.FIELD01 = t01.FIELD03
                                                LEFT JOIN RKACCM02 m02 on m01.FIELD01 = m02.FIELD01
                                                JOIN RKACCM11 m11 ON m01.FIELD05 = m11.FIELD01 ORDER BY t01.FIELD09 ", ref t01);
                }
                else
                {
                    // This is the fallback without RKACCM02. State is a 30-space placeholder,
                    // StateCode comes from RKACCM01.FIELD51 instead, and the four address columns
                    // are empty strings.
                    conManager.GetData(@" Select t01.FIELD01 as Vno,t01.FIELD02 as Date,Round(t01.FIELD05,2) as Amount, t01.FIELD06 as CrDr,
                                                 t01.FIELD21 as AcctName,t01.FIELD15 as InstrumentNo,SPACE(30) as State,
                                                 m01.FIELD01 as AcctCode,m01.FIELD07 as AcctName,m01.FIELD02 as LedgerName,m01.M01F14 as PartyRegType,
                                                 m01.M01F05 as GSTIN,m11.FIELD01 as AcctGrpCode,M01.FIELD51 as StateCode,
                                                '' as Address1, '' as Address2,
                                                '' as Address3, '' as Address4,t01.FIELD09
                                               From RKACCT01 t01
                                               JOIN RKACCM01 m01 ON m01.FIELD01 = t01.FIELD03
                                               JOIN RKACCM11 m11 ON m01.FIELD05 = m11.FIELD01 ORDER BY t01.FIELD09 ", ref t01);
                }
                return t01;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }
        /// <summary>
        /// Reads voucher item lines. Both joins are left joins, so a line whose account or item
        /// code is unknown is kept, with null LedgerName or ItemName and HSN and unit columns.
        /// </summary>
        public DataTable LoadDBFInDataTable_TallyXML_T02(string dbName)
        {
            try
            {
                DataTable t02 = new DataTable();
                // Quantity, rate, amount and t01Amount are each rounded to two decimals in the
                // query itself.
                conManager.GetData(@" SELECT t02.FIELD01 as Vno,t02.FIELD09 as Eno,t02.FIELD03 as ItemCode,m21.FIELD02 as ItemName,
                                             Round(t02.FIELD06,2) as ActualQty,Round(t02.FIELD07,2) as Rate, m21.FIELD04 as HSNCode, m21.m21f28 as UnitName,
                                             Round(t02.FIELD08,2) as Amount,Round(t02.T02F46,2) as t01Amount,t02.FIELD16 as AcctCode,m01.FIELD02 as LedgerName,
                                             t02.Field05 as CrDr,t02.FIELD20 as LocCode,t02.FIELD19 as InOutCode 
                                            From RKACCT02 t02 
                                            LEFT JOIN RKACCM01 m01 ON t02.FIELD16 = m01.FIELD01 
                                            LEFT JOIN RKACCM21 m21 ON t02.FIELD03 = m21.FIELD01 ", ref t02);
                return t02;

            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }
        /// <summary>
        /// Reads voucher, entry, quantity, rate and amount from RKACCT65 with no joins. The numeric
        /// columns are rounded to two decimals.
        /// </summary>
        public DataTable LoadDBFInDataTable_TallyXML_T65(string dbName)
        {
            try
            {
                DataTable t65 = new DataTable();
                conManager.GetData(@"SELECT FIELD01 as Vno,FIELD09 as Eno,Round(FIELD06,2) as ActualQty,Round(FIELD07,2) as Rate,Round(FIELD08,2) as Amount From RKACCT65", ref t65);
                return t65;

            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }
        /// <summary>
        /// Reads voucher headers. Both variants skip sub-type 'A4' and any voucher whose FIELD06
        /// rounds to zero. For example, 0.004 rounds to 0.00 and is skipped, while 0.005 rounds to
        /// 0.01 and is kept. RKACCT52 rows join only where T52F03 is '1'.
        /// </summary>
        public DataTable LoadDBFInDataTable_TallyXML_T41(string dbName)
        {
            try
            {
                DataTable t41 = new DataTable();
                // When rkacct56.dbf is present, original-invoice date and number come from
                // RKACCT56 and the supplier invoice date from FIELD11. Otherwise all three are
                // returned as empty strings.
                if (File.Exists(Path.Combine(filePath, "rkacct56.dbf")))
                {
                    // The DISTINCT removes rows that repeat in every selected column. The fallback
                    // query below has no DISTINCT.
                    conManager.GetData(@" SELECT Distinct(t41.FIELD01) as Vno,t41.FIELD02 as Vdate,t41.FIELD14 as Audit,t41.FIELD98 as SubVType,
                                                 t41.FIELD12 as InvNo,t41.FIELD10 as SupplierInvNo,t41.FIELD11 as SupplierInvDate, 
                                                 t41.FIELD99 as Vtype,t41.Ei_guid as GUID,t52.T52F06 as InvType,t52.T52F11 as PlaceOfSupply,t53.T53F11 as ReasonCode,
                                                 t56.T56F02 as OrgDate,t56.T56F03 as OrgInvNo, t41.FIELD80 AS FlagF80
                                                From RKACCT41 t41 
                                                LEFT JOIN RKACCT52 t52 ON t41.FIELD01 = t52.T52F01 AND t52.T52F03='1'
                                                LEFT JOIN RKACCT53 t53 ON t41.FIELD01 = t53.T53F01
                                                LEFT JOIN RKACCT56 t56 ON t41.FIELD01 = t56.T56F01 Where t41.Field98 != 'A4'
                                                AND ROUND(t41.Field06,2) != 0.00", ref t41);
                }
                else
                {
                    // This variant is used when RKACCT56 is absent. Its column list matches the
                    // first query, so the two results have the same shape.
                    conManager.GetData(@" SELECT t41.FIELD01 as Vno,t41.FIELD02 as Vdate,t41.FIELD14 as Audit,t41.FIELD98 as SubVType,
                                                t41.FIELD12 as InvNo,t41.FIELD10 as SupplierInvNo,'' as SupplierInvDate, 
                                                 t41.FIELD99 as Vtype,t41.Ei_guid as GUID,t52.T52F06 as InvType,t52.T52F11 as PlaceOfSupply,t53.T53F11 as ReasonCode,
                                                 '' as OrgDate,'' as OrgInvNo, t41.FIELD80 AS FlagF80 
                                                From RKACCT41 t41 
                                                LEFT JOIN RKACCT52 t52 ON t41.FIELD01 = t52.T52F01 AND t52.T52F03='1'
                                                LEFT JOIN RKACCT53 t53 ON t41.FIELD01 = t53.T53F01
                                                Where t41.Field98 != 'A4' AND ROUND(t41.Field06,2) != 0.00", ref t41);
                }
                return t41;

            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }
        /// <summary>
        /// Reads two columns from RKACCT40 when rkacct40.dbf exists in filePath. Otherwise it
        /// returns an empty table, which the caller leaves out.
        /// </summary>
        public DataTable LoadDBFInDataTable_TallyXML_T40()
        {
            try
            {
                DataTable t40 = new DataTable();
                if (File.Exists(Path.Combine(filePath, "rkacct40.dbf")))
                {
                    conManager.GetData("SELECT T40F01,T40F02 From RKACCT40", ref t40);
                }
                return t40;
            }
            catch(Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }
        /// <summary>
        /// Reads the full account master. Every join is a left join, so each account appears even
        /// without address, group, bank or balance rows. An account with several matching rows in
        /// any joined table appears once for each combination.
        /// </summary>
        public DataTable LoadDBFInDataTable_TallyXML_Acct(string dbName)
        {
            try
            {
                DataTable m01 = new DataTable();
                // OPBal is the RKACAMB1 balance rounded to two decimals. It is null when the
                // account has no RKACAMB1 row.
                conManager.GetData(@"SELECT m01.FIELD01 as AcctCode, m01.FIELD02 as LedgerName, m01.FIELD05 as AcctGrpCode,m01.Ei_guid as GUID, 
                                             m01.M01F05 as GSTIN,m01.FIELD34 as PANNO,m01.FIELD07 as AcctName,m01.FIELD22 as GstType,m01.M01F14 as GstRegType,
                                             m02.FIELD02 as Address1, m02.FIELD03 as Address2,
                                             m02.FIELD04 as Address3, m02.FIELD15 as Address4, m02.FIELD05 as City,m02.FIELD07 as PinCode,
                                             m02.FIELD21 as PhoneNo,m02.FIELD35 as MobileNo,m02.FIELD43 as Email,m02.FIELD50 as ContactPerson,
                                             m02.FIELD53 as State,m11.FIELD02 as AcctGrpName,
                                             Round(mb1.MB1F90,2) as OPBal,m01.FIELD08 as IsBill,
                                             m12.M12F05 as IFSC,m12.M12F06 as AcctNo,m12.M12F03 as BranchName,m12.M12F02 as BankName
                                            From RKACCM01 m01 
                                            LEFT JOIN RKACCM02 m02 on m01.FIELD01 = m02.FIELD01
                                            LEFT JOIN RKACCM11 m11 ON m01.Field05 = m11.Field01
                                            LEFT JOIN RKACCM12 m12 ON m01.Field01 = m12.M12F01
                                            LEFT JOIN RKACAMB1 mb1 ON m01.FIELD01 = mb1.MB1F01 ", ref m01);
                return m01;

            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }
        /// <summary>
        /// Reads items with HSN, tax rates and opening stock through the chain RKACCM21 to RKACCM14
        /// to RKACCM18 to RKACCM13. All four variants return the same columns, and the presence of
        /// the stock-group (m26) and stock-category (m27) files decides which columns are real and
        /// which are empty placeholders.
        /// </summary>
        public DataTable LoadDBFInDataTable_TallyXML_Item(string dbName)
        {
            try
            {
                DataTable m21 = new DataTable();
                // Both files present: group and category columns are filled through left joins, so
                // items with neither are still returned.
                if (File.Exists(Path.Combine(filePath, "rkaccm26.dbf")) && File.Exists(Path.Combine(filePath, "rkaccm27.dbf")))
                {
                    // The tax columns SGST, CGST, IGST and Cess, plus OPBal and OPVal, are rounded
                    // to two decimals. Unmatched joins leave them null.
                    conManager.GetData(@"SELECT m21.FIELD01 as ItemCode, m14.M14F03 as TypeOfSupply, m21.FIELD51 as IsBatchWiseON,
                                            m21.FIELD02 as ItemName, m21.Ei_guid as GUID, m18.M18F03 as GSTApplyDate ,m21.Field52 as IsStockReq,
                                            m14.M14F04 as HSNCode, m21.M21F28 as UQC,
                                            Round(mb2.MB2F80,2) as OPBal,Round(mb2.MB2F81,2) as OPVal,
                                            m13.M13F03 as TaxType,
                                            Round(m13.M13F04,2) as SGST,Round(m13.M13F05,2) as CGST,Round(m13.M13F06,2) as IGST,Round(m13.M13F08,2) as Cess,
                                            m26.M26F02 as StkGrpName,m27.M27F02 as StkCatName,m26.M26F01 as StkGrpCode,m27.M27F01 as StkCatCode,
                                            m26.Ei_guid as grp_GUID,m27.Ei_guid as cat_GUID
                                            FROM RKACCM21 m21 
                                            LEFT JOIN RKACCM14 m14 ON m14.M14F01 = m21.M21F27 
                                            LEFT JOIN RKACCM18 m18 ON m18.M18F01 = m14.M14F01 
                                            LEFT JOIN RKACCM13 m13 ON m13.M13F01 = m18.M18F02
                                            LEFT JOIN RKACPMB2 mb2 ON m21.FIELD01 = mb2.MB2F01
                                            LEFT JOIN RKACCM26 m26 ON m21.FIELD11 = m26.M26F01  
                                            LEFT JOIN RKACCM27 m27 ON m21.FIELD12 = m27.M27F01", ref m21);
                }
                else if (File.Exists(Path.Combine(filePath, "rkaccm26.dbf")))
                {
                    // Only rkaccm26.dbf is present: group columns are real, and the category name,
                    // code and GUID are empty strings.
                    conManager.GetData(@"SELECT m21.FIELD01 as ItemCode, m14.M14F03 as TypeOfSupply, m21.FIELD51 as IsBatchWiseON,
                                            m21.FIELD02 as ItemName, m21.Ei_guid as GUID, m18.M18F03 as GSTApplyDate ,m21.Field52 as IsStockReq,
                                            m14.M14F04 as HSNCode, m21.M21F28 as UQC,
                                            Round(mb2.MB2F80,2) as OPBal,Round(mb2.MB2F81,2) as OPVal,
                                            m13.M13F03 as TaxType,
                                            Round(m13.M13F04,2) as SGST,Round(m13.M13F05,2) as CGST,Round(m13.M13F06,2) as IGST,Round(m13.M13F08,2) as Cess,
                                            m26.M26F02 as StkGrpName,'' as StkCatName,m26.M26F01 as StkGrpCode,'' as StkCatCode,
                                            m26.Ei_guid as grp_GUID,'' as cat_GUID
                                            FROM RKACCM21 m21 
                                            LEFT JOIN RKACCM14 m14 ON m14.M14F01 = m21.M21F27 
                                            LEFT JOIN RKACCM18 m18 ON m18.M18F01 = m14.M14F01 
                                            LEFT JOIN RKACCM13 m13 ON m13.M13F01 = m18.M18F02
                                            LEFT JOIN RKACPMB2 mb2 ON m21.FIELD01 = mb2.MB2F01
                                            LEFT JOIN RKACCM26 m26 ON m21.FIELD11 = m26.M26F01  ", ref m21);
                }
                else if (File.Exists(Path.Combine(filePath, "rkaccm27.dbf")))
                {
                    // Only rkaccm27.dbf is present: category columns are real, and the group
                    // columns are empty strings.
                    conManager.GetData(@"SELECT m21.FIELD01 as ItemCode, m14.M14F03 as TypeOfSupply, m21.FIELD51 as IsBatchWiseON,
                                            m21.FIELD02 as ItemName, m21.Ei_guid as GUID, m18.M18F03 as GSTApplyDate ,m21.Field52 as IsStockReq,
                                            m14.M14F04 as HSNCode, m21.M21F28 as UQC,
                                            Round(mb2.MB2F80,2) as OPBal,Round(mb2.MB2F81,2) as OPVal,
                                            m13.M13F03 as TaxType,
                                            Round(m13.M13F04,2) as SGST,Round(m13.M13F05,2) as CGST,Round(m13.M13F06,2) as IGST,Round(m13.M13F08,2) as Cess,
                                            '' as StkGrpName,m27.M27F02 as StkCatName,'' as StkGrpCode,m27.M27F01 as StkCatCode,
                                            '' as grp_GUID,m27.Ei_guid as cat_GUID
                                            FROM RKACCM21 m21 
                                            LEFT JOIN RKACCM14 m14 ON m14.M14F01 = m21.M21F27 
                                            LEFT JOIN RKACCM18 m18 ON m18.M18F01 = m14.M14F01 
                                            LEFT JOIN RKACCM13 m13 ON m13.M13F01 = m18.M18F02
                                            LEFT JOIN RKACPMB2 mb2 ON m21.FIELD01 = mb2.MB2F01
                                            LEFT JOIN RKACCM27 m27 ON m21.FIELD12 = m27.M27F01", ref m21);
                }
                else
                {
                    // Neither file is present: all six group and category columns are empty
                    // strings, and the rest of the query is unchanged.
                    conManager.GetData(@"SELECT m21.FIELD01 as ItemCode, m14.M14F03 as TypeOfSupply, m21.FIELD51 as IsBatchWiseON,
                                            m21.FIELD02 as ItemName, m21.Ei_guid as GUID, m18.M18F03 as GSTApplyDate ,m21.Field52 as IsStockReq,
                                            m14.M14F04 as HSNCode, m21.M21F28 as UQC,
                                            Round(mb2.MB2F80,2) as OPBal,Round(mb2.MB2F81,2) as OPVal,
                                            m13.M13F03 as TaxType,
                                            Round(m13.M13F04,2) as SGST,Round(m13.M13F05,2) as CGST,Round(m13.M13F06,2) as IGST,Round(m13.M13F08,2) as Cess,
                                            '' as StkGrpName,'' as StkCatName,'' as StkGrpCode,'' as StkCatCode,
                                            '' as grp_GUID,'' as cat_GUID
                                            FROM RKACCM21 m21 
                                            LEFT JOIN RKACCM14 m14 ON m14.M14F01 = m21.M21F27 
                                            LEFT JOIN RKACCM18 m18 ON m18.M18F01 = m14.M14F01 
                                            LEFT JOIN RKACCM13 m13 ON m13.M13F01 = m18.M18F02
                                            LEFT JOIN RKACPMB2 mb2 ON m21.FIELD01 = mb2.MB2F01 ", ref m21);
                }
                return m21;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }
        /// <summary>
        /// Reads bill-wise details for voucher entries, keyed by voucher number and entry.
        /// </summary>
        public DataTable LoadDBFInDataTable_TallyXML_Bill(string dbName)
        {
            try
            {
                DataTable t05 = new DataTable();
                // The voucher and entry are compared as one concatenated string. For example,
                // voucher "V1" with entry "001" matches an RKACCT05 row whose FIELD01 and FIELD02
                // join to "V1001". Because it is plain concatenation, the field widths and padding
                // must line up for a match.
                conManager.GetData(@"SELECT t01.FIELD01 as Vno,t01.FIELD03 as AcctCode,t05.FIELD12 as BillCreditPeriod,
                                            t05.FIELD04 as BillType,t05.FIELD10 as Amount,t05.FIELD21 as Particulars1,t05.FIELD23 as Particulars2
                                            From RKACCT01 t01 
                                            JOIN RKACCT05 t05 ON (t01.FIELD01+t01.FIELD09) = (t05.FIELD01+t05.FIELD02)  ORDER BY t01.FIELD09 asc", ref t05);
                return t05;

            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }
        /// <summary>
        /// Reads opening-balance bills for each account from RKACCT05.
        /// </summary>
        public DataTable LoadDBFInDataTable_TallyXML_Bill_ledger(string dbName)
        {
            try
            {
                DataTable t05 = new DataTable();
                // An opening bill row is found through its FIELD01, which is "OPBL" followed by
                // the account code. For example, account "A001" matches "OPBLA001". Accounts with
                // no such row are dropped by the inner join.
                conManager.GetData(@" SELECT m01.FIELD01 as AcctCode, t05.FIELD22 as BillDate,t05.FIELD10 as OPBal,
                                             t05.FIELD21 as Particulars 
                                            FROM RKACCM01 m01 
                                            JOIN RKACCT05 t05 ON ('OPBL' + m01.FIELD01) = t05.FIELD01 ", ref t05);
                return t05;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }
        /// <summary>
        /// Reads batch details for voucher item lines. Both joins are inner joins, so a line
        /// without a matching batch or location is omitted.
        /// </summary>
        public DataTable LoadDBFInDataTable_TallyXML_Batch(string dbName)
        {
            try
            {
                DataTable t11 = new DataTable();
                // The batch is matched on three fields concatenated: item code, batch key and
                // location from RKACCT02 against FIELD08, FIELD01 and FIELD13 of RKACCT11. The
                // location code is then joined again to RKACCM28 for the godown name.
                conManager.GetData(@"SELECT t02.FIELD01 as Vno,t02.FIELD03 as ItemCode,t11.FIELD12 as MFDate,t11.FIELD11 as ExpiryPeriod,t11.FIELD02 as BatchName,
                                            m28.M28F02 as GoDownName,Round(t02.FIELD06,2) as ActualQty,Round(t02.FIELD07,2) as Rate,
                                            Round(t02.FIELD08,2) as Amount,Round(t02.T02F46,2) as t01Amount,t02.FIELD16 as AcctCode
                                           FROM RKACCT02 t02 
                                           JOIN RKACCT11 t11 ON (t02.FIELD03 + t02.FIELD11 + t02.FIELD20) = (t11.FIELD08 + t11.FIELD01 + t11.FIELD13) 
                                           JOIN RKACCM28 m28 ON t11.FIELD13 = m28.M28F01", ref t11);
                return t11;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }
        /// <summary>
        /// Reads opening batch stock by location. Only batches whose item and location both exist
        /// are returned.
        /// </summary>
        public DataTable LoadDBFInDataTable_TallyXML_BatchLoc(string dbName)
        {
            try
            {
                DataTable t11 = new DataTable();
                // The WHERE clause uses Field14 on its own as the condition, so only rows where it
                // is true are kept. OPVal is FIELD03 times FIELD04, rounded; for example, a rate
                // of 12.5 and a quantity of 3 give 37.50.
                conManager.GetData(@" SELECT t11.FIELD08 as ItemCode,t11.FIELD02 as BatchName,Round(t11.FIELD03,2) as OPRate,Round(t11.FIELD04,2) as OPBal,
                                             t11.FIELD12 as MFDate,Round((t11.FIELD03 * t11.FIELD04),2) as OPVal,t11.FIELD11 as ExpiryPeriod,
                                             m21.M21F28 as UQC,m28.M28F02 as GoDownName
                                            FROM RKACCT11 t11 
                                            JOIN RKACCM21 m21 ON t11.FIELD08 = m21.FIELD01
                                            JOIN RKACCM28 m28 ON t11.FIELD13 = m28.M28F01 WHERE t11.Field14 ", ref t11);
                return t11;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;

            }
        }
        /// <summary>
        /// Reads each item's stock group and category, depending on which of rkaccm26.dbf and
        /// rkaccm27.dbf exist. When neither exists, no query runs and an empty table is returned.
        /// </summary>
        public DataTable LoadDBFInDataTable_TallyXML_StkCatGrp(string dbName)
        {
            try
            {
                DataTable m21 = new DataTable();
                // With both files present, both joins are left joins, so every item is returned,
                // including those without a group or category.
                if (File.Exists(Path.Combine(filePath, "rkaccm26.dbf")) && File.Exists(Path.Combine(filePath, "rkaccm27.dbf")))
                {
                    conManager.GetData(@" SELECT m21.Field01 as ItemCode, m21.M21F28 as UQC,m21.FIELD51 as IsBatchWiseON, 
                                                 m26.M26F01 as StkGrpCode,m26.M26F02 as StkGrpName,m26.Ei_guid as grp_GUID,
                                                 m27.M27F01 as StkCatCode,m27.M27F02 as StkCatName,m27.Ei_guid as cat_GUID
                                                FROM RKACCM21 m21 
                                                LEFT JOIN RKACCM26 m26 ON m21.FIELD11 = m26.M26F01  
                                                LEFT JOIN RKACCM27 m27 ON m21.FIELD12 = m27.M27F01", ref m21);
                }
                else if (File.Exists(Path.Combine(filePath, "rkaccm26.dbf")))
                {
                    // With only the group file present, the join is an inner join, so items with
                    // no matching group are dropped. The category columns are empty strings.
                    conManager.GetData(@" SELECT m21.Field01 as ItemCode, m21.M21F28 as UQC,m21.FIELD51 as IsBatchWiseON, 
                                                 m26.M26F01 as StkGrpCode,m26.M26F02 as StkGrpName,m26.Ei_guid as grp_GUID,
                                                 '' as StkCatCode,'' as StkCatName,'' as cat_GUID
                                                FROM RKACCM21 m21 
                                                JOIN RKACCM26 m26 ON m21.FIELD11 = m26.M26F01 ", ref m21);
                }
                else if (File.Exists(Path.Combine(filePath, "rkaccm27.dbf")))
                {
                    // With only the category file present, the join is an inner join, so items
                    // with no matching category are dropped. The group columns are empty strings.
                    conManager.GetData(@" SELECT m21.Field01 as ItemCode, m21.M21F28 as UQC,m21.FIELD51 as IsBatchWiseON, 
                                                 '' as StkGrpCode,'' as StkGrpName,'' as grp_GUID,
                                                 m27.M27F01 as StkCatCode,m27.M27F02 as StkCatName,m27.Ei_guid as cat_GUID
                                                FROM RKACCM21 m21 
                                                JOIN RKACCM27 m27 ON m21.FIELD12 = m27.M27F01", ref m21);
                }
                // Returns the table as filled, or still empty when neither file exists; the master
                // loader then leaves stkCatGrp out.
                return m21;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return null;
            }
        }
    }
}
