/*
 * Reply wrapper adding a typed A0005_RESP result to the common status fields.
 */
namespace MelriZo.GSP.Models.Response
{
    class A0005 : CommonResponse
    {
        public A0005_RESP result { get; set; }
    }
}
