/*
 * Plain record with five string fields and one integer field, ZC01F01 through ZC01F06.
 */
namespace GarveRen
{
    public class RKZC01
    {
        public string ZC01F01 { get; set; }
        public string ZC01F02 { get; set; }
        public string ZC01F03 { get; set; }
        public string ZC01F04 { get; set; }
        public string ZC01F05 { get; set; }
        public int ZC01F06 { get; set; }
    }
}
