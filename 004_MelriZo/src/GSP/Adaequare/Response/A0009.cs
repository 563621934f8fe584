/*
 * Reply wrapper adding a typed A0009_RESP result to the common status fields.
 */
using MelriZo.GSP.Models.Response;

namespace MelriZo.GSP.Adaequare.Response
{
    class A0009 : CommonResponse
    {
        public A0009_RESP result { get; set; }
    }
}
