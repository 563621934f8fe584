/*
 * Plain holder that pairs the CmpName, CmpGUID, CmpPath and MirInfo strings with one msyncMain
 * instance.
 */
namespace JalneLia
{
   public class msyncHolder
   {
        public string CmpName { get; set; }
        public string CmpGUID { get; set; }
        public string CmpPath { get; set; }
        public string MirInfo { get; set; }
        public msyncMain objMSync { get; set; }
    }
}
