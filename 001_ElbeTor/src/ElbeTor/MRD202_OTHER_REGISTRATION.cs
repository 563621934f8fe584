/*
 * Declares plain data holders with no behavior: two record shapes that match field for field, a
 * container holding one list of each, and a dongle description with optional dates.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace ElbeTor
{
    public class MRLOCK29
    {
        public int K29F02 { get; set; }
        public string K29F03 { get; set; }
        public DateTime K29F04 { get; set; }
        public DateTime K29F05 { get; set; }
        /// <summary>
        /// Kept as a string and not derived from the two dates; nothing here sets or checks it.
        /// </summary>
        public string IS_EXPIRED { get; set; }
    }
    public class MRLOCK28
    {
        public int K28F02 { get; set; }
        public string K28F03 { get; set; }
        public DateTime K28F04 { get; set; }
        public DateTime K28F05 { get; set; }
        public string IS_EXPIRED { get; set; }
    }
    public class OTHER_REGISTRATION
    {
        /// <summary>
        /// Either list stays null until a caller assigns it, since no initializer creates them.
        /// </summary>
        public List<MRLOCK29> eInvoiceRegistration { get; set; }
        public List<MRLOCK28> syderioRegistration { get; set; }
    }


    /// <summary>
    /// Unlike the other types here it has no access modifier, so it is internal to this assembly.
    /// </summary>
    class DongleInfo

    {

        #region Public properties

        /// <summary>

        /// Get the customer ID.

        /// </summary>

        public string CustomerID { get; set; }

        /// <summary>

        /// Get the ProductGroupID.

        /// </summary>

        public string ProductGroupID { get; set; }



        /// <summary>

        /// Get the build date of the dongle.

        /// </summary>

        public DateTime? BuildDate { get; set; }



        /// <summary>

        /// Get the AMC Expiry date

        /// </summary>

        public DateTime? AMCExpiryDate { get; set; }



        public string CoverNumber { get; set; }



        #endregion

    }
}
