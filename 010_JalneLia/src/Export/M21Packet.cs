/*
 * Runs the packet's stored query the same way as the other master packets, then can replace the
 * LIV_STK column with a live stock figure. The query's "{~~RK~~}" marker becomes the operation
 * code, and FIELD05 and FIELD04 build the WHERE clause. Duplicate rows are removed. Live stock is
 * filled only when the setup's LIVESTK flag is on, the result has a LIV_STK column and the
 * operation is not a delete.
 */
using System.Collections.Generic;
using System.Data;
using JalneLia.Class;

namespace JalneLia.Export
{
	public class M21Packet : MPacket
	{
		/// <summary>
		/// Supplies the current year for the account table path and the setup flag that enables
		/// live stock.
		/// </summary>
		private SyncConfig config;

		public M21Packet(SyncConfig objconfig)
		{
			config = objconfig;
		}

		public DataTable GeneratePacket(DbHandler dbh, MobileDataTable mPacket, string _condition, string OPR, string P_GUID, string APP)
		{
			DataTable dataTable = new DataTable();
			string text = mPacket._query;
			text = text.Replace("{~~RK~~}", OPR);
			string text2 = "";
			if (!GlobalClass.IsBlankEmptyNull(mPacket._table.FIELD05))
			{
				text2 = " Where " + mPacket._table.FIELD05.Trim();
			}
			if (!GlobalClass.IsBlankEmptyNull(_condition) && !GlobalClass.IsBlankEmptyNull(mPacket._table.FIELD04) && !GlobalClass.IsBlankEmptyNull(text2))
			{
				text2 = string.Format(text2 + " AND " + mPacket._table.FIELD04, _condition.Replace("'", "''"));
			}
			else if (!GlobalClass.IsBlankEmptyNull(_condition) && !GlobalClass.IsBlankEmptyNull(mPacket._table.FIELD04))
			{
				text2 = string.Format(" WHERE " + mPacket._table.FIELD04, _condition.Replace("'", "''"));
			}
			dbh.conManager.GetData(text + text2, ref dataTable);
			// A delete sends one row in the query's column layout, with FIELD01 holding the
			// condition and OPR the operation.
			if (OPR == "D")
			{
				dataTable = dataTable.Clone();
				DataRow dataRow = dataTable.NewRow();
				dataRow["FIELD01"] = _condition;
				dataRow["OPR"] = OPR;
				dataTable.Rows.Add(dataRow);
			}
			List<string> list = new List<string>();
			foreach (DataColumn column in dataTable.Columns)
			{
				list.Add(column.ColumnName);
			}
			dataTable = dataTable.DefaultView.ToTable(true, list.ToArray());
			if (config._mSetup.LIVESTK && dataTable.Columns.Contains("LIV_STK") && OPR != "D")
			{
				foreach (DataRow item in dataTable.AsEnumerable())
				{
					string text3 = item["FIELD01"].ToString();
					// Field98 must come back as a decimal, because the cast is a direct unboxing.
					decimal num = (decimal)item["Field98"];
					DataTable dataTable2 = new DataTable();
					// Sums Field06 over rows of the current year's RKACCT02 whose trimmed Field03
					// equals this row's FIELD01 and whose Field99 is 'OS' and Field51 is 'P';
					// quotes in the code are doubled.
					dbh.conManager.GetData(" Select Sum(Field06) As TQ From YR" + config.CurrentYear + "\\RKACCT02 where Trim(Field03) = '" + text3.Trim().Replace("'", "''") + "' And Field99 = 'OS' And Field51 = 'P' ", ref dataTable2);
					if (dataTable2.Rows.Count > 0)
					{
						// An empty sum, as when no row matches, counts as zero. For example,
						// Field98 100 and a sum of 30 give LIV_STK 70.
						decimal num2 = ((dataTable2.Rows.Count > 0 && dataTable2.Rows[0][0].ToString().Trim().Length > 0) ? ((decimal)dataTable2.Rows[0][0]) : decimal.Zero);
						item["LIV_STK"] = num - num2;
					}
				}
			}
			return dataTable;
		}
	}
}
