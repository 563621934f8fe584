/*
 * Reference data for an invoice: a remark, a document period, and lists of preceding documents and
 * Contrdtls entries. PrecDocdtls holds one preceding invoice's number, date and other reference.
 */
using System.Collections.Generic;

namespace BelneBex.eInvoice
{
    public class Refdtls
    {
        public string InvRm { get; set; }
        public DocPerdttls DocPerdDtls { get; set; }

        public List<PrecDocdtls> PrecDocDtls { get; set; }
        public List<Contrdtls> ContrDtls { get; set; }
    }

    public class PrecDocdtls
    {
        public string InvNo { get; set; }
        public string InvDt { get; set; }
        public string OthRefNo { get; set; }
    }
}
