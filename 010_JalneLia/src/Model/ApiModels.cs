namespace JalneLia.Model
{
    /// <summary>Body of ANDRSYNC/Login/UserLoginV2.</summary>
    public class LoginModel
    {
        public string SyncId { get; set; }
        public string NodeId { get; set; }
        public string YearNo { get; set; }
    }

    /// <summary>Body of ANDRSYNC/RequestData/FetchRequest.</summary>
    public class RequestModel
    {
        public string SyncID { get; set; }
        public string YearNo { get; set; }
    }

    /// <summary>Body of ANDRSYNC/RequestData/VerifyFetchRequest.</summary>
    public class VerifyRequestModel
    {
        public string RequestID { get; set; }
    }

    /// <summary>Body of the request file status check.</summary>
    public class CheckFileStatusModel
    {
        public string FIELD01 { get; set; }
        public string FIELD02 { get; set; }
        public string FIELD03 { get; set; }
    }

    /// <summary>One chunk of a rendered report file sent to ANDRSYNC/RequestData/Uploading.</summary>
    public class DataRequestUpload
    {
        public int FIELD01 { get; set; }
        public string FIELD02 { get; set; }
        public string FIELD03 { get; set; }
        public string Base64 { get; set; }
        public string TMPSHA { get; set; }
    }

    /// <summary>Body of ANDRSYNC/RequestData/VerifyUploadingFile.</summary>
    public class VerifyRequestFile
    {
        public int Field01 { get; set; }
        public string FIELD02 { get; set; }
        public string FIELD03 { get; set; }
        public string FileSHA { get; set; }
        public string Status { get; set; }
        public string Date { get; set; }
    }

    /// <summary>Body of ANDRSYNC/Upload/SQLiteFileCheck.</summary>
    public class SQLiteFileCheck
    {
        public string AppName { get; set; }
        public string SyncID { get; set; }
        public string YearNo { get; set; }
        public bool NeedsFullRequest { get; set; }
        public PROP_Uploading UploadModel { get; set; }
    }

    /// <summary>Reply of the request-data calls, converted to the type the caller asks for.</summary>
    public class PROP_APIResponse
    {
        public object Items { get; set; }
    }

    /// <summary>Name of the cash party a cash voucher was made for.</summary>
    public class CashPartyDetail
    {
        public string Accountname { get; set; }
    }
}
