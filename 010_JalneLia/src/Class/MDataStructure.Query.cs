using System;
using System.Data;

namespace JalneLia.Class
{
    public partial class MDataStructure
    {
        /// <summary>
        /// The SELECT of one packet table from its field layout (RKANV03 rows). Not written yet:
        /// it belongs with the packet building.
        /// </summary>
        public string GeneratePacketquery(ref DbHandler dbh, string tableName, DataTable anv03Rows, ref MobileDataTable md, string yearNo)
        {
            throw new NotImplementedException("Packet query building is not written yet.");
        }
    }
}
