/*
 * Flat record that holds one invoice or note that the portal returned with an error for a GSTR-2
 * section. The W2 converters copy a subset of these fields into DataTable columns. Record fields
 * with no matching column, such as ctin, inum or pos, are not carried into those tables.
 */
namespace MelriZo.Syderio_GSTR2
{
    public class G2ErrorRecord
    {
        public string gstin { get; set; }

        public string fp { get; set; }

        public string ctin { get; set; }

        public string inum { get; set; }

        public string idt { get; set; }

        public double? val { get; set; }

        public string pos { get; set; }

        public string rchrg { get; set; }

        public string inv_typ { get; set; }

        public double? rt { get; set; }

        public double? txval { get; set; }

        public double? iamt { get; set; }

        public double? camt { get; set; }

        public double? samt { get; set; }

        public double? csamt { get; set; }

        public string elg { get; set; }

        public double? tx_i { get; set; }

        public double? tx_s { get; set; }

        public double? tx_c { get; set; }

        public double? tx_cs { get; set; }

        public double? boe_val { get; set; }

        public double? adamt { get; set; }

        /// <summary>
        /// Copied into the Errormessage column of every section table, together with errorcode.
        /// </summary>
        public string errormessage { get; set; }

        public string errorcode { get; set; }

        public string sply_ty { get; set; }

        public string ntty { get; set; }

        public string nt_num { get; set; }

        public string nt_dt { get; set; }

        public string rsn { get; set; }

        public string p_gst { get; set; }

        public string is_sez { get; set; }

        public string stin { get; set; }
        public string boe_num { get; set; }

        public string boe_dt { get; set; }

        public string port_code { get; set; }
    }
}
