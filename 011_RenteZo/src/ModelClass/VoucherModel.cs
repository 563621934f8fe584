/*
 * Holds one voucher log entry. The DisplayName attributes give caption text for the properties.
 */
using System.ComponentModel;

namespace RenteZo.ModelClass
{
    public class VoucherModel
    {
        [DisplayName("Miracle User")]
        public string userName { get; set; }

        [DisplayName("System User")]
        public string systemName { get; set; }

        [DisplayName("Log Datetime")]
        public string logDateTime { get; set; }

        [DisplayName("Voucher Code")]
        public string voucherId { get; set; }

        [DisplayName("Operation")]
        public string action { get; set; }

        [DisplayName("Description")]
        public string vouDescription { get; set; }

        /// <summary>
        /// Source value without a caption. The Excel export shows it through
        /// GlobalClass.GetVoucherSourceDescription.
        /// </summary>
        public string vouSource { get; set; }

        [DisplayName("Voucher Details")]
        public VoucherDetails voucherdet {get; set;}

        //for copy object
        public object Clone()
        {
            // MemberwiseClone makes a shallow copy, so the copy shares the same voucherdet object.
            return this.MemberwiseClone();
        }
    }
}
