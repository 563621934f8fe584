/*
 * Request bodies for two e-invoice calls: CanceleInvoice holds an IRN with a cancel reason and
 * remark, and GenEwbFromIrn holds an IRN with transport and vehicle data and a distance.
 */
using BelneBex.eInvoice;

namespace MelriZo.GSP.Models.eInvoice
{
    public class CanceleInvoice
    {
        public string irn { get; set; }
        public string cnlrsn { get; set; }
        public string cnlrem { get; set; }
    }

    public class GenEwbFromIrn
    {
        public string Irn { get; set; }
        public string TransId { get; set; }
        public string TransMode { get; set; }
        public string TrnDocNO { get; set; }
        public string TrnDocDt { get; set; }
        public string VehNo { get; set; }
        /// <summary>
        /// With the defaults-ignoring serializer ExecAPI uses for its saved request file, a
        /// Distance of 0 is left out of that file.
        /// </summary>
        public long Distance { get; set; }
        public string VehType { get; set; }
        public string TransName { get; set; }
        public ExpShipDetails ExpShipDtls { get; set; }
        public DispDetails DispDtls { get; set; }
    }

}
