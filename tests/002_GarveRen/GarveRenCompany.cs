using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using GarveRen;

namespace Enterprise.Tests.GarveRen
{
    /// <summary>
    /// A company folder (and its YR25 year) with the setup and data tables the packet engine reads:
    /// the RKSYS17 links of accounts, products and sales vouchers, their GUID setup (SOLMEZA02) and
    /// line keys (RKSYS14).
    /// </summary>
    public class GarveRenCompany : IDisposable
    {
        public readonly string Folder, Year;

        public GarveRenCompany(string name, bool withData)
        {
            Folder = Path.Combine(Path.GetTempPath(), "gr" + Guid.NewGuid().ToString("N"));
            Year = Directory.CreateDirectory(Path.Combine(Folder, "YR25")).FullName;
            Exec(Folder,
                "CREATE TABLE RKACCM00.DBF (FIELD01 C(10), FIELD02 C(40), FIELD03 C(32))",
                "CREATE TABLE RKACCGID.DBF (FIELD01 C(10), FIELD02 C(60), FIELD03 C(32), FIELD04 C(2), FIELD05 C(1), GIDF07 C(2))",
                "CREATE TABLE RKCMPMEI.DBF (MEIF01 C(2), MEIF02 C(32), MEIF03 C(40), MEIF04 T, MEIF05 T)",
                "CREATE TABLE RKSYS17.DBF (S17F00 C(6), S17F01 C(10), S17F02 C(10), S17F03 C(30), S17F04 C(30), S17F06 C(1), S17F09 C(60), S17F11 L, S17F12 L, S17F13 C(60), S17F14 L, S17F16 C(5), S17F17 C(1), S17F18 C(60), S17F20 C(5))",
                "CREATE TABLE RKSYS14.DBF (FIELD01 C(10), FIELD02 C(10), FIELD05 C(1), FIELD07 C(30), FIELD08 C(30))",
                "CREATE TABLE SOLMEZA02.DBF (SY2F03 C(10), SY2F04 C(30), SY2F12 N(3), SY2F13 C(10), SY2F16 C(30), SY2F18 C(1))",
                "CREATE TABLE SOLMEZA03.DBF (SY3F01 C(10), SY3F02 C(10), SY3F03 C(10), SY3F04 C(10), SY3F05 C(10), SY3F06 C(10), SY3F07 C(10), SY3F08 C(10))",
                "INSERT INTO RKACCM00 (FIELD01, FIELD02, FIELD03) VALUES ('C1', '" + name + "', '" + Guid.NewGuid().ToString("N").ToUpper() + "')",
                "INSERT INTO SOLMEZA02 (SY2F03, SY2F04, SY2F12, SY2F13) VALUES ('RKACCM01', 'FIELD01', 8, 'YRM01')",
                "INSERT INTO SOLMEZA02 (SY2F03, SY2F04, SY2F12, SY2F13) VALUES ('RKACCM21', 'FIELD01', 8, 'YRM21')",
                "INSERT INTO SOLMEZA02 (SY2F03, SY2F04, SY2F12, SY2F13) VALUES ('RKACCT41', 'FIELD01', 12, 'YRT41')",
                "INSERT INTO RKSYS14 (FIELD01, FIELD07) VALUES ('RKACCT01', 'FIELD01')",
                "INSERT INTO RKSYS14 (FIELD01, FIELD07) VALUES ('RKACCT02', 'FIELD01')",
                Link("Q001", "RKACCM01", "RKACCM01", "FIELD01", true, false, "", "", "M01"),
                Link("Q002", "RKACCM21", "RKACCM21", "FIELD01", true, false, "", "", "M21"),
                Link("Q003", "RKACCT41", "RKACCT41", "FIELD01", true, false, "", "", "T41"),
                Link("Q004", "RKACCT41", "RKACCM01", "FIELD04", true, true, "", "V", "T41"),
                Link("Q005", "RKACCT41", "RKACCT01", "FIELD01", false, true, "", "", "T41"),
                Link("Q006", "RKACCT41", "RKACCT02", "FIELD01", false, true, "", "", "T41"),
                Link("Q007", "RKACCT01", "RKACCM01", "FIELD03", true, true, "", "V", "T41"),
                Link("Q008", "RKACCT01", "RKACCT41", "FIELD01", true, false, "", "", "T41"),
                Link("Q009", "RKACCT02", "RKACCM21", "FIELD03", true, true, "", "V", "T41"),
                Link("Q010", "RKACCT02", "RKACCT41", "FIELD01", true, false, "", "", "T41"),
                Link("Q011", "RKACCT41", "RKACCT05", "FIELD01", false, true, "m.oYear._BILLTOBIL", "", "T41"));
            Exec(Folder, "INSERT INTO RKCMPMEI (MEIF01, MEIF02, MEIF03) SELECT '01', FIELD03, FIELD02 FROM RKACCM00");

            Exec(Year,
                "CREATE TABLE RKSYS10.DBF (FIELD01 C(2), FIELD06 C(1), FIELD07 C(1), FIELD10 C(1), FIELD25 C(2))",
                "CREATE TABLE RKSYSF02.DBF (FIELD01 C(10), FIELD02 C(10), FIELD04 C(10), FIELD05 C(10), FIELD13 C(1))",
                "CREATE TABLE RKACCM01.DBF (FIELD01 C(8), FIELD02 C(40), FIELD08 C(1), M01F03 C(1))",
                "CREATE TABLE RKACAMB1.DBF (MB1F01 C(8), MB1F90 N(14,2), MB1F97 N(14,2), MB1F98 N(14,2), MB1F99 N(14,2))",
                "CREATE TABLE RKACCM21.DBF (FIELD01 C(8), FIELD02 C(40), FIELD76 C(8), FIELD77 C(8), PUV006 C(8))",
                "CREATE TABLE RKACPMB2.DBF (MB2F01 C(8), MB2F80 N(14,3), MB2F94 N(14,3), MB2F96 N(14,3), MB2F98 N(14,3))",
                "CREATE TABLE RKACCT41.DBF (FIELD01 C(12), FIELD02 D, FIELD04 C(8), FIELD05 C(8), FIELD12 C(10), FIELD13 C(10), FIELD14 C(1), FIELD16 C(1), FIELD82 C(2), FIELD22 C(12), FIELD31 C(8), FIELD75 C(1), FIELD98 C(2))",
                "CREATE TABLE RKACCT01.DBF (FIELD01 C(12), FIELD03 C(8), FIELD05 N(12,2), FIELD06 C(1), FIELD09 C(4), FIELD22 D, FIELD75 C(1))",
                "CREATE TABLE RKACCT02.DBF (FIELD01 C(12), FIELD03 C(8), FIELD04 C(1), FIELD85 C(1), FIELD86 C(1), FIELD06 N(12,3), FIELD08 N(12,2), FIELD09 C(4), FIELD11 C(8), FIELD12 C(8), FIELD13 C(12), FIELD14 C(12), FIELD16 C(8), FIELD20 C(8), FIELD27 C(8), FIELD40 C(12), FIELD99 C(2))",
                "CREATE TABLE RKACCM41.DBF (FIELD01 C(10), FIELD04 C(1), FIELD10 N(5), FIELD31 C(10), FIELD91 L)",
                "CREATE TABLE RKACCM45.DBF (FIELD01 C(10), FIELD21 C(2), FIELD22 C(10), FIELD32 C(1), FIELD53 C(1), FIELD54 C(5))",
                "CREATE TABLE RKACCT95.DBF (FIELD01 C(12))",
                "CREATE TABLE RKACCF02.DBF (FIELD01 C(8), FIELD13 M)",
                "CREATE TABLE RKACCM02.DBF (FIELD01 C(8))",
                "CREATE TABLE RKACCM11.DBF (FIELD01 C(8), FIELD04 C(8), FIELD05 C(8), FIELD14 C(1), FIELD25 C(8), FIELD27 C(8), FIELD28 C(8))",
                "CREATE TABLE RKACCM12.DBF (M12F01 C(8))",
                "CREATE TABLE RKACCM22.DBF (FIELD01 C(10), FIELD02 C(8))",
                "CREATE TABLE RKACCM48.DBF (FIELD01 C(8), FIELD04 C(1), FIELD10 C(8))",
                "CREATE TABLE RKACCMDI.DBF (MDIF01 C(8))",
                "CREATE TABLE RKACCT50.DBF (FIELD01 C(8))",
                "CREATE TABLE RKYRIMG.DBF (FIELD01 C(10), FIELD03 C(12), FIELD04 C(8))",
                "CREATE TABLE RKYRMM.DBF (FIELD01 C(10), FIELD02 M, FIELD03 C(8))",
                "CREATE TABLE RKACCT49.DBF (T49F00 C(1), T49F01 C(12), T49F02C C(20), T49F02D D)",
                "CREATE TABLE RKACCT52.DBF (T52F01 C(12), T52F75 C(1))",
                "CREATE TABLE RKACCT53.DBF (T53F01 C(12), T53F02 D, T53F03 D)",
                "CREATE TABLE RKACCT08.DBF (FIELD01 C(12))",
                "CREATE TABLE RKACCT12.DBF (T12FLD02 C(3), T12FLD04 C(16), T12FLD06 C(16))",
                "CREATE TABLE RKACCT51.DBF (T51F00 C(1), T51F01 C(12), T51F09 C(4))",
                "CREATE TABLE RKACCMXX.DBF (FIELD00 C(30))",
                "CREATE TABLE RKACCZ01.DBF (ZM01F01 C(10), ZM01F02 C(10), ZM01F03 C(12), ZM01F04 C(60), ZM01F05 C(10), ZM01F06 C(1), ZM01F07 C(4), ZM01F08 C(10), ZM01F09 C(10), ZM01F10 L, ZM01F11 L, ZM01F12 N(10), ZM01F13 T, ZM01F14 N(5))",
                "CREATE TABLE RKZC01.DBF (ZC01F01 C(10), ZC01F02 C(60), ZC01F03 C(2), ZC01F04 C(60), ZC01F05 C(15), ZC01F06 N(10))",
                "INSERT INTO RKSYS10 (FIELD01, FIELD06, FIELD07, FIELD25) VALUES ('SS', 'Y', 'Y', 'SS')");
            if (!withData)
                return;
            Exec(Year,
                "INSERT INTO RKACCM01 (FIELD01, FIELD02) VALUES ('AP000001', 'Ramesh Traders')",
                "INSERT INTO RKACCM01 (FIELD01, FIELD02) VALUES ('AS000001', 'Sales Account')",
                "INSERT INTO RKACCM01 (FIELD01, FIELD02) VALUES ('AU000001', 'Unused Account')",
                "INSERT INTO RKACAMB1 (MB1F01, MB1F90, MB1F97, MB1F98, MB1F99) VALUES ('AP000001', 0, 0, 500, -500)",
                "INSERT INTO RKACCM21 (FIELD01, FIELD02) VALUES ('IC000001', 'Cotton Fabric')",
                "INSERT INTO RKACCT41 (FIELD01, FIELD02, FIELD04, FIELD12, FIELD14, FIELD75, FIELD98) VALUES ('SS0000000001', {^2025-05-02}, 'AP000001', 'S1', '', '0', 'SS')",
                "INSERT INTO RKACCT01 (FIELD01, FIELD03, FIELD05, FIELD06, FIELD09) VALUES ('SS0000000001', 'AP000001', 500, 'D', '0001')",
                "INSERT INTO RKACCT01 (FIELD01, FIELD03, FIELD05, FIELD06, FIELD09) VALUES ('SS0000000001', 'AS000001', 500, 'C', '0002')",
                "INSERT INTO RKACCT02 (FIELD01, FIELD03, FIELD06, FIELD08, FIELD09, FIELD12, FIELD99) VALUES ('SS0000000001', 'IC000001', 10, 500, '0001', 'AS000001', 'SS')");
        }

        static string Link(string id, string from, string to, string field, bool replace, bool walk, string condition, string usage, string group)
        {
            return string.Format("INSERT INTO RKSYS17 (S17F00, S17F01, S17F02, S17F03, S17F11, S17F12, S17F13, S17F16, S17F20) VALUES ('{0}', '{1}', '{2}', '{3}', {4}, {5}, '{6}', '{7}', '{8}')",
                id, from, to, field, replace ? ".T." : ".F.", walk ? ".T." : ".F.", condition, usage, group);
        }

        public GlobalDataHolder Open()
        {
            return new GlobalDataHolder(Folder, Year);
        }

        public static void Exec(string folder, params string[] sqls)
        {
            using (var con = new OleDbConnection("Provider=vfpoledb;Data Source=" + folder))
            {
                con.Open();
                foreach (string sql in sqls)
                    using (var cmd = new OleDbCommand(sql, con))
                        cmd.ExecuteNonQuery();
            }
        }

        public static DataTable Query(string folder, string sql)
        {
            var dt = new DataTable();
            using (var con = new OleDbConnection("Provider=vfpoledb;Data Source=" + folder))
            using (var da = new OleDbDataAdapter(sql, con))
                da.Fill(dt);
            return dt;
        }

        public void Dispose()
        {
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
