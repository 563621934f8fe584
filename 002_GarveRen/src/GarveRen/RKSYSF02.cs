/*
 * Holds five string values as get/set properties, with no logic or validation of its own.
 */
namespace GarveRen
{
    public class RKSYSF02
    {
        public string FIELD01 { get; set; }
        public string FIELD02 { get; set; }
        public string FIELD04 { get; set; }
        public string FIELD05 { get; set; }
        public string FIELD13 { get; set; }

    }
}
