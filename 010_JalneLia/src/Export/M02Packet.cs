/*
 * Runs the packet's stored query, with "{~~RK~~}" replaced by the operation code, and returns its
 * distinct rows. FIELD05 of the packet definition sets a fixed WHERE clause. FIELD04 is a format
 * pattern whose {0} receives the condition.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JalneLia.Class;

namespace JalneLia.Export
{
	internal class M02Packet : MPacket
	{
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
			// FIELD04 is joined with AND when FIELD05 already started a WHERE clause, and starts
			// its own WHERE otherwise. A blank condition or blank FIELD04 adds nothing.
			if (!GlobalClass.IsBlankEmptyNull(_condition) && !GlobalClass.IsBlankEmptyNull(mPacket._table.FIELD04) && !GlobalClass.IsBlankEmptyNull(text2))
			{
				text2 = string.Format(text2 + " AND " + mPacket._table.FIELD04, _condition.Replace("'", "''"));
			}
			else if (!GlobalClass.IsBlankEmptyNull(_condition) && !GlobalClass.IsBlankEmptyNull(mPacket._table.FIELD04))
			{
				text2 = string.Format(" WHERE " + mPacket._table.FIELD04, _condition.Replace("'", "''"));
			}
			dbh.conManager.GetData(text + text2, ref dataTable);
			// A delete sends one row in the query's column layout carrying only FIELD01 and OPR;
			// every other column is empty. This needs both columns in the query result.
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
			// Passing every column with distinct set to true removes rows that are identical in
			// all columns.
			return dataTable.DefaultView.ToTable(true, list.ToArray());
		}
	}
}
