using System;
using System.Data;
using System.Reflection;

namespace JalneLia.Class
{
    /// <summary>
    /// The company's setup for one year, read from the year's setup table
    /// (YRnn\RKYRMM, rows FIELD01 = 'SETUPX', FIELD03 = setup key followed by its value, as the
    /// packet configuration selects them). Each field below is the key of its name without the
    /// leading underscore (_GE000133 is GE000133); a flag is on when its value is "Y".
    /// </summary>
    public class CompanySetup
    {
        public string YearNo = "";
        public string CompanyGSTStateCode = "";
        public bool SapphireCopy;

        public bool ANDROIDIOS, SQLite, IsPribevan, LIVESTK, CLSQTY, ANDRPLST, LRGIMG, SOLLARO, SolnoRio, ConRPT,
            ExistsGuidF08, IDOLPLAST, RadheShyam, _TREADGOOD, _TextTile, _SSInvReq, _GE000004, _GE000132, _GE000133,
            _GE000235, _GE00NPR4, _GEGS0008, _GEGS0024, _DS000001, _SP000027, _SP000040;

        public string _CLSTKMETH = "", _SPOS0034 = "", _SPOS0036 = "", _SPOS0041 = "", _SPOS0097 = "", _SPOS0098 = "",
            _PLDS0001 = "", _RG000080 = "", _RG000081 = "", _VNUMPRN = "", _DOCCHK = "", _VTYPEINCLP = "", _VTYPEINCLR = "",
            lCode = "", _DEC1 = "", _DEC2 = "", _DECA = "", _DECM = "", _DECR = "", _UNIT1 = "", _UNIT2 = "", _SPS00032 = "";

        public int _NOPRVYR_P, _NOPRVYR_R;

        /// <summary>Placeholder: the key the host's setup values are hidden with is not known.</summary>
        private static string SetupKey = "SETUP_KEY_PLACEHOLDER";

        public CompanySetup(string yearNo)
        {
            YearNo = yearNo;
        }

        public void LoadSetup(DbHandler db, string miraclePath, bool sapphireCopy)
        {
            SapphireCopy = sapphireCopy;
            DataTable dt = new DataTable();
            db.conManager.GetData("SELECT FIELD03 FROM YR" + YearNo + "\\RKYRMM WHERE FIELD01 = 'SETUPX'", ref dt);
            FieldInfo[] fields = typeof(CompanySetup).GetFields(BindingFlags.Public | BindingFlags.Instance);
            foreach (DataRow dr in dt.Rows)
            {
                string text = dr["FIELD03"].ToString().Trim();
                FieldInfo match = null;
                foreach (FieldInfo f in fields)
                {
                    string key = f.Name.TrimStart('_').ToUpper();
                    if (text.ToUpper().StartsWith(key) && (match == null || key.Length > match.Name.TrimStart('_').Length)) { match = f; }
                }
                if (match == null || match.Name == "YearNo" || match.Name == "SapphireCopy") { continue; }
                string value = text.Substring(match.Name.TrimStart('_').Length).Trim();
                if (match.FieldType == typeof(bool)) { match.SetValue(this, value.ToUpper() == "Y"); }
                else if (match.FieldType == typeof(int)) { int i; int.TryParse(value, out i); match.SetValue(this, i); }
                else { match.SetValue(this, value); }
            }
        }

        /// <summary>Setup values kept hidden in the setup XML, opened with the setup key.</summary>
        public string DecryptSetup(string val)
        {
            return new EncrDecrHandler("").WFA_Decrypt(val, SetupKey);
        }
    }
}
