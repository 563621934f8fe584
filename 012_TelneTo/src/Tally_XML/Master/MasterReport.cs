/*
 * Turns a DataSet of master tables into one flat list of TALLYMESSAGE objects: units, godowns,
 * account groups, ledgers, stock categories, stock groups, stock items and a company entry.
 * GetMasterModel looks up each table by name, calls one builder per kind when the table exists,
 * and concatenates the results onto the unit list. The instance keeps three lists of keys it has
 * already emitted (unit names, category GUIDs, group GUIDs). A later call on the same instance
 * skips those keys, so a fresh instance is needed to emit them again. Every method catches its own
 * exceptions, logs them, and returns whatever it had built before the failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelneTo.Class;
using System.Data.OleDb;
using System.Data.SqlClient;
using TelneTo.Tally_XML.Model;

namespace TelneTo.Tally_XML.Master
{
    /// <summary>
    /// Not static and not thread-safe: the dedupe lists and the scratch string fields below are
    /// shared by every call made on one instance.
    /// </summary>
    public class MasterReport
    {
        /// <summary>
        /// Scratch values for account group parent resolution, overwritten for each row in
        /// GetAcctGrpModel; nothing reads them across rows.
        /// </summary>
        private string grpName = "";
        private string tallygrpName = "";
        /// <summary>
        /// Holds the current item's TypeOfSupply code while GetStockItemModel maps it; overwritten
        /// per item.
        /// </summary>
        private string GstType = "";
        /// <summary>
        /// Current ledger's AcctGrpCode, rewritten for each row in GetLedgerModel before the GST
        /// applicability branch reads it.
        /// </summary>
        private string grpcd = "";
        /// <summary>
        /// yyyyMMdd string written into unit reporting UQC details and into the party ledger's GST
        /// registration and mailing details, so all of them share one start value.
        /// </summary>
        string APPLICABLEFROM = "20230401";

        /// <summary>
        /// Shared helper for name mapping, GUID formatting and GST type lookups; the builders below
        /// call it on almost every row.
        /// </summary>
        Common objCommon = new Common();


        /// <summary>
        /// Unit names already emitted by GetUnitModel; because it lives on the instance, a second
        /// call with the same units returns nothing for them.
        /// </summary>
        private List<string> _units = new List<string>();
        /// <summary>
        /// Category GUIDs already seen by GetStockCatModel, recorded whether or not a message was
        /// produced for them.
        /// </summary>
        private List<string> _stkcat = new List<string>();
        /// <summary>
        /// Group GUIDs already seen by GetStockGrpModel, kept with the same seen-before-name-check
        /// rule as the category list.
        /// </summary>
        private List<string> _stkgrp = new List<string>();
        /// <summary>
        /// Entry point; a missing table simply leaves that kind of message out, and the returned
        /// list is the unit list with every other list appended to it.
        /// </summary>
        public List<TALLYMESSAGE> GetMasterModel(DataSet ds)
        {
            List<TALLYMESSAGE> objaccgrp = new List<TALLYMESSAGE>();
            List<TALLYMESSAGE> acctList = new List<TALLYMESSAGE>();
            List<TALLYMESSAGE> stkitemList = new List<TALLYMESSAGE>();
            List<TALLYMESSAGE> unitList = new List<TALLYMESSAGE>();
            List<TALLYMESSAGE> locationList = new List<TALLYMESSAGE>();
            List<TALLYMESSAGE> stkgrpList = new List<TALLYMESSAGE>();
            List<TALLYMESSAGE> stkcatList = new List<TALLYMESSAGE>();
            TALLYMESSAGE compdetails = new TALLYMESSAGE();


            try
            {

                // Tables are looked up by name, and DataSet's string indexer gives null for a name
                // it lacks; each builder call below is guarded by one of these null checks.
                DataTable dtcomp = ds.Tables["M00"];
                DataTable dtacct = ds.Tables["M01"];
                DataTable dtLocation = ds.Tables["M28"];
                DataTable dtstkgrp = ds.Tables["stkCatGrp"];
                DataTable dtbill_lgr = ds.Tables["bill_lgr"];
                DataTable dtAcctGrp = ds.Tables["AcctGrp"];
                DataTable dtAcct = ds.Tables["Acct"];
                DataTable dtitem = ds.Tables["item"];
                DataTable dtbatch_loc = ds.Tables["batch_loc"];



                GlobalClass.WriteLog("Process Started : - Generating Master XML File.....!!!!!!", GlobalClass.LogType.Info);


                // Creating Unit list 
                if (dtitem != null)
                {
                    // Must run before the lists are merged, because unitList is the list
                    // everything else is appended to and is the one returned.
                    unitList = GetUnitModel(dtitem);
                }

                //Creating AccountGroup list
                if (dtAcctGrp != null)
                {
                    objaccgrp = GetAcctGrpModel(dtAcctGrp);
                }


                //Creating Account list
                if (dtacct != null)
                {
                    // Runs only when the M01 table is present, but the rows come from the Acct
                    // table; when that table is missing, GetLedgerModel still returns its two
                    // fixed ledgers.
                    acctList = GetLedgerModel(dtAcct, dtbill_lgr);
                }

                if (dtstkgrp != null)
                {
                    // Groups and categories both come from the stkCatGrp table: each row carries
                    // one group GUID and one category GUID, and each builder dedupes on its own
                    // column.
                    stkgrpList = GetStockGrpModel(dtstkgrp);
                }


                if (dtstkgrp != null)
                {
                    stkcatList = GetStockCatModel(dtstkgrp);
                }


                //Creating Stock Item list
                if (dtitem != null)
                {
                    List<string> listOfItems = new List<string>();
                    // Trimmed, distinct item codes; an item spread over several rows (one per GST
                    // rate entry) becomes one stock item. A null ItemCode throws here, which sends
                    // control to the catch with only units gathered.
                    listOfItems = dtitem.AsEnumerable().Select(s => s.Field<string>("ItemCode").Trim()).Distinct().ToList();
                    stkitemList = GetStockItemModel(dtitem, dtbatch_loc, listOfItems);
                }


                //Creating Company detail Model
                if (dtcomp != null)
                {
                    // compdetails starts as an empty message, so when M00 is absent an entry with
                    // no COMPANY set is still appended at the end.
                    compdetails = GetCompanyDetailModel(dtcomp);
                }


                //Creating Location Model
                if (dtLocation != null)
                {
                    locationList = GetLocationModel(dtLocation);
                }


                // From here the append order fixes the order of messages in the output. Units come
                // first, then godowns, account groups, ledgers, stock categories and groups, stock
                // items, and the company entry last.
                if (locationList != null)
                {
                    unitList.AddRange(locationList);
                }

                // Account groups go ahead of ledgers so a ledger's PARENT group is already defined
                // earlier in the message stream.
                if (objaccgrp.Count > 0)
                {
                    unitList.AddRange(objaccgrp);
                }

                if (acctList.Count > 0)
                {
                    unitList.AddRange(acctList);
                }

                // Categories are appended before groups even though they are built after them;
                // only this append order matters for the output.
                if (stkcatList.Count > 0)
                {
                    unitList.AddRange(stkcatList);
                }


                if (stkgrpList.Count > 0)
                {
                    unitList.AddRange(stkgrpList);
                }

                // Stock items follow categories and groups, which their PARENT and CATEGORY names
                // point at.
                if (stkitemList.Count > 0)
                {
                    unitList.AddRange(stkitemList);
                }



                if (compdetails != null)
                {
                    unitList.Add(compdetails);
                }

                return unitList;

            }
            catch (Exception ex)
            {
                // On failure, the return holds whatever had already been appended to unitList;
                // lists built but not yet merged are lost.
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return unitList;
            }
        }

        //Method to create Account Group Model
        public List<TALLYMESSAGE> GetAcctGrpModel(DataTable dtAcctGrp)
        {
            // One GROUP message per row, with no dedupe, so duplicate rows in the table produce
            // duplicate groups.
            List<TALLYMESSAGE> acctgrpList = new List<TALLYMESSAGE>();
            try
            {
                if (dtAcctGrp != null)
                {

                    foreach (var dtrowAcct in dtAcctGrp.Rows)
                    {
                        TALLYMESSAGE acctGrp = new TALLYMESSAGE();
                        acctGrp.GROUP = new GROUP();

                        // The child name goes through GetAcctGrpName, and the same mapping is
                        // applied to the parent and to the language name list, so all three stay
                        // consistent.
                        acctGrp.GROUP.NAME = objCommon.GetAcctGrpName(((DataRow)dtrowAcct)["ChildName"].ConvertToString());
                        acctGrp.GROUP.RESERVEDNAME = "";
                        acctGrp.GROUP.GUID = objCommon.GetFormatedGUID(((DataRow)dtrowAcct)["GUID"].ConvertToString());


                        //Assign the parent group name for the account group
                        grpName = objCommon.GetAcctGrpName(((DataRow)dtrowAcct)["ParentName"].ConvertToString());
                        // PARENT is set only when the duplicate check returns a name different
                        // from the mapped parent; when they match, PARENT is left unset on the
                        // group.
                        tallygrpName = objCommon.CheckDuplicateGrpNameForTally(grpName);
                        if (grpName != tallygrpName)
                        {
                            //"G0000008" is placed under "Current Assets" for the Transporter Ledger
                            acctGrp.GROUP.PARENT = ((DataRow)dtrowAcct)["AcctGrpCode"].ConvertToString() == "G0000008" ? "Current Assets" : grpName;
                        }
                        // Every builder attaches a one-entry language name list holding the same
                        // display name as NAME, under language id "1000" and type "String".
                        List<LANGUAGENAMELIST> objTab = new List<LANGUAGENAMELIST>();
                        acctGrp.GROUP.LANGUAGENAMELIST = new List<LANGUAGENAMELIST>();
                        LANGUAGENAMELIST nameListtab = new LANGUAGENAMELIST();
                        nameListtab.LANGUAGEID = "1000";
                        nameListtab.NAMELIST = new List<NAMELIST>();

                        List<NAMELIST> nameLsttab = new List<NAMELIST>();
                        NAMELIST nameModeltab = new NAMELIST();
                        nameModeltab.NAME = objCommon.GetAcctGrpName(((DataRow)dtrowAcct)["ChildName"].ConvertToString());
                        nameModeltab.TYPE = "String";
                        nameLsttab.Add(nameModeltab);

                        nameListtab.NAMELIST = nameLsttab;
                        objTab.Add(nameListtab);

                        acctGrp.GROUP.LANGUAGENAMELIST = objTab;

                        // Every message this class builds carries the same fixed UDF string.
                        acctGrp.UDF = "TallyUDF";

                        acctgrpList.Add(acctGrp);
                    }

                }
        
                return acctgrpList;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return acctgrpList;
            }
        }


        //Method to create Account Ledger Model
        public List<TALLYMESSAGE> GetLedgerModel(DataTable dtAcct, DataTable dtbill_lgr)
        {
            // One LEDGER message per Acct row, then two fixed expense ledgers added at the end.
            List<TALLYMESSAGE> acctList = new List<TALLYMESSAGE>();

            try
            {
                if (dtAcct != null)
                {

                    foreach (var dtrowAcct in dtAcct.Rows)
                    {
                        TALLYMESSAGE acctLgr = new TALLYMESSAGE();

                        // The account code is kept aside because it is the key that matches this
                        // ledger's bill rows further down.
                        string acct = ((DataRow)dtrowAcct)["AcctCode"].ConvertToString();

                        acctLgr.LEDGER = new LEDGER();


                        acctLgr.LEDGER.ADDRESSLIST = new List<ADDRESSLIST>();
                        List<ADDRESSLIST> objadd = new List<ADDRESSLIST>();
                        ADDRESSLIST ad = new ADDRESSLIST();
                        ad.ADDRESS = new List<string>();
                        // The four address lines are stored in Address1 to Address4 order, empty
                        // strings included, so the list always has four entries.
                        ad.ADDRESS.Add(((DataRow)dtrowAcct)["Address1"].ConvertToString());
                        ad.ADDRESS.Add(((DataRow)dtrowAcct)["Address2"].ConvertToString());
                        ad.ADDRESS.Add(((DataRow)dtrowAcct)["Address3"].ConvertToString());
                        ad.ADDRESS.Add(((DataRow)dtrowAcct)["Address4"].ConvertToString());

                        objadd.Add(ad);
                        acctLgr.LEDGER.ADDRESSLIST = objadd;



                        string tempAcct = ((DataRow)dtrowAcct)["LedgerName"].ConvertToString();
                        acctLgr.LEDGER.NAME = tempAcct;
                        // RESERVEDNAME is set to the ledger name here, unlike groups, categories
                        // and items, which leave it empty.
                        acctLgr.LEDGER.RESERVEDNAME = tempAcct;

                        acctLgr.LEDGER.GUID = objCommon.GetFormatedGUID(((DataRow)dtrowAcct)["GUID"].ConvertToString());
                        acctLgr.LEDGER.EMAIL = ((DataRow)dtrowAcct)["Email"].ConvertToString();
                        acctLgr.LEDGER.INCOMETAXNUMBER = ((DataRow)dtrowAcct)["PANNO"].ConvertToString();
                        acctLgr.LEDGER.PARTYGSTIN = ((DataRow)dtrowAcct)["GSTIN"].ConvertToString();
                        acctLgr.LEDGER.PARENT = objCommon.GetAcctGrpName(((DataRow)dtrowAcct)["AcctGrpName"].ConvertToString());
                        acctLgr.LEDGER.IFSCODE = ((DataRow)dtrowAcct)["IFSC"].ConvertToString();
                        acctLgr.LEDGER.BANKDETAILS = ((DataRow)dtrowAcct)["AcctNo"].ConvertToString();
                        acctLgr.LEDGER.BANKBRANCHNAME = ((DataRow)dtrowAcct)["BranchName"].ConvertToString();
                        acctLgr.LEDGER.LEDGERPHONE = ((DataRow)dtrowAcct)["PhoneNo"].ConvertToString();
                        acctLgr.LEDGER.LEDGERCONTACT = ((DataRow)dtrowAcct)["ContactPerson"].ConvertToString();
                        acctLgr.LEDGER.LEDGERMOBILE = ((DataRow)dtrowAcct)["MobileNo"].ConvertToString();
                        // Bill-wise tracking is "Yes" only when IsBill is exactly "2"; any other
                        // value, including empty, gives "No".
                        acctLgr.LEDGER.ISBILLWISEON = ((DataRow)dtrowAcct)["IsBill"].ConvertToString() == "2" ? "Yes" : "No";

                        // AcctName "TX" marks a tax ledger; only these get TAXTYPE "GST" and a
                        // duty head mapped from GstType by the helper.
                        if (((DataRow)dtrowAcct)["AcctName"].ConvertToString() == "TX")
                        {
                            acctLgr.LEDGER.TAXTYPE = "GST";
                            acctLgr.LEDGER.GSTDUTYHEAD = objCommon.GetGSTTypeName(((DataRow)dtrowAcct)["GstType"].ConvertToString());

                        }
                        else
                        {
                            acctLgr.LEDGER.TAXTYPE = "Others";
                        }

                        grpcd = ((DataRow)dtrowAcct)["AcctGrpCode"].ConvertToString();

                        // GST applicability depends on the account group code: one fixed set of
                        // codes gives Applicable, a second set gives Not Applicable plus GST
                        // appropriation settings, and any other code leaves GSTAPPLICABLE unset.
                        if (grpcd == "G0000011" || grpcd == "G000002A" || grpcd == "G0000026" || grpcd == "G0000027")
                        {
                            acctLgr.LEDGER.GSTAPPLICABLE = "&#4; Applicable";
                        }
                        else if (grpcd == "G0000023" || grpcd == "G000023A" || grpcd == "G0000024")
                        {
                            acctLgr.LEDGER.GSTAPPLICABLE = "&#4; Not Applicable";
                            // Within the Not Applicable set, account code AVAUTO99 gets every
                            // appropriation field except APPROPRIATEFOR.
                            if (acct != "AVAUTO99")
                            {
                                acctLgr.LEDGER.APPROPRIATEFOR = "GST";
                            }
                            acctLgr.LEDGER.GSTAPPROPRIATETO = "Goods";
                            acctLgr.LEDGER.SERVICECATEGORY = "&#4; Not Applicable";
                            acctLgr.LEDGER.EXCISEALLOCTYPE = "Based on Value";
                            acctLgr.LEDGER.ISEXCISEAPPLICABLE = "Yes";
                        }

                        acctLgr.LEDGER.COUNTRYNAME = "India";
                        // Goods as type of supply is set only for AcctName "TS" or "TP"; other
                        // ledgers leave it unset.
                        if (((DataRow)dtrowAcct)["AcctName"].ConvertToString() == "TS" || ((DataRow)dtrowAcct)["AcctName"].ConvertToString() == "TP")
                        {
                            acctLgr.LEDGER.GSTTYPEOFSUPPLY = "Goods";
                        }
                        acctLgr.LEDGER.COUNTRYOFRESIDENCE = "India";
                        // The helper is given "1" here and "2" for the registration details block
                        // below, so the same GstRegType code can map to two different outputs.
                        acctLgr.LEDGER.GSTREGISTRATIONTYPE = objCommon.GetGSTRegType(((DataRow)dtrowAcct)["GstRegType"].ConvertToString(), "1");
                        acctLgr.LEDGER.LEDSTATENAME = ((DataRow)dtrowAcct)["State"].ConvertToString();
                        acctLgr.LEDGER.PINCODE = ((DataRow)dtrowAcct)["PinCode"].ConvertToString();

                        // The opening balance is passed through as the source's string form; the
                        // bill-wise block below compares that same string to "0.00".
                        acctLgr.LEDGER.OPENINGBALANCE = ((DataRow)dtrowAcct)["OPBal"].ConvertToString();






                        List<LANGUAGENAMELIST> objTab = new List<LANGUAGENAMELIST>();
                        acctLgr.LEDGER.LANGUAGENAMELIST = new List<LANGUAGENAMELIST>();
                        LANGUAGENAMELIST nameListtab = new LANGUAGENAMELIST();
                        nameListtab.LANGUAGEID = "1000";
                        List<NAMELIST> nameLsttab = new List<NAMELIST>();
                        nameListtab.NAMELIST = new List<NAMELIST>();
                        NAMELIST nameModeltab = new NAMELIST();
                        nameModeltab.NAME = tempAcct;
                        nameModeltab.TYPE = "String";
                        nameLsttab.Add(nameModeltab);

                        nameListtab.NAMELIST = nameLsttab;
                        objTab.Add(nameListtab);

                        acctLgr.LEDGER.LANGUAGENAMELIST = objTab;


                        // AcctName "PR" selects party ledgers; only these get a payment details
                        // entry with the bank fields, favouring the ledger name, as a non-default
                        // e-Fund Transfer.
                        if (((DataRow)dtrowAcct)["AcctName"].ConvertToString() == "PR")
                        {
                            List<PAYMENTDETAILSLIST> objpayd = new List<PAYMENTDETAILSLIST>();
                            PAYMENTDETAILSLIST pay = new PAYMENTDETAILSLIST();

                            pay.IFSCODE = ((DataRow)dtrowAcct)["IFSC"].ConvertToString();
                            pay.BANKNAME = ((DataRow)dtrowAcct)["BankName"].ConvertToString();
                            pay.ACCOUNTNUMBER = ((DataRow)dtrowAcct)["AcctNo"].ConvertToString();
                            pay.PAYMENTFAVOURING = tempAcct;
                            pay.TRANSACTIONNAME = "Primary";

                            pay.SETASDEFAULT = "No";
                            pay.DEFAULTTRANSACTIONTYPE = "e-Fund Transfer";

                            objpayd.Add(pay);
                            acctLgr.LEDGER.PAYMENTDETAILSLIST = objpayd;
                        }



                        // Same PR condition again: party ledgers also get GST registration details
                        // and a mailing details block, both dated from the class-level
                        // APPLICABLEFROM.
                        if (((DataRow)dtrowAcct)["AcctName"].ConvertToString() == "PR")
                        {
                            LEDGSTREGDETAILSLIST leg = new LEDGSTREGDETAILSLIST();

                            leg.APPLICABLEFROM = APPLICABLEFROM;
                            leg.GSTREGISTRATIONTYPE = objCommon.GetGSTRegType(((DataRow)dtrowAcct)["GstRegType"].ConvertToString(), "2");
                            leg.PLACEOFSUPPLY = ((DataRow)dtrowAcct)["State"].ConvertToString();
                            leg.GSTIN = ((DataRow)dtrowAcct)["GSTIN"].ConvertToString();
                            leg.ISOTHTERRITORYASSESSEE = "No";
                            leg.CONSIDERPURCHASEFOREXPORT = "No";
                            // Fixed flags for every PR ledger; none of them comes from the row.
                            leg.ISTRANSPORTER = "Yes";
                            leg.ISCOMMONPARTY = "No";

                            acctLgr.LEDGER.LEDGSTREGDETAILSLIST = leg;

                            LEDMAILINGDETAILSLIST mail = new LEDMAILINGDETAILSLIST();

                            List<ADDRESSLIST> objadd2 = new List<ADDRESSLIST>();
                            ADDRESSLIST ad_ = new ADDRESSLIST();
                            ad_.TYPE = "String";
                            ad_.ADDRESS = new List<string>();
                            // The mailing address puts Address4 first and then Address1 to
                            // Address3, unlike the ledger's own address list, which keeps the
                            // source order.
                            ad_.ADDRESS.Add(((DataRow)dtrowAcct)["Address4"].ConvertToString());

                            ad_.ADDRESS.Add(((DataRow)dtrowAcct)["Address1"].ConvertToString());
                            ad_.ADDRESS.Add(((DataRow)dtrowAcct)["Address2"].ConvertToString());
                            ad_.ADDRESS.Add(((DataRow)dtrowAcct)["Address3"].ConvertToString());

                            objadd2.Add(ad_);
                            mail.ADDRESSLIST = objadd2;
                            mail.APPLICABLEFROM = APPLICABLEFROM;
                            mail.PINCODE = ((DataRow)dtrowAcct)["PinCode"].ConvertToString();
                            mail.MAILINGNAME = tempAcct;
                            mail.STATE = ((DataRow)dtrowAcct)["State"].ConvertToString();
                            mail.COUNTRY = "India";

                            acctLgr.LEDGER.LEDMAILINGDETAILSLIST = mail;

                        }



                        //*****************Bill wise Details start******************************************************

                        if (dtbill_lgr != null)
                        {
                            // Bill rows are matched to this ledger by exact AcctCode, with no
                            // trimming. Clone gives an empty table with the same columns when
                            // nothing matches, so the loop below runs zero times.
                            var filterItems = dtbill_lgr.AsEnumerable().Where(r => r.Field<string>("AcctCode") == acct);
                            var dtA = filterItems.Any() ? filterItems.CopyToDataTable() : dtbill_lgr.Clone();
                            // This is a string test, so only the exact text "0.00" skips bill
                            // allocations. A nonzero balance with no matching bill rows assigns an
                            // empty allocation list.
                            if (((DataRow)dtrowAcct)["OPBal"].ConvertToString() != "0.00")
                            {
                                List<BILLALLOCATIONSLIST> objbl = new List<BILLALLOCATIONSLIST>();
                                // One allocation per bill row. For example, opening balance
                                // "1500.00" with two matching bill rows gives two entries, each
                                // with its own OPBal and Particulars.
                                for (int i = 0; i < dtA.Rows.Count; i++)
                                {
                                    BILLALLOCATIONSLIST bl = new BILLALLOCATIONSLIST();

                                    // BillDate is formatted yyyyMMdd for the bill and dd-MMM-yyyy
                                    // for the credit period. A DBNull date makes
                                    // Convert.ToDateTime throw, which ends the whole method
                                    // through the catch.
                                    bl.BILLDATE = Convert.ToDateTime(dtA.Rows[i]["BillDate"]).ToString("yyyyMMdd");
                                    bl.NAME = dtA.Rows[i]["Particulars"].ConvertToString();

                                    BILLCREDITPERIOD bc = new BILLCREDITPERIOD();
                                    bc.JD = "";
                                    bc.P = Convert.ToDateTime(dtA.Rows[i]["BillDate"]).ToString("dd-MMM-yyyy");
                                    bc.Text = Convert.ToDateTime(dtA.Rows[i]["BillDate"]).ToString("dd-MMM-yyyy");

                                    bl.BILLCREDITPERIOD = bc;

                                    bl.ISADVANCE = "No";

                                    bl.OPENINGBALANCE = dtA.Rows[i]["OPBal"].ConvertToString();




                                    objbl.Add(bl);

                                }

                                acctLgr.LEDGER.BILLALLOCATIONSLIST = objbl;
                            }
                        }
                        acctLgr.UDF = "TallyUDF";
                        acctList.Add(acctLgr);
                    }
                }

                // Added outside the row loop, so the two fixed ledgers are present even when
                // dtAcct is null; an exception in the loop skips them.
                acctList.Add(AddStaticSalesLedger());
                acctList.Add(AddStaticPurchaseLedger());

                return acctList;


            }
            catch (Exception ex)
            {
                // The partial list returned here holds only the ledgers finished before the
                // failing row, without the two fixed ones.
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return acctList;
            }
        }


        //Method to create Stock Category Model
        public List<TALLYMESSAGE> GetStockCatModel(DataTable dtstkcat)
        {
            // The category list is built from the same stkCatGrp rows as groups and deduped by
            // cat_GUID across all calls on this instance.
            List<TALLYMESSAGE> stockCatlist = new List<TALLYMESSAGE>();
            try
            {
                if (dtstkcat != null)
                {

                    foreach (var dtrowStkCat in dtstkcat.Rows)
                    {
                        // The message object is created for every row but added to the list only
                        // when a new GUID with a non-empty name is found.
                        TALLYMESSAGE stockCat = new TALLYMESSAGE();

                        if (!_stkcat.Contains(((DataRow)dtrowStkCat)["cat_GUID"].ConvertToString()))
                        {
                            // The GUID is recorded before the name check. If the first row with
                            // GUID X has an empty StkCatName, every later row with X is skipped
                            // even if it has a name.
                            _stkcat.Add(((DataRow)dtrowStkCat)["cat_GUID"].ConvertToString());
                            if (!string.IsNullOrEmpty(((DataRow)dtrowStkCat)["StkCatName"].ConvertToString()))
                            {
                                stockCat.STOCKCATEGORY = new STOCKCATEGORY();
                                stockCat.STOCKCATEGORY.NAME = ((DataRow)dtrowStkCat)["StkCatName"].ConvertToString();
                                stockCat.STOCKCATEGORY.RESERVEDNAME = "";
                                // Categories are emitted with an empty PARENT, so they form one
                                // flat level.
                                stockCat.STOCKCATEGORY.PARENT = "";
                                stockCat.STOCKCATEGORY.ISUPDATINGTARGETID = "No";
                                stockCat.STOCKCATEGORY.ASORIGINAL = "Yes";
                                stockCat.STOCKCATEGORY.GUID = objCommon.GetFormatedGUID(((DataRow)dtrowStkCat)["cat_GUID"].ConvertToString());




                                List<LANGUAGENAMELIST> objTab = new List<LANGUAGENAMELIST>();
                                stockCat.STOCKCATEGORY.LANGUAGENAMELIST = new List<LANGUAGENAMELIST>();
                                LANGUAGENAMELIST nameListtab = new LANGUAGENAMELIST();
                                nameListtab.LANGUAGEID = "1000";
                                nameListtab.NAMELIST = new List<NAMELIST>();

                                List<NAMELIST> nameLsttab = new List<NAMELIST>();
                                NAMELIST nameModeltab = new NAMELIST();
                                nameModeltab.NAME = ((DataRow)dtrowStkCat)["StkCatName"].ConvertToString();
                                nameModeltab.TYPE = "String";
                                nameLsttab.Add(nameModeltab);

                                nameListtab.NAMELIST = nameLsttab;
                                objTab.Add(nameListtab);

                                stockCat.STOCKCATEGORY.LANGUAGENAMELIST = objTab;

                                stockCat.UDF = "TallyUDF";

                                stockCatlist.Add(stockCat);
                            }
                        }
                    }
                }
                return stockCatlist;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return stockCatlist;
            }
        }


        //Method to create Stock Group Model
        public List<TALLYMESSAGE> GetStockGrpModel(DataTable dtstkgrp)
        {
            // Same dedupe pattern as categories, keyed on grp_GUID and held in _stkgrp for the
            // life of the instance.
            List<TALLYMESSAGE> stockGrplist = new List<TALLYMESSAGE>();
            try
            {
                if (dtstkgrp != null)
                {

                    foreach (var dtrowStkGrp in dtstkgrp.Rows)
                    {
                        TALLYMESSAGE stockGrp = new TALLYMESSAGE();

                        // The GUID is marked seen before the empty-name check, so a first row with
                        // no StkGrpName suppresses that group for good.
                        if (!_stkgrp.Contains(((DataRow)dtrowStkGrp)["grp_GUID"].ConvertToString()))
                        {
                            _stkgrp.Add(((DataRow)dtrowStkGrp)["grp_GUID"].ConvertToString());
                            if (!string.IsNullOrEmpty(((DataRow)dtrowStkGrp)["StkGrpName"].ConvertToString()))
                            {
                                stockGrp.STOCKGROUP = new STOCKGROUP();
                                stockGrp.STOCKGROUP.NAME = ((DataRow)dtrowStkGrp)["StkGrpName"].ConvertToString();
                                stockGrp.STOCKGROUP.RESERVEDNAME = "";
                                stockGrp.STOCKGROUP.GUID = objCommon.GetFormatedGUID(((DataRow)dtrowStkGrp)["grp_GUID"].ConvertToString());

                                stockGrp.STOCKGROUP.COSTINGMETHOD = "Avg. Cost";
                                stockGrp.STOCKGROUP.VALUATIONMETHOD = "Avg. Price";
                                // Only the exact value "N" turns batch tracking off; empty or any
                                // other value gives "Yes".
                                stockGrp.STOCKGROUP.ISBATCHWISEON = ((DataRow)dtrowStkGrp)["IsBatchWiseON"].ConvertToString() == "N" ? "No" : "Yes";


                                List<LANGUAGENAMELIST> objTab = new List<LANGUAGENAMELIST>();
                             

                                stockGrp.STOCKGROUP.LANGUAGENAMELIST = new List<LANGUAGENAMELIST>();
                                LANGUAGENAMELIST nameListtab = new LANGUAGENAMELIST();
                                nameListtab.LANGUAGEID = "1000";
                                nameListtab.NAMELIST = new List<NAMELIST>();

                                List<NAMELIST> nameLsttab = new List<NAMELIST>();
                                NAMELIST nameModeltab = new NAMELIST();
                                nameModeltab.NAME = ((DataRow)dtrowStkGrp)["StkGrpName"].ConvertToString();
                                nameModeltab.TYPE = "String";
                                nameLsttab.Add(nameModeltab);

                                nameListtab.NAMELIST = nameLsttab;
                                objTab.Add(nameListtab);

                                stockGrp.STOCKGROUP.LANGUAGENAMELIST = objTab;

                                stockGrp.UDF = "TallyUDF";

                                stockGrplist.Add(stockGrp);
                            }
                        }
                    }
                }
                return stockGrplist;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return stockGrplist;
            }
        }


        //Method to create Stock Item Model
        public List<TALLYMESSAGE> GetStockItemModel(DataTable dtitem, DataTable dtbatch_loc, List<string> listOfItems)
        {
            // One message per distinct item code. The first matching row supplies header fields,
            // and every matching row supplies one GST and one HSN detail entry.
            List<TALLYMESSAGE> itemList = new List<TALLYMESSAGE>();
            try
            {
                if (dtitem != null)
                {
                    foreach (string itemCode in listOfItems)
                    {
                        // Each code came from this same table, so the filter below finds at least
                        // one row. A message with STOCKITEM unset would still be added if it found
                        // none.
                        TALLYMESSAGE item = new TALLYMESSAGE();

                        // Rows are matched to the distinct code list by trimmed ItemCode.
                        var filterItems = dtitem.AsEnumerable().Where(r => r.Field<string>("ItemCode")?.Trim() == itemCode);

                        // CopyToDataTable throws on an empty sequence, so the Any check picks an
                        // empty Clone instead in that case.
                        var dtA = filterItems.Any() ? filterItems.CopyToDataTable() : dtitem.Clone();

                        if (dtA.Rows.Count > 0)
                        {
                            item.STOCKITEM = new STOCKITEM();
                            item.STOCKITEM.NAME = dtA.Rows[0]["ItemName"].ConvertToString();
                            item.STOCKITEM.RESERVEDNAME = "";
                            item.STOCKITEM.GUID = objCommon.GetFormatedGUID(dtA.Rows[0]["GUID"].ConvertToString());
                            item.STOCKITEM.GSTAPPLICABLE = "&#4; Applicable";
                            // PARENT and CATEGORY are the raw group and category names from the
                            // row, not the mapped names used for account groups.
                            item.STOCKITEM.PARENT = dtA.Rows[0]["StkGrpName"].ConvertToString();
                            item.STOCKITEM.CATEGORY = dtA.Rows[0]["StkCatName"].ConvertToString();

                            GstType = dtA.Rows[0]["TypeOfSupply"].ConvertToString();
                            // Only G and S are mapped, to Goods and Services; any other
                            // TypeOfSupply code leaves GSTTYPEOFSUPPLY unset.
                            if (GstType == "G")
                            {
                                item.STOCKITEM.GSTTYPEOFSUPPLY = GstType == "G" ? "Goods" : GstType;
                            }
                            else if (GstType == "S")
                            {
                                item.STOCKITEM.GSTTYPEOFSUPPLY = GstType == "S" ? "Services" : GstType;
                            }


                            item.STOCKITEM.VALUATIONMETHOD = "Avg. Price";
                            // Costing method and base units are set only for stock-tracked items
                            // (IsStockReq "Y"). The unit is the UQC text before the first hyphen,
                            // so "BOX-BOXES" gives "BOX", and text with no hyphen is used whole.
                            if (dtA.Rows[0]["IsStockReq"].ConvertToString() == "Y")
                            {
                                item.STOCKITEM.COSTINGMETHOD = "FIFO";
                                item.STOCKITEM.BASEUNITS = dtA.Rows[0]["UQC"].ConvertToString().Split('-')[0];
                                item.STOCKITEM.VATBASEUNIT = dtA.Rows[0]["UQC"].ConvertToString().Split('-')[0];
                            }
                            item.STOCKITEM.ISBATCHWISEON = dtA.Rows[0]["IsBatchWiseON"].ConvertToString() == "N" ? "No" : "Yes";

                            // Opening values are filled only for a positive first-row OPBal, which
                            // also guards the divisions below against zero. A DBNull OPBal throws
                            // and ends the method through the catch.
                            if (Convert.ToDecimal(dtA.Rows[0]["OPBal"]) > 0.00M)
                            {
                                item.STOCKITEM.OPENINGBALANCE = (Convert.ToDecimal(dtA.Rows[0]["OPBal"])).ToString() + " " + dtA.Rows[0]["UQC"].ConvertToString().Split('-')[0];
                                // Value is negated and the rate string rounded to 2 places. For
                                // example, OPBal 3 and OPVal 10 give value -10, rate "3.33/BOX"
                                // and an unrounded Rate of 3.333…, which the batches use.
                                item.STOCKITEM.OPENINGVALUE = Convert.ToDecimal(dtA.Rows[0]["OPVal"] )* -1;
                                item.STOCKITEM.OPENINGRATE = Math.Round(Convert.ToDecimal(dtA.Rows[0]["OPVal"]) / Convert.ToDecimal(dtA.Rows[0]["OPBal"]), 2).ToString() + "/" + dtA.Rows[0]["UQC"].ConvertToString().Split('-')[0];
                                item.STOCKITEM.Rate = Convert.ToDecimal(dtA.Rows[0]["OPVal"]) / Convert.ToDecimal(dtA.Rows[0]["OPBal"]);

                            }
                            item.STOCKITEM.GSTDETAILSLIST = new List<GSTDETAILSLIST>();
                            List<GSTDETAILSLIST> objgsttax = new List<GSTDETAILSLIST>();
                            // One GST detail entry per matching row, so an item with two rows (for
                            // example, two GST apply dates) carries two entries in row order.
                            for (int i = 0; i < dtA.Rows.Count; i++)
                            {
                                GSTDETAILSLIST gsttax = new GSTDETAILSLIST();

                                // A DBNull GSTApplyDate becomes an empty string instead of a date.
                                gsttax.APPLICABLEFROM = dtA.Rows[i]["GSTApplyDate"] == DBNull.Value ? "" : Convert.ToDateTime(dtA.Rows[i]["GSTApplyDate"]).ToString("yyyyMMdd");
                                gsttax.CALCULATIONTYPE = "On Value";
                                gsttax.HSNCODE = dtA.Rows[i]["HSNCode"].ConvertToString();
                                // HSN here holds the unit prefix taken from UQC, not an HSN code;
                                // HSNCODE comes from the HSNCode column.
                                gsttax.HSN = dtA.Rows[i]["UQC"].ConvertToString().Split('-')[0];
                                // Only TaxType "N" gives Nil Rated; every other value, including
                                // empty, is Taxable.
                                gsttax.TAXABILITY = dtA.Rows[i]["TaxType"].ConvertToString() == "N" ? "Nil Rated" : "Taxable";
                                gsttax.SRCOFGSTDETAILS = "Specify Details Here";
                                List<STATEWISEDETAILSLIST> objstatedetail = new List<STATEWISEDETAILSLIST>();
                                gsttax.STATEWISEDETAILSLIST = new List<STATEWISEDETAILSLIST>();
                                STATEWISEDETAILSLIST state = new STATEWISEDETAILSLIST();

                                // A single state entry covering any state holds all four rate
                                // lines.
                                state.STATENAME = "&#4; Any";


                                state.RATEDETAILSLIST = new List<RATEDETAILSLIST>();
                                List<RATEDETAILSLIST> objratedetail = new List<RATEDETAILSLIST>();


                                RATEDETAILSLIST rate_d = new RATEDETAILSLIST();

                                // Four rate lines always go in the order CGST, SGST/UTGST, IGST,
                                // Cess, each taking its rate string straight from the column of
                                // the same name.
                                rate_d.GSTRATEDUTYHEAD = "CGST";
                                rate_d.GSTRATE = dtA.Rows[i]["CGST"].ConvertToString();
                                rate_d.GSTRATEVALUATIONTYPE = "Based on Value";
                                objratedetail.Add(rate_d);

                                RATEDETAILSLIST rate_dd = new RATEDETAILSLIST();

                                rate_dd.GSTRATEDUTYHEAD = "SGST/UTGST";
                                rate_dd.GSTRATE = dtA.Rows[i]["SGST"].ConvertToString();
                                rate_dd.GSTRATEVALUATIONTYPE = "Based on Value";
                                objratedetail.Add(rate_dd);

                                RATEDETAILSLIST rate_ddd = new RATEDETAILSLIST();

                                rate_ddd.GSTRATEDUTYHEAD = "IGST";
                                rate_ddd.GSTRATE = dtA.Rows[i]["IGST"].ConvertToString();
                                rate_ddd.GSTRATEVALUATIONTYPE = "Based on Value";
                                objratedetail.Add(rate_ddd);

                                RATEDETAILSLIST rate_dddd = new RATEDETAILSLIST();

                                rate_dddd.GSTRATEDUTYHEAD = "Cess";
                                rate_dddd.GSTRATE = dtA.Rows[i]["Cess"].ConvertToString();
                                rate_dddd.GSTRATEVALUATIONTYPE = "Based on Value";
                                objratedetail.Add(rate_dddd);

                                state.RATEDETAILSLIST = objratedetail;
                                objstatedetail.Add(state);
                                gsttax.STATEWISEDETAILSLIST = objstatedetail;

                                objgsttax.Add(gsttax);

                                item.STOCKITEM.GSTDETAILSLIST = objgsttax;
                            }

                            item.STOCKITEM.HSNDETAILSLIST = new List<HSNDETAILSLIST>();
                            List<HSNDETAILSLIST> objhsntax = new List<HSNDETAILSLIST>();
                            // HSN details repeat the per-row loop with the same date and unit
                            // rules as the GST details, so both lists have the same length.
                            for (int i = 0; i < dtA.Rows.Count; i++)
                            {
                                HSNDETAILSLIST hsntax = new HSNDETAILSLIST();

                                hsntax.APPLICABLEFROM = dtA.Rows[i]["GSTApplyDate"] == DBNull.Value ? "" : Convert.ToDateTime(dtA.Rows[i]["GSTApplyDate"]).ToString("yyyyMMdd");
                                hsntax.HSNCODE = dtA.Rows[i]["HSNCode"].ConvertToString();
                                hsntax.HSN = dtA.Rows[i]["UQC"].ConvertToString().Split('-')[0];
                                hsntax.SRCOFHSNDETAILS = "Specify Details Here";


                                objhsntax.Add(hsntax);

                                item.STOCKITEM.HSNDETAILSLIST = objhsntax;
                            }
                            List<LANGUAGENAMELIST> objTab = new List<LANGUAGENAMELIST>();
                            item.STOCKITEM.LANGUAGENAMELIST = new List<LANGUAGENAMELIST>();
                            LANGUAGENAMELIST nameListtab = new LANGUAGENAMELIST();
                            nameListtab.LANGUAGEID = "1000";
                            nameListtab.NAMELIST = new List<NAMELIST>();


                            List<NAMELIST> nameLsttab = new List<NAMELIST>();
                            NAMELIST nameModeltab = new NAMELIST();
                            nameModeltab.NAME = dtA.Rows[0]["ItemName"].ConvertToString();
                            nameModeltab.TYPE = "String";
                            nameLsttab.Add(nameModeltab);

                            nameListtab.NAMELIST = nameLsttab;
                            objTab.Add(nameListtab);

                            item.STOCKITEM.LANGUAGENAMELIST = objTab;

                            if (dtbatch_loc != null)
                            {
                         
                                // Batch rows are matched on the same trimmed ItemCode, with the
                                // same empty-Clone fallback when none match.
                                var filterBatchLoc = dtbatch_loc.AsEnumerable().Where(r => r.Field<string>("ItemCode")?.Trim() == itemCode);

                                var dtbatch = filterBatchLoc.Any() ? filterBatchLoc.CopyToDataTable() : dtbatch_loc.Clone();
                                List<BATCHALLOCATIONSLIST> objbatch = new List<BATCHALLOCATIONSLIST>();
                                for (int i = 0; i < dtbatch.Rows.Count; i++)
                                {

                                    BATCHALLOCATIONSLIST batch = new BATCHALLOCATIONSLIST();
                                    // A DBNull manufacturing date becomes an empty string.
                                    batch.MFDON = dtbatch.Rows[i]["MFDate"] == DBNull.Value ? "" : Convert.ToDateTime(dtbatch.Rows[i]["MFDate"]).ToString("yyyyMMdd");
                                    batch.GODOWNNAME = dtbatch.Rows[i]["GoDownName"].ConvertToString();
                                    batch.BATCHNAME = dtbatch.Rows[i]["BatchName"].ConvertToString();

                                    // Batch openings reuse the item-level guard on the first item
                                    // row's OPBal, so item Rate has already been set whenever it
                                    // is read here.
                                    if (Convert.ToDecimal(dtA.Rows[0]["OPBal"]) > 0.00M)
                                    {
                                        batch.OPENINGBALANCE=dtbatch.Rows[i]["OPBal"].ConvertToString() + " " + dtbatch.Rows[i]["UQC"].ConvertToString().Split('-')[0];
                                        // Batch value is the item Rate times the batch quantity,
                                        // rounded to 2 places and negated. With Rate 3.333… and
                                        // batch OPBal 2, that is 6.67, stored as -6.67.
                                        batch.OPENINGVALUE = Math.Round(item.STOCKITEM.Rate * Convert.ToDecimal(dtbatch.Rows[i]["OPBal"]), 2) * -1;

                                        // Dividing is allowed only for a positive batch quantity;
                                        // otherwise the rate string is just the batch OPBal
                                        // followed by the unit.
                                        if (Convert.ToDecimal(dtbatch.Rows[i]["OPBal"]) > 0.00M)
                                        {
                                            batch.OPENINGRATE = (Convert.ToDecimal(dtbatch.Rows[i]["OPVal"]) / Convert.ToDecimal(dtbatch.Rows[i]["OPBal"])).ToString() + "/" + dtbatch.Rows[i]["UQC"].ConvertToString().Split('-')[0];
                                        }
                                        else
                                        {
                                            batch.OPENINGRATE = Convert.ToDecimal(dtbatch.Rows[i]["OPBal"]).ToString() + "/" + dtbatch.Rows[i]["UQC"].ConvertToString().Split('-')[0];
                                        }

                                    }

                                    batch.EXPIRYPERIOD = new EXPIRYPERIOD();
                                    EXPIRYPERIOD objexpire = new EXPIRYPERIOD();
                                    // The expiry period uses the same dd-MMM-yyyy format for P and
                                    // Text, empty when the column is DBNull; INC is always "Y".
                                    objexpire.P = dtbatch.Rows[i]["ExpiryPeriod"] == DBNull.Value ? "" : Convert.ToDateTime(dtbatch.Rows[i]["ExpiryPeriod"]).ToString("dd-MMM-yyyy");
                                    objexpire.JD = "";
                                    objexpire.INC = "Y";
                                    objexpire.Text = dtbatch.Rows[i]["ExpiryPeriod"] == DBNull.Value ? "" : Convert.ToDateTime(dtbatch.Rows[i]["ExpiryPeriod"]).ToString("dd-MMM-yyyy");


                                    batch.EXPIRYPERIOD = objexpire;

                                    objbatch.Add(batch);
                                }

                                // The batch list is set only when the batch table exists, and it
                                // is empty when no batch row matches the item.
                                item.STOCKITEM.BATCHALLOCATIONSLIST = objbatch;
                            }

                        }

                        item.UDF = "TallyUDF";
                        itemList.Add(item);
                    }
                }
                return itemList;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return itemList;
            }
        }

        //Method to create UOM List at time of Stock Item Import
        public List<TALLYMESSAGE> GetUnitModel(DataTable dtitem)
        {
            // Builds one UNIT per distinct UQC prefix across all item rows, skipping empty
            // prefixes and any unit already in _units from earlier calls.
            List<TALLYMESSAGE> unitList = new List<TALLYMESSAGE>();
            try
            {
                if (dtitem != null)
                {

                    foreach (var dtrowItem in dtitem.Rows)
                    {
                        TALLYMESSAGE unitItem = new TALLYMESSAGE();

                        // For example, rows "BOX-BOXES", "BOX-BOXES" and "KGS-KILOGRAMS" give two
                        // units, BOX and KGS. An empty UQC splits to one empty string and is
                        // skipped.
                        string uom = ((DataRow)dtrowItem)["UQC"].ConvertToString().Split('-')[0];


                        if (!string.IsNullOrEmpty(uom) && !_units.Contains(uom))
                        {
                            _units.Add(uom);
                            unitItem.UNIT = new UNIT();
                            unitItem.UNIT.NAME = uom;
                            unitItem.UNIT.RESERVEDNAME = "";
                            unitItem.UNIT._NAME = uom;
                            // The GUID comes from the first item row that carries this unit, so
                            // the unit's GUID equals that item's formatted GUID.
                            unitItem.UNIT.GUID = objCommon.GetFormatedGUID(((DataRow)dtrowItem)["GUID"].ConvertToString());
                            // The full UQC text is kept as the GST reporting UOM, while NAME keeps
                            // only the prefix.
                            unitItem.UNIT.GSTREPUOM = ((DataRow)dtrowItem)["UQC"].ConvertToString();
                            unitItem.UNIT.ISUPDATINGTARGETID = "No";
                            unitItem.UNIT.ASORIGINAL = "Yes";
                            unitItem.UNIT.ISGSTEXCLUDED = "No";
                            unitItem.UNIT.ISSIMPLEUNIT = "Yes";
                            unitItem.UNIT.DECIMALPLACES = "3";
                            unitItem.UNIT.REPORTINGUQCDETAILSLIST = new List<REPORTINGUQCDETAILSLIST>();
                            List<REPORTINGUQCDETAILSLIST> objrep = new List<REPORTINGUQCDETAILSLIST>();
                            REPORTINGUQCDETAILSLIST rep = new REPORTINGUQCDETAILSLIST();
                            rep.APPLICABLEFROM = APPLICABLEFROM;
                            // Every unit gets the same single reporting UQC entry, whatever its
                            // own UQC is.
                            rep.REPORTINGUQCNAME = "KGS-KILOGRAMS";
                            objrep.Add(rep);
                            unitItem.UNIT.REPORTINGUQCDETAILSLIST = objrep;
                            unitList.Add(unitItem);
                        }
                    }
                }
                return unitList;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return unitList;
            }
        }


        //Method to create Location Model at time of GoDown Import
        public List<TALLYMESSAGE> GetLocationModel(DataTable dtlocation)
        {
            // One GODOWN per row with no dedupe, named from LocName and keyed by the row's
            // formatted GUID.
            List<TALLYMESSAGE> godownList = new List<TALLYMESSAGE>();
            try
            {
                if (dtlocation != null)
                {

                    foreach (var dtrowItem in dtlocation.Rows)
                    {
                        TALLYMESSAGE godownMsg = new TALLYMESSAGE();


                        godownMsg.GODOWN = new GODOWN();
                        godownMsg.GODOWN.NAME = ((DataRow)dtrowItem)["LocName"].ConvertToString();
                        godownMsg.GODOWN.RESERVEDNAME = "";
                        godownMsg.GODOWN.GUID = objCommon.GetFormatedGUID(((DataRow)dtrowItem)["GUID"].ConvertToString());

                        List<LANGUAGENAMELIST> objTab = new List<LANGUAGENAMELIST>();
                        godownMsg.GODOWN.LANGUAGENAMELIST = new List<LANGUAGENAMELIST>();
                        LANGUAGENAMELIST nameListtab = new LANGUAGENAMELIST();
                        nameListtab.LANGUAGEID = "1000";
                        nameListtab.NAMELIST = new List<NAMELIST>();

                        List<NAMELIST> nameLsttab = new List<NAMELIST>();
                        NAMELIST nameModeltab = new NAMELIST();
                        nameModeltab.NAME = ((DataRow)dtrowItem)["LocName"].ConvertToString();
                        nameModeltab.TYPE = "String";
                        nameLsttab.Add(nameModeltab);

                        nameListtab.NAMELIST = nameLsttab;
                        objTab.Add(nameListtab);

                        godownMsg.GODOWN.LANGUAGENAMELIST = objTab;

                        godownMsg.UDF = "TallyUDF";

                        godownList.Add(godownMsg);
                    }
                }
                return godownList;
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return godownList;
            }
        }

        //Method to create Company Detail Model at time of Company Import
        public TALLYMESSAGE GetCompanyDetailModel(DataTable dtcomp)
        {
            // Only the first row's CompanyName is read. An empty table throws on Rows[0], and the
            // catch returns the message with COMPANY unset.
            TALLYMESSAGE companyMsg = new TALLYMESSAGE();
            try
            {

                if (dtcomp != null)
                {

                    COMPANY cmp = new COMPANY();
                    cmp.REMOTECMPINFOLIST = new REMOTECMPINFOLIST();
                    // MERGE is "Yes", and every remote company field except the name is left
                    // empty.
                    cmp.REMOTECMPINFOLIST.MERGE = "Yes";
                    cmp.REMOTECMPINFOLIST.NAME = "";
                    cmp.REMOTECMPINFOLIST.REMOTECMPNAME = dtcomp.Rows[0]["CompanyName"].ConvertToString();
                    cmp.REMOTECMPINFOLIST.REMOTECMPSTATE = "";

                    companyMsg.COMPANY = cmp;
                }
                return companyMsg;

            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return companyMsg;
            }
        }


        /// <summary>
        /// Fixed expense ledger added after the table-driven ledgers; the GUID is a literal, so
        /// every run emits the same identity for it.
        /// </summary>
        public TALLYMESSAGE AddStaticSalesLedger()
        {
            TALLYMESSAGE ledgerMsg = new TALLYMESSAGE();

            try
            {
                LEDGER Ledg = new LEDGER();

                string tmp = "Extra Exp(SM)";
                Ledg.NAME = tmp;
                Ledg.RESERVEDNAME = tmp;

                Ledg.GUID = "8a48ae0f-168f-489e-ba07-82880f28dcfa";
                // Its settings match the Not Applicable group branch in GetLedgerModel, with
                // TAXTYPE Others and COUNTRYNAME India added.
                Ledg.PARENT = "Indirect Expenses";
                Ledg.GSTAPPLICABLE = "&#4; Not Applicable";
                Ledg.APPROPRIATEFOR = "GST";
                Ledg.GSTAPPROPRIATETO = "Goods";
                Ledg.SERVICECATEGORY = "&#4; Not Applicable";
                Ledg.EXCISEALLOCTYPE = "Based on Value";
                Ledg.TAXTYPE = "Others";
                Ledg.COUNTRYNAME = "India";
                Ledg.ISEXCISEAPPLICABLE = "Yes";




                List<LANGUAGENAMELIST> objTab = new List<LANGUAGENAMELIST>();
                Ledg.LANGUAGENAMELIST = new List<LANGUAGENAMELIST>();
                LANGUAGENAMELIST nameListtab = new LANGUAGENAMELIST();
                nameListtab.LANGUAGEID = "1000";
                List<NAMELIST> nameLsttab = new List<NAMELIST>();
                nameListtab.NAMELIST = new List<NAMELIST>();
                NAMELIST nameModeltab = new NAMELIST();
                nameModeltab.NAME = tmp;
                nameModeltab.TYPE = "String";
                nameLsttab.Add(nameModeltab);

                nameListtab.NAMELIST = nameLsttab;
                objTab.Add(nameListtab);

                Ledg.LANGUAGENAMELIST = objTab;



                // LEDGER is attached only after every field is set, so on an exception the
                // returned message has no LEDGER.
                ledgerMsg.LEDGER = Ledg;

            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return ledgerMsg;
            }
            return ledgerMsg;
        }
        /// <summary>
        /// Twin of AddStaticSalesLedger: only the name and the literal GUID differ, and both are
        /// always added as a pair by GetLedgerModel.
        /// </summary>
        public TALLYMESSAGE AddStaticPurchaseLedger()
        {
            TALLYMESSAGE ledgerMsg = new TALLYMESSAGE();

            try
            {
                LEDGER Ledg = new LEDGER();

                string tmp = "Extra Exp(PM)";
                Ledg.NAME = tmp;
                Ledg.RESERVEDNAME = tmp;

                Ledg.GUID = "8a48ae0f-168f-489e-ba07-82880f28dcfb";
                Ledg.PARENT = "Indirect Expenses";
                Ledg.GSTAPPLICABLE = "&#4; Not Applicable";
                Ledg.APPROPRIATEFOR = "GST";
                Ledg.GSTAPPROPRIATETO = "Goods";
                Ledg.SERVICECATEGORY = "&#4; Not Applicable";
                Ledg.EXCISEALLOCTYPE = "Based on Value";
                Ledg.TAXTYPE = "Others";
                Ledg.COUNTRYNAME = "India";
                Ledg.ISEXCISEAPPLICABLE = "Yes";
                List<LANGUAGENAMELIST> objTab = new List<LANGUAGENAMELIST>();
                Ledg.LANGUAGENAMELIST = new List<LANGUAGENAMELIST>();
                LANGUAGENAMELIST nameListtab = new LANGUAGENAMELIST();
                nameListtab.LANGUAGEID = "1000";
                nameListtab.NAMELIST = new List<NAMELIST>();
                List<NAMELIST> nameLsttab = new List<NAMELIST>();

                NAMELIST nameModeltab = new NAMELIST();
                nameModeltab.NAME = tmp;
                nameModeltab.TYPE = "String";
                nameLsttab.Add(nameModeltab);

                nameListtab.NAMELIST = nameLsttab;
                objTab.Add(nameListtab);
                Ledg.LANGUAGENAMELIST = objTab;


                // As in the sales version, an exception before this line leaves the returned
                // message without a LEDGER.
                ledgerMsg.LEDGER = Ledg;

            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                return ledgerMsg;
            }
            return ledgerMsg;
        }
    }
}
