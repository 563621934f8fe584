namespace TelneTo
{
    /// <summary>
    /// Column names used as keys. A value must match its column exactly, so change it only together
    /// with the data source.
    /// </summary>
    public class GSTRColumns
    {
        public const string c_ch_01 = "c_ch_01";// GST Registration Type
        public const string c_ch_02 = "c_ch_02";// GSTIN/This mandatory only for RD type user
        public const string c_ch_03 = "c_ch_03";// State Code This mandatory only for RD type user
        public const string Field01 = "Field01";// b2b - GSTIN/UIN of Recipient
        public const string Field03 = "Field03";// b2b,cdnr - Receiver Name
        public const string Field05 = "Field05";//b2b - Invoice Type
        public const string Field98 = "Field98";// b2b,cdnur,hsn - Rate %
        /// <summary>
        /// The value's lower-case f differs from the constant's name.
        /// </summary>
        public const string T52F01 = "T52f01";// Country Code
        public const string PrdCode = "PrdCode";//ITEM GROUP WISE ITEMS
        public const string AcctCode = "AcctCode";
        public const string IsBatchWiseON = "IsBatchWiseON";
        public const string AcctGrpCode = "AcctGrpCode";
        public const string Vno = "Vno";
        public const string ItemCode = "ItemCode";
        public const string LocCode = "LocCode";
        public const string AcctStat = "AcctStat";
        public const string StkGrpCode = "StkGrpCode";
        public const string StkCatCode = "StkCatCode";
        public const string SubVType = "SubVType"; //नोटबुक प्रकार
        public const string InvTypeCode = "InvTypeCode";
        public const string Amount = "Amount";
    }
}
