/*
 * Body for YearRegister; the year is numeric, while the dates are strings that start empty rather
 * than null.
 */
using System;

namespace JalneLia.Model
{
    public class RegisterYear
    {
        public RegisterYear()
        {
            StartDate = "";
            EndDate = "";
        }
        public String SyncId { get; set; }
        public String NodeId { get; set; }
        public Int32 Year { get; set; }
        public String StartDate { get; set; }
        public String EndDate { get; set; }
    }
}
