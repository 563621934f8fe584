/*
 * Holds configuration values as plain auto-properties with no logic: two static version strings
 * shared process-wide, plus per-instance flags, settings strings, company and year identifiers and
 * dates that callers fill in and read.
 */
using System;

namespace GarveRen
{
    public class GlobalSetupData
    {
        /// <summary>
        /// Static, so one value is shared by every instance and by code that never creates one;
        /// both start as an empty string rather than null, so reading them before assignment is
        /// safe for string operations.
        /// </summary>
        public static string Miracle_Version { set; get; } = "";
        public static string Dll_Version { get; set; } = "";

        /// <summary>
        /// Each of these import flags is an independent bool that defaults to false; nothing here
        /// links them to the matching settings below, so callers must set each one themselves.
        /// </summary>
        public bool IsJobwork_Import { set; get; }
        public bool IsCostCenter_Import { set; get; }
        public bool IsBillToBill_Import { set; get; }
        public bool IsSerialNoStock_Import { set; get; }
        public bool IsPriceList_Import { set; get; }
        public bool IsTagIssueReceiptFile_Import { set; get; }
        public bool IsRMEntry_Import { set; get; }
        public bool IsDetEntry_Import { set; get; }
        public bool IsBatchLocation_Import { set; get; }
        /// <summary>
        /// Uninitialized settings keep language defaults: bools are false and strings are null, so
        /// a string setting such as the next one is null until assigned.
        /// </summary>
        public bool _LVAT { set; get; }
        public string _S10AEff { set; get; }
        public string _BTBACCSTATUS { set; get; }
        public bool _BACCSTATU { set; get; }
        public string _CostAccStatus { set; get; }
        public string _S10Item { set; get; }
        public string _CLSTKMETH { set; get; }
        public bool _DUALSTOCK { set; get; }
        public bool _GINREQ { set; get; }
        public bool _MOBGRPSS { set; get; }
        public bool _TDSSALARY { set; get; }
        public bool _EXCISEREQ { set; get; }
        public bool _SHACCREQ { set; get; }
        public bool _REQLOTSET { set; get; }
        public bool _SHDEMAT { set; get; }
        public bool _BILLTOBIL { set; get; }
        public bool _MULTICUR { set; get; }
        public bool _CAMODULE { set; get; }
        public bool _FERTILIZ { set; get; }
        public bool _SRNOSTOCK { set; get; }
        public bool _COSTCENT { set; get; }
        public bool _BATCHSTOC { set; get; }
        public bool _LOCATIONW { set; get; }
        public bool _TILES { set; get; }
        public bool _MEXREQ { set; get; }
        public bool _GOLDRETL { set; get; }
        public bool _TDS { set; get; }
        public bool _TCS { set; get; }
        public bool _TCS206C1H { set; get; }
        public bool _JWOUT { set; get; }
        public bool _REQRMTJO { set; get; }
        public bool _REQRMTJI { set; get; }
        public bool _JWIN { set; get; }
        public bool _JOBWORKIN { set; get; }
        public bool _JOBWORK { set; get; }
        public bool _PETROL { set; get; }
        public bool _LMYARD { set; get; }
        /// <summary>
        /// A string setting among the bool flags; like the other uninitialized strings it is null
        /// until assigned.
        /// </summary>
        public string _SELBTYPE { set; get; }
        public bool _ACCSALES { set; get; }
        public bool _SUBJOBIN { set; get; }
        public bool _GOLD { set; get; }
        public bool _COLDST { set; get; }
        public bool _TEXTILE { set; get; }
        public bool _GSTADVRCP { set; get; }
        public bool _PRDCLASS { set; get; }
        public bool _ABATCHSTK { set; get; }
        public bool _LGST { set; get; }
        public bool _NGBATSTK { set; get; }
        public bool _PRTYRATE { set; get; }
        public bool _PACKINGST { set; get; }
        public string _PACKSTYPE { set; get; }
        public bool _EMBROIDE { set; get; }
        public bool _LSYNCANDR { set; get; }
        public bool _POSENTRY { set; get; }
        public bool _SCHEME { set; get; }
        public bool _INSTPOSE { set; get; }
        public bool _INSTSCHEM { set; get; }
        public bool _INSTJWO { set; get; }
        public bool _INSTJWI { set; get; }
        public bool _INSTTT { set; get; }
        public bool _INSTGRTL { set; get; }
        public bool _INSTEMBR { set; get; }
        public bool _INSTCAMO { set; get; }
        public bool _INSTCOSTC { set; get; }
        public bool _INSTDEX { set; get; }
        public bool _INSTCOLD { set; get; }
        public bool _INSTMYARD { set; get; }
        public bool _APRDCLASS { set; get; }
        public string _TYPEACCOU { set; get; }
        /// <summary>
        /// One of only two bool flags initialized to true; a freshly created instance reports it as
        /// enabled even if the caller never sets it.
        /// </summary>
        public bool _USERFIELD { set; get; } = true;
        /// <summary>
        /// Distinct from CompanyName below; C# is case-sensitive, so assigning one leaves the other
        /// unchanged.
        /// </summary>
        public string companyName { set; get; }
        public string openFlag { set; get; }
        public bool IsDesktopSynchronization { set; get; }
        public bool Is_M41 { set; get; }
        public bool Is_M45 { set; get; }
        public bool Is_T95 { set; get; }
        /// <summary>
        /// Year numbers are kept as strings and are not parsed or validated here.
        /// </summary>
        public string YearNo { set; get; }
        public string PreviosYearNo { set; get; }
        public string SynchronizationType { set; get; }
        public string SynchronizationVersion { set; get; }
        public string CompanyName { set; get; }
        public string CompanyGUID { set; get; }
        /// <summary>
        /// Unassigned dates hold DateTime.MinValue; nothing here checks that StartDate precedes
        /// EndDate or that AuditDate falls between them.
        /// </summary>
        public DateTime StartDate { set; get; }
        public DateTime EndDate { set; get; }
        public DateTime AuditDate { set; get; }
        public bool IsConfigFile { set; get; }
        public bool IsMasterOpening { set; get; }
        public bool IsRestucture { set; get; }
        public bool IsAuditTrailEnabled { set; get; }
        /// <summary>
        /// Defaults to true, like the user-field flag above, unlike the remaining bool flags.
        /// </summary>
        public bool _AUDACCLOC { set; get; } = true;
        /// <summary>
        /// Initialized to an empty string so concatenation or comparison works before assignment,
        /// unlike the year number strings, which stay null.
        /// </summary>
        public string YearCharacter { set; get; } = "";
    }
}
