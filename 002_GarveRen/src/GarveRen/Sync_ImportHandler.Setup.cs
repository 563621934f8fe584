/*
 * Prepares the lookup data the import handler works from. Initialize_S17 copies the global RKSYS17
 * list and drops entries whose S17F13 condition fails. For desktop synchronization it clones that
 * list into listOfS17_SC, then extends listOfS17_SC with entries built from the RKACCM45 and
 * RKACCM41 tables of dsDataToImport. SetProperties sets the Is*_Import switches on
 * objGlobal.objGlobalSetupData from setup switches and the table names in
 * objParameters.listOfExportedDBFName. FillListOfChildParentRelationMaster rebuilds
 * listOfChildParentRelation as a fixed set of ChildParentRelationTable entries, part of them gated
 * by setup switches. None of the three methods reads a value that another of them writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;

using System.Windows.Forms;
using System.Data;

namespace GarveRen
{
    public partial class Sync_ImportHandler
    {
        #region S17 Initialization
        /// <summary>
        /// Builds listOfS17_DC and, for desktop synchronization, listOfS17_SC. Only listOfS17_SC
        /// receives the generated M45 and M41 entries. When IsDesktopSynchronization is false,
        /// listOfS17_SC is not assigned here and keeps the value it held before the call, so the
        /// M45 and M41 blocks append to that earlier list.
        /// </summary>
        private void Initialize_S17()
        {
            // The list is new, so RemoveAll below leaves objGlobal.listOfSYS17 itself unchanged.
            // The RKSYS17 elements are the same object references in both lists, though, so
            // changing a property on one changes it in both.
            listOfS17_DC = new List<RKSYS17>(objGlobal.listOfSYS17);
            // An entry is removed only when S17F13 is non-empty and EvaluateCondition_S17F13,
            // called with that entry's S17F00, returns false. Entries with a null or empty S17F13
            // are kept without calling the evaluator. For example, an entry with S17F13 empty
            // stays, and an entry with S17F13 set whose condition evaluates false is dropped.
            listOfS17_DC.RemoveAll(i => !string.IsNullOrEmpty(i.S17F13) && !objGlobal.EvaluateCondition_S17F13(i.S17F00));
            if (objGlobal.objGlobalSetupData.IsDesktopSynchronization)
            {
                // The copy is taken after the S17F13 filter, so listOfS17_SC starts with the same
                // filtered entries. Entries added to listOfS17_SC below never show up in
                // listOfS17_DC.
                listOfS17_SC = new List<RKSYS17>(listOfS17_DC);
            }

            #region M45 S17 Initialization
            // For each RKACCM45 row, this adds up to two generated entries keyed on FIELD54: an
            // "EA" entry under RKACCT41 and, for FIELD53 equal to "I", an "IA" entry under
            // RKACCT02.
            if (objGlobal.objGlobalSetupData.Is_M45)
            {
                foreach (DataRow Row in dsDataToImport.Tables["RKACCM45"].Rows)
                {
                    string account_type = Row["FIELD32"].ConvertToString();
                    string bill_type = Row["FIELD21"].ConvertToString();

                    // BR_CR only gates the second, "IA", entry below; the "EA" entry does not
                    // depend on it.
                    string BR_CR = Row["FIELD53"].ConvertToString();
                    // A row is skipped only when all three hold: FIELD32 is exactly "E", the _LGST
                    // switch is on, and FIELD21 is one of "B5", "C5" or "JR". A row with FIELD32
                    // "E" and FIELD21 "B5" while _LGST is off is still processed.
                    if (account_type == "E" && objGlobal.objGlobalSetupData._LGST &&
                        (bill_type == "B5" || bill_type == "C5" || bill_type == "JR"))
                    {
                        continue;
                    }

                    // The keys are FIELD54 with a fixed prefix. For example, FIELD54 "07" gives
                    // "EA07" and "IA07", and an empty FIELD54 gives the bare prefixes "EA" and
                    // "IA".
                    string fielde03 = "EA" + Row["FIELD54"].ConvertToString();
                    string fielde06 = "IA" + Row["FIELD54"].ConvertToString();

                    bool flag;
                    // Count() <= 0 is true only when no entry has S17F01 "RKACCT41" with this
                    // exact S17F03. The comparison is ordinal and case-sensitive, unlike the M41
                    // checks. Each addition goes into the list being searched, so a later row with
                    // the same FIELD54 finds the entry and adds nothing.
                    flag = listOfS17_SC.Where(i => i.S17F01.Equals("RKACCT41") && i.S17F03.Equals(fielde03)).Count() <= 0;
                    if (flag)
                    {
                        // Every generated EA entry carries the same constant values, and only
                        // S17F03 varies. S17F02 is "RKACCM01" and S17F04/S17F05 are
                        // "FIELD01"/"T_01".
                        listOfS17_SC.Add(new RKSYS17
                        {
                            S17F01 = "RKACCT41",
                            S17F02 = "RKACCM01",
                            S17F03 = fielde03,
                            S17F04 = "FIELD01",
                            S17F05 = "T_01",
                            S17F06 = "",
                            S17F07 = "Y",
                            S17F08 = "Y",
                            S17F10 = 8,
                            S17F11 = true,
                            S17F12 = true,
                            S17F16 = "C"
                        });

                    }
                    // The flag is recomputed before the FIELD53 test and searches under
                    // "RKACCT02". Because of that, the "EA" entry just added under "RKACCT41" can
                    // never block the "IA" entry for the same row.
                    flag = listOfS17_SC.Where(i => i.S17F01.Equals("RKACCT02") && i.S17F03.Equals(fielde06)).Count() <= 0;
                    // FIELD53 must be exactly "I", case-sensitive, for the "IA" entry to be added.
                    // Any other value, including empty, adds only the "EA" entry.
                    if (BR_CR == "I" && flag)
                    {
                        // This entry matches the EA entry above except for S17F01 "RKACCT02" and
                        // the "IA" key in S17F03.
                        listOfS17_SC.Add(new RKSYS17
                        {
                            S17F01 = "RKACCT02",
                            S17F02 = "RKACCM01",
                            S17F03 = fielde06,
                            S17F04 = "FIELD01",
                            S17F05 = "T_01",
                            S17F06 = "",
                            S17F07 = "Y",
                            S17F08 = "Y",
                            S17F10 = 8,
                            S17F11 = true,
                            S17F12 = true,
                            S17F16 = "C"
                        });
                    }
                }

            }
            #endregion M45 S17 Initialization

            #region M41 S17 Initialization
            // For each RKACCM41 row, this adds at most one entry, chosen by the bill-to-bill flag
            // in FIELD91, the group code in FIELD12 and FIELD10. The entry is added only when its
            // key is not already in listOfS17_SC.
            if (objGlobal.objGlobalSetupData.Is_M41)
            {
                foreach (DataRow Row in dsDataToImport.Tables["RKACCM41"].Rows)
                {
                    bool billToBillFlag = Row["FIELD91"].ConvertToBoolean();
                    string grp_code = Row["FIELD12"].ConvertToString();
                    // The "IE" test is a substring match and is case-sensitive. A FIELD35 of "XIE"
                    // excludes the row just as "IE" does, while "ie" does not.
                    string allow_ie = Row["FIELD35"].ConvertToString();

                    string identify_field01 = Row["FIELD01"].ConvertToString();
                    string identify_field31 = Row["FIELD31"].ConvertToString();
                    string identify_field13 = Row["FIELD13"].ConvertToString();
                    // Convert.ToInt32 is applied to the raw cell. A value it cannot convert, such
                    // as text that is not a number, throws and ends the whole initialization, not
                    // just this row.
                    int identify_field10 = Convert.ToInt32(Row["FIELD10"]);

                    // The three checks below are independent ifs rather than else-ifs, but one row
                    // satisfies at most one: the first needs the bill-to-bill flag off, the other
                    // two need it on, and the third cannot match after the second (see there).
                    // Any row whose FIELD35 contains "IE" is excluded
                    // from all three. This first case covers rows without the bill-to-bill flag.
                    // Its key is FIELD31 as the table and FIELD01 as the code, compared ignoring
                    // case.
                    if (!billToBillFlag && !string.IsNullOrEmpty(grp_code) && !allow_ie.Contains("IE") && listOfS17_SC.Where(i =>
                        i.S17F01.Equals(identify_field31, StringComparison.OrdinalIgnoreCase) &&
                        i.S17F03.Equals(identify_field01, StringComparison.OrdinalIgnoreCase)).Count() <= 0)
                    {
                        // The duplicate check ignores case, so upper-casing S17F01 here does not
                        // affect later matches. For example, FIELD31 "acct" and FIELD01 "X1" store
                        // S17F01 "ACCT" and S17F03 "X1", and a later row with "ACCT"/"x1" is
                        // skipped.
                        RKSYS17 objInsert = new RKSYS17();
                        objInsert.S17F01 = identify_field31.ToUpper();
                        // Only the stored copy of the group code is upper-cased. The SYS14 lookup
                        // below still uses grp_code as read.
                        objInsert.S17F02 = grp_code.ToUpper();
                        objInsert.S17F03 = identify_field01;
                        objInsert.S17F06 = Row["FIELD33"].ConvertToString();
                        objInsert.S17F07 = "Y";
                        objInsert.S17F08 = "Y";
                        objInsert.S17F10 = 8;
                        objInsert.S17F11 = true;
                        objInsert.S17F12 = true;
                        // S17F14 and S17F15 go together. When FIELD04 is exactly "M", S17F14 is
                        // true and S17F15 holds FIELD01. For any other value, S17F14 is false and
                        // S17F15 is empty.
                        objInsert.S17F14 = Row["FIELD04"].ConvertToString() == "M" ? true : false;
                        objInsert.S17F15 = Row["FIELD04"].ConvertToString() == "M" ? identify_field01 : "";
                        objInsert.S17F16 = "C";
                        // S17F20 is filled from FIELD02 in all three M41 cases.
                        objInsert.S17F20 = Row["FIELD02"].ConvertToString();
                        // The SYS14 match uses == on the raw group code, which is case-sensitive.
                        // SingleOrDefault returns null when nothing matches and throws when two or
                        // more entries share that FIELD01. With no match, S17F04 and S17F05 are
                        // left unset by this code.
                        RKSYS14 objS14 = objGlobal.listOfSYS14.Where(i => i.FIELD01 == grp_code).SingleOrDefault();
                        if (objS14 != null)
                        {
                            objInsert.S17F04 = objS14.FIELD07;
                            objInsert.S17F05 = objS14.FIELD08;
                        }
                        listOfS17_SC.Add(objInsert);
                    }
                    // In this bill-to-bill case the key moves: FIELD01 is the table in S17F01 and
                    // FIELD13 the code in S17F03, instead of FIELD31/FIELD01. So a row can be
                    // added here even if a first-case entry for the same FIELD01 already exists.
                    if (billToBillFlag && !string.IsNullOrEmpty(grp_code) && !allow_ie.Contains("IE") && listOfS17_SC.Where(i =>
                        i.S17F01.Equals(identify_field01, StringComparison.OrdinalIgnoreCase) &&
                        i.S17F03.Equals(identify_field13, StringComparison.OrdinalIgnoreCase)).Count() <= 0)
                    {
                        RKSYS17 objInsert = new RKSYS17();
                        // For example, FIELD01 "ab" and FIELD13 "X9" give S17F01 "AB" and S17F03
                        // "X9". The rest of the entry is built exactly as in the first case.
                        objInsert.S17F01 = identify_field01.ToUpper();
                        objInsert.S17F02 = grp_code.ToUpper();
                        objInsert.S17F03 = identify_field13;
                        objInsert.S17F06 = Row["FIELD33"].ConvertToString();
                        objInsert.S17F07 = "Y";
                        objInsert.S17F08 = "Y";
                        objInsert.S17F10 = 8;
                        objInsert.S17F11 = true;
                        objInsert.S17F12 = true;
                        objInsert.S17F14 = Row["FIELD04"].ConvertToString() == "M" ? true : false;
                        objInsert.S17F15 = Row["FIELD04"].ConvertToString() == "M" ? identify_field01 : "";
                        objInsert.S17F16 = "C";
                        objInsert.S17F20 = Row["FIELD02"].ConvertToString();
                        // This is the same group-code lookup as in the first case, with the same
                        // throw on duplicate SYS14 codes. With no match, S17F04 and S17F05 are
                        // left unset.
                        RKSYS14 objS14 = objGlobal.listOfSYS14.Where(i => i.FIELD01 == grp_code).SingleOrDefault();
                        if (objS14 != null)
                        {
                            objInsert.S17F04 = objS14.FIELD07;
                            objInsert.S17F05 = objS14.FIELD08;
                        }
                        listOfS17_SC.Add(objInsert);
                    }

                    // This case applies when FIELD10 is zero and does not depend on a group code.
                    // It uses the same FIELD01/FIELD13 key as the previous case. If the previous
                    // case matched, this one cannot match, because that earlier step already added
                    // the key to listOfS17_SC.
                    if (billToBillFlag && identify_field10 == 0 && !allow_ie.Contains("IE") && listOfS17_SC.Where(i =>
                        i.S17F01.Equals(identify_field01, StringComparison.OrdinalIgnoreCase) &&
                        i.S17F03.Equals(identify_field13, StringComparison.OrdinalIgnoreCase)).Count() <= 0)
                    {
                        // This entry is built differently from the other two. S17F02 is the
                        // upper-cased FIELD01 instead of a group code, and S17F04 starts as
                        // FIELD13. S17F05 is empty, and S17F06, S17F14, S17F15 and S17F16 are not
                        // set here.
                        RKSYS17 objInsert = new RKSYS17();
                        objInsert.S17F01 = identify_field01.ToUpper();
                        objInsert.S17F02 = identify_field01.ToUpper();
                        objInsert.S17F03 = identify_field13;
                        objInsert.S17F04 = identify_field13;
                        objInsert.S17F05 = "";
                        objInsert.S17F07 = "Y";
                        objInsert.S17F08 = "Y";
                        objInsert.S17F10 = 8;
                        objInsert.S17F11 = true;
                        objInsert.S17F12 = true;
                        objInsert.S17F20 = Row["FIELD02"].ConvertToString();
                        // Here the SYS14 lookup is keyed by FIELD01 as read, not by the group
                        // code. A match replaces S17F04 with FIELD07 but leaves S17F05 empty. More
                        // than one match throws, as in the other lookups.
                        RKSYS14 objS14 = objGlobal.listOfSYS14.Where(i => i.FIELD01 == identify_field01).SingleOrDefault();
                        if (objS14 != null)
                        {
                            objInsert.S17F04 = objS14.FIELD07;
                        }
                        listOfS17_SC.Add(objInsert);
                    }
                }
            }
            #endregion M41 S17 Initialization
        }
        #endregion S17 Initialization

        #region Set other properties from the GlobalDataHolder
        /// <summary>
        /// Each Is*_Import flag is assigned, not combined with its old value, so every call can
        /// clear a flag set earlier. A null listOfExportedDBFName makes every list-dependent flag
        /// false through the short-circuit &amp;&amp;, before any Contains call is reached.
        /// </summary>
        private void SetProperties()
        {
            // Both RKACCM24 and RKACCM25 must be present. For example, with _PRTYRATE on and a
            // list holding only "RKACCM24", IsPriceList_Import becomes false.
            objGlobal.objGlobalSetupData.IsPriceList_Import = objGlobal.objGlobalSetupData._PRTYRATE &&
                                                        objParameters.listOfExportedDBFName != null &&
                                                        objParameters.listOfExportedDBFName.Contains("RKACCM24") &&
                                                        objParameters.listOfExportedDBFName.Contains("RKACCM25");

            // Bill-to-bill import needs the _BILLTOBIL switch and RKACCT05 in the exported list.
            objGlobal.objGlobalSetupData.IsBillToBill_Import = objGlobal.objGlobalSetupData._BILLTOBIL &&
                                                               objParameters.listOfExportedDBFName != null &&
                                                               objParameters.listOfExportedDBFName.Contains("RKACCT05");
            // Serial-number stock import needs the _SRNOSTOCK switch and RKACCT06.
            objGlobal.objGlobalSetupData.IsSerialNoStock_Import = objGlobal.objGlobalSetupData._SRNOSTOCK &&
                                                               objParameters.listOfExportedDBFName != null &&
                                                               objParameters.listOfExportedDBFName.Contains("RKACCT06");

            // The next three flags share the _GOLDRETL switch, but each checks its own table:
            // RKACCN03, RKACCN04 and RKACCN05. With _GOLDRETL on and only RKACCN04 exported, only
            // IsRMEntry_Import becomes true.
            objGlobal.objGlobalSetupData.IsTagIssueReceiptFile_Import = objGlobal.objGlobalSetupData._GOLDRETL &&
                                                                        objParameters.listOfExportedDBFName != null &&
                                                                        objParameters.listOfExportedDBFName.Contains("RKACCN03");

            objGlobal.objGlobalSetupData.IsRMEntry_Import = objGlobal.objGlobalSetupData._GOLDRETL &&
                                                            objParameters.listOfExportedDBFName != null &&
                                                            objParameters.listOfExportedDBFName.Contains("RKACCN04");

            objGlobal.objGlobalSetupData.IsDetEntry_Import = objGlobal.objGlobalSetupData._GOLDRETL &&
                                                             objParameters.listOfExportedDBFName != null &&
                                                             objParameters.listOfExportedDBFName.Contains("RKACCN05");

            // Unlike the other list-based flags, this one has no setup switch. Exporting RKACCT11
            // is enough.
            objGlobal.objGlobalSetupData.IsBatchLocation_Import = objParameters.listOfExportedDBFName != null &&
                                                                  objParameters.listOfExportedDBFName.Contains("RKACCT11");

            // Cost-center import needs the _COSTCENT switch and RKACCT09.
            objGlobal.objGlobalSetupData.IsCostCenter_Import = objGlobal.objGlobalSetupData._COSTCENT &&
                                                               objParameters.listOfExportedDBFName != null &&
                                                               objParameters.listOfExportedDBFName.Contains("RKACCT09");

            // This flag ignores the exported table list and is true when either job-work switch is
            // on.
            objGlobal.objGlobalSetupData.IsJobwork_Import = objGlobal.objGlobalSetupData._JWOUT ||
                                                            objGlobal.objGlobalSetupData._JOBWORKIN;
        }
        #endregion Set other properties from the GlobalDataHolder

        /// <summary>
        /// Each call replaces listOfChildParentRelation with a new list, so entries from an earlier
        /// call do not carry over. With no switches set, the list holds sixteen entries. With every
        /// switch set it holds fifty-two, appended in the order written.
        /// </summary>
        private void FillListOfChildParentRelationMaster()
        {
            listOfChildParentRelation = new List<ChildParentRelationTable>();


            // The first entry has every string empty and T12CF10 false. Because it is added
            // unconditionally, the list is never empty after this method runs.
            listOfChildParentRelation.Add(
                    new ChildParentRelationTable()
                    {
                        T12CF01 = "",
                        T12CF02 = "",
                        T12CF03 = "",
                        T12CF04 = "",
                        T12CF05 = "",
                        T12CF06 = "",
                        T12CF07 = "",
                        T12CF08 = "",
                        T12CF09 = "",
                        T12CF10 = false,
                        T12CF11 = ""
                    });
            // HS/SS and HP/PP are the only unconditional pairs with T12CF08 "B" and FIELD13 in
            // both T12CF05 and T12CF06. The "C" entries below name a field only in T12CF05.
            listOfChildParentRelation.Add(
                    new ChildParentRelationTable()
                    {
                        T12CF01 = "HS",
                        T12CF02 = "SS",
                        T12CF03 = "RKACCT02",
                        T12CF04 = "RKACCT02",
                        T12CF05 = "FIELD13",
                        T12CF06 = "FIELD13",
                        T12CF07 = "",
                        T12CF08 = "B",
                        T12CF09 = "",
                        T12CF10 = false,
                        T12CF11 = "CHL"
                    });
            listOfChildParentRelation.Add(
                    new ChildParentRelationTable()
                    {
                        T12CF01 = "HP",
                        T12CF02 = "PP",
                        T12CF03 = "RKACCT02",
                        T12CF04 = "RKACCT02",
                        T12CF05 = "FIELD13",
                        T12CF06 = "FIELD13",
                        T12CF07 = "",
                        T12CF08 = "B",
                        T12CF09 = "",
                        T12CF10 = false,
                        T12CF11 = "CHL"
                    });
            // The T12CF01/T12CF02 values form chains. The QS entry names OS, the OS entry names
            // HS, and the HS entry names SS. QP, OP, HP and PP chain the same way. Throughout this
            // list, T12CF08 is empty exactly where T12CF05 is empty.
            listOfChildParentRelation.Add(
                    new ChildParentRelationTable()
                    {
                        T12CF01 = "OS",
                        T12CF02 = "HS",
                        T12CF03 = "RKACCT02",
                        T12CF04 = "RKACCT02",
                        T12CF05 = "FIELD14",
                        T12CF06 = "",
                        T12CF07 = "",
                        T12CF08 = "C",
                        T12CF09 = "",
                        T12CF10 = false,
                        T12CF11 = "ORD"
                    });
            listOfChildParentRelation.Add(
                   new ChildParentRelationTable()
                   {
                       T12CF01 = "OP",
                       T12CF02 = "HP",
                       T12CF03 = "RKACCT02",
                       T12CF04 = "RKACCT02",
                       T12CF05 = "FIELD14",
                       T12CF06 = "",
                       T12CF07 = "",
                       T12CF08 = "C",
                       T12CF09 = "",
                       T12CF10 = false,
                       T12CF11 = "ORD"
                   });
            listOfChildParentRelation.Add(
                    new ChildParentRelationTable()
                    {
                        T12CF01 = "QS",
                        T12CF02 = "OS",
                        T12CF03 = "RKACCT02",
                        T12CF04 = "RKACCT02",
                        T12CF05 = "FIELD40",
                        T12CF06 = "",
                        T12CF07 = "",
                        T12CF08 = "C",
                        T12CF09 = "",
                        T12CF10 = false,
                        T12CF11 = "QUO"
                    });
            listOfChildParentRelation.Add(
                    new ChildParentRelationTable()
                    {
                        T12CF01 = "QP",
                        T12CF02 = "OP",
                        T12CF03 = "RKACCT02",
                        T12CF04 = "RKACCT02",
                        T12CF05 = "FIELD40",
                        T12CF06 = "",
                        T12CF07 = "",
                        T12CF08 = "C",
                        T12CF09 = "",
                        T12CF10 = false,
                        T12CF11 = "QUO"
                    });

            // The eight entries of this group are added when any of the four switches is on. The
            // same group is added once whether one switch or all four are set.
            if (objGlobal.objGlobalSetupData._JWOUT || objGlobal.objGlobalSetupData._JWIN ||
                objGlobal.objGlobalSetupData._TEXTILE || objGlobal.objGlobalSetupData._EMBROIDE)
            {
                // VA appears as T12CF01 in two entries of this group, with VB and with TS, so a
                // T12CF01 value does not identify a single entry.
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "VA",
                            T12CF02 = "VB",
                            T12CF03 = "RKACCT02",
                            T12CF04 = "RKACCT02",
                            T12CF05 = "FIELD14",
                            T12CF06 = "",
                            T12CF07 = "",
                            T12CF08 = "C",
                            T12CF09 = "",
                            T12CF10 = true,
                            T12CF11 = "JOR"
                        });
                // VD points to VG, and VG in turn points to VE further down, so the chain
                // continues across entries.
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "VD",
                            T12CF02 = "VG",
                            T12CF03 = "RKACCT02",
                            T12CF04 = "RKACCT02",
                            T12CF05 = "FIELD14",
                            T12CF06 = "",
                            T12CF07 = "",
                            T12CF08 = "C",
                            T12CF09 = "",
                            T12CF10 = true,
                            T12CF11 = "JIP"
                        });
                // VB/VC is the only "B" entry in this group with FIELD13 in both T12CF05 and
                // T12CF06.
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "VB",
                            T12CF02 = "VC",
                            T12CF03 = "RKACCT02",
                            T12CF04 = "RKACCT02",
                            T12CF05 = "FIELD13",
                            T12CF06 = "FIELD13",
                            T12CF07 = "",
                            T12CF08 = "B",
                            T12CF09 = "",
                            T12CF10 = false,
                            T12CF11 = "JOB"
                        });
                // The two FIELD40 entries, VK/VB and VJ/VG, follow the QS/OS pattern above, but
                // with T12CF10 set to true.
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "VK",
                            T12CF02 = "VB",
                            T12CF03 = "RKACCT02",
                            T12CF04 = "RKACCT02",
                            T12CF05 = "FIELD40",
                            T12CF06 = "",
                            T12CF07 = "",
                            T12CF08 = "C",
                            T12CF09 = "",
                            T12CF10 = true,
                            T12CF11 = "JOO"
                        });
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "VJ",
                            T12CF02 = "VG",
                            T12CF03 = "RKACCT02",
                            T12CF04 = "RKACCT02",
                            T12CF05 = "FIELD40",
                            T12CF06 = "",
                            T12CF07 = "",
                            T12CF08 = "C",
                            T12CF09 = "",
                            T12CF10 = true,
                            T12CF11 = "JIO"
                        });
                // The VA/TS entry leaves all field names and T12CF08 empty, matching the rule that
                // T12CF08 is empty where T12CF05 is.
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "VA",
                            T12CF02 = "TS",
                            T12CF03 = "RKACCT02",
                            T12CF04 = "RKACCT02",
                            T12CF05 = "",
                            T12CF06 = "",
                            T12CF07 = "",
                            T12CF08 = "",
                            T12CF09 = "",
                            T12CF10 = false,
                            T12CF11 = "TSV"
                        });
                // VG/VE and VE/VF continue the chain that starts at VJ/VG and VD/VG. VE/VF uses
                // "B" with only T12CF05 filled.
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "VG",
                            T12CF02 = "VE",
                            T12CF03 = "RKACCT02",
                            T12CF04 = "RKACCT02",
                            T12CF05 = "FIELD14",
                            T12CF06 = "",
                            T12CF07 = "",
                            T12CF08 = "C",
                            T12CF09 = "",
                            T12CF10 = true,
                            T12CF11 = "JII"
                        });
                // VE/VF has T12CF10 true, which sets it apart from the other "B" entries in the
                // list, where T12CF10 is false.
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "VE",
                            T12CF02 = "VF",
                            T12CF03 = "RKACCT02",
                            T12CF04 = "RKACCT02",
                            T12CF05 = "FIELD13",
                            T12CF06 = "",
                            T12CF07 = "",
                            T12CF08 = "B",
                            T12CF09 = "",
                            T12CF10 = true,
                            T12CF11 = "JIB"
                        });
            }

            // The _GOLDRETL group adds three entries. G1 appears twice, once with G2 and once with
            // TS, and G2 links on to G7.
            if (objGlobal.objGlobalSetupData._GOLDRETL)
            {
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "G1",
                            T12CF02 = "G2",
                            T12CF03 = "RKACCT02",
                            T12CF04 = "RKACCT02",
                            T12CF05 = "FIELD14",
                            T12CF06 = "",
                            T12CF07 = "",
                            T12CF08 = "C",
                            T12CF09 = "",
                            T12CF10 = true,
                            T12CF11 = "JOR"
                        });
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "G1",
                            T12CF02 = "TS",
                            T12CF03 = "RKACCT02",
                            T12CF04 = "RKACCT02",
                            T12CF05 = "",
                            T12CF06 = "",
                            T12CF07 = "",
                            T12CF08 = "",
                            T12CF09 = "",
                            T12CF10 = false,
                            T12CF11 = "TSV"
                        });
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "G2",
                            T12CF02 = "G7",
                            T12CF03 = "RKACCT02",
                            T12CF04 = "RKACCT02",
                            T12CF05 = "FIELD14",
                            T12CF06 = "",
                            T12CF07 = "",
                            T12CF08 = "C",
                            T12CF09 = "",
                            T12CF10 = false,
                            T12CF11 = "JOB"
                        });
            }

            // The _ACCSALES group uses UIPREC and USALEREC in T12CF05 instead of a FIELDnn name.
            // V8 appears with both V6 and SS.
            if (objGlobal.objGlobalSetupData._ACCSALES)
            {
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "V8",
                            T12CF02 = "V6",
                            T12CF03 = "RKACCT02",
                            T12CF04 = "RKACCT02",
                            T12CF05 = "FIELD14",
                            T12CF06 = "",
                            T12CF07 = "",
                            T12CF08 = "C",
                            T12CF09 = "",
                            T12CF10 = true,
                            T12CF11 = "PRF"
                        });
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "V8",
                            T12CF02 = "SS",
                            T12CF03 = "RKACCT02",
                            T12CF04 = "RKACCT02",
                            T12CF05 = "UIPREC",
                            T12CF06 = "",
                            T12CF07 = "",
                            T12CF08 = "C",
                            T12CF09 = "",
                            T12CF10 = false,
                            T12CF11 = "AST"
                        });
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "V7",
                            T12CF02 = "V6",
                            T12CF03 = "RKACCT02",
                            T12CF04 = "RKACCT02",
                            T12CF05 = "USALEREC",
                            T12CF06 = "",
                            T12CF07 = "", T12CF08 = "C", T12CF09 = "", T12CF10 = false, T12CF11 = "TRC"
                        });
            }

            // The _COLDST group pairs VY with itself, and adds VX/VY twice. The two VX/VY entries
            // differ in T12CF05, T12CF10 and T12CF11.
            if (objGlobal.objGlobalSetupData._COLDST)
            {
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "VY",
                            T12CF02 = "VY",
                            T12CF03 = "RKACCT02",
                            T12CF04 = "RKACCT02",
                            T12CF05 = "FIELD14",
                            T12CF06 = "",
                            T12CF07 = "",
                            T12CF08 = "C",
                            T12CF09 = "",
                            T12CF10 = true,
                            T12CF11 = "RNT"
                        });
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "VX",
                            T12CF02 = "VY",
                            T12CF03 = "RKACCT02",
                            T12CF04 = "RKACCT02",
                            T12CF05 = "FIELD14",
                            T12CF06 = "",
                            T12CF07 = "",
                            T12CF08 = "C",
                            T12CF09 = "",
                            T12CF10 = true,
                            T12CF11 = "RNT"
                        });
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "VX",
                            T12CF02 = "VY",
                            T12CF03 = "RKACCT02",
                            T12CF04 = "RKACCT02",
                            T12CF05 = "FIELD40",
                            T12CF06 = "",
                            T12CF07 = "",
                            T12CF08 = "C",
                            T12CF09 = "",
                            T12CF10 = false,
                            T12CF11 = "RCP"
                        });
            }

            // The _LMYARD group's eight entries use EXUK0009 in T12CF05 with "C", except UY/PP and
            // TX/UY, which leave both empty. UZ and UY each appear in two entries, as do TX and
            // TY.
            if (objGlobal.objGlobalSetupData._LMYARD)
            {
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "PP",
                            T12CF02 = "TV",
                            T12CF03 = "RKACCT02",
                            T12CF04 = "RKACCT02",
                            T12CF05 = "EXUK0009",
                            T12CF06 = "",
                            T12CF07 = "",
                            T12CF08 = "C",
                            T12CF09 = "",
                            T12CF10 = false,
                            T12CF11 = "PPV"
                        });
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "UZ",
                            T12CF02 = "PP",
                            T12CF03 = "RKACCT02",
                            T12CF04 = "RKACCT02",
                            T12CF05 = "EXUK0009",
                            T12CF06 = "",
                            T12CF07 = "",
                            T12CF08 = "C",
                            T12CF09 = "",
                            T12CF10 = false,
                            T12CF11 = "WGT"
                        });
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "UZ",
                            T12CF02 = "TV",
                            T12CF03 = "RKACCT02",
                            T12CF04 = "RKACCT02",
                            T12CF05 = "EXUK0009",
                            T12CF06 = "",
                            T12CF07 = "",
                            T12CF08 = "C",
                            T12CF09 = "",
                            T12CF10 = false,
                            T12CF11 = "WGT"
                        });
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "UY",
                            T12CF02 = "TY",
                            T12CF03 = "RKACCT02",
                            T12CF04 = "RKACCT02",
                            T12CF05 = "EXUK0009",
                            T12CF06 = "",
                            T12CF07 = "",
                            T12CF08 = "C",
                            T12CF09 = "",
                            T12CF10 = false,
                            T12CF11 = "AUW"
                        });
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "UY",
                            T12CF02 = "PP",
                            T12CF03 = "RKACCT02",
                            T12CF04 = "RKACCT02",
                            T12CF05 = "",
                            T12CF06 = "",
                            T12CF07 = "",
                            T12CF08 = "",
                            T12CF09 = "",
                            T12CF10 = false,
                            T12CF11 = "AUW"
                        });
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "TX",
                            T12CF02 = "UY",
                            T12CF03 = "RKACCT02",
                            T12CF04 = "RKACCT02",
                            T12CF05 = "",
                            T12CF06 = "",
                            T12CF07 = "",
                            T12CF08 = "",
                            T12CF09 = "",
                            T12CF10 = false,
                            T12CF11 = "AUW"
                        });
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "TX",
                            T12CF02 = "TZ",
                            T12CF03 = "RKACCT02",
                            T12CF04 = "RKACCT02",
                            T12CF05 = "EXUK0009",
                            T12CF06 = "",
                            T12CF07 = "",
                            T12CF08 = "C",
                            T12CF09 = "",
                            T12CF10 = false,
                            T12CF11 = "INW"
                        });
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "TY",
                            T12CF02 = "TZ",
                            T12CF03 = "RKACCT02",
                            T12CF04 = "RKACCT02",
                            T12CF05 = "EXUK0009",
                            T12CF06 = "",
                            T12CF07 = "",
                            T12CF08 = "C",
                            T12CF09 = "",
                            T12CF10 = false,
                            T12CF11 = "SLR"
                        });
            }

            // The _TDS group's five entries leave T12CF01 and T12CF02 empty and differ in the
            // tables and T12CF11. The first four use RKACCT01, and the last uses RKACCT41.
            if (objGlobal.objGlobalSetupData._TDS)
            {
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "",
                            T12CF02 = "",
                            T12CF03 = "RKACCT01",
                            T12CF04 = "RKACCT01",
                            T12CF05 = "",
                            T12CF06 = "",
                            T12CF07 = "",
                            T12CF08 = "",
                            T12CF09 = "",
                            T12CF10 = false,
                            T12CF11 = "TDH"
                        });
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "",
                            T12CF02 = "",
                            T12CF03 = "RKACCT01",
                            T12CF04 = "RKACCT01",
                            T12CF05 = "",
                            T12CF06 = "",
                            T12CF07 = "",
                            T12CF08 = "",
                            T12CF09 = "",
                            T12CF10 = false,
                            T12CF11 = "TDB"
                        });
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "",
                            T12CF02 = "",
                            T12CF03 = "RKACCT01",
                            T12CF04 = "RKACCT01",
                            T12CF05 = "",
                            T12CF06 = "",
                            T12CF07 = "",
                            T12CF08 = "",
                            T12CF09 = "",
                            T12CF10 = false,
                            T12CF11 = "TAH"
                        });
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "",
                            T12CF02 = "",
                            T12CF03 = "RKACCT01",
                            T12CF04 = "RKACCT01",
                            T12CF05 = "",
                            T12CF06 = "",
                            T12CF07 = "",
                            T12CF08 = "",
                            T12CF09 = "",
                            T12CF10 = false,
                            T12CF11 = "TDH"
                        });
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "",
                            T12CF02 = "",
                            T12CF03 = "RKACCT41",
                            T12CF04 = "RKACCT41",
                            T12CF05 = "",
                            T12CF06 = "",
                            T12CF07 = "",
                            T12CF08 = "",
                            T12CF09 = "",
                            T12CF10 = false,
                            T12CF11 = "TDS"
                        });
            }

            // The _TCS group adds three RKACCT01 entries that differ only in T12CF11.
            if (objGlobal.objGlobalSetupData._TCS)
            {
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "",
                            T12CF02 = "",
                            T12CF03 = "RKACCT01",
                            T12CF04 = "RKACCT01",
                            T12CF05 = "",
                            T12CF06 = "",
                            T12CF07 = "",
                            T12CF08 = "",
                            T12CF09 = "",
                            T12CF10 = false,
                            T12CF11 = "TCB"
                        });
                listOfChildParentRelation.Add(
                       new ChildParentRelationTable()
                       {
                           T12CF01 = "",
                           T12CF02 = "",
                           T12CF03 = "RKACCT01",
                           T12CF04 = "RKACCT01",
                           T12CF05 = "",
                           T12CF06 = "",
                           T12CF07 = "",
                           T12CF08 = "",
                           T12CF09 = "",
                           T12CF10 = false,
                           T12CF11 = "TSB"
                       });
                listOfChildParentRelation.Add(
                        new ChildParentRelationTable()
                        {
                            T12CF01 = "",
                            T12CF02 = "",
                            T12CF03 = "RKACCT01",
                            T12CF04 = "RKACCT01",
                            T12CF05 = "",
                            T12CF06 = "",
                            T12CF07 = "",
                            T12CF08 = "",
                            T12CF09 = "",
                            T12CF10 = false,
                            T12CF11 = "TSH"
                        });
            }

            // The PVC entry is the only one in the list where T12CF03 and T12CF04 differ,
            // "RKACCT05" against empty, and the only one with T12CF08 "X". The CFI entry after it
            // is empty apart from T12CF11.
            if (objGlobal.objGlobalSetupData._CAMODULE)
            {
                listOfChildParentRelation.Add(
                       new ChildParentRelationTable()
                       {
                           T12CF01 = "",
                           T12CF02 = "",
                           T12CF03 = "RKACCT05",
                           T12CF04 = "",
                           T12CF05 = "PUV005",
                           T12CF06 = "",
                           T12CF07 = "",
                           T12CF08 = "X",
                           T12CF09 = "",
                           T12CF10 = false,
                           T12CF11 = "PVC"
                       });
                listOfChildParentRelation.Add(
                       new ChildParentRelationTable()
                       {
                           T12CF01 = "",
                           T12CF02 = "",
                           T12CF03 = "",
                           T12CF04 = "",
                           T12CF05 = "",
                           T12CF06 = "",
                           T12CF07 = "",
                           T12CF08 = "",
                           T12CF09 = "",
                           T12CF10 = false,
                           T12CF11 = "CFI"
                       });
            }

            // The _FERTILIZ switch adds a single entry that is empty apart from T12CF11.
            if (objGlobal.objGlobalSetupData._FERTILIZ)
            {
                listOfChildParentRelation.Add(
                      new ChildParentRelationTable()
                      {
                          T12CF01 = "",
                          T12CF02 = "",
                          T12CF03 = "",
                          T12CF04 = "",
                          T12CF05 = "",
                          T12CF06 = "",
                          T12CF07 = "",
                          T12CF08 = "",
                          T12CF09 = "",
                          T12CF10 = false,
                          T12CF11 = "BOR"
                      });
            }
            // The nine entries from here to the end are added on every call, after all
            // switch-gated groups, and all use RKACCT41 with an empty T12CF05 and T12CF08.
            listOfChildParentRelation.Add(
                      new ChildParentRelationTable()
                      {
                          T12CF01 = "",
                          T12CF02 = "",
                          T12CF03 = "RKACCT41",
                          T12CF04 = "RKACCT41",
                          T12CF05 = "",
                          T12CF06 = "",
                          T12CF07 = "",
                          T12CF08 = "",
                          T12CF09 = "",
                          T12CF10 = false,
                          T12CF11 = "PAC"
                      });
            listOfChildParentRelation.Add(
                      new ChildParentRelationTable()
                      {
                          T12CF01 = "",
                          T12CF02 = "",
                          T12CF03 = "RKACCT41",
                          T12CF04 = "RKACCT41",
                          T12CF05 = "",
                          T12CF06 = "",
                          T12CF07 = "",
                          T12CF08 = "",
                          T12CF09 = "",
                          T12CF10 = false,
                          T12CF11 = "SEP"
                      });
            // Among the trailing entries, only SS/IN, TZ/Z1, PP/BP and G8/G9 carry codes. The rest
            // are empty apart from T12CF11.
            listOfChildParentRelation.Add(
                      new ChildParentRelationTable()
                      {
                          T12CF01 = "SS",
                          T12CF02 = "IN",
                          T12CF03 = "RKACCT41",
                          T12CF04 = "RKACCT41",
                          T12CF05 = "",
                          T12CF06 = "",
                          T12CF07 = "",
                          T12CF08 = "",
                          T12CF09 = "",
                          T12CF10 = false,
                          T12CF11 = "APV"
                      });
            listOfChildParentRelation.Add(
                      new ChildParentRelationTable()
                      {
                          T12CF01 = "TZ",
                          T12CF02 = "Z1",
                          T12CF03 = "RKACCT41",
                          T12CF04 = "RKACCT41",
                          T12CF05 = "",
                          T12CF06 = "",
                          T12CF07 = "",
                          T12CF08 = "",
                          T12CF09 = "",
                          T12CF10 = false,
                          T12CF11 = "RTD"
                      });
            listOfChildParentRelation.Add(
                      new ChildParentRelationTable()
                      {
                          T12CF01 = "PP",
                          T12CF02 = "BP",
                          T12CF03 = "RKACCT41",
                          T12CF04 = "RKACCT41",
                          T12CF05 = "",
                          T12CF06 = "",
                          T12CF07 = "",
                          T12CF08 = "",
                          T12CF09 = "",
                          T12CF10 = false,
                          T12CF11 = "CHP"
                      });
            listOfChildParentRelation.Add(
                      new ChildParentRelationTable()
                      {
                          T12CF01 = "G8",
                          T12CF02 = "G9",
                          T12CF03 = "RKACCT41",
                          T12CF04 = "RKACCT41",
                          T12CF05 = "",
                          T12CF06 = "",
                          T12CF07 = "",
                          T12CF08 = "",
                          T12CF09 = "",
                          T12CF10 = false,
                          T12CF11 = "DGS"
                      });
            // TSV and JII also appear in the switch-gated groups with codes and RKACCT02. These
            // unconditional copies carry no codes and use RKACCT41, so the list can hold several
            // entries with the same T12CF11.
            listOfChildParentRelation.Add(
                      new ChildParentRelationTable()
                      {
                          T12CF01 = "",
                          T12CF02 = "",
                          T12CF03 = "RKACCT41",
                          T12CF04 = "RKACCT41",
                          T12CF05 = "",
                          T12CF06 = "",
                          T12CF07 = "",
                          T12CF08 = "",
                          T12CF09 = "",
                          T12CF10 = false,
                          T12CF11 = "TSV"
                      });
            listOfChildParentRelation.Add(
                      new ChildParentRelationTable()
                      {
                          T12CF01 = "",
                          T12CF02 = "",
                          T12CF03 = "RKACCT41",
                          T12CF04 = "RKACCT41",
                          T12CF05 = "",
                          T12CF06 = "",
                          T12CF07 = "",
                          T12CF08 = "",
                          T12CF09 = "",
                          T12CF10 = false,
                          T12CF11 = "JII"
                      });
            // CNV is the last entry added. Any entry appended after it would also be present
            // regardless of the switches.
            listOfChildParentRelation.Add(
                      new ChildParentRelationTable()
                      {
                          T12CF01 = "",
                          T12CF02 = "",
                          T12CF03 = "RKACCT41",
                          T12CF04 = "RKACCT41",
                          T12CF05 = "",
                          T12CF06 = "",
                          T12CF07 = "",
                          T12CF08 = "",
                          T12CF09 = "",
                          T12CF10 = false,
                          T12CF11 = "CNV"
                      });
        }
    }
}
