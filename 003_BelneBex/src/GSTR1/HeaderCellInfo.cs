/*
 * Holds a column index together with two boolean flags, IsCount and Unique.
 */
namespace BelneBex.GSTR1
{
    public class HeaderCellInfo
    {
        public int ColumnIndex { get; set; }

        public bool IsCount { get; set; }

        public bool Unique { get; set; }

        public HeaderCellInfo()
        {
            
        }
    }
}
