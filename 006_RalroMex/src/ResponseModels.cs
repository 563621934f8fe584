using Newtonsoft.Json;
using System.Collections.Generic;

namespace RalroMex
{
    public class Response_BalanceInquiry
    {
        public string DATE { get; set; }
        public string EFFECTIVEBAL { get; set; }
        public string CURRENCY { get; set; }
    }

    public class Response_TransactionInquiry
    {
        public string UNIQUEID { get; set; }
        public string REQUESTID { get; set; }
        public string UTRNUMBER { get; set; }
        public string STATUS { get; set; }
    }

    public class Response_BankStatement
    {
        public string RESPONSE { get; set; }
        public string MESSAGE { get; set; }
        public string CORP_ID { get; set; }
        public string USER_ID { get; set; }
        public string AGGR_ID { get; set; }
        public string URN { get; set; }
        public string ACCOUNTNO { get; set; }

        [JsonConverter(typeof(JsonStatementRecordConverter))]
        public List<StatementRecord> Record { get; set; }
    }

    public class Response_Transaction
    {
        public string UNIQUEID { get; set; }
        public string REQID { get; set; }
        public string STATUS { get; set; }
        public string UTRNUMBER { get; set; }
    }

    public class Response_LinkedAccount
    {
        public string ACCOUNTLINKED { get; set; }
        public string ACCOUNTSTATUS { get; set; }
        public string ACCOUNTTYPE { get; set; }
    }

    public class StatementRecord
    {
        public string CHEQUENO { get; set; }
        public string TXNDATE { get; set; }
        public string REMARKS { get; set; }
        public string AMOUNT { get; set; }
        public string BALANCE { get; set; }
        public string VALUEDATE { get; set; }
        public string TYPE { get; set; }
        public string TRANSACTIONID { get; set; }
    }
}
