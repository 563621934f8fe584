/*
 * Reply wrapper whose result carries an ewayBillNo and an ewbRejectedDate, both kept as strings.
 */
namespace MelriZo.GSP.Adaequare.Response
{
    class A0005 : CommonResponse
    {
        public A0005_RESP result { get; set; }
    }
    public class A0005_RESP
    {
        public string ewayBillNo { get; set; }
        public string ewbRejectedDate { get; set; }
    }
}
