/*
 * Models a GSTR-1 error report as plain nested classes with no logic of their own. The root
 * carries form_typ, status_cd and action strings plus an ErrorReport, which holds one list per
 * section: b2b, b2cs, b2cl, cdnr, cdnur, exp and hsnsum. Grouped sections nest group, then invoice
 * or note, then item, and error_cd and error_msg sit at the group level, so one error covers every
 * invoice under it. W1B2B, W1B2CL, W1B2CS and W1CDNR walk the b2b, b2cl, b2cs and cdnr lists and
 * flatten each item into a DataTable row, repeating the group and invoice fields on every row.
 */
using System.Collections.Generic;

namespace MelriZo.Syderio_GSTR1
{
    /// <summary>
    /// Every section class is nested here and public, so other code names them as
    /// SYDERIO_GSP_MGSTR1.B2b and so on.
    /// </summary>
    public class SYDERIO_GSP_MGSTR1
    {
        public string form_typ { get; set; }
        public string status_cd { get; set; }
        public string action { get; set; }
        /// <summary>
        /// Each section list in here can be null on its own; the converters take one section list
        /// at a time as their input.
        /// </summary>
        public ErrorReport error_report { get; set; }
        /// <summary>
        /// One recipient group, keyed by ctin. W1B2B copies ctin, error_cd and error_msg onto the
        /// row of every item of every invoice in inv.
        /// </summary>
        public class B2b
        {
            public List<Inv> inv { get; set; }
            public string error_msg { get; set; }
            public string ctin { get; set; }
            public string error_cd { get; set; }
        }

        /// <summary>
        /// val is an int here, while Inv_exp.val is a double. pos, idt, rchrg, inv_typ and inum are
        /// strings and are copied to rows as they stand.
        /// </summary>
        public class Inv
        {
            public int val { get; set; }
            public List<Itm> itms { get; set; }
            public string inv_typ { get; set; }
            public string pos { get; set; }
            public string idt { get; set; }
            public string rchrg { get; set; }
            public string inum { get; set; }
        }

        /// <summary>
        /// num is the item's position within its invoice; W1B2B does not read it.
        /// </summary>
        public class Itm
        {
            public int num { get; set; }
            public ItmDet itm_det { get; set; }
        }

        /// <summary>
        /// rt and csamt are ints, while samt, txval and camt are doubles. There is no iamt, so B2B
        /// rows built from this model leave IGST_Amount empty.
        /// </summary>
        public class ItmDet
        {
            public double samt { get; set; }
            public int csamt { get; set; }
            public int rt { get; set; }
            public double txval { get; set; }
            public double camt { get; set; }
        }

        /// <summary>
        /// Unlike B2b, this group is keyed by pos rather than ctin. W1B2CL writes that group-level
        /// pos onto each item row, so every invoice in the group shares one place of supply.
        /// </summary>
        public class B2cl
        {
            public List<Inv_b2cl> inv { get; set; }
            public string error_msg { get; set; }
            public string pos { get; set; }
            public string error_cd { get; set; }
        }

        /// <summary>
        /// Carries no pos, inv_typ or rchrg of its own; the place of supply comes only from the
        /// enclosing B2cl.
        /// </summary>
        public class Inv_b2cl
        {
            public int val { get; set; }
            public List<Itm_b2cl> itms { get; set; }
            public string idt { get; set; }
            public string inum { get; set; }
        }

        public class Itm_b2cl
        {
            public int num { get; set; }
            public ItmDet_b2cl itm_det { get; set; }
        }

        /// <summary>
        /// All four fields are ints, unlike ItmDet. This detail has iamt but no camt or samt, so
        /// the B2CL rows built from it carry IGST and cess but no CGST or SGST.
        /// </summary>
        public class ItmDet_b2cl
        {
            public int csamt { get; set; }
            public int rt { get; set; }
            public int txval { get; set; }
            public int iamt { get; set; }
        }

        /// <summary>
        /// Flat section: one entry stands for one row, with its own error fields and no invoice or
        /// item lists to walk.
        /// </summary>
        public class B2cs
        {
            public double samt { get; set; }
            public int csamt { get; set; }
            public int rt { get; set; }
            public string error_msg { get; set; }
            public string pos { get; set; }
            public double txval { get; set; }
            public string typ { get; set; }
            public double camt { get; set; }
            public string sply_ty { get; set; }
            public string error_cd { get; set; }
        }

        /// <summary>
        /// Groups credit or debit notes by recipient ctin, with one error code and message for all
        /// of them.
        /// </summary>
        public class Cdnr
        {
            public string error_msg { get; set; }
            /// <summary>
            /// W1CDNR iterates this list without a null check, so a null nt makes its whole
            /// conversion return null.
            /// </summary>
            public List<Nt> nt { get; set; }
            public string ctin { get; set; }
            public string error_cd { get; set; }
        }

        /// <summary>
        /// A note carries its own number and date (nt_num, nt_dt) alongside the invoice it refers
        /// to (inum, idt). ntty and p_gst are kept as strings.
        /// </summary>
        public class Nt
        {
            public int val { get; set; }
            public List<Itm_cdnr> itms { get; set; }
            public string ntty { get; set; }
            public string idt { get; set; }
            public string nt_num { get; set; }
            public string inum { get; set; }
            public string nt_dt { get; set; }
            public string p_gst { get; set; }
        }

        public class Itm_cdnr
        {
            public int num { get; set; }
            public ItmDet_cdnr itm_det { get; set; }
        }

        /// <summary>
        /// Has the same fields and types as ItmDet, so the CDNR rows get SGST, CGST and cess but no
        /// IGST.
        /// </summary>
        public class ItmDet_cdnr
        {
            public double samt { get; set; }
            public int csamt { get; set; }
            public int rt { get; set; }
            public double txval { get; set; }
            public double camt { get; set; }
        }

        /// <summary>
        /// Unlike Cdnr, this section is not grouped: each entry is one note with its own error
        /// fields, item list and diff_percent.
        /// </summary>
        public class Cdnur
        {
            public int val { get; set; }
            public List<Itm_cdnur> itms { get; set; }
            public string error_msg { get; set; }
            public string ntty { get; set; }
            public string idt { get; set; }
            public string nt_num { get; set; }
            public string typ { get; set; }
            public double diff_percent { get; set; }
            public string inum { get; set; }
            public string nt_dt { get; set; }
            public string p_gst { get; set; }
            public string error_cd { get; set; }
        }

        public class Itm_cdnur
        {
            public int num { get; set; }
            public ItmDet_cdnur itm_det { get; set; }
        }

        /// <summary>
        /// Has iamt but no camt or samt; csamt is a double here, unlike the int csamt in ItmDet.
        /// </summary>
        public class ItmDet_cdnur
        {
            public double csamt { get; set; }
            public int rt { get; set; }
            public double txval { get; set; }
            public double iamt { get; set; }
        }

        /// <summary>
        /// Groups export invoices by exp_typ with one error code and message per group.
        /// </summary>
        public class Exp
        {
            public List<Inv_exp> inv { get; set; }
            public string error_msg { get; set; }
            public string exp_typ { get; set; }
            public string error_cd { get; set; }
        }

        /// <summary>
        /// val and diff_percent are doubles; sbnum, sbdt and sbpcode are strings next to the
        /// invoice number and date.
        /// </summary>
        public class Inv_exp
        {
            public double val { get; set; }
            public List<Itm_exp> itms { get; set; }
            public string sbnum { get; set; }
            public string idt { get; set; }
            public string sbdt { get; set; }
            public double diff_percent { get; set; }
            public string inum { get; set; }
            public string sbpcode { get; set; }
        }

        /// <summary>
        /// Items here are not wrapped in an itm_det and carry no num, so the amounts sit directly
        /// on the item.
        /// </summary>
        public class Itm_exp
        {
            public int csamt { get; set; }
            public int rt { get; set; }
            public int txval { get; set; }
            public double iamt { get; set; }
        }

        /// <summary>
        /// One summary block: its rows are in data, alongside chksum and the block's error fields.
        /// </summary>
        public class Hsnsum
        {
            public string error_msg { get; set; }
            public List<Datum> data { get; set; }
            public string chksum { get; set; }
            public string error_cd { get; set; }
        }

        /// <summary>
        /// A single summary row: quantity and amounts are doubles except csamt and num, which are
        /// ints.
        /// </summary>
        public class Datum
        {
            public double val { get; set; }
            public int csamt { get; set; }
            public string uqc { get; set; }
            public int num { get; set; }
            public double qty { get; set; }
            public double txval { get; set; }
            public string hsn_sc { get; set; }
            public double iamt { get; set; }
            public string desc { get; set; }
        }

        /// <summary>
        /// One list per section. A converter receives one of these lists, never the whole report.
        /// </summary>
        public class ErrorReport
        {
            public List<B2b> b2b { get; set; }
            public List<B2cs> b2cs { get; set; }
            public List<B2cl> b2cl { get; set; }
            public List<Cdnr> cdnr { get; set; }
            public List<Cdnur> cdnur { get; set; }
            public List<Exp> exp { get; set; }
            public List<Hsnsum> hsnsum { get; set; }
        }


    }
}
