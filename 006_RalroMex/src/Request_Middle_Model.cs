/*
 * Flat carrier for a CIB request. MR fills the account, company and transaction fields, and
 * ProcessHandler_CIB adds APICODE, APIVERSION and the CLIENT fields before serializing it to JSON
 * with null properties omitted.
 */
namespace RalroMex
{
    public class Request_Middle_Model
    {
        /// <summary>
        /// Holds the CIBAction member name, for example A006, alongside the fixed version V1.
        /// </summary>
        public string APICODE { get; set; }
        public string APIVERSION { get; set; }

        public string CUSTOMERID { get; set; }
        public string COMPANYGUID { get; set; }
        public string COMPANYNAME { get; set; }
        public string ACCOUNT_UNIQUEID { get; set; }

        public string BANK_ACCOUNTNO { get; set; }
        public string BANK_IFSCCODE { get; set; }

        public string CREDIT_ACCOUNTNO { get; set; }
        public string CREDIT_IFSCCODE { get; set; }
        public string TRANSACTION_AMOUNT { get; set; }
        public string CURRENCY { get; set; }
        public string TRANSACTION_TYPE { get; set; }
        public string PAYEENAME { get; set; }
        public string TRANSACTION_UNIQUEID { get; set; }

        public string OTP { get; set; }

        public string FROMDATE { get; set; }
        public string TODATE { get; set; }

        /// <summary>
        /// Travels in the JSON but is also used locally as the database location for A002
        /// statements.
        /// </summary>
        public string YEARPATH { get; set; }
        public string REMARKS { get; set; }
        public string CLIENTLOCALIP { get; set; }
        public string CLIENTISP { get; set; }
        public string CLIENTSYSNAME { get; set; }
        public string CLIENTUSERNAME { get; set; }
        public string CLIENTMACADD { get; set; }
    }
}
