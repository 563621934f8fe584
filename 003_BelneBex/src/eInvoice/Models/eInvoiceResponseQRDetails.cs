/*
 * Holds two string values, data and iss, with no behaviour of its own.
 */
namespace BelneBex.eInvoice.Models
{
    class eInvoiceResponseQRDetails
    {
        public string data { get; set; }
        public string iss { get; set; }
    }
}
