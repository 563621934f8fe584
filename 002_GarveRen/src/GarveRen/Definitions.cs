using System;
using System.Collections.Generic;
using System.Data;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Enterprise.Tests")]

namespace GarveRen
{
    public enum SyncType { Master, Transaction, AddressBook, Process, Configuration }

    public enum SynchronizationType { Export, Import }

    public enum Action { A, E, D }

    public enum EntryType { ACCT, PROD, TRAN, HEAP, CERTI, CHALLAN }

    public enum XMLAction { Get, Add }

    public enum XMLActionType { I, E }

    public enum DBFDataType { Character, Memo, Logical }

    /// <summary>
    /// Tables the company keeps as XML-backed DBFs (see GlobalDataHolder.ds_XML_Files).
    /// </summary>
    public enum XMLDBFName { RKACCM41, RKACCM45, RKACCM81 }

    public static class DBF
    {
        public const string CODECURSOR = "CODECURSOR";
        public const string SYNCEXPINFO = "SYNCEXPINFO";
        public const string RKCMPIMG = "RKCMPIMG";
        public const string RKYRIMG = "RKYRIMG";
        public const string TDS_DET = "TDS_DET";
        public const string UPREAD = "UPREAD";
        public const string UTREAD = "UTREAD";
        public const string RKACCE03 = "RKACCE03";
        public const string RKACCE05 = "RKACCE05";
        public const string RKACCE06 = "RKACCE06";
        public const string RKACCE07 = "RKACCE07";
        public const string RKACCEML = "RKACCEML";
        public const string RKACCF02 = "RKACCF02";
        public const string RKACCM00 = "RKACCM00";
        public const string RKACCM01 = "RKACCM01";
        public const string RKACCM11 = "RKACCM11";
        public const string RKACCM18 = "RKACCM18";
        public const string RKACCM21 = "RKACCM21";
        public const string RKACCM22 = "RKACCM22";
        public const string RKACCM24 = "RKACCM24";
        public const string RKACCM25 = "RKACCM25";
        public const string RKACCM41 = "RKACCM41";
        public const string RKACCM42 = "RKACCM42";
        public const string RKACCM45 = "RKACCM45";
        public const string RKACCM46 = "RKACCM46";
        public const string RKACCM48 = "RKACCM48";
        public const string RKACCM52 = "RKACCM52";
        public const string RKACCM73 = "RKACCM73";
        public const string RKACCM81 = "RKACCM81";
        public const string RKACCM98 = "RKACCM98";
        public const string RKACCMXX = "RKACCMXX";
        public const string RKACCN03 = "RKACCN03";
        public const string RKACCN04 = "RKACCN04";
        public const string RKACCS53 = "RKACCS53";
        public const string RKACCS62 = "RKACCS62";
        public const string RKACCS63 = "RKACCS63";
        public const string RKACCS64 = "RKACCS64";
        public const string RKACCSMS = "RKACCSMS";
        public const string RKACCT01 = "RKACCT01";
        public const string RKACCT02 = "RKACCT02";
        public const string RKACCT03 = "RKACCT03";
        public const string RKACCT04 = "RKACCT04";
        public const string RKACCT05 = "RKACCT05";
        public const string RKACCT06 = "RKACCT06";
        public const string RKACCT08 = "RKACCT08";
        public const string RKACCT09 = "RKACCT09";
        public const string RKACCT11 = "RKACCT11";
        public const string RKACCT12 = "RKACCT12";
        public const string RKACCT41 = "RKACCT41";
        public const string RKACCT43 = "RKACCT43";
        public const string RKACCT45 = "RKACCT45";
        public const string RKACCT51 = "RKACCT51";
        public const string RKACCT52 = "RKACCT52";
        public const string RKACCT55 = "RKACCT55";
        public const string RKACCT57 = "RKACCT57";
        public const string RKACCT58 = "RKACCT58";
        public const string RKACCT95 = "RKACCT95";
        public const string RKACCTDS = "RKACCTDS";
    }

    public static class F
    {
        public const string CH_01 = "CH_01";
        public const string CH_02 = "CH_02";
        public const string CH_03 = "CH_03";
        public const string CH_04 = "CH_04";
        public const string CH_05 = "CH_05";
        public const string CH_06 = "CH_06";
        public const string CH_07 = "CH_07";
        public const string CH_08 = "CH_08";
        public const string CH_09 = "CH_09";
        public const string CH_10 = "CH_10";
        public const string FIELD01 = "FIELD01";
        public const string FIELD03 = "FIELD03";
        public const string FIELD04 = "FIELD04";
        public const string FIELD05 = "FIELD05";
        public const string FIELD06 = "FIELD06";
        public const string FIELD09 = "FIELD09";
    }

    public static class DMS
    {
        public const string MDIF00 = "MDIF00";
        public const string MDIF01 = "MDIF01";
        public const string T51F01 = "T51F01";
        public const string T51F09 = "T51F09";
        public const string TDSF00 = "TDSF00";
        public const string TDSF09 = "TDSF09";
        public const string TDSF16 = "TDSF16";
        public const string TDSF19 = "TDSF19";
        public const string TDSF21 = "TDSF21";
    }

    public static class TableList
    {
        public const string RKACCM45 = "RKACCM45";
    }

    /// <summary>
    /// Upper-case table names (file names without extension) as the import compares them.
    /// </summary>
    public static class CONSTANT
    {
        public const string UpperRKACCM00DBFName = "RKACCM00";
        public const string UpperRKACCM01DBFName = "RKACCM01";
        public const string UpperRKACCM41DBFName = "RKACCM41";
        public const string UpperRKACCM45DBFName = "RKACCM45";
        public const string UpperRKACCT02DBFName = "RKACCT02";
        public const string UpperRKACCT06DBFName = "RKACCT06";
        public const string UpperRKACCT41DBFName = "RKACCT41";
        public const string UpperRKCMPIMGDBFName = "RKCMPIMG";
        public const string UpperSYNCEXPINFODBFName = "SYNCEXPINFO";
    }

    public enum RK_FileNames { RKACCGID, RKACCM04, RKACCM25, RKACCM64, RKACCM86, RKACCMXX, RKACCP01, RKACCT43, RKACCT95, RKCMPWM }

    public static class RK_Tables
    {
        public enum RKACCGID { FIELD01, FIELD02, FIELD03 }
        public enum RKACCM04 { FIELD01 }
        public enum RKACCM25 { FIELD01, FIELD02, FIELD31 }
        public enum RKACCM64 { M64F01 }
        public enum RKACCM86 { M86F01 }
        public enum RKACCP01 { FIELD01 }
        public enum RKACCT41 { FIELD81 }
        public enum RKACCT43 { FIELD01, FIELD07 }
        public enum RKACCT95 { FIELD01 }
        public enum RKACCTDS { TDSF19, TDSF21 }
        public enum RKCMPWM { WMF01 }
    }

    public class Parameters
    {
        public SyncType SyncType { get; set; }
        public Action Action { get; set; }
        public Action ZoomingAction { get; set; }
        public string DBFName { get; set; }
        public string CodeFieldName { get; set; }
        public string EntryType { get; set; }
        public string SubVoucherType { get; set; }
        public string Code_of_Exported_Entity { get; set; }
        public string Actual_Code_of_Imported_Entity { get; set; }
        public string Guid_of_Exported_Entity { get; set; }
        public string Guid_of_ChildVoucher { get; set; }
        public string ImportLocation { get; set; }
        public string ExportLocation { get; set; }
        public string ExtraInformation { get; set; }
        public string ExtraPacketInfo { get; set; }
        public decimal B2B_FIELD11_NEW_REFERENCE { get; set; }
        public List<string> listOfExportedDBFName { get; set; } = new List<string>();
    }

    public class DBFInformation
    {
        public string Name { get; set; }
        public string CodeFieldName { get; set; }
        public DataTable Data { get; set; }
    }

    public class DbfColumn
    {
        public string ColumnName { get; set; }
        public DBFDataType DataType { get; set; }
        public int Length { get; set; }
    }

    public class RKSYS14
    {
        public string FIELD01 { get; set; }
        public string FIELD02 { get; set; }
        public string FIELD05 { get; set; }
        public string FIELD07 { get; set; }
        public string FIELD08 { get; set; }
    }

    public class SOLMEZA03
    {
        public string SY3F01 { get; set; }
        public string SY3F02 { get; set; }
        public string SY3F03 { get; set; }
        public string SY3F04 { get; set; }
        public string SY3F05 { get; set; }
        public string SY3F06 { get; set; }
        public string SY3F07 { get; set; }
        public string SY3F08 { get; set; }
    }

    public class B2BExtraInformation
    {
        public string code { get; set; }
        public string entryNo { get; set; }
        public string referenceCode { get; set; }
        public string referenceType { get; set; }
        public string guid_Code { get; set; }
        public string guid_referenceCode { get; set; }
    }

    public interface IDeleteEntry
    {
        bool CanDelete();
        bool Delete(bool checkValidation = true);
    }

    public class DesktopSynchronizationException : Exception
    {
        public bool IsLogged { get; }
        public bool IsSilent { get; }

        public DesktopSynchronizationException(string message) : base(message) { }

        public DesktopSynchronizationException(string message, bool isLogged, bool isSilent) : base(message)
        {
            IsLogged = isLogged;
            IsSilent = isSilent;
        }
    }

    public enum CompanyLanguage { English }
}
