/*
 * Reads one freeze setting row and reshapes it into a single-row table named "FreezData" that
 * holds two dates and a text value. The stored FIELD02 text is split on "#@#". Its first piece
 * holds the two dates separated by a comma, and its third piece becomes FIELD03. GenerateDateTime
 * turns each date text into a DateTime and uses a fixed fallback date for anything it cannot read.
 */
using System;
using System.Data;
using JalneLia.Class;

namespace JalneLia.Export
{
	internal class DataFreeze : MPacket
	{
		public DataTable GeneratePacket(DbHandler dbh, MobileDataTable mPacket, string _condition, string OPR, string P_GUID, string APP)
		{
			DataTable dataTable = new DataTable();
			string text = mPacket._query;
			string text2 = "";
			// FIELD05 of the packet definition, when present, is used as the whole WHERE clause.
			if (!GlobalClass.IsBlankEmptyNull(mPacket._table.FIELD05))
			{
				text2 = " Where " + mPacket._table.FIELD05.Trim();
			}
			dbh.conManager.GetData(text + text2, ref dataTable);
			if (dataTable.Rows.Count > 0 && dataTable.Rows[0]["FIELD02"].ToString() != "")
			{
				string[] array = System.Text.RegularExpressions.Regex.Split(dataTable.Rows[0]["FIELD02"].ToString(), "#@#");
				string[] array2 = array[0].Split(',');
				DateTime date = GenerateDateTime(array2[0]);
				DateTime date2 = GenerateDateTime(array2[1]);
				dataTable = new DataTable();
				dataTable.Columns.Add("FIELD01", typeof(DateTime));
				dataTable.Columns.Add("FIELD02", typeof(DateTime));
				dataTable.Columns.Add("FIELD03", typeof(string));
				DataRow dataRow = dataTable.NewRow();
				dataRow["FIELD01"] = date;
				dataRow["FIELD02"] = date2;
				dataRow["FIELD03"] = array[2];
				dataTable.Rows.Add(dataRow);
			}
			else
			{
				// No usable value keeps the query's columns but sends zero rows, so the table name
				// is still set below.
				dataTable = dataTable.Clone();
			}
			dataTable.TableName = "FreezData";
			return dataTable;
		}

		/// <summary>
		/// Expects exactly ten characters laid out as dd/MM/yyyy and reads day, month and year by
		/// position. Any other length, or a zero or unparsable part, returns the fallback date.
		/// </summary>
		private DateTime GenerateDateTime(string date)
		{
			int result = 0;
			int result2 = 0;
			int result3 = 0;
			if (date.Length == 10)
			{
				int.TryParse(date.Substring(0, 2), out result3);
				int.TryParse(date.Substring(3, 2), out result2);
				int.TryParse(date.Substring(6, 4), out result);
			}
			if (result != 0 && result2 != 0 && result3 != 0)
			{
				return new DateTime(result, result2, result3);
			}
			return new DateTime(1899, 12, 30);
		}
	}
}
