using BelneBex.GSTR2;

namespace MelriZo.Syderio_GSTR2
{
    /// <summary>
    /// Holds the GSTR-2 values that are read from JSON.
    /// </summary>
    class SYDERIO_MGSTR2
    {
        //To Param : To get JSON values  
        public MGSTR2 gstValue { get; set; }
    }
}
