/*
 * Lookup helpers for the XML build: they translate the source data's short codes and group names
 * into the voucher types, bill types, tax classifications, GST labels and ledger group names
 * written to the XML, and they read the company name and format GUIDs. None of them keeps state,
 * so calls may come in any order. Unknown codes give an empty string in every method except
 * GetAcctGrpName, which passes an unlisted name through unchanged.
 */
using System;
using TelneTo.Class;

namespace TelneTo.Tally_XML
{
    public class Common
    {
        /// <summary>
        /// Reads the CompanyName column of the first row, converted and trimmed by ConvertToString;
        /// an empty table gives "", and a null table or a missing column throws inside the try,
        /// which also gives "".
        /// </summary>
        public string GetComapnyName(System.Data.DataTable dtcomp)
        {
            string cmpName = "";
            try
            {
                if (dtcomp.Rows.Count > 0)
                {
                    cmpName = dtcomp.Rows[0]["CompanyName"].ConvertToString();
                }
                return cmpName;
            }
            catch (Exception)
            {                
                return cmpName;
            }
        }

        /// <summary>
        /// Inserts hyphens into a 32-character string at offsets 8, 12, 16 and 20, e.g.
        /// "0123456789abcdef0123456789abcdef" becomes "01234567-89ab-cdef-0123-456789abcdef". Null
        /// or empty input returns ""; a string shorter than 32 characters makes Substring throw and
        /// also returns "", while characters past the 32nd are dropped.
        /// </summary>
        public string GetFormatedGUID(string GUID)
        {
            string formattedGUID = "";
            try
            {
                if (!string.IsNullOrEmpty(GUID))
                {
                    formattedGUID = GUID.Substring(0, 8) + "-" + GUID.Substring(8, 4) + "-" + GUID.Substring(12, 4) + "-" + GUID.Substring(16, 4) + "-" + GUID.Substring(20, 12);
                }

                return formattedGUID;
            }
            catch (Exception)
            {
                return formattedGUID;
            }
        }

        /// <summary>
        /// Maps a two-letter voucher code to a voucher type name; several codes share one type,
        /// e.g. "BR" and "CR" both give "Receipt", and "IJ" and "IN" both give "Stock Journal".
        /// Matching is case-sensitive, and an unlisted or null code falls to the default and
        /// returns "".
        /// </summary>
        public string GetVoucherTypeFromCode(string code)
        {
            string strVoucherType = "";
            switch (code)
            {
                case "SS":
                    strVoucherType = "Sales";
                    //Sales Invoices For Local Sales In Vfp
                    break;

                case "BR":
                    strVoucherType = "Receipt";
                    //Bas Receipt In Vfp
                    //Receipt Vouchers
                    break;

                case "CR":
                    strVoucherType = "Receipt";
                    //Cash Receipt In Vfp
                    //Receipt Vouchers
                    break;

                case "BP":
                    strVoucherType = "Payment";
                    //Back Payment In Vfp
                    //Payment Vouchers
                    break;

                case "CP":
                    strVoucherType = "Payment";
                    //Cash Payment In Vfp
                    //Payment Vouchers
                    break;

                case "PP":
                    strVoucherType = "Purchase";
                    //Purchase Invoices Voucher In Vfp
                    //Purchase Invoices Voucher

                    break;

                case "SO":
                    strVoucherType = "Sales Order";
                    //Sales Order In Vfp
                    //Sales Order Voucher
                    break;

                case "PO":
                    strVoucherType = "Purchase Order";
                    //Purchase Order In Vfp
                    //Purchase Order Voucher
                    break;

                case "BC":
                    strVoucherType = "Contra";
                    //Bank Contra In Vfp
                    //Contra Voucher
                    break;

                case "ND":
                    strVoucherType = "Debit Note";
                    //Debit Note In Vfp
                    //Debit Note Voucher
                    break;

                case "NC":
                    strVoucherType = "Credit Note";
                    //Credit Note In Vfp
                    //Credit Note Voucher
                    break;

                case "HP":
                    strVoucherType = "Delivery Note";
                    //Issue Note In Vfp
                    //Delivery Note Voucher

                    break;

                case "JR":
                    strVoucherType = "Journal";
                    //Journal In Vfp
                    //Journal Voucher
                    break;

                case "IJ":
                    strVoucherType = "Stock Journal";
                    //Stock Adjustment In Vfp
                    //Stock Journal Voucher
                    break;

                case "IN":
                    strVoucherType = "Stock Journal";
                    //Stock Adjustment In Vfp
                    //Stock Journal Voucher
                    break;

                // Returns become notes: "SR" yields a credit note and "PR" a debit note, the same
                // types as "NC" and "ND" above.
                case "SR":
                    strVoucherType = "Credit Note";
                    //Shortages In Vfp
                    //Credit Note Voucher
                    break;

                case "PR":
                    strVoucherType = "Debit Note";
                    //Surplus In Vfp
                    //Debit Note Voucher
                    break;

                case "HS":
                    strVoucherType = "Delivery Note";
                    //Replacement in Vfp
                    // Delivery Note Voucher
                    break;

                default:
                    return strVoucherType;
            }
            return strVoucherType;
        }

        /// <summary>
        /// Maps a one-letter bill code to a bill type name; any other code, including a lowercase
        /// letter, gives "".
        /// </summary>
        public string GetBillTypeNameFromCode(string code)
        {
            string strBillType = "";
            switch (code)
            {
                case "N":
                    strBillType = "New Ref";
                    break;

                case "A":
                    strBillType = "Agst Ref";
                    break;

                case "O":
                    strBillType = "On Account";
                    break;

                default:
                    break;
            }
            return strBillType;
        }

        public string GetInvoiceType(string invCode, string vouType)
        {
            string strTXType = "";
            switch (invCode.ToUpper())
            {
                case "1":
                    if (vouType == "SS" || vouType == "NC")
                    {
                        strTXType = "Sales Taxable";
                    }
                    else if (vouType == "PP" || vouType == "ND")
                    {
                        strTXType = "Purchase Taxable";
                    }
                    break;

                case "2":
                    if (vouType == "SS")
                    {
                        strTXType = "Interstate Sales Taxable";
                    }
                    else if (vouType == "PP")
                    {
                        strTXType = "Interstate Purchase Taxable";
                    }
                    break;

                case "3":
                    strTXType = "";
                    break;

                // Codes 6, 8 and 9 all give the same export classification whatever the voucher
                // type.
                case "6":
                    strTXType = "Export Taxable";
                    break;

                case "7":
                    if (vouType == "SS")
                    {
                        strTXType = "Sales From SEZ - Taxable";
                    }
                    else if (vouType == "PP")
                    {
                        strTXType = "Purchase From SEZ - Taxable";
                    }
                    break;

                case "8":
                    strTXType = "Export Taxable";
                    break;

                case "9":
                    strTXType = "Export Taxable";
                    break;

                case "B":
                    strTXType = "Purchase From Composition Dealer";
                    break;

                case "I":
                    strTXType = "Import Taxable";
                    break;

                case "X":
                    strTXType = "Export LUT/Bond";
                    break;

                case "E":
                    if (vouType == "SS")
                    {
                        strTXType = "Sales Exempt";
                    }
                    else if (vouType == "PP")
                    {
                        strTXType = "Purchase Exempt";
                    }
                    break;

                case "S":
                    if (vouType == "SS")
                    {
                        strTXType = "Sales From SEZ - Exempt";
                    }
                    else if (vouType == "PP")
                    {
                        strTXType = "Purchase From SEZ - Exempt";
                    }
                    break;

                case "U":
                    strTXType = "";
                    break;

                case "O":
                    strTXType = "";
                    break;

                default:
                    break;
            }
            return strTXType;
        }

        /// <summary>
        /// Translates a source ledger group name into the group name written to the XML; many names
        /// map to themselves and some are renamed, e.g. "Expense Account" becomes "Indirect
        /// Expenses", and both "Expenses (Direct)" and "Jobwork Expense" become "Direct Expenses".
        /// Matching is exact and case-sensitive.
        /// </summary>
        public string GetAcctGrpName(string grpName)
        {
            string strgrpNAme = "";
            switch (grpName)
            {
                case "Capital Account":
                    strgrpNAme = "Capital Account";
                    break;

                case "Current Assets":
                    strgrpNAme = "Current Assets";
                    break;

                case "Current Liabilities":
                    strgrpNAme = "Current Liabilities";
                    break;

                case "Expenses (Direct)":
                    strgrpNAme = "Direct Expenses";
                    break;

                case "Income (Trading)":
                    strgrpNAme = "Direct Incomes";
                    break;

                case "Fixed Assets":
                    strgrpNAme = "Fixed Assets";
                    break;

                case "Expense Account":
                    strgrpNAme = "Indirect Expenses";
                    break;

                case "Income (Other Then Sales)":
                    strgrpNAme = "Indirect Incomes";
                    break;

                case "Investments":
                    strgrpNAme = "Investments";
                    break;

                case "Loans (Liability)":
                    strgrpNAme = "Loans (Liability)";
                    break;

                // Only the case of the trailing word changes, so input and output differ here.
                case "Misc. Expenses (Asset)":
                    strgrpNAme = "Misc. Expenses (ASSET)";
                    break;

                case "Purchase Account":
                    strgrpNAme = "Purchase Accounts";
                    break;

                case "Sales Account":
                    strgrpNAme = "Sales Accounts";
                    break;

                case "Suspense Account":
                    strgrpNAme = "Suspense A/c";
                    break;

                case "Bank Accounts (Banks)":
                    strgrpNAme = "Bank Accounts";
                    break;

                case "Bank OCC a/c":
                    strgrpNAme = "Bank OD A/c";
                    break;

                case "Cash-in-hand":
                    strgrpNAme = "Cash-in-hand";
                    break;

                case "Deposits (Asset)":
                    strgrpNAme = "Deposits (Asset)";
                    break;

                case "Duties & Taxes":
                    strgrpNAme = "Duties & Taxes";
                    break;

                case "Loans & Advances (Asset)":
                    strgrpNAme = "Loans & Advances (Asset)";
                    break;

                case "Provisions":
                    strgrpNAme = "Provisions";
                    break;

                case "Reserves & Surplus":
                    strgrpNAme = "Reserves & Surplus";
                    break;

                case "Secured Loans":
                    strgrpNAme = "Secured Loans";
                    break;

                case "Stock-in-hand":
                    strgrpNAme = "Stock-in-hand";
                    break;

                case "Sundry Creditors":
                    strgrpNAme = "Sundry Creditors";
                    break;

                case "Sundry Debtors":
                    strgrpNAme = "Sundry Debtors";
                    break;

                case "Unsecured Loans":
                    strgrpNAme = "Unsecured Loans";
                    break;

                // A bare "Income" is widened to "Income (Revenue)", one of the names
                // CheckDuplicateGrpNameForTally recognises.
                case "Income":
                    strgrpNAme = "Income (Revenue)";
                    break;

                case "Profit & Loss A/c":
                    strgrpNAme = "Profit & Loss A/c";
                    break;

                case "Trading Account":
                    strgrpNAme = "Trading Account";
                    break;

                case "General Trading Account":
                    strgrpNAme = "General Trading Account";
                    break;

                case "Cash Ledger A/C.":
                    strgrpNAme = "Cash Ledger A/C.";
                    break;

                case "Branch / Divisions":
                    strgrpNAme = "Branch / Divisions";
                    break;

                case "Default Tax Unit":
                    strgrpNAme = "Default Tax Unit";
                    break;

                case "Cash":
                    strgrpNAme = "Cash";
                    break;

                case "Jobwork Expense":
                    strgrpNAme = "Direct Expenses";
                    break;

                case "Jobwork Income (Trading)":
                    strgrpNAme = "Direct Incomes";
                    break;

                // Any unlisted name, including null, is returned as given instead of being
                // blanked.
                default:
                    strgrpNAme = grpName;
                    break;
            }
            return strgrpNAme;
        }

        /// <summary>
        /// Returns the name itself only when it is one of the twelve listed group names, and ""
        /// otherwise, so a non-empty result means the name is on this list. Several of them are
        /// outputs of GetAcctGrpName, e.g. "Sales Account" maps to "Sales Accounts", which this
        /// method recognises.
        /// </summary>
        public string CheckDuplicateGrpNameForTally(string grpName)
        {
            string strgrpNAme = "";
            switch (grpName)
            {
                case "Direct Expenses":
                    strgrpNAme = grpName;
                    break;

                case "Direct Incomes":
                    strgrpNAme = grpName;
                    break;

                case "Indirect Expenses":
                    strgrpNAme = grpName;
                    break;

                case "Indirect Incomes":
                    strgrpNAme = grpName;
                    break;

                case "Purchase Accounts":
                    strgrpNAme = grpName;
                    break;

                case "Sales Accounts":
                    strgrpNAme = grpName;
                    break;

                case "Suspense A/c":
                    strgrpNAme = grpName;
                    break;

                case "Bank Accounts":
                    strgrpNAme = grpName;
                    break;

                case "Bank OD A/c":
                    strgrpNAme = grpName;
                    break;

                case "Expenditure Account":
                    strgrpNAme = grpName;
                    break;

                case "Expenses (Indirect)":
                    strgrpNAme = grpName;
                    break;

                case "Income (Revenue)":
                    strgrpNAme = grpName;
                    break;

                default:
                    strgrpNAme = "";
                    break;
            }
            return strgrpNAme;
        }

        /// <summary>
        /// Maps the GST component codes "1" to "4" to CGST, SGST/UTGST, IGST and Cess; any other
        /// value gives "".
        /// </summary>
        public string GetGSTTypeName(string gstType)
        {
            string strgTax = "";
            switch (gstType)
            {
                case "1":
                    strgTax = "CGST";
                    break;

                case "2":
                    strgTax = "SGST/UTGST";
                    break;

                case "3":
                    strgTax = "IGST";
                    break;

                case "4":
                    strgTax = "Cess";
                    break;

                default:
                    break;
            }
            return strgTax;
        }

        /// <summary>
        /// Maps a registration letter, case-insensitively, to a registration type name; Type only
        /// affects S and U, which both become "Unregistered/Consumer" when Type is "2", and
        /// otherwise "Consumer" and "Unregistered" respectively. E.g. ("s") gives "Consumer" and
        /// ("s", "2") gives "Unregistered/Consumer". Unknown letters give "", and a null gstRegType
        /// throws from ToUpper.
        /// </summary>
        public string GetGSTRegType(string gstRegType, string Type = "1")
        {
            string strRegName = "";
            switch (gstRegType.ToUpper())
            {
                case "R":
                    strRegName = "Regular";
                    break;

                case "C":
                    strRegName = "Composition";
                    break;

                case "S":
                    if (Type == "2")
                        strRegName = "Unregistered/Consumer";
                    else
                        strRegName = "Consumer";
                    break;

                case "U":
                    if (Type == "2")
                        strRegName = "Unregistered/Consumer";
                    else
                        strRegName = "Unregistered";
                    break;

                default:
                    break;
            }
            return strRegName;
        }
    }
}
