/*
 * Builds a one-row DataTable describing the company. Settings from the SyncConfig given to the
 * constructor seed a Company object, and GlobalClass.ReadCompanyInfo fills in the rest through the
 * ref parameter. The table's columns mirror Company's public properties, with three renamed to
 * short codes and two added: the current year and a packed year list from GetFileYRList.
 */
using System.Data;
using System.Reflection;
using JalneLia.Class;
using JalneLia.Model;

namespace JalneLia.Export
{
	internal class CMPPacket : MPacket
	{
		private SyncConfig sConfig;

		public CMPPacket(SyncConfig _sc)
		{
			sConfig = _sc;
		}

		public DataTable GeneratePacket(DbHandler dbh, MobileDataTable mPacket, string _condition, string OPR, string P_GUID, string APP)
		{
			Company c = new Company
			{
				CompanyGuid = sConfig.CompanyGuid,
				CompanyName = sConfig.CompanyName,
				Description = sConfig.CompanyName,
				CompanyLangId = sConfig.CompanyLangId,
				NodeId = sConfig.NodeID,
				SyncDisplayId = sConfig.SyncDisplayID,
				Miracle_Version = sConfig.Miracle_Version,
				SQLite = sConfig._mSetup.SQLite
			};
			GlobalClass.ReadCompanyInfo(dbh, ref c, sConfig.MiracleVersionNo);
			DataTable dataTable = new DataTable();
			PropertyInfo[] properties = typeof(Company).GetProperties();
			foreach (PropertyInfo propertyInfo in properties)
			{
				dataTable.Columns.Add(propertyInfo.Name);
			}
			dataTable.AcceptChanges();
			// Renaming must come after the columns exist and before the row is filled, because the
			// old names stop existing and indexing a row by them would throw.
			dataTable.Columns["CompanyName"].ColumnName = "CNAME";
			dataTable.Columns["CompanyGuid"].ColumnName = "CGUID";
			dataTable.Columns["CompanyLangId"].ColumnName = "LANGID";
			dataTable.Columns.Add("CYRCR");
			dataTable.Columns.Add("CYRLS");
			// Each name used below must be a Company property or an added column, or the DataRow
			// indexer throws ArgumentException. Columns added by name alone hold strings.
			DataRow dataRow = dataTable.NewRow();
			dataRow["CNAME"] = c.CompanyName;
			dataRow["CGUID"] = c.CompanyGuid;
			dataRow["CYRLS"] = GetFileYRList();
			dataRow["CYRCR"] = sConfig.CurrentYear;
			dataRow["LANGID"] = c.CompanyLangId;
			dataRow["Miracle_Version"] = c.Miracle_Version;
			dataRow["SQLite"] = c.SQLite;
			dataRow["SyncDisplayId"] = c.SyncDisplayId;
			dataRow["NodeId"] = c.NodeId;
			dataRow["Description"] = c.Description;
			dataRow["Bank_AccountNo"] = c.Bank_AccountNo;
			dataRow["Bank_Address"] = c.Bank_Address;
			dataRow["Bank_Branch"] = c.Bank_Branch;
			dataRow["Bank_IFSC"] = c.Bank_IFSC;
			dataRow["Bank_Name"] = c.Bank_Name;
			dataRow["Bank_UPICode"] = c.Bank_UPICode;
			dataRow["ReportHeader1"] = c.ReportHeader1;
			dataRow["ReportHeader2"] = c.ReportHeader2;
			dataRow["PanNo"] = c.PanNo;
			dataRow["GSTNO"] = c.GSTNO;
			dataRow["AadharNo"] = c.AadharNo;
			dataRow["Address1"] = c.Address1;
			dataRow["Address2"] = c.Address2;
			dataRow["Address3"] = c.Address3;
			dataRow["City"] = c.City;
			dataRow["Pincode"] = c.Pincode;
			dataRow["Phone1"] = c.Phone1;
			dataRow["Phone2"] = c.Phone2;
			dataRow["Mobile1"] = c.Mobile1;
			dataRow["Mobile2"] = c.Mobile2;
			dataRow["Email"] = c.Email;
			dataRow["Website"] = c.Website;
			dataRow["JURICITY"] = c.JURICITY;
			dataTable.Rows.Add(dataRow);
			dataTable.AcceptChanges();
			return dataTable;
		}

		private string GetFileYRList()
		{
			string text = "";
			for (int i = 0; i < sConfig.Years.Count; i++)
			{
				// Each year adds "no~Y~start~C~end~R~". A null date gives an empty segment through
				// the null-conditional call.
				text = text + sConfig.Years[i]._yearNo + "~Y~" + sConfig.Years[i]._fStartDate?.ToString("yyyy-MM-dd") + "~C~" + sConfig.Years[i]._fEndDate?.ToString("yyyy-MM-dd") + "~R~";
			}
			// Drops the trailing "~R~", so years 1 and 2 give "1~Y~s1~C~e1~R~2~Y~s2~C~e2". With no
			// years the string stays empty.
			if (text.Length > 3)
			{
				text = text.Substring(0, text.Length - 3);
			}
			return text;
		}
	}
}
