/*
 * Bundles a packet type, a DataTable of packets and a folder flag. The constructor sets them to an
 * empty string, an empty table and false, so none start out null.
 */
using System.Data;
using Ionic.Zip;
using Application = System.Windows.Forms.Application;
using JalneLia;
using RendaDex;
using System.Windows.Forms;
using System.Data.SQLite;

namespace JalneLia.Class
{
    public class PendingPacket
    {
        public PendingPacket()
        {
            _PacketType = "";
            _dtPackets = new DataTable();
            _IsGenerateAppFolder = false;
        }
        public string _PacketType { get; set; }

        public DataTable _dtPackets { get; set; }
        public bool _IsGenerateAppFolder { get; set; }
    }

}
