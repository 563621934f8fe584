/*
 * Pairs an AddressInfo under addr with the string field ntr.
 */
namespace MelriZo.GSP.Models.Response
{
    public class AddressDetails
    {
        public AddressInfo addr { get; set; }
        public string ntr { get; set; }
    }
}
