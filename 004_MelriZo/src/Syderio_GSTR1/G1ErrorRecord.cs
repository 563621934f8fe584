namespace MelriZo.Syderio_GSTR1
{
    /// <summary>
    /// One GSTR-1 record the upload service rejected, with its error code and message; amounts are
    /// nullable so that missing JSON values deserialize as null. The fields it shares with a GSTR-2
    /// record are G2ErrorRecord's.
    /// </summary>
    public class G1ErrorRecord : Syderio_GSTR2.G2ErrorRecord
    {
        public string gt { get; set; }
        public string cur_gt { get; set; }
        public string etin { get; set; }
        public string typ { get; set; }
        public string sbnum { get; set; }
        public string sbdt { get; set; }
        public string sbpcode { get; set; }
        public string doc_num { get; set; }
        public string from { get; set; }
        public string to { get; set; }
        public double? ad_amt { get; set; }
        public int? num { get; set; }
        public int? totnum { get; set; }
        public int? cancel { get; set; }
        public int? net_issue { get; set; }
    }
}
