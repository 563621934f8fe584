using System;
namespace AxMRDLLST91
{
    #region MRLOCK29

    public class MRLOCK29
    {
        public int K29F02 { get; set; }
        public string K29F03 { get; set; }
        public DateTime K29F04 { get; set; }
        public DateTime K29F05 { get; set; }
        public string IS_EXPIRED { get; set; }
    }

    #endregion MRLOCK29

    #region MRLOCK28

    public class MRLOCK28
    {
        public int K28F02 { get; set; }
        public string K28F03 { get; set; }
        public DateTime K28F04 { get; set; }
        public DateTime K28F05 { get; set; }
        public string IS_EXPIRED { get; set; }
    }

    #endregion MRLOCK28

    #region MRLOCK48

    public class MRLOCK48
    {
        public int K48F02 { get; set; }
        public string K48F03 { get; set; }
        public string K48F06 { get; set; }
    }
    #endregion MRLOCK48
}
