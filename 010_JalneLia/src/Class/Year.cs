/*
 * Holds an optional start date, an optional end date and a year number kept as text.
 */
using System;

namespace JalneLia.Class
{
    public class Year
    {
        public DateTime? _fStartDate { get; set; }
        public DateTime? _fEndDate { get; set; }
        public String _yearNo { get; set; }

    }
}
