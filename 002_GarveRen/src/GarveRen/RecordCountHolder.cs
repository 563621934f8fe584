/*
 * Pairs a DBF table name with that table's record count.
 */
namespace GarveRen
{
    public class RecordCountHolder
    {
        public string DBFName { get; set; }
        public int RecordCount { get; set; }
    }
}
