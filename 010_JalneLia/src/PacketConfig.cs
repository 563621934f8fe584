/*
 * Builds two in-memory DataTables of sync metadata once, when an instance is made. dtANV02 lists
 * numbered packets (MIDs), each with a source table, a condition template, an extra filter and an
 * app code. dtANV03 lists the columns of every packet and ties each one to a packet by putting the
 * same number in its FIELD02. The constructor stores the SyncConfig and then calls
 * GenerateANV02_03, which reads the SOLLARO, ExistsGuidF08, ANDROIDIOS and SQLite flags from
 * Config._mSetup to choose rows and allow codes. Most rows are literal, but rows for MIDs 3, 5, 6,
 * 12 and 28 are also generated from tables in the optional DataSet, with a running counter j
 * supplying their print order.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using System.IO.Compression;

namespace JalneLia
{
    /// <summary>
    /// All the work happens inside the constructor, so a finished instance already holds both
    /// tables. Both tables are public fields, so any caller can change or replace them after
    /// construction.
    /// </summary>
    public class PacketConfig
    {
        /// <summary>
        /// The setup source is read only while the tables are being built. It is kept in a field so
        /// that GenerateANV02_03 can reach its _mSetup flags without taking it as a parameter.
        /// </summary>
        JalneLia.Class.SyncConfig Config;
        /// <summary>
        /// Packet list with one row per MID. Each row holds a table name, a constant 1, a condition
        /// template with a {0} placeholder, an extra filter and an app code. The empty table
        /// created here is thrown away and replaced when the constructor runs.
        /// </summary>
        public DataTable dtANV02 = new DataTable();
        /// <summary>
        /// Column list for every packet, joined to dtANV02 by matching this table's FIELD02 against
        /// dtANV02's FIELD01. Like dtANV02, it is replaced during construction.
        /// </summary>
        public DataTable dtANV03 = new DataTable();

        /// <summary>
        /// _dtExtra may be null or may lack any of the named tables. In that case the generated
        /// rows for that part are skipped and only the literal rows are built.
        /// </summary>
        public PacketConfig(DataSet _dtExtra, JalneLia.Class.SyncConfig config)
        {
            // This assignment has to come before the builder call, because GenerateANV02_03 reads
            // Config._mSetup in its first steps. A null config makes that first read throw.
            Config = config;
            GenerateANV02_03(_dtExtra);
        }

        /// <summary>
        /// Fills dtANV02 first and then dtANV03 in blocks by MID. The order of blocks matters in
        /// two places. Each SQLite fix-up selects only the rows already present for its MID. The j
        /// counter carries print order from the OS_H_RKACCT41 loop into the RKACCM45E loop.
        /// </summary>
        private void GenerateANV02_03(DataSet _dtExtra)
        {
            // App code used only for packet 25 and its fields. It is "O" by default and widens to
            // "OC" when SOLLARO is set. The other rows carry literal app codes made of the letters
            // O, S and C.
            string _AppCode = "O";
            // _AppCode is used only when ANDROIDIOS is set, for the packet 25 row and its ten
            // column rows. With ANDROIDIOS off, SOLLARO has no effect on either table.
            if (Config._mSetup.SOLLARO)
            {
                _AppCode = "OC";
            }
            // Creating a new table here discards the one from the field initializer, so no earlier
            // rows are carried into the result.
            dtANV02 = new DataTable();
            // The column order set here fixes the positional order of every Rows.Add below: MID,
            // table name, a constant 1, condition template, extra filter, app code.
            dtANV02.Columns.Add("FIELD01", typeof(int));
            dtANV02.Columns.Add("FIELD02", typeof(string));
            dtANV02.Columns.Add("FIELD03", typeof(int));
            dtANV02.Columns.Add("FIELD04", typeof(string));
            dtANV02.Columns.Add("FIELD05", typeof(string));
            dtANV02.Columns.Add("AppCode", typeof(string));
            // The {0} in FIELD04 is stored unfilled, exactly as written. An empty FIELD04 or
            // FIELD05 means that packet has no template or no extra filter.
            dtANV02.Rows.Add(1, "RKACCM01", 1, "RKACCM01.FIELD01='{0}'", "", "OSC");
            dtANV02.Rows.Add(2, "RKACCM02", 1, "RKACCM02.FIELD01='{0}'", "", "O");
            dtANV02.Rows.Add(3, "RKACCM21", 1, "RKACCM21.FIELD01='{0}'", "", "OSC");
            // Both branches add the same four MIDs (4, 5, 6 and 12) with the same tables and
            // templates. They differ only in FIELD05, where ExistsGuidF08 adds the test
            // RKACCGID.GIDF08 = '1'. For MID 4, the flag on gives three tests joined by And; the
            // flag off gives two.
            if (Config._mSetup.ExistsGuidF08)
            {
                dtANV02.Rows.Add(4, "RKACCT01", 1, "RKACCT01.FIELD03='{0}'", "RKACCGID.FIELD01 = 'YRT41' And RKACCGID.GIDF08 = '1' And RKACCT01.Field75 = '0'", "OSC");
                dtANV02.Rows.Add(5, "RKACCT02", 1, "RKACCT02.FIELD03='{0}'", "RKACCGID.FIELD01 = 'YRT41' And RKACCGID.GIDF08 = '1' AND RKACCT02.FIELD04='I'", "OSC");
                dtANV02.Rows.Add(6, "RKACCT41", 1, "RKACCT41.FIELD01='{0}'", "RKACCGID.FIELD01 = 'YRT41' And RKACCGID.GIDF08 = '1' And RKACCT41.Field75 = '0'", "OSC");
                // MID 12 is added directly after MID 6, and later MIDs follow out of sequence too.
                // Rows in dtANV02 are therefore not in numeric order, and a given packet has to be
                // found by its FIELD01 value rather than by its position.
                dtANV02.Rows.Add(12, "RKACCT02O", 1, "RKACCT02O.FIELD01='{0}'", "RKACCGID.FIELD01 = 'YRT41' And RKACCGID.GIDF08 = '1' ", "OSC");
            }
            else
            {
                dtANV02.Rows.Add(4, "RKACCT01", 1, "RKACCT01.FIELD03='{0}'", "RKACCGID.FIELD01 = 'YRT41' And RKACCT01.Field75 = '0'", "OSC");
                dtANV02.Rows.Add(5, "RKACCT02", 1, "RKACCT02.FIELD03='{0}'", "RKACCGID.FIELD01 = 'YRT41' AND RKACCT02.FIELD04='I'", "OSC");
                dtANV02.Rows.Add(6, "RKACCT41", 1, "RKACCT41.FIELD01='{0}'", "RKACCGID.FIELD01 = 'YRT41' And RKACCT41.Field75 = '0'", "OSC");
                dtANV02.Rows.Add(12, "RKACCT02O", 1, "RKACCT02O.FIELD01='{0}'", "RKACCGID.FIELD01 = 'YRT41' ", "OSC");
            }
            // MIDs 7 and 8 carry app code OC only. Neither they nor MIDs 10 and 11 get any column
            // rows in dtANV03.
            dtANV02.Rows.Add(7, "RKACCT4R", 1, "", "", "OC");
            dtANV02.Rows.Add(8, "RKACCT4P", 1, "", "", "OC");
            dtANV02.Rows.Add(9, "RKACCVER", 1, "", "", "OSC");
            dtANV02.Rows.Add(10, "C01", 1, "", "", "OSC");
            dtANV02.Rows.Add(11, "CMP", 1, "", "", "O");
            // Row 13 tests RKACCT40.T40F01 in its template and names RKACCT41 in its filter. The
            // MID 13 column rows further down link RKACCT40 to RKACCT41 through T40F01 and
            // FIELD01, which ties the two together.
            dtANV02.Rows.Add(13, "RKACCT40", 1, "RKACCT40.T40F01='{0}'", "RKACCT41.FIELD01 = 'YRT41'", "SC");
            dtANV02.Rows.Add(14, "RKACCM45E", 1, "", "", "SC");
            dtANV02.Rows.Add(15, "RKACCM45I", 1, "", "", "SC");
            dtANV02.Rows.Add(16, "RKACCM13", 1, "RKACCM13.M13F01='{0}'", "", "SC");
            dtANV02.Rows.Add(17, "RKACCM14", 1, "RKACCM14.M14F01='{0}'", "", "SC");
            dtANV02.Rows.Add(18, "RKACCM18", 1, "RKACCM18.M18F01='{0}'", "", "SC");
            // RKYRMM has no template at all, only a fixed filter on FIELD01 and FIELD03.
            dtANV02.Rows.Add(19, "RKYRMM", 1, "", "RKYRMM.FIELD01 ='SETUPX' AND RKYRMM.FIELD03 ='FR000036'", "SC");
            dtANV02.Rows.Add(20, "RKACCM24", 1, "RKACCM24.FIELD01='{0}'", "RKACCM24.FIELD27='S' AND RKACCGID.FIELD01 = 'YRM24'", "OSC");
            // MID 21 reads RKACCM25, but its filter tests RKACCM24.FIELD27. The MID 21 column rows
            // link RKACCM24.FIELD01 to RKACCM25.FIELD31, the same column this template tests.
            dtANV02.Rows.Add(21, "RKACCM25", 1, "RKACCM25.FIELD31='{0}'", "RKACCM24.FIELD27='S'", "OSC");
            // MIDs 22 and 23 have an empty app code, so their AppCode value contains none of the
            // letters O, S or C.
            dtANV02.Rows.Add(22, "Request", 1, "", "", "");
            dtANV02.Rows.Add(23, "RKACCT08", 1, "", "", "");
            // The template here uses the alias T41 instead of the table name, and the filter
            // limits RKACCT41.FIeld98 to four listed values.
            dtANV02.Rows.Add(24, "PSRegister", 1, "T41.FIELD04='{0}'", "RKACCT41.FIeld98 in ('SS','SR','PP','PR')", "O");
            // MID 26 is added before the optional MID 25. When ANDROIDIOS is set, MID 25 is
            // therefore the last row in dtANV02.
            dtANV02.Rows.Add(26, "FieldHelp", 1, "", "", "SC");
            // This packet row and its column rows near the end of the method are both gated on
            // ANDROIDIOS. Either both exist or neither does.
            if (Config._mSetup.ANDROIDIOS)
            {
                dtANV02.Rows.Add(25, "RKANDR06", 1, "RKANDR06.am06F03='{0}'", "", _AppCode);
            }

            // j holds the next print order (FIELD15) for rows generated from _dtExtra. It is reset
            // to a fixed starting value before each generated block.
            int j = 0;
            //ANV03
            dtANV03 = new DataTable();
            dtANV03.Columns.Add("FIELD02", typeof(int));//MID
            dtANV03.Columns.Add("FIELD03", typeof(string));//FieldName
            dtANV03.Columns.Add("FIELD04", typeof(string));//Type
            dtANV03.Columns.Add("FIELD05", typeof(int));//Length
            dtANV03.Columns.Add("FIELD06", typeof(int));//DLength
            dtANV03.Columns.Add("FIELD07", typeof(string));//LinkTableFieldName
            dtANV03.Columns.Add("FIELD08", typeof(string));//KeyFieldName
            dtANV03.Columns.Add("FIELD09", typeof(string));//RelTableName
            dtANV03.Columns.Add("FIELD10", typeof(string));//RelFieldName
            dtANV03.Columns.Add("FIELD11", typeof(int));//CurValDT
            dtANV03.Columns.Add("FIELD12", typeof(string));//DisplayName
            dtANV03.Columns.Add("FIELD15", typeof(int));//Printing
            dtANV03.Columns.Add("FIELD16", typeof(string));//Schedule
            dtANV03.Columns.Add("FIELD17", typeof(string));// HorD
            dtANV03.Columns.Add("FIELD18", typeof(string));//SH_Y_N
            dtANV03.Columns.Add("FIELD19", typeof(string));//ALLOW
            // FIELD18 and FIELD19 get default values, but every row below supplies its own value
            // for both.
            dtANV03.Columns["FIELD18"].DefaultValue = "S";
            dtANV03.Columns["FIELD19"].DefaultValue = "OSC";
            // Rows.Add with 16 values fills FIELD02 through FIELD19 and leaves FIELD20 and FIELD21
            // at these defaults of 0. Only the rows built from _dtExtra tables pass a 17th and
            // 18th value.
            dtANV03.Columns.Add("FIELD20", typeof(int));//min col w
            dtANV03.Columns["FIELD20"].DefaultValue = 0;
            dtANV03.Columns.Add("FIELD21", typeof(int));//max col w
            dtANV03.Columns["FIELD21"].DefaultValue = 0;

            //DATA MASTER
            dtANV03.Rows.Add(1, "FIELD01", "C", 8, 0, "", "", "", "", 0, "FIELD01", 1, "Y", "", "S", "OSC");
            // Positional values in each row: MID, source column or expression, type letter,
            // length, decimal count, link table, its key field, related table, related field, 0
            // for FIELD11, display name, print order, FIELD16 flag, FIELD17 text, FIELD18 mark (S
            // on literal rows) and allow code.
            dtANV03.Rows.Add(1, "FIELD02", "C", 60, 0, "", "", "", "", 0, "FIELD02", 2, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(1, "FIELD04", "C", 1, 0, "", "", "", "", 0, "FIELD04", 3, "Y", "", "S", "SC");
            dtANV03.Rows.Add(1, "FIELD05", "C", 8, 0, "", "", "", "", 0, "FIELD05", 4, "Y", "", "S", "SC");
            dtANV03.Rows.Add(1, "FIELD07", "C", 2, 0, "", "", "", "", 0, "FIELD07", 5, "Y", "", "S", "OSC");
            // The source column FIELD02 appears again with a different display name, FIELD04NM,
            // and its own join: RKACCM11 matched on FIELD01 against RKACCM01.Field05. Rows that
            // share a source column are told apart by FIELD12, not FIELD03.
            dtANV03.Rows.Add(1, "FIELD02", "C", 60, 0, "RKACCM11", "FIELD01", "RKACCM01", "Field05", 0, "FIELD04NM", 6, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(1, "M08F02", "C", 25, 0, "RKACCM08", "m08f01", "RKACCM01", "Field16", 0, "FIELD17", 7, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(1, "FIELD40", "C", 15, 0, "", "", "", "", 0, "FIELD40", 8, "Y", "", "S", "SC");
            // Numeric rows here have length 14 with 4 decimals. All four MB1F rows join
            // RKACAMB1.MB1F01 to RKACCM01.Field01 and differ only in source column, display name,
            // print order and allow code.
            dtANV03.Rows.Add(1, "MB1F90", "N", 14, 4, "RKACAMB1", "MB1F01", "RKACCM01", "Field01", 0, "FIELD90", 9, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(1, "MB1F97", "N", 14, 4, "RKACAMB1", "MB1F01", "RKACCM01", "Field01", 0, "FIELD97", 10, "Y", "", "S", "SC");
            dtANV03.Rows.Add(1, "MB1F98", "N", 14, 4, "RKACAMB1", "MB1F01", "RKACCM01", "Field01", 0, "FIELD98", 11, "Y", "", "S", "SC");
            dtANV03.Rows.Add(1, "MB1F99", "N", 14, 4, "RKACAMB1", "MB1F01", "RKACCM01", "Field01", 0, "FIELD99", 12, "Y", "", "S", "OSC");
            // Every OPR row in the table uses this same quoted literal in FIELD03, with length 1
            // and a single-space FIELD16. The text is stored exactly as given.
            dtANV03.Rows.Add(1, "'{~~RK~~}'", "C", 1, 0, "", "", "", "", 0, "OPR", 13, " ", "", "S", "OSC");
            // In MID 1, print order jumps from 13 to 15, so 14 is not used.
            dtANV03.Rows.Add(1, "FIELD51", "C", 8, 0, "", "", "", "", 0, "FIELD51", 15, "Y", "", "S", "SC");
            dtANV03.Rows.Add(1, "M01F03", "C", 1, 0, "", "", "", "", 0, "M01F03", 16, "Y", "", "S", "SC");
            dtANV03.Rows.Add(1, "FIELD16", "C", 8, 0, "", "", "", "", 0, "FIELD16", 17, "Y", "", "S", "SC");
            dtANV03.Rows.Add(1, "FIELD18", "C", 8, 0, "", "", "", "", 0, "FIELD18", 18, "Y", "", "S", "SC");
            dtANV03.Rows.Add(1, "FIELD34", "C", 25, 0, "", "", "", "", 0, "FIELD34", 19, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(1, "M01F05", "C", 15, 0, "", "", "", "", 0, "M01F05", 20, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(1, "M01F14", "C", 1, 0, "", "", "", "", 0, "M01F14", 21, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(1, "M09F02", "C", 25, 0, "RKACCM09", "m09f01", "RKACCM01", "Field18", 0, "m09f02", 22, "Y", "", "S", "OSC");
            // With SQLite set, every MID 1 row is widened to OSC, overriding the SC codes typed
            // above. The typed codes take effect only when SQLite is off.
            if (Config._mSetup.SQLite)
            {
                // Select sees only rows that exist at this moment, so this must come after the
                // last MID 1 row. Column names in the filter and the row indexer are matched
                // without regard to case, so FIeld02 and Field19 reach FIELD02 and FIELD19.
                foreach (DataRow d in dtANV03.Select("FIeld02 in (1)"))
                {
                    d["Field19"] = "OSC";
                }
            }
            //ITEM MASTER
            dtANV03.Rows.Add(2, "Field01", "C", 8, 0, "", "", "", "", 0, "FIELD01", 1, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(2, "Field02", "C", 30, 0, "", "", "", "", 0, "FIELD02", 2, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(2, "Field03", "C", 30, 0, "", "", "", "", 0, "FIELD03", 3, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(2, "Field04", "C", 30, 0, "", "", "", "", 0, "FIELD04", 4, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(2, "Field05", "C", 25, 0, "", "", "", "", 0, "FIELD05", 5, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(2, "Field06", "C", 25, 0, "", "", "", "", 0, "FIELD06", 6, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(2, "Field07", "C", 8, 0, "", "", "", "", 0, "FIELD07", 7, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(2, "Field08", "C", 8, 0, "", "", "", "", 0, "FIELD08", 8, "Y", "", "S", "SC");
            dtANV03.Rows.Add(2, "Field09", "C", 8, 0, "", "", "", "", 0, "FIELD09", 9, "Y", "", "S", "SC");
            dtANV03.Rows.Add(2, "Field10", "C", 8, 0, "", "", "", "", 0, "FIELD10", 10, "Y", "", "S", "SC");
            dtANV03.Rows.Add(2, "Field11", "C", 25, 0, "", "", "", "", 0, "FIELD11", 11, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(2, "Field15", "C", 30, 0, "", "", "", "", 0, "FIELD15", 12, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(2, "Field21", "C", 15, 0, "", "", "", "", 0, "FIELD21", 13, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(2, "Field22", "C", 15, 0, "", "", "", "", 0, "FIELD22", 14, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(2, "Field23", "C", 15, 0, "", "", "", "", 0, "FIELD23", 15, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(2, "Field24", "C", 25, 0, "", "", "", "", 0, "FIELD24", 16, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(2, "Field31", "C", 15, 0, "", "", "", "", 0, "FIELD31", 17, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(2, "Field32", "C", 15, 0, "", "", "", "", 0, "FIELD32", 18, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(2, "Field35", "C", 20, 0, "", "", "", "", 0, "FIELD35", 19, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(2, "Field41", "C", 25, 0, "", "", "", "", 0, "FIELD41", 20, "Y", "", "S", "SC");
            dtANV03.Rows.Add(2, "Field42", "C", 25, 0, "", "", "", "", 0, "FIELD42", 21, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(2, "Field43", "C", 50, 0, "", "", "", "", 0, "FIELD43", 22, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(2, "Field50", "C", 30, 0, "", "", "", "", 0, "FIELD50", 23, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(2, "Field51", "C", 30, 0, "", "", "", "", 0, "FIELD51", 24, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(2, "Field52", "C", 8, 0, "", "", "", "", 0, "FIELD52", 25, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(2, "Field53", "C", 30, 0, "", "", "", "", 0, "FIELD53", 26, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(2, "Field61", "C", 60, 0, "", "", "", "", 0, "FIELD61", 27, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(2, "Field90", "C", 1, 0, "", "", "", "", 0, "FIELD90", 28, "Y", "", "S", "SC");
            // The MID 2 OPR row takes print order 17, the same value as Field31, and it comes
            // after Field90 even though Field90 has order 28.
            dtANV03.Rows.Add(2, "'{~~RK~~}'", "C", 1, 0, "", "", "", "", 0, "OPR", 17, " ", "", "S", "OSC");

            //Cheque Stock
            dtANV03.Rows.Add(3, "FIELD01", "C", 8, 0, "", "", "", "", 0, "FIELD01", 1, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(3, "FIELD02", "C", 60, 0, "", "", "", "", 0, "FIELD02", 2, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(3, "FIELD52", "C", 1, 0, "", "", "", "", 0, "FIELD52", 3, "Y", "", "S", "OSC");
            // Print order 0 is used by several rows across MIDs, including this one, ACMF01 and
            // every CDType row, so 0 does not mark a single position.
            dtANV03.Rows.Add(3, "FIELD09", "C", 1, 0, "", "", "", "", 0, "FIELD09", 0, "Y", "", "S", "OSC");
            // M29F03 and M29F02 both come from RKACCM29 joined on M29F01 to RKACCM21.Field01 and
            // share print order 4. M29F02 is allowed for O only.
            dtANV03.Rows.Add(3, "M29F03", "N", 12, 4, "RKACCM29", "M29F01", "RKACCM21", "Field01", 0, "FIELD22", 4, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(3, "M29F02", "N", 12, 4, "RKACCM29", "M29F01", "RKACCM21", "Field01", 0, "FIELD23", 4, "Y", "", "S", "O");
            dtANV03.Rows.Add(3, "FIELD40", "C", 15, 0, "", "", "", "", 0, "FIELD40", 5, "Y", "", "S", "OSC");
            // The MB2F rows all join RKACPMB2.MB2F01 to RKACCM21.Field01 and run through print
            // orders 6 to 17, with allow codes switching between OSC and SC.
            dtANV03.Rows.Add(3, "MB2F80", "N", 14, 4, "RKACPMB2", "MB2F01", "RKACCM21", "Field01", 0, "FIELD80", 6, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(3, "MB2F81", "N", 14, 4, "RKACPMB2", "MB2F01", "RKACCM21", "Field01", 0, "FIELD81", 7, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(3, "MB2F82", "N", 14, 4, "RKACPMB2", "MB2F01", "RKACCM21", "Field01", 0, "FIELD82", 8, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(3, "MB2F91", "N", 14, 4, "RKACPMB2", "MB2F01", "RKACCM21", "Field01", 0, "FIELD91", 9, "Y", "", "S", "SC");
            dtANV03.Rows.Add(3, "MB2F92", "N", 14, 4, "RKACPMB2", "MB2F01", "RKACCM21", "Field01", 0, "FIELD92", 10, "Y", "", "S", "SC");
            dtANV03.Rows.Add(3, "MB2F93", "N", 14, 4, "RKACPMB2", "MB2F01", "RKACCM21", "Field01", 0, "FIELD93", 11, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(3, "MB2F94", "N", 14, 4, "RKACPMB2", "MB2F01", "RKACCM21", "Field01", 0, "FIELD94", 12, "Y", "", "S", "SC");
            dtANV03.Rows.Add(3, "MB2F95", "N", 14, 4, "RKACPMB2", "MB2F01", "RKACCM21", "Field01", 0, "FIELD95", 13, "Y", "", "S", "SC");
            dtANV03.Rows.Add(3, "MB2F96", "N", 14, 4, "RKACPMB2", "MB2F01", "RKACCM21", "Field01", 0, "FIELD96", 14, "Y", "", "S", "SC");
            dtANV03.Rows.Add(3, "MB2F97", "N", 14, 4, "RKACPMB2", "MB2F01", "RKACCM21", "Field01", 0, "FIELD97", 15, "Y", "", "S", "SC");
            dtANV03.Rows.Add(3, "MB2F98", "N", 14, 4, "RKACPMB2", "MB2F01", "RKACCM21", "Field01", 0, "FIELD98", 16, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(3, "MB2F99", "N", 14, 4, "RKACPMB2", "MB2F01", "RKACCM21", "Field01", 0, "FIELD99", 17, "Y", "", "S", "OSC");
            // MB2F98 is listed a second time under the display name LIV_STK, with allow code C
            // only and the same print order 16 as FIELD98.
            dtANV03.Rows.Add(3, "MB2F98", "N", 14, 4, "RKACPMB2", "MB2F01", "RKACCM21", "Field01", 0, "LIV_STK", 16, "Y", "", "S", "C");
            dtANV03.Rows.Add(3, "'{~~RK~~}'", "C", 1, 0, "", "", "", "", 0, "OPR", 18, " ", "", "S", "OSC");
            dtANV03.Rows.Add(3, "M21F27", "C", 4, 0, "", "", "", "", 0, "M21F27", 20, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(3, "FIELD11", "C", 8, 0, "", "", "", "", 0, "FIELD11", 21, "Y", "", "S", "SC");
            dtANV03.Rows.Add(3, "FIELD12", "C", 8, 0, "", "", "", "", 0, "FIELD12", 22, "Y", "", "S", "SC");
            dtANV03.Rows.Add(3, "FIELD13", "C", 1, 0, "", "", "", "", 0, "FIELD13", 23, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(3, "FIELD28", "N", 14, 4, "", "", "", "", 0, "FIELD28", 24, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(3, "FIELD59", "C", 1, 0, "", "", "", "", 0, "FIELD59", 25, "Y", "", "S", "OSC");
            dtANV03.Rows.Add(3, "FIELD53", "C", 1, 0, "", "", "", "", 0, "FIELD53", 26, "Y", "", "S", "SC");
            dtANV03.Rows.Add(3, "M29F21", "C", 1, 0, "RKACCM29", "M29F01", "RKACCM21", "Field01", 0, "FIELD21", 27, "Y", "", "S", "OSC");
            // FIELD10 shares print order 27 with M29F21 just above.
            dtANV03.Rows.Add(3, "FIELD10", "N", 10, 4, "", "", "", "", 0, "FIELD10", 27, "Y", "", "S", "SC");
            dtANV03.Rows.Add(3, "FIELD06", "C", 8, 0, "", "", "", "", 0, "FIELD06", 28, "Y", "", "S", "SC");
            // These three rows use an empty quoted literal as their source and carry allow code C
            // only. ACMF01 also has print order 0 and a blank FIELD16.
            dtANV03.Rows.Add(3, "''", "C", 1, 0, "", "", "", "", 0, "ACMF01", 0, " ", "", "S", "C");
            dtANV03.Rows.Add(3, "''", "C", 60, 0, "", "", "", "", 0, "PUM21F58", 29, " ", "", "S", "C");
            dtANV03.Rows.Add(3, "''", "C", 50, 0, "", "", "", "", 0, "PUM21F59", 30, " ", "", "S", "C");
            // The name rows join rkaccm26 and rkaccm27 back to RKACCM21 on Field11 and Field12.
            // They pair with the FIELD11 and FIELD12 code rows above.
            dtANV03.Rows.Add(3, "M26f02", "C", 25, 0, "rkaccm26", "M26F01", "RKACCM21", "Field11", 0, "FIELD11_Nm", 31, "Y", "", "S", "SC");
            dtANV03.Rows.Add(3, "M27f02", "C", 25, 0, "rkaccm27", "M27F01", "RKACCM21", "Field12", 0, "FIELD12_Nm", 32, "Y", "", "S", "SC");
            dtANV03.Rows.Add(3, "M21F30", "C", 1, 0, "", "", "", "", 0, "M21F30", 33, "Y", "", "S", "O");
            // Same widening as for MID 1, applied to MID 3. With SQLite set, every MID 3 row
            // present at this point becomes OSC, including the C-only and O-only rows. Generated
            // MID 3 rows are added after this, so they keep SC.
            if (Config._mSetup.SQLite)
            {
                foreach (DataRow d in dtANV03.Select("FIeld02 in (3)"))
                {
                    d["Field19"] = "OSC";
                }
            }
            // The first generated MID 3 row takes print order 33, the same as the last literal row
            // M21F30, and j then rises by one per row. For example, three source rows get 33, 34
            // and 35.
            j = 33;

            //Extra Field
            {
                // Generated MID 3 rows come only from a table named PM_H_RKACCM21. The loop reads
                // FIELD01, FIELD03, FIELD04, FIELD05, FIELD06 and FIELD10 directly, so a source
                // table without any of those columns throws an ArgumentException.
                if (_dtExtra != null && _dtExtra.Tables.Count > 0 && _dtExtra.Tables.Contains("PM_H_RKACCM21"))
                {
                    // Copy gives a separate table, so iterating it leaves the caller's DataSet
                    // untouched.
                    DataTable dtTemp = _dtExtra.Tables["PM_H_RKACCM21"].Copy();
                    foreach (DataRow r in dtTemp.Rows)
                    {
                        // A row counts as mandatory only when FIELD11 exists and holds exactly the
                        // string YES. DBNull, lower case or padded text all give false.
                        bool _Mandatory = (dtTemp.Columns.Contains("FIELD11") ? (r["FIELD11"].Equals("YES") ? true : false) : false);
                        // A missing or blank FIELD10 gives 0. Otherwise the value is converted to
                        // a 16-bit integer, so the text 2 becomes 2, while non-numeric text throws
                        // a FormatException that ends construction.
                        int _ReadOnly = (!dtTemp.Columns.Contains("FIELD10") ? 0 : (!r["FIELD10"].ToString().Trim().Equals("") ? Convert.ToInt16(r["Field10"]) : 0));
                        int _Visible = 0;
                        if (r["FIELD10"].ToString().Trim() != "")
                        {
                            _Visible = Convert.ToInt16(r["Field10"]);
                        }
                        // Source column and display name both come from FIELD01, with the display
                        // name trimmed and upper-cased (for example, ' Remark ' gives REMARK).
                        // FIELD04 to FIELD06 supply type, length and decimals. FIELD03 goes into
                        // FIELD17. The row is marked U with allow code SC. FIELD20 gets the
                        // mandatory flag as 1 or 0, and FIELD21 gets the FIELD10 number.
                        dtANV03.Rows.Add(3, r["FIELD01"], r["FIELD04"], r["FIELD05"], r["FIELD06"], "", "", "", "", 0, r["FIELD01"].ToString().Trim().ToUpper(), j, "Y", r["FIELD03"].ToString(), "U", "SC", _Mandatory.Equals(true) ? 1 : 0, _ReadOnly);
                        j++;
                    }
                }
                //Accounts Master
                dtANV03.Rows.Add(4, "FIELD01", "C", 12, 0, "", "", "", "", 0, "FIELD01", 1, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(4, "FIELD02", "D", 8, 0, "", "", "", "", 0, "FIELD02", 2, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(4, "FIELD03", "C", 8, 0, "", "", "", "", 0, "FIELD03", 3, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(4, "FIELD04", "C", 8, 0, "", "", "", "", 0, "FIELD04", 4, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(4, "FIELD05", "N", 14, 0, "", "", "", "", 0, "FIELD05", 5, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(4, "FIELD06", "C", 1, 0, "", "", "", "", 0, "FIELD06", 6, "Y", "", "S", "OSC");
                // SQLite decides only FIELD09's allow code here: OSC with SQLite, SC without. The
                // row and its print order 7 are otherwise identical.
                if (Config._mSetup.SQLite)
                {
                    dtANV03.Rows.Add(4, "FIELD09", "C", 4, 0, "", "", "", "", 0, "FIELD09", 7, "Y", "", "S", "OSC");
                }
                else
                {
                    dtANV03.Rows.Add(4, "FIELD09", "C", 4, 0, "", "", "", "", 0, "FIELD09", 7, "Y", "", "S", "SC");
                }
                // FIELD10 is read from RKACCT41 through a FIELD01-to-FIELD01 join, and it has
                // print order 0 like FIELD15 below.
                dtANV03.Rows.Add(4, "FIELD10", "C", 25, 0, "RKACCT41", "FIELD01", "RKACCT01", "FIELD01", 0, "FIELD10", 0, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(4, "FIELD12", "C", 15, 0, "", "", "", "", 0, "FIELD12", 8, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(4, "FIELD15", "C", 15, 0, "", "", "", "", 0, "FIELD15", 0, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(4, "FIELD16", "D", 8, 0, "", "", "", "", 0, "FIELD16", 9, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(4, "t41f83", "C", 4, 0, "RKACCT41", "FIELD01", "RKACCT01", "FIELD01", 0, "T41F83", 10, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(4, "FIELD98", "C", 2, 0, "", "", "", "", 0, "FIELD98", 11, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(4, "FIELD99", "C", 2, 0, "", "", "", "", 0, "FIELD99", 12, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(4, "FIELD21", "C", 2, 0, "", "", "", "", 0, "FIELD21", 13, "Y", "", "S", "SC");
                dtANV03.Rows.Add(4, "t41fvno", "C", 15, 0, "", "", "", "", 0, "T41FVNO", 14, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(4, "'{~~RK~~}'", "C", 1, 0, "", "", "", "", 0, "OPR", 15, " ", "", "S", "OSC");

                // FIELD12 is listed twice in MID 4: above as FIELD12 with length 15, and here as
                // DVNO with length 20.
                dtANV03.Rows.Add(4, "FIELD12", "C", 20, 0, "", "", "", "", 0, "DVNO", 16, "Y", "", "S", "OSC");
                // GUID rows take a 32-character value from RKACCGID, joined on Field02 to the
                // packet's own table at Field01. In MID 4, as in MIDs 5, 6, 12 and 20, their
                // FIELD16 is C.
                dtANV03.Rows.Add(4, "FIELD03", "C", 32, 0, "RKACCGID", "Field02", "RKACCT01", "Field01", 0, "GUID", 18, "C", "", "S", "OSC");
                dtANV03.Rows.Add(4, "FIELD16", "C", 1, 0, "RKACCT41", "FIELD01", "RKACCT01", "FIELD01", 0, "CDType", 0, "Y", "", "S", "OSC");
                // FIELD31 appears twice: once as CASHPARTY with length 8, and once as ACCNM with
                // length 60 and allow code OC.
                dtANV03.Rows.Add(4, "FIELD31", "C", 8, 0, "RKACCT41", "FIELD01", "RKACCT01", "FIELD01", 0, "CASHPARTY", 19, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(4, "FIELD31", "C", 60, 0, "RKACCT41", "FIELD01", "RKACCT01", "FIELD01", 0, "ACCNM", 20, "Y", "", "S", "OC");
                //SOS
                dtANV03.Rows.Add(5, "FIELD01", "C", 12, 0, "", "", "", "", 0, "FIELD01", 1, "Y", "", "S", "OSC");
                // As in MID 4, SQLite changes only FIELD09's allow code, here at print order 2.
                if (Config._mSetup.SQLite)
                {
                    dtANV03.Rows.Add(5, "FIELD09", "C", 4, 0, "", "", "", "", 0, "FIELD09", 2, "Y", "", "S", "OSC");
                }
                else
                {
                    dtANV03.Rows.Add(5, "FIELD09", "C", 4, 0, "", "", "", "", 0, "FIELD09", 2, "Y", "", "S", "SC");
                }
                dtANV03.Rows.Add(5, "FIELD02", "D", 8, 0, "", "", "", "", 0, "FIELD02", 3, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(5, "FIELD03", "C", 8, 0, "", "", "", "", 0, "FIELD03", 4, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(5, "FIELD04", "C", 1, 0, "", "", "", "", 0, "FIELD04", 5, "Y", "", "S", "SC");
                dtANV03.Rows.Add(5, "FIELD05", "C", 1, 0, "", "", "", "", 0, "FIELD05", 6, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(5, "FIELD06", "N", 14, 4, "", "", "", "", 0, "FIELD06", 7, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(5, "FIELD07", "N", 12, 4, "", "", "", "", 0, "FIELD07", 8, "Y", "", "S", "OSC");
                // FIELD14 and T02F46 use print orders 32 and 28, outside the run of the
                // neighbouring rows. Generated rows for this MID also start at 32.
                dtANV03.Rows.Add(5, "FIELD14", "C", 16, 0, "", "", "", "", 0, "FIELD14", 32, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(5, "FIELD21", "N", 14, 4, "", "", "", "", 0, "FIELD21", 9, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(5, "FIELD08", "N", 14, 4, "", "", "", "", 0, "FIELD08", 10, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(5, "T02F46", "N", 14, 4, "", "", "", "", 0, "T02F46", 28, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(5, "FIELD98", "C", 2, 0, "", "", "", "", 0, "FIELD98", 11, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(5, "FIELD99", "C", 2, 0, "", "", "", "", 0, "FIELD99", 12, "Y", "", "S", "OSC");
                // The TA-prefixed display names read RKACCT41 columns through a join on FIELD01 to
                // RKACCT02.FIELD01.
                dtANV03.Rows.Add(5, "T41FVNO", "C", 25, 0, "RKACCT41", "FIELD01", "RKACCT02", "FIELD01", 0, "TAT41FVNO", 13, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(5, "FIELD12", "C", 25, 0, "RKACCT41", "FIELD01", "RKACCT02", "FIELD01", 0, "TAVOUNO", 14, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(5, "FIELD10", "C", 25, 0, "RKACCT41", "FIELD01", "RKACCT02", "FIELD01", 0, "TADOCNO", 15, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(5, "FIELD16", "C", 2, 0, "RKACCT41", "FIELD01", "RKACCT02", "FIELD01", 0, "TACASHMEMO", 16, "Y", "", "S", "SC");
                dtANV03.Rows.Add(5, "'{~~RK~~}'", "C", 1, 0, "", "", "", "", 0, "OPR", 17, " ", "", "S", "OSC");
                dtANV03.Rows.Add(5, "FIELD03", "C", 32, 0, "RKACCGID", "Field02", "RKACCT02", "Field01", 0, "GUID", 18, "C", "", "S", "OSC");
                dtANV03.Rows.Add(5, "FIELD51", "C", 1, 0, "", "", "", "", 0, "FIELD51", 19, "Y", "", "S", "SC");
                dtANV03.Rows.Add(5, "FIELD22", "N", 14, 4, "", "", "", "", 0, "FIELD22", 20, "Y", "", "S", "SC");
                dtANV03.Rows.Add(5, "FIELD23", "N", 14, 4, "", "", "", "", 0, "FIELD23", 21, "Y", "", "S", "SC");
                dtANV03.Rows.Add(5, "FIELD25", "N", 14, 4, "", "", "", "", 0, "FIELD25", 22, "Y", "", "S", "SC");
                dtANV03.Rows.Add(5, "FIELD26", "C", 8, 0, "", "", "", "", 0, "FIELD26", 23, "Y", "", "S", "SC");
                dtANV03.Rows.Add(5, "FIELD27", "C", 8, 0, "", "", "", "", 0, "FIELD27", 24, "Y", "", "S", "SC");
                dtANV03.Rows.Add(5, "FIELD50", "N", 14, 4, "", "", "", "", 0, "FIELD50", 27, "Y", "", "S", "SC");
                dtANV03.Rows.Add(5, "FIELD04", "C", 8, 0, "RKACCT41", "FIELD01", "RKACCT02", "FIELD01", 0, "PARTYCode", 28, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(5, "FIELD16", "C", 1, 0, "RKACCT41", "FIELD01", "RKACCT02", "FIELD01", 0, "CDType", 0, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(5, "FIELD31", "C", 8, 0, "RKACCT41", "FIELD01", "RKACCT02", "FIELD01", 0, "CASHPARTY", 29, "Y", "", "S", "OSC");
                // ACCNM names RKACCT41.FIELD04, not this packet's RKACCT02, as its related side,
                // with RKACCM01.FIELD01 as the key.
                dtANV03.Rows.Add(5, "FIELD02", "C", 60, 0, "RKACCM01", "FIELD01", "RKACCT41", "FIELD04", 0, "ACCNM", 30, "Y", "", "S", "OSC");
                // RPT02F01 comes from RKACCM21, matched on FIELD01 against RKACCT02.FIELD03, the
                // same column the MID 5 template in dtANV02 tests.
                dtANV03.Rows.Add(5, "FIELD02", "C", 60, 0, "RKACCM21", "FIELD01", "RKACCT02", "FIELD03", 0, "RPT02F01", 31, "Y", "", "S", "SC");
                //SRN
                dtANV03.Rows.Add(12, "FIELD01", "C", 12, 0, "", "", "", "", 0, "FIELD01", 1, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "FIELD09", "C", 4, 0, "", "", "", "", 0, "FIELD09", 2, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "FIELD02", "D", 8, 0, "", "", "", "", 0, "FIELD02", 3, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "FIELD03", "C", 8, 0, "", "", "", "", 0, "FIELD03", 4, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "FIELD04", "C", 1, 0, "", "", "", "", 0, "FIELD04", 5, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "FIELD05", "C", 1, 0, "", "", "", "", 0, "FIELD05", 6, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "FIELD06", "N", 14, 4, "", "", "", "", 0, "FIELD06", 7, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "FIELD07", "N", 12, 4, "", "", "", "", 0, "FIELD07", 8, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "FIELD21", "N", 14, 4, "", "", "", "", 0, "FIELD21", 9, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "FIELD14", "C", 16, 0, "", "", "", "", 0, "FIELD14", 32, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "FIELD08", "N", 14, 4, "", "", "", "", 0, "FIELD08", 10, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "T02F46", "N", 14, 4, "", "", "", "", 0, "T02F46", 28, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "FIELD98", "C", 2, 0, "", "", "", "", 0, "FIELD98", 11, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "FIELD99", "C", 2, 0, "", "", "", "", 0, "FIELD99", 12, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "T41FVNO", "C", 25, 0, "RKACCT41", "FIELD01", "RKACCT02O", "FIELD01", 0, "TAT41FVNO", 13, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "FIELD12", "C", 25, 0, "RKACCT41", "FIELD01", "RKACCT02O", "FIELD01", 0, "TAVOUNO", 14, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "FIELD10", "C", 25, 0, "RKACCT41", "FIELD01", "RKACCT02O", "FIELD01", 0, "TADOCNO", 15, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "FIELD16", "C", 2, 0, "RKACCT41", "FIELD01", "RKACCT02O", "FIELD01", 0, "TACASHMEMO", 16, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "'{~~RK~~}'", "C", 1, 0, "", "", "", "", 0, "OPR", 17, " ", "", "S", "OSC");
                dtANV03.Rows.Add(12, "FIELD03", "C", 32, 0, "RKACCGID", "Field02", "RKACCT02O", "Field01", 0, "GUID", 18, "C", "", "S", "OSC");
                dtANV03.Rows.Add(12, "FIELD51", "C", 1, 0, "", "", "", "", 0, "FIELD51", 19, "Y", "", "S", "OSC");
                // In MID 12, the source column FIELD12 appears three times (TAVOUNO, SSF02,
                // HSF02), and the D-type FIELD02 also appears three times (FIELD02, SSF01, HSF01).
                // Only the display name and print order separate them.
                dtANV03.Rows.Add(12, "FIELD12", "C", 25, 0, "RKACCT41", "FIELD01", "RKACCT02O", "FIELD01", 0, "SSF02", 20, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "FIELD02", "D", 8, 0, "", "", "", "", 0, "SSF01", 21, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "FIELD12", "C", 25, 0, "RKACCT41", "FIELD01", "RKACCT02O", "FIELD01", 0, "HSF02", 32, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "FIELD02", "D", 8, 0, "", "", "", "", 0, "HSF01", 33, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "FIELD22", "N", 14, 4, "", "", "", "", 0, "FIELD22", 22, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "FIELD23", "N", 14, 4, "", "", "", "", 0, "FIELD23", 23, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "FIELD25", "N", 14, 4, "", "", "", "", 0, "FIELD25", 24, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "FIELD26", "C", 8, 0, "", "", "", "", 0, "FIELD26", 25, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "FIELD27", "C", 8, 0, "", "", "", "", 0, "FIELD27", 26, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "FIELD50", "N", 14, 4, "", "", "", "", 0, "FIELD50", 27, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "FIELD04", "C", 8, 0, "RKACCT41", "FIELD01", "RKACCT02O", "FIELD01", 0, "PARTYCode", 28, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "FIELD16", "C", 1, 0, "RKACCT41", "FIELD01", "RKACCT02O", "FIELD01", 0, "CDType", 0, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "FIELD31", "C", 8, 0, "RKACCT41", "FIELD01", "RKACCT02O", "FIELD01", 0, "CASHPARTY", 29, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(12, "FIELD02", "C", 60, 0, "RKACCM01", "FIELD01", "RKACCT41", "FIELD04", 0, "ACCNM", 30, "Y", "", "S", "OSC");
                // RPT02F01 in MID 12 is allowed for S only, where its MID 5 counterpart allows SC.
                dtANV03.Rows.Add(12, "FIELD02", "C", 60, 0, "RKACCM21", "FIELD01", "RKACCT02O", "FIELD03", 0, "RPT02F01", 31, "Y", "", "S", "S");
                // Generated rows for MIDs 5, 28 and 12 all start at print order 32.
                j = 32;
                // These rows come only from a table named OS_M_RKACCT02, and its copy is filtered
                // before the loop runs.
                if (_dtExtra != null && _dtExtra.Tables.Count > 0 && _dtExtra.Tables.Contains("OS_M_RKACCT02"))
                {
                    DataTable dtTVNO = _dtExtra.Tables["OS_M_RKACCT02"].Copy();
                    // Keeps only rows with FIELD30 = 'OS' and FIELD07 = 'M'. Setting the filter
                    // throws if either column is missing from the table.
                    dtTVNO.DefaultView.RowFilter = "FIELD30='OS' AND FIELD07='M'";
                    // ToTable builds a new table holding only the rows that pass the filter, so
                    // the loop never sees the rest.
                    dtTVNO = dtTVNO.DefaultView.ToTable();
                    foreach (DataRow r in dtTVNO.Rows)
                    {
                        bool _Mandatory = (dtTVNO.Columns.Contains("FIELD11") ? (r["FIELD11"].Equals("YES") ? true : false) : false);
                        int _ReadOnly = (!dtTVNO.Columns.Contains("FIELD10") ? 0 : (!r["FIELD10"].ToString().Trim().Equals("") ? Convert.ToInt16(r["Field10"]) : 0));
                        // Each kept source row yields three identical rows, for MIDs 5, 28 and 12,
                        // all with the same print order, and j advances once per source row. For
                        // example, two source rows give print orders 32 and 33 in each of the
                        // three MIDs.
                        dtANV03.Rows.Add(5, r["FIELD01"], r["FIELD04"], r["FIELD05"], r["FIELD06"], "", "", "", "", 0, r["FIELD01"].ToString().Trim().ToUpper(), j, "Y", r["FIELD03"].ToString(), "U", "SC", _Mandatory.Equals(true) ? 1 : 0, _ReadOnly);
                        // MID 28 has no row in dtANV02 and gets only these generated rows.
                        dtANV03.Rows.Add(28, r["FIELD01"], r["FIELD04"], r["FIELD05"], r["FIELD06"], "", "", "", "", 0, r["FIELD01"].ToString().Trim().ToUpper(), j, "Y", r["FIELD03"].ToString(), "U", "SC", _Mandatory.Equals(true) ? 1 : 0, _ReadOnly);
                        dtANV03.Rows.Add(12, r["FIELD01"], r["FIELD04"], r["FIELD05"], r["FIELD06"], "", "", "", "", 0, r["FIELD01"].ToString().Trim().ToUpper(), j, "Y", r["FIELD03"].ToString(), "U", "SC", _Mandatory.Equals(true) ? 1 : 0, _ReadOnly);
                        j++;
                    }
                }
                //Adj Call REff Sale
                //ADJ
                dtANV03.Rows.Add(6, "FIELD02", "D", 8, 0, "", "", "", "", 0, "FIELD02", 1, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(6, "FIELD04", "C", 8, 0, "", "", "", "", 0, "FIELD04", 2, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(6, "FIELD99", "C", 2, 0, "", "", "", "", 0, "FIELD99", 3, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(6, "FIELD06", "N", 17, 4, "", "", "", "", 0, "FIELD06", 4, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(6, "FIELD12", "C", 25, 0, "", "", "", "", 0, "FIELD12", 5, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(6, "'{~~RK~~}'", "C", 1, 0, "", "", "", "", 0, "OPR", 6, " ", "", "S", "OSC");
                // Here the GUID join points at RKACCT41.FIELD01, since RKACCT41 is this packet's
                // own table.
                dtANV03.Rows.Add(6, "FIELD03", "C", 32, 0, "RKACCGID", "Field02", "RKACCT41", "FIELD01", 0, "GUID", 7, "C", "", "S", "OSC");
                dtANV03.Rows.Add(6, "FIELD16", "C", 1, 0, "", "", "", "", 0, "FIELD16", 8, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(6, "FIELD05", "C", 8, 0, "", "", "", "", 0, "FIELD05", 9, "Y", "", "S", "SC");
                dtANV03.Rows.Add(6, "FIELD10", "C", 25, 0, "", "", "", "", 0, "FIELD10", 10, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(6, "FIELD11", "D", 8, 0, "", "", "", "", 0, "FIELD11", 11, "Y", "", "S", "SC");
                dtANV03.Rows.Add(6, "FIELD13", "C", 8, 0, "", "", "", "", 0, "FIELD13", 12, "Y", "", "S", "SC");
                dtANV03.Rows.Add(6, "FIELD01", "C", 12, 0, "", "", "", "", 0, "FIELD01", 13, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(6, "FIELD07", "N", 17, 4, "", "", "", "", 0, "FIELD07", 14, "Y", "", "S", "SC");
                dtANV03.Rows.Add(6, "FIELD14", "C", 1, 0, "", "", "", "", 0, "FIELD14", 15, "Y", "", "S", "SC");
                dtANV03.Rows.Add(6, "FIELD31", "C", 8, 0, "", "", "", "", 0, "FIELD31", 16, "Y", "", "S", "SC");
                dtANV03.Rows.Add(6, "FIELD17", "C", 60, 0, "", "", "", "", 0, "RPT41F01", 17, "Y", "", "S", "SC");
                // RPT41F02 reads RKACCM01.Field02, matched on Field01 against RKACCT41.FIELD04.
                dtANV03.Rows.Add(6, "FIELD02", "C", 60, 0, "RKACCM01", "Field01", "RKACCT41", "FIELD04", 0, "RPT41F02", 18, "Y", "", "S", "SC");
                // T41F83 has print order 20 and FIELD98 has 19, so row order and print order
                // differ. FIELD98 is allowed for O only.
                dtANV03.Rows.Add(6, "t41f83", "C", 4, 0, "", "", "", "", 0, "T41F83", 20, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(6, "FIELD98", "C", 2, 0, "", "", "", "", 0, "FIELD98", 19, "Y", "", "S", "O");

                // Generated MID 6 rows start at 22. The expense rows below continue from wherever
                // this loop leaves j, or from 22 if it adds nothing.
                j = 22;
                // Header rows come from OS_H_RKACCT41, filtered to FIELD30 = 'OS' and FIELD07 =
                // 'H'. Each kept row becomes one MID 6 row.
                if (_dtExtra != null && _dtExtra.Tables.Count > 0 && _dtExtra.Tables.Contains("OS_H_RKACCT41"))
                {
                    DataTable dtTVNO = _dtExtra.Tables["OS_H_RKACCT41"].Copy();
                    dtTVNO.DefaultView.RowFilter = "FIELD30='OS' AND FIELD07='H'";
                    dtTVNO = dtTVNO.DefaultView.ToTable();
                    // _Mandatory is declared outside the loop but is set again from FIELD11 for
                    // every row before it is used.
                    bool _Mandatory = false;
                    foreach (DataRow r in dtTVNO.Rows)
                    {
                        _Mandatory = (dtTVNO.Columns.Contains("FIELD11") ? (r["FIELD11"].Equals("YES") ? true : false) : false);
                        int _ReadOnly = (!dtTVNO.Columns.Contains("FIELD10") ? 0 : (!r["FIELD10"].ToString().Trim().Equals("") ? Convert.ToInt16(r["Field10"]) : 0));
                        // Built the same way as the generated MID 3 rows, marked U with allow code
                        // SC. Each source row takes print order j.
                        dtANV03.Rows.Add(6, r["FIELD01"], r["FIELD04"], r["FIELD05"], r["FIELD06"], "", "", "", "", 0, r["FIELD01"].ToString().Trim().ToUpper(), j, "Y", r["FIELD03"].ToString(), "U", "SC", _Mandatory.Equals(true) ? 1 : 0, _ReadOnly);
                        if (_Mandatory.Equals(true))
                        {
                            _Mandatory = false;
                        }
                        j++;
                    }
                }
                // Expense rows come from RKACCM45E without any filter. FIELD53 picks the kind,
                // FIELD54 supplies a name suffix and FIELD02 fills FIELD17. Rows with any other
                // FIELD53 value add nothing, and FIELD53, FIELD54 and FIELD02 must exist as
                // columns.
                if (_dtExtra != null && _dtExtra.Tables.Count > 0 && _dtExtra.Tables.Contains("RKACCM45E"))
                {
                    DataTable dtTVNO = _dtExtra.Tables["RKACCM45E"].Copy();
                    foreach (DataRow r in dtTVNO.Rows)
                    {
                        // Kind F adds three MID 6 rows only: ED (N, 13 and 2), EP (N, 10 and 4)
                        // and EA (C, 8). j is raised before each row. For example, if the header
                        // loop left j at 24, the rows get 25, 26 and 27, and j stays at 27.
                        if (r["FIELD53"].ToString() == "F")
                        {
                            j++;
                            // The source name keeps FIELD54 as stored, while the display name
                            // trims and upper-cases it. For example, a suffix 'ab ' gives source
                            // 'EDab ' and display EDAB. These rows are marked E in FIELD18.
                            dtANV03.Rows.Add(6, "ED" + r["FIELD54"].ToString(), "N", 13, 2, "", "", "", "", 0, "ED" + r["FIELD54"].ToString().Trim().ToUpper(), j, "Y", r["FIELD02"], "E", "SC");
                            j++;
                            dtANV03.Rows.Add(6, "EP" + r["FIELD54"].ToString(), "N", 10, 4, "", "", "", "", 0, "EP" + r["FIELD54"].ToString().Trim().ToUpper(), j, "Y", r["FIELD02"], "E", "SC");
                            j++;
                            dtANV03.Rows.Add(6, "EA" + r["FIELD54"].ToString(), "C", 8, 0, "", "", "", "", 0, "EA" + r["FIELD54"].ToString().Trim().ToUpper(), j, "Y", r["FIELD02"], "E", "SC");
                        }
                        else if (r["FIELD53"].ToString() == "I" || r["FIELD53"].ToString() == "T")
                        {
                            j++;
                            dtANV03.Rows.Add(6, "ED" + r["FIELD54"].ToString(), "N", 13, 2, "", "", "", "", 0, "ED" + r["FIELD54"].ToString().Trim().ToUpper(), j, "Y", r["FIELD02"], "E", "SC");
                            // The MID 12 and MID 5 twins take their print order from the MID 6
                            // counter, not from the counter used for those MIDs' generated rows.
                            dtANV03.Rows.Add(12, "ID" + r["FIELD54"].ToString(), "N", 13, 2, "", "", "", "", 0, "ID" + r["FIELD54"].ToString().Trim().ToUpper(), j, "Y", r["FIELD02"], "E", "SC");
                            dtANV03.Rows.Add(5, "ID" + r["FIELD54"].ToString(), "N", 13, 2, "", "", "", "", 0, "ID" + r["FIELD54"].ToString().Trim().ToUpper(), j, "Y", r["FIELD02"], "E", "SC");
                            j++;
                            dtANV03.Rows.Add(6, "EP" + r["FIELD54"].ToString(), "N", 10, 4, "", "", "", "", 0, "EP" + r["FIELD54"].ToString().Trim().ToUpper(), j, "Y", r["FIELD02"], "E", "SC");
                            dtANV03.Rows.Add(12, "IP" + r["FIELD54"].ToString(), "N", 10, 4, "", "", "", "", 0, "IP" + r["FIELD54"].ToString().Trim().ToUpper(), j, "Y", r["FIELD02"], "E", "SC");
                            dtANV03.Rows.Add(5, "IP" + r["FIELD54"].ToString(), "N", 10, 4, "", "", "", "", 0, "IP" + r["FIELD54"].ToString().Trim().ToUpper(), j, "Y", r["FIELD02"], "E", "SC");
                            j++;
                            dtANV03.Rows.Add(6, "EA" + r["FIELD54"].ToString(), "C", 8, 0, "", "", "", "", 0, "EA" + r["FIELD54"].ToString().Trim().ToUpper(), j, "Y", r["FIELD02"], "E", "SC");
                            dtANV03.Rows.Add(12, "IA" + r["FIELD54"].ToString(), "C", 8, 0, "", "", "", "", 0, "IA" + r["FIELD54"].ToString().Trim().ToUpper(), j, "Y", r["FIELD02"], "E", "SC");
                            dtANV03.Rows.Add(5, "IA" + r["FIELD54"].ToString(), "C", 8, 0, "", "", "", "", 0, "IA" + r["FIELD54"].ToString().Trim().ToUpper(), j, "Y", r["FIELD02"], "E", "SC");
                        }
                    }
                }
                //ANDR03 - Default Value
                dtANV03.Rows.Add(9, "FIELD02", "C", 8, 0, "", "", "", "", 0, "FIELD02", 1, "C", "", "S", "OSC");
                dtANV03.Rows.Add(9, "FIELD03", "C", 10, 0, "RKANV03", "FIELD02", "RKANV02", "FIELD01", 0, "FIELD03", 2, "C", "", "S", "OSC");
                dtANV03.Rows.Add(9, "FIELD04", "C", 10, 0, "RKANV03", "FIELD02", "RKANV02", "FIELD01", 0, "FIELD04", 3, "C", "", "S", "OSC");
                dtANV03.Rows.Add(9, "FIELD05", "N", 4, 0, "RKANV03", "FIELD02", "RKANV02", "FIELD01", 0, "FIELD05", 4, "C", "", "S", "OSC");
                dtANV03.Rows.Add(9, "FIELD06", "N", 4, 0, "RKANV03", "FIELD02", "RKANV02", "FIELD01", 0, "FIELD06", 5, "C", "", "S", "OSC");
                dtANV03.Rows.Add(9, "FIELD07", "C", 8, 0, "RKANV03", "FIELD02", "RKANV02", "FIELD01", 0, "FIELD07", 6, "C", "", "S", "OSC");
                dtANV03.Rows.Add(9, "FIELD08", "C", 10, 0, "RKANV03", "FIELD02", "RKANV02", "FIELD01", 0, "FIELD08", 7, "C", "", "S", "OSC");
                dtANV03.Rows.Add(9, "FIELD09", "C", 8, 0, "RKANV03", "FIELD02", "RKANV02", "FIELD01", 0, "FIELD09", 8, "C", "", "S", "OSC");
                dtANV03.Rows.Add(9, "FIELD10", "C", 10, 0, "RKANV03", "FIELD02", "RKANV02", "FIELD01", 0, "FIELD10", 9, "C", "", "S", "OSC");
                dtANV03.Rows.Add(9, "FIELD11", "N", 4, 0, "RKANV03", "FIELD02", "RKANV02", "FIELD01", 0, "FIELD11", 10, "C", "", "S", "OSC");
                dtANV03.Rows.Add(9, "FIELD12", "C", 15, 0, "RKANV03", "FIELD02", "RKANV02", "FIELD01", 0, "FIELD12", 11, "C", "", "S", "OSC");
                dtANV03.Rows.Add(9, "FIELD15", "N", 4, 0, "RKANV03", "FIELD02", "RKANV02", "FIELD01", 0, "FIELD15", 12, "C", "", "S", "OSC");
                dtANV03.Rows.Add(9, "FIELD16", "C", 1, 0, "RKANV03", "FIELD02", "RKANV02", "FIELD01", 0, "FIELD16", 13, "C", "", "S", "OSC");
                dtANV03.Rows.Add(9, "FIELD17", "C", 1, 0, "RKANV03", "FIELD02", "RKANV02", "FIELD01", 0, "FIELD17", 14, "C", "", "S", "OSC");
                dtANV03.Rows.Add(9, "FIELD18", "C", 1, 0, "RKANV03", "FIELD02", "RKANV02", "FIELD01", 0, "FIELD18", 15, "C", "", "S", "OSC");
                dtANV03.Rows.Add(9, "FIELD20", "N", 1, 0, "RKANV03", "FIELD02", "RKANV02", "FIELD01", 0, "FIELD20", 16, "C", "", "S", "SC");
                dtANV03.Rows.Add(9, "FIELD21", "N", 4, 0, "RKANV03", "FIELD02", "RKANV02", "FIELD01", 0, "FIELD21", 17, "C", "", "S", "SC");
                // MID 13: T40F02 and GUID come from RKACCT40, joined on T40F01 to
                // RKACCT41.FIELD01. The OPR row between them has print order 6.
                dtANV03.Rows.Add(13, "T40F02", "C", 50, 0, "RKACCT40", "T40F01", "RKACCT41", "FIELD01", 0, "T40F02", 1, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(13, "'{~~RK~~}'", "C", 1, 0, "", "", "", "", 0, "OPR", 6, " ", "", "S", "OSC");
                dtANV03.Rows.Add(13, "FIELD03", "C", 32, 0, "RKACCT40", "T40F01", "RKACCT41", "FIELD01", 0, "GUID", 2, "Y", "", "S", "OSC");
                //EMI CHEQUE
                dtANV03.Rows.Add(14, "FIELD02", "C", 20, 0, "", "", "", "", 0, "FIELD02", 1, " ", "", "S", "OSC");
                dtANV03.Rows.Add(14, "FIELD03", "C", 1, 0, "", "", "", "", 0, "FIELD03", 2, " ", "", "S", "OSC");
                dtANV03.Rows.Add(14, "FIELD04", "C", 8, 0, "", "", "", "", 0, "FIELD04", 3, " ", "", "S", "OSC");
                dtANV03.Rows.Add(14, "FIELD05", "C", 1, 0, "", "", "", "", 0, "FIELD05", 4, " ", "", "S", "OSC");
                dtANV03.Rows.Add(14, "FIELD06", "C", 1, 0, "", "", "", "", 0, "FIELD06", 5, " ", "", "S", "OSC");
                dtANV03.Rows.Add(14, "FIELD07", "N", 13, 3, "", "", "", "", 0, "FIELD07", 6, " ", "", "S", "OSC");
                dtANV03.Rows.Add(14, "FIELD08", "C", 10, 0, "", "", "", "", 0, "FIELD08", 7, " ", "", "S", "OSC");
                dtANV03.Rows.Add(14, "FIELD09", "C", 1, 0, "", "", "", "", 0, "FIELD09", 8, " ", "", "S", "OSC");
                dtANV03.Rows.Add(14, "FIELD12", "N", 4, 0, "", "", "", "", 0, "FIELD12", 10, " ", "", "S", "OSC");
                dtANV03.Rows.Add(14, "FIELD14", "C", 1, 0, "", "", "", "", 0, "FIELD14", 11, " ", "", "S", "OSC");
                dtANV03.Rows.Add(14, "FIELD16", "C", 1, 0, "", "", "", "", 0, "FIELD16", 12, " ", "", "S", "OSC");
                dtANV03.Rows.Add(14, "FIELD17", "C", 4, 0, "", "", "", "", 0, "FIELD17", 13, " ", "", "S", "OSC");
                dtANV03.Rows.Add(14, "FIELD21", "C", 2, 0, "", "", "", "", 0, "FIELD21", 14, " ", "", "S", "OSC");
                dtANV03.Rows.Add(14, "FIELD22", "C", 2, 0, "", "", "", "", 0, "FIELD22", 15, " ", "", "S", "OSC");
                dtANV03.Rows.Add(14, "FIELD32", "C", 1, 0, "", "", "", "", 0, "FIELD32", 16, " ", "", "S", "OSC");
                dtANV03.Rows.Add(14, "FIELD53", "C", 1, 0, "", "", "", "", 0, "FIELD53", 17, " ", "", "S", "OSC");
                dtANV03.Rows.Add(14, "FIELD54", "C", 8, 0, "", "", "", "", 0, "FIELD54", 18, " ", "", "S", "OSC");
                dtANV03.Rows.Add(14, "FIELD61", "C", 1, 0, "", "", "", "", 0, "FIELD61", 19, " ", "", "S", "OSC");
                dtANV03.Rows.Add(14, "FIELD62", "C", 8, 0, "", "", "", "", 0, "FIELD62", 20, " ", "", "S", "OSC");
                dtANV03.Rows.Add(14, "FIELD63", "C", 2, 0, "", "", "", "", 0, "FIELD63", 21, " ", "", "S", "OSC");
                dtANV03.Rows.Add(14, "FIELD71", "C", 10, 0, "", "", "", "", 0, "FIELD71", 22, " ", "", "S", "OSC");
                dtANV03.Rows.Add(14, "FIELD75", "C", 1, 0, "", "", "", "", 0, "FIELD75", 23, " ", "", "S", "OSC");
                dtANV03.Rows.Add(14, "FIELD99", "C", 10, 0, "", "", "", "", 0, "FIELD99", 24, " ", "", "S", "OSC");
                dtANV03.Rows.Add(14, "M45F76", "C", 1, 0, "", "", "", "", 0, "M45F76", 25, " ", "", "S", "OSC");
                dtANV03.Rows.Add(14, "M45F84", "C", 5, 0, "", "", "", "", 0, "M45F84", 26, " ", "", "S", "OSC");
                dtANV03.Rows.Add(14, "M45F86", "C", 4, 0, "", "", "", "", 0, "M45F86", 27, " ", "", "S", "OSC");
                dtANV03.Rows.Add(14, "M45F87", "C", 1, 0, "", "", "", "", 0, "M45F87", 28, " ", "", "S", "OSC");
                dtANV03.Rows.Add(14, "M45F98", "C", 3, 0, "", "", "", "", 0, "M45F98", 29, " ", "", "S", "OSC");
                dtANV03.Rows.Add(14, "FIELD56", "C", 1, 0, "", "", "", "", 0, "FIELD56", 30, " ", "", "S", "OSC");
                //EMI IND
                dtANV03.Rows.Add(15, "FIELD01", "C", 8, 0, "", "", "", "", 0, "FIELD01", 1, " ", "", "S", "OSC");
                dtANV03.Rows.Add(15, "FIELD02", "C", 20, 0, "", "", "", "", 0, "FIELD02", 2, " ", "", "S", "OSC");
                dtANV03.Rows.Add(15, "FIELD05", "C", 1, 0, "", "", "", "", 0, "FIELD05", 3, " ", "", "S", "OSC");
                dtANV03.Rows.Add(15, "FIELD09", "C", 1, 0, "", "", "", "", 0, "FIELD09", 4, " ", "", "S", "OSC");
                dtANV03.Rows.Add(15, "FIELD10", "C", 1, 0, "", "", "", "", 0, "FIELD10", 5, " ", "", "S", "OSC");
                dtANV03.Rows.Add(15, "FIELD20", "C", 1, 0, "", "", "", "", 0, "FIELD20", 6, " ", "", "S", "OSC");
                dtANV03.Rows.Add(15, "FIELD21", "C", 2, 0, "", "", "", "", 0, "FIELD21", 7, " ", "", "S", "OSC");
                dtANV03.Rows.Add(15, "FIELD22", "C", 2, 0, "", "", "", "", 0, "FIELD22", 8, " ", "", "S", "OSC");
                dtANV03.Rows.Add(15, "FIELD32", "C", 1, 0, "", "", "", "", 0, "FIELD32", 9, " ", "", "S", "OSC");
                dtANV03.Rows.Add(15, "FIELD99", "C", 10, 0, "", "", "", "", 0, "FIELD99", 10, " ", "", "S", "OSC");
                dtANV03.Rows.Add(15, "M45F81", "C", 1, 0, "", "", "", "", 0, "M45F81", 11, " ", "", "S", "OSC");
                dtANV03.Rows.Add(15, "M45F98", "C", 3, 0, "", "", "", "", 0, "M45F98", 12, " ", "", "S", "OSC");
                // MID 16 rows describe M13 columns. The numeric ones use length 10 with 4
                // decimals, except M13F11 and M13F12, which use 14.
                dtANV03.Rows.Add(16, "M13F01", "C", 4, 0, "", "", "", "", 0, "M13F01", 1, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(16, "M13F02", "C", 25, 0, "", "", "", "", 0, "M13F02", 2, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(16, "M13F03", "C", 1, 0, "", "", "", "", 0, "M13F03", 3, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(16, "M13F04", "N", 10, 4, "", "", "", "", 0, "M13F04", 4, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(16, "M13F05", "N", 10, 4, "", "", "", "", 0, "M13F05", 5, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(16, "M13F06", "N", 10, 4, "", "", "", "", 0, "M13F06", 6, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(16, "M13F07", "N", 10, 4, "", "", "", "", 0, "M13F07", 7, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(16, "M13F08", "N", 10, 4, "", "", "", "", 0, "M13F08", 8, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(16, "M13F09", "N", 10, 4, "", "", "", "", 0, "M13F09", 9, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(16, "M13F10", "C", 1, 0, "", "", "", "", 0, "M13F10", 10, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(16, "M13F11", "N", 14, 4, "", "", "", "", 0, "M13F11", 11, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(16, "M13F12", "N", 14, 4, "", "", "", "", 0, "M13F12", 12, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(16, "'{~~RK~~}'", "C", 1, 0, "", "", "", "", 0, "OPR", 13, " ", "", "S", "OSC");

                // MID 17 rows describe M14 columns in print order 1 to 9, followed by the OPR row
                // at 10.
                dtANV03.Rows.Add(17, "M14F01", "C", 4, 0, "", "", "", "", 0, "M14F01", 1, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(17, "M14F02", "C", 30, 0, "", "", "", "", 0, "M14F02", 2, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(17, "M14F03", "C", 1, 0, "", "", "", "", 0, "M14F03", 3, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(17, "M14F04", "C", 8, 0, "", "", "", "", 0, "M14F04", 4, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(17, "M14F05", "C", 30, 0, "", "", "", "", 0, "M14F05", 5, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(17, "M14F06", "C", 30, 0, "", "", "", "", 0, "M14F06", 6, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(17, "M14F07", "C", 1, 0, "", "", "", "", 0, "M14F07", 7, "Y", "", "S", "OSC");
                // M14F08 is the only row in this block with 2 decimals.
                dtANV03.Rows.Add(17, "M14F08", "N", 5, 2, "", "", "", "", 0, "M14F08", 8, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(17, "M14F10", "N", 10, 4, "", "", "", "", 0, "M14F10", 9, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(17, "'{~~RK~~}'", "C", 1, 0, "", "", "", "", 0, "OPR", 10, " ", "", "S", "OSC");
                //RECVIST
                dtANV03.Rows.Add(18, "M18F01", "C", 4, 0, "", "", "", "", 0, "M18F01", 1, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(18, "M18F02", "C", 4, 0, "", "", "", "", 0, "M18F02", 2, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(18, "M18F03", "D", 8, 0, "", "", "", "", 0, "M18F03", 3, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(18, "M18F04", "C", 2, 0, "", "", "", "", 0, "M18F04", 4, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(18, "'{~~RK~~}'", "C", 1, 0, "", "", "", "", 0, "OPR", 5, " ", "", "S", "OSC");
                //YearMaster
                dtANV03.Rows.Add(19, "FIELD01", "D", 8, 0, "", "", "", "", 0, "FIELD01", 1, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(19, "FIELD02", "D", 8, 0, "", "", "", "", 0, "FIELD02", 1, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(19, "FIELD03", "C", 255, 0, "", "", "", "", 0, "FIELD03", 1, "Y", "", "S", "OSC");
                //DEST 
                dtANV03.Rows.Add(20, "FIELD01", "C", 8, 0, "", "", "", "", 0, "FIELD01", 1, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(20, "FIELD02", "C", 25, 0, "", "", "", "", 0, "FIELD02", 2, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(20, "FIELD06", "C", 1, 0, "", "", "", "", 0, "FIELD06", 3, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(20, "FIELD11", "D", 8, 0, "", "", "", "", 0, "FIELD11", 4, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(20, "FIELD12", "D", 8, 0, "", "", "", "", 0, "FIELD12", 5, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(20, "FIELD21", "C", 70, 0, "", "", "", "", 0, "FIELD21", 6, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(20, "FIELD22", "C", 70, 0, "", "", "", "", 0, "FIELD22", 7, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(20, "FIELD25", "C", 1, 0, "", "", "", "", 0, "FIELD25", 8, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(20, "FIELD26", "C", 1, 0, "", "", "", "", 0, "FIELD26", 9, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(20, "FIELD27", "C", 1, 0, "", "", "", "", 0, "FIELD27", 10, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(20, "FIELD28", "C", 1, 0, "", "", "", "", 0, "FIELD28", 11, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(20, "FIELD29", "C", 1, 0, "", "", "", "", 0, "FIELD29", 12, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(20, "M24F15", "C", 8, 0, "", "", "", "", 0, "M24F15", 13, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(20, "M24F16", "C", 8, 0, "", "", "", "", 0, "M24F16", 14, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(20, "M24F17", "C", 50, 0, "", "", "", "", 0, "M24F17", 15, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(20, "M24F18", "C", 1, 0, "", "", "", "", 0, "M24F18", 16, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(20, "M24F19", "C", 1, 0, "", "", "", "", 0, "M24F19", 17, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(20, "M24F20", "N", 2, 0, "", "", "", "", 0, "M24F20", 18, "Y", "", "S", "OSC");
                // The GUID join points at RKACCM24.Field01, this packet's own table.
                dtANV03.Rows.Add(20, "FIELD03", "C", 32, 0, "RKACCGID", "Field02", "RKACCM24", "Field01", 0, "GUID", 19, "C", "", "S", "OSC");
                dtANV03.Rows.Add(20, "'{~~RK~~}'", "C", 1, 0, "", "", "", "", 0, "OPR", 20, " ", "", "S", "OSC");
                //DEST DETAIL
                dtANV03.Rows.Add(21, "FIELD01", "C", 24, 0, "", "", "", "", 0, "FIELD01", 1, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(21, "FIELD02", "C", 24, 0, "", "", "", "", 0, "FIELD02", 2, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(21, "FIELD03", "N", 13, 4, "", "", "", "", 0, "FIELD03", 3, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(21, "FIELD04", "N", 13, 4, "", "", "", "", 0, "FIELD04", 4, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(21, "FIELD05", "N", 13, 4, "", "", "", "", 0, "FIELD05", 5, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(21, "FIELD24", "C", 2, 0, "", "", "", "", 0, "FIELD24", 6, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(21, "FIELD01", "C", 8, 0, "RKACCM24", "FIELD01", "RKACCM25", "FIELD31", 0, "FIELD31", 7, "Y", "", "S", "OSC");
                dtANV03.Rows.Add(21, "'{~~RK~~}'", "C", 1, 0, "", "", "", "", 0, "OPR", 7, " ", "", "S", "OSC");
                //AM05 Request
                dtANV03.Rows.Add(22, "''", "C", 12, 0, "", "", "", "", 0, "am05f00", 1, "Y", "", "S", "O");
                dtANV03.Rows.Add(22, "''", "D", 8, 0, "", "", "", "", 0, "am05f01", 2, "Y", "", "S", "O");
                dtANV03.Rows.Add(22, "''", "C", 18, 0, "", "", "", "", 0, "am05f02", 3, "Y", "", "S", "O");
                dtANV03.Rows.Add(22, "''", "C", 32, 0, "", "", "", "", 0, "am05f03", 4, "Y", "", "S", "O");
                dtANV03.Rows.Add(22, "''", "C", 1, 0, "", "", "", "", 0, "am05f04", 5, "Y", "", "S", "O");
                dtANV03.Rows.Add(22, "''", "C", 1, 0, "", "", "", "", 0, "am05f05", 6, "Y", "", "S", "O");
                dtANV03.Rows.Add(22, "''", "C", 12, 0, "", "", "", "", 0, "am05f06", 7, "Y", "", "S", "O");
                dtANV03.Rows.Add(22, "''", "C", 12, 0, "", "", "", "", 0, "am05f07", 8, "Y", "", "S", "O");
                dtANV03.Rows.Add(22, "''", "C", 1, 0, "", "", "", "", 0, "am05f08", 9, "Y", "", "S", "O");
                dtANV03.Rows.Add(22, "''", "D", 8, 0, "", "", "", "", 0, "am05f09", 10, "Y", "", "S", "O");
                dtANV03.Rows.Add(22, "''", "C", 200, 0, "", "", "", "", 0, "am05f10", 11, "Y", "", "S", "O");
                dtANV03.Rows.Add(22, "''", "C", 12, 0, "", "", "", "", 0, "am05f11", 12, "Y", "", "S", "O");


                // From PACKETNAME onward, every row keeps print order 12, the same as am05f11.
                dtANV03.Rows.Add(22, "''", "C", 10, 0, "", "", "", "", 0, "PACKETNAME", 12, "Y", "", "S", "O");
                dtANV03.Rows.Add(22, "''", "C", 1, 0, "", "", "", "", 0, "ACTIONTYPE", 12, "Y", "", "S", "O");
                dtANV03.Rows.Add(22, "''", "C", 1, 0, "", "", "", "", 0, "PACKETTYPE", 12, "Y", "", "S", "O");
                dtANV03.Rows.Add(22, "''", "C", 2, 0, "", "", "", "", 0, "CURRENTYEAR", 12, "Y", "", "S", "O");
                dtANV03.Rows.Add(22, "''", "C", 32, 0, "", "", "", "", 0, "TNODE", 12, "Y", "", "S", "O");
                dtANV03.Rows.Add(22, "''", "C", 16, 0, "", "", "", "", 0, "_CODE", 12, "Y", "", "S", "O");
                dtANV03.Rows.Add(22, "''", "C", 32, 0, "", "", "", "", 0, "_CODEGUID", 12, "Y", "", "S", "O");
                dtANV03.Rows.Add(22, "''", "C", 10, 0, "", "", "", "", 0, "R02F05", 12, "Y", "", "S", "O");

                //TCS
                dtANV03.Rows.Add(23, "FIELD01", "C", 12, 0, "", "", "", "", 0, "FIELD01", 1, "Y", "", "S", "SC");
                dtANV03.Rows.Add(23, "FIELD02", "C", 60, 0, "", "", "", "", 0, "FIELD02", 2, "Y", "", "S", "SC");
                dtANV03.Rows.Add(23, "FIELD05", "C", 25, 0, "", "", "", "", 0, "FIELD05", 5, "Y", "", "S", "SC");
                dtANV03.Rows.Add(23, "FIELD06", "C", 30, 0, "", "", "", "", 0, "FIELD06", 6, "Y", "", "S", "SC");
                dtANV03.Rows.Add(23, "FIELD07", "C", 30, 0, "", "", "", "", 0, "FIELD07", 7, "Y", "", "S", "SC");
                dtANV03.Rows.Add(23, "FIELD08", "C", 30, 0, "", "", "", "", 0, "FIELD08", 8, "Y", "", "S", "SC");
                dtANV03.Rows.Add(23, "FIELD10", "C", 10, 0, "", "", "", "", 0, "FIELD10", 9, "Y", "", "S", "SC");
                dtANV03.Rows.Add(23, "FIELD11", "C", 20, 0, "", "", "", "", 0, "FIELD11", 10, "Y", "", "S", "SC");
                dtANV03.Rows.Add(23, "T08F12", "C", 25, 0, "", "", "", "", 0, "T08F12", 11, "Y", "", "S", "SC");
                dtANV03.Rows.Add(23, "T08F13", "C", 15, 0, "", "", "", "", 0, "T08F13", 12, "Y", "", "S", "SC");
                dtANV03.Rows.Add(23, "T08F16", "C", 12, 0, "", "", "", "", 0, "T08F16", 13, "Y", "", "S", "SC");
                dtANV03.Rows.Add(23, "T08F17", "C", 1, 0, "", "", "", "", 0, "T08F17", 14, "Y", "", "S", "SC");
                dtANV03.Rows.Add(23, "T08F19", "C", 1, 0, "", "", "", "", 0, "T08F19", 16, "Y", "", "S", "SC");
                // This GUID row uses a single space as its source and a blank FIELD16, and it has
                // no RKACCGID join, unlike the GUID rows of other MIDs.
                dtANV03.Rows.Add(23, " ", "C", 32, 0, "", "", "", "", 0, "GUID", 17, " ", "", "S", "SC");

                //Register
                dtANV03.Rows.Add(24, "FIELD01", "C", 12, 0, "", "", "", "", 0, "FIELD01", 1, "Y", "", "S", "O");
                dtANV03.Rows.Add(24, "FIELD98", "C", 2, 0, "", "", "", "", 0, "FIELD98", 2, "Y", "", "S", "O");
                dtANV03.Rows.Add(24, "FIELD04", "C", 8, 0, "", "", "", "", 0, "FIELD04", 3, "Y", "", "S", "O");
                dtANV03.Rows.Add(24, "FIELD14", "C", 1, 0, "", "", "", "", 0, "IsAudited", 4, "Y", "", "S", "O");
                // BillAmt is typed C with length 17 and 4 decimals.
                dtANV03.Rows.Add(24, "FIELD06", "C", 17, 4, "", "", "", "", 0, "BillAmt", 5, "Y", "", "S", "O");
                dtANV03.Rows.Add(24, "FIELD02", "C", 8, 0, "", "", "", "", 0, "VDate", 6, "Y", "", "S", "O");
                dtANV03.Rows.Add(24, "FIELD12", "C", 25, 0, "", "", "", "", 0, "BILLNO", 7, "Y", "", "S", "O");
                dtANV03.Rows.Add(24, "FIELD16", "C", 1, 0, "", "", "", "", 0, "CDType", 9, "Y", "", "S", "O");
                // PartyName, GSTNo and CITYName all join on RKACCT41.FIELD04. CITYName reads
                // RKACCM02, while the other two read RKACCM01.
                dtANV03.Rows.Add(24, "FIELD02", "C", 60, 0, "RKACCM01", "FIELD01", "RKACCT41", "FIELD04", 0, "PartyName", 10, "Y", "", "S", "O");
                dtANV03.Rows.Add(24, "M01F05", "C", 15, 0, "RKACCM01", "FIELD01", "RKACCT41", "FIELD04", 0, "GSTNo", 11, "Y", "", "S", "O");
                dtANV03.Rows.Add(24, "FIELD05", "C", 25, 0, "RKACCM02", "FIELD01", "RKACCT41", "FIELD04", 0, "CITYName", 12, "Y", "", "S", "O");
                dtANV03.Rows.Add(24, "'{~~RK~~}'", "C", 1, 0, "", "", "", "", 0, "OPR", 13, " ", "", "S", "O");
                // Added only when ANDROIDIOS is set, matching the packet 25 row in dtANV02. Every
                // row uses _AppCode, which is O, or OC when SOLLARO is set.
                if (Config._mSetup.ANDROIDIOS)
                {
                    dtANV03.Rows.Add(25, "AM06F01", "C", 1, 0, "", "", "", "", 0, "AM06F01", 1, "Y", "", "S", _AppCode);
                    dtANV03.Rows.Add(25, "AM06F02", "C", 12, 0, "", "", "", "", 0, "AM06F02", 2, "Y", "", "S", _AppCode);
                    dtANV03.Rows.Add(25, "AM06F03", "C", 12, 0, "", "", "", "", 0, "AM06F03", 3, "Y", "", "S", _AppCode);
                    dtANV03.Rows.Add(25, "AM06F04", "C", 50, 0, "", "", "", "", 0, "AM06F04", 4, "Y", "", "S", _AppCode);
                    dtANV03.Rows.Add(25, "AM06F05", "C", 1, 0, "", "", "", "", 0, "AM06F05", 5, "Y", "", "S", _AppCode);
                    dtANV03.Rows.Add(25, "AM06F06", "C", 32, 0, "", "", "", "", 0, "AM06F06", 6, "Y", "", "S", _AppCode);
                    dtANV03.Rows.Add(25, "AM06F07", "C", 50, 0, "", "", "", "", 0, "AM06F07", 7, "Y", "", "S", _AppCode);
                    // AM06F08 to AM06F10 share print order 7 with AM06F07.
                    dtANV03.Rows.Add(25, "AM06F08", "C", 5, 0, "", "", "", "", 0, "AM06F08", 7, "Y", "", "S", _AppCode);
                    dtANV03.Rows.Add(25, "AM06F09", "C", 2, 0, "", "", "", "", 0, "AM06F09", 7, "Y", "", "S", _AppCode);
                    dtANV03.Rows.Add(25, "AM06F10", "C", 2, 0, "", "", "", "", 0, "AM06F10", 7, "Y", "", "S", _AppCode);
                }
                //Field Help
                dtANV03.Rows.Add(26, "FIELD01", "C", 80, 0, "", "", "", "", 0, "FIELD01", 1, "C", "", "S", "SC");
                dtANV03.Rows.Add(26, "'{~~RK~~}'", "C", 1, 0, "", "", "", "", 0, "OPR", 2, " ", "", "S", "SC");
            }
        }
    }
}
