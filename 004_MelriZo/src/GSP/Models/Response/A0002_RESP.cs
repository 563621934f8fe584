/*
 * Response holding a vehicle update date and a valid-until value.
 */
namespace MelriZo.GSP.Models.Response
{
    public class A0002_RESP
    {
        public string vehUpdDate { get; set; }
        public string validUpto { get; set; }
    }
}
