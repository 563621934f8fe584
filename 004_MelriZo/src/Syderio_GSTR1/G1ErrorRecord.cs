namespace MelriZo.Syderio_GSTR1
{
    /// <summary>
    /// One GSTR-1 record the upload service rejected, with its error code and message; amounts are
    /// nullable so that missing JSON values deserialize as null.
    /// </summary>
    public class G1ErrorRecord
    {
        public string gstin { get; set; }
        public string fp { get; set; }
        public string gt { get; set; }
        public string cur_gt { get; set; }
        public string ctin { get; set; }
        public string inum { get; set; }
        public string idt { get; set; }
        public string pos { get; set; }
        public string rchrg { get; set; }
        public string etin { get; set; }
        public string inv_typ { get; set; }
        public string ntty { get; set; }
        public string nt_num { get; set; }
        public string nt_dt { get; set; }
        public string rsn { get; set; }
        public string p_gst { get; set; }
        public string sply_ty { get; set; }
        public string typ { get; set; }
        public string sbnum { get; set; }
        public string sbdt { get; set; }
        public string sbpcode { get; set; }
        public string doc_num { get; set; }
        public string from { get; set; }
        public string to { get; set; }
        public string errorcode { get; set; }
        public string errormessage { get; set; }
        public double? val { get; set; }
        public double? rt { get; set; }
        public double? txval { get; set; }
        public double? iamt { get; set; }
        public double? camt { get; set; }
        public double? samt { get; set; }
        public double? csamt { get; set; }
        public double? ad_amt { get; set; }
        public int? num { get; set; }
        public int? totnum { get; set; }
        public int? cancel { get; set; }
        public int? net_issue { get; set; }
    }
}
