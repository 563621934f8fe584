/*
 * Reply wrapper adding a typed A0004_RESP result to the common status fields.
 */
using MelriZo.GSP.Models.Response;

namespace MelriZo.GSP.Adaequare.Response
{
    class A0004 : CommonResponse
    {
        public A0004_RESP result { get; set; }
    }
}
