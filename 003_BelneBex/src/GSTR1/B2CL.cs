/*
 * Plain data classes shaped as nested JSON: a place-of-supply group holds a list of invoices, each
 * invoice holds numbered items, and each item wraps one detail record of rate, taxable value and
 * tax amounts.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace BelneBex.GSTR1
{
    public class B2CL
    {
        public string pos { get; set; }
        public List<B2CLInvoice> inv { get; set; }
    }

    public class B2CLInvoice
    {
        public string inum { get; set; }
        public string idt { get; set; }
        [DefaultValue(null)]
        public double? val { get; set; }
        public string etin { get; set; }

        public List<B2CLItem> itms { get; set; }
    }

    public class B2CLItemDetail
    {
        [DefaultValue(null)]
        public decimal rt { get; set; }
        [DefaultValue(null)]
        public decimal txval { get; set; }
        public decimal? iamt { get; set; }
        [DefaultValue(null)]
        public decimal csamt { get; set; }
    }

    public class B2CLItem
    {
        public int num { get; set; }
        public B2CLItemDetail itm_det { get; set; }
    }
}
