/*
 * Response model for code A0033, registered in GspHandler as GET_TPDETAILS: taxpayer fields under
 * short string names, plus a principal address, a list of further addresses and a string list.
 */
using System.Collections.Generic;

namespace MelriZo.GSP.Models.Response
{
    #region A0033
    public class A0033 : CommonResponse
    {
        public string stjCd { get; set; }
        public string lgnm { get; set; }
        public string stj { get; set; }
        public string dty { get; set; }
        public string cxdt { get; set; }
        public string gstin { get; set; }
        public string lstupdt { get; set; }
        public string rgdt { get; set; }
        public string ctb { get; set; }
        public List<AddressDetails> adadr { get; set; }
        public List<string> nba { get; set; }
        public AddressDetails pradr { get; set; }
        public string tradeNam { get; set; }
        public string sts { get; set; }
        public string ctjCd { get; set; }
        public string ctj { get; set; }
    }
    #endregion
}
