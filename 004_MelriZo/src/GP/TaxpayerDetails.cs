using System.Collections.Generic;

namespace MelriZo.GP
{
    /// <summary>
    /// A taxpayer as the portal describes it: the registration part and the places of business.
    /// </summary>
    public class TPDETLS
    {
        public TP_REG_DETLS reg { get; set; }
        public TP_ADDR_DETLS address { get; set; }
    }

    /// <summary>
    /// Registration details: GSTIN, status, legal and trade name, registration and cancellation
    /// dates (dd/MM/yyyy), taxpayer type, jurisdictions, business activities and constitution.
    /// </summary>
    public class TP_REG_DETLS
    {
        public string gstin { get; set; }
        public string sts { get; set; }
        public string lgnm { get; set; }
        public string tradeNam { get; set; }
        public string rgdt { get; set; }
        public string cxdt { get; set; }
        public string dty { get; set; }
        public string stj { get; set; }
        public string ctj { get; set; }
        public List<string> nba { get; set; }
        public string ctb { get; set; }
    }

    /// <summary>
    /// Principal place of business and the additional places.
    /// </summary>
    public class TP_ADDR_DETLS
    {
        public TP_PRINCIPAL_ADDR_DETLS pradr { get; set; }
        public List<TP_PRIMARY_ADDR_DETLS> adadr { get; set; }
    }

    public class TP_PRINCIPAL_ADDR_DETLS
    {
        public string adr { get; set; }
    }

    public class TP_PRIMARY_ADDR_DETLS
    {
        public string addr { get; set; }
    }

    /// <summary>
    /// Return filing status, one list per financial year.
    /// </summary>
    public class TP_RET_STATUS
    {
        public List<List<RET_STATUS>> filingStatus { get; set; }
    }

    /// <summary>
    /// One filed return: financial year, tax period (month name), return type, status and date of
    /// filing (dd/MM/yyyy).
    /// </summary>
    public class RET_STATUS
    {
        public string fy { get; set; }
        public string taxp { get; set; }
        public string rtntype { get; set; }
        public string status { get; set; }
        public string dof { get; set; }
    }
}
