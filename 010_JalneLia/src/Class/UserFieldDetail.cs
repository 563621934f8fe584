/*
 * Builds a table of user-defined field details for one year's data folder, filling the instance's
 * dtRKACCM41 in one of two ways chosen by the configured version number. Below version 9.60 it
 * reads XML blobs from rkyrxml, parses them into a DataSet and copies each XML row into a new
 * result row: a decrypted A1 value is cut into several columns by fixed positions, and the other
 * bracket-wrapped values are unwrapped by getString. From 9.60 on it queries RKYRM41 directly into
 * the same table. Both paths reduce FIELD11 to "YES" or "NO", and a company language id of "01"
 * then sends FIELD03 through UniCodeProcess. GenerateUserFieldDetail stores the config that
 * UniCodeProcess later uses for logging, so that call must come first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;
using System.IO;

namespace JalneLia.Class
{
    public class UserFieldDetail
    {
        /// <summary>
        /// The columns are set once in the constructor and never cleared, and the method returns
        /// this same object. In the older path, a second call on one instance therefore adds its
        /// rows after those of the first call.
        /// </summary>
        public DataTable dtRKACCM41 = new DataTable();
        public DataTable FieldHelp;
        /// <summary>
        /// Assigned in GenerateUserFieldDetail and read by UniCodeProcess only for the log path.
        /// </summary>
        private SyncConfig Config;

        /// <summary>
        /// Defines the result schema. The older path writes strings into int and char columns, and
        /// the row converts each value to the column type when it is assigned, so a two-character
        /// slice such as "08" stored in FIELD05 becomes 8.
        /// </summary>
        public UserFieldDetail()
        {
            dtRKACCM41.Columns.Add("FIELD91", typeof(int));
            dtRKACCM41.Columns.Add("FIELD01", typeof(string));
            dtRKACCM41.Columns.Add("FIELD02", typeof(string));
            dtRKACCM41.Columns.Add("FIELD03", typeof(string));
            dtRKACCM41.Columns.Add("FIELD04", typeof(string));
            dtRKACCM41.Columns.Add("FIELD05", typeof(int));
            dtRKACCM41.Columns.Add("FIELD06", typeof(int));
            dtRKACCM41.Columns.Add("FIELD07", typeof(char));
            dtRKACCM41.Columns.Add("FIELD31", typeof(string));
            dtRKACCM41.Columns.Add("FIELD32", typeof(string));
            dtRKACCM41.Columns.Add("FIELD30", typeof(string));
            dtRKACCM41.Columns.Add("FIELD10", typeof(int));
            dtRKACCM41.Columns.Add("FIELD11", typeof(string));
            dtRKACCM41.Columns.Add("FIELD12", typeof(string));
            dtRKACCM41.Columns.Add("FIELD33", typeof(char));
            dtRKACCM41.Columns.Add("FIELD34", typeof(string));
            dtRKACCM41.Columns.Add("FIELD13", typeof(string));
            dtRKACCM41.Columns.Add("FIELD14", typeof(string));
            dtRKACCM41.Columns.Add("FIELD17", typeof(char));
            dtRKACCM41.Columns.Add("FIELD35", typeof(string));
            dtRKACCM41.Columns.Add("FIELD16", typeof(string));
            dtRKACCM41.Columns.Add("FIELD15", typeof(char));
            dtRKACCM41.Columns.Add("FIELD18", typeof(string));
            dtRKACCM41.Columns.Add("FIELD22", typeof(int));
            dtRKACCM41.Columns.Add("FIELD23", typeof(int));
            dtRKACCM41.Columns.Add("FIELD27", typeof(int));
            dtRKACCM41.Columns.Add("FIELD41", typeof(string));
            dtRKACCM41.Columns.Add("FIELD42", typeof(string));
            dtRKACCM41.Columns.Add("FIELD50", typeof(string));
            dtRKACCM41.Columns.Add("FIELD51", typeof(string));
            dtRKACCM41.Columns.Add("FIELD52", typeof(string));
            dtRKACCM41.Columns.Add("FIELD53", typeof(string));
            dtRKACCM41.Columns.Add("FIELD54", typeof(string));
            dtRKACCM41.Columns.Add("FIELD99", typeof(string));
            dtRKACCM41.Columns.Add("FIELD55", typeof(string));
            dtRKACCM41.Columns.Add("m41f08", typeof(char));
            dtRKACCM41.Columns.Add("m41f09", typeof(string));
            dtRKACCM41.Columns.Add("m41f19", typeof(string));
            dtRKACCM41.Columns.Add("m41f20", typeof(int));
            dtRKACCM41.Columns.Add("m41f21", typeof(int));
            dtRKACCM41.Columns.Add("m41f10", typeof(char));
            dtRKACCM41.Columns.Add("m41f24", typeof(string));
        }

        /// <summary>
        /// Drops the first and last character, so "[Y]" becomes "Y". An empty value, "[]", comes
        /// back as DBNull, which leaves the column unset as when the value is absent. Shorter
        /// strings come back unchanged.
        /// </summary>
        private object getString(string str)
        {
            // Callers always pass the result of ToString(), so str is never null here.
            if (str.Length == 2)
            {
                return DBNull.Value;
            }
            // Example: "[12]" has length 4, Substring(1, 2) gives "12".
            if (str.Length > 2)
            {
                str = str.ToString().Substring(1, str.Length - 2);
            }
            return str;
        }

        /// <summary>
        /// CurrentYear only forms the folder prefix of the table path, so "24" reads from YR24. The
        /// returned table is the instance field, not a copy.
        /// </summary>
        public DataTable GenerateUserFieldDetail(CompanySetup CS, DbHandler _dbh, string CurrentYear, SyncConfig config)
        {
            DbHandler _dbHandler = _dbh;
            // This filter selects the rkyrxml rows holding the packed field definitions. Only the
            // older path uses strSql in this form; the newer path replaces it.
            string WH = " WHERE FIELD01='YM41' AND FIELD02='RKM41U'";
            string strSql = string.Format("Select * FROM YR{0}\\rkyrxml " + WH, CurrentYear);
            float iVsnNo = 0;
            Config = config;

            // A blank version string leaves iVsnNo at 0, which takes the older path.
            if (config.MiracleVersionNo.Trim().Length > 0)
            {
                try
                {
                    // Version strings are written with a dot, so they are parsed the same under
                    // every culture; one that doesn't parse lands in the catch and gives 0.
                    iVsnNo = Convert.ToSingle(config.MiracleVersionNo, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                    iVsnNo = (float)0.0;
                }
            }

            // Examples: "9.5" gives 9.5 and takes the XML path; "9.60" gives exactly the same
            // float as 9.60, so it takes the direct-query path, as does "10.1".
            if (iVsnNo < (float)9.60)
            {
                #region "Before 9.6 Version"
                DataTable dtRKYRXML = new DataTable();
                // Each row's Field03 carries text in which the XML starts at the first '<';
                // anything before it is cut away. If there is no '<', IndexOf returns -1 and
                // Substring throws, which leaves the method.
                _dbHandler.conManager.GetData(strSql, ref dtRKYRXML);
                foreach (DataRow dr in dtRKYRXML.Rows)
                {
                    string OLEDBString = dr["Field03"].ToString();
                    int i = OLEDBString.IndexOf('<');
                    OLEDBString = OLEDBString.Substring(i, OLEDBString.Length - i);
                    StringReader sr = new StringReader(OLEDBString);
                    DataSet dataSet = new DataSet();
                    // ReadXml infers one table per repeated element, and that table's name becomes
                    // FIELD02 for every row made from it.
                    dataSet.ReadXml(sr);
                    foreach (DataTable dt in dataSet.Tables)
                    {
                        foreach (DataRow dr1 in dt.Rows)
                        {
                            // One result row per XML row. A column whose source value is absent
                            // from the XML table is left DBNull, so a missing value and "[]" end
                            // the same way.
                            DataRow dRow = dtRKACCM41.NewRow();
                            String decPln = "";
                            if (dt.Columns.Contains("A1"))
                            {
                                // A1 is decrypted by CS.DecryptSetup, and the plain text is sliced
                                // by position: characters 0-7 trimmed give FIELD01, 8-15 give
                                // FIELD31, 16-17 give FIELD32, 18-19 give FIELD30, 20 gives
                                // FIELD04, 21-22 give FIELD05 and 23 gives FIELD06. The plain text
                                // must be at least 24 characters long or Substring throws.
                                decPln = CS.DecryptSetup(Convert.ToString(getString(dr1["A1"].ToString())));
                                dRow["FIELD01"] = decPln.Substring(0, 8).Trim();
                                dRow["FIELD02"] = dt.TableName.Trim();
                                dRow["FIELD04"] = decPln.Substring(20, 1);
                                dRow["FIELD05"] = decPln.Substring(21, 2);
                                dRow["FIELD06"] = decPln.Substring(23, 1);
                                dRow["FIELD30"] = decPln.Substring(18, 2);
                                dRow["FIELD31"] = decPln.Substring(8, 8);
                                dRow["FIELD32"] = decPln.Substring(16, 2);
                            }
                            if (dt.Columns.Contains("A3"))
                            {
                                // The remaining values map one XML column name to one result
                                // column, each unwrapped by getString; the lookup is by name, so
                                // the order of the XML columns does not matter.
                                dRow["FIELD03"] = getString(dr1["A3"].ToString());
                            }
                            if (dt.Columns.Contains("A7"))
                            {
                                dRow["FIELD07"] = getString(dr1["A7"].ToString());
                            }
                            if (dt.Columns.Contains("B0"))
                            {
                                dRow["FIELD10"] = getString(dr1["B0"].ToString());
                            }
                            if (dt.Columns.Contains("J1"))
                            {
                                // J1 goes into the int column FIELD91, so a non-numeric value
                                // fails when assigned.
                                dRow["FIELD91"] = getString(dr1["J1"].ToString());
                            }
                            if (dt.Columns.Contains("B1"))
                            {
                                dRow["FIELD11"] = getString(dr1["B1"].ToString());
                            }
                            if (dt.Columns.Contains("B2"))
                            {
                                dRow["FIELD12"] = getString(dr1["B2"].ToString());
                            }
                            if (dt.Columns.Contains("D3"))
                            {
                                dRow["FIELD33"] = getString(dr1["D3"].ToString());
                            }
                            if (dt.Columns.Contains("D4"))
                            {
                                dRow["FIELD34"] = getString(dr1["D4"].ToString());
                            }
                            if (dt.Columns.Contains("B3"))
                            {
                                dRow["FIELD13"] = getString(dr1["B3"].ToString());
                            }
                            if (dt.Columns.Contains("B4"))
                            {
                                dRow["FIELD14"] = getString(dr1["B4"].ToString());
                            }
                            if (dt.Columns.Contains("B7"))
                            {
                                dRow["FIELD17"] = getString(dr1["B7"].ToString());
                            }
                            if (dt.Columns.Contains("D5"))
                            {
                                dRow["FIELD35"] = getString(dr1["D5"].ToString());
                            }
                            if (dt.Columns.Contains("B6"))
                            {
                                dRow["FIELD16"] = getString(dr1["B6"].ToString());
                            }
                            if (dt.Columns.Contains("B5"))
                            {
                                dRow["FIELD15"] = getString(dr1["B5"].ToString());
                            }
                            if (dt.Columns.Contains("B8"))
                            {
                                dRow["FIELD18"] = getString(dr1["B8"].ToString());
                            }
                            if (dt.Columns.Contains("C2"))
                            {
                                dRow["FIELD22"] = getString(dr1["C2"].ToString());
                            }
                            if (dt.Columns.Contains("C3"))
                            {
                                dRow["FIELD23"] = getString(dr1["C3"].ToString());
                            }
                            if (dt.Columns.Contains("C7"))
                            {
                                dRow["FIELD27"] = getString(dr1["C7"].ToString());
                            }
                            if (dt.Columns.Contains("E1"))
                            {
                                dRow["FIELD41"] = getString(dr1["E1"].ToString());
                            }
                            if (dt.Columns.Contains("E2"))
                            {
                                dRow["FIELD42"] = getString(dr1["E2"].ToString());
                            }
                            if (dt.Columns.Contains("F0"))
                            {
                                dRow["FIELD50"] = getString(dr1["F0"].ToString());
                            }
                            if (dt.Columns.Contains("F1"))
                            {
                                dRow["FIELD51"] = getString(dr1["F1"].ToString());
                            }
                            if (dt.Columns.Contains("F2"))
                            {
                                dRow["FIELD52"] = getString(dr1["F2"].ToString());
                            }
                            if (dt.Columns.Contains("F3"))
                            {
                                dRow["FIELD53"] = getString(dr1["F3"].ToString());
                            }
                            if (dt.Columns.Contains("J9"))
                            {
                                dRow["FIELD99"] = getString(dr1["J9"].ToString());
                            }
                            if (dt.Columns.Contains("F5"))
                            {
                                dRow["FIELD55"] = getString(dr1["F5"].ToString());
                            }
                            if (dt.Columns.Contains("K1"))
                            {
                                dRow["m41f08"] = getString(dr1["K1"].ToString());
                            }
                            if (dt.Columns.Contains("K2"))
                            {
                                dRow["m41f09"] = getString(dr1["K2"].ToString());
                            }
                            if (dt.Columns.Contains("K6"))
                            {
                                dRow["m41f19"] = getString(dr1["K6"].ToString());
                            }
                            if (dt.Columns.Contains("K7"))
                            {
                                dRow["m41f20"] = getString(dr1["K7"].ToString());
                            }
                            if (dt.Columns.Contains("K8"))
                            {
                                dRow["m41f21"] = getString(dr1["K8"].ToString());
                            }
                            if (dt.Columns.Contains("L5"))
                            {
                                dRow["m41f10"] = getString(dr1["L5"].ToString());
                            }
                            if (dt.Columns.Contains("M2"))
                            {
                                dRow["m41f24"] = getString(dr1["M2"].ToString());
                            }
                            if (dt.Columns.Contains("F4"))
                            {
                                dRow["FIELD54"] = getString(dr1["F4"].ToString());
                            }
                            // Only "Y" or "y" gives "YES". Any other text, and a DBNull left by a
                            // missing or empty B1, gives "NO", because DBNull never equals a
                            // string.
                            dRow["FIELD11"] = (dRow["FIELD11"].Equals("Y") || dRow["FIELD11"].Equals("y")) ? "YES" : "NO";

                            // Appended to the instance table, so rows from all blobs and all inner
                            // tables collect in one result.
                            dtRKACCM41.Rows.Add(dRow);
                        }
                    }
                }
                #endregion
            }
            else
            {
                // Reads only rows whose Field17 is 'E' and fills the instance table directly, with
                // no XML unpacking or decryption.
                strSql = "Select * From YR" + CurrentYear + "\\RKYRM41 where Field17 = 'E'";
                _dbHandler.conManager.GetData(strSql, ref dtRKACCM41);
                foreach (DataRow dr in dtRKACCM41.AsEnumerable())
                {
                    // Same YES/NO rule as the older path, made case-insensitive by ToLower; a
                    // DBNull value turns into "" and so gives "NO".
                    if (dr["FIELD11"].ToString().ToLower() == "y")
                    {
                        dr["FIELD11"] = "YES";
                    }
                    else
                    {
                        dr["FIELD11"] = "NO";
                    }

                    // Column lookup falls back to a case-insensitive match, so "Field01" reaches
                    // the FIELD01 column. Trimming matches the older path, which trims the first
                    // eight decrypted characters.
                    dr["Field01"] = dr["Field01"].ToString().Trim();
                }
            }

            // Runs after either path, so FIELD03 is converted the same way whichever source filled
            // the table; for any other language id the values stay as read.
            if (config.CompanyLangId == "01")
            {
                List<string> fields = null;
                // FIELD03 is the only column converted; to convert more, add their names to this
                // list.
                fields = new List<string> { "FIELD03" };

                if (fields != null)
                {
                    UniCodeProcess(dtRKACCM41, fields);
                }
            }
            return dtRKACCM41;
        }

        /// <summary>
        /// Replaces each listed column's value with the result of ConvertUniCodeChar, row by row.
        /// Each cell has its own try, so a failing value is logged with its column name, raw value,
        /// message and stack trace under Config.CompanyPath, keeps its old value, and the loop
        /// moves on to the next cell.
        /// </summary>
        private void UniCodeProcess(DataTable dt, List<string> _fields)
        {
            UniCodeProcessHandler processer = new UniCodeProcessHandler();
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                foreach (string field in _fields)
                {
                    try
                    {
                        // A listed column that the table lacks is skipped without a log entry.
                        if (dt.Columns.Contains(field))
                        {
                            dr[field] = processer.ConvertUniCodeChar(Convert.ToString(dr[field]));
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalClass.WriteLog(field + ":" + System.Convert.ToString(dr[field]) + Environment.NewLine + ex.Message + " ## " + (string.IsNullOrEmpty(ex.StackTrace) ? "" : ex.StackTrace), LogType.Error, Config.CompanyPath);
                    }
                }
            }

            processer = null;
        }

    }
}
