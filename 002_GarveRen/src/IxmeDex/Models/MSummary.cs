/*
 * Shapes a summary report. SummaryReport carries nullable company, node, sync and year ids
 * together with two MSummary lists, one for master data and one for detail data, plus per-day
 * counts.
 */
using System;
using System.Collections.Generic;

namespace IxmeDex.Models
{
    public class MSummary
    {
        public string TblName { get; set; }
        public string RecType { get; set; }
        public string CLCType { get; set; }
        /// <summary>
        /// Each MSummary row holds one decimal total, labelled by table, record type, calculation
        /// type and group name.
        /// </summary>
        public decimal Summary { get; set; }
        public string GroupNameOfSummary { get; set; }
    }

    public class SummaryReport
    {
        public int? CMPID { get; set; }
        public int? NID { get; set; }
        public int? SID { get; set; }
        public int? YRNo { get; set; }
        public List<MSummary> MasterData { get; set; }
        public List<MSummary> DetailData { get; set; }
        public List<DayWiseSummary> DayWiseSummary { get; set; }
    }

    public class DayWiseSummary
    {
        public string vType { get; set; }
        /// <summary>
        /// ActualDate and the string Date are kept separately, and nothing here keeps the two in
        /// step.
        /// </summary>
        public DateTime ActualDate { get; set; }
        public string Date { get; set; }
        public int Count { get; set; }
    }
}
