/*
 * Declares an empty nested G2AField class and the GSTR2ASection enum, which numbers six sections
 * from 0 to 5.
 */
namespace BelneBex.GSTR2A_Match
{
    public class MGSTR2AMATCH
    {
        public MGSTR2AMATCH() { }

        public class G2AField
        {
            public G2AField()
            {

            }
        }

        public enum GSTR2ASection
        {
            MATCHED = 0, Mis_Matched = 1, Partial_Mis_Match = 2,Consolidate=3,Miracle_Only = 4, G2A_Only = 5,
        }
    }
}
