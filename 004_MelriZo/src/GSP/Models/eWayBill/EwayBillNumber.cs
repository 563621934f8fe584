/*
 * Carries a single e-way bill number, held as a long.
 */
namespace MelriZo.GSP.Models.EwayBill
{
    public class EwayBillNumber
    {
        public long ewbNo { get; set; }
    }
}
