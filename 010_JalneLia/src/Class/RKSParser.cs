/*
 * Converts DataTables to and from mobile data files and a SQLite store. Export and Export_v2
 * append a line-based text block built by GetFields and GetRowValues. The block holds VERSION,
 * DTYPE, TABLE and FIELD headers, then rows separated by ~W~. Export_v4 appends a JSON document
 * instead, Export_FieldHelp writes one text block per column, and Export_v3 hands the rows to
 * SQLiteHandler. Import parses the text format back into typed tables, using GetEmptyMobileTable
 * and GetColumn and filling them row by row with FillRow, while ImportV2 reads the JSON format.
 * Both imports fold field-help data into a single FieldHelp table and return the message held in
 * the shared ImportError field.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace JalneLia.Class
{
    public class RKSParser
    {
        /// <summary>
        /// Path that every Export method appends to and that both imports read; Export_v3 passes
        /// only its directory on to SQLiteHandler.
        /// </summary>
        string filePath = "";
        public string SQLiteFileName { get; set; }
        /// <summary>
        /// Application list passed to SQLiteHandler. While it is still blank, Export_v3 sets it to
        /// the AppCode of that call, and the value then stays for later calls on this instance.
        /// </summary>
        public string SQLiteApps { get; set; } = "";

        public RKSParser(string flPath, string companyPath = null)
        {
            this.filePath = flPath;
            this.CompanyPath = companyPath;
        }
        /// <summary>
        /// Written as the VERSION header of each export; Import refuses any file whose VERSION
        /// number is higher than this.
        /// </summary>
        const int FORMATE_VER = 2; // DATA Formate VERSION
        /// <summary>
        /// Set by FillRow when a NaN number is met and by ImportV2 when a value fails to load, and
        /// handed back through importError. Nothing here clears it, so a message from an earlier
        /// import on the same instance is returned again.
        /// </summary>
        private string ImportError;
        private string CompanyPath;
        public bool Export(MobileDataTable mDataStruct, DataTable mData, string pType)
        {
            // Unless the table is PSRegister, only fields whose FIELD15 parses as an integer above
            // zero are kept, with FIELD12 as the column name. ToTable(false, ...) keeps every row
            // and puts the columns in that field order.
            if ((mDataStruct._table.FIELD02 != "PSRegister"))
            {
                List<RKANV03> _fields = mDataStruct._fields;
                ArrayList lst = new ArrayList();
                foreach (RKANV03 item in _fields)
                {
                    int o = 0;
                    if (int.TryParse(item.FIELD15.ToString(), out o) && o > 0)
                    {
                        lst.Add(item.FIELD12.ToString());
                    }
                }
                string[] Fields = (string[])lst.ToArray(typeof(string));
                mData = mData.DefaultView.ToTable(false, Fields);
            }
            // AppendText creates the file if needed and writes at its end, so several tables can
            // be stacked in one file; Import switches to a new table at each TABLE= line.
            using (StreamWriter streamWriter = File.AppendText(this.filePath))
            {
                streamWriter.WriteLine("VERSION=" + FORMATE_VER.ToString());
                streamWriter.WriteLine("DTYPE=" + pType);
                streamWriter.WriteLine("TABLE=" + mData.TableName);
                streamWriter.WriteLine("FIELD=" + this.GetFields(mData));
                // Write, not WriteLine, so the first row lands on the DATA= line itself and each
                // further row gets its own line. For columns A, B and rows (1,x), (2,y), the block
                // ends with DATA=1~W~x and then 2~W~y.
                streamWriter.Write("DATA=");
                foreach (DataRow dataRow in mData.Rows)
                {
                    streamWriter.WriteLine(this.GetRowValues(dataRow));
                }
            }

            return true;
        }

        /// <summary>
        /// Selects fields the same way as Export, but only those whose FIELD19 contains AppCode,
        /// and then inserts the rows through SQLiteHandler instead of writing text.
        /// </summary>
        public bool Export_v3(MobileDataTable mDataStruct, DataTable mData, string pType,string AppCode,string CompanyPath)
        {
            if ((mDataStruct._table.FIELD02 != "PSRegister"))
            {
                List<RKANV03> _fields = mDataStruct._fields;
                ArrayList lst = new ArrayList();
                foreach (RKANV03 item in _fields.Where(x=>x.FIELD19.Contains(AppCode)))
                {
                    int o = 0;
                    if (int.TryParse(item.FIELD15.ToString(), out o) && o > 0)
                    {
                        lst.Add(item.FIELD12.ToString());
                    }
                }
                string[] Fields = (string[])lst.ToArray(typeof(string));
                mData = mData.DefaultView.ToTable(false, Fields);
            }

            // The table is renamed to the structure's FIELD02 before insertion, so the SQLite side
            // receives that name. A table named FieldHelp goes through the separate
            // InsertFieldHelpData call.
            mData.TableName = mDataStruct._table.FIELD02;
            if (SQLiteApps.Trim().Length == 0)
            {
                SQLiteApps = AppCode;
            }
            var OBJSQLiteHandler = new SQLiteHandler(CompanyPath, FORMATE_VER.ToString(), pType, Path.GetDirectoryName(this.filePath), AppCode, SQLiteApps);
            if (mData.TableName == "FieldHelp")
            {
                OBJSQLiteHandler.InsertFieldHelpData(mData);
            }
            else
            {
                OBJSQLiteHandler.InsertData(mData);
            }
            OBJSQLiteHandler.Disposs();

            return true;
        }


        /// <summary>
        /// Writes the selected data as one JSON object with VERSION, MultiTable and a Tables array.
        /// Each table entry holds TableName, Fields and Data, with the table name and column names
        /// upper-cased. ImportV2 reads this shape.
        /// </summary>
        public bool Export_v4(MobileDataTable mDataStruct, DataTable mData, string pType, string AppCode)
        {
            if ((mDataStruct._table.FIELD02 != "PSRegister"))
            {
                List<RKANV03> _fields = mDataStruct._fields;
                ArrayList lst = new ArrayList();
                foreach (RKANV03 item in _fields.Where(x => x.FIELD19.Contains(AppCode)))
                {
                    int o = 0;
                    if (int.TryParse(item.FIELD15.ToString(), out o) && o > 0)
                    {
                        lst.Add(item.FIELD12.ToString());
                    }
                }
                string[] Fields = (string[])lst.ToArray(typeof(string));
                mData = mData.DefaultView.ToTable(false, Fields);
            }

            JObject mob = JObject.Parse("{}");

            mob.Add(new JProperty("VERSION", FORMATE_VER));

            {
                if (mData.TableName == "FieldHelp")
                {

                    // Field help is split into one table per column. Each table holds the column's
                    // distinct values plus an OPR column that carries the first distinct value on
                    // every later row.
                    DataSet dsFieldHelp = new DataSet();
                    dsFieldHelp.DataSetName = "FieldHelp";
                    foreach (DataColumn item in mData.Columns)
                    {
                        System.Data.DataTable dt = mData.DefaultView.ToTable(true, item.ColumnName);
                        dt.TableName = item.ColumnName;

                        dt.Columns.Add("OPR");

                        // Example: a column with values X, a, b, a gives the distinct rows X, a,
                        // b. OPR becomes X, so the table is (X, empty), (a, X), (b, X).
                        string OPR = dt.Rows[0][0].ToString();

                        for (int i2 = 1; i2 < dt.Rows.Count; i2++)
                        {
                            dt.Rows[i2]["OPR"] = OPR;
                        }

                        dsFieldHelp.Tables.Add(dt);
                    }

                    mob.Add(new JProperty("MultiTable", true));

                    JArray tables = new JArray();
                    foreach (DataTable dtRow in dsFieldHelp.Tables)
                    {
                        JObject Row = new JObject();

                        Row.Add("TableName", dtRow.TableName.ToUpper());

                        JArray Fields = new JArray();
                        foreach (DataColumn item in dtRow.Columns)
                        {
                            // Renaming the column changes the DataTable itself, so
                            // JArray.FromObject below uses the same upper-cased names as property
                            // keys in Data that Fields lists.
                            item.ColumnName = item.ColumnName.ToUpper();
                            Fields.Add(item.ColumnName);
                        }
                        Row.Add("Fields", Fields);
                        Row.Add("Data", JArray.FromObject(dtRow));

                        tables.Add(Row);
                    }

                    mob.Add("Tables", tables);

                }
                else
                {

                    mob.Add(new JProperty("MultiTable", false));

                    JArray tables = new JArray();
                    JObject json = JObject.Parse("{}");
                    json.Add("TableName", mData.TableName.ToUpper());

                    JArray Fields = new JArray();
                    foreach (DataColumn item in mData.Columns)
                    {
                        // Column names are upper-cased in place, so the Fields list and the keys
                        // in Data match.
                        item.ColumnName = item.ColumnName.ToUpper();
                        Fields.Add(item.ColumnName);
                    }

                    json.Add("Fields", Fields);
                    json.Add("Data", JArray.FromObject(mData));
                    tables.Add(json);
                    mob.Add("Tables", tables);
                }

            }

            using (StreamWriter sw = File.AppendText(this.filePath))
            {
                sw.Write(mob == null ? "" : mob.ToString());
            }

            return true;
        }

        /// <summary>
        /// Writes the same text block as Export, but keeps only the selected fields whose FIELD19
        /// contains AppCode.
        /// </summary>
        public bool Export_v2(MobileDataTable mDataStruct, DataTable mData, string pType, string AppCode)
        {
            if ((mDataStruct._table.FIELD02 != "PSRegister"))
            {
                List<RKANV03> _fields = mDataStruct._fields;
                ArrayList lst = new ArrayList();
                foreach (RKANV03 item in _fields.Where(x => x.FIELD19.Contains(AppCode)))
                {
                    int o = 0;
                    if (int.TryParse(item.FIELD15.ToString(), out o) && o > 0)
                    {
                        lst.Add(item.FIELD12.ToString());
                    }
                }
                string[] Fields = (string[])lst.ToArray(typeof(string));
                mData = mData.DefaultView.ToTable(false, Fields);
            }
            using (StreamWriter streamWriter = File.AppendText(this.filePath))
            {
                streamWriter.WriteLine("VERSION=" + FORMATE_VER.ToString());
                streamWriter.WriteLine("DTYPE=" + pType);
                streamWriter.WriteLine("TABLE=" + mData.TableName);
                streamWriter.WriteLine("FIELD=" + this.GetFields(mData));
                streamWriter.Write("DATA=");
                foreach (DataRow dataRow in mData.Rows)
                {
                    streamWriter.WriteLine(this.GetRowValues(dataRow));
                }
            }


            return true;
        }

        /// <summary>
        /// Writes field help in the text format: VERSION and DTYPE once, then one block per column
        /// of mData, named after the column, with the fields FIELD01 and OPR. The column's first
        /// distinct value is not written as a row of its own; it is added to every other value as
        /// the OPR part, and the field-help step in Import rebuilds it as the first row.
        /// </summary>
        public bool Export_FieldHelp(MobileDataTable mDataStruct, DataTable mData, string pType, string AppCode)
        {
            using (StreamWriter streamWriter = File.AppendText(this.filePath))
            {
                streamWriter.WriteLine("VERSION=" + FORMATE_VER.ToString());
                streamWriter.WriteLine("DTYPE=" + pType);
            }

            foreach (DataColumn item in mData.Columns)
            {
                // ToTable(true, ...) keeps one row per distinct value, in order of first
                // appearance.
                DataTable dtDistinct = mData.DefaultView.ToTable(true, item.ColumnName);

                string OPR = dtDistinct.Rows[0][0].ToString();


                using (StreamWriter streamWriter = File.AppendText(this.filePath))
                {
                    streamWriter.WriteLine("TABLE=" + item.ColumnName);
                    streamWriter.WriteLine("FIELD=FIELD01~W~OPR");
                    streamWriter.Write("DATA=");

                    // Rows start at index 1. With the distinct values X, a, b, the block is
                    // DATA=a~W~X followed by b~W~X.
                    for (int v = 1; v < dtDistinct.Rows.Count; v++)
                    {
                        if (!string.IsNullOrEmpty(dtDistinct.Rows[v].ToString()))
                        {
                            streamWriter.WriteLine(this.GetRowValues(dtDistinct.Rows[v]) + "~W~" + OPR);
                        }
                    }
                    // When there is no value after the first, nothing follows DATA=, so a bare
                    // line break ends that line.
                    if (dtDistinct.Rows.Count <= 1)
                    {
                        streamWriter.WriteLine();
                    }

                }

            }
            return true;
        }

        /// <summary>
        /// Joins the upper-cased column names with ~W~ and cuts off the trailing three-character
        /// separator; a table with no columns gives an empty string.
        /// </summary>
        private string GetFields(DataTable mDS)
        {
            string text = "";
            foreach (DataColumn dataColumn in mDS.Columns)
            {
                text = text + dataColumn.ColumnName.ToUpper() + "~W~";
            }
            if (text.Length > 0)
            {
                text = text.Substring(0, text.Length - 3);
            }
            return text;
        }
        /// <summary>
        /// Builds one row line, joining the values with ~W~ in column order and dropping the last
        /// separator in the same way as GetFields.
        /// </summary>
        private string GetRowValues(DataRow dr)
        {
            string text = "";
            object[] itemArray = dr.ItemArray;
            for (int i = 0; i < itemArray.Length; i++)
            {
                object obj = itemArray[i];
                // Dates are written as yyyy-MM-dd. The fixed DateTime that FillRow stores for a
                // blank date is written as an empty value, so it reads back to the same value.
                if (obj.GetType() == typeof(DateTime))
                {
                    text = text + (((DateTime)obj).ToString("yyyy-MM-dd") == "1899-12-30" ? "" : ((DateTime)obj).ToString("yyyy-MM-dd"));
                    text += "~W~";
                }
                else
                {
                    // CR and LF become ~CHR13~ and ~CHR10~ so the row stays on one line, and
                    // FillRow turns them back for string columns. TrimEnd with an empty array
                    // trims trailing whitespace, and DBNull becomes an empty string through
                    // Convert.ToString.
                    text = text + Convert.ToString(obj).Replace("\r", "~CHR13~").Replace("\n", "~CHR10~").TrimEnd(new char[0]) + "~W~";
                }
            }
            if (text.Length > 0)
            {
                text = text.Substring(0, text.Length - 3);
            }
            return text;
        }
        /// <summary>
        /// Reads the text format into one DataTable per TABLE block, typed from mStruct. The first
        /// line must be VERSION= with a number no higher than FORMATE_VER, or an exception is
        /// thrown.
        /// </summary>
        public DataSet Import(MDataStructure mStruct, out string importError)
        {
            DataSet dataSet = new DataSet();
            Dictionary<string, List<string>> mFieldsChecklst = new Dictionary<string, List<string>>();
            // A file whose name contains FieldHelp is read as field help: its tables need not
            // exist in mStruct, and each one gets only FIELD01 and OPR columns.
            var FieldHlp = Path.GetFileNameWithoutExtension(this.filePath).Contains("FieldHelp");
            using (StreamReader streamReader = new StreamReader(this.filePath))
            {
                string text = "";
                string text2;
                string text3 = text2 = streamReader.ReadLine();
                string text4 = (text2 != null) ? text2 : "";
                if (text4.StartsWith("VERSION="))
                {
                    if (Convert.ToInt32(text4.Substring(8).Trim()) > FORMATE_VER)
                    {
                        throw new Exception("Mobile data format is higer.");
                    }
                }
                else
                {
                    throw new Exception("Invalid file.");
                }
                // Skips the DTYPE line that each export writes right after VERSION; its content is
                // never read.
                streamReader.ReadLine();
                try
                {
                    text3 = streamReader.ReadLine();
                    // Reading stops at the end of the file or at the first empty or
                    // whitespace-only line.
                    while (!string.IsNullOrWhiteSpace(text3))
                    {
                        // DATA= starts the rows of the current table, and the rest of that line is
                        // its first row.
                        if (text3.StartsWith("DATA="))
                        {
                            text3 = text3.Substring("DATA=".Length);
                            FillRow(dataSet.Tables[text], mFieldsChecklst[text], (from tbl in text3.Split(new string[]
                                {
                                "~W~"
                                }, StringSplitOptions.None)
                                                                                  select tbl).ToList<string>());
                        }
                        else if (text3.StartsWith("TABLE="))
                        {
                            // text holds the current table name, and every later FIELD, DATA and
                            // plain row line belongs to it.
                            text = text3.Substring("TABLE=".Length).Trim();
                            // A block named RKACCT02O is read as RKACCT02, so its rows go into
                            // that table.
                            if (text == "RKACCT02O")
                            {
                                text = "RKACCT02";
                            }
                            if ((!mStruct._mData.ContainsKey(text)) && (!FieldHlp))
                            {
                                throw new Exception("Invalid table.");
                            }
                        }
                        else if (text3.StartsWith("FIELD="))
                        {
                            text3 = text3.Substring("FIELD=".Length);
                            // If a table name comes up again, the field list from its first FIELD
                            // line is kept for all of its rows.
                            if (!mFieldsChecklst.ContainsKey(text))
                            {
                                mFieldsChecklst.Add(text, (from tbl in text3.Split(new string[]
                                {
                                    "~W~"
                                }, StringSplitOptions.None)
                                                           select tbl).ToList<string>());
                            }
                            if (!dataSet.Tables.Contains(text))
                            {
                                if (FieldHlp)
                                {
                                    DataTable dt = new DataTable();
                                    dt.Columns.Add("FIELD01");
                                    dt.Columns.Add("OPR");
                                    dt.TableName = text;
                                    dataSet.Tables.Add(dt);
                                }
                                else
                                {
                                    dataSet.Tables.Add(this.GetEmptyMobileTable(mStruct._mData[text], mFieldsChecklst[text]));
                                }
                            }
                        }
                        else if (!text3.StartsWith("VERSION") && !text3.StartsWith("DTYPE") && !text3.StartsWith("DTYPE"))
                        {
                            // Any other line is a further row of the current table, split on ~W~
                            // and matched to the FIELD list by position.
                            FillRow(dataSet.Tables[text], mFieldsChecklst[text], (from tbl in text3.Split(new string[]
                            {
                            "~W~"
                            }, StringSplitOptions.None)
                                                select tbl).ToList<string>());
                        }
                        text3 = streamReader.ReadLine();
                    }
                }
                catch
                {
                    // Every failure inside the loop, including an invalid table name, surfaces as
                    // this one generic exception.
                    throw new Exception("Error While Importing");
                }
            }
            // Field-help tables are folded into one table named FieldHelp, with one column per
            // block. Its first row takes each block's OPR from that block's first row, the later
            // rows take the FIELD01 values, and empty strings fill out the shorter blocks.
            if (FieldHlp)
            {
                DataTable dt = new DataTable();
                dt.TableName = "FieldHelp";
                List<List<string>> lstValues = new List<List<string>>();

                int maxRowCount = 0;
                for (int i = 0; i < dataSet.Tables.Count; i++)
                {
                    dt.Columns.Add(dataSet.Tables[i].TableName);
                    int rowsCountMax = dataSet.Tables[i].Rows.Count;

                    if (rowsCountMax > maxRowCount)
                    {
                        maxRowCount = rowsCountMax;
                    }

                    List<string> tblValArra = new List<string>();

                    foreach (var item in dataSet.Tables[i].AsEnumerable())
                    {
                        tblValArra.Add(item[0].ToString() + "~W~" + item[1].ToString());
                    }

                    lstValues.Add(tblValArra);
                }

                if (maxRowCount > 0)
                {
                    DataRow dataRow = dt.NewRow();
                    for (int j1 = 0; j1 < lstValues.Count; j1++)
                    {
                        // Example: a block CITY with the rows (a, X) and (b, X) gives the column
                        // CITY the rows X, a, b, which rebuilds the distinct list that
                        // Export_FieldHelp started from.
                        dataRow[j1] = lstValues[j1][0].ToString().Split(new string[] { "~W~" }, StringSplitOptions.None)[1];
                    }

                    dt.Rows.Add(dataRow);

                    for (int row = 0; row < maxRowCount; row++)
                    {
                        DataRow dataRow2 = dt.NewRow();
                        for (int lc = 0; lc < lstValues.Count; lc++)
                        {
                            if (lstValues[lc].Count > row)
                            {
                                dataRow2[lc] = lstValues[lc][row].Split(new string[] { "~W~" }, StringSplitOptions.None)[0];
                            }
                            else
                            {
                                dataRow2[lc] = "";
                            }

                        }
                        dt.Rows.Add(dataRow2);
                    }

                }

                // The block tables are removed, so the returned set holds only FieldHelp.
                dataSet.Tables.Clear();
                dataSet.Tables.Add(dt);

            }

            importError = ImportError;
            return dataSet;
        }

        /// <summary>
        /// Reads the JSON written by Export_v4 from filePath. Each Tables entry becomes a DataTable
        /// with a column per Fields entry and a row per Data entry; mStruct is not used.
        /// </summary>
        public DataSet ImportV2(MDataStructure mStruct, out string importError)
        {
            DataSet dataSet = new DataSet();

            string jsonFile = File.ReadAllText(filePath);
            bool FieldHlp = false;

            foreach (JObject tbl in ((JArray)JObject.Parse(jsonFile)["Tables"]).Values<JObject>())
            {
                string tableName = tbl["TableName"].ToString();
                // FieldHlp is reassigned for every table, so whether the folding below runs
                // depends only on the last table's name.
                FieldHlp = tableName.Contains("FieldHelp");
                if (FieldHlp)
                {
                    // The part after the first comma becomes the name, so FieldHelp,CITY gives
                    // CITY; a name without a comma throws here.
                    tableName = tableName.Split(new char[] { ',' })[1];
                }

                JArray JAFields = (JArray)tbl["Fields"];
                JArray JAData = (JArray)tbl["Data"];

                DataTable dataTable = new DataTable(tableName);

                foreach (var item in JAFields)
                {
                    JValue _item = (JValue)item;

                    DataColumn dataColumn = new DataColumn(_item.ToString());
                    try
                    {
                        // The column type comes from the first data row's token: strings, floats
                        // and dates map to string, double and DateTime, and anything else to
                        // string. If there are no rows or the field is missing, the error is
                        // logged and the column keeps DataColumn's default type, string.
                        JTokenType _TypeCode = JAData[0][_item.ToString()].Type;

                        switch (_TypeCode)
                        {
                            case JTokenType.String:
                                dataColumn.DataType = "".GetType(); break;
                            case JTokenType.Float:
                                dataColumn.DataType = typeof(double); break;
                            case JTokenType.Date:
                                dataColumn.DataType = DateTime.Now.GetType(); break;
                            default:
                                dataColumn.DataType = "".GetType(); break;
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalClass.WriteLog(ex, LogType.Error, CompanyPath);
                    }

                    dataTable.Columns.Add(dataColumn);
                }

                foreach (var itemRow in JAData)
                {
                    DataRow dataRow = dataTable.NewRow();
                    string _tmpCode = "";
                    // The first bad value stops filling the row. The field set to null is the one
                    // that failed, and the partly filled row is still added. The message is
                    // returned through importError.
                    try
                    {
                        foreach (var items in JAFields)
                        {
                            JValue lbl = (JValue)items;
                            _tmpCode = lbl.ToString();
                            dataRow[lbl.ToString()] = itemRow[lbl.ToString()];
                        }
                    }
                    catch (Exception ex)
                    {
                        ImportError = ex.Message;
                        dataRow[_tmpCode] = DBNull.Value;
                        GlobalClass.WriteLog(ex, LogType.Error, CompanyPath);
                    }

                    dataTable.Rows.Add(dataRow);
                }
                dataSet.Tables.Add(dataTable);
            }

            // Folds the field-help tables into one FieldHelp table, in the same way as the
            // matching step in Import.
            if (FieldHlp)
            {
                DataTable dt = new DataTable();
                dt.TableName = "FieldHelp";
                List<List<string>> lstValues = new List<List<string>>();

                int maxRowCount = 0;
                for (int i = 0; i < dataSet.Tables.Count; i++)
                {
                    dt.Columns.Add(dataSet.Tables[i].TableName);
                    int rowsCountMax = dataSet.Tables[i].Rows.Count;

                    if (rowsCountMax > maxRowCount)
                    {
                        maxRowCount = rowsCountMax;
                    }

                    List<string> tblValArra = new List<string>();

                    foreach (var item in dataSet.Tables[i].AsEnumerable())
                    {
                        tblValArra.Add(item[0].ToString() + "~W~" + item[1].ToString());
                    }

                    lstValues.Add(tblValArra);
                }

                if (maxRowCount > 0)
                {
                    DataRow dataRow = dt.NewRow();
                    for (int j1 = 0; j1 < lstValues.Count; j1++)
                    {
                        dataRow[j1] = lstValues[j1][0].ToString().Split(new string[] { "~W~" }, StringSplitOptions.None)[1];
                    }

                    dt.Rows.Add(dataRow);

                    for (int row = 0; row < maxRowCount; row++)
                    {
                        DataRow dataRow2 = dt.NewRow();
                        for (int lc = 0; lc < lstValues.Count; lc++)
                        {
                            if (lstValues[lc].Count > row)
                            {
                                dataRow2[lc] = lstValues[lc][row].Split(new string[] { "~W~" }, StringSplitOptions.None)[0];
                            }
                            else
                            {
                                dataRow2[lc] = "";
                            }

                        }
                        dt.Rows.Add(dataRow2);
                    }

                }

                dataSet.Tables.Clear();
                dataSet.Tables.Add(dt);

            }

            importError = ImportError;
            return dataSet;
        }
        /// <summary>
        /// Builds an empty table named by FIELD02, with columns only for the _fields and then
        /// _extraFields entries whose FIELD12 appears in the file's field list. Columns follow the
        /// structure's order, not the file's order.
        /// </summary>
        private DataTable GetEmptyMobileTable(MobileDataTable mdt, List<string> mFields)
        {
            DataTable dataTable = new DataTable();
            dataTable.TableName = mdt._table.FIELD02;
            foreach (RKANV03 item in mdt._fields)
            {
                if (mFields.Contains(item.FIELD12))
                {
                    dataTable.Columns.Add(this.GetColumn(item));
                }
            }
            foreach (RKANV03 item2 in mdt._extraFields)
            {
                if (mFields.Contains(item2.FIELD12))
                {
                    dataTable.Columns.Add(this.GetColumn(item2));
                }
            }
            return dataTable;
        }
        /// <summary>
        /// FIELD04 codes C, N and D give string, decimal and DateTime columns. Any other code
        /// leaves DataColumn's default type, string, so FillRow treats those columns as text.
        /// </summary>
        private DataColumn GetColumn(RKANV03 item)
        {
            DataColumn dataColumn = new DataColumn();
            dataColumn.ColumnName = item.FIELD12;
            string fieldType = item.FIELD04;
            switch (fieldType)
            {
                case "C":
                    {
                        dataColumn.DataType = typeof(string);
                    }
                    break;
                case "N":
                    {
                        dataColumn.DataType = typeof(decimal);
                    }
                    break;
                case "D":
                    {
                        dataColumn.DataType = typeof(DateTime);
                    }
                    break;
                default:
                    break;
            }
            return dataColumn;
        }
        /// <summary>
        /// Adds one row from values matched by position to mFields. A row whose value count differs
        /// from the field count is dropped without notice, and fields that are not among the
        /// table's columns are ignored.
        /// </summary>
        private void FillRow(DataTable mdt, List<string> mFields, List<string> mValues)
        {
            if (mFields.Count != mValues.Count)
            {
                return;
            }
            if (mdt == null)
            {
                throw new Exception("Error in data packets");
            }
            DataRow dataRow = mdt.NewRow();

            for (int i = 0; i < mFields.Count; i++)
            {
                if (mdt.Columns.Contains(mFields[i]))
                {
                    if (mdt.Columns[mFields[i]].DataType == typeof(string))
                    {
                        dataRow[mFields[i]] = mValues[i].Replace("~CHR13~", "\r").Replace("~CHR10~", "\n");
                    }
                    else if (mdt.Columns[mFields[i]].DataType == typeof(decimal))
                    {
                        string num = mValues[i].ToString();
                        // A blank number is stored as 0.
                        if (string.IsNullOrWhiteSpace(num))
                        {
                            num = "0";
                        }
                        else if (num.ToUpper().Equals("NAN"))
                        {
                            // NaN is also stored as 0, but it sets ImportError and logs the field
                            // name together with the row's value at the GUID field's position.
                            num = "0";
                            ImportError = "Problem in App Order recheck in miracle agian, See Log.";
                            int guid_index = mFields.FindIndex(v => v == "GUID");
                            GlobalClass.WriteLog("Nan Field Value in Record Field:" + mFields[i] + " & GUID: " + mValues[guid_index], LogType.Info, CompanyPath);
                        }
                        // Convert.ToDecimal parses with the current culture, and any other text
                        // that is not a number throws.
                        dataRow[mFields[i]] = Convert.ToDecimal(num);
                    }
                    else if (mdt.Columns[mFields[i]].DataType == typeof(DateTime))
                    {
                        // A blank date, or one whose trimmed length is not exactly 10, gets the
                        // fixed fallback DateTime. Ten-character values, such as the yyyy-MM-dd
                        // text that GetRowValues writes, go through STOD_mobile.
                        if (string.IsNullOrWhiteSpace(mValues[i].Trim()))
                        {
                            dataRow[mFields[i]] = new DateTime(1899, 12, 30);
                        }
                        else if (mValues[i].Trim().Length == 10)
                        {
                            dataRow[mFields[i]] = GlobalClass.STOD_mobile(mValues[i]);
                        }
                        else
                        {
                            dataRow[mFields[i]] = new DateTime(1899, 12, 30);
                        }

                        if (dataRow[mFields[i]] == null)
                        {
                            dataRow[mFields[i]] = new DateTime(1899, 12, 30);
                        }
                    }
                }
            }
            mdt.Rows.Add(dataRow);
        }
    }
}
