using System.Data;
using BelneBex.Class;

namespace BelneBex.GSTR2
{
    /// <summary>The sections of a GSTR-2 JSON file (GSTR2Handler.GenerateDataFromModel).</summary>
    public class FrmGstr2 : FrmJsonView
    {
        public FrmGstr2(GSTR2Handler g2, DataSet dsjson)
            : base("GST Return Offline : - Check Json Data for GSTR2", dsjson)
        {
        }
    }
}
