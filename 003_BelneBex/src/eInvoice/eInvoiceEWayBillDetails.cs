/*
 * Transport fields for an e-way bill. EwbdtlsIRN adds export-shipping and dispatch details to the
 * transporter, mode, distance, document and vehicle fields of Ewbdtls.
 */
using System.ComponentModel;

namespace BelneBex.eInvoice
{
    public class Ewbdtls
    {
        /// <summary>
        /// Under Newtonsoft's DefaultValueHandling.Ignore, an empty string here is left out of the
        /// JSON just like a null.
        /// </summary>
        [DefaultValue("")]
        public string TransId { get; set; }
        public string TransName { get; set; }
        public string TransMode { get; set; }
        public long Distance { get; set; }
        [DefaultValue("")]
        public string TransDocNo { get; set; }
        public string TransDocDt { get; set; }
        [DefaultValue("")]
        public string VehNo { get; set; }
        public string VehType { get; set; }
    }

    public class EwbdtlsIRN : Ewbdtls
    {
        public ExpShipDetails ExpShipDtls { get; set; }
        public DispDetails DispDtls { get; set; }

    }
}
