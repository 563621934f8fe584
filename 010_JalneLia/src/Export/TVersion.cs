/*
 * Builds a packet from two tables held by PacketConfig. Each dtANV02 row is joined to the dtANV03
 * rows whose FIELD02 matches its FIELD01, with key 26 excluded. The result is one flat row per
 * match: the parent's FIELD02 followed by the child's columns. Rows whose FIELD15 is not above
 * zero, or whose FIELD02 is 'Request', are then removed.
 */
using JalneLia.Class;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JalneLia.Export
{
    internal class TVersion:MPacket
    {
        public TVersion(PacketConfig _pc)
        {
            this.PC = _pc;
        }

        PacketConfig PC;

        public DataTable GeneratePacket(DbHandler dbh, MobileDataTable mPacket, string _condition, string OPR, string P_GUID, string APP)
        {
            DataTable dtPkt = new DataTable();

            dtPkt.Columns.Add("FIELD02", typeof(string));
            dtPkt.Columns.Add("FIELD03", typeof(string));
            dtPkt.Columns.Add("FIELD04", typeof(string));
            dtPkt.Columns.Add("FIELD05", typeof(int));
            dtPkt.Columns.Add("FIELD06", typeof(int));
            dtPkt.Columns.Add("FIELD07", typeof(string));
            dtPkt.Columns.Add("FIELD08", typeof(string));
            dtPkt.Columns.Add("FIELD09", typeof(string));
            dtPkt.Columns.Add("FIELD10", typeof(string));
            dtPkt.Columns.Add("FIELD11", typeof(int));
            dtPkt.Columns.Add("FIELD12", typeof(string));
            dtPkt.Columns.Add("FIELD15", typeof(int));
            dtPkt.Columns.Add("FIELD16", typeof(string));
            dtPkt.Columns.Add("FIELD17", typeof(string));
            dtPkt.Columns.Add("FIELD18", typeof(string));
            dtPkt.Columns.Add("FIELD19", typeof(string));
            dtPkt.Columns.Add("FIELD20", typeof(int));
            dtPkt.Columns.Add("FIELD21", typeof(int));


            // LoadDataRow with true appends each joined row to dtPkt as an accepted row. The query
            // is lazy, so no row is added until ToList runs it. The values follow the column order
            // declared above, and FIELD12 is upper-cased.
            IEnumerable<DataRow> query = from a in PC.dtANV02.AsEnumerable()
                                         join b in PC.dtANV03.AsEnumerable()
                                         on a.Field<int>("FIELD01") equals b.Field<int>("FIELD02")
                                         where a.Field<int>("FIELD01") != 26
                                         select dtPkt.LoadDataRow(new object[]{a.Field<string>("FIELD02"), b.Field<string>("FIELD03"), b.Field<string>("FIELD04"), b.Field<int>("FIELD05"),
                                        b.Field<int>("FIELD06"),b.Field<string>("FIELD07"),b.Field<string>("FIELD08"),b.Field<string>("FIELD09"),b.Field<string>("FIELD10"),
                                        b.Field<int>("FIELD11"),b.Field<string>("FIELD12").ToUpper(),b.Field<int>("FIELD15"),b.Field<string>("FIELD16"),b.Field<string>("FIELD17"),
                                        b.Field<string>("FIELD18"),b.Field<string>("FIELD19"),b.Field<int>("FIELD20"),
                                        b.Field<int>("FIELD21")}, true);
            List<DataRow> rows = query.ToList();
            // CopyToDataTable throws on an empty sequence. With no matches, dtPkt therefore stays
            // as the empty table with its columns.
            if (rows.Count > 0)
                dtPkt = rows.CopyToDataTable<DataRow>();
            // ToTable on the filtered view returns a new table holding only the rows that pass the
            // filter.
            dtPkt.DefaultView.RowFilter = "FIELD15>0 AND FIELD02 <> 'Request'";
            dtPkt = dtPkt.DefaultView.ToTable();
            dtPkt.Columns.Remove("FIELD19");    //Field19 will not be send to mobile packet

            return dtPkt;
        }
    }
}
