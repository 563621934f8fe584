namespace MelriZo.Syderio_GSTR1
{
    /// <summary>
    /// A set of parameters which will be passed by the RDLL to SYDERIO2_G1 upon initialization
    /// </summary>
    class SYDERIO_Params_G1
    {
        /// <summary>
        /// GSTIN of the Taxpayer for which GSTR-1 is to be prepared
        /// </summary>
        public string Gstin { get; set; }

        /// <summary>
        /// Financial Period for which the GSTR-1 is to be prepared. Format YYYY-YY, e.g. 2019-20.
        /// </summary>
        public string FinancialPeriod { get; set; }

        /// <summary>
        /// Aggregate Turn-Over of the Org. in the Pervious year. 
        /// </summary>
        public string GrossTurnover { get; set; }


        /// <summary>
        /// Current Period Aggregate Turn- Over of the org.
        /// </summary>
        public string Current_GrossTurnover { get; set; }

        /// <summary>
        /// Absolute path of the underlying company database
        /// </summary>
        public string DatabasePath { get; set; }

        /// <summary>
        /// Gstr 1 / IFF or GSTR 3B
        /// </summary>
        public string ExportSectionName { get; set; }
        /// <summary>
        /// Subscription Key provided by the software vendor.
        /// </summary>
        public string SubscriptionKey { get; set; }
        /// <summary>
        /// Reference Number to track the return Generation activity.
        /// </summary>
        public string ReferenceNo { get; set; }
    }
}
