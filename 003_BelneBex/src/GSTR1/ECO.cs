using BelneBex.Class;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace BelneBex.GSTR1
{
    #region ECO

    /// <summary>
    /// Groups the e-commerce operator sections: tax collected by operators and tax paid, each as a
    /// list of per-operator rows.
    /// </summary>
    public class ECO
    {
        /*getE-Commerce Tax Liability*/
        public List<ClttxDetail> clttx { get; set; }

        /*e-Commerce Tax Payment*/
        public List<PaytxDetail> paytx { get; set; }
    }

    /// <summary>
    /// Amounts are nullable and default to null, so a figure left unset stays null rather than
    /// becoming zero.
    /// </summary>
    public class ClttxDetail
    {
        //e-Commerce GSTIN
        public string etin { get; set; }

        //Net value of inter-State supplies
        [System.ComponentModel.DefaultValue(null)]
        public decimal? suppval { get; set; }

        //IGST Amount
        [System.ComponentModel.DefaultValue(null)]
        public decimal? igst { get; set; }

        //CGST Amount
        [System.ComponentModel.DefaultValue(null)]
        public decimal? cgst { get; set; }

        //SGST Amount
        [System.ComponentModel.DefaultValue(null)]
        public decimal? sgst { get; set; }

        //CESS Amount
        [System.ComponentModel.DefaultValue(null)]
        public decimal? cess { get; set; }
    }

    /// <summary>
    /// Has the same fields as ClttxDetail; a change to one usually has to be made to the other so
    /// both sections keep the same shape.
    /// </summary>
    public class PaytxDetail
    {
        //e-Commerce GSTIN
        public string etin { get; set; }

        //Net value of inter-State supplies
        [System.ComponentModel.DefaultValue(null)]
        public decimal? suppval { get; set; }

        //IGST Amount
        [System.ComponentModel.DefaultValue(null)]
        public decimal? igst { get; set; }

        //CGST Amount
        [System.ComponentModel.DefaultValue(null)]
        public decimal? cgst { get; set; }

        //SGST Amount
        [System.ComponentModel.DefaultValue(null)]
        public decimal? sgst { get; set; }

        //CESS Amount
        [System.ComponentModel.DefaultValue(null)]
        public decimal? cess { get; set; }
    }

    #endregion ECO
}
