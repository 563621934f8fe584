/*
 * Reply wrapper adding a typed A0001_RESP result to the common status fields.
 */
using MelriZo.GSP.Models.Response;

namespace MelriZo.GSP.Adaequare.Response
{
    class A0001 : CommonResponse
    {
        public A0001_RESP result { get; set; }
    }
}
