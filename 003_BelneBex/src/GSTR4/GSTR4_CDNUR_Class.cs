/*
 * Holds one note with its invoice details and a list of numbered items, each wrapping one set of
 * rate and tax amounts; G4Cdnur builds and reads these objects.
 */
using System.Collections.Generic;

namespace BelneBex.GSTR4
{
    public class Cdnur
    {
        /// <summary>
        /// New notes default to flag "A", which GetDataTableFromJson copies into the Action column.
        /// </summary>
        public string flag { get; set; } = "A";
        public string nt_num { get; set; }
        public string nt_dt { get; set; }
        public string inum { get; set; }
        public string idt { get; set; }
        public string ntty { get; set; }
        public string sply_ty { get; set; }
        public string typ { get; set; }
        public decimal val { get; set; }
        /// <summary>
        /// Stays null until assigned; GetModel always gives it a list, even for a single row.
        /// </summary>
        public List<CdnurItem> itms { get; set; }
    }

    public class CdnurItemDetail
    {
        [System.ComponentModel.DefaultValue(null)]
        public decimal rt { get; set; }
        [System.ComponentModel.DefaultValue(null)]
        public decimal txval { get; set; }
        [System.ComponentModel.DefaultValue(null)]
        public decimal iamt { get; set; }
        [System.ComponentModel.DefaultValue(null)]
        public decimal camt { get; set; }
        [System.ComponentModel.DefaultValue(null)]
        public decimal samt { get; set; }
        [System.ComponentModel.DefaultValue(null)]
        public decimal csamt { get; set; }
    }

    public class CdnurItem
    {
        public CdnurItemDetail itm_det { get; set; }
        public int num { get; set; }
    }
}
