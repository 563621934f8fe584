/*
 * Declares string constants only, grouped by return section in their comments. Keys match by text,
 * so a constant here names the same key as any Syderio_GSTRColumn constant with equal text, while
 * near spellings such as PreGST and Pre_GST are different keys.
 */
namespace MelriZo
{
    public class Prisavo_GSTRColumns
    {
        //B2B
        public const string GSTIN_of_Recipient = "GSTIN_of_Recipient";
        /// <summary>
        /// Invoice_Number, Invoice_Date, Invoice_Value, Place_Of_Supply, Reverse_Charge,
        /// Invoice_Type and Taxable_Value equal their Syderio_GSTRColumn counterparts.
        /// </summary>
        public const string Invoice_Number     = "Invoice_Number";
        public const string Invoice_Date       = "Invoice_Date";
        public const string Invoice_Value      = "Invoice_Value";
        public const string Place_Of_Supply    = "Place_Of_Supply";
        public const string Reverse_Charge     = "Reverse_Charge";
        public const string Invoice_Type       = "Invoice_Type";
        /// <summary>
        /// The identifier ends in Tin, but the value is ECommerceGSTN, so any lookup by text needs
        /// that spelling.
        /// </summary>
        public const string ECommerceTin       = "ECommerceGSTN";
        public const string Taxable_Value      = "Taxable_Value";
        public const string Total_Taxable_Value = "Total_Taxable_Value";
        public const string Total_Invoice_Value = "Total_Invoice_Value";
        /// <summary>
        /// Cess_Amount, B2cs_Type and the IGST, CGST and SGST amounts below also match
        /// Syderio_GSTRColumn.
        /// </summary>
        public const string Cess_Amount        = "Cess_Amount";
        public const string B2cs_Type          = "B2cs_Type";
        //EXP
        public const string Export_Type = "Export_Type";
        /// <summary>
        /// Port_Code, Shipping_Bill_Number and Shipping_Bill_Date match Syderio_GSTRColumn;
        /// Shipping_Bill_Code has no counterpart there.
        /// </summary>
        public const string Port_Code = "Port_Code";
        public const string Shipping_Bill_Code   = "Shipping_Bill_Code";
        public const string Shipping_Bill_Number = "Shipping_Bill_Number";
        public const string Shipping_Bill_Date   = "Shipping_Bill_Date";
        //hsn
        public const string Inter_Intra_Flag = "Inter_Intra_Flag";
        public const string IGST_Amount      = "IGST_Amount";
        public const string CGST_Amount      = "CGST_Amount";
        public const string SGST_Amount      = "SGST_Amount";
        public const string SGST_Rate        = "SGST_Rate";
        public const string CGST_Rate        = "CGST_Rate";
        /// <summary>
        /// The value is plain "Rate", the same as Syderio_GSTRColumn.Rate, while the CGST and SGST
        /// rates keep their own names.
        /// </summary>
        public const string IGST_Rate        = "Rate";
        public const string HSN              = "HSN";
        public const string HSNDescription   = "HSNDescription";
        public const string UQC              = "UQC";
        public const string Total_Quantity   = "Total_Quantity";
        public const string Total_Value      = "Total_Value";
        
        //CDN //CDNR
        public const string Note_Refund_Voucher_No    = "Note_Refund_Voucher_No"; 
        public const string Note_Refund_Voucher_Date  = "Note_Refund_Voucher_Date"; 
        public const string Note_Refund_Voucher_Value = "Note_Refund_Voucher_Value"; 
        public const string Document_Type             = "Document_Type"; 
        /// <summary>
        /// This is the only value with spaces and it does not follow the identifier, so lookups
        /// need the spaced text.
        /// </summary>
        public const string Reason_Issue_Document     = "Reason For Issue Document";
        /// <summary>
        /// PreGST and Syderio's Pre_GST are separate keys.
        /// </summary>
        public const string PreGST                    = "PreGST"; 
        //Document issued
        public const string Nature_of_Doc  = "Nature_of_Doc";
        /// <summary>
        /// Sr_no_From, Sr_no_To and Total_Number match Syderio_GSTRColumn.
        /// </summary>
        public const string Sr_no_From     = "Sr_no_From";
        public const string Sr_no_To       = "Sr_no_To";
        public const string Total_Number   = "Total_Number";
        public const string Cancelled      = "Cancelled";
        //nil
        public const string UR_Type             = "UR_Type";
        public const string Supply_Type         = "Supply_Type";
        public const string Description         = "Description";
        public const string Compounding_Dealer_Supplies_Value = "Compounding_Dealer_Supplies_Value";
        public const string Nil_Value           = "Nil_Value";
        public const string Exempted_Value      = "Exempted_Value";
        public const string NonGST_Value        = "NonGST_Value";
        /// <summary>
        /// Is_Sez matches Syderio_GSTRColumn, but Sez_GSTN differs from its Sez_GSTIN.
        /// </summary>
        public const string Is_Sez              = "Is_Sez";
        public const string Sez_GSTN            = "Sez_GSTN";
        
        public const string Gross_Advanced_Received = "Gross_Advanced_Received";

        /// <summary>
        /// Same value as Syderio_GSTRColumn.Number; tables built from either class share this column.
        /// </summary>
        public const string Number              = "Number";
        /// <summary>
        /// Eligibility matches Syderio_GSTRColumn; the ITC amount keys below do not match its
        /// Total_*_ITC keys.
        /// </summary>
        public const string Eligibility         = "Eligibility";
        public const string ITC_IGST_Amount     = "ITC_IGST_Amount"; 
        public const string ITC_CGST_Amount     = "ITC_CGST_Amount";
        public const string ITC_SGST_Amount     = "ITC_SGST_Amount";
        public const string ITC_CESS_Amount     = "ITC_CESS_Amount";
        //hsn
        public const string Quantity = "Quantity";

        public const string BranchCode = "BranchCode";
        public const string StateCode = "StateCode";
        public const string CustomerName = "CustomerName";
        public const string AdvanceTax = "AdvanceTax";
        public const string AdvanceDocumentNo = "AdvanceDocumentNo";
        public const string AdvanceDocumentDate = "AdvanceDocumentDate";
        public const string AdvanceDocumentAmount = "AdvanceDocumentAmount";
        public const string AdvanceDocumentCess = "AdvanceDocumentCess";

        public const string UTGST_Rate           = "UTGST_Rate";

        public const string ITC_UTGST_Amount           = "ITC_UTGST_Amount";
        public const string UTGST_Amount           = "UTGST_Amount";


        public const string Document_Date = "Document_Date";

        public const string AttractReverseCharge = "AttractReverseCharge";

        public const string ProductId = "ProductId";
        public const string SupplierName = "SupplierName";
        public const string TotalTaxITC = "TotalTaxITC";
        /// <summary>
        /// The identifier starts in lowercase, but the value starts with a capital S.
        /// </summary>
        public const string supplyReverseCharge = "SupplyReverseCharge";
        public const string TypeOfNote = "TypeOfNote";
        public const string Reviseddcnoteno = "Reviseddcnoteno";
        public const string Reviseddcnotedate = "Reviseddcnotedate";
        public const string Regtype = "Regtype";
        public const string Totaldiffvalue = "Totaldiffvalue";
        public const string Reasonfornote = "Reasonfornote";
        public const string Reasonfornotetxt = "Reasonfornotetxt";
        public const string Originalinvno = "Originalinvno";
        public const string Originalinvdate = "Originalinvdate";
        public const string Diffvalue = "Diffvalue";
        public const string paymentofGST = "paymentofGST";
        public const string ReceiverName = "ReceiverName";
        public const string DocumentNo = "DocumentNo";
        public const string Amount = "Amount";
        /// <summary>
        /// Differs from Cancelled above only in letter case.
        /// </summary>
        public const string cancelled = "cancelled";
        public const string compositedealer = "compositedealer";
        public const string isexmpted = "isexmpted";
        public const string processgstin = "processgstin";
        public const string billno = "billno";
        public const string billdate = "billdate";
        public const string billvalue = "billvalue";
        public const string itcmonth = "itcmonth";
        public const string itccessmonth = "itccessmonth";

        public const string typeofimport = "typeofimport";
        public const string OriginalInvValue = "OriginalInvValue";
        /// <summary>
        /// Syderio_GSTRColumn has no key with this text; its error keys are Errormessage, Errorcode
        /// and ErrorDescription.
        /// </summary>
        public const string validationerror = "validationerror";
    }
}
