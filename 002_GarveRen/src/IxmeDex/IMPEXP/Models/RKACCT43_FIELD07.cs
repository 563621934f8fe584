namespace IxmeDex.IMPEXP.Models
{
    /// <summary>
    /// RKACCT43.FIELD07 split into its TDS certificate and excess payment parts.
    /// </summary>
    public class RKACCT43_FIELD07
    {
        public string FIELD07 { get; set; }
        public string TDS_CERTI { get; set; }
        public string EX_PAY { get; set; }
    }
}
