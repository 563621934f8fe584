/*
 * Fixed integer codes 0–3 for the GSTR7 sections Home, TDS, Amend and All.
 */
namespace BelneBex.GSTR7_Jul25
{
    public enum GSTR7Section
    {
        Home = 0,
        TDS = 1,
        Amend = 2,
        All = 3,
    }
}
