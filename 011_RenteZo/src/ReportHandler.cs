/*
 * Builds a side-by-side comparison of every logged version of one voucher and shows it in a report
 * dialog. GenerateLogComparisionData reads the version number and JSON snapshot rows for the
 * voucher code and deserializes each snapshot into a VoucherModel keyed by version.
 * PrepareLogDataFromDictV2 turns that dictionary into a DataTable with a label column, a rowType
 * column and one column per version. The Add* section builders run in a fixed order: each appends
 * its label rows, then fills cells by absolute row index, so each section starts at the row count
 * the earlier ones left. ShowLog passes the table and the largest version key seen to
 * frmLogReport.
 */
using RenteZo.GUI;
using RenteZo.ModelClass;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace RenteZo
{
    /// <summary>
    /// Holds the request Parameters and the highest version key found while building the table; the
    /// table must be built on the same instance before maxVersion is read.
    /// </summary>
    public class ReportHandler
    {
        private Parameters objParameters;
        /// <summary>
        /// Largest version key seen by PrepareLogDataFromDictV2 on this instance; it is only ever
        /// raised, never reset between calls.
        /// </summary>
        int maxVersion = 0;

        public ReportHandler(Parameters objParameters)
        {
            this.objParameters = objParameters;
        }

        public void ShowLog()
        {
            // C# evaluates arguments left to right, so GenerateLogComparisionData runs and updates
            // maxVersion before that field is read for the second argument; swapping the argument
            // order would pass a stale value.
            frmLogReport objFL = new frmLogReport(GenerateLogComparisionData(), maxVersion, objParameters.LogCompareVersion);
            objFL.ShowDialog();
        }

        public DataTable GenerateLogComparisionData()
        {
            // Reads from the data location given by YearPath; T64F03 is used as the integer
            // version key and T64F05 as the JSON snapshot of that version.
            DbHandler objDB = new DbHandler(objParameters.YearPath);
            // Prefixing "" turns a null voucher code into an empty string so Replace has something
            // to act on, and each single quote is doubled so the value stays inside the SQL string
            // literal.
            DataTable dtLogData = objDB.GetData("SELECT T64F03,T64F05 FROM RKACCT64 WHERE T64F01='" + ("" + objParameters.VoucherCode).Replace("'", "''") + "'");

            Dictionary<int, VoucherModel> dictData = GetLogDictionary(dtLogData);

            return PrepareLogDataFromDictV2(dictData);
        }

        /// <summary>
        /// Maps each log row to its deserialized snapshot, keyed by version number; the keys become
        /// the table's version column names downstream.
        /// </summary>
        private Dictionary<int, VoucherModel> GetLogDictionary(DataTable jsonData)
        {
            Dictionary<int, VoucherModel> objDict = new Dictionary<int, VoucherModel>();

            foreach (DataRow dr in jsonData.Rows)
            {
                // Each T64F05 value is parsed as a whole VoucherModel, so the stored JSON must
                // match that model's shape for the later field reads to find data.
                VoucherModel objVoucher = JsonConvert.DeserializeObject<VoucherModel>(Convert.ToString(dr["T64F05"]));
                // Dictionary.Add throws ArgumentException if two rows carry the same T64F03 value,
                // so duplicate versions for one voucher abort the whole report.
                objDict.Add(Convert.ToInt32(dr["T64F03"]), objVoucher);
            }

            return objDict;
        }

        /// <summary>
        /// Lays out the comparison grid: rows are fields, columns are versions, and each section
        /// builder writes a version's value into the column named after its key.
        /// </summary>
        private DataTable PrepareLogDataFromDictV2(Dictionary<int, VoucherModel> objDict)
        {
            DataTable dtLog = new DataTable();
            // clPropName holds the label shown for each row and rowType is set to "G" only on
            // section header rows; value rows leave it empty.
            dtLog.Columns.Add("clPropName");
            dtLog.Columns.Add("rowType");


            // Columns are added in the order the dictionary enumerates its keys; no sorting
            // happens here, which is why the largest key is tracked separately.
            foreach (int keyName in objDict.Keys)
            {
                if (keyName > maxVersion)
                {
                    maxVersion = keyName;
                }
                dtLog.Columns.Add(keyName.ToString());
            }

            // The order matters: AddVoucherDetails writes from row 0, and every later section
            // records dtLog.Rows.Count as its own start index, so moving a call changes where all
            // following sections land.
            AddVoucherDetails(objDict, dtLog);

            AddVoucherExpenseDetails(objDict, dtLog);

            AddItemDetails(objDict, dtLog);

            AddVoucherAccountDetails(objDict, dtLog);

            AddVoucherCommDetails(objDict, dtLog);

            return dtLog;
        }

        /// <summary>
        /// Adds the fixed header, voucher and party rows, then fills each version's column by a
        /// running index that must match the order of the labels exactly.
        /// </summary>
        private void AddVoucherDetails(Dictionary<int, VoucherModel> objDict, DataTable dtLog)
        {
            // These five rows have no group header, so they sit at indices 0 to 4, ahead of the
            // first "G" row.
            dtLog.Rows.Add(new string[] {"Miracle User"});
            dtLog.Rows.Add(new string[] {"System User"});
            dtLog.Rows.Add(new string[] {"Log Datetime"});
            dtLog.Rows.Add(new string[] {"Operation"});
            dtLog.Rows.Add(new string[] {"Description"});

            dtLog.Rows.Add(new string[] { "Voucher Details", "G" });
            dtLog.Rows.Add(new string[] {"Voucher Number"});
            dtLog.Rows.Add(new string[] {"Voucher Date" });
            dtLog.Rows.Add(new string[] {"Bill/Doc. Number" });
            dtLog.Rows.Add(new string[] {"Bill/Doc. Date" });
            dtLog.Rows.Add(new string[] {"Voucher Amount" });
            dtLog.Rows.Add(new string[] {"Invoice Type" });
            dtLog.Rows.Add(new string[] {"State" });
            dtLog.Rows.Add(new string[] {"Gst Effect" });
            dtLog.Rows.Add(new string[] {"CGST Amount" });
            dtLog.Rows.Add(new string[] {"SGST Amount" });
            dtLog.Rows.Add(new string[] {"IGST Amount" });
            dtLog.Rows.Add(new string[] {"CESS Rate Amount" });
            dtLog.Rows.Add(new string[] {"CESS Percentage Amount" });
            dtLog.Rows.Add(new string[] {"Accessible Amount" });
            dtLog.Rows.Add(new string[] {"Before GST Amount" });
            dtLog.Rows.Add(new string[] {"After GST Amount" });
            dtLog.Rows.Add(new string[] {"Original Invoice Date" });
            dtLog.Rows.Add(new string[] {"Original Invoice No." });
            dtLog.Rows.Add(new string[] {"Forex Bill Amount" });
            dtLog.Rows.Add(new string[] {"Forex Rate" });
            dtLog.Rows.Add(new string[] {"Forex Currency" });

            dtLog.Rows.Add(new string[] { "Party Details", "G" });
            dtLog.Rows.Add(new string[] {"Party Name" });
            dtLog.Rows.Add(new string[] {"Party Reg. Type" });
            dtLog.Rows.Add(new string[] {"GST No." });
            dtLog.Rows.Add(new string[] {"PAN No." });

            // The index is reset for each version so every column is filled against the same fixed
            // row layout starting at row 0.
            int iCount = 0;

            foreach (var logDet in objDict)
            {
                iCount = 0;
                dtLog.Rows[iCount++][logDet.Key.ToString()] = logDet.Value.userName;
                dtLog.Rows[iCount++][logDet.Key.ToString()] = logDet.Value.systemName;
                dtLog.Rows[iCount++][logDet.Key.ToString()] = logDet.Value.logDateTime;
                dtLog.Rows[iCount++][logDet.Key.ToString()] = logDet.Value.action;
                dtLog.Rows[iCount++][logDet.Key.ToString()] = logDet.Value.vouDescription;
                // Skips the "Voucher Details" header at index 5, so the 21 voucher fields that
                // follow land on indices 6 to 26.
                iCount++;
                dtLog.Rows[iCount++][logDet.Key.ToString()] = logDet.Value.voucherdet.vouNo;
                dtLog.Rows[iCount++][logDet.Key.ToString()] = logDet.Value.voucherdet.vouDate;
                dtLog.Rows[iCount++][logDet.Key.ToString()] = logDet.Value.voucherdet.bill_Doc_No;
                dtLog.Rows[iCount++][logDet.Key.ToString()] = logDet.Value.voucherdet.bill_Doc_Date;
                dtLog.Rows[iCount++][logDet.Key.ToString()] = logDet.Value.voucherdet.billAmt;
                dtLog.Rows[iCount++][logDet.Key.ToString()] = logDet.Value.voucherdet.invTypeNm;
                // State is shown as code and name joined by a hyphen, for example "27-Maharashtra"
                // from stCode 27 and that stName.
                dtLog.Rows[iCount++][logDet.Key.ToString()] = logDet.Value.voucherdet.stCode + "-" + logDet.Value.voucherdet.stName;
                dtLog.Rows[iCount++][logDet.Key.ToString()] = logDet.Value.voucherdet.effectFlag;
                dtLog.Rows[iCount++][logDet.Key.ToString()] = logDet.Value.voucherdet.cgstAmt;
                dtLog.Rows[iCount++][logDet.Key.ToString()] = logDet.Value.voucherdet.sgstAmt;
                dtLog.Rows[iCount++][logDet.Key.ToString()] = logDet.Value.voucherdet.igstAmt;
                dtLog.Rows[iCount++][logDet.Key.ToString()] = logDet.Value.voucherdet.cessRtAmt;
                dtLog.Rows[iCount++][logDet.Key.ToString()] = logDet.Value.voucherdet.cessPerAmt;
                dtLog.Rows[iCount++][logDet.Key.ToString()] = logDet.Value.voucherdet.accessibleAmt;
                dtLog.Rows[iCount++][logDet.Key.ToString()] = logDet.Value.voucherdet.beforeGstAmt;
                dtLog.Rows[iCount++][logDet.Key.ToString()] = logDet.Value.voucherdet.afterGstAmt;
                dtLog.Rows[iCount++][logDet.Key.ToString()] = logDet.Value.voucherdet.originalInvDate;
                dtLog.Rows[iCount++][logDet.Key.ToString()] = logDet.Value.voucherdet.originalBillNo;
                dtLog.Rows[iCount++][logDet.Key.ToString()] = logDet.Value.voucherdet.forexBillAmt;
                dtLog.Rows[iCount++][logDet.Key.ToString()] = logDet.Value.voucherdet.ForexExRate;
                dtLog.Rows[iCount++][logDet.Key.ToString()] = logDet.Value.voucherdet.forexCurrency;
                // Skips the "Party Details" header at index 27; the four party fields fill indices
                // 28 to 31, the last rows this method adds.
                iCount++;
                dtLog.Rows[iCount++][logDet.Key.ToString()] = logDet.Value.voucherdet.acctd.accName;
                dtLog.Rows[iCount++][logDet.Key.ToString()] = logDet.Value.voucherdet.acctd.regType;
                dtLog.Rows[iCount++][logDet.Key.ToString()] = logDet.Value.voucherdet.acctd.gstin;
                dtLog.Rows[iCount++][logDet.Key.ToString()] = logDet.Value.voucherdet.acctd.pan;
            }
        }

        /// <summary>
        /// Adds enough expense blocks for the version with the most expenses, then fills each
        /// version's expenses from the top of the section, leaving unused trailing cells empty.
        /// </summary>
        private void AddVoucherExpenseDetails(Dictionary<int, VoucherModel> objDict, DataTable dtLog)
        {
            dtLog.Rows.Add(new string[] { "Voucher Expenses", "G" });

            // Index of the first expense label row, taken after the header is added so writes
            // start below it.
            int cnt = dtLog.Rows.Count;
            int maxExpCount = 0;
            foreach (var logDet in objDict)
            {
                // A null expense list counts as zero expenses and adds no rows for that version.
                if(logDet.Value.voucherdet.expd != null && logDet.Value.voucherdet.expd.Count > maxExpCount )
                {
                    maxExpCount = logDet.Value.voucherdet.expd.Count;
                }
            }

            // Five label rows per expense slot; for example, with versions holding 2 and 3
            // expenses, maxExpCount is 3 and 15 rows are added, and the version with 2 fills only
            // the first 10.
            for(int i = 0; i < maxExpCount; i++)
            {
                dtLog.Rows.Add(new string[] { "Expense Name" });
                dtLog.Rows.Add(new string[] { "Expense Account Name" });
                dtLog.Rows.Add(new string[] { "Expense Percentage" });
                dtLog.Rows.Add(new string[] { "Expense Amount" });
                dtLog.Rows.Add(new string[] { "Expense Forex Amount" });
            }
            int iCount;
            foreach (var logDet in objDict)
            {
                // Each version restarts at the section's first row so expense n of every version
                // lines up on the same five rows.
                iCount = cnt;               
                if (logDet.Value.voucherdet.expd != null)
                {
                    foreach (var expd in logDet.Value.voucherdet.expd)
                    {
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = expd.expName;                        
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = expd.expAcc; 
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = expd.expPerc;                        
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = expd.expAmt; 
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = expd.forexExpAmt;
                    }                    
                }
            }
        }
        /// <summary>
        /// Same layout as the expense section but with six rows per account entry, sized by the
        /// version with the most account entries.
        /// </summary>
        private void AddVoucherAccountDetails(Dictionary<int, VoucherModel> objDict, DataTable dtLog)
        {
            dtLog.Rows.Add(new string[] { "Voucher Account Entries", "G" });

            // First account label row, after the header, used as the start for every version.
            int cnt = dtLog.Rows.Count;
            int maxAccCount = 0;
            foreach (var logDet in objDict)
            {
                if (logDet.Value.voucherdet.vouaccdet != null && logDet.Value.voucherdet.vouaccdet.Count > maxAccCount)
                {
                    maxAccCount = logDet.Value.voucherdet.vouaccdet.Count;
                }
            }

            // With versions holding 4 and 2 account entries, 24 rows are added and the second
            // version fills only rows cnt to cnt+11.
            for (int i = 0; i < maxAccCount; i++)
            {
                dtLog.Rows.Add(new string[] { "Account Name" });
                dtLog.Rows.Add(new string[] { "Account Amount" });
                dtLog.Rows.Add(new string[] { "Credit/Debit" });
                dtLog.Rows.Add(new string[] { "Date" });
                dtLog.Rows.Add(new string[] { "Forex Rate" });
                dtLog.Rows.Add(new string[] { "Forex Amount" });
            }
            int iCount;
            foreach (var logDet in objDict)
            {
                // Restarting at cnt per version keeps account entry n aligned across all version
                // columns.
                iCount = cnt;
                if (logDet.Value.voucherdet.vouaccdet != null)
                {
                    foreach (var accd in logDet.Value.voucherdet.vouaccdet)
                    {
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = accd.accName;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = accd.accAmt;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = accd.crdr;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = accd.date;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = accd.ForexExRate;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = accd.forexAccountAmt;
                    }
                }
            }
        }

        /// <summary>
        /// Commodity section, fourteen rows per entry, sized by the version with the most commodity
        /// entries.
        /// </summary>
        private void AddVoucherCommDetails(Dictionary<int, VoucherModel> objDict, DataTable dtLog)
        {
            int maxCommCount = 0;
            foreach (var logDet in objDict)
            {
                if (logDet.Value.voucherdet.commdet != null && logDet.Value.voucherdet.commdet.Count > maxCommCount)
                {
                    maxCommCount = logDet.Value.voucherdet.commdet.Count;
                }
            }

            // Unlike the other sections, the header row is added only when some version has
            // commodity entries, so with none at all this method adds no rows.
            if (maxCommCount > 0)
            {
                dtLog.Rows.Add(new string[] { "Voucher Commodity Entries", "G" });
            }

            // Taken after the optional header, so it points at the first commodity label row or at
            // the table's end when nothing is added.
            int cnt = dtLog.Rows.Count;
            for (int i = 0; i < maxCommCount; i++)
            {
                dtLog.Rows.Add(new string[] { "Sale-Purchase Account Name" });
                dtLog.Rows.Add(new string[] { "Commodity Name" });
                dtLog.Rows.Add(new string[] { "Accessible Amount" });
                dtLog.Rows.Add(new string[] { "Transaction Amount" });
                dtLog.Rows.Add(new string[] { "CGST Expense Amount" });
                dtLog.Rows.Add(new string[] { "SGST Expense Amount" });
                dtLog.Rows.Add(new string[] { "IGST Expense Amount" });
                dtLog.Rows.Add(new string[] { "CESS Expense Amount" });
                dtLog.Rows.Add(new string[] { "CGST Expense Account Name" });
                dtLog.Rows.Add(new string[] { "SGST Expense Account Name" });
                dtLog.Rows.Add(new string[] { "IGST Expense Account Name" });
                dtLog.Rows.Add(new string[] { "CESS Expense Account Name" });
                dtLog.Rows.Add(new string[] { "Original Invoice Date" });
                dtLog.Rows.Add(new string[] { "Original Invoice Number" });
            }
            int iCount;
            foreach (var logDet in objDict)
            {
                iCount = cnt;
                if (logDet.Value.voucherdet.commdet != null)
                {
                    foreach (var commd in logDet.Value.voucherdet.commdet)
                    {
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = commd.spAccName;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = commd.commName;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = commd.accessibleAmt;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = commd.tranAmt;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = commd.cgstExpAmt;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = commd.sgstExpAmt;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = commd.igstExpAmt;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = commd.cessExpAmt;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = commd.cgstExpAcc;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = commd.sgstExpAcc;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = commd.igstExpAcc;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = commd.cessExpAcc;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = commd.originalInvDate;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = commd.originalBillNo;
                    }
                }
            }
        }

        /// <summary>
        /// Adds one block per item position, each followed by an expense sub-block sized for the
        /// largest expense list any version has at that position, then fills each version item by
        /// item while skipping unused expense slots so item n stays aligned across versions.
        /// </summary>
        private void AddItemDetails(Dictionary<int, VoucherModel> objDict, DataTable dtLog)
        {
            dtLog.Rows.Add(new string[] { "Item Entries", "G" });

            // Index of the first "Item Entry 1" header row, the start point for every version's
            // writes.
            int cnt = dtLog.Rows.Count;
            int maxItemCount = 0;
            // Maps the 1-based item position to the largest expense count any version has for the
            // item at that position; the write loop reads it to know how many expense rows to
            // skip.
            Dictionary<int, int> dictMaxItemExpdCount = new Dictionary<int, int>();
            foreach (var logDet in objDict)
            {
                if (logDet.Value.voucherdet.items != null && logDet.Value.voucherdet.items.Count > maxItemCount)
                {
                    maxItemCount = logDet.Value.voucherdet.items.Count;
                }
            }
            // Positions are 1-based to match the "Item Entry i" label and the keys the write loop
            // looks up with its pre-incremented counter.
            for (int i = 1; i <= maxItemCount; i++)
            {
                int imaxItemExpdCount = 0;
                foreach (var logDet in objDict)
                {
                    // Only versions that actually have an item at position i, with a non-null
                    // expense list, take part in the maximum.
                    if (logDet.Value.voucherdet.items != null && logDet.Value.voucherdet.items.Count >= i && logDet.Value.voucherdet.items[i - 1].iexpd != null && logDet.Value.voucherdet.items[i - 1].iexpd.Count > imaxItemExpdCount)
                    {
                        imaxItemExpdCount = logDet.Value.voucherdet.items[i - 1].iexpd.Count;
                    }
                }
                dictMaxItemExpdCount.Add(i, imaxItemExpdCount);

                // Each item block is this header plus 30 field rows, then, if the position has
                // expenses, one sub-header and five rows per expense slot; for example, a position
                // with a maximum of 2 expenses takes 31 + 1 + 10 = 42 rows.
                dtLog.Rows.Add(new string[] { "Item Entry " + i.ToString(), "G" });
                dtLog.Rows.Add(new string[] { "Entry Number" });
                dtLog.Rows.Add(new string[] { "Product Name" });
                dtLog.Rows.Add(new string[] { "GST Unit" });
                dtLog.Rows.Add(new string[] { "GST Commodity" });
                dtLog.Rows.Add(new string[] { "HSN" });
                dtLog.Rows.Add(new string[] { "Goods/Service" });
                dtLog.Rows.Add(new string[] { "Recipt/Issue" });
                dtLog.Rows.Add(new string[] { "Qty1" });
                dtLog.Rows.Add(new string[] { "Qty2" });
                dtLog.Rows.Add(new string[] { "Free Qty." });
                dtLog.Rows.Add(new string[] { "Rate" });
                dtLog.Rows.Add(new string[] { "Amount" });
                dtLog.Rows.Add(new string[] { "Accessible Amount" });
                dtLog.Rows.Add(new string[] { "CGST %" });
                dtLog.Rows.Add(new string[] { "CGST Amount" });
                dtLog.Rows.Add(new string[] { "SGST %" });
                dtLog.Rows.Add(new string[] { "SGST Amount" });
                dtLog.Rows.Add(new string[] { "IGST %" });
                dtLog.Rows.Add(new string[] { "IGST Amount" });
                dtLog.Rows.Add(new string[] { "CESS %" });
                dtLog.Rows.Add(new string[] { "CESS % Amount" });
                dtLog.Rows.Add(new string[] { "CESS Rate Amount" });
                dtLog.Rows.Add(new string[] { "Before GST Amount" });
                dtLog.Rows.Add(new string[] { "After GST Amount" });
                dtLog.Rows.Add(new string[] { "GST NRCM %" });
                dtLog.Rows.Add(new string[] { "Import Accessible Amount" });
                dtLog.Rows.Add(new string[] { "Forex Amount" });
                dtLog.Rows.Add(new string[] { "Forex Rate" });
                dtLog.Rows.Add(new string[] { "Jobwork Rate" });
                dtLog.Rows.Add(new string[] { "Jobwork Amount" });

                if (imaxItemExpdCount > 0)
                {
                    // The sub-header is a plain row, not marked "G", and it is added only when
                    // some version has expenses at this position.
                    dtLog.Rows.Add(new string[] { "Item Expense Details" });
                    for (int j = 1; j <= imaxItemExpdCount; j++)
                    {
                        dtLog.Rows.Add(new string[] { "Expense Name" });
                        dtLog.Rows.Add(new string[] { "Expense Account Name" });
                        dtLog.Rows.Add(new string[] { "Expense Percentage" });
                        dtLog.Rows.Add(new string[] { "Expense Amount" });
                        dtLog.Rows.Add(new string[] { "Expense Forex Amount" });
                    }
                }
            }
            int iCount;
            int iItemCount;
            foreach (var logDet in objDict)
            {
                // Every version starts at the first item header so item n of each version fills
                // the same rows.
                iCount = cnt;
                iItemCount = 0;
                if (logDet.Value.voucherdet.items != null)
                {
                    foreach (var item in logDet.Value.voucherdet.items)
                    {
                        // Steps over the "Item Entry" header row before writing the 30 item
                        // fields.
                        ++iCount;
                        ++iItemCount;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = item.entryNo;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = item.prodName;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = item.prodGSTUnit;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = item.gstCommodity;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = item.hsn;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = item.prodType;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = item.flagRI;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = item.qty1;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = item.qty2;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = item.freeQty;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = item.rate;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = item.itemAmt;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = item.accessibleAmt;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = item.cgstPer;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = item.cgstAmt;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = item.sgstPer;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = item.sgstAmt;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = item.igstPer;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = item.igstAmt;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = item.cessPer;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = item.cessPerAmt;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = item.cessRtAmt;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = item.beforeGstAmt;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = item.afterGstAmt;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = item.gstRcmPer;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = item.impAccessibleAmt;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = item.forexItemAmt;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = item.forexRate;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = item.jobworkRate;
                        dtLog.Rows[iCount++][logDet.Key.ToString()] = item.jobworkAmount;
                        // An item with no expenses must still advance past the sub-header and all
                        // 5 * max rows of its block, otherwise the next item's values would be
                        // written into this item's expense rows.
                        if (item.iexpd == null || item.iexpd.Count == 0)
                        {
                            if (dictMaxItemExpdCount[iItemCount] > 0)
                            {
                                ++iCount;                             
                                iCount = iCount + (dictMaxItemExpdCount[iItemCount] * 5);                             
                            }
                            continue;
                        }
                        // Steps over the "Item Expense Details" row before writing the expense
                        // fields.
                        ++iCount;
                        foreach (var iexpd in item.iexpd)
                        {
                            dtLog.Rows[iCount++][logDet.Key.ToString()] = iexpd.expName;                            
                            dtLog.Rows[iCount++][logDet.Key.ToString()] = iexpd.expAcc;
                            dtLog.Rows[iCount++][logDet.Key.ToString()] = iexpd.expPerc;                            
                            dtLog.Rows[iCount++][logDet.Key.ToString()] = iexpd.expAmt;
                            dtLog.Rows[iCount++][logDet.Key.ToString()] = iexpd.forexExpAmt;
                        }
                        // Skips the expense slots this item leaves unused; for example, with a
                        // position maximum of 2 and 1 expense here, it jumps 5 rows so iCount
                        // lands on the next item's header. The difference is never negative
                        // because the maximum covers every version.
                        iCount = iCount + ((dictMaxItemExpdCount[iItemCount] - item.iexpd.Count) * 5);
                    }
                }
            }

        }
        /// <summary>
        /// Alternative layout that uses only a clPropName column and derives the row labels by
        /// reflection from the newest version's model.
        /// </summary>
        private DataTable PrepareLogDataFromDict(Dictionary<int, VoucherModel> objDict)
        {
            // This local hides the field, so this method leaves the instance's maxVersion
            // unchanged.
            int maxVersion = 0;
            DataTable dtLog = new DataTable();
            dtLog.Columns.Add("clPropName");


            foreach (int keyName in objDict.Keys)
            {
                if (keyName > maxVersion)
                {
                    maxVersion = keyName;
                }
                dtLog.Columns.Add(keyName.ToString());
            }

            // The entry with the largest key is the template for the rows; with an empty
            // dictionary the lookup of key 0 throws KeyNotFoundException.
            IterateProperty(objDict[maxVersion], dtLog, objDict);

            return dtLog;

        }


        /// <summary>
        /// Walks an object's public properties depth first and adds one row per property, labeled
        /// by its DisplayName, recursing into nested models and into each element of a collection.
        /// </summary>
        private void IterateProperty(object obj, DataTable dtLog, Dictionary<int, VoucherModel> objDict)
        {
            // The properties of each child are walked in turn, so rows appear in depth-first
            // order.
            foreach (PropertyInfo pInfo in obj.GetType().GetProperties())
            {
                DataRow dr = dtLog.NewRow();
                dr["clPropName"] = GetDisplayName(pInfo);
                object val = pInfo.GetValue(obj, null);
                // collection control 
                var val1 = val as IEnumerable<object>;
                // Matches collections of reference types through covariance; a string is not an
                // IEnumerable of object, so it falls through and becomes a leaf row. The
                // collection property gets no row of its own, and each element's properties are
                // listed in its place.
                if (val1 != null)
                {
                    foreach (var child in val1)
                    {
                        IterateProperty(child, dtLog, objDict);
                    }
                }
                else if (pInfo.PropertyType.Assembly == obj.GetType().Assembly)
                {
                    // A property whose type is defined in the same assembly as the owning object
                    // is treated as a nested model: its own row comes first, then the rows for its
                    // properties.
                    dtLog.Rows.Add(dr);
                    IterateProperty(val, dtLog, objDict);
                }
                else
                {
                    // Types from other assemblies, such as primitives, strings and DateTime, end
                    // the recursion with a single row.
                    dtLog.Rows.Add(dr);
                }
            }
        }

        /// <summary>
        /// Returns the first DisplayNameAttribute declared directly on the property, ignoring
        /// inherited ones, or an empty string when none is present.
        /// </summary>
        private static string GetDisplayName(PropertyInfo pInfo)
        {
            System.ComponentModel.DisplayNameAttribute[] attributes;
            attributes = (System.ComponentModel.DisplayNameAttribute[])
                         pInfo.GetCustomAttributes(typeof(System.ComponentModel.DisplayNameAttribute), false);
            return attributes.Length > 0 ? attributes[0].DisplayName : "";
        }
    }
}
