/*
 * These are plain data shapes for an imported voucher packet. VouData wraps an AData, which
 * carries the database version, the packet type and a list of VOUCHER entries. Each entry holds
 * one RKACCT41 header (party, date, order number, GUID), a list of RKACCT02 lines (product,
 * quantity, rate, amount) and an RKACCT40 narration.
 */
using System;
using System.Collections.Generic;
namespace JalneLia.Import
{
    public class VouData
    {
        public AData AData { get; set; }
    }
    public class AData
    {
        public string DBVersion { get; set; }
        public string PacketType { get; set; }
        /// <summary>
        /// No constructor creates this list, so it stays null until it is assigned.
        /// </summary>
        public List<VOUCHER> VOUCHER { get; set; } 
    }

    public class VOUCHER
    {
        public RKACCT41 RKACCT41 { get; set; }
       public List<RKACCT02> RKACCT02 { get; set; }
        public RKACCT40 RKACCT40 { get; set; }       
    }
    public class RKACCT41
    {
        public string Action { get; set; }
        public string PartyCode { get; set; }
        public string Date { get; set; }
        public int OrderNo { get; set; }
        public string GUID { get; set; }
    }
    public class RKACCT02
    {
        public int ProductCode { get; set; }
        public int Qty { get; set; }
        public int Rate { get; set; }
        public int Amount { get; set; }
    }
    public class RKACCT40
    {
        public string Narration { get; set; }
    }
}
