/*
 * Declares the GSTR2BSection codes zero to five and an empty nested G2BField class.
 */
namespace BelneBex.GSTR2BMatch
{
    class MGSTR2BMATCH
    {
        public enum GSTR2BSection
        {
			MATCHED = 0,
			Mis_Matched = 1,
			Partial_Mis_Match=2,
			Consolidate = 3,
			Miracle_Only=4,
			G2B_Only=5,
		}

        public class G2BField
        {

        }
    }

}
