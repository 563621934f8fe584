/*
 * Reply wrapper whose typed result is an A0002_RESP, read by the A0002 handler.
 */
namespace MelriZo.GSP.Models.Response
{
    class A0006 : CommonResponse
    {
        public A0002_RESP result { get; set; }
    }
}
