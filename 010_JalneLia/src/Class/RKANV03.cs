/*
 * Plain settable property bag describing one field mapping; the import code matches FIELD12
 * against incoming column names and uses FIELD03 as the key the column's value is stored under.
 */
namespace JalneLia.Class
{
    public class RKANV03
    {
        #region Public Properties

        public int FIELD02 { get; set; }

        /// <summary>
        /// Serves as a dictionary key during import, so two matched columns that share a FIELD03
        /// make Dictionary.Add throw.
        /// </summary>
        public string FIELD03 { get; set; }

        public string FIELD04 { get; set; }

        public int FIELD05 { get; set; }

        public int FIELD06 { get; set; }

        public string FIELD07 { get; set; }

        public string FIELD08 { get; set; }

        public string FIELD09 { get; set; }

        public string FIELD10 { get; set; }

        public int FIELD11 { get; set; }

        public string FIELD12 { get; set; }

        public int FIELD15 { get; set; }

        public char FIELD16 { get; set; }

        public string FIELD17 { get; set; }

        public string FIELD18 { get; set; }

        public string FIELD19 { get; set; }

        public int FIELD20 { get; set; }
        public int FIELD21 { get; set; }
        #endregion
    }
}
