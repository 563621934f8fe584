/*
 * Reply wrapper adding a typed A0009_RESP result to the common status fields.
 */
namespace MelriZo.GSP.Models.Response
{
    class A0009 : CommonResponse
    {
        public A0009_RESP result { get; set; }
    }
}
