/*
 * Internal record of U02 fields, all auto-properties with no logic; ints read 0 and strings null
 * until assigned. It is carried as the u02 property of DTORef.
 */
namespace RendaDex.VELTATO.Model
{
     class U02
    {
        public int t02100 { get; set; }
        public int t02101 { get; set; }
        public string t02102 { get; set; }
        public string t02104 { get; set; }
        public int t02103 { get; set; }
        public int t02110 { get; set; }
        public int t02111 { get; set; }
        public string t02119 { get; set; }
        public string t02120 { get; set; }
        public string t02121 { get; set; }
        public int t02122 { get; set; }
        public int t02123 { get; set; }
        public int t02124 { get; set; }
        public string t02125 { get; set; }
        public int t02126 { get; set; }
        public int t02129 { get; set; }
        public int t02131 { get; set; }
        public string t02132 { get; set; }
        public int t02133 { get; set; }
        public string t02134 { get; set; }
        public string t02135 { get; set; }
        public string t02136 { get; set; }
        /// <summary>
        /// t02138 to t02143 are a run of ints defaulting to 0.
        /// </summary>
        public int t02138 { get; set; }
        public int t02139 { get; set; }
        public int t02140 { get; set; }
        public int t02141 { get; set; }
        public int t02142 { get; set; }
        public int t02143 { get; set; }
        /// <summary>
        /// t02190 through t02196 are all ints, so none can hold null.
        /// </summary>
        public int t02190 { get; set; }
        public int t02191 { get; set; }
        public int t02193 { get; set; }
        public int t02195 { get; set; }
        public int t02196 { get; set; }
        public string t02198 { get; set; }
        public string t02199 { get; set; }
        /// <summary>
        /// These three strings share names with CountryItems1.m24103, StateItems1.m25102 and
        /// CityItems1.m26102, but nothing here copies values between them.
        /// </summary>
        public string m24103 { get; set; }
        public string m25102 { get; set; }
        public string m26102 { get; set; }

    }
}
