/*
 * Builds the "FieldHelp" packet, which lists the values of user-selected fields. It decrypts the
 * user-field store of the current year to a temporary ".mir" XML file, loads it and deletes the
 * temporary file. From two definition tables it gathers the names of the fields marked "YES" in
 * FIELD11. The Operation and the condition then pick one of three results: a two-row marker table,
 * or one column per field holding its Field01 values. A missing store file yields a one-cell
 * "Error" table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using JalneLia.Class;

namespace JalneLia.Export
{
	internal class FieldHelp : MPacket
	{
		private SyncConfig sConfig;

		public FieldHelp(SyncConfig sConfig)
		{
			this.sConfig = sConfig;
		}

		public DataTable GeneratePacket(DbHandler dbh, MobileDataTable mPacket, string _condition, string Operation, string P_GUID, string APP)
		{
			DataTable dataTable = new DataTable();
			DataSet dataSet = new DataSet();
			// Store file path: company folder, then "YR" plus the current year, then the
			// user-field store file name.
			string text = Path.Combine(sConfig.CompanyPath, "YR" + sConfig.CurrentYear, GlobalClass.FetchStoreFileName(StoreFile.UserField));
			if (File.Exists(text))
			{
				EncrDecrHandler encrDecrHandler = new EncrDecrHandler(sConfig.CompanyPath);
				encrDecrHandler.WFA_DecryptFile(text, Path.ChangeExtension(text, ".mir"), GlobalClass.EncryKey);
				dataSet.ReadXml(Path.ChangeExtension(text, ".mir"));
				// The decrypted copy exists only between decryption and ReadXml.
				File.Delete(Path.ChangeExtension(text, ".mir"));
				string[] array = new string[2] { "OS_M_RKACCT02", "OS_H_RKACCT41" };
				List<string> list = new List<string>();
				string[] array2 = array;
				foreach (string text2 in array2)
				{
					if (!dataSet.Tables.Contains(text2))
					{
						continue;
					}
					DataTable dataTable2 = dataSet.Tables[text2];
					foreach (DataRow item in dataTable2.AsEnumerable())
					{
						// The "YES" check ignores case because the value is upper-cased first;
						// FIELD01 is trimmed before it is kept as a field name.
						if (item["FIELD11"].ToString().ToUpper().Equals("YES"))
						{
							list.Add(item["FIELD01"].ToString().Trim());
						}
					}
					dataTable2.Dispose();
				}
				dataSet.Dispose();
				_condition = _condition.Trim();
				// When APP is one of the selected fields, the list is rebuilt. A condition without
				// a comma narrows it to APP alone. A comma-separated condition keeps only its
				// first part as the condition and must carry "TBL" in its second part, or an empty
				// table is returned after the log entry. If APP is not selected, every selected
				// field stays in the list.
				if (list.Contains(APP.Trim()))
				{
					list.Clear();
					string[] array3;
					if (_condition.Contains(","))
					{
						array3 = _condition.Split(',');
						_condition = array3[0];
						if (array3[1].Contains("TBL"))
						{
							string text3 = array3[1].Split(new string[1] { "TBL=" }, StringSplitOptions.None)[1];
						}
						else
						{
							GlobalClass.WriteLog(" Semi Field Help Packet Dont Have Table Name with Condition ", LogType.Error, sConfig.CompanyPath);
							return new DataTable();
						}
					}
					else
					{
						list.Add(APP);
					}
				}
				List<List<string>> list2 = new List<List<string>>();
				int num = 0;
				DataTable dataTable3 = new DataTable();
				// A delete returns one column named after APP, with rows "D" and the condition,
				// and skips all queries.
				if (Operation.ToUpper().Equals("D"))
				{
					dataTable3 = new DataTable();
					dataTable3.TableName = "FieldHelp";
					dataTable3.Columns.Add(APP);
					DataRow dataRow = dataTable3.NewRow();
					dataRow[APP] = "D";
					dataTable3.Rows.Add(dataRow);
					DataRow dataRow2 = dataTable3.NewRow();
					dataRow2[APP] = _condition;
					dataTable3.Rows.Add(dataRow2);
					dataTable = dataTable3.Copy();
					return dataTable;
				}
				// Any other non-blank condition produces the same two-row shape, with the
				// Operation in place of "D".
				if (!string.IsNullOrWhiteSpace(_condition))
				{
					dataTable3 = new DataTable();
					dataTable3.TableName = "FieldHelp";
					dataTable3.Columns.Add(APP);
					DataRow dataRow3 = dataTable3.NewRow();
					dataRow3[APP] = Operation;
					dataTable3.Rows.Add(dataRow3);
					DataRow dataRow4 = dataTable3.NewRow();
					dataRow4[APP] = _condition;
					dataTable3.Rows.Add(dataRow4);
					dataTable = dataTable3.Copy();
					return dataTable;
				}
				// From here on the condition is blank, so each field name is queried as a table
				// and all its Field01 values are read; list2 keeps one value list per field, in
				// the same order as list.
				foreach (string item2 in list)
				{
					dataTable.Columns.Add(item2);
					string cmdText = "";
					if (_condition.Trim().Length > 0)
					{
						cmdText = "Select Field01 from " + item2 + " where Trim(Field01) = '" + _condition.Trim().Replace("'", "''") + "'";
					}
					else
					{
						cmdText = "Select Field01 from " + item2;
					}
					dbh.conManager.GetData(cmdText, ref dataTable3);
					List<string> list3 = new List<string>();
					foreach (DataRow item3 in dataTable3.AsEnumerable())
					{
						list3.Add(item3["Field01"].ConverttoString());
					}
					if (list3.Count > num)
					{
						num = list3.Count;
					}
					list2.Add(list3);
					// The shared result table is emptied before the next field's query reuses it.
					dataTable3.Clear();
				}
				// The first data row carries the Operation in every column, and the value rows
				// follow it.
				DataRow dataRow5 = dataTable.NewRow();
				foreach (DataColumn column in dataTable.Columns)
				{
					dataRow5[column.ColumnName] = Operation;
				}
				dataTable.Rows.Add(dataRow5);
				// Rows are padded to the longest list. For example, with 3 values for field A and
				// 1 for field B, there are three value rows, and B is "" in the last two.
				for (int j = 0; j < num; j++)
				{
					DataRow dataRow6 = dataTable.NewRow();
					for (int k = 0; k < list.Count; k++)
					{
						if (list2[k].Count > j)
						{
							dataRow6[list[k]] = list2[k][j];
						}
						else
						{
							dataRow6[list[k]] = "";
						}
					}
					dataTable.Rows.Add(dataRow6);
				}
			}
			else
			{
				// Without the store file the packet says that no user field was selected.
				dataTable.Columns.Add("Error");
				DataRow dataRow7 = dataTable.NewRow();
				dataRow7[0] = "User haven't selected any user field";
				dataTable.Rows.Add(dataRow7);
			}
			dataTable.TableName = "FieldHelp";
			return dataTable;
		}
	}
}
