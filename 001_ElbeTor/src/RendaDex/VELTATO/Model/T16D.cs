/*
 * Internal record of T16D fields, all auto-properties with no logic, mixing int and string values.
 * Int properties read 0 until set, so a 0 cannot show whether a value was supplied; string
 * properties read null. It is carried as the t16D property of DTORef.
 */
namespace RendaDex.VELTATO.Model
{
    class T16D
    {
        public int t16101 { get; set; }
        public string t16102 { get; set; }
        public string t16103 { get; set; }
        public string t16104 { get; set; }
        public string t16105 { get; set; }
        public string t16106 { get; set; }
        public string t16107 { get; set; }
        public string t16108 { get; set; }
        public string t16109 { get; set; }
        public string t16112 { get; set; }
        public string t16113 { get; set; }
        public string t16114 { get; set; }
        public string t16115 { get; set; }
        public string t16116 { get; set; }
        public string t16117 { get; set; }
        public string t16118 { get; set; }
        /// <summary>
        /// t16122 and t16123 are ints, so they default to 0 rather than null like the strings
        /// around them.
        /// </summary>
        public int t16122 { get; set; }
        public int t16123 { get; set; }
        public string t16124 { get; set; }
        public string t16125 { get; set; }
        public string t16126 { get; set; }
        public string t16127 { get; set; }
        public string t16128 { get; set; }
        /// <summary>
        /// t16129 and t16130 are ints between string runs.
        /// </summary>
        public int t16129 { get; set; }
        public int t16130 { get; set; }
        public string t16135 { get; set; }
        public string t16136 { get; set; }
        public string t16137 { get; set; }
        public string t16140 { get; set; }
        public string t16141 { get; set; }
        /// <summary>
        /// From t16142 to t16151 the properties are ints except t16146, a string.
        /// </summary>
        public int t16142 { get; set; }
        public int t16143 { get; set; }
        public int t16144 { get; set; }
        public int t16145 { get; set; }
        public string t16146 { get; set; }
        public int t16147 { get; set; }
        public int t16148 { get; set; }
        public int t16149 { get; set; }
        public int t16150 { get; set; }
        public int t16151 { get; set; }
        public string t16152 { get; set; }
        public string t16186 { get; set; }
        public int t16187 { get; set; }
        public string t16188 { get; set; }
        public string t16189 { get; set; }
        public string t16190 { get; set; }
        /// <summary>
        /// t16191 to t16195 form another run of ints; t16196 to t16198 close the class as strings.
        /// </summary>
        public int t16191 { get; set; }
        public int t16192 { get; set; }
        public int t16193 { get; set; }
        public int t16194 { get; set; }
        public int t16195 { get; set; }
        public string t16196 { get; set; }
        public string t16197 { get; set; }
        public string t16198 { get; set; }

    }

}
