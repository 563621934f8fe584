/*
 * Carries the inputs for one voucher log or compare request, filled in by the MR entry points.
 */
using System;

namespace RenteZo.ModelClass
{
    public class Parameters
    {
        public string VoucherCode { get; set; }

        public string Action { get; set; }

        public string UserName { get; set; }

        public string SourceOfVoucher { get; set; }

        public string CompanyPath { get; set; }

        /// <summary>
        /// Company path joined with "YR" plus the year number.
        /// </summary>
        public string YearPath { get; set; }

        public bool IsMultiCurrency { get; set; }

        public string VoucherDescription { get; set; }

        public string ExpenseVoucherType { get; set; }

        public bool IsJobWork { get; set; }

        public bool IsGold { get; set; }

        public bool IsShare { get; set; }

        public bool IsEmbroidery { get; set; }

        /// <summary>
        /// Set when the setup flags contain G or H. Only the add path fills it.
        /// </summary>
        public bool IsNonEnglishCompny { get; set; }

        /// <summary>
        /// Set only by the compare path.
        /// </summary>
        public int LogCompareVersion { get; set; }

        public string EntryType { get; set; }

        public string ExportPath { get; set; }

        public string SubVoucherType { get; set; }

    }
}
