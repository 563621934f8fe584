/*
 * Turns a DataSet into a list of TALLYMESSAGE objects, one per T41 row. Each holds a VOUCHER built
 * from that row plus the T01, T02, T08, T40, T65, bill and batch rows that share its Vno.
 * GetVoucherModel picks a layout from Vtype and SubVType: journal, receipt/payment/contra, invoice
 * with ledger, inventory and accounting entries, or consumption with inward and outward stock
 * lists. The two batch helpers supply the one-entry batch lists for stock lines. Per-row codes sit
 * in instance fields set inside the loop, so later steps read values left by earlier ones. Errors
 * are logged and swallowed: a failing row is dropped, and an unknown type adds null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TelneTo.Tally_XML.Transaction.Class;
using TelneTo.Class;

namespace TelneTo.Tally_XML.Transaction
{
    /// <summary>
    /// The fields below are overwritten for each T41 row, so an instance carries nothing useful
    /// between calls. GetVoucherModel sets them again per row before use, except AcctName, which
    /// keeps the value of the last T01 row handled.
    /// </summary>
    public class Voucher
    {
        /// <summary>
        /// Supplies GUID formatting and the code-to-name lookups for voucher type, bill type and
        /// invoice type used while filling the VOUCHER. It is created once per Voucher instance and
        /// reused for every row.
        /// </summary>
        Common objCommon = new Common();
        /// <summary>
        /// Holds the AcctName of the T01 row currently being turned into a ledger entry. It is not
        /// cleared between T41 rows, so in the invoice layout the accounting allocations read the
        /// value left by the last T01 row of that voucher's ledger loop.
        /// </summary>
        string AcctName = "";                                                                                   
        /// <summary>
        /// vType, SubVtype and vcode hold the current T41 row's Vtype, SubVType and Vno. vcode is
        /// the key that every child-table lookup compares against its Vno column.
        /// </summary>
        string vType = "";
        string SubVtype = "";
        string vcode = "";
        /// <summary>
        /// FlagF80 of the current T41 row. Only NC vouchers with SubVtype N1 and ND vouchers with
        /// SubVtype N3 read it, to flip the sign of party, tax and accounting amounts.
        /// </summary>
        string FlagF80 = "";
        /// <summary>
        /// PlaceOfSupplyCode is the raw T41 value, and PlaceOfSupply is the state name
        /// Utils.GetStateName returns for it. The name is used only by the invoice layout, and only
        /// when T08 is missing or empty.
        /// </summary>
        string PlaceOfSupplyCode = "";
        string PlaceOfSupply = "";
        /// <summary>
        /// Amount of the TS or TP row being compared with the sum of its T02 items. Only that
        /// branch of the invoice layout sets and reads it.
        /// </summary>
        decimal t01amt = 0;

        /// <summary>
        /// Codes are matched against Vtype and SubVType through ToString(), so each member's name
        /// is the literal string expected in the data, and renaming a member changes which rows
        /// match. A T41 row with Vtype HS and a SubVType other than N6 or N7 matches no layout and
        /// adds a null entry.
        /// </summary>
        public enum vouType
        {
            SS,
            PP, 
            SR, 
            PR, 
            BP, 
            BR, 
            CP, 
            CR, 
            JR, 
            IJ, 
            BC,
            IN,
            HS,
            NC,
            ND,
            N6,
            N7
        }

        /// <summary>
        /// Builds one TALLYMESSAGE per T41 row, in row order, and returns them all. T08, bill,
        /// batch, T40 and T65 are null-checked before use, while T41, T01 and T02 are read without
        /// a check. Each voucher body runs in its own try, so one bad row is logged and skipped
        /// without stopping the rest.
        /// </summary>
        public List<TALLYMESSAGE> GetVoucherModel(DataSet ds)
        {
            // Created before any try, so every exit path, including each catch, returns the same
            // list with whatever has been added to it so far.
            List<TALLYMESSAGE> lstvch = new List<TALLYMESSAGE>();

            try
            {
                // DataTableCollection's string indexer returns null for a name it does not hold,
                // so each of these is null when its table is absent. Of these four, only T08 is
                // null-checked later.
                DataTable T01 = ds.Tables["T01"];
                DataTable T08 = ds.Tables["T08"];
                DataTable T02 = ds.Tables["T02"];
                DataTable T41 = ds.Tables["T41"];
 

                // When batch is absent, stock lines get a default batch from
                // GetDefaultBatchAllocationDetails instead of a looked-up one. When bill is
                // absent, no bill allocations are built at all.
                DataTable dtbill = ds.Tables["bill"];
                DataTable dtbatch = ds.Tables["batch"];
                DataTable dtT40 = null;
                // T40 and T65 are checked with Contains first. Either way, a missing table leaves
                // the variable null, and the narration lookup or the T65 overrides are skipped.
                if (ds.Tables.Contains("T40"))
                {
                    dtT40 = ds.Tables["T40"];
                }
                DataTable dtT65 = null;
                if (ds.Tables.Contains("T65"))
                    dtT65 = ds.Tables["T65"];

                GlobalClass.WriteLog("Process Started : - Generating Transaction XML File.....!!!!!!", GlobalClass.LogType.Info);

                try
                {
                    // Each pass builds a fresh objMsg and copies the row's codes into the instance
                    // fields, which the branch code reads instead of dr.
                    foreach (DataRow dr in T41.Rows)
                    {
                        vType = dr["Vtype"].ConvertToString();
                        SubVtype = dr["SubVType"].ConvertToString();
                        vcode = dr["Vno"].ConvertToString();
                        FlagF80 = dr["FlagF80"].ConvertToString();
                        PlaceOfSupplyCode = dr["PlaceOfSupply"].ConvertToString();
                        // Resolved for every row, though only the invoice layout reads
                        // PlaceOfSupply.
                        PlaceOfSupply = Utils.GetStateName(PlaceOfSupplyCode);

                        TALLYMESSAGE objMsg = new TALLYMESSAGE();
                        objMsg.VOUCHER = new VOUCHER();
                        // REMOTEID, VCHKEY and GUID all come from the same GUID column through
                        // GetFormatedGUID. VCHKEY adds a fixed suffix to that value.
                        objMsg.VOUCHER.REMOTEID = objCommon.GetFormatedGUID(dr["GUID"].ConvertToString());
                        objMsg.VOUCHER.VCHKEY = objCommon.GetFormatedGUID(dr["GUID"].ConvertToString()) + "-00000001:00000020";
                        objMsg.VOUCHER.VCHTYPE = objCommon.GetVoucherTypeFromCode(dr["Vtype"].ConvertToString());
                        objMsg.VOUCHER.ACTION = "Create";
                        // This header part sits outside the per-row try below. An exception here,
                        // such as Convert.ToDateTime meeting a DBNull Vdate, ends the whole loop,
                        // and the method returns only the vouchers built before this row. Both
                        // dates use the yyyyMMdd form.
                        objMsg.VOUCHER.DATE = Convert.ToDateTime(dr["Vdate"]).ToString("yyyyMMdd");

                        objMsg.VOUCHER.GUID = objCommon.GetFormatedGUID(dr["GUID"].ConvertToString());
                        objMsg.VOUCHER.VOUCHERTYPENAME = objCommon.GetVoucherTypeFromCode(dr["Vtype"].ConvertToString());
                        // Only an exact N gives No. Any other value, including an empty one, gives
                        // Yes.
                        objMsg.VOUCHER.AUDITED = (dr["Audit"].ConvertToString() == "N" ? "No" : "Yes");
                        objMsg.VOUCHER.EFFECTIVEDATE = Convert.ToDateTime(dr["Vdate"]).ToString("yyyyMMdd");
                        objMsg.UDF = "TallyUDF";

                        // Narration comes from the first T40 row whose T40F01 equals this Vno.
                        // With no match, NARRATION stays unset.
                        if (dtT40 != null)
                        {
                            List<DataRow> lstNarr = new List<DataRow>();
                            lstNarr = dtT40.AsEnumerable().Where(r => r.Field<string>("T40F01") == vcode).ToList();
                            if (lstNarr != null && lstNarr.Count > 0)
                            {
                                objMsg.VOUCHER.NARRATION = lstNarr[0]["T40F02"].ConvertToString();
                            }
                        }

                        // From here on, an exception drops only this voucher: it is logged, and
                        // the loop goes on with the next T41 row.
                        try
                        {
                            //Journal
                            if (vType == vouType.JR.ToString())
                            {
                                // The journal layout sets no inventory lists. Every T01 row with
                                // this Vno becomes one ALLLEDGERENTRIESLIST entry.
                                objMsg.VOUCHER.ISINVOICE = "No";
                                objMsg.VOUCHER.OBJVIEW = "Accounting Voucher View";

                                objMsg.VOUCHER.REFERENCE = dr["InvNo"].ConvertToString();

                                // SubVtype A5 adds the two tax-adjustment fields. Other SubVtypes
                                // leave them unset.
                                if (SubVtype == "A5")
                                {
                                    objMsg.VOUCHER.TAXADJUSTMENT = "Increase of Input Tax Credit";
                                    objMsg.VOUCHER.GSTADDITIONALDETAILS = "Others";
                                }

                                objMsg.VOUCHER.ALLLEDGERENTRIESLIST = new List<ALLLEDGERENTRIESLIST>();

                                List<ALLLEDGERENTRIESLIST> lstout = new List<ALLLEDGERENTRIESLIST>();
                                // With no T01 rows for this Vno, the voucher ends up with an empty
                                // entry list and no party fields.
                                List<DataRow> dritems = T01.AsEnumerable().Where(r => r.Field<string>("Vno") == vcode).ToList();

                                string ledgeracct = string.Empty;
                                string crdrT02 = string.Empty;

                                foreach (DataRow dr1 in dritems)
                                {
                                    // This writes into the DataSet's own rows, so Field09 of every
                                    // PR row is still 0 after the method returns. The sort below
                                    // relies on it.
                                    if (dr1["AcctName"].ConvertToString() == "PR")
                                    {
                                        dr1["Field09"] = "0";
                                    }
                                }

                                // Field<string> compares Field09 as text, not as a number. Sorted
                                // descending, 9 comes before 10 and both come before 0. A row
                                // whose Field09 is empty or null sorts after the PR rows.
                                var slist = dritems.AsEnumerable().OrderByDescending(r => r.Field<string>("Field09")).ToList();   //Order List to move PR Record to last

                                foreach (DataRow dr1 in slist.Distinct().ToList())
                                {
                                    // ledgeracct and crdrT02 are reused across rows. They drive
                                    // the bill lookup and the C/D sign rules below.
                                    ledgeracct = dr1["AcctCode"].ToString();
                                    crdrT02 = dr1["CrDr"].ToString();
                                    AcctName = dr1["AcctName"].ConvertToString();

                                    ALLLEDGERENTRIESLIST objOut = new ALLLEDGERENTRIESLIST();
                                    // A PR row fills the voucher's party name, GSTIN and address.
                                    // If there are several PR rows, each overwrites the previous,
                                    // so the last one processed wins.
                                    if (AcctName == "PR")
                                    {
                                        objMsg.VOUCHER.PARTYNAME = dr1["LedgerName"].ConvertToString();
                                        objMsg.VOUCHER.PARTYLEDGERNAME = dr1["LedgerName"].ConvertToString();
                                        objMsg.VOUCHER.BASICBASEPARTYNAME = dr1["LedgerName"].ConvertToString();
                                        objMsg.VOUCHER.PARTYGSTIN = dr1["GSTIN"].ConvertToString();

                                        // The address list has a single entry holding the four
                                        // address columns in order, one string per column.
                                        objMsg.VOUCHER.ADDRESSLIST = new List<ADDRESSLIST>();

                                        List<ADDRESSLIST> lstAddrList = new List<ADDRESSLIST>();
                                        ADDRESSLIST objAddress = new ADDRESSLIST();
                                        objAddress.ADDRESS = new List<string>();
                                        objAddress.ADDRESS.Add(dr1["Address1"].ConvertToString());
                                        objAddress.ADDRESS.Add(dr1["Address2"].ConvertToString());
                                        objAddress.ADDRESS.Add(dr1["Address3"].ConvertToString());
                                        objAddress.ADDRESS.Add(dr1["Address4"].ConvertToString());
                                        lstAddrList.Add(objAddress);

                                        objMsg.VOUCHER.ADDRESSLIST = lstAddrList;

                                        objOut.ISPARTYLEDGER = "Yes";

                                    }
                                    else
                                    {
                                        objOut.ISPARTYLEDGER = "No";
                                    }

                                    objOut.LEDGERNAME = dr1["LedgerName"].ConvertToString();

                                    // C gives a positive amount with ISDEEMEDPOSITIVE No; D gives
                                    // a negated amount with Yes. For Amount 500, C gives 500 and D
                                    // gives -500. Any other CrDr leaves AMOUNT at its default and
                                    // both flags unset.
                                    if (crdrT02 == "C")
                                    {
                                        objOut.ISDEEMEDPOSITIVE = "No";
                                        objOut.ISLASTDEEMEDPOSITIVE = "No";
                                        objOut.AMOUNT = Convert.ToDecimal(dr1["Amount"]);
                                    }
                                    else if (crdrT02 == "D")
                                    {
                                        objOut.ISDEEMEDPOSITIVE = "Yes";
                                        objOut.ISLASTDEEMEDPOSITIVE = "Yes";
                                        objOut.AMOUNT = Convert.ToDecimal(dr1["Amount"]) * -1;
                                    }

                                    // Matches Vno and this row's AcctCode. CopyToDataTable throws
                                    // on an empty sequence, hence the Any check and the empty
                                    // Clone fallback. Only the first matching bill row is used.
                                    if (dtbill != null)
                                    {
                                        var dtRows = dtbill.AsEnumerable().Where(r => r.Field<string>("Vno") == vcode && r.Field<string>("AcctCode") == ledgeracct);
                                        var dtbillrow = dtRows.Any() ? dtRows.CopyToDataTable() : dtbill.Clone();
                                        if (dtbillrow.Rows.Count > 0)
                                        {
                                            // In this layout, a bill row of type O gets no
                                            // allocation. The invoice layout below does not make
                                            // this check.
                                            if (dtbillrow.Rows[0]["BillType"].ConvertToString() != "O")
                                            {
                                                List<BILLALLOCATIONSLIST> lstbillalloc = new List<BILLALLOCATIONSLIST>();
                                                BILLALLOCATIONSLIST objbill = new BILLALLOCATIONSLIST();

                                                // NAME takes Particulars2, falling back to
                                                // Particulars1 only when Particulars2 converts to an
                                                // empty string.
                                                objbill.NAME = (dtbillrow.Rows[0]["Particulars2"].ConvertToString() == "" ? dtbillrow.Rows[0]["Particulars1"].ConvertToString() : dtbillrow.Rows[0]["Particulars2"].ConvertToString());
                                                BILLCREDITPERIOD obj = new BILLCREDITPERIOD();
                                                obj.JD = "";
                                                // The credit period goes into both P and Text
                                                // unchanged. The bill AMOUNT is copied as a string,
                                                // without the C/D sign applied to the ledger amount.
                                                obj.P = dtbillrow.Rows[0]["BillCreditPeriod"].ConvertToString();
                                                obj.Text = dtbillrow.Rows[0]["BillCreditPeriod"].ConvertToString();
                                                objbill.BILLCREDITPERIOD = obj;

                                                objbill.BILLTYPE = objCommon.GetBillTypeNameFromCode(dtbillrow.Rows[0]["BillType"].ConvertToString());
                                                objbill.TDSDEDUCTEEISSPECIALRATE = "No";
                                                objbill.AMOUNT = dtbillrow.Rows[0]["Amount"].ConvertToString();

                                                lstbillalloc.Add(objbill);

                                                objOut.BILLALLOCATIONSLIST = lstbillalloc;
                                            }
                                        }
                                    }

                                    //Bank
                                    if (AcctName == "BK" || AcctName == "CS")
                                    {
                                        // A fresh GUID names each bank allocation, so two runs
                                        // over the same data give different NAME values.
                                        Guid guid = Guid.NewGuid();

                                        List<BANKALLOCATIONSLIST> lstbank = new List<BANKALLOCATIONSLIST>();
                                        BANKALLOCATIONSLIST objbank = new BANKALLOCATIONSLIST();

                                        // The date comes from the T01 row's Date column, not from
                                        // Vdate. A DBNull there throws and drops the voucher.
                                        objbank.DATE = Convert.ToDateTime(dr1["Date"]).ToString("yyyyMMdd");
                                        objbank.INSTRUMENTDATE = Convert.ToDateTime(dr1["Date"]).ToString("yyyyMMdd");
                                        objbank.NAME = guid.ConvertToString();
                                        objbank.TRANSACTIONTYPE = "Cheque";
                                        // PAYMENTFAVOURING and BANKPARTYNAME copy PARTYLEDGERNAME
                                        // as it stands when this row is reached. It holds this
                                        // voucher's party only if a PR row came earlier in slist,
                                        // and PR rows are sorted toward the end.
                                        objbank.PAYMENTFAVOURING = objMsg.VOUCHER.PARTYLEDGERNAME;
                                        objbank.CHEQUECROSSCOMMENT = "A/c Payee";
                                        objbank.INSTRUMENTNUMBER = dr1["InstrumentNo"].ConvertToString();
                                        objbank.STATUS = "No";
                                        objbank.PAYMENTMODE = "Transacted";
                                        objbank.BANKPARTYNAME = objMsg.VOUCHER.PARTYLEDGERNAME;
                                        objbank.ISCONNECTEDPAYMENT = "No";
                                        objbank.ISSPLIT = "No";
                                        objbank.ISCONTRACTUSED = "No";
                                        objbank.ISACCEPTEDWITHWARNING = "No";
                                        objbank.ISTRANSFORCED = "No";

                                        // The bank amount follows the same C/D rule as the entry
                                        // amount, so both carry the same signed value.
                                        if (crdrT02 == "C")
                                        {
                                            objbank.AMOUNT = Convert.ToDecimal(dr1["Amount"]);
                                        }
                                        else if (crdrT02 == "D")
                                        {
                                            objbank.AMOUNT = Convert.ToDecimal(dr1["Amount"]) * -1;
                                        }

                                        lstbank.Add(objbank);

                                        objOut.BANKALLOCATIONSLIST = lstbank;
                                    }

                                    lstout.Add(objOut);
                                }

                                // Replaces the empty list set at the start of the branch. Entries
                                // keep slist's order, with PR rows last.
                                objMsg.VOUCHER.ALLLEDGERENTRIESLIST = lstout;
                            }

                            //Receipt & Payment & Bank Contra
                            else if (vType == vouType.BR.ToString()
                                || vType == vouType.BP.ToString()
                                || vType == vouType.CR.ToString()
                                || vType == vouType.CP.ToString()
                                || vType == vouType.BC.ToString()
                                || SubVtype == vouType.N6.ToString()
                                || SubVtype == vouType.N7.ToString())
                            {
                                // Reached for Vtype BR, BP, CR, CP or BC. It is also reached for
                                // any Vtype other than JR when SubVType is N6 or N7, because this
                                // test runs before the invoice and consumption branches; a sales
                                // row with SubVType N6 takes this layout.
                                objMsg.VOUCHER.ISINVOICE = "No";
                                objMsg.VOUCHER.OBJVIEW = "Accounting Voucher View";

                                objMsg.VOUCHER.REFERENCE = dr["InvNo"].ConvertToString();

                                if (SubVtype == "A5")
                                {
                                    objMsg.VOUCHER.TAXADJUSTMENT = "Increase of Input Tax Credit";
                                    objMsg.VOUCHER.GSTADDITIONALDETAILS = "Others";
                                }

                                objMsg.VOUCHER.ALLLEDGERENTRIESLIST = new List<ALLLEDGERENTRIESLIST>();

                                List<ALLLEDGERENTRIESLIST> lstout = new List<ALLLEDGERENTRIESLIST>();
                                List<DataRow> dritems = T01.AsEnumerable().Where(r => r.Field<string>("Vno") == vcode).ToList();

                                string ledgeracct = string.Empty;
                                string crdrT02 = string.Empty;

                                foreach (DataRow dr1 in dritems)
                                {
                                    // Same Field09 rewrite and text sort as the journal layout, so
                                    // PR rows come last here too.
                                    if (dr1["AcctName"].ConvertToString() == "PR")
                                    {
                                        dr1["Field09"] = "0";
                                    }
                                }

                                var slist = dritems.AsEnumerable().OrderByDescending(r => r.Field<string>("Field09")).ToList();   //Order List to move PR Record to last

                                foreach (DataRow dr1 in slist.Distinct().ToList())
                                {
                                    ledgeracct = dr1["AcctCode"].ToString();
                                    crdrT02 = dr1["CrDr"].ToString();
                                    AcctName = dr1["AcctName"].ConvertToString();

                                    ALLLEDGERENTRIESLIST objOut = new ALLLEDGERENTRIESLIST();
                                    // PR, ET and PT rows all set the voucher's party fields, so
                                    // the last such row in slist decides the party. Only a PR row
                                    // is marked as the party ledger.
                                    if (AcctName == "PR" || AcctName == "ET" || AcctName == "PT")
                                    {
                                        objMsg.VOUCHER.PARTYNAME = dr1["LedgerName"].ConvertToString();
                                        objMsg.VOUCHER.PARTYLEDGERNAME = dr1["LedgerName"].ConvertToString();
                                        objMsg.VOUCHER.BASICBASEPARTYNAME = dr1["LedgerName"].ConvertToString();
                                        objMsg.VOUCHER.PARTYGSTIN = dr1["GSTIN"].ConvertToString();

                                        objMsg.VOUCHER.ADDRESSLIST = new List<ADDRESSLIST>();

                                        List<ADDRESSLIST> lstAddrList = new List<ADDRESSLIST>();
                                        ADDRESSLIST objAddress = new ADDRESSLIST();
                                        objAddress.ADDRESS = new List<string>();
                                        objAddress.ADDRESS.Add(dr1["Address1"].ConvertToString());
                                        objAddress.ADDRESS.Add(dr1["Address2"].ConvertToString());
                                        objAddress.ADDRESS.Add(dr1["Address3"].ConvertToString());
                                        objAddress.ADDRESS.Add(dr1["Address4"].ConvertToString());
                                        lstAddrList.Add(objAddress);

                                        objMsg.VOUCHER.ADDRESSLIST = lstAddrList;

                                        if (AcctName == "PR")
                                        {
                                            objOut.ISPARTYLEDGER = "Yes";
                                        }
                                    }

                                    // The flag groups are tested in order, and the first match
                                    // wins. SubVtype N7 or N6 picks a group even when Vtype is BC,
                                    // so BC's own rules apply only when SubVtype is neither.
                                    if (vType == vouType.BP.ToString() || vType == vouType.CP.ToString() || vType == vouType.JR.ToString() || SubVtype == vouType.N7.ToString())
                                    {
                                        if (AcctName == "PR")
                                        {
                                            objOut.ISPARTYLEDGER = "Yes";
                                            objOut.ISDEEMEDPOSITIVE = "Yes";
                                            objOut.ISLASTDEEMEDPOSITIVE = "Yes";
                                        }
                                        else if (AcctName == "ET" || AcctName == "PT")
                                        {
                                            objOut.ISPARTYLEDGER = "No";
                                            objOut.ISDEEMEDPOSITIVE = "No";
                                            objOut.ISLASTDEEMEDPOSITIVE = "No";
                                        }
                                        else
                                        {
                                            objOut.ISPARTYLEDGER = "No";
                                            objOut.ISDEEMEDPOSITIVE = "Yes";
                                            objOut.ISLASTDEEMEDPOSITIVE = "Yes";
                                        }
                                    }

                                    else if (vType == vouType.BR.ToString() || vType == vouType.CR.ToString() || SubVtype == vouType.N6.ToString())
                                    {
                                        // Differs from the payment group only for PR rows, which
                                        // are deemed negative here. ET, PT and other rows get the
                                        // same flags in both groups.
                                        if (AcctName == "PR")
                                        {
                                            objOut.ISPARTYLEDGER = "Yes";
                                            objOut.ISDEEMEDPOSITIVE = "No";
                                            objOut.ISLASTDEEMEDPOSITIVE = "No";
                                        }
                                        else if (AcctName == "ET" || AcctName == "PT")
                                        {
                                            objOut.ISPARTYLEDGER = "No";
                                            objOut.ISDEEMEDPOSITIVE = "No";
                                            objOut.ISLASTDEEMEDPOSITIVE = "No";
                                        }
                                        else
                                        {
                                            objOut.ISPARTYLEDGER = "No";
                                            objOut.ISDEEMEDPOSITIVE = "Yes";
                                            objOut.ISLASTDEEMEDPOSITIVE = "Yes";
                                        }
                                    }

                                    else if (vType == vouType.BC.ToString())
                                    {
                                        // In the BC group, only BK and CS rows get flags, chosen
                                        // by CrDr: C gives deemed No, any other value gives Yes.
                                        // Other rows leave all three flags unset.
                                        if (AcctName == "BK" || AcctName == "CS")
                                        {
                                            if (crdrT02 == "C")
                                            {
                                                objOut.ISPARTYLEDGER = "Yes";
                                                objOut.ISDEEMEDPOSITIVE = "No";
                                                objOut.ISLASTDEEMEDPOSITIVE = "No";
                                            }
                                            else
                                            {
                                                objOut.ISPARTYLEDGER = "Yes";
                                                objOut.ISDEEMEDPOSITIVE = "Yes";
                                                objOut.ISLASTDEEMEDPOSITIVE = "Yes";
                                            }
                                        }
                                    }

                                    objOut.LEDGERNAME = dr1["LedgerName"].ConvertToString();

                                    // Here the deemed flags above do not follow CrDr. AMOUNT alone
                                    // carries the C/D sign: positive for C, negated for D, unset
                                    // for anything else.
                                    if (crdrT02 == "C")
                                    {
                                        objOut.AMOUNT = Convert.ToDecimal(dr1["Amount"]);
                                    }
                                    else if (crdrT02 == "D")
                                    {
                                        objOut.AMOUNT = Convert.ToDecimal(dr1["Amount"]) * -1;
                                    }

                                    // Same bill lookup as the journal layout: first matching row,
                                    // and type O skipped.
                                    if (dtbill != null)
                                    {
                                        var dtRows = dtbill.AsEnumerable().Where(r => r.Field<string>("Vno") == vcode && r.Field<string>("AcctCode") == ledgeracct);
                                        var dtbillrow = dtRows.Any() ? dtRows.CopyToDataTable() : dtbill.Clone();
                                        if (dtbillrow.Rows.Count > 0)
                                        {
                                            if (dtbillrow.Rows[0]["BillType"].ConvertToString() != "O")
                                            {
                                                List<BILLALLOCATIONSLIST> lstbillalloc = new List<BILLALLOCATIONSLIST>();
                                                BILLALLOCATIONSLIST objbill = new BILLALLOCATIONSLIST();

                                                objbill.NAME = (dtbillrow.Rows[0]["Particulars2"].ConvertToString() == "" ? dtbillrow.Rows[0]["Particulars1"].ConvertToString() : dtbillrow.Rows[0]["Particulars2"].ConvertToString());
                                                BILLCREDITPERIOD obj = new BILLCREDITPERIOD();
                                                obj.JD = "";
                                                obj.P = dtbillrow.Rows[0]["BillCreditPeriod"].ConvertToString();
                                                obj.Text = dtbillrow.Rows[0]["BillCreditPeriod"].ConvertToString();
                                                objbill.BILLCREDITPERIOD = obj;

                                                objbill.BILLTYPE = objCommon.GetBillTypeNameFromCode(dtbillrow.Rows[0]["BillType"].ConvertToString());
                                                objbill.TDSDEDUCTEEISSPECIALRATE = "No";
                                                objbill.AMOUNT = dtbillrow.Rows[0]["Amount"].ConvertToString();

                                                lstbillalloc.Add(objbill);

                                                objOut.BILLALLOCATIONSLIST = lstbillalloc;
                                            }
                                        }
                                    }

                                    //Bank
                                    if (AcctName == "BK" || AcctName == "CS")
                                    {
                                        // Built exactly as in the journal layout. PAYMENTFAVOURING
                                        // again depends on which party row came earlier in slist.
                                        Guid guid = Guid.NewGuid();

                                        List<BANKALLOCATIONSLIST> lstbank = new List<BANKALLOCATIONSLIST>();
                                        BANKALLOCATIONSLIST objbank = new BANKALLOCATIONSLIST();

                                        objbank.DATE = Convert.ToDateTime(dr1["Date"]).ToString("yyyyMMdd");
                                        objbank.INSTRUMENTDATE = Convert.ToDateTime(dr1["Date"]).ToString("yyyyMMdd");
                                        objbank.NAME = guid.ConvertToString();
                                        objbank.TRANSACTIONTYPE = "Cheque";
                                        objbank.PAYMENTFAVOURING = objMsg.VOUCHER.PARTYLEDGERNAME;
                                        objbank.CHEQUECROSSCOMMENT = "A/c Payee";
                                        objbank.INSTRUMENTNUMBER = dr1["InstrumentNo"].ConvertToString();
                                        objbank.STATUS = "No";
                                        objbank.PAYMENTMODE = "Transacted";
                                        objbank.BANKPARTYNAME = objMsg.VOUCHER.PARTYLEDGERNAME;
                                        objbank.ISCONNECTEDPAYMENT = "No";
                                        objbank.ISSPLIT = "No";
                                        objbank.ISCONTRACTUSED = "No";
                                        objbank.ISACCEPTEDWITHWARNING = "No";
                                        objbank.ISTRANSFORCED = "No";

                                        if (crdrT02 == "C")
                                        {
                                            objbank.AMOUNT = Convert.ToDecimal(dr1["Amount"]);
                                        }
                                        else if (crdrT02 == "D")
                                        {
                                            objbank.AMOUNT = Convert.ToDecimal(dr1["Amount"]) * -1;
                                        }

                                        lstbank.Add(objbank);

                                        objOut.BANKALLOCATIONSLIST = lstbank;
                                    }

                                    lstout.Add(objOut);
                                }

                                objMsg.VOUCHER.ALLLEDGERENTRIESLIST = lstout;
                            }

                            //Sales & Purchase & INV
                            else if (vType == vouType.SS.ToString()
                                || vType == vouType.PP.ToString()
                                || vType == vouType.SR.ToString()
                                || vType == vouType.PR.ToString()
                                || vType == vouType.NC.ToString()
                                || vType == vouType.ND.ToString())
                            {
                                // Return and note types take REFERENCE from the original invoice
                                // and VOUCHERNUMBER from InvNo. An empty OrgDate gives an empty
                                // REFERENCEDATE instead of reaching Convert.ToDateTime.
                                if (vType == vouType.SR.ToString() || vType == vouType.PR.ToString() || vType == vouType.NC.ToString() || vType == vouType.ND.ToString())
                                {
                                    objMsg.VOUCHER.REFERENCE = dr["OrgInvNo"].ConvertToString();
                                    objMsg.VOUCHER.VOUCHERNUMBER = dr["InvNo"].ConvertToString();
                                    objMsg.VOUCHER.REFERENCEDATE = (dr["OrgDate"].ConvertToString() == "" ? "" : Convert.ToDateTime(dr["OrgDate"]).ToString("yyyyMMdd"));

                                    // SR and PR get a fixed GSTNATUREOFRETURN text. NC and ND get
                                    // whatever Utils.GetCNDNReason returns for the row's
                                    // ReasonCode.
                                    if (vType == vouType.SR.ToString() || vType == vouType.PR.ToString())
                                    {
                                        objMsg.VOUCHER.GSTNATUREOFRETURN = "01-Sales Return";
                                    }
                                    else if (vType == vouType.NC.ToString() || vType == vouType.ND.ToString())
                                    {
                                        objMsg.VOUCHER.GSTNATUREOFRETURN = Utils.GetCNDNReason(dr["ReasonCode"].ConvertToString());
                                    }
                                }
                                else if (vType == vouType.PP.ToString())
                                {
                                    // PP uses the supplier's invoice number and date.
                                    // REFERENCEDATE is set only when SupplierInvDate converts to a
                                    // non-empty string.
                                    objMsg.VOUCHER.REFERENCE = dr["SupplierInvNo"].ConvertToString();
                                    objMsg.VOUCHER.VOUCHERNUMBER = dr["InvNo"].ConvertToString();
                                    if (!string.IsNullOrEmpty(dr["SupplierInvDate"].ConvertToString()))
                                    {
                                        objMsg.VOUCHER.REFERENCEDATE = Convert.ToDateTime(dr["SupplierInvDate"]).ToString("yyyyMMdd");
                                    }
                                }
                                else
                                {
                                    // SS is the only type left here, and it uses InvNo for both
                                    // fields.
                                    objMsg.VOUCHER.REFERENCE = dr["InvNo"].ConvertToString();
                                    objMsg.VOUCHER.VOUCHERNUMBER = dr["InvNo"].ConvertToString();
                                }

                                if (T08 != null && T08.Rows.Count > 0)
                                {
                                    //Get Party Info
                                    List<DataRow> drParty = T08.AsEnumerable().Where(r => r.Field<string>("Vno") == vcode).ToList();
                                    // Party details come from the first T08 row with this Vno. If
                                    // T08 has rows but none for this voucher, dtParty is an empty
                                    // clone and none of these fields are set here. The T01 party
                                    // row below then supplies only the GSTIN.
                                    DataTable dtParty = drParty.Any() ? drParty.CopyToDataTable() : T08.Clone();

                                    if (dtParty.Rows.Count > 0)
                                    {
                                        objMsg.VOUCHER.STATENAME = dtParty.Rows[0]["PartyStateName"].ConvertToString();
                                        // R gives Regular, C gives Composition, S gives Consumer,
                                        // and any other value, including empty, gives
                                        // Unregistered.
                                        objMsg.VOUCHER.GSTREGISTRATIONTYPE = (dtParty.Rows[0]["PartyRegType"].ConvertToString() == "R" ? "Regular" : (dtParty.Rows[0]["PartyRegType"].ConvertToString() == "C" ? "Composition" : (dtParty.Rows[0]["PartyRegType"].ConvertToString() == "S" ? "Consumer" : "Unregistered")));
                                        objMsg.VOUCHER.COUNTRYOFRESIDENCE = "India";
                                        objMsg.VOUCHER.PARTYGSTIN = dtParty.Rows[0]["PartyGSTIN"].ConvertToString();
                                        objMsg.VOUCHER.FBTPAYMENTTYPE = "Default";
                                        objMsg.VOUCHER.PERSISTEDVIEW = "Invoice Voucher View";
                                        objMsg.VOUCHER.PLACEOFSUPPLY = dtParty.Rows[0]["PartyStateName"].ConvertToString();
                                        objMsg.VOUCHER.BASICBUYERNAME = dtParty.Rows[0]["PartyName"].ConvertToString();
                                    }
                                }
                                objMsg.VOUCHER.ISINVOICE = "Yes";
                                objMsg.VOUCHER.OBJVIEW = "Invoice Voucher View";
                                objMsg.VOUCHER.LEDGERENTRIESLIST = new List<LEDGERENTRIESLIST>();

                                List<LEDGERENTRIESLIST> lstout = new List<LEDGERENTRIESLIST>();
                                List<DataRow> dritems = new List<DataRow>();
                                // Field<decimal> needs the amount column to be typed decimal;
                                // otherwise the cast throws and this voucher is dropped. Rows are
                                // ordered largest amount first. That order is the order of
                                // LEDGERENTRIESLIST, and it decides which row sets AcctName last.
                                dritems = T01.AsEnumerable().Where(r => r.Field<string>("Vno") == vcode).OrderByDescending(r => r.Field<decimal>("amount")).ToList();

                                string ledgeracct = string.Empty;
                                string crdrT02 = string.Empty;

                                foreach (DataRow dr1 in dritems)
                                {
                                    ledgeracct = dr1["AcctCode"].ConvertToString();
                                    crdrT02 = dr1["CrDr"].ConvertToString();
                                    AcctName = dr1["AcctName"].ConvertToString();

                                    LEDGERENTRIESLIST objOut = new LEDGERENTRIESLIST();

                                    // TS and TP rows skip this block unless Vtype and SubVType are
                                    // both NC or both ND. For those vouchers every T01 row is
                                    // handled here, and the T02 comparison below is skipped.
                                    if ((AcctName != "TS"
                                        && AcctName != "TP")
                                        || (vType == vouType.NC.ToString() && SubVtype == vouType.NC.ToString())
                                        || (vType == vouType.ND.ToString() && SubVtype == vouType.ND.ToString())
                                        )
                                    {
                                        // For NC/NC and ND/ND vouchers, every row, not only PR or
                                        // BK, overwrites the party name and address. The last T01
                                        // row, the one with the smallest amount, therefore decides
                                        // them.
                                        if (AcctName == "PR" || AcctName == "BK"
                                            || (vType == vouType.NC.ToString() && SubVtype == vouType.NC.ToString())
                                            || (vType == vouType.ND.ToString() && SubVtype == vouType.ND.ToString()))
                                        {
                                            objMsg.VOUCHER.PARTYNAME = dr1["LedgerName"].ConvertToString();
                                            objMsg.VOUCHER.PARTYLEDGERNAME = dr1["LedgerName"].ConvertToString();
                                            objMsg.VOUCHER.BASICBASEPARTYNAME = dr1["LedgerName"].ConvertToString();
                                            // The T01 GSTIN is used only when T08 has no row for
                                            // this Vno, so a matching T08 row's PartyGSTIN set
                                            // above is kept.
                                            if (T08 == null || T08.Rows.Count == 0 || !T08.AsEnumerable().Any(r => r.Field<string>("Vno") == vcode)) objMsg.VOUCHER.PARTYGSTIN = dr1["GSTIN"].ConvertToString();
                                            // When T08 is missing or empty, registration type,
                                            // state and GSTIN come from this T01 row. Place of
                                            // supply comes from the T41 PlaceOfSupply code.
                                            if (T08 == null || T08.Rows.Count == 0)
                                            {
                                                objMsg.VOUCHER.GSTREGISTRATIONTYPE = (dr1["PartyRegType"].ConvertToString() == "R" ? "Regular" : (dr1["PartyRegType"].ConvertToString() == "C" ? "Composition" : (dr1["PartyRegType"].ConvertToString() == "S" ? "Consumer" : "Unregistered")));
                                                objMsg.VOUCHER.STATENAME = dr1["State"].ConvertToString();
                                                objMsg.VOUCHER.COUNTRYOFRESIDENCE = "India";
                                                objMsg.VOUCHER.PARTYGSTIN = dr1["GSTIN"].ConvertToString();
                                                objMsg.VOUCHER.PLACEOFSUPPLY = PlaceOfSupply;
                                            }

                                            objMsg.VOUCHER.ADDRESSLIST = new List<ADDRESSLIST>();

                                            List<ADDRESSLIST> lstAddrList = new List<ADDRESSLIST>();
                                            ADDRESSLIST objAddress = new ADDRESSLIST();
                                            objAddress.ADDRESS = new List<string>();
                                            // Unlike the address lists in the other layouts, this
                                            // one is tagged with TYPE String.
                                            objAddress.TYPE = "String";
                                            objAddress.ADDRESS.Add(dr1["Address1"].ConvertToString());
                                            objAddress.ADDRESS.Add(dr1["Address2"].ConvertToString());
                                            objAddress.ADDRESS.Add(dr1["Address3"].ConvertToString());
                                            objAddress.ADDRESS.Add(dr1["Address4"].ConvertToString());
                                            lstAddrList.Add(objAddress);

                                            objMsg.VOUCHER.ADDRESSLIST = lstAddrList;
                                        }

                                        // The party test here includes CS, which the party-name
                                        // block above does not. SS, PR and ND mark party rows
                                        // deemed positive and other rows not; PP, SR and NC
                                        // reverse that. LEDGERFROMITEM is No for non-party rows in
                                        // the first group and for every row in the second.
                                        if (vType == vouType.SS.ToString()
                                            || vType == vouType.PR.ToString()
                                            || vType == vouType.ND.ToString())
                                        {
                                            if (AcctName == "PR" || AcctName == "CS" || AcctName == "BK")
                                            {
                                                objOut.ISPARTYLEDGER = "Yes";
                                                objOut.ISDEEMEDPOSITIVE = "Yes";
                                                objOut.ISLASTDEEMEDPOSITIVE = "Yes";
                                            }
                                            else
                                            {
                                                objOut.ISPARTYLEDGER = "No";
                                                objOut.LEDGERFROMITEM = "No";
                                                objOut.ISDEEMEDPOSITIVE = "No";
                                                objOut.ISLASTDEEMEDPOSITIVE = "No";
                                            }
                                        }
                                        else if (vType == vouType.PP.ToString()
                                            || vType == vouType.SR.ToString()
                                            || vType == vouType.NC.ToString())
                                        {
                                            if (AcctName == "PR" || AcctName == "CS" || AcctName == "BK")
                                            {
                                                objOut.ISPARTYLEDGER = "Yes";
                                                objOut.ISDEEMEDPOSITIVE = "No";
                                                objOut.ISLASTDEEMEDPOSITIVE = "No";
                                            }
                                            else
                                            {
                                                objOut.ISPARTYLEDGER = "No";
                                                objOut.ISDEEMEDPOSITIVE = "Yes";
                                                objOut.ISLASTDEEMEDPOSITIVE = "Yes";
                                            }
                                            objOut.LEDGERFROMITEM = "No";
                                        }

                                        objOut.LEDGERNAME = dr1["LedgerName"].ConvertToString();

                                        // The C/D rule gives the default amount. The NC and ND
                                        // rules below may replace it.
                                        if (crdrT02 == "C")
                                        {
                                            objOut.AMOUNT = Convert.ToDecimal(dr1["Amount"]);
                                        }
                                        else if (crdrT02 == "D")
                                        {
                                            objOut.AMOUNT = Convert.ToDecimal(dr1["Amount"]) * -1;
                                        }

                                        // For NC with N1 and ND with N3, PR, TS and TX amounts
                                        // ignore CrDr and are rebuilt from the raw Amount. PR is
                                        // negated when FlagF80 is SS or PR; TS and TX when it is
                                        // SR or PP. Example: NC/N1, PR row, Amount 118, CrDr D,
                                        // FlagF80 SS. The C/D rule gives -118; this block resets
                                        // it to 118, then negates it to -118. With FlagF80 SR it
                                        // stays 118.
                                        if (vType == vouType.NC.ToString())
                                        {
                                            if (SubVtype == "N1")
                                            {
                                                if (AcctName == "PR")
                                                {
                                                    objOut.AMOUNT = Convert.ToDecimal(dr1["Amount"]);
                                                    if (FlagF80 == "SS" || FlagF80 == "PR")
                                                    {
                                                        objOut.AMOUNT = objOut.AMOUNT * -1;
                                                    }
                                                }
                                                else if (AcctName == "TS" || AcctName == "TX")
                                                {
                                                    objOut.AMOUNT = Convert.ToDecimal(dr1["Amount"]);
                                                    if (FlagF80 == "SR" || FlagF80 == "PP")
                                                    {
                                                        objOut.AMOUNT = objOut.AMOUNT * -1;
                                                    }
                                                }
                                            }
                                        }
                                        else if (vType == vouType.ND.ToString())
                                        {
                                            if (SubVtype == "N3")
                                            {
                                                if (AcctName == "PR")
                                                {
                                                    objOut.AMOUNT = Convert.ToDecimal(dr1["Amount"]);
                                                    if (FlagF80 == "SS" || FlagF80 == "PR")
                                                    {
                                                        objOut.AMOUNT = Convert.ToDecimal(dr1["Amount"]) * -1;
                                                    }
                                                }
                                                else if (AcctName == "TS" || AcctName == "TX")
                                                {
                                                    objOut.AMOUNT = Convert.ToDecimal(dr1["Amount"]);
                                                    if (FlagF80 == "SR" || FlagF80 == "PP")
                                                    {
                                                        objOut.AMOUNT = objOut.AMOUNT * -1;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // A TS or TP row (outside the NC/NC and ND/ND cases) becomes
                                    // an extra-expense entry only when its amount differs from the
                                    // sum of this voucher's T02 rows with the same AcctCode. The
                                    // entry carries the difference, not the full amount.
                                    if (AcctName == "TS" || AcctName == "TP")
                                    {
                                        if (!(vType == vouType.NC.ToString() && SubVtype == vouType.NC.ToString())
                                            && !(vType == vouType.ND.ToString() && SubVtype == vouType.ND.ToString()))
                                        {
                                            // Only SS turns a D amount negative before comparing.
                                            // Other types compare the raw Amount.
                                            t01amt = Convert.ToDecimal(dr1["Amount"]);

                                            if (vType == vouType.SS.ToString())
                                            {
                                                t01amt = crdrT02 == "C" ? t01amt : t01amt * -1;
                                            }

                                            var dtRows = T02.AsEnumerable().Where(r => r.Field<string>("Vno") == vcode && r.Field<string>("AcctCode") == ledgeracct);
                                            // Field<decimal> needs T02's Amount to be decimal.
                                            // With no matching T02 rows the sum is 0, so the whole
                                            // amount becomes the difference.
                                            Decimal itemamt = dtRows.Sum(r => r.Field<decimal>("Amount"));
                                            // When the two are equal, this block sets no ledger
                                            // name, amount or flags. objOut is still added to the
                                            // list, carrying only a bill allocation if one
                                            // matches.
                                            if (t01amt != itemamt)
                                            {
                                                // Example for SS: a TS row with Amount 1000 and CrDr
                                                // C, against T02 items of 950, gives extraamt 50,
                                                // ledger Extra Exp(SM), AMOUNT 50, deemed No. With
                                                // items of 1020, extraamt is -20 and the else path
                                                // sets AMOUNT to -20.
                                                decimal extraamt = t01amt - itemamt;

                                                if (vType == vouType.SS.ToString() || vType == vouType.SR.ToString() || vType == vouType.NC.ToString())
                                                {
                                                    objOut.LEDGERNAME = "Extra Exp(SM)";
                                                }

                                                else if (vType == vouType.PP.ToString() || vType == vouType.PR.ToString() || vType == vouType.ND.ToString())
                                                {
                                                    objOut.LEDGERNAME = "Extra Exp(PM)";
                                                }

                                                if (AcctName == "TS")
                                                {
                                                    // For SR and NC, the C/D sign is applied whatever
                                                    // the sign of the difference, and the deemed flags
                                                    // are Yes. For SS, it is applied only to a positive
                                                    // difference; a negative one is kept as is.
                                                    if (extraamt > 0 || vType == vouType.SR.ToString() || vType == vouType.NC.ToString())
                                                    {
                                                        if (crdrT02 == "C")
                                                            objOut.AMOUNT = extraamt;
                                                        else if (crdrT02 == "D")
                                                            objOut.AMOUNT = extraamt * -1;
                                                    }
                                                    else
                                                    {
                                                        objOut.AMOUNT = extraamt;
                                                    }

                                                    objOut.ISDEEMEDPOSITIVE = (vType == vouType.SR.ToString() || vType == vouType.NC.ToString() ? "Yes" : "No");
                                                    objOut.ISLASTDEEMEDPOSITIVE = (vType == vouType.SR.ToString() || vType == vouType.NC.ToString() ? "Yes" : "No");
                                                }
                                                else if (AcctName == "TP")
                                                {
                                                    // PR and ND keep the difference's sign with deemed
                                                    // No. Other types negate a positive difference and
                                                    // turn a negative one into its absolute value, with
                                                    // deemed Yes. Example for PP: a TP row with Amount
                                                    // 1180 against items of 1000 gives extraamt 180 and
                                                    // AMOUNT -180. Against items of 1200, extraamt is
                                                    // -20 and AMOUNT is 20.
                                                    if (extraamt > 0 || vType == vouType.PR.ToString() || vType == vouType.ND.ToString())
                                                    {
                                                        objOut.AMOUNT = (vType == vouType.PR.ToString() || vType == vouType.ND.ToString() ? extraamt * 1 : extraamt * -1);
                                                        objOut.ISLASTDEEMEDPOSITIVE = (vType == vouType.PR.ToString() || vType == vouType.ND.ToString() ? "No" : "Yes");
                                                        objOut.ISDEEMEDPOSITIVE = (vType == vouType.PR.ToString() || vType == vouType.ND.ToString() ? "No" : "Yes");
                                                    }
                                                    else
                                                    {
                                                        objOut.AMOUNT = extraamt < 0 ? Math.Abs(extraamt) : extraamt * -1;
                                                        objOut.ISLASTDEEMEDPOSITIVE = (vType == vouType.PR.ToString() || vType == vouType.ND.ToString() ? "No" : "Yes");
                                                        objOut.ISDEEMEDPOSITIVE = (vType == vouType.PR.ToString() || vType == vouType.ND.ToString() ? "No" : "Yes");
                                                    }
                                                }

                                                objOut.ISPARTYLEDGER = "No";
                                            }
                                        }
                                    }

                                    // In this layout, bill rows of any type, including O, get an
                                    // allocation. Every T01 row that matches a bill row gets one,
                                    // TS and TP rows included.
                                    if (dtbill != null)
                                    {
                                        var dtRows = dtbill.AsEnumerable().Where(r => r.Field<string>("Vno") == vcode && r.Field<string>("AcctCode") == ledgeracct);
                                        var dtbillrow = dtRows.Any() ? dtRows.CopyToDataTable() : dtbill.Clone();
                                        if (dtbillrow.Rows.Count > 0)
                                        {
                                            List<BILLALLOCATIONSLIST> lstbillalloc = new List<BILLALLOCATIONSLIST>();
                                            BILLALLOCATIONSLIST objbill = new BILLALLOCATIONSLIST();

                                            objbill.NAME = (dtbillrow.Rows[0]["Particulars2"].ConvertToString() == "" ? dtbillrow.Rows[0]["Particulars1"].ConvertToString() : dtbillrow.Rows[0]["Particulars2"].ConvertToString());
                                            BILLCREDITPERIOD obj = new BILLCREDITPERIOD();
                                            obj.JD = "";
                                            obj.P = dtbillrow.Rows[0]["BillCreditPeriod"].ConvertToString();
                                            obj.Text = dtbillrow.Rows[0]["BillCreditPeriod"].ConvertToString();
                                            objbill.BILLCREDITPERIOD = obj;

                                            objbill.BILLTYPE = objCommon.GetBillTypeNameFromCode(dtbillrow.Rows[0]["BillType"].ConvertToString());
                                            objbill.TDSDEDUCTEEISSPECIALRATE = "No";
                                            objbill.AMOUNT = dtbillrow.Rows[0]["Amount"].ConvertToString();

                                            lstbillalloc.Add(objbill);

                                            objOut.BILLALLOCATIONSLIST = lstbillalloc;
                                        }
                                    }

                                    // Every T01 row adds one entry, even a TS or TP row whose
                                    // amounts agreed.
                                    lstout.Add(objOut);
                                }

                                objMsg.VOUCHER.LEDGERENTRIESLIST = lstout;

                                // Stock lines come from T02 rows with this Vno, in table order.
                                // Each emitted line gets one accounting allocation and either one
                                // batch entry or none.
                                objMsg.VOUCHER.INVENTORYENTRIESLIST = new List<INVENTORYENTRIESLIST>();

                                List<INVENTORYENTRIESLIST> lstinvout = new List<INVENTORYENTRIESLIST>();
                                List<DataRow> dritemsinv = new List<DataRow>();
                                dritemsinv = T02.AsEnumerable().Where(r => r.Field<string>("Vno") == vcode).ToList();
                                string itemcode = string.Empty;
                                string t02crdr = string.Empty;

                                bool IsT65 = false;
                                // IsT65 is decided once per voucher. If T65 holds any row for this
                                // Vno, only T02 rows with a matching eno in T65 are emitted, and
                                // their rate, amount and quantities come from that T65 row instead
                                // of T02.
                                if (dtT65 != null)
                                {
                                    IsT65 = dtT65.AsEnumerable().Where(r => r.Field<string>("Vno") == vcode).Count() > 0 ? true : false;
                                }

                                DataRow drT65 = null;

                                foreach (DataRow drItem in dritemsinv)
                                {
                                    // Cleared on each pass, so a line never reads the T65 row
                                    // found for the line before it.
                                    drT65 = null;

                                    if (IsT65)
                                    {
                                        // A T02 row whose eno has no T65 match is skipped
                                        // entirely: no stock line, batch or accounting allocation.
                                        if (dtT65.AsEnumerable().Where(r => r.Field<string>("vno") == vcode && r.Field<string>("eno") == Convert.ToString(drItem["eno"])).Count() == 0)
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            // First returns the first T65 row with this Vno and
                                            // eno. Any further matches are ignored.
                                            drT65 = dtT65.AsEnumerable().Where(r => r.Field<string>("Vno") == vcode && r.Field<string>("eno") == Convert.ToString(drItem["Eno"])).First();
                                        }
                                    }

                                    itemcode = drItem["ItemCode"].ConvertToString();
                                    t02crdr = drItem["CrDr"].ConvertToString();

                                    INVENTORYENTRIESLIST objAdqInvValOut = new INVENTORYENTRIESLIST();
                                    objAdqInvValOut.STOCKITEMNAME = drItem["ItemName"].ConvertToString();

                                    if (IsT65)
                                    {
                                        objAdqInvValOut.RATE = Convert.ToDecimal(drT65["Rate"]);
                                    }
                                    else
                                    {
                                        objAdqInvValOut.RATE = Convert.ToDecimal(drItem["Rate"]);
                                    }

                                    // SS, PR and ND lines carry a positive amount and deemed No.
                                    // PP, SR and NC lines carry a negated amount and deemed Yes.
                                    if (vType == vouType.SS.ToString()
                                        || vType == vouType.PR.ToString()
                                        || vType == vouType.ND.ToString())
                                    {
                                        objAdqInvValOut.GSTOVRDNTAXABILITY = "Taxable";
                                        objAdqInvValOut.GSTSOURCETYPE = "Stock Item";
                                        objAdqInvValOut.GSTITEMSOURCE = drItem["ItemName"].ConvertToString();
                                        objAdqInvValOut.HSNSOURCETYPE = "Stock Item";
                                        objAdqInvValOut.HSNITEMSOURCE = drItem["ItemName"].ConvertToString();
                                        objAdqInvValOut.GSTRATEINFERAPPLICABILITY = "As per Masters/Company";

                                        objAdqInvValOut.GSTHSNNAME = drItem["HSNCode"].ConvertToString();
                                        objAdqInvValOut.GSTHSNDESCRIPTION = drItem["UnitName"].ConvertToString();
                                        objAdqInvValOut.GSTHSNINFERAPPLICABILITY = "As per Masters/Company";

                                        objAdqInvValOut.ISDEEMEDPOSITIVE = "No";
                                        objAdqInvValOut.ISLASTDEEMEDPOSITIVE = "No";

                                        if (IsT65)
                                        {
                                            objAdqInvValOut.AMOUNT = Convert.ToDecimal(drT65["Amount"]);
                                        }
                                        else
                                        {
                                            objAdqInvValOut.AMOUNT = Convert.ToDecimal(drItem["Amount"]);
                                        }
                                    }
                                    else if (vType == vouType.PP.ToString()
                                        || vType == vouType.SR.ToString()
                                        || vType == vouType.NC.ToString())
                                    {
                                        objAdqInvValOut.GSTOVRDNTAXABILITY = "Taxable";
                                        objAdqInvValOut.GSTSOURCETYPE = "Stock Item";
                                        objAdqInvValOut.GSTITEMSOURCE = drItem["ItemName"].ConvertToString();
                                        objAdqInvValOut.HSNSOURCETYPE = "Stock Item";
                                        objAdqInvValOut.HSNITEMSOURCE = drItem["ItemName"].ConvertToString();
                                        objAdqInvValOut.GSTRATEINFERAPPLICABILITY = "As per Masters/Company";

                                        objAdqInvValOut.GSTHSNNAME = drItem["HSNCode"].ConvertToString();
                                        objAdqInvValOut.GSTHSNDESCRIPTION = drItem["UnitName"].ConvertToString();
                                        objAdqInvValOut.GSTHSNINFERAPPLICABILITY = "As per Masters/Company";

                                        objAdqInvValOut.ISDEEMEDPOSITIVE = "Yes";
                                        objAdqInvValOut.ISLASTDEEMEDPOSITIVE = "Yes";

                                        if (IsT65)
                                        {
                                            objAdqInvValOut.AMOUNT = Convert.ToDecimal(drT65["Amount"]) * -1;
                                        }
                                        else
                                        {
                                            objAdqInvValOut.AMOUNT = Convert.ToDecimal(drItem["Amount"]) * -1;
                                        }
                                    }

                                    // Quantities come from the same source as rate and amount: the
                                    // T65 row when IsT65 is set, otherwise T02. BILLEDQTY always
                                    // equals ACTUALQTY.
                                    if (IsT65)
                                    {
                                        objAdqInvValOut.ACTUALQTY = Convert.ToDecimal(drT65["ActualQty"]);
                                        objAdqInvValOut.BILLEDQTY = Convert.ToDecimal(drT65["ActualQty"]);
                                    }
                                    else
                                    {
                                        objAdqInvValOut.ACTUALQTY = Convert.ToDecimal(drItem["ActualQty"]);
                                        objAdqInvValOut.BILLEDQTY = Convert.ToDecimal(drItem["ActualQty"]);
                                    }

                                    lstinvout.Add(objAdqInvValOut);

                                    // With a batch table present, a line gets a batch list only if
                                    // a batch row matches its Vno and ItemCode, and only the first
                                    // such row is used, so two lines with the same ItemCode get
                                    // the same batch. With no batch table, each line gets a
                                    // default batch from T02's Amount and ActualQty, even when
                                    // IsT65 took the line's figures from T65.
                                    if (dtbatch != null)
                                    {
                                        var dtRows = dtbatch.AsEnumerable().Where(r => r.Field<string>("Vno") == vcode && r.Field<string>("ItemCode") == itemcode);
                                        var dtBatchRow = dtRows.Any() ? dtRows.CopyToDataTable() : dtbatch.Clone();
                                        if (dtBatchRow.Rows.Count > 0)
                                        {
                                            List<BATCHALLOCATIONSLIST> lstbatchalloc = new List<BATCHALLOCATIONSLIST>();
                                            // Passes the item's own CrDr.
                                            lstbatchalloc = this.GetBatchAllocationDetails(dtBatchRow, t02crdr);
                                            objAdqInvValOut.BATCHALLOCATIONSLIST = lstbatchalloc;
                                        }
                                    }
                                    else
                                    {
                                        List<BATCHALLOCATIONSLIST> lstbatchalloc = new List<BATCHALLOCATIONSLIST>();
                                        lstbatchalloc = this.GetDefaultBatchAllocationDetails(t02crdr, Convert.ToDecimal(drItem["Amount"]), Convert.ToDecimal(drItem["ActualQty"]));
                                        objAdqInvValOut.BATCHALLOCATIONSLIST = lstbatchalloc;
                                    }

                                    // Exactly one accounting allocation per stock line, posted to
                                    // the T02 row's LedgerName. GSTOVRDNNATURE comes from
                                    // GetInvoiceType with the T41 row's InvType and Vtype.
                                    List<ACCOUNTINGALLOCATIONSLIST> lstactacc = new List<ACCOUNTINGALLOCATIONSLIST>();
                                    ACCOUNTINGALLOCATIONSLIST objaccal = new ACCOUNTINGALLOCATIONSLIST();
                                    objaccal.LEDGERNAME = drItem["LedgerName"].ConvertToString();
                                    objaccal.GSTOVRDNNATURE = objCommon.GetInvoiceType(dr["InvType"].ConvertToString(), dr["Vtype"].ConvertToString());
                                    objaccal.GSTOVRDNTAXABILITY = "Taxable";

                                    // SS gets a positive amount with deemed No. PP gets a negated
                                    // amount with deemed Yes.
                                    if (vType == vouType.SS.ToString())
                                    {
                                        if (IsT65)
                                        {
                                            objaccal.AMOUNT = Convert.ToDecimal(drT65["Amount"]);
                                        }
                                        else
                                        {
                                            objaccal.AMOUNT = Convert.ToDecimal(drItem["Amount"]);
                                        }
                                        objaccal.ISDEEMEDPOSITIVE = "No";
                                        objaccal.ISLASTDEEMEDPOSITIVE = "No";
                                    }
                                    else if (vType == vouType.PP.ToString())
                                    {
                                        if (IsT65)
                                        {
                                            objaccal.AMOUNT = Convert.ToDecimal(drT65["Amount"]) * -1;
                                        }
                                        else
                                        {
                                            objaccal.AMOUNT = Convert.ToDecimal(drItem["Amount"]) * -1;
                                        }
                                        objaccal.ISDEEMEDPOSITIVE = "Yes";
                                        objaccal.ISLASTDEEMEDPOSITIVE = "Yes";
                                        objaccal.ISPARTYLEDGER = "No";

                                    }
                                    else if (vType == vouType.SR.ToString() || vType == vouType.NC.ToString())
                                    {
                                        if (IsT65)
                                        {
                                            objaccal.AMOUNT = Convert.ToDecimal(drT65["Amount"]) * -1;
                                        }
                                        else
                                        {
                                            objaccal.AMOUNT = Convert.ToDecimal(drItem["Amount"]) * -1;
                                        }
                                        // AcctName here is not from drItem. It still holds the
                                        // AcctName of the last T01 row in the ledger loop (the one
                                        // with the smallest amount), so every line of the voucher
                                        // takes the same branch.
                                        if (AcctName == "PR")
                                        {
                                            objaccal.ISPARTYLEDGER = "Yes";
                                            objaccal.ISDEEMEDPOSITIVE = "No";
                                            objaccal.ISLASTDEEMEDPOSITIVE = "No";
                                        }
                                        else
                                        {
                                            // For NC/N1 allocations outside the PR branch, FlagF80
                                            // SS or PR flips the already negated amount back:
                                            // Amount 100 gives -100, then 100.
                                            if (vType == vouType.NC.ToString() && SubVtype == "N1")
                                            {
                                                if (FlagF80 == "SS" || FlagF80 == "PR")
                                                {
                                                    objaccal.AMOUNT = objaccal.AMOUNT * -1;
                                                }
                                            }

                                            objaccal.ISPARTYLEDGER = "No";
                                            objaccal.ISDEEMEDPOSITIVE = "Yes";
                                            objaccal.ISLASTDEEMEDPOSITIVE = "Yes";
                                        }
                                    }

                                    // This is a separate if, not part of the chain above. It
                                    // applies to PR and ND and starts from the positive amount.
                                    if (vType == vouType.PR.ToString() || vType == vouType.ND.ToString())
                                    {
                                        if (IsT65)
                                        {
                                            objaccal.AMOUNT = Convert.ToDecimal(drT65["Amount"]);
                                        }
                                        else
                                        {
                                            objaccal.AMOUNT = Convert.ToDecimal(drItem["Amount"]);
                                        }

                                        if (AcctName == "PR")
                                        {
                                            objaccal.ISPARTYLEDGER = "Yes";
                                            objaccal.ISDEEMEDPOSITIVE = "Yes";
                                            objaccal.ISLASTDEEMEDPOSITIVE = "Yes";
                                        }
                                        else
                                        {
                                            // For ND/N3 allocations outside the PR branch, FlagF80
                                            // SR or PP negates the amount: Amount 100 gives -100.
                                            if (vType == vouType.ND.ToString() && SubVtype == "N3")
                                            {
                                                if (FlagF80 == "SR" || FlagF80 == "PP")
                                                {
                                                    objaccal.AMOUNT = objaccal.AMOUNT * -1;
                                                }
                                            }

                                            objaccal.ISPARTYLEDGER = "No";
                                            objaccal.LEDGERFROMITEM = "No";
                                            objaccal.ISDEEMEDPOSITIVE = "No";
                                            objaccal.ISLASTDEEMEDPOSITIVE = "No";
                                        }
                                    }

                                    lstactacc.Add(objaccal);

                                    objAdqInvValOut.ACCOUNTINGALLOCATIONSLIST = lstactacc;

                                    // Assigned on every pass. A voucher with no emitted lines
                                    // keeps the empty list set before the loop.
                                    objMsg.VOUCHER.INVENTORYENTRIESLIST = lstinvout;
                                }
                            }

                            //Consumption JV
                            else if (vType == vouType.IJ.ToString() || vType == vouType.IN.ToString())
                            {
                                // This layout fills the inward and outward stock lists and no
                                // ledger entries. T01 and T65 are not read for these types.
                                objMsg.VOUCHER.ISINVOICE = "No";
                                objMsg.VOUCHER.OBJVIEW = "Consumption Voucher View";
                                objMsg.VOUCHER.REFERENCE = dr["InvNo"].ConvertToString();

                                List<DataRow> dritemsinv = T02.AsEnumerable().Where(r => r.Field<string>("Vno") == vcode).ToList();
                                string itemcode = string.Empty;
                                string t02crdr = string.Empty;

                                objMsg.VOUCHER.INVENTORYENTRIESOUTLIST = new List<INVENTORYENTRIESOUTLIST>();

                                List<INVENTORYENTRIESOUTLIST> lstinvoutputout = new List<INVENTORYENTRIESOUTLIST>();

                                objMsg.VOUCHER.INVENTORYENTRIESINLIST = new List<INVENTORYENTRIESINLIST>();

                                List<INVENTORYENTRIESINLIST> lstinvinputout = new List<INVENTORYENTRIESINLIST>();

                                foreach (DataRow drItem in dritemsinv)
                                {
                                    t02crdr = drItem["CrDr"].ConvertToString();
                                    itemcode = drItem["ItemCode"].ConvertToString();
                                    // CrDr sets the direction. C lines go to
                                    // INVENTORYENTRIESINLIST with a negated amount and deemed Yes;
                                    // D lines go to INVENTORYENTRIESOUTLIST with a positive amount
                                    // and deemed No. Any other CrDr value drops the line.
                                    if (t02crdr == "C")
                                    {
                                        INVENTORYENTRIESINLIST objAdqInvValOut = new INVENTORYENTRIESINLIST();
                                        objAdqInvValOut.STOCKITEMNAME = drItem["ItemName"].ConvertToString();
                                        objAdqInvValOut.ISDEEMEDPOSITIVE = "Yes";
                                        objAdqInvValOut.ISLASTDEEMEDPOSITIVE = "Yes";
                                        objAdqInvValOut.RATE = Convert.ToDecimal(drItem["Rate"]);
                                        objAdqInvValOut.AMOUNT = Convert.ToDecimal(drItem["Amount"]) * -1;
                                        objAdqInvValOut.ACTUALQTY = Convert.ToDecimal(drItem["ActualQty"]);
                                        objAdqInvValOut.BILLEDQTY = Convert.ToDecimal(drItem["ActualQty"]);

                                        lstinvinputout.Add(objAdqInvValOut);

                                        // Same batch rule as the invoice layout: the first
                                        // matching batch row; none if a batch table exists without
                                        // a match; the default batch if there is no table.
                                        if (dtbatch != null)
                                        {
                                            var dtRows = dtbatch.AsEnumerable().Where(r => r.Field<string>("Vno") == vcode && r.Field<string>("ItemCode") == itemcode);
                                            var dtBatchRow = dtRows.Any() ? dtRows.CopyToDataTable() : dtbatch.Clone();
                                            if (dtBatchRow.Rows.Count > 0)
                                            {
                                                List<BATCHALLOCATIONSLIST> lstbatchalloc = this.GetBatchAllocationDetails(dtBatchRow, t02crdr);
                                                objAdqInvValOut.BATCHALLOCATIONSLIST = lstbatchalloc;
                                            }
                                        }
                                        else
                                        {
                                            List<BATCHALLOCATIONSLIST> lstbatchalloc = this.GetDefaultBatchAllocationDetails(t02crdr, Convert.ToDecimal(drItem["Amount"]), Convert.ToDecimal(drItem["ActualQty"]));
                                            objAdqInvValOut.BATCHALLOCATIONSLIST = lstbatchalloc;
                                        }
                                    }
                                    else if (t02crdr == "D")
                                    {
                                        INVENTORYENTRIESOUTLIST objAdqInvValOut = new INVENTORYENTRIESOUTLIST();
                                        objAdqInvValOut.STOCKITEMNAME = drItem["ItemName"].ConvertToString();
                                        objAdqInvValOut.ISDEEMEDPOSITIVE = "No";
                                        objAdqInvValOut.ISLASTDEEMEDPOSITIVE = "No";
                                        objAdqInvValOut.RATE = Convert.ToDecimal(drItem["Rate"]);
                                        objAdqInvValOut.AMOUNT = Convert.ToDecimal(drItem["Amount"]);
                                        objAdqInvValOut.ACTUALQTY = Convert.ToDecimal(drItem["ActualQty"]);
                                        objAdqInvValOut.BILLEDQTY = Convert.ToDecimal(drItem["ActualQty"]);

                                        lstinvoutputout.Add(objAdqInvValOut);

                                        if (dtbatch != null)
                                        {
                                            var dtRows = dtbatch.AsEnumerable().Where(r => r.Field<string>("Vno") == vcode && r.Field<string>("ItemCode") == itemcode);
                                            var dtBatchRow = dtRows.Any() ? dtRows.CopyToDataTable() : dtbatch.Clone();
                                            if (dtBatchRow.Rows.Count > 0)
                                            {
                                                List<BATCHALLOCATIONSLIST> lstbatchalloc = this.GetBatchAllocationDetails(dtBatchRow, t02crdr);
                                                objAdqInvValOut.BATCHALLOCATIONSLIST = lstbatchalloc;
                                            }
                                        }
                                        else
                                        {
                                            List<BATCHALLOCATIONSLIST> lstbatchalloc = this.GetDefaultBatchAllocationDetails(t02crdr, Convert.ToDecimal(drItem["Amount"]), Convert.ToDecimal(drItem["ActualQty"]));
                                            objAdqInvValOut.BATCHALLOCATIONSLIST = lstbatchalloc;
                                        }
                                    }

                                    // Both lists are reassigned on each pass. With no T02 rows
                                    // they stay the empty lists created before the loop.
                                    objMsg.VOUCHER.INVENTORYENTRIESINLIST = lstinvinputout;
                                    objMsg.VOUCHER.INVENTORYENTRIESOUTLIST = lstinvoutputout;
                                }
                            }
                            else
                            {
                                // A row that matches no layout is still added, as null. The result
                                // can therefore hold null entries, one for each such row.
                                objMsg = null;
                            }
                            lstvch.Add(objMsg);
                        }
                        catch (Exception ex)
                        {
                            // Logs and moves on to the next T41 row. This voucher is not added.
                            GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Reached when something outside the per-row try fails, such as a missing T41
                    // or a bad header field. The loop stops, and the vouchers built so far are
                    // returned.
                    GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                }
                return lstvch;

            }
            catch (Exception ex)
            {
                // Reached only for failures before the loop's try, such as a null ds. The list is
                // then empty.
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return lstvch;
            }
        }

        /// <summary>
        /// Builds a one-entry batch list with fixed godown and batch names. C keeps amt, D negates
        /// it, and any other value leaves AMOUNT at its default. Both quantities take actqty
        /// unsigned: D with 250 and 5 gives AMOUNT -250 and quantities of 5. A failure is logged
        /// and an empty list is returned.
        /// </summary>
        public List<BATCHALLOCATIONSLIST> GetDefaultBatchAllocationDetails(string crdrT02, decimal amt, decimal actqty)
        {
            List<BATCHALLOCATIONSLIST> lstbatchalloc = new List<BATCHALLOCATIONSLIST>();

            try
            {
                BATCHALLOCATIONSLIST objbatchinv = new BATCHALLOCATIONSLIST();
                objbatchinv.GODOWNNAME = "Main Location";
                objbatchinv.BATCHNAME = "Primary Batch";

                if (crdrT02 == "C")
                {
                    objbatchinv.AMOUNT = Convert.ToDecimal(amt);
                }
                else if (crdrT02 == "D")
                {
                    objbatchinv.AMOUNT = Convert.ToDecimal(amt) * -1;
                }

                objbatchinv.ACTUALQTY = Convert.ToDecimal(actqty);
                objbatchinv.BILLEDQTY = Convert.ToDecimal(actqty);

                lstbatchalloc.Add(objbatchinv);

                return lstbatchalloc;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return lstbatchalloc;
            }
        }

        /// <summary>
        /// Turns only the first row of _dtbatch into a one-entry list, applying the same C/D sign
        /// rule to its Amount. With no rows, Rows[0] throws and the catch returns an empty list;
        /// the callers here pass only tables with at least one row.
        /// </summary>
        public List<BATCHALLOCATIONSLIST> GetBatchAllocationDetails(DataTable _dtbatch, string crdr)
        {
            List<BATCHALLOCATIONSLIST> lstbatchalloc = new List<BATCHALLOCATIONSLIST>();

            try
            {
                BATCHALLOCATIONSLIST objbatchinv = new BATCHALLOCATIONSLIST();
                // A DBNull MFDate makes Convert.ToDateTime throw. The catch then returns an empty
                // list rather than a batch without a date.
                objbatchinv.MFDON = Convert.ToDateTime(_dtbatch.Rows[0]["MFDate"]).ToString("yyyyMMdd");
                objbatchinv.GODOWNNAME = _dtbatch.Rows[0]["GoDownName"].ConvertToString();
                objbatchinv.BATCHNAME = _dtbatch.Rows[0]["BatchName"].ConvertToString();

                if (crdr == "C")
                {
                    objbatchinv.AMOUNT = Convert.ToDecimal(_dtbatch.Rows[0]["Amount"]);
                }
                else if (crdr == "D")
                {
                    objbatchinv.AMOUNT = Convert.ToDecimal(_dtbatch.Rows[0]["Amount"]) * -1;
                }

                // Quantities come from the batch row, not the stock line, and are never signed.
                objbatchinv.ACTUALQTY = Convert.ToDecimal(_dtbatch.Rows[0]["ActualQty"]);
                objbatchinv.BILLEDQTY = Convert.ToDecimal(_dtbatch.Rows[0]["ActualQty"]);

                lstbatchalloc.Add(objbatchinv);

                return lstbatchalloc;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return lstbatchalloc;
            }
        }
    }

}
