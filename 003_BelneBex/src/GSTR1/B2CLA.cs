/*
 * Data shapes for B2CLA entries grouped by pos. Each B2CLA lists invoices with original and
 * revised numbers and dates, and each invoice lists numbered items whose detail holds rate,
 * taxable value, IGST and cess. G1B2CLA.GetModel fills these from table rows, and
 * GetDataTableFromJson reads them back.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace BelneBex.GSTR1
{
    public class B2CLA
    {
        public string pos { get; set; }
        public List<B2CLAInvoice> inv { get; set; }
    }
    public class B2CLAInvoice
    {
        public string oinum { get; set; }
        public string oidt { get; set; }
        public string inum { get; set; }
        public string idt { get; set; }
        [DefaultValue(null)]
        public double? val { get; set; }

        public string etin { get; set; }
        public List<B2CLAItem> itms { get; set; }
    }
    public class B2CLAItemDetail
    {
        [DefaultValue(null)]
        public decimal rt { get; set; }
        [DefaultValue(null)]
        public decimal txval { get; set; }
        [DefaultValue(null)]
        public decimal iamt { get; set; }
        
        [DefaultValue(null)]
        public decimal csamt { get; set; }
    }
    public class B2CLAItem
    {
        public int num { get; set; }
        public B2CLAItemDetail itm_det { get; set; }

    }
}
