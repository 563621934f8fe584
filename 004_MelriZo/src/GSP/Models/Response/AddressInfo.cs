namespace MelriZo.GSP.Models.Response
{
    /// <summary>
    /// One address of a taxpayer: building number and name, street, locality, city, district,
    /// state and pin code.
    /// </summary>
    public class AddressInfo
    {
        public string bno { get; set; }
        public string bnm { get; set; }
        public string st { get; set; }
        public string loc { get; set; }
        public string city { get; set; }
        public string dst { get; set; }
        public string stcd { get; set; }
        public string pncd { get; set; }
    }
}
