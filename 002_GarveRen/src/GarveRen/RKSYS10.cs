namespace GarveRen
{
    /// <summary>
    /// Class to handle Sys10 tables Fields
    /// </summary>
    public class RKSYS10
    {
        /// <summary>
        /// Gets or sets the FIELD01
        /// </summary>
        public string FIELD01 { get; set; }
        /// <summary>
        /// Gets or sets the FIELD25
        /// </summary>
        public string FIELD25 { get; set; }
        /// <summary>
        /// Gets or sets the FIELD38
        /// </summary>
        public string FIELD38 { get; set; }
        /// <summary>
        /// Gets or sets the S10F61
        /// </summary>
        public string S10F61 { get; set; }

        /// <summary>
        /// Gets or sets the FIELD15
        /// </summary>
        public string FIELD15 { get; set; }
        /// <summary>
        /// Gets or sets the S10F51
        /// </summary>
        public string S10F51 { get; set; }
        /// <summary>
        /// Gets or sets the FIELD06
        /// </summary>
        public string FIELD06 { get; set; }
        /// <summary>
        /// Gets or sets the FIELD07
        /// </summary>
        public string FIELD07 { get; set; }
        /// <summary>
        /// Gets or sets the FIELD08
        /// </summary>
        public string FIELD08 { get; set; }
        /// <summary>
        /// Gets or sets the FIELD09
        /// </summary>
        public string FIELD09 { get; set; }
        /// <summary>
        /// Gets or sets the FIELD10
        /// </summary>
        public string FIELD10 { get; set; }
        /// <summary>
        /// Gets or sets the FIELD33
        /// </summary>
        public string FIELD33 { get; set; }
        /// <summary>
        /// Gets or sets the DS_S10F02
        /// </summary>
        public string DS_S10F02 { get; set; }
        /// <summary>
        /// Gets or sets the FIELD32
        /// </summary>
        public string FIELD32 { get; set; }

    }
}
