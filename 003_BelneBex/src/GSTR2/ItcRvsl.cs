/*
 * Groups the seven amount sets that G2Itcr moves between table rows 0 to 6 and this model.
 */
namespace BelneBex.GSTR2
{
    public class ItcRvsl
    {
        public Rule22 rule2_2 { get; set; }
        public Rule71M rule7_1_m { get; set; }
        public Rule81H rule8_1_h { get; set; }
        public Rule72A rule7_2_a { get; set; }
        public Rule72B rule7_2_b { get; set; }
        public RevItc revitc { get; set; }
        public Other other { get; set; }
    }
}
