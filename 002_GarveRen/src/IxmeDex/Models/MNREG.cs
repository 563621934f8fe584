/*
 * Registration fields. NodeHandler.NodeRegistration sends all six as request parameters under
 * these same names.
 */
namespace IxmeDex.Models
{
    public class MNREG
    {
        public string CustID { get; set; }
        public string UNAME { get; set; }
        public string EMAIL { get; set; }
        public string MOB { get; set; }
        public string PASS { get; set; }
        public string IPAddress { get; set; }
    }
}
