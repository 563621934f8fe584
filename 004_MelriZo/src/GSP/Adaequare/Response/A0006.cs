/*
 * Reply wrapper whose result is an A0002_RESP holding vehUpdDate and validUpto, both kept as
 * strings.
 */
namespace MelriZo.GSP.Adaequare.Response
{
    class A0006 : CommonResponse
    {
        public A0002_RESP result { get; set; }
    }
    public class A0002_RESP
    {
        public string vehUpdDate { get; set; }
        public string validUpto { get; set; }
    }
}
