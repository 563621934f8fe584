/*
 * Response holding a list of filed-return details plus the common response fields.
 */
using System.Dynamic;

namespace MelriZo.GSP.Models.Response
{
    public class A0034 : CommonResponse
    {
        public System.Collections.Generic.List<ReturnDetails> EFiledlist { get; set; }
    }
}
