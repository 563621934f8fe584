/*
 * Plain data classes for a return payload: MGSTR1 gathers the sections, each held as a list except
 * four single objects, and HSN carries three lists of near-identical rows. DocumentType holds
 * fixed description strings, and tds_Main wraps tds_Amt rows. No type has methods or shared state,
 * so nothing depends on call order. Every reference property starts null until assigned, so code
 * that reads a section must check for null first.
 */
using Newtonsoft.Json;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
namespace BelneBex.GSTR1
{
    #region GSTR1 Classes
    /// <summary>
    /// flag is a free string and the three lists are independent. HSNDetail rows differ from HSNB2B
    /// and HSNB2C rows only by the extra val field and the nullable rate, so copying between them
    /// needs a field-by-field mapping.
    /// </summary>
    public class HSN
    {
        public string flag { get; set; }
        public List<HSNDetail> data { get; set; }

        public List<HSNB2B> hsn_b2b { get; set; }

        public List<HSNB2C> hsn_b2c { get; set; }
    }
    public class HSNDetail
    {
        public Int32 num { get; set; }

        /// <summary>
        /// DefaultValue only annotates the property for serializers and designers and assigns
        /// nothing, so a new instance still has hsn_sc null, not empty.
        /// </summary>
        [DefaultValue("")]
        public string hsn_sc { get; set; }

        public string desc { get; set; }

        public string user_desc { get; set; }

        public string uqc { get; set; }

        /// <summary>
        /// qty is a non-nullable decimal, so an unset value reads as 0 and can't be told apart from
        /// an explicit zero.
        /// </summary>
        [DefaultValue(null)]
        public decimal qty { get; set; }

        /// <summary>
        /// val and rt are nullable, so null marks a value that was never set, unlike the plain
        /// decimal amounts that follow, which start at 0.
        /// </summary>
        [DefaultValue(null)]
        public decimal? val { get; set; }

        [DefaultValue(null)]
        public decimal? rt { get; set; }

        [DefaultValue(null)]
        public decimal txval { get; set; }
        [DefaultValue(null)]
        public decimal iamt { get; set; }

        [DefaultValue(null)]
        public decimal samt { get; set; }

        [DefaultValue(null)]
        public decimal camt { get; set; }
        [DefaultValue(null)]
        public decimal csamt { get; set; }
    }
    public class HSNB2B
    {
        public Int32 num { get; set; }

        [DefaultValue("")]
        public string hsn_sc { get; set; }

        public string desc { get; set; }

        public string user_desc { get; set; }

        public string uqc { get; set; }

        [DefaultValue(null)]
        public decimal qty { get; set; }

        [DefaultValue(null)]
        public decimal txval { get; set; }

        [DefaultValue(null)]
        public decimal iamt { get; set; }

        [DefaultValue(null)]
        public decimal samt { get; set; }

        [DefaultValue(null)]
        public decimal camt { get; set; }

        [DefaultValue(null)]
        public decimal csamt { get; set; }

        /// <summary>
        /// Only rt is nullable here, so a row can lack a rate but never an amount.
        /// </summary>
        public decimal? rt { get; set; }

    }
    public class HSNB2C
    {
        public Int32 num { get; set; }

        [DefaultValue("")]
        public string hsn_sc { get; set; }

        public string desc { get; set; }

        public string user_desc { get; set; }

        public string uqc { get; set; }

        [DefaultValue(null)]
        public decimal qty { get; set; }

        [DefaultValue(null)]
        public decimal txval { get; set; }

        [DefaultValue(null)]
        public decimal iamt { get; set; }

        [DefaultValue(null)]
        public decimal samt { get; set; }

        [DefaultValue(null)]
        public decimal camt { get; set; }
        [DefaultValue(null)]
        public decimal csamt { get; set; }

        public decimal? rt { get; set; }
    }

    /// <summary>
    /// Each section list is null until assigned, so code that adds to b2b or any other list must
    /// create the list first.
    /// </summary>
    public class MGSTR1
    {
        public string gstin { get; set; }
        public string fp { get; set; }
        public string version { get; set; }
        public string hash { get; set; }
        public List<B2B> b2b { get; set; }//1
        public List<B2BA> b2ba { get; set; }//2
        public List<B2CL> b2cl { get; set; }//3
        public List<B2CLA> b2cla { get; set; }//4
        public List<B2CS> b2cs { get; set; }//5
        public List<B2CSA> b2csa { get; set; }//6
        public List<EXP> exp { get; set; }//7
        public List<EXPA> expa { get; set; }//8
        public List<CDNR> cdnr { get; set; }//9
        public List<CDNRA> cdnra { get; set; }//10
        public List<CDNUR> cdnur { get; set; }//11
        public List<CDNURA> cdnura { get; set; }//12
        public List<AdvanceTaxInvoice> at { get; set; }//13
        /// <summary>
        /// doc_issue, supeco, hsn and nil each hold one object rather than a list.
        /// </summary>
        public DocIssue doc_issue { get; set; }//14
        public ECO supeco { get; set; }//15
        public List<AdvanceAdjustedDetails> txpd { get; set; }//16
        public HSN hsn { get; set; }//17
        public NIL nil { get; set; } //18
        
    }
    #endregion
    /// <summary>
    /// Any match of a description against these strings is exact. Doc1 ends with a trailing space,
    /// and an equality check succeeds only if that space is present.
    /// </summary>
    public class DocumentType { 
        public const string Doc1_Invoices_for_outward_supply = "Invoices for outward supply ";
        public const string Doc2_Invoices_for_inward_supply_from_unregisteredperson = "Invoices for inward supply from unregistered person";
        public const string Doc3_RevisedInvoice = "Revised Invoice";
        public const string Doc4_DebitNote = "Debit Note";
        public const string Doc5_CreditNote = "Credit Note";
        public const string Doc6_Receiptvoucher = "Receipt voucher";
        public const string Doc7_PaymentVoucher = "Payment Voucher";
        public const string Doc8_Refundvoucher = "Refund voucher";
        public const string Doc9_DeliveryChallan_for_jobwork = "Delivery Challan for jobwork";
        public const string Doc10_DeliveryChallan_for_supply_on_approval = "Delivery Challan for supply on approval";
        public const string Doc11_DeliveryChallan_in_case_of_liquidgas = "Delivery Challan in case of liquidgas";
        public const string Doc12_DeliveryChallan_in_cases_other_than_by_way_of_supply = "Delivery Challan in cases other than by way of supply";


    }
    #region GSTR1 Classes
    /// <summary>
    /// gstin and fp identify the return, and tds holds one tds_Amt per row and stays null until
    /// assigned.
    /// </summary>
    public class tds_Main
    {
        public string gstin { get; set; }
        public string fp { get; set; }
        public List<tds_Amt> tds { get; set; }
    }
    
    public class tds_Amt
    {
        public string gstin_ded { get; set; }
        /// <summary>
        /// These amounts are double while the HSN amounts are decimal, so moving a value between
        /// them needs an explicit cast.
        /// </summary>
        public Double amt_ded { get; set; }
        public Double iamt { get; set; }
        public Double camt { get; set; }
        public Double samt { get; set; }
        public string flag { get; set; }
    }
    #endregion
}
