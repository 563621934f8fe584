using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TaldaNor.GSTR2A.Models
{
    public static class GSTR2AExtensions
    {
        /// <summary>
        /// The drop-down indices { year, month } for a return period "MMYYYY" (e.g. "042023"):
        /// the year is the financial year "2023-24" (April to March), the month its English name
        /// ("April"). -1 where the period is not a valid one or the portal does not offer it.
        /// </summary>
        public static int[] GetYearAndMonthIndex(this List<GSTR2AYears> years, string period)
        {
            var indices = new int[] { -1, -1 };
            int month, year;
            if (years == null || string.IsNullOrWhiteSpace(period) || period.Length < 6
                || !int.TryParse(period.Substring(0, 2), NumberStyles.None, CultureInfo.InvariantCulture, out month)
                || !int.TryParse(period.Substring(2, 4), NumberStyles.None, CultureInfo.InvariantCulture, out year)
                || month < 1 || month > 12)
            {
                return indices;
            }

            var fyStart = month >= 4 ? year : year - 1;
            var fy = $"{fyStart}-{(fyStart + 1) % 100:00}";
            var monthName = CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(month);

            var fyItem = years.FirstOrDefault(y => string.Equals((y.YearValue ?? "").Trim(), fy, StringComparison.OrdinalIgnoreCase));
            if (fyItem == null)
            {
                return indices;
            }
            indices[0] = fyItem.YearId;

            var monthItem = (fyItem.Months ?? new List<GSTR2AMonths>()).FirstOrDefault(m => string.Equals((m.MonthValue ?? "").Trim(), monthName, StringComparison.OrdinalIgnoreCase));
            if (monthItem != null)
            {
                indices[1] = monthItem.MonthId;
            }
            return indices;
        }
    }
}
