namespace RalroMex
{
    /// <summary>
    /// Request body for the Action-based API. Any property left null is omitted from the
    /// serialized JSON, so each call sends only the fields its MR method sets plus the client IP.
    /// </summary>
    public class Request_Model
    {
        public string CORPID { get; set; }
        public string USERID { get; set; }
        public string URN { get; set; }
        public string ALIASID { get; set; }
        public string CUSTOMERID { get; set; }

        public string ACCOUNTNO { get; set; }
        public string UNIQUEID { get; set; }

        public string FROMDATE { get; set; }
        public string TODATE { get; set; }
        public string YEARPATH { get; set; }

        public string DEBITACC { get; set; }
        public string CREDITACC { get; set; }
        public string IFSC { get; set; }
        public string AMOUNT { get; set; }
        public string CURRENCY { get; set; }
        public string TXNTYPE { get; set; }
        public string PAYEENAME { get; set; }
        public string OTP { get; set; }
        public string REMARKS { get; set; }
        public string TOKEN { get; set; }

        public string CLIENTLOCALIP { get; set; }
    }
}
