/*
 * Builds a side-by-side comparison of up to two saved versions of one voucher and shows it in a
 * dialog. GenerateLogComparisionData reads at most two log rows for the voucher code and
 * deserializes each row's JSON into a VoucherModel keyed by its version number;
 * PrepareLogDataFromDictV2 then turns that dictionary into a DataTable whose rows are labelled
 * fields and whose version columns hold each version's values. Before filling any rows it reorders
 * the expense and utilization lists of the two versions in place, so that matching entries sit at
 * the same list index. It then calls a group of Add* builders chosen by objParameters.EntryType.
 * The builders share one convention: each appends all label rows for a section first, sized to the
 * larger version, then writes each version's values by counting from the section's first row in
 * the order the labels were added.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;

namespace RenteZo
{
    /// <summary>
    /// One instance holds the state of one comparison run. maxVersion, minVersion and dictLog are
    /// filled as side effects of GenerateLogComparisionData, and the constructor does not reset
    /// them.
    /// </summary>
    public class ReportHandlerV1
    {
        /// <summary>
        /// Supplies the database path, voucher code, compare version, entry type, sub-voucher type
        /// and layout flags. PrepareLogDataFromDictV2 also writes Action back into it ("A", "D" or
        /// "E"), and the dialog receives the same object.
        /// </summary>
        private ModelClass.Parameters objParameters;
        /// <summary>
        /// Highest version key among the loaded rows. It starts at 0 and is set while the version
        /// columns are created, and it names the newest column in every later lookup.
        /// </summary>
        private int maxVersion;
        /// <summary>
        /// The other loaded version key. It stays 0 when only one log row matched, and several
        /// steps test for 0 to tell a single-version log from a two-version comparison.
        /// </summary>
        private int minVersion;
        /// <summary>
        /// Version number to deserialized snapshot, filled by GetLogDictionary and passed to the
        /// dialog as well. It is never cleared, and Dictionary.Add throws on a repeated key, so
        /// each version can be loaded only once per instance.
        /// </summary>
        Dictionary<int, ModelClass.VoucherModel> dictLog = new Dictionary<int, ModelClass.VoucherModel>();
        /// <summary>
        /// Only stores the parameters; no data is read until GenerateLogComparisionData or ShowLog
        /// is called.
        /// </summary>
        public ReportHandlerV1(ModelClass.Parameters objParameters)
        {
            this.objParameters = objParameters;
        }

        /// <summary>
        /// C# evaluates arguments left to right. GenerateLogComparisionData() therefore runs first
        /// and sets maxVersion, minVersion and dictLog before those fields are read for the next
        /// arguments. Reordering the arguments would pass the initial zeros and an empty
        /// dictionary. ShowDialog keeps the call open until the form closes.
        /// </summary>
        public void ShowLog()
        {
            GUI.frmLogReportV1 objFrm = new GUI.frmLogReportV1(GenerateLogComparisionData(), maxVersion, minVersion, dictLog, objParameters);
            objFrm.ShowDialog();
        }

        /// <summary>
        /// Loads the log rows, builds the version dictionary, then lays it out as the comparison
        /// table. As a side effect it sets maxVersion, minVersion, dictLog and
        /// objParameters.Action.
        /// </summary>
        public DataTable GenerateLogComparisionData()
        {
            DbHandler objDb = new DbHandler(objParameters.YearPath);
            // Picks rows for this voucher code whose T64F03 is not above LogCompareVersion and
            // whose T64F02 is not 'N', newest first, capped at two. Example: stored versions 3, 5
            // and 7 with LogCompareVersion 6 give 5 then 3. Single quotes in the code are doubled
            // so the literal stays one string. The version number itself is concatenated as-is.
            var data = objDb.GetData("SELECT TOP 2 * " +
                                    "FROM RKACCT64 WHERE T64F02!='N' AND T64F03 <= " + objParameters.LogCompareVersion + " AND T64F01='" + (objParameters.VoucherCode + "").Replace("'", "''") + "' ORDER BY T64F03 DESC");
            // The dictionary keeps the query's descending order: the newer version is inserted
            // first. PrepareLogDataFromDictV2 relies on that order when it assigns maxVersion and
            // minVersion.
            var objDict = GetLogDictionary(data);
            return PrepareLogDataFromDictV2(objDict);
        }

        /// <summary>
        /// Adds one entry per row into the dictLog field and returns that same field, so the caller
        /// and the dialog see one shared dictionary.
        /// </summary>
        Dictionary<int, ModelClass.VoucherModel> GetLogDictionary(DataTable jsonData)
        {
            foreach (DataRow dr in jsonData.Rows)
            {
                // T64F05 holds the whole voucher snapshot as JSON. Convert.ToString turns a DBNull
                // cell into an empty string rather than throwing.
                ModelClass.VoucherModel vouData = JsonConvert.DeserializeObject<ModelClass.VoucherModel>(Convert.ToString(dr["T64F05"]));
                vouData.vouSource = dr["T64F06"].ConvertToString();
                // T64F03 is the version number and becomes the key, and later the name of that
                // version's DataTable column.
                dictLog.Add(Convert.ToInt32(dr["T64F03"]), vouData);
            }
            return dictLog;
        }

        /// <summary>
        /// Returns the grid data. Column 0 (rowType) marks header rows with "G", "B" or "F" and
        /// plain field rows with "". Columns p1 and p2 hold the row labels. The remaining columns,
        /// named by version number, hold that version's value for the row. The section builders
        /// append rows and then index them by position, so each one's write order must match its
        /// label order.
        /// </summary>
        DataTable PrepareLogDataFromDictV2(Dictionary<int, ModelClass.VoucherModel> objDict)
        {
            // Columns added by name only default to the string type, so every amount or date
            // assigned later is stored as its text form.
            DataTable dtLog = new DataTable();
            dtLog.Columns.Add("rowType");
            dtLog.Columns.Add("p1");
            dtLog.Columns.Add("p2");
            // Rows arrive newest first, so the first key is greater than the initial 0 and becomes
            // maxVersion, and the second is smaller and becomes minVersion. Example: keys 7 then 5
            // give maxVersion 7 and minVersion 5. With only key 7, minVersion stays 0.
            foreach (int key in objDict.Keys)
            {
                if (key > maxVersion)
                    maxVersion = key;
                else
                    minVersion = key;
                // Each version gets a column named by its number, in dictionary order, so the
                // newer version's column comes first.
                dtLog.Columns.Add(key.ToString());
            }
            // This needs at least one log row: with none, maxVersion stays 0 and objDict[0] throws
            // KeyNotFoundException. The action of the newest version decides the layout. For an
            // add, an extra empty column "0" is always appended.
            if (objDict[maxVersion].action.ToUpper() == "ADD")
            {
                dtLog.Columns.Add("0");
                // Action is read again by the final loop below and is left on objParameters for
                // the dialog.
                objParameters.Action = "A";
            }
            else if (objDict[maxVersion].action.ToUpper() == "DELETE")
            {
                // A delete with no earlier saved version also needs the "0" column, for the
                // older side of the grid and the export.
                if (minVersion == 0)
                    dtLog.Columns.Add("0");
                objParameters.Action = "D";
            }
            else
            {
                // Any other action counts as an edit ("E"). A single saved version gets the empty
                // "0" column as its counterpart.
                if (minVersion == 0)
                    dtLog.Columns.Add("0");
                objParameters.Action = "E";
            }
            // Alignment only makes sense with two versions. It rewrites the lists inside the
            // deserialized models, and the Add* builders below read those same lists, so it must
            // run before them.
            if (minVersion != 0 && maxVersion != 0)
            {
                // Both expense lists must exist. ProcessVouExpensesOrder indexes them without a
                // further null check on the shorter side.
                if (objDict[maxVersion].voucherdet.expd != null && objDict[minVersion].voucherdet.expd != null)
                    ProcessVouExpensesOrder(objDict);
                // Item expense lists are aligned per item position, only over the item indexes
                // both versions have.
                if (objDict[maxVersion].voucherdet.items != null && objDict[minVersion].voucherdet.items != null)
                    ProcessItemExpensesOrder(objDict);
            }
            // Each entry type has its own pair of builders. The first builder of each pair is the
            // first to add rows, which is why the voucher-detail builders can start writing at
            // fixed row 1 under their header at row 0.
            if (objParameters.EntryType == "A")
            {
                AddVoucherDetails_A(objDict, dtLog);
                AddVoucherAccountDetails_A(objDict, dtLog);
            }
            else if (objParameters.EntryType == "P")
            {
                AddVoucherDetails_P(objDict, dtLog);
                AddItemDetails_P(objDict, dtLog);
            }
            else if (objParameters.EntryType == "C")
            {
                AddVoucherDetails_C(objDict, dtLog);
                AddVoucherCommDetails_C(objDict, dtLog);
            }
            else if (objParameters.EntryType == "J")
            {
                // Entry type J reuses the A voucher header builder. AddVoucherDetails_A checks for
                // "J" itself to add its extra Type row.
                AddVoucherDetails_A(objDict, dtLog);
                AddVoucherAccountDetails_J(objDict, dtLog);
            }
            else if (objParameters.EntryType == "R")
            {
                AddVoucherDetails_R(objDict, dtLog);
                AddVoucherAccountDetails_R(objDict, dtLog);
            }
            else if (objParameters.EntryType == "U")
            {
                // Utilization lists are aligned only when two versions exist.
                // AddVoucherAccountDetails_U sizes its rows from the newest version alone, and the
                // alignment makes both lists the same length.
                if (minVersion != 0 && maxVersion != 0)
                {
                    ProcessUtilizationOrder(objDict);
                }
                AddVoucherDetails_U(objDict, dtLog);
                AddVoucherAccountDetails_U(objDict, dtLog);
            }
            else
            {
                AddVoucherDetails(objDict, dtLog);
                AddVoucherExpenseDetails(objDict, dtLog);
                AddItemDetails(objDict, dtLog);
                AddVoucherAccountDetails(objDict, dtLog);
                AddVoucherCommDetails(objDict, dtLog);
            }
            // Every layout except U ends with one "F" row holding each version's bill amount.
            if (objParameters.EntryType != "U")
            {
                AddVoucherAmountRow(objDict, dtLog);
            }
            // Adjusts the label columns for the action. "D" blanks the newest version's values and
            // p2. "A" moves the label into p2 when p2 is empty and then clears p1. For an edit, a
            // row with only p1 set gets it copied into p2; otherwise p2 is copied over p1.
            // Example: p1 "Freight A/c", p2 "Packing A/c" becomes both "Packing A/c".
            foreach (DataRow dr in dtLog.Rows)
            {
                if (objParameters.Action == "D")
                {
                    dr[maxVersion.ToString()] = "";
                    dr["p2"] = "";
                }
                else if (objParameters.Action == "A")
                {
                    if (String.IsNullOrWhiteSpace(Convert.ToString(dr["p2"])))
                        dr["p2"] = dr["p1"];
                    dr["p1"] = "";
                }
                else
                {
                    if (String.IsNullOrWhiteSpace(Convert.ToString(dr["p2"])) && !String.IsNullOrWhiteSpace(Convert.ToString(dr["p1"])))
                        dr["p2"] = dr["p1"];
                    else
                        dr["p1"] = dr["p2"];
                }
            }
            return dtLog;
        }

        /// <summary>
        /// Adds a single row. Each version with a non-null account list writes its billAmt into
        /// that row. rowId is reset to startRow for each version, so every value lands on the same
        /// row.
        /// </summary>
        void AddVoucherAmountRow(Dictionary<int, ModelClass.VoucherModel> objDict, DataTable dtLog)
        {
            int startRow = dtLog.Rows.Count;
            int rowId;
            // The object array fills the first two columns: rowType "F" and p1 "Voucher Amount".
            dtLog.Rows.Add(new object[] { "F", "Voucher Amount" });
            foreach (var item in objDict)
            {
                rowId = startRow;
                // The presence of the account list, not of billAmt, decides whether a version's
                // amount is shown.
                if (item.Value.voucherdet.vouaccdet != null)
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.billAmt;
            }
        }

        /// <summary>
        /// Header fields for entry types A and J. Row 0 is the "Voucher Details" header, so values
        /// start at row 1 and must follow the label order exactly. The optional rows are added and
        /// written under the same conditions, which keeps the indexes equal.
        /// </summary>
        void AddVoucherDetails_A(Dictionary<int, ModelClass.VoucherModel> objDict, DataTable dtLog)
        {
            dtLog.Rows.Add(new object[] { "G", "Voucher Details" });
            dtLog.Rows.Add("", "Voucher No");
            dtLog.Rows.Add("", "Voucher Date");
            dtLog.Rows.Add("", "Bill_Doc_Chq_No");
            dtLog.Rows.Add("", "Bill_Doc_Chq_Date");
            // Adds the Type row only for J, the other entry type routed here.
            if (objParameters.EntryType == "J")
            {
                dtLog.Rows.Add("", "Type");
            }
            if (objParameters.IsMultiCurrency)
            {
                dtLog.Rows.Add("", "Forex Currency");
                dtLog.Rows.Add("", "Forex Conversion");
            }
            foreach (var item in objDict)
            {
                // Fixed start at row 1 is valid only because this builder runs on an empty table.
                int rowId = 1;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.vouNo;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.vouDate;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.bill_Doc_No;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.bill_Doc_Date;
                if (objParameters.EntryType == "J")
                {
                    // The row shows the tax_retail code translated by GetVouTypeDesc. Unknown
                    // codes show as an empty cell.
                    dtLog.Rows[rowId++][item.Key.ToString()] = GetVouTypeDesc(item.Value.voucherdet.tax_retail);
                }
                if (objParameters.IsMultiCurrency)
                {
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.forexCurrency;
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.ForexExRate;
                }
            }
        }

        /// <summary>
        /// Builds two account sections, each as label/amount row pairs. The first is for lines
        /// whose crdr equals one side, the second for the other side. The side comes from
        /// subVouType of the first dictionary entry, which is the newest version. Each version
        /// writes its matching lines pair by pair from the section's first row, so line n of both
        /// versions shares rows.
        /// </summary>
        void AddVoucherAccountDetails_A(Dictionary<int, ModelClass.VoucherModel> objDict, DataTable dtLog)
        {
            // "BP,CP".Contains is a substring test on that string, so "BP" or "CP" selects Credit
            // and "Cr". Example: "BR" is not contained, so this section becomes Debit with "Db".
            dtLog.Rows.Add(new string[] { "G", ("BP,CP".Contains(objDict.ElementAt(0).Value.voucherdet.subVouType) ? "Credit " : "Debit ") + "Details" });
            string crdr = ("BP,CP".Contains(objDict.ElementAt(0).Value.voucherdet.subVouType) ? "Cr" : "Db");
            // Both counters start at the "Bank/Cash" row about to be added. rowDebitId stays fixed
            // as the section start, and rowCreditId is the moving cursor.
            int rowCreditId = dtLog.Rows.Count;
            int rowDebitId = dtLog.Rows.Count;
            dtLog.Rows.Add("", "Bank/Cash");
            dtLog.Rows.Add("", "Bank/Cash Amount");
            // Largest number of Cr lines and of Db lines over all versions, so the section has
            // room for the longer version. Versions without an account list are skipped.
            int maxCreditRow = 0;
            int maxDebitRow = 0;
            foreach (var item in objDict)
            {
                if (item.Value.voucherdet.vouaccdet == null) continue;
                int creditRowCount = item.Value.voucherdet.vouaccdet.Where(x => x.crdr == "Cr").Count();
                int debitRowCount = item.Value.voucherdet.vouaccdet.Where(x => x.crdr == "Db").Count();
                if (creditRowCount > maxCreditRow)
                    maxCreditRow = creditRowCount;
                if (debitRowCount > maxDebitRow)
                    maxDebitRow = debitRowCount;
            }
            // The Bank/Cash pair already holds the first line, so only max-1 extra pairs are
            // added. Example: 3 Cr lines in the longer version with crdr "Cr" gives 2 extra pairs,
            // 6 rows in all.
            for (int i = 1; i < (crdr == "Cr" ? maxCreditRow : maxDebitRow); i++)
            {
                dtLog.Rows.Add("", "Extra Account");
                dtLog.Rows.Add("", "Extra Amount");
            }
            // Each version restarts at the section start and fills one pair per matching line in
            // list order. Lines of the other side are skipped here and shown in the second
            // section.
            foreach (var item in objDict)
            {
                rowCreditId = rowDebitId;
                if (item.Value.voucherdet.vouaccdet != null)
                {
                    foreach (var dr in item.Value.voucherdet.vouaccdet)
                    {
                        if (dr.crdr == crdr)
                        {
                            dtLog.Rows[rowCreditId++][item.Key.ToString()] = dr.accName;
                            dtLog.Rows[rowCreditId++][item.Key.ToString()] = dr.accAmt;
                        }
                    }
                }
            }
            // Second section, chosen by the substring test against "BR,CR". For "BP" this gives
            // Debit and for "BR" Credit, the opposite of the first section. The max counts
            // computed above are reused.
            dtLog.Rows.Add(new string[] { "G", ("BR,CR".Contains(objDict.ElementAt(0).Value.voucherdet.subVouType) ? "Credit " : "Debit ") + "Details" });
            crdr = ("BR,CR".Contains(objDict.ElementAt(0).Value.voucherdet.subVouType) ? "Cr" : "Db");
            rowCreditId = dtLog.Rows.Count;
            rowDebitId = dtLog.Rows.Count;
            dtLog.Rows.Add("", "Opp. A/c.");
            dtLog.Rows.Add("", "Opp. A/c. Amount");
            for (int i = 1; i < (crdr == "Cr" ? maxCreditRow : maxDebitRow); i++)
            {
                dtLog.Rows.Add("", "Extra Account");
                dtLog.Rows.Add("", "Extra Amount");
            }
            foreach (var item in objDict)
            {
                rowCreditId = rowDebitId;
                if (item.Value.voucherdet.vouaccdet != null)
                {
                    foreach (var dr in item.Value.voucherdet.vouaccdet)
                    {
                        if (dr.crdr == crdr)
                        {
                            dtLog.Rows[rowCreditId++][item.Key.ToString()] = dr.accName;
                            dtLog.Rows[rowCreditId++][item.Key.ToString()] = dr.accAmt;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Header fields for entry type C. Row 1 onward is written in the same order as the labels,
        /// with the same conditions deciding the optional rows in both passes.
        /// </summary>
        void AddVoucherDetails_C(Dictionary<int, ModelClass.VoucherModel> objDict, DataTable dtLog)
        {
            dtLog.Rows.Add(new object[] { "G", "Voucher Details" });
            dtLog.Rows.Add("", "Voucher Number");
            dtLog.Rows.Add("", "Voucher Date");
            dtLog.Rows.Add("", "Bill/Doc No");
            dtLog.Rows.Add("", "Bill/Doc Date");
            // Sub-voucher types B1 and A5 have no original bill or cash/debit rows. The write loop
            // checks the same two codes to stay aligned.
            if (objParameters.SubVoucherType != "B1" && objParameters.SubVoucherType != "A5")
            {
                dtLog.Rows.Add("", "Original Bill No");
                dtLog.Rows.Add("", "Original Bill Date");
                dtLog.Rows.Add("", "Cash/Debit");
            }
            // The party rows are added if any version has party details. A version without them
            // leaves those rows blank, and the rows below it keep the same index for every
            // version.
            Boolean accdet = false;
            foreach (var item in objDict)
            {
                if (item.Value.voucherdet.acctd != null)
                    accdet = true;
            }
            if (accdet)
            {
                dtLog.Rows.Add("", "Party Name");
                dtLog.Rows.Add("", "Party Reg. Type");
                dtLog.Rows.Add("", "GST No.");
                dtLog.Rows.Add("", "PAN No.");
            }
            dtLog.Rows.Add("", "Invoice Type");
            if (objParameters.SubVoucherType == "N6" || objParameters.SubVoucherType == "N7")
            {
                dtLog.Rows.Add("", "Effect");
            }
            dtLog.Rows.Add("", "Tax/Bill of Supply");
            dtLog.Rows.Add("", "POS");
            if (objParameters.IsMultiCurrency)
            {
                dtLog.Rows.Add("", "Forex Currency");
                dtLog.Rows.Add("", "Forex Conversion");
            }
            // rowId restarts at 1 for every version, just under the header row 0 that this builder
            // added first.
            int rowId = 0;
            foreach (var item in objDict)
            {
                rowId = 1;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.vouNo;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.vouDate;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.bill_Doc_No;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.bill_Doc_Date;
                if (objParameters.SubVoucherType != "B1" && objParameters.SubVoucherType != "A5")
                {
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.originalBillNo;
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.originalInvDate;
                    // Any cash_debit value other than "C", null included, is shown as "Debit".
                    dtLog.Rows[rowId++][item.Key.ToString()] = (item.Value.voucherdet.cash_debit == "C" ? "Cash" : "Debit");
                }
                // A version without party details must still step over the four party rows when
                // they exist, or every later value would shift up by four.
                if (accdet && item.Value.voucherdet.acctd != null)
                {
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.acctd.accName;
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.acctd.regType;
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.acctd.gstin;
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.acctd.pan;
                }
                else if (accdet)
                    rowId += 4;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.invTypeNm;
                if (objParameters.SubVoucherType == "N6" || objParameters.SubVoucherType == "N7")
                {
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.cndn_effect;
                }
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.tax_retail;
                // POS is shown as state code and state name joined by a hyphen.
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.stCode + "-" + item.Value.voucherdet.stName;
                if (objParameters.IsMultiCurrency)
                {
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.forexCurrency;
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.ForexExRate;
                }
            }
        }

        /// <summary>
        /// Commodity entries for entry type C, then round-off rows. Each entry gets a 21-row block:
        /// an "Entry-n" header, 19 field rows and a "Total Item Amount" row. Versions write entry n
        /// into block n by position.
        /// </summary>
        void AddVoucherCommDetails_C(Dictionary<int, ModelClass.VoucherModel> objDict, DataTable dtLog)
        {
            // Largest commodity list over all versions; versions with no list count as 0.
            int maxRow = 0;
            foreach (var item in objDict)
            {
                if (item.Value.voucherdet.commdet != null)
                    if (item.Value.voucherdet.commdet.Count > maxRow)
                        maxRow = item.Value.voucherdet.commdet.Count;
            }
            // With no commodity entries anywhere, neither the header nor any block is added.
            if (maxRow > 0)
            {
                dtLog.Rows.Add(new object[] { "G", "Details" });
            }
            // Index of the first "Entry-1" header. Block n starts at startRow + 21 * (n - 1).
            int startRow = dtLog.Rows.Count;
            for (int i = 0; i < maxRow; i++)
            {
                dtLog.Rows.Add(new object[] { "G", "Entry-" + (i + 1).ToString() });
                dtLog.Rows.Add("", "Account Name");
                dtLog.Rows.Add("", "GST Commodity Name");
                dtLog.Rows.Add("", "HSN/SAC Code");
                dtLog.Rows.Add("", "GST Slab");
                dtLog.Rows.Add("", "Commodity Type");
                dtLog.Rows.Add("", "Assessable Amount");
                dtLog.Rows.Add("", "Central Tax A/c");
                dtLog.Rows.Add("", "Central Tax %");
                dtLog.Rows.Add("", "Central Tax Amount");
                dtLog.Rows.Add("", "State/UT Tax A/c");
                dtLog.Rows.Add("", "State/UT Tax %");
                dtLog.Rows.Add("", "State/UT Tax Amount");
                dtLog.Rows.Add("", "Integrated Tax A/c");
                dtLog.Rows.Add("", "Integrated Tax %");
                dtLog.Rows.Add("", "Integrated Tax Amount");
                dtLog.Rows.Add("", "Cess A/c");
                dtLog.Rows.Add("", "Cess %");
                dtLog.Rows.Add("", "Cess Amount");
                dtLog.Rows.Add("", "GST NRCM %");
                dtLog.Rows.Add("B", "Total Item Amount");
            }
            int rowId = 0;
            foreach (var item in objDict)
            {
                // Each version starts again at the first block.
                rowId = startRow;
                if (item.Value.voucherdet.commdet != null)
                {
                    foreach (var dr in item.Value.voucherdet.commdet)
                    {
                        // Steps over the "Entry-n" header row before writing that entry's 20
                        // values.
                        rowId++;
                        dtLog.Rows[rowId++][item.Key.ToString()] = dr.spAccName;
                        // A blank commodity name is shown as "None".
                        dtLog.Rows[rowId++][item.Key.ToString()] = String.IsNullOrWhiteSpace(dr.commName) ? "None" : dr.commName;
                        dtLog.Rows[rowId++][item.Key.ToString()] = dr.hsnCode;
                        dtLog.Rows[rowId++][item.Key.ToString()] = dr.gstSlab;
                        // commType "S" shows "Service"; anything else shows "Goods".
                        dtLog.Rows[rowId++][item.Key.ToString()] = dr.commType == "S" ? "Service" : "Goods";
                        dtLog.Rows[rowId++][item.Key.ToString()] = dr.accessibleAmt;
                        dtLog.Rows[rowId++][item.Key.ToString()] = dr.cgstExpAcc;
                        dtLog.Rows[rowId++][item.Key.ToString()] = dr.cgstExpPer;
                        dtLog.Rows[rowId++][item.Key.ToString()] = dr.cgstExpAmt;
                        dtLog.Rows[rowId++][item.Key.ToString()] = dr.sgstExpAcc;
                        dtLog.Rows[rowId++][item.Key.ToString()] = dr.sgstExpPer;
                        dtLog.Rows[rowId++][item.Key.ToString()] = dr.sgstExpAmt;
                        dtLog.Rows[rowId++][item.Key.ToString()] = dr.igstExpAcc;
                        dtLog.Rows[rowId++][item.Key.ToString()] = dr.igstExpPer;
                        dtLog.Rows[rowId++][item.Key.ToString()] = dr.igstExpAmt;
                        dtLog.Rows[rowId++][item.Key.ToString()] = dr.cessExpAcc;
                        dtLog.Rows[rowId++][item.Key.ToString()] = dr.cessExpPer;
                        dtLog.Rows[rowId++][item.Key.ToString()] = dr.cessExpAmt;
                        dtLog.Rows[rowId++][item.Key.ToString()] = dr.gstRcmPer;
                        // The total adds the tax amounts to the assessable amount. Example: 1000 +
                        // 90 + 90 + 0 + 0 gives 1180.
                        dtLog.Rows[rowId++][item.Key.ToString()] = dr.accessibleAmt + dr.cgstExpAmt + dr.sgstExpAmt + dr.igstExpAmt + dr.cessExpAmt;
                    }
                }

            }
            // The round-off rows are added when any version has an expense with expType "R".
            Boolean expDr = false;
            foreach (var item in objDict)
            {
                if (item.Value.voucherdet.expd != null && item.Value.voucherdet.expd.Where(x => x.expType == "R").Count() > 0)
                {
                    expDr = true;
                    break;
                }
            }
            if (expDr)
            {
                startRow = dtLog.Rows.Count;
                dtLog.Rows.Add("", "Round Off A/c");
                dtLog.Rows.Add("", "Round Off Amount");
                foreach (var item in objDict)
                {
                    rowId = startRow;
                    // Only the first "R" expense of each version is shown. A version without one
                    // leaves both rows blank.
                    var dr = item.Value.voucherdet.expd == null ? null : item.Value.voucherdet.expd.Where(x => x.expType == "R").FirstOrDefault();
                    if (dr != null)
                    {
                        dtLog.Rows[rowId++][item.Key.ToString()] = dr.expAcc;
                        dtLog.Rows[rowId++][item.Key.ToString()] = dr.expAmt;
                    }
                }
            }
        }

        /// <summary>
        /// Account lines for entry type J. Each credit line gets a 3-row block ("Entry-n" header,
        /// Account Name, Amount) under "Credit Details", and each debit line the same under "Debit
        /// Details". Block counts come from the largest Cr and Db counts over all versions.
        /// </summary>
        void AddVoucherAccountDetails_J(Dictionary<int, ModelClass.VoucherModel> objDict, DataTable dtLog)
        {
            dtLog.Rows.Add(new object[] { "G", "Credit Details" });
            // rowDebitId marks the first row after the section header and stays fixed; rowCreditId
            // is the cursor that each version resets to it.
            int rowCreditId = dtLog.Rows.Count;
            int rowDebitId = dtLog.Rows.Count;
            int maxCreditRow = 0;
            int maxDebitRow = 0;
            foreach (var item in objDict)
            {
                if (item.Value.voucherdet.vouaccdet == null) continue;
                int creditRowCount = item.Value.voucherdet.vouaccdet.Where(x => x.crdr == "Cr").Count();
                int debitRowCount = item.Value.voucherdet.vouaccdet.Where(x => x.crdr == "Db").Count();
                if (creditRowCount > maxCreditRow)
                    maxCreditRow = creditRowCount;
                if (debitRowCount > maxDebitRow)
                    maxDebitRow = debitRowCount;
            }
            // One block per credit line of the version with the most credit lines.
            for (int i = 1; i <= maxCreditRow; i++)
            {
                dtLog.Rows.Add(new object[] { "G", "Entry-" + i.ToString() });
                dtLog.Rows.Add("", "Account Name");
                dtLog.Rows.Add("", "Amount");
            }
            foreach (var item in objDict)
            {
                rowCreditId = rowDebitId;
                if (item.Value.voucherdet.vouaccdet != null)
                {
                    foreach (var dr in item.Value.voucherdet.vouaccdet)
                    {
                        if (dr.crdr == "Cr")
                        {
                            // Steps over the "Entry-n" header so the name and amount land on the
                            // two rows below it.
                            rowCreditId++;
                            dtLog.Rows[rowCreditId++][item.Key.ToString()] = dr.accName;
                            dtLog.Rows[rowCreditId++][item.Key.ToString()] = dr.accAmt;
                        }
                    }
                }

            }
            // The debit section starts after all credit blocks. The cursor and its start are reset
            // to the current row count before the debit blocks are added.
            dtLog.Rows.Add(new object[] { "G", "Debit Details" });
            rowCreditId = dtLog.Rows.Count;
            rowDebitId = dtLog.Rows.Count;
            for (int i = 1; i <= maxDebitRow; i++)
            {
                dtLog.Rows.Add(new object[] { "G", "Entry-" + i.ToString() });
                dtLog.Rows.Add("", "Account Name");
                dtLog.Rows.Add("", "Amount");
            }
            foreach (var item in objDict)
            {
                rowCreditId = rowDebitId;
                if (item.Value.voucherdet.vouaccdet != null)
                {
                    foreach (var dr in item.Value.voucherdet.vouaccdet)
                    {
                        if (dr.crdr == "Db")
                        {
                            rowCreditId++;
                            dtLog.Rows[rowCreditId++][item.Key.ToString()] = dr.accName;
                            dtLog.Rows[rowCreditId++][item.Key.ToString()] = dr.accAmt;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Header fields for entry type R: ten fixed rows and two optional forex rows. Values are
        /// written from row 1 in the same order as the labels.
        /// </summary>
        void AddVoucherDetails_R(Dictionary<int, ModelClass.VoucherModel> objDict, DataTable dtLog)
        {
            dtLog.Rows.Add(new object[] { "G", "Voucher Details" });
            dtLog.Rows.Add("", "Voucher Number");
            dtLog.Rows.Add("", "Voucher Date");
            dtLog.Rows.Add("", "Doc/Chq_No");
            dtLog.Rows.Add("", "Doc/Chq_Date");
            dtLog.Rows.Add("", "GST Type");
            dtLog.Rows.Add("", "GST Commodity Name");
            dtLog.Rows.Add("", "HSN/SAC Code");
            dtLog.Rows.Add("", "GST Slab");
            dtLog.Rows.Add("", "Commodity Type");
            dtLog.Rows.Add("", "ITC?");
            if (objParameters.IsMultiCurrency)
            {
                dtLog.Rows.Add("", "Forex Currency");
                dtLog.Rows.Add("", "Forex Conversion");
            }
            int rowId = 0;
            foreach (var item in objDict)
            {
                // Restarts at row 1 for each version; this builder runs first, so row 0 is its
                // header.
                rowId = 1;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.vouNo;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.vouDate;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.bill_Doc_No;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.bill_Doc_Date;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.gsttype;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.rcmCommName;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.rcmHsnCode;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.rcmSlabName;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.rcmCommType;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.IS_ITC;
                if (objParameters.IsMultiCurrency)
                {
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.forexCurrency;
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.ForexExRate;
                }
            }
        }

        /// <summary>
        /// Account rows for entry type R. The credit section has 11 fixed rows: a Bank/Cash pair
        /// and three tax triples of account, percentage and amount. The debit section grows with
        /// the largest number of Db lines.
        /// </summary>
        void AddVoucherAccountDetails_R(Dictionary<int, ModelClass.VoucherModel> objDict, DataTable dtLog)
        {
            dtLog.Rows.Add(new object[] { "G", "Credit Details" });
            // Both counters point at the "Bank/Cash" row. rowDebitId stays fixed and rowCreditId
            // is reset to it for each version.
            int rowCreditId = dtLog.Rows.Count;
            int rowDebitId = dtLog.Rows.Count;
            dtLog.Rows.Add("", "Bank/Cash");
            dtLog.Rows.Add("", "Bank/Cash Amount");
            dtLog.Rows.Add("", "Central Tax A/c");
            dtLog.Rows.Add("", "Central Tax %");
            dtLog.Rows.Add("", "Central Tax Amount");
            dtLog.Rows.Add("", "State/UT Tax A/c");
            dtLog.Rows.Add("", "State/UT Tax %");
            dtLog.Rows.Add("", "State/UT Tax Amount");
            dtLog.Rows.Add("", "Integrated Tax A/c");
            dtLog.Rows.Add("", "Integrated Tax %");
            dtLog.Rows.Add("", "Integrated Tax Amount");
            foreach (var item in objDict)
            {
                rowCreditId = rowDebitId;
                if (item.Value.voucherdet.vouaccdet != null)
                {
                    foreach (var dr in item.Value.voucherdet.vouaccdet)
                    {
                        if (dr.crdr == "Cr")
                        {
                            dtLog.Rows[rowCreditId++][item.Key.ToString()] = dr.accName;
                            dtLog.Rows[rowCreditId++][item.Key.ToString()] = dr.accAmt;
                            // Only the first Cr line fills the Bank/Cash pair; further Cr lines
                            // are not shown.
                            break;
                        }
                    }
                }
                // The tax triples always start two rows below the Bank/Cash row, whether or not a
                // Cr line was written.
                rowCreditId = rowDebitId + 2;
                // A missing expense list is treated as empty, so all three triples are skipped
                // rather than dereferencing null.
                var expd = item.Value.voucherdet.expd ?? new List<ModelClass.ExpenseDetails>();
                // The expense with expId "GAS00001" fills the Central Tax rows; "GAS00002" and
                // "GAS00003" below fill the State/UT and Integrated rows.
                var cgst = expd.Where(x => x.expId == "GAS00001").FirstOrDefault();
                if (cgst != null)
                {
                    dtLog.Rows[rowCreditId++][item.Key.ToString()] = cgst.expAcc;
                    dtLog.Rows[rowCreditId++][item.Key.ToString()] = cgst.expPerc;
                    dtLog.Rows[rowCreditId++][item.Key.ToString()] = cgst.expAmt;
                }
                else
                {
                    // Skipping the three rows keeps the next triple on its own labels when this
                    // tax is absent.
                    rowCreditId += 3;
                }
                var sgst = expd.Where(x => x.expId == "GAS00002").FirstOrDefault();
                if (sgst != null)
                {
                    dtLog.Rows[rowCreditId++][item.Key.ToString()] = sgst.expAcc;
                    dtLog.Rows[rowCreditId++][item.Key.ToString()] = sgst.expPerc;
                    dtLog.Rows[rowCreditId++][item.Key.ToString()] = sgst.expAmt;
                }
                else
                {
                    rowCreditId += 3;
                }
                var igst = expd.Where(x => x.expId == "GAS00003").FirstOrDefault();
                if (igst != null)
                {
                    dtLog.Rows[rowCreditId++][item.Key.ToString()] = igst.expAcc;
                    dtLog.Rows[rowCreditId++][item.Key.ToString()] = igst.expPerc;
                    dtLog.Rows[rowCreditId++][item.Key.ToString()] = igst.expAmt;
                }
                else
                {
                    rowCreditId += 3;
                }
            }
            // Debit section header; the cursor start moves to the first row after it.
            dtLog.Rows.Add(new object[] { "G", "Debit Details" });
            rowCreditId = dtLog.Rows.Count;
            rowDebitId = dtLog.Rows.Count;
            // Largest Db count over versions. Versions without an account list are skipped.
            int maxDebitRow = 0;
            foreach (var item in objDict)
            {
                if (item.Value.voucherdet.vouaccdet == null) continue;
                int debitRowCount = item.Value.voucherdet.vouaccdet.Where(x => x.crdr == "Db").Count();
                if (debitRowCount > maxDebitRow)
                    maxDebitRow = debitRowCount;
            }
            // Adds one numbered label/amount pair per debit line, for example "Opp. A/c. 2" and
            // "Opp. A/c. 2 Amount".
            for (int i = 1; i <= maxDebitRow; i++)
            {
                dtLog.Rows.Add("", "Opp. A/c. " + i.ToString());
                dtLog.Rows.Add("", "Opp. A/c. " + i.ToString() + " Amount");
            }
            foreach (var item in objDict)
            {
                rowCreditId = rowDebitId;
                if (item.Value.voucherdet.vouaccdet != null)
                {
                    foreach (var dr in item.Value.voucherdet.vouaccdet)
                    {
                        if (dr.crdr == "Db")
                        {
                            dtLog.Rows[rowCreditId++][item.Key.ToString()] = dr.accName;
                            dtLog.Rows[rowCreditId++][item.Key.ToString()] = dr.accAmt;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Header fields for entry type U. Values are written from row 1 in label order, and the
        /// utilization type code is shown as text.
        /// </summary>
        void AddVoucherDetails_U(Dictionary<int, ModelClass.VoucherModel> objDict, DataTable dtLog)
        {
            dtLog.Rows.Add(new object[] { "G", "Voucher Details" });
            dtLog.Rows.Add("", "Voucher No");
            dtLog.Rows.Add("", "Voucher Date");
            dtLog.Rows.Add("", "Doc_No");
            dtLog.Rows.Add("", "Doc_Date");
            dtLog.Rows.Add("", "Utilization Type");
            dtLog.Rows.Add("", "Period Of Utilization");
            if (objParameters.IsMultiCurrency)
            {
                dtLog.Rows.Add("", "Forex Currency");
                dtLog.Rows.Add("", "Forex Conversion");
            }
            foreach (var item in objDict)
            {
                int rowId = 1;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.vouNo;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.vouDate;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.bill_Doc_No;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.bill_Doc_Date;
                // utType "N", "C" and "2" have fixed descriptions. Any other value writes an empty
                // string, so the row index still advances by one.
                switch (item.Value.voucherdet.utType)
                {
                    case "N":
                        dtLog.Rows[rowId++][item.Key.ToString()] = "Normal";
                        break;
                    case "C":
                        dtLog.Rows[rowId++][item.Key.ToString()] = "Composition";
                        break;
                    case "2":
                        dtLog.Rows[rowId++][item.Key.ToString()] = "as per GSTR 2B";
                        break;
                    default:
                        dtLog.Rows[rowId++][item.Key.ToString()] = "";
                        break;
                }
                // Only the gstPaymentPeriodFrom value is shown as the period.
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.gstPaymentPeriodFrom;
                if (objParameters.IsMultiCurrency)
                {
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.forexCurrency;
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.ForexExRate;
                }
            }
        }

        /// <summary>
        /// Utilization entries for entry type U, in 7-row blocks: an "Entry-n" header, a
        /// "Utilization From" header with account and amount, and a "Utilization For" header with
        /// account and amount. Versions write entry n into block n by position, which depends on
        /// ProcessUtilizationOrder having given both lists the same length.
        /// </summary>
        void AddVoucherAccountDetails_U(Dictionary<int, ModelClass.VoucherModel> objDict, DataTable dtLog)
        {
            int startRow = dtLog.Rows.Count;
            int rowId;
            // The block count comes from the newest version only. With two versions the lists were
            // aligned first, so the counts match. With one version it is that version's own count.
            for (int i = 1; i <= objDict[maxVersion].voucherdet.gstUtilization.Count; i++)
            {
                dtLog.Rows.Add(new object[] { "B", "Entry-" + i.ToString() });
                dtLog.Rows.Add(new object[] { "B", "Utilization From" });
                dtLog.Rows.Add("", "From Account Name");
                dtLog.Rows.Add("", "Amount");
                dtLog.Rows.Add(new object[] { "B", "Utilization For" });
                dtLog.Rows.Add("", "For Account Name");
                dtLog.Rows.Add("", "Amount");
            }
            rowId = startRow;
            foreach (var item in objDict)
            {
                rowId = startRow;
                // Each entry advances the cursor by exactly seven rows, the size of one block.
                foreach (var dr in item.Value.voucherdet.gstUtilization)
                {
                    // Steps over the "Entry-n" header. The next write puts utFrom into the
                    // "Utilization From" header row itself.
                    rowId++;
                    dtLog.Rows[rowId++][item.Key.ToString()] = dr.utFrom;
                    dtLog.Rows[rowId++][item.Key.ToString()] = dr.utFromAcc;
                    // The same utAmt is shown twice, with " CR" on the from side and " DB" on the
                    // for side.
                    dtLog.Rows[rowId++][item.Key.ToString()] = dr.utAmt + " CR";
                    dtLog.Rows[rowId++][item.Key.ToString()] = dr.utFor;
                    dtLog.Rows[rowId++][item.Key.ToString()] = dr.utForAcc;
                    dtLog.Rows[rowId++][item.Key.ToString()] = dr.utAmt + " DB";
                }
            }
        }

        /// <summary>
        /// Header and party fields for entry type P. Values are written from row 1 in label order.
        /// The Effect row appears in both passes only for sub-voucher types N1 and N3.
        /// </summary>
        void AddVoucherDetails_P(Dictionary<int, ModelClass.VoucherModel> objDict, DataTable dtLog)
        {
            dtLog.Rows.Add(new object[] { "G", "Voucher Details" });
            dtLog.Rows.Add("", "Voucher No");
            dtLog.Rows.Add("", "Voucher Date");
            dtLog.Rows.Add("", "Bill_Doc_Chq_No");
            dtLog.Rows.Add("", "Bill_Doc_Chq_Date");
            dtLog.Rows.Add("", "Cash/Debit");
            dtLog.Rows.Add("", "Party Name");
            dtLog.Rows.Add("", "Party Registration type");
            dtLog.Rows.Add("", "Party State");
            dtLog.Rows.Add("", "Party GSTIN");
            dtLog.Rows.Add("", "Invoice Type");
            // The same N1/N3 test guards the Effect value in the write loop, which keeps the later
            // rows aligned.
            if (objParameters.SubVoucherType == "N1" || objParameters.SubVoucherType == "N3")
            {
                dtLog.Rows.Add("", "Effect");
            }
            dtLog.Rows.Add("", "Tax/Bill of Supply");
            dtLog.Rows.Add("", "POS");
            if (objParameters.IsMultiCurrency)
            {
                dtLog.Rows.Add("", "Forex Currency");
                dtLog.Rows.Add("", "Forex Conversion");
            }
            int rowId = 0;
            foreach (var item in objDict)
            {
                rowId = 1;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.vouNo;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.vouDate;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.bill_Doc_No;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.bill_Doc_Date;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.cash_debit == "C" ? "Cash" : "Debit";
                // Party fields are read from acctd without a null check, unlike the C and default
                // builders.
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.acctd.accName;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.acctd.regType;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.acctd.state;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.acctd.gstin;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.invTypeNm;
                if (objParameters.SubVoucherType == "N1" || objParameters.SubVoucherType == "N3")
                {
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.cndn_effect;
                }
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.tax_retail;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.stCode + "-" + item.Value.voucherdet.stName;
                if (objParameters.IsMultiCurrency)
                {
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.forexCurrency;
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.ForexExRate;
                }
            }
        }

        /// <summary>
        /// Product rows for entry type P. Each item index gets a block whose size depends on the
        /// layout flags and on the most item expenses seen at that index. Voucher-level expenses
        /// with an account and a non-zero amount follow. Expense rows take their labels from the
        /// expense names: the newer version's names go into p1 and the older version's into p2.
        /// </summary>
        void AddItemDetails_P(Dictionary<int, ModelClass.VoucherModel> objDict, DataTable dtLog)
        {
            dtLog.Rows.Add(new object[] { "G", "Product Details" });
            // Index of the first "Item Entry 1" header, where every version starts writing.
            int rowId = dtLog.Rows.Count;
            int maxRow = 0;
            Boolean addVAT = false;
            Dictionary<int, int> dictColExDetails = new Dictionary<int, int>();
            foreach (var item in objDict)
            {
                if (item.Value.voucherdet.items != null)
                {
                    if (item.Value.voucherdet.items.Count > maxRow)
                    {
                        maxRow = item.Value.voucherdet.items.Count;
                    }
                }
                // If any version has invType "3", every item block gets the two VAT rows, and both
                // passes test addVAT.
                if (item.Value.voucherdet.invType == "3") addVAT = true;
            }
            for (int i = 1; i <= maxRow; i++)
            {
                // For item index i, the most iexpd entries any version has at that position; this
                // sets how many 3-row expense slots the block gets.
                int maxExpCols = 0;
                foreach (var item in objDict)
                {
                    if (item.Value.voucherdet.items != null && item.Value.voucherdet.items.Count >= i)
                    {

                        if (item.Value.voucherdet.items[i - 1].iexpd != null)
                        {
                            if (item.Value.voucherdet.items[i - 1].iexpd.Count > maxExpCols)
                            {
                                maxExpCols = item.Value.voucherdet.items[i - 1].iexpd.Count;
                            }
                        }
                    }
                }
                // Records the slot count per 1-based item index so the write pass can skip the
                // same number of rows for an item with no expenses.
                dictColExDetails.Add(i, maxExpCols);
                dtLog.Rows.Add(new object[] { "B", "Item Entry " + i.ToString() });
                dtLog.Rows.Add("", "Product Name");
                dtLog.Rows.Add("", "GST Commodity Name");
                dtLog.Rows.Add("", "HSN/SAC Code");
                dtLog.Rows.Add("", "GST Slab");
                dtLog.Rows.Add("", "Commodity Type");
                if (addVAT)
                {
                    dtLog.Rows.Add("", "VAT Commodity");
                    dtLog.Rows.Add("", "VAT Slab");
                }
                dtLog.Rows.Add("", "GST Unit(UQC)");
                dtLog.Rows.Add("", "Qty");
                dtLog.Rows.Add("", "Rate");
                if (objParameters.IsJobWork || objParameters.IsEmbroidery)
                {
                    dtLog.Rows.Add("", "Jobwork Rate");
                    dtLog.Rows.Add("", "Jobwork Amount");
                }
                dtLog.Rows.Add("", "Sales Account");
                dtLog.Rows.Add("", "Amount");
                // Each expense slot is three rows: account, percentage and amount.
                if (maxExpCols > 0)
                {
                    for (int j = 1; j <= maxExpCols; j++)
                    {
                        dtLog.Rows.Add("", "Expense Name");
                        dtLog.Rows.Add("", "Expense Percentage");
                        dtLog.Rows.Add("", "Expense Amount");
                    }
                }
                // Every block ends with a total row.
                dtLog.Rows.Add(new object[] { "B", "Total Item Amount" });
            }
            int rowIdEx = 0;
            // iid counts items within the current version, 1-based, so dictColExDetails[iid] gives
            // that item's slot count.
            int iid = 0;
            // eid selects the label column: 1 (p1) for the first dictionary entry, the newer
            // version, and 2 (p2) for the second.
            int eid = 1;
            foreach (var item in objDict)
            {
                rowIdEx = rowId;
                iid = 0;
                if (item.Value.voucherdet.items != null)
                {
                    foreach (var dr in item.Value.voucherdet.items)
                    {
                        // Steps over the "Item Entry n" header before writing the item's fields.
                        rowIdEx++;
                        iid++;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.prodName;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.gstCommodity;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.hsn;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.gstSlab;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.prodType;
                        if (addVAT)
                        {
                            dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.VatCommodity;
                            dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.vatSlab;
                        }
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.prodGSTUnit;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.qty1;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.rate;
                        if (objParameters.IsJobWork || objParameters.IsEmbroidery)
                        {
                            dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.jobworkRate;
                            dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.jobworkAmount;
                        }
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.saleAccount;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.itemAmt;
                        // Running item total: the item amount plus each of its expense amounts.
                        // Example: 500 with expenses 20 and 30 gives 550.
                        decimal amtPerItem = dr.itemAmt;
                        // An item without expenses skips all of its block's expense rows. An item
                        // with expenses writes its own count of slots, which equals the block's
                        // count once ProcessItemExpensesOrder has aligned both versions at that
                        // index.
                        if (dr.iexpd == null || dr.iexpd.Count == 0)
                        {
                            if(dictColExDetails[iid] > 0)
                            {
                                rowIdEx += dictColExDetails[iid] * 3;
                            }
                        }
                        else
                        {
                            foreach (var exp in dr.iexpd)
                            {
                                // The row label is replaced by this version's expense name with a
                                // suffix, for example "Freight A/c", in p1 or p2 depending on eid.
                                dtLog.Rows[rowIdEx]["p" + eid.ToString()] = exp.expName + " A/c";
                                dtLog.Rows[rowIdEx++][item.Key.ToString()] = exp.expAcc;
                                dtLog.Rows[rowIdEx]["p" + eid.ToString()] = exp.expName + " %";
                                dtLog.Rows[rowIdEx++][item.Key.ToString()] = exp.expPerc;
                                dtLog.Rows[rowIdEx]["p" + eid.ToString()] = exp.expName + " Amount";
                                dtLog.Rows[rowIdEx++][item.Key.ToString()] = exp.expAmt;
                                amtPerItem += exp.expAmt;
                            }
                        }
                        // The total row follows the last expense slot, so it always closes the
                        // block.
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = amtPerItem;
                    }
                }
                // Moves to the other label column for the next version.
                eid++;
            }
            // The voucher-level expense rows start after the last item block.
            rowId = dtLog.Rows.Count;
            int maxExpRow = 0;
            foreach (var item in objDict)
            {
                // Only expenses with an account and a non-zero amount count. Placeholders added by
                // alignment copy just the name, so they count only if their type supplies an
                // account and amount by default.
                int eMaxRow = item.Value.voucherdet.expd == null ? 0 : item.Value.voucherdet.expd.Where(x => x.expAcc != null && x.expAmt != 0).Count();
                if (eMaxRow > maxExpRow)
                    maxExpRow = eMaxRow;
            }
            // Two label-less rows per counted expense; their labels come from the write pass
            // below.
            for (int i = 0; i < maxExpRow; i++)
            {
                dtLog.Rows.Add("", "");
                dtLog.Rows.Add("", "");
            }
            eid = 1;
            foreach (var item in objDict)
            {
                rowIdEx = rowId;
                // Each version writes its qualifying expenses back to back with no gaps, so row
                // pair n holds each version's n-th qualifying expense and its name in p1 or p2.
                foreach (var dr in item.Value.voucherdet.expd ?? new List<ModelClass.ExpenseDetails>())
                {
                    if (dr.expAcc != null && dr.expAmt != 0)
                    {
                        dtLog.Rows[rowIdEx]["p" + eid.ToString()] = dr.expName + " A/c";
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.expAcc;
                        dtLog.Rows[rowIdEx]["p" + eid.ToString()] = dr.expName + " Amount";
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.expAmt;
                    }
                }
                eid++;
            }
        }

        /// <summary>
        /// Header, party, ship-to, e-commerce and forex fields for entry types without their own
        /// builder. It writes 22 fixed values from row 1. Each optional party section is a header
        /// plus four rows, present when any version has that party. A version lacking the party
        /// skips all five rows.
        /// </summary>
        void AddVoucherDetails(Dictionary<int, ModelClass.VoucherModel> objDict, DataTable dtLog)
        {
            dtLog.Rows.Add(new object[] { "G", "Voucher Details" });
            dtLog.Rows.Add("", "Cash/Debit");
            dtLog.Rows.Add("", "Effect");
            dtLog.Rows.Add("", "Tax/Bill of Supply");
            dtLog.Rows.Add("", "Voucher Number");
            dtLog.Rows.Add("", "Voucher Date");
            dtLog.Rows.Add("", "Bill/Doc. Number");
            dtLog.Rows.Add("", "Bill/Doc. Date");
            dtLog.Rows.Add("", "Voucher Amount");
            dtLog.Rows.Add("", "Invoice Type");
            dtLog.Rows.Add("", "POS");
            dtLog.Rows.Add("", "Gst Effect");
            dtLog.Rows.Add("", "CGST Amount");
            dtLog.Rows.Add("", "SGST Amount");
            dtLog.Rows.Add("", "IGST Amount");
            dtLog.Rows.Add("", "CESS Rate Amount");
            dtLog.Rows.Add("", "CESS Percentage Amount");
            dtLog.Rows.Add("", "Accessible Amount");
            dtLog.Rows.Add("", "Before GST Amount");
            dtLog.Rows.Add("", "After GST Amount");
            dtLog.Rows.Add("", "Original Invoice Date");
            dtLog.Rows.Add("", "Original Invoice No.");
            dtLog.Rows.Add("", "ITC");
            // Each flag is set when any version has that party object, so the section layout is
            // the same for all versions.
            Boolean isPartyAdd = false;
            Boolean isShipToPartyAdd = false;
            Boolean isEcomPartyAdd = false;
            foreach (var item in objDict)
            {
                if (item.Value.voucherdet.acctd != null)
                {
                    isPartyAdd = true;
                }
                if (item.Value.voucherdet.shipto != null)
                {
                    isShipToPartyAdd = true;
                }
                if (item.Value.voucherdet.ecomm != null)
                {
                    isEcomPartyAdd = true;
                }
            }
            if (isPartyAdd)
            {
                dtLog.Rows.Add(new object[] { "G", "Party Details" });
                dtLog.Rows.Add("", "Party Name");
                dtLog.Rows.Add("", "Party Reg. Type");
                dtLog.Rows.Add("", "GST No.");
                dtLog.Rows.Add("", "PAN No.");
            }
            if(isShipToPartyAdd)
            {
                dtLog.Rows.Add(new object[] { "G", "Ship To Party Details" });
                dtLog.Rows.Add("", "Party Name");
                dtLog.Rows.Add("", "Party Reg. Type");
                dtLog.Rows.Add("", "GST No.");
                dtLog.Rows.Add("", "PAN No.");
            }
            if (isEcomPartyAdd)
            {
                dtLog.Rows.Add(new object[] { "G", "E-com Party Details" });
                dtLog.Rows.Add("", "Party Name");
                dtLog.Rows.Add("", "Party Reg. Type");
                dtLog.Rows.Add("", "GST No.");
                dtLog.Rows.Add("", "PAN No.");
            }
            if (objParameters.IsMultiCurrency)
            {
                dtLog.Rows.Add("", "Forex Currency");
                dtLog.Rows.Add("", "Forex Conversion");
            }
            int rowId = 0;
            foreach (var item in objDict)
            {
                // The 22 writes below follow the 22 labels above one for one.
                rowId = 1;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.cash_debit == "C" ? "Cash":"Debit";
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.cndn_effect;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.tax_retail;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.vouNo;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.vouDate;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.bill_Doc_No;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.bill_Doc_Date;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.billAmt;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.invTypeNm;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.stCode + "-" + item.Value.voucherdet.stName;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.effectFlag;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.cgstAmt;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.sgstAmt;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.igstAmt;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.cessRtAmt;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.cessPerAmt;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.accessibleAmt;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.beforeGstAmt;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.afterGstAmt;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.originalInvDate;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.originalBillNo;
                dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.IS_ITC;
                // Steps over the section header before writing. When the party is missing for this
                // version, the else branch skips all five rows: the header plus four fields.
                if (isPartyAdd && item.Value.voucherdet.acctd != null)
                {
                    rowId++;
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.acctd.accName;
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.acctd.regType;
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.acctd.gstin;
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.acctd.pan;
                }
                else if (isPartyAdd)
                    rowId += 5;
                if (isShipToPartyAdd && item.Value.voucherdet.shipto != null)
                {
                    rowId++;
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.shipto.accName;
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.shipto.regType;
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.shipto.gstin;
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.shipto.pan;
                }
                else if (isShipToPartyAdd)
                    rowId += 5;
                if (isEcomPartyAdd && item.Value.voucherdet.ecomm != null)
                {
                    rowId++;
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.ecomm.accName;
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.ecomm.regType;
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.ecomm.gstin;
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.ecomm.pan;
                }
                else if (isEcomPartyAdd)
                    rowId += 5;
                if (objParameters.IsMultiCurrency)
                {
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.forexCurrency;
                    dtLog.Rows[rowId++][item.Key.ToString()] = item.Value.voucherdet.ForexExRate;
                }
            }
        }

        /// <summary>
        /// Voucher-level expenses for the default layout, in 5-row groups. Version n's k-th expense
        /// fills group k. After ProcessVouExpensesOrder, equal expIds share an index, so they share
        /// a group.
        /// </summary>
        void AddVoucherExpenseDetails(Dictionary<int, ModelClass.VoucherModel> objDict, DataTable dtLog)
        {
            dtLog.Rows.Add(new object[] { "G", "Voucher Expenses" });
            // First row after the "Voucher Expenses" header; each version restarts here.
            int rowId = dtLog.Rows.Count;
            int maxRow = 0;
            foreach (var item in objDict)
            {
                if (item.Value.voucherdet.expd != null)
                    if (item.Value.voucherdet.expd.Count > maxRow)
                        maxRow = item.Value.voucherdet.expd.Count;
            }
            // Groups are sized for the longest expense list over all versions. The header row is
            // added even when there are none.
            for (int i = 0; i < maxRow; i++)
            {
                dtLog.Rows.Add("", "Expense Name");
                dtLog.Rows.Add("", "Expense Account Name");
                dtLog.Rows.Add("", "Expense Percentage");
                dtLog.Rows.Add("", "Expense Amount");
                dtLog.Rows.Add("", "Expense Forex Amount");
            }
            int rowIdEx = 0;
            foreach (var item in objDict)
            {
                // Entries are written in list order, five rows each, with no skipped groups.
                rowIdEx = rowId;
                if (item.Value.voucherdet.expd != null)
                {
                    foreach (var dr in item.Value.voucherdet.expd)
                    {
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.expName;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.expAcc;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.expPerc;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.expAmt;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.forexExpAmt;
                    }
                }

            }
        }

        /// <summary>
        /// Account lines for the default layout, in 6-row groups. Each version's lines fill the
        /// groups by position, so line k of both versions is compared on the same rows.
        /// </summary>
        void AddVoucherAccountDetails(Dictionary<int, ModelClass.VoucherModel> objDict, DataTable dtLog)
        {
            dtLog.Rows.Add(new object[] { "G", "Voucher Account Entries" });
            int rowId = dtLog.Rows.Count;
            int maxRow = 0;
            foreach (var item in objDict)
            {
                if (item.Value.voucherdet.vouaccdet != null)
                    if (item.Value.voucherdet.vouaccdet.Count > maxRow)
                        maxRow = item.Value.voucherdet.vouaccdet.Count;
            }
            // Six rows per line, for the longest account list over all versions.
            for (int i = 0; i < maxRow; i++)
            {
                dtLog.Rows.Add("", "Account Name");
                dtLog.Rows.Add("", "Account Amount");
                dtLog.Rows.Add("", "Credit/Debit");
                dtLog.Rows.Add("", "Date");
                dtLog.Rows.Add("", "Forex Rate");
                dtLog.Rows.Add("", "Forex Amount");
            }
            int rowIdEx = 0;
            foreach (var item in objDict)
            {
                // Each version restarts at the first group and writes its lines in list order.
                rowIdEx = rowId;
                if (item.Value.voucherdet.vouaccdet != null)
                {
                    foreach (var dr in item.Value.voucherdet.vouaccdet)
                    {
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.accName;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.accAmt;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.crdr;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.date;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.ForexExRate;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.forexAccountAmt;
                    }
                }
            }
        }

        /// <summary>
        /// Commodity lines for the default layout, in 15-row groups per line, placed by position.
        /// </summary>
        void AddVoucherCommDetails(Dictionary<int, ModelClass.VoucherModel> objDict, DataTable dtLog)
        {
            int maxRow = 0;
            foreach (var item in objDict)
            {
                if (item.Value.voucherdet.commdet != null)
                    if (item.Value.voucherdet.commdet.Count > maxRow)
                        maxRow = item.Value.voucherdet.commdet.Count;
            }
            // Unlike the expense and account sections, the header is added only when some version
            // has commodity lines.
            if (maxRow > 0)
            {
                dtLog.Rows.Add(new object[] { "G", "Voucher Commodity Entries" });
            }
            // First row of the first group, or simply the table end if there are no lines.
            int rowId = dtLog.Rows.Count;
            for (int i = 0; i < maxRow; i++)
            {
                dtLog.Rows.Add("", "Sale-Purchase Account Name");
                dtLog.Rows.Add("", "Commodity Name");
                dtLog.Rows.Add("", "Accessible Amount");
                dtLog.Rows.Add("", "Transaction Amount");
                dtLog.Rows.Add("", "CGST Expense Amount");
                dtLog.Rows.Add("", "SGST Expense Amount");
                dtLog.Rows.Add("", "IGST Expense Amount");
                dtLog.Rows.Add("", "CESS Expense Amount");
                dtLog.Rows.Add("", "CGST Expense Account Name");
                dtLog.Rows.Add("", "SGST Expense Account Name");
                dtLog.Rows.Add("", "IGST Expense Account Name");
                dtLog.Rows.Add("", "CESS Expense Account Name");
                dtLog.Rows.Add("", "Original Invoice Date");
                dtLog.Rows.Add("", "Original Invoice Number");
                dtLog.Rows.Add("", "GST NRCM %");
            }
            int rowIdEx = 0;
            foreach (var item in objDict)
            {
                rowIdEx = rowId;
                if (item.Value.voucherdet.commdet != null)
                    foreach (var dr in item.Value.voucherdet.commdet)
                    {
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.spAccName;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.commName;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.accessibleAmt;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.tranAmt;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.cgstExpAmt;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.sgstExpAmt;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.igstExpAmt;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.cessExpAmt;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.cgstExpAcc;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.sgstExpAcc;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.igstExpAcc;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.cessExpAcc;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.originalInvDate;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.originalBillNo;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.gstRcmPer;
                    }
            }
        }

        /// <summary>
        /// Item rows for the default layout. Each item index gets a "G" header, 30 field rows and,
        /// when any version has item expenses at that index, one "Item Expense Details" row plus
        /// five rows per expense slot. There is no total row. Versions write item n into block n by
        /// position.
        /// </summary>
        void AddItemDetails(Dictionary<int, ModelClass.VoucherModel> objDict, DataTable dtLog)
        {
            dtLog.Rows.Add(new object[] { "G", "Item Entries" });
            int rowId = dtLog.Rows.Count;
            int maxRow = 0;
            Dictionary<int, int> dictColExDetails = new Dictionary<int, int>();
            foreach (var item in objDict)
            {
                if (item.Value.voucherdet.items != null)
                {
                    if (item.Value.voucherdet.items.Count > maxRow)
                    {
                        maxRow = item.Value.voucherdet.items.Count;
                    }
                }
            }
            // Sizes each block: the most iexpd entries any version has at item index i decides the
            // expense slots of that block.
            for (int i = 1; i <= maxRow; i++)
            {
                int maxExpCols = 0;
                foreach (var item in objDict)
                {
                    if (item.Value.voucherdet.items != null && item.Value.voucherdet.items.Count >= i)
                    {

                        if (item.Value.voucherdet.items[i - 1].iexpd != null)
                        {
                            if (item.Value.voucherdet.items[i - 1].iexpd.Count > maxExpCols)
                            {
                                maxExpCols = item.Value.voucherdet.items[i - 1].iexpd.Count;
                            }
                        }
                    }
                }
                // Saved under the 1-based item index so the write pass can skip the same number of
                // rows.
                dictColExDetails.Add(i, maxExpCols);
                dtLog.Rows.Add(new object[] { "G", "Item Entry " + i.ToString() });
                dtLog.Rows.Add("", "Entry Number");
                dtLog.Rows.Add("", "Product Name");
                dtLog.Rows.Add("", "GST Unit");
                dtLog.Rows.Add("", "GST Commodity");
                dtLog.Rows.Add("", "HSN");
                dtLog.Rows.Add("", "Goods/Service");
                dtLog.Rows.Add("", "Recipt/Issue");
                dtLog.Rows.Add("", "Qty1");
                dtLog.Rows.Add("", "Qty2");
                dtLog.Rows.Add("", "Free Qty.");
                dtLog.Rows.Add("", "Rate");
                dtLog.Rows.Add("", "Amount");
                dtLog.Rows.Add("", "Accessible Amount");
                dtLog.Rows.Add("", "CGST %");
                dtLog.Rows.Add("", "CGST Amount");
                dtLog.Rows.Add("", "SGST %");
                dtLog.Rows.Add("", "SGST Amount");
                dtLog.Rows.Add("", "IGST %");
                dtLog.Rows.Add("", "IGST Amount");
                dtLog.Rows.Add("", "CESS %");
                dtLog.Rows.Add("", "CESS % Amount");
                dtLog.Rows.Add("", "CESS Rate Amount");
                dtLog.Rows.Add("", "Before GST Amount");
                dtLog.Rows.Add("", "After GST Amount");
                dtLog.Rows.Add("", "GST NRCM %");
                dtLog.Rows.Add("", "Import Accessible Amount");
                dtLog.Rows.Add("", "Forex Amount");
                dtLog.Rows.Add("", "Forex Rate");
                dtLog.Rows.Add("", "Jobwork Rate");
                dtLog.Rows.Add("", "Jobwork Amount");
                if (maxExpCols > 0)
                {
                    // This row only labels the expense area; the write pass skips it with a single
                    // increment.
                    dtLog.Rows.Add("", "Item Expense Details");
                    for (int j = 1; j <= maxExpCols; j++)
                    {
                        dtLog.Rows.Add("", "Expense Name");
                        dtLog.Rows.Add("", "Expense Account Name");
                        dtLog.Rows.Add("", "Expense Percentage");
                        dtLog.Rows.Add("", "Expense Amount");
                        dtLog.Rows.Add("", "Expense Forex Amount");
                    }
                }
            }
            int rowIdEx = 0;
            int iid = 0;
            foreach (var item in objDict)
            {
                rowIdEx = rowId;
                iid = 0;
                if (item.Value.voucherdet.items != null)
                {
                    foreach (var dr in item.Value.voucherdet.items)
                    {
                        // Skips the item header, then writes the 30 fields in label order.
                        rowIdEx++;
                        iid++;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.entryNo;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.prodName;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.prodGSTUnit;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.gstCommodity;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.hsn;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.prodType;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.flagRI;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.qty1;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.qty2;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.freeQty;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.rate;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.itemAmt;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.accessibleAmt;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.cgstPer;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.cgstAmt;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.sgstPer;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.sgstAmt;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.igstPer;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.igstAmt;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.cessPer;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.cessPerAmt;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.cessRtAmt;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.beforeGstAmt;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.afterGstAmt;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.gstRcmPer;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.impAccessibleAmt;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.forexItemAmt;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.forexRate;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.jobworkRate;
                        dtLog.Rows[rowIdEx++][item.Key.ToString()] = dr.jobworkAmount;
                        // With no expenses, the sub-header and all 5-row slots of the block are
                        // skipped. Example: 2 slots means 1 + 10 rows.
                        if (dr.iexpd == null || dr.iexpd.Count == 0)
                        {
                            if (dictColExDetails[iid] > 0)
                            {
                                rowIdEx++;
                                rowIdEx += dictColExDetails[iid] * 5;
                            }
                        }
                        else
                        {
                            // Skips the sub-header, then fills slots in list order. This stays
                            // aligned when the list length equals the block's slot count, as
                            // alignment gives for items both versions have.
                            rowIdEx++;
                            foreach (var exp in dr.iexpd)
                            {
                                dtLog.Rows[rowIdEx++][item.Key.ToString()] = exp.expName;
                                dtLog.Rows[rowIdEx++][item.Key.ToString()] = exp.expAcc;
                                dtLog.Rows[rowIdEx++][item.Key.ToString()] = exp.expPerc;
                                dtLog.Rows[rowIdEx++][item.Key.ToString()] = exp.expAmt;
                                dtLog.Rows[rowIdEx++][item.Key.ToString()] = exp.forexExpAmt;
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Builds a one-label-column table with one column per version, then lists the newest
        /// version's property names via reflection. It fills only the label column, not the version
        /// columns.
        /// </summary>
        DataTable PrepareLogDataFromDict(Dictionary<int, ModelClass.VoucherModel> objDict)
        {
            int maxVer = 0;
            DataTable dtLog = new DataTable();
            dtLog.Columns.Add("clPropName");
            foreach (int key in objDict.Keys)
            {
                if (key > maxVer)
                    maxVer = key;
                dtLog.Columns.Add(key.ToString());
            }
            // maxVer is the largest key, found here independently of the maxVersion field.
            IterateProperty(objDict[maxVer], dtLog, objDict);
            return dtLog;
        }

        /// <summary>
        /// Walks obj's public properties depth-first, adding one row per property labelled with its
        /// DisplayName. Collections add no row of their own and recurse into each element.
        /// Properties of types from the model's own assembly add a row and then recurse. Any other
        /// property adds a plain row.
        /// </summary>
        void IterateProperty(Object obj, DataTable dtLog, Dictionary<int, ModelClass.VoucherModel> objDict)
        {
            foreach (PropertyInfo p in obj.GetType().GetProperties())
            {
                DataRow drLog = dtLog.NewRow();
                drLog["clPropName"] = GetDisplayName(p);
                Object value = p.GetValue(obj, null);
                // The as-cast succeeds only for sequences of reference types. A string is an
                // IEnumerable of char, not of Object, so it gets an ordinary row.
                IEnumerable<Object> enumerable = value as IEnumerable<Object>;
                if (enumerable != null)
                {
                    foreach (Object child in enumerable)
                    {
                        IterateProperty(child, dtLog, objDict);
                    }
                }
                else if (p.PropertyType.Assembly == obj.GetType().Assembly)
                {
                    dtLog.Rows.Add(drLog);
                    IterateProperty(value, dtLog, objDict);
                }
                else
                {
                    dtLog.Rows.Add(drLog);
                }
            }
        }

        /// <summary>
        /// Returns the first DisplayNameAttribute declared directly on the property (inherit is
        /// false), or "" when there is none.
        /// </summary>
        string GetDisplayName(PropertyInfo pInfo)
        {
            var attrs = (DisplayNameAttribute[])pInfo.GetCustomAttributes(typeof(DisplayNameAttribute), false);
            if (attrs.Length == 0) return "";
            return attrs[0].DisplayName;
        }

        /// <summary>
        /// Chooses which version's expense list is the reference: the longer one, or the older one
        /// on a tie. It then passes the other list first so ProcessExpensesOrderA reorders that
        /// list to match. Example: older with 3 expenses, newer with 2 gives minId = minVersion as
        /// the reference.
        /// </summary>
        void ProcessVouExpensesOrder(Dictionary<int, ModelClass.VoucherModel> objDict)
        {
            int minRow = 0;
            int maxRow = 0;
            int minId = 0;
            int maxId = 0;
            if (objDict[minVersion].voucherdet.expd != null)
                minRow = objDict[minVersion].voucherdet.expd.Count;
            if (objDict[maxVersion].voucherdet.expd != null)
                maxRow = objDict[maxVersion].voucherdet.expd.Count;
            // On a tie, the older version (minVersion) keeps its order and the newer list is
            // rearranged.
            if (minRow >= maxRow)
            {
                minId = minVersion;
                maxId = maxVersion;
            }
            else
            {
                minId = maxVersion;
                maxId = minVersion;
            }
            // The first argument is the list that gets reordered in place and the second is the
            // reference. Both come from the deserialized models, so the changes are seen by the
            // builders.
            ProcessExpensesOrderA(objDict[maxId].voucherdet.expd, objDict[minId].voucherdet.expd);
        }

        /// <summary>
        /// Aligns item expense lists position by position, only over item indexes present in both
        /// versions. Items are paired by index, not by product.
        /// </summary>
        void ProcessItemExpensesOrder(Dictionary<int, ModelClass.VoucherModel> objDict)
        {
            int minRow = 0;
            // minRow becomes the smaller item count. Example: 4 items older and 3 newer gives 3.
            if (objDict[minVersion].voucherdet.items.Count >= objDict[maxVersion].voucherdet.items.Count)
            {
                minRow = objDict[maxVersion].voucherdet.items.Count;
            }
            else
            {
                minRow = objDict[minVersion].voucherdet.items.Count;
            }
            for (int i = 0; i < minRow; i++)
            {
                int maxExpCols = 0;
                int minExpCols = 0;

                int minId = 0;
                int maxId = 0;
                if (objDict[minVersion].voucherdet.items[i].iexpd != null)
                    minExpCols = objDict[minVersion].voucherdet.items[i].iexpd.Count;
                if (objDict[maxVersion].voucherdet.items[i].iexpd != null)
                    maxExpCols = objDict[maxVersion].voucherdet.items[i].iexpd.Count;
                // For each item, the version with more item expenses, or the older one on a tie,
                // is the reference whose order is kept.
                if (minExpCols >= maxExpCols)
                {
                    minId = minVersion;
                    maxId = maxVersion;
                }
                else
                {
                    minId = maxVersion;
                    maxId = minVersion;
                }
                // Items where either side has no expense list are left unchanged.
                if (objDict[maxId].voucherdet.items[i].iexpd != null && objDict[minId].voucherdet.items[i].iexpd != null)
                    ProcessExpensesOrderA(objDict[maxId].voucherdet.items[i].iexpd, objDict[minId].voucherdet.items[i].iexpd);
            }
        }

        /// <summary>
        /// Reorders objMinExp in place to follow objMaxExp's order by expId, and pads both lists so
        /// they end up the same length with matching expIds at the same index. Example: objMaxExp
        /// [Freight, Packing], objMinExp [Packing, Insurance] leads to objMinExp [blank Freight,
        /// Packing, Insurance] and objMaxExp [Freight, Packing, blank Insurance].
        /// </summary>
        void ProcessExpensesOrderA(List<ModelClass.ExpenseDetails> objMinExp, List<ModelClass.ExpenseDetails> objMaxExp)
        {
            List<ModelClass.ExpenseDetails> expDetList = new List<ModelClass.ExpenseDetails>();
            foreach (var maxExp in objMaxExp)
            {
                ModelClass.ExpenseDetails minExpA = null;
                foreach (var minExp in objMinExp)
                {
                    // The first entry with the same expId is used. A duplicate expId in objMinExp
                    // would be matched by the same entry.
                    if (maxExp.expId == minExp.expId)
                    {
                        minExpA = minExp;
                        break;
                    }
                }
                if (minExpA == null)
                {
                    // A placeholder carries only the name, so the side lacking this expense still
                    // shows its label while the values stay at their defaults.
                    minExpA = new ModelClass.ExpenseDetails() { expName = maxExp.expName };
                }
                expDetList.Add(minExpA);
            }
            // Entries found only in objMinExp go to the end of the new order, and a named
            // placeholder is appended to the reference list at the same position.
            foreach (var minExp in objMinExp)
            {
                if (objMaxExp.Where(x => x.expId == minExp.expId).Count() <= 0)
                {
                    expDetList.Add(minExp);
                    // This adds to the reference list inside the model itself, so its length grows
                    // along with the rearranged list.
                    objMaxExp.Add(new ModelClass.ExpenseDetails() { expName = minExp.expName });
                }
            }
            // Clear and AddRange replace the contents of the list object that the model holds
            // rather than assigning a new list, so every later reader sees the new order.
            objMinExp.Clear();
            objMinExp.AddRange(expDetList);
        }

        /// <summary>
        /// Pairs the utilization entries of the two versions by the (utFrom, utFor) combination and
        /// gives both lists equal length. The longer list, or the older one on a tie, keeps its
        /// order. The other list is rebuilt to match and gets empty entries where there is no
        /// partner. Example: longer [A, B, C], shorter [C, D] gives shorter [blank, blank, C, D]
        /// and longer [A, B, C, blank].
        /// </summary>
        void ProcessUtilizationOrder(Dictionary<int, ModelClass.VoucherModel> objDict)
        {
            int minRow = 0;
            int maxRow = 0;
            int minId = 0;
            int maxId = 0;
            if (objDict[minVersion].voucherdet.gstUtilization != null)
                minRow = objDict[minVersion].voucherdet.gstUtilization.Count;
            if (objDict[maxVersion].voucherdet.gstUtilization != null)
                maxRow = objDict[maxVersion].voucherdet.gstUtilization.Count;
            // Here minId ends up naming the longer list, the reference, and maxId the list to
            // rebuild; the names are used as they stand.
            if (minRow >= maxRow)
            {
                minId = minVersion;
                maxId = maxVersion;
            }
            else
            {
                minId = maxVersion;
                maxId = minVersion;
            }
            List<ModelClass.Utilization> expDetList = new List<ModelClass.Utilization>();
            // Each reference entry takes its partner from the other list, or an empty Utilization
            // when none matches the same from/for pair.
            foreach (var maxUt in objDict[minId].voucherdet.gstUtilization)
            {
                ModelClass.Utilization maxUtA = null;
                foreach (var minUt in objDict[maxId].voucherdet.gstUtilization)
                {
                    if (maxUt.utFrom == minUt.utFrom && maxUt.utFor == minUt.utFor)
                    {
                        maxUtA = minUt;
                        break;
                    }
                }
                // An empty entry keeps the row position; its fields show whatever defaults
                // Utilization has.
                if (maxUtA == null)
                {
                    maxUtA = new ModelClass.Utilization();
                }
                expDetList.Add(maxUtA);
            }
            // Partners found only in the rebuilt list go to the end, and the reference list grows
            // by an empty entry so both stay the same length.
            foreach (var minUt in objDict[maxId].voucherdet.gstUtilization)
            {
                if (objDict[minId].voucherdet.gstUtilization.Where(x => x.utFrom == minUt.utFrom && x.utFor == minUt.utFor).Count() <= 0)
                {
                    expDetList.Add(minUt);
                    objDict[minId].voucherdet.gstUtilization.Add(new ModelClass.Utilization());
                }
            }
            // Unlike the expense alignment, this assigns a new list to the model's property,
            // replacing the old list reference.
            objDict[maxId].voucherdet.gstUtilization = expDetList;
        }

        /// <summary>
        /// Turns the single-character tax type code into the label shown in the J Type row. Two
        /// codes can share a label, such as "B" and "T" both giving "TDS".
        /// </summary>
        string GetVouTypeDesc(string id)
        {
            switch (id)
            {
                case "B":
                case "T":
                    return "TDS";
                case "K":
                    return "TCS";
                case "L":
                case "Y":
                    return "TDS Salary";
                case "1":
                    return "TCS 206C (1H)";
                case "A":
                    return "TDS Advance Payment";
                case "V":
                    return "VAT";
                case "S":
                    return "TDS Advance Salary Payment";
                case "C":
                    return "CST";
                // An unknown code, or null, gives an empty label instead of throwing, so the row
                // is still written and the row index advances.
                default:
                    return "";
            }
        }

    }
}
