/*
 * Holds a year number as text with optional start and end dates.
 */
using System;

namespace IxmeDex.Classes
{
   public class Year
    {
       public DateTime? _fStartDate { get; set; }
       public DateTime? _fEndDate { get; set; }
       public string _yearNo { get; set; }
    }
}
