/*
 * Builds the settings packet as a two-column key/value table, where FIELD01 holds a fixed code and
 * FIELD02 its value. Every value comes from the CompanySetup given to the constructor, the static
 * MR class, the clock or the running assembly. No database query is made, and no argument of
 * GeneratePacket is read. Flags are sent as 1 or 0, and both date rows carry today's date as
 * day/month/year text. The order of the rows is fixed by the order of the Add calls.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using JalneLia.Class;

namespace JalneLia.Export
{
	internal class C01Packet : MPacket
	{
		/// <summary>
		/// Company settings captured at construction; each call of GeneratePacket reads them as
		/// they are at that moment.
		/// </summary>
		private CompanySetup cs;

		public C01Packet(CompanySetup _cs)
		{
			cs = _cs;
		}

		public DataTable GeneratePacket(DbHandler dbh, MobileDataTable mPacket, string _condition, string OPR, string P_GUID, string APP)
		{
			DataTable dataTable = new DataTable();
			dataTable.Columns.Add("FIELD01");
			dataTable.Columns.Add("FIELD02");
			dataTable.Rows.Add("C0001", cs._DEC1);
			dataTable.Rows.Add("C0002", cs._DEC2);
			dataTable.Rows.Add("C0003", cs._DECR);
			dataTable.Rows.Add("C0004", cs._DECA);
			dataTable.Rows.Add("C0005", cs._DECM);
			dataTable.Rows.Add("C0006", cs._UNIT1);
			dataTable.Rows.Add("C0007", cs._UNIT2);
			// C0008 and C0009 both get the local date, formatted with two-digit day and month and
			// a four-digit year.
			dataTable.Rows.Add("C0008", DateTime.Now.ToString("dd/MM/yyyy"));
			dataTable.Rows.Add("C0009", DateTime.Now.ToString("dd/MM/yyyy"));
			dataTable.Rows.Add("C0010", cs.lCode);
			dataTable.Rows.Add("C0011", cs._SSInvReq ? 1 : 0);
			dataTable.Rows.Add("C0012", cs.CompanyGSTStateCode);
			dataTable.Rows.Add("C0013", cs._GEGS0008 ? 1 : 0);
			dataTable.Rows.Add("C0014", cs._GE000235 ? 1 : 0);
			dataTable.Rows.Add("C0015", cs._GE000132 ? 1 : 0);
			dataTable.Rows.Add("C0016", cs._GEGS0024 ? 1 : 0);
			dataTable.Rows.Add("C0017", cs._SPOS0097);
			dataTable.Rows.Add("C0018", cs._SPOS0098);
			dataTable.Rows.Add("C0019", cs._SPS00032);
			dataTable.Rows.Add("C0020", cs._GE000133);
			dataTable.Rows.Add("C0021", cs._SPOS0034);
			// When C0021 is "D" or "Y" and C0022 has no value of its own, a fixed '#'-separated
			// list is sent in its place; any other C0021 sends C0022 unchanged, even if empty.
			if (cs._SPOS0034 == "D" || cs._SPOS0034 == "Y")
			{
				if (string.IsNullOrEmpty(cs._SPOS0036))
				{
					dataTable.Rows.Add("C0022", "E001#E010#E011#E013");
				}
				else
				{
					dataTable.Rows.Add("C0022", cs._SPOS0036);
				}
			}
			else
			{
				dataTable.Rows.Add("C0022", cs._SPOS0036);
			}
			dataTable.Rows.Add("C0023", cs._PLDS0001);
			dataTable.Rows.Add("C0024", cs._SPOS0041);
			dataTable.Rows.Add("C0025", cs._RG000080);
			dataTable.Rows.Add("C0026", cs._RG000081);
			dataTable.Rows.Add("RadheShyam", cs.RadheShyam);
			dataTable.Rows.Add("LRGIMG", cs.LRGIMG);
			dataTable.Rows.Add("ANDROIDIOS", cs.ANDROIDIOS);
			dataTable.Rows.Add("TREADGOODS", cs._TREADGOOD);
			dataTable.Rows.Add("IDOLPLAST", cs.IDOLPLAST);
			dataTable.Rows.Add("ANDRPLST", cs.ANDRPLST);
			dataTable.Rows.Add("CLSQTY", cs.CLSQTY);
			dataTable.Rows.Add("Con_Group_Filter", MR.Con_Group_Filter);
			// The version is read from the file version resource of the assembly this code runs
			// in.
			dataTable.Rows.Add("ProductVersion", FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion);
			return dataTable;
		}
	}
}
