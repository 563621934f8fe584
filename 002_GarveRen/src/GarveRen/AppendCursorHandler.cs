/*
 * Keeps a static table of cursor-append rules, each naming a DBF table, a parent or short name, a
 * unique field and an "A" or "G" flag, and answers whether a given rule applies. Initialize
 * rebuilds the table and must run before EvaluateCondition, which looks the id up in that shared
 * list and returns false for ids not found. The Condition text on each row is never parsed;
 * EvaluateCondition re-expresses it in C# against the setup flags in GlobalDataHolder and the
 * SyncType passed in. RetryableException carries an error text in its own field.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarveRen
{
    /// <summary>
    /// All members are static, so every caller shares one rule table for the whole process.
    /// </summary>
    public class AppendCusrorHandler
    {
        /// <summary>
        /// Starts as an empty list, so EvaluateCondition returns false for every id until
        /// Initialize has filled it.
        /// </summary>
        public static List<AppendCursorData> listOfAppendCursor = new List<AppendCursorData>();

        /// <summary>
        /// Assigns a new list rather than clearing the old one, so repeated calls never duplicate
        /// ids, and it returns the same instance held in the field.
        /// </summary>
        public static List<AppendCursorData> Initialize()
        {
            listOfAppendCursor = new List<AppendCursorData>();

            // Rows are not in id order (32 sits between 13 and 14), and ids 10 and 17 have no row,
            // so EvaluateCondition returns false for them.
            listOfAppendCursor.Add(new AppendCursorData { Id = 1, DBFName = "RKACCM25", ParentDbf_or_DbfShort_Name = "RKACCM24", UniqueFieldName = "FIELD31", Flag_Append_ReplaceGUID = "A" });
            listOfAppendCursor.Add(new AppendCursorData { Id = 2, DBFName = "RKACCM22", ParentDbf_or_DbfShort_Name = "RKACCM01", UniqueFieldName = "FIELD02", Flag_Append_ReplaceGUID = "A" });
            listOfAppendCursor.Add(new AppendCursorData { Id = 3, DBFName = "RKACCM22", ParentDbf_or_DbfShort_Name = "RKACCM21", UniqueFieldName = "FIELD02", Flag_Append_ReplaceGUID = "A" });
            listOfAppendCursor.Add(new AppendCursorData { Id = 4, DBFName = "RKACAMB1", ParentDbf_or_DbfShort_Name = "RKACCM01", UniqueFieldName = "MB1F01", Flag_Append_ReplaceGUID = "A" });
            listOfAppendCursor.Add(new AppendCursorData { Id = 5, DBFName = "RKACCM12", ParentDbf_or_DbfShort_Name = "RKACCM01", UniqueFieldName = "M12F01", Flag_Append_ReplaceGUID = "A" });
            listOfAppendCursor.Add(new AppendCursorData { Id = 6, DBFName = "RKACPMB2", ParentDbf_or_DbfShort_Name = "RKACCM21", UniqueFieldName = "MB2F01", Flag_Append_ReplaceGUID = "A" });
            listOfAppendCursor.Add(new AppendCursorData { Id = 7, DBFName = "RKACCMDI", ParentDbf_or_DbfShort_Name = "RKACCM01", UniqueFieldName = "MDIF01", Flag_Append_ReplaceGUID = "A" });
            listOfAppendCursor.Add(new AppendCursorData { Id = 8, DBFName = "RKACCMDI", ParentDbf_or_DbfShort_Name = "RKACCM21", UniqueFieldName = "MDIF01", Flag_Append_ReplaceGUID = "A" });
            listOfAppendCursor.Add(new AppendCursorData { Id = 9, DBFName = "RKACCMOM", ParentDbf_or_DbfShort_Name = "RKACCM21", UniqueFieldName = "MOMF01", Flag_Append_ReplaceGUID = "A" });
            // Rows 11 and 12 share DBFName "RKACCT05" with flags "A" and "G", and both hit the
            // same switch case, so the pair is always on or off together; 15/16 and 27/28 follow
            // the same pattern.
            listOfAppendCursor.Add(new AppendCursorData { Id = 11, DBFName = "RKACCT05", ParentDbf_or_DbfShort_Name = "", UniqueFieldName = "FIELD01", Condition = "m.oYear._BILLTOBIL", Flag_Append_ReplaceGUID = "A" });
            listOfAppendCursor.Add(new AppendCursorData { Id = 12, DBFName = "RKACCT05", ParentDbf_or_DbfShort_Name = "YRT05", UniqueFieldName = "FIELD03", Condition = "m.oYear._BILLTOBIL", Flag_Append_ReplaceGUID = "G" });
            // MethodNameToInvoke is set only on rows 13, 32 and 14; on every other row it stays
            // null.
            listOfAppendCursor.Add(new AppendCursorData { Id = 13, DBFName = "RKACCT11", ParentDbf_or_DbfShort_Name = "", UniqueFieldName = "T11F16", Condition = "m.oYear._BATCHSTOC OR m.oYear._LOCATIONW OR m.oYear._SHACCREQ", Flag_Append_ReplaceGUID = "A", MethodNameToInvoke = "Act_AppendT11" });
            listOfAppendCursor.Add(new AppendCursorData { Id = 32, DBFName = "RKACCM46", ParentDbf_or_DbfShort_Name = "", UniqueFieldName = "FIELD01", Condition = "m.oYear._LMYARD", Flag_Append_ReplaceGUID = "A", MethodNameToInvoke = "ACT_AppendM46" });
            listOfAppendCursor.Add(new AppendCursorData { Id = 14, DBFName = "RKACCT43", ParentDbf_or_DbfShort_Name = "", UniqueFieldName = "FIELD01", Condition = "m.oYear._TDS OR m.oYear._TCS OR m.oYear._TCS206C1H", Flag_Append_ReplaceGUID = "A", MethodNameToInvoke = "ACT_AppendT43" });
            listOfAppendCursor.Add(new AppendCursorData { Id = 15, DBFName = "RKACCT06", ParentDbf_or_DbfShort_Name = "", UniqueFieldName = "FIELD00", Condition = "m.oYear._SRNOSTOCK", Flag_Append_ReplaceGUID = "A" });
            listOfAppendCursor.Add(new AppendCursorData { Id = 16, DBFName = "RKACCT06", ParentDbf_or_DbfShort_Name = "YRT06", UniqueFieldName = "FIELD00", Condition = "m.oYear._SRNOSTOCK", Flag_Append_ReplaceGUID = "G" });
            // Rows whose Condition tests cSyncType 'T' are matched in EvaluateCondition by
            // comparing syncType with SyncType.Transaction.
            listOfAppendCursor.Add(new AppendCursorData { Id = 18, DBFName = "RKACCT08", ParentDbf_or_DbfShort_Name = "RKACCT41", UniqueFieldName = "FIELD01", Condition = "m.cSyncType == 'T'", Flag_Append_ReplaceGUID = "A" });
            listOfAppendCursor.Add(new AppendCursorData { Id = 19, DBFName = "RKACCT42", ParentDbf_or_DbfShort_Name = "RKACCT41", UniqueFieldName = "T42FLD01", Condition = "m.cSyncType == 'T'", Flag_Append_ReplaceGUID = "A" });
            listOfAppendCursor.Add(new AppendCursorData { Id = 20, DBFName = "RKACCT40", ParentDbf_or_DbfShort_Name = "RKACCT41", UniqueFieldName = "T40F01", Condition = "m.cSyncType == 'T'", Flag_Append_ReplaceGUID = "A" });
            listOfAppendCursor.Add(new AppendCursorData { Id = 21, DBFName = "RKACCT14", ParentDbf_or_DbfShort_Name = "RKACCT41", UniqueFieldName = "T14F01", Condition = "m.cSyncType == 'T'", Flag_Append_ReplaceGUID = "A" });
            listOfAppendCursor.Add(new AppendCursorData { Id = 22, DBFName = "RKACCE03", ParentDbf_or_DbfShort_Name = "RKACCT41", UniqueFieldName = "E03F01", Condition = "m.cSyncType == 'T' AND m.oYear._MEXREQ", Flag_Append_ReplaceGUID = "A" });
            listOfAppendCursor.Add(new AppendCursorData { Id = 23, DBFName = "RKACCE05", ParentDbf_or_DbfShort_Name = "RKACCT41", UniqueFieldName = "E05F01", Condition = "m.cSyncType == 'T' AND m.oYear._MEXREQ", Flag_Append_ReplaceGUID = "A" });
            listOfAppendCursor.Add(new AppendCursorData { Id = 24, DBFName = "RKACCE06", ParentDbf_or_DbfShort_Name = "RKACCT41", UniqueFieldName = "E06F01", Condition = "m.cSyncType == 'T' AND m.oYear._MEXREQ", Flag_Append_ReplaceGUID = "A" });
            listOfAppendCursor.Add(new AppendCursorData { Id = 25, DBFName = "RKACCE07", ParentDbf_or_DbfShort_Name = "RKACCM21", UniqueFieldName = "E07F01", Condition = "m.oYear._MEXREQ", Flag_Append_ReplaceGUID = "A" });
            listOfAppendCursor.Add(new AppendCursorData { Id = 26, DBFName = "RKACCT51", ParentDbf_or_DbfShort_Name = "RKACCT41", UniqueFieldName = "T51F01", Condition = "m.cSyncType == 'T'", Flag_Append_ReplaceGUID = "A" });
            listOfAppendCursor.Add(new AppendCursorData { Id = 27, DBFName = "RKACCT09", ParentDbf_or_DbfShort_Name = "", UniqueFieldName = "FIELD01", Condition = "m.oYear._COSTCENT", Flag_Append_ReplaceGUID = "A" });
            listOfAppendCursor.Add(new AppendCursorData { Id = 28, DBFName = "RKACCT09", ParentDbf_or_DbfShort_Name = "YRT09", UniqueFieldName = "FIELD01", Condition = "m.oYear._COSTCENT", Flag_Append_ReplaceGUID = "G" });
            listOfAppendCursor.Add(new AppendCursorData { Id = 29, DBFName = "RKACCTMC", ParentDbf_or_DbfShort_Name = "RKACCT41", UniqueFieldName = "TMCF01", Condition = "m.cSyncType == 'T' AND m.oYear._MULTICUR", Flag_Append_ReplaceGUID = "A" });
            listOfAppendCursor.Add(new AppendCursorData { Id = 30, DBFName = "RKACCTDS", ParentDbf_or_DbfShort_Name = "RKACCT01", UniqueFieldName = "TDSF00", Condition = "m.cSyncType == 'T' AND (m.oYear._TDS OR m.oYear._TCS OR m.oYear._TCS206C1H)", Flag_Append_ReplaceGUID = "A" });
            listOfAppendCursor.Add(new AppendCursorData { Id = 31, DBFName = "RKACCT49", ParentDbf_or_DbfShort_Name = "RKACCT41", UniqueFieldName = "T49F01", Condition = "m.cSyncType == 'T'", Flag_Append_ReplaceGUID = "A" });
            return listOfAppendCursor;
        }

        /// <summary>
        /// Takes the result from a hard-coded switch on id; the row lookup only gates whether the
        /// switch runs at all.
        /// </summary>
        public static bool EvaluateCondition(int id, SyncType syncType, GlobalDataHolder objGlobal)
        {
            bool res= false;
            // SingleOrDefault throws if two rows share an id, so ids in Initialize must stay
            // unique.
            var ap = listOfAppendCursor.Where(i => i.Id == id).SingleOrDefault();
            if(ap!=null)
            {
                // Any id without a case here leaves res false.
                switch(id)
                {
                    case 12:
                    case 11:
                        if(objGlobal.objGlobalSetupData._BILLTOBIL)
                            res= true;
                        break;
                    case 13:
                        // Beyond the three flags in row 13's Condition text, this also returns
                        // true when both _JWOUT and _REQRMTJO, or both _JOBWORKIN and _REQRMTJI,
                        // are set.
                        if (objGlobal.objGlobalSetupData._BATCHSTOC || objGlobal.objGlobalSetupData._LOCATIONW || objGlobal.objGlobalSetupData._SHACCREQ ||((objGlobal.objGlobalSetupData._JWOUT && objGlobal.objGlobalSetupData._REQRMTJO)|| (objGlobal.objGlobalSetupData._JOBWORKIN && objGlobal.objGlobalSetupData._REQRMTJI)))
                            res = true;
                        break;

                    case 14:
                        if (objGlobal.objGlobalSetupData._TDS || objGlobal.objGlobalSetupData._TCS || objGlobal.objGlobalSetupData._TCS206C1H)
                            res = true;
                        break;

                    case 15:
                    case 16:
                        if (objGlobal.objGlobalSetupData._SRNOSTOCK)
                            res = true;
                        break;

                    case 18:
                    case 17:
                    case 19:
                    case 20:
                    case 21:
                    case 26:
                    case 31:
                        // For example, id 18 with SyncType.Transaction gives true whatever the
                        // setup flags hold; any other sync type gives false.
                        if (syncType == SyncType.Transaction)
                            res = true;
                        break;
                    case 22:
                    case 23:
                    case 24:
                        // Both parts are needed: id 22 with Transaction but _MEXREQ false returns
                        // false.
                        if (syncType == SyncType.Transaction && objGlobal.objGlobalSetupData._MEXREQ)
                            res = true;
                        break;
                    case 25:
                        // Unlike ids 22 to 24, id 25 ignores syncType and depends on _MEXREQ
                        // alone.
                        if (objGlobal.objGlobalSetupData._MEXREQ)
                            res = true;
                        break;
                    case 27:
                    case 28:
                        if (objGlobal.objGlobalSetupData._COSTCENT)
                            res = true;
                        break;

                    case 29:
                        if (syncType == SyncType.Transaction && objGlobal.objGlobalSetupData._MULTICUR)
                            res = true;
                        break;
                    case 30:
                        if (syncType == SyncType.Transaction && (objGlobal.objGlobalSetupData._TDS || objGlobal.objGlobalSetupData._TCS || objGlobal.objGlobalSetupData._TCS206C1H))
                            res = true;
                        break;

                    case 32:
                        if (objGlobal.objGlobalSetupData._LMYARD)
                            res = true;
                        break;
                }
            }
            return res;
        }
    }

    /// <summary>
    /// A plain data row; Condition and MethodNameToInvoke stay null on rows that don't set them.
    /// </summary>
    public class AppendCursorData
    {
        public int Id { get; set; }
        public string DBFName { get; set; }
        public string ParentDbf_or_DbfShort_Name { get; set; }
        public string UniqueFieldName { get; set; }
        public string Condition { get; set; }
        public string MethodNameToInvoke { get; set; }
        public string Flag_Append_ReplaceGUID { get; set; }
    }


    /// <summary>
    /// The message passed to the constructor is stored only in ErrorMessage; the base Exception
    /// gets none.
    /// </summary>
    public class RetryableException : Exception
    {
        public string ErrorMessage = "";

        /// <summary>
        /// Calling base() without arguments leaves Message at the framework default text, so
        /// handlers must read ErrorMessage for the supplied text.
        /// </summary>
        public RetryableException(string errorMessage):base()
        {
            ErrorMessage = errorMessage;
        }
    }
}
