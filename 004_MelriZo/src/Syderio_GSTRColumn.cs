/*
 * Declares string constants only, grouped by return section in their comments. The three
 * record-count keys equal the column names that GlobalClass.TotalErrorRecords_gstr1 and
 * TotalErrorRecords_gstr2 fill and match the property names of G1Detail and G2Detail, including
 * the lowercase c in ProcessedRecordscount.
 */
namespace MelriZo
{
    /// <summary>
    /// Column names for the other provider's tables; several values match Prisavo_GSTRColumns so the
    /// same table can serve both.
    /// </summary>
    public class Syderio_GSTRColumn
    {
        //B2B
        public const string GSTIN = "GSTIN";
        public const string Return_Period = "Return_Period";
        public const string GrossTurnover = "GrossTurnover";
        public const string Current_GrossTurnover = "Current_GrossTurnover";
        public const string Place_Of_Supply = "Place_Of_Supply";
        /// <summary>
        /// Equals Prisavo_GSTRColumns.IGST_Rate, so both constants name the same key.
        /// </summary>
        public const string Rate = "Rate";
        public const string Advance_Amount = "Advance_Amount";
        public const string IGST_Amount = "IGST_Amount";
        public const string CGST_Amount = "CGST_Amount";
        public const string SGST_Amount = "SGST_Amount";
        public const string Cess_Amount = "Cess_Amount";

        //B2B
        public const string GSTIN_Of_Receipient = "GSTIN_Of_Receipient";
        public const string Invoice_Number = "Invoice_Number";
        public const string Invoice_Date = "Invoice_Date";
        public const string Invoice_Value = "Invoice_Value";
        public const string Reverse_Charge = "Reverse_Charge";
        /// <summary>
        /// Value is "ECommerceGSTN", as in Prisavo_GSTRColumns.
        /// </summary>
        public const string ECommerceTin = "ECommerceGSTN";
        public const string Invoice_Type = "Invoice_Type";
        public const string Taxable_Value = "Taxable_Value";
        public const string Document_Number = "Document_Number";
        public const string Number = "Number";
        public const string Total_Number = "Total_Number";
        /// <summary>
        /// Cancel is a separate key from Prisavo's Cancelled and cancelled.
        /// </summary>
        public const string Cancel = "Cancel";
        public const string Net_Issue = "Net_Issue";
        /// <summary>
        /// Errormessage, Errorcode and ErrorDescription are three separate keys.
        /// </summary>
        public const string Errormessage = "Errormessage";
        public const string Errorcode = "Errorcode";
        public const string Document_Type = "Document_Type";

        //B2BCDN //B2BCDNR
        public const string Note_Refund_Voucher_Number = "Note_Refund_Voucher_Number";
        public const string Note_Refund_Voucher_Date = "Note_Refund_Voucher_Date";
        public const string Reason_For_Note = "Reason_For_Note";
        /// <summary>
        /// Pre_GST is a separate key from Prisavo's PreGST.
        /// </summary>
        public const string Pre_GST = "Pre_GST";
        //B2BEXP //EXP
        public const string Shipping_Port_Number = "Shipping_Port_Number";
        public const string Shipping_Bill_Number = "Shipping_Bill_Number";
        public const string Shipping_Bill_Date = "Shipping_Bill_Date";
        //B2BHSN  //Hsn
        public const string Supply_Type = "Supply_Type";
        public const string B2cs_Type = "B2cs_Type";
        //B2BDoc
        public const string Sr_no_From = "Sr_no_From";
        public const string Sr_no_To = "Sr_no_To";
        /// <summary>
        /// These three must stay equal to the column names that TotalErrorRecords_gstr1 and
        /// TotalErrorRecords_gstr2 write, or the row indexer throws.
        /// </summary>
        public const string TotalRecordsCount = "TotalRecordsCount";
        public const string ProcessedRecordscount = "ProcessedRecordscount";
        public const string ErrorRecordsCount = "ErrorRecordsCount";

        //TransformData itc
        public const string Section = "Section";
        public const string Eligibility = "Eligibility";
        public const string Total_IGST_ITC = "Total_IGST_ITC";
        public const string Total_CGST_ITC = "Total_CGST_ITC";
        public const string Total_SGST_ITC = "Total_SGST_ITC";
        public const string Total_Cess_ITC = "Total_Cess_ITC";
        public const string Bill_Of_Entry_Value = "Bill_Of_Entry_Value";
        public const string Bill_Of_Entry_Number = "Bill_Of_Entry_Number";
        public const string Bill_Of_Entry_Date = "Bill_Of_Entry_Date";

        //TransformData nil
        public const string Refund_Voucher_Note_Type = "Refund_Voucher_Note_Type";
        public const string Refund_Voucher_Note_Number = "Refund_Voucher_Note_Number";
        public const string Refund_Voucher_Note_Date = "Refund_Voucher_Note_Date";
        public const string Is_Sez = "Is_Sez";
        /// <summary>
        /// Sez_GSTIN is a separate key from Prisavo's Sez_GSTN.
        /// </summary>
        public const string Sez_GSTIN = "Sez_GSTIN";

        /// <summary>
        /// Port_Code equals the Prisavo_GSTRColumns constant of the same name.
        /// </summary>
        public const string Port_Code = "Port_Code";
        public const string ErrorDescription = "ErrorDescription";
    }
}
