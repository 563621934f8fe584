/*
 * Defines a fixed set of string keys for e-way bill fields: document header, sender and receiver
 * details, tax amounts and rates, transport and vehicle details, line-item fields, record counts,
 * error fields and result fields such as bill number, validity and status. It holds no state and
 * no logic.
 */
namespace MelriZo
{
    /// <summary>
    /// Every member is a const, so its value is copied into any code compiled against it, and
    /// changing a value takes effect there only after that code is rebuilt.
    /// </summary>
    public class Syderio_EwayBillColumn
    {
        /// <summary>
        /// Most keys have the same text as their identifier, but not all. supplyType through
        /// documentDate are lower camel case while their values start with a capital letter, so
        /// don't infer a value from its identifier's case.
        /// </summary>
        public const string supplyType = "SupplyType";
        public const string subSupplyType = "SubSupplyType";
        public const string documentType = "DocumentType";
        public const string documentNo = "DocumentNo";
        public const string documentDate = "DocumentDate";
        public const string FromGSTIN = "FromGSTIN";
        public const string FromTraderName = "FromTraderName";
        public const string FromAddress1 = "FromAddress1";
        public const string FromAddress2 = "FromAddress2";
        public const string FromPlace = "FromPlace";
        public const string FromPinCode = "FromPinCode";
        public const string FromStateCode = "FromStateCode";
        public const string ActFromStateCode = "ActFromStateCode";
        public const string ToGSTIN = "ToGSTIN";
        public const string ToTraderName = "ToTraderName";
        public const string ToAddress1 = "ToAddress1";
        public const string ToAddress2 = "ToAddress2";
        public const string ToPlace = "ToPlace";
        public const string ToPinCode = "ToPinCode";
        public const string ToStateCode = "ToStateCode";
        public const string ActToStateCode = "ActToStateCode";
        public const string TotalValue = "TotalValue";

        /// <summary>
        /// The _Amount keys here are separate from the matching _Rate keys further down, such as
        /// CGST_Amount versus CGST_Rate.
        /// </summary>
        public const string CGST_Amount = "CGST_Amount";

        public const string SGST_Amount = "SGST_Amount";

        public const string IGST_Amount = "IGST_Amount";

        public const string Cess_Amount = "Cess_Amount";
        public const string TransporterId = "TransporterId";
        public const string TransporterName = "TransporterName";
        public const string TransporterDocumentNo = "TransporterDocumentNo";
        public const string TransporterMode = "TransporterMode";

        public const string TransporterDistance = "TransporterDistance";
        public const string TransporterDocumentDate = "TransporterDocumentDate";
        public const string VehicleNo = "VehicleNo";
        public const string ProductName = "ProductName";
        public const string ProductDescription = "ProductDescription";

        public const string HsnCode = "HsnCode";

        public const string Quantity = "Quantity";

        public const string QtyUnit = "QtyUnit";
        public const string CGST_Rate = "CGST_Rate";

        public const string SGST_Rate = "SGST_Rate";

        public const string IGST_Rate = "IGST_Rate";

        public const string Cess_Rate = "Cess_Rate";
        public const string Taxable_Amount = "Taxable_Amount";
        /// <summary>
        /// Errormessage and Errorcode write their second word in lower case, unlike
        /// ErrorDescription below, and any copy of these values must keep that spelling.
        /// </summary>
        public const string Errormessage="Errormessage";
        public const string Errorcode="Errorcode";
        public const string TotalRecordsCount="TotalRecordsCount";
        /// <summary>
        /// ProcessedRecordscount ends in a lowercase "count", unlike TotalRecordsCount and
        /// ErrorRecordsCount.
        /// </summary>
        public const string ProcessedRecordscount="ProcessedRecordscount";
        public const string ErrorRecordsCount="ErrorRecordsCount";
        /// <summary>
        /// These three identifiers start in lower case, but their values start in upper case, for
        /// example ewayBillNo maps to "EwayBillNo".
        /// </summary>
        public const string ewayBillNo = "EwayBillNo";
        public const string ewayBillDate = "EwayBillDate";
        public const string validUpto = "ValidUpto";
        public const string ErrorDescription="ErrorDescription";
        public const string Success = "Success";

        /// <summary>
        /// Unlike the group above, cancelDate and vehUpdDate keep a lowercase first letter in their
        /// values too.
        /// </summary>
        public const string cancelDate = "cancelDate";
        public const string vehUpdDate = "vehUpdDate";

        public const string Data = "Data";
    }
}
