/*
 * Carry strings for an additional-document entry (Url, Docs, Info) and for an invoice period's
 * start and end.
 */
namespace BelneBex.eInvoice
{
    public class AddlDocdtls
    {
        public string Url { get; set; }
        public string Docs { get; set; }
        public string Info { get; set; }
    }

    public class DocPerdttls
    {
        public string InvStDt { get; set; }
        public string InvEndDt { get; set; }
    }
}
