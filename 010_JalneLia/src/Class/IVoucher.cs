using JalneLia.Import;


namespace JalneLia.Class
{
    /// <summary>
    /// Steps one voucher goes through. PreSave validates the file and properties, and VouValid
    /// generates the number.
    /// </summary>
    interface IVouBase
    {
        /// <summary>
        /// Validations of Voucher
        /// Verify File
        /// Verify Properties
        /// </summary>
        void PreSave();

        /// <summary>
        /// Generate Voucher Number.
        /// </summary>
        void VouValid();

        /// <summary>
        /// Attempt of Saving Voucher Data
        /// </summary>
        void Save();

        /// <summary>
        /// Attempt of Deleting Voucher Data
        /// </summary>
        void Delete();
    }
    /// <summary>
    /// Saves the combined output held in a VoucherData.
    /// </summary>
    interface IVouHandler
    {
        /// <summary>
        /// All Combine output saving.
        /// </summary>
        void Save(VoucherData _vouData);
    }
}
