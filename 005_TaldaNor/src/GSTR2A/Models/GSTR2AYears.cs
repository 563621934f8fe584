using System.Collections.Generic;

namespace TaldaNor.GSTR2A.Models
{
    /// <summary>
    /// One entry of the portal's financial-year drop-down: YearId is its index in the
    /// drop-down, YearValue its text (e.g. "2023-24"), Months the month drop-down's entries
    /// while that year is selected.
    /// </summary>
    public class GSTR2AYears
    {
        public int YearId { get; set; }
        public string YearValue { get; set; }
        public List<GSTR2AMonths> Months { get; set; }
    }

    /// <summary>
    /// One entry of the month drop-down: MonthId is its index, MonthValue its text (e.g. "April").
    /// </summary>
    public class GSTR2AMonths
    {
        public int MonthId { get; set; }
        public string MonthValue { get; set; }
    }
}
