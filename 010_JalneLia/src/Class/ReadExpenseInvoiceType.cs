/*
 * Builds a DataTable of expense or invoice-type records for one company year, chosen by the file
 * name passed in. ReadDetail picks its source from the configured version number. Below 9.6, or
 * when that number is blank or unparsable, it parses an XML export node by node: it decrypts one
 * packed element per node, slices it into fixed-width fields, then filters the resulting objects
 * and converts them to a table. Otherwise it queries year tables through DbHandler with similar
 * filters. Both paths run UniCodeProcess on FIELD02 when the language id is "01", and
 * UniCodeProcess logs through the config that ReadDetail stores, so ReadDetail must run first.
 * ReadSelectedINVExp separately decrypts a file to temporary XML and adds the columns listed in a
 * MobileDataTable.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using JalneLia.Model;
using JalneLia.Model;

namespace JalneLia.Class
{
    public class ReadExpenseInvoiceType
    {
        /// <summary>
        /// Overwritten by every ReadDetail call, so it holds the config of the latest call;
        /// UniCodeProcess reads its CompanyPath only when logging a failure.
        /// </summary>
        private SyncConfig _SyncConfig;

        /// <summary>
        /// Returns expense rows for "RKACCM45E.XML" or invoice-type rows for "RKACCM45I.XML", and
        /// an empty table for any other name on either path. The export is looked up as
        /// CompanyPath\YR{CurrentYear}\FileName, so CurrentYear 24 gives
        /// CompanyPath\YR24\RKACCM45E.XML.
        /// </summary>
        public DataTable ReadDetail(string FileName, SyncConfig _SynCon)
        {
            string XMLStr = "";
            string FilePath = Path.Combine(_SynCon.CompanyPath, "YR" + _SynCon.CurrentYear, FileName);
            string decStr;
            string[] NoData;
            string[] SplArray;
            XmlNodeList nodeListEx;
            List<Expense> lstEX = new List<Expense>();
            List<InvoiceType> listIt = new List<InvoiceType>();
            Expense EXObj;
            InvoiceType ItObj;
            // Stays 0 when MiracleVersionNo is blank or does not parse, which sends the call down
            // the XML-file path.
            float mirVer=0;
            _SyncConfig = _SynCon;
            if (_SynCon.MiracleVersionNo.Trim().Length > 0)
            {
                try
                {
                    // InvariantCulture makes "9.6" parse with a dot as the separator on any
                    // machine locale; a value such as "abc" throws here and falls back to 0.
                    mirVer = Convert.ToSingle(_SynCon.MiracleVersionNo, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch 
                {
                    mirVer = 0;
                }
            }
            // Versions below 9.6 read the XML export file; 9.6 and above read the year database
            // tables instead.
            if (mirVer < 9.6)
            {
                NoData = new string[] { "<ROOT_NODE>" };
                if (File.Exists(FilePath))
                {
                    XMLStr = File.ReadAllText(FilePath);
                    // Keeps only the text after the first "<ROOT_NODE>" marker and puts the marker
                    // back, so any leading header is dropped. For example,
                    // "hdr<ROOT_NODE><R/></ROOT_NODE>" becomes "<ROOT_NODE><R/></ROOT_NODE>". Text
                    // after a second marker would also be dropped, and a file without the marker
                    // yields an empty root.
                    SplArray = XMLStr.Split(NoData, StringSplitOptions.None);
                    if (SplArray.Length > 1)
                    {
                        XMLStr = NoData[0].ToString() + SplArray[1];
                    }
                    else
                    {
                        XMLStr = "<ROOT_NODE></ROOT_NODE>";
                    }
                }
                // When the file does not exist, XMLStr is still the empty string here, so an empty
                // root is used and an empty table is returned.
                if (XMLStr.Length == 0)
                {
                    XMLStr = "<ROOT_NODE></ROOT_NODE>";
                }
                XmlDocument XmlDom = new XmlDocument();
                XmlDom.LoadXml(XMLStr);
                // The first element that GetElementsByTagName("*") returns is the document
                // element, so its children are the record nodes walked below.
                nodeListEx = XmlDom.GetElementsByTagName("*")[0].ChildNodes;
                for (int intCnt = 0; intCnt < nodeListEx.Count; intCnt++)
                {
                    // Each node has its own try. A missing L6, D2 or packed child, a decrypted
                    // string shorter than the slices taken, or a non-numeric A7 or B2 throws; the
                    // error is logged and only that node is skipped.
                    try
                    {
                        // Only nodes whose L6 is G are used. D2 then chooses expense handling (E)
                        // or invoice-type handling (T), and any other D2 value is ignored.
                        if (GlobalClass.RemoveBracket(nodeListEx[intCnt]["L6"].InnerText.ToString()) == "G")
                        {
                            if (GlobalClass.RemoveBracket(nodeListEx[intCnt]["D2"].InnerText.ToString()) == "E")
                            {
                                // A3 is XML-name-decoded, then decrypted, then sliced by position:
                                // char 0 goes to FIELD03, char 1 to FIELD06, chars 2–3 to FIELD21,
                                // chars 4–5 to FIELD22, and chars 6–13 to FIELD54. The string
                                // therefore needs at least 14 characters.
                                decStr = ReturnDecryptString(XmlConvert.DecodeName(nodeListEx[intCnt]["A3"].InnerText), _SynCon);
                                EXObj = new Expense();
                                // Optional elements are copied only when present, so an absent
                                // element leaves the property at its default; both the indexer and
                                // SelectSingleNode take the first matching child.
                                if (nodeListEx[intCnt].SelectSingleNode("A2") != null)
                                    EXObj.FIELD02 = GlobalClass.RemoveBracket(nodeListEx[intCnt]["A2"].InnerText);
                                EXObj.FIELD03 = decStr.Substring(0, 1);
                                if (nodeListEx[intCnt].SelectSingleNode("A4") != null)
                                    EXObj.FIELD04 = GlobalClass.RemoveBracket(nodeListEx[intCnt]["A4"].InnerText);
                                if (nodeListEx[intCnt].SelectSingleNode("A5") != null)
                                    EXObj.FIELD05 = GlobalClass.RemoveBracket(nodeListEx[intCnt]["A5"].InnerText);
                                EXObj.FIELD06 = decStr.Substring(1, 1);
                                if (nodeListEx[intCnt].SelectSingleNode("A7") != null)
                                    EXObj.FIELD07 = float.Parse(nodeListEx[intCnt]["A7"].InnerText);
                                if (nodeListEx[intCnt].SelectSingleNode("A8") != null)
                                    EXObj.FIELD08 = GlobalClass.RemoveBracket(nodeListEx[intCnt]["A8"].InnerText);
                                if (nodeListEx[intCnt].SelectSingleNode("A9") != null)
                                    EXObj.FIELD09 = GlobalClass.RemoveBracket(nodeListEx[intCnt]["A9"].InnerText);
                                if (nodeListEx[intCnt].SelectSingleNode("B2") != null)
                                    EXObj.FIELD12 = Int32.Parse(nodeListEx[intCnt]["B2"].InnerText);
                                if (nodeListEx[intCnt].SelectSingleNode("B4") != null)
                                    EXObj.FIELD14 = GlobalClass.RemoveBracket(nodeListEx[intCnt]["B4"].InnerText);
                                if (nodeListEx[intCnt].SelectSingleNode("B6") != null)
                                    EXObj.FIELD16 = GlobalClass.RemoveBracket(nodeListEx[intCnt]["B6"].InnerText);
                                if (nodeListEx[intCnt].SelectSingleNode("B7") != null)
                                    EXObj.FIELD17 = GlobalClass.RemoveBracket(nodeListEx[intCnt]["B7"].InnerText);
                                EXObj.FIELD21 = decStr.Substring(2, 2);
                                EXObj.FIELD22 = decStr.Substring(4, 2);
                                if (nodeListEx[intCnt].SelectSingleNode("D2") != null)
                                    EXObj.FIELD32 = GlobalClass.RemoveBracket(nodeListEx[intCnt]["D2"].InnerText);
                                if (nodeListEx[intCnt].SelectSingleNode("F3") != null)
                                    EXObj.FIELD53 = GlobalClass.RemoveBracket(nodeListEx[intCnt]["F3"].InnerText);
                                EXObj.FIELD54 = decStr.Substring(6, 8);
                                if (nodeListEx[intCnt].SelectSingleNode("F6") != null)
                                    EXObj.FIELD56 = GlobalClass.RemoveBracket(nodeListEx[intCnt]["F6"].InnerText);
                                if (nodeListEx[intCnt].SelectSingleNode("G1") != null)
                                    EXObj.FIELD61 = GlobalClass.RemoveBracket(nodeListEx[intCnt]["G1"].InnerText);
                                if (nodeListEx[intCnt].SelectSingleNode("G2") != null)
                                    EXObj.FIELD62 = GlobalClass.RemoveBracket(nodeListEx[intCnt]["G2"].InnerText);
                                if (nodeListEx[intCnt].SelectSingleNode("G3") != null)
                                    EXObj.FIELD63 = GlobalClass.RemoveBracket(nodeListEx[intCnt]["G3"].InnerText);
                                if (nodeListEx[intCnt].SelectSingleNode("H1") != null)
                                    EXObj.FIELD71 = GlobalClass.RemoveBracket(nodeListEx[intCnt]["H1"].InnerText);
                                if (nodeListEx[intCnt].SelectSingleNode("H5") != null)
                                    EXObj.FIELD75 = GlobalClass.RemoveBracket(nodeListEx[intCnt]["H5"].InnerText);
                                if (nodeListEx[intCnt].SelectSingleNode("J9") != null)
                                    EXObj.FIELD99 = GlobalClass.RemoveBracket(nodeListEx[intCnt]["J9"].InnerText);
                                if (nodeListEx[intCnt].SelectSingleNode("M1") != null)
                                    EXObj.M45F76 = GlobalClass.RemoveBracket(nodeListEx[intCnt]["M1"].InnerText);
                                if (nodeListEx[intCnt].SelectSingleNode("L4") != null)
                                    EXObj.M45F84 = GlobalClass.RemoveBracket(nodeListEx[intCnt]["L4"].InnerText);
                                if (nodeListEx[intCnt].SelectSingleNode("L9") != null)
                                    EXObj.M45F87 = GlobalClass.RemoveBracket(nodeListEx[intCnt]["L9"].InnerText);
                                if (nodeListEx[intCnt].SelectSingleNode("K0") != null)
                                    EXObj.M45F98 = GlobalClass.RemoveBracket(nodeListEx[intCnt]["K0"].InnerText);
                                // An expense is kept only when FIELD22 is SS and FIELD09 is not D,
                                // the same two conditions the database query applies.
                                if (EXObj.FIELD22 == "SS" && (EXObj.FIELD09 != "D"))
                                {
                                    lstEX.Add(EXObj);
                                }

                            }
                            else if (GlobalClass.RemoveBracket(nodeListEx[intCnt]["D2"].InnerText.ToString()) == "T")
                            {
                                // Invoice types take their packed value from A1 instead. Chars 0–7
                                // go to FIELD01, char 8 to FIELD20, chars 9–10 to FIELD21 and
                                // chars 11–12 to FIELD22, so at least 13 characters are needed.
                                decStr = ReturnDecryptString(XmlConvert.DecodeName(nodeListEx[intCnt]["A1"].InnerText), _SynCon);
                                ItObj = new InvoiceType();
                                ItObj.FIELD01 = decStr.Substring(0, 8);
                                if (nodeListEx[intCnt].SelectSingleNode("A2") != null)
                                    ItObj.FIELD02 = GlobalClass.RemoveBracket(nodeListEx[intCnt]["A2"].InnerText);
                                if (nodeListEx[intCnt].SelectSingleNode("A5") != null)
                                    ItObj.FIELD05 = GlobalClass.RemoveBracket(nodeListEx[intCnt]["A5"].InnerText);
                                if (nodeListEx[intCnt].SelectSingleNode("A9") != null)
                                    ItObj.FIELD09 = GlobalClass.RemoveBracket(nodeListEx[intCnt]["A9"].InnerText);
                                if (nodeListEx[intCnt].SelectSingleNode("B0") != null)
                                    ItObj.FIELD10 = GlobalClass.RemoveBracket(nodeListEx[intCnt]["B0"].InnerText);
                                ItObj.FIELD20 = decStr.Substring(8, 1);
                                ItObj.FIELD21 = decStr.Substring(9, 2);
                                ItObj.FIELD22 = decStr.Substring(11, 2);
                                if (nodeListEx[intCnt].SelectSingleNode("D2") != null)
                                    ItObj.FIELD32 = GlobalClass.RemoveBracket(nodeListEx[intCnt]["D2"].InnerText);
                                if (nodeListEx[intCnt].SelectSingleNode("J9") != null)
                                    ItObj.FIELD99 = GlobalClass.RemoveBracket(nodeListEx[intCnt]["J9"].InnerText);
                                if (nodeListEx[intCnt].SelectSingleNode("L2") != null)
                                    ItObj.M45F81 = GlobalClass.RemoveBracket(nodeListEx[intCnt]["L2"].InnerText);
                                if (nodeListEx[intCnt].SelectSingleNode("K0") != null)
                                    ItObj.M45F98 = GlobalClass.RemoveBracket(nodeListEx[intCnt]["K0"].InnerText);

                                // An invoice type is kept only when FIELD22 is SS, FIELD20 is 1, 2
                                // or O, and FIELD09 is not D.
                                if (ItObj.FIELD22 == "SS")
                                {
                                    if (ItObj.FIELD20 == "1" || ItObj.FIELD20 == "2" || ItObj.FIELD20 == "O")
                                    {
                                        if (ItObj.FIELD09 != "D")
                                        {
                                            listIt.Add(ItObj);
                                        }
                                    }
                                }

                            }
                        }
                    }
                    catch (Exception Ex)
                    {
                        // The log entry carries the whole prepared XML text, so one bad node in a
                        // large file writes the full file content into the log.
                        GlobalClass.WriteLog("ReadDetail: " + Ex.Message + Environment.NewLine + Ex.StackTrace.ToString() + Environment.NewLine + "YR" + FileName + Environment.NewLine + "RET:" + XMLStr, LogType.Error, _SynCon.CompanyPath);
                    }
                }
                // Starts as a column-less table and is replaced only when the file name matches
                // and at least one object passed the filters, so an empty result has no columns at
                // all.
                DataTable dt = new DataTable();
                if ((FileName == "RKACCM45E.XML") && (lstEX.Count > 0))
                {
                    dt = GlobalClass.ToDataTable(lstEX);
                }
                else if ((FileName == "RKACCM45I.XML") && (listIt.Count > 0))
                {
                    dt = GlobalClass.ToDataTable(listIt);
                }
                // For language id "01" FIELD02 is converted in place; on a column-less table
                // UniCodeProcess finds no rows and changes nothing.
                if (_SynCon.CompanyLangId == "01")
                {
                    List<String> fields = null;
                    fields = new List<string> { "FIELD02" };
                    if (fields != null)
                    {
                        UniCodeProcess(dt, fields);
                    }
                }
                return dt;
            }
            else
            {
                // The tables are named after the export files, and GetData fills whichever one
                // matches the file name through its ref parameter.
                DataTable dtIT = new DataTable("RKACCM45I");
                DataTable dtEX = new DataTable("RKACCM45E");
                DbHandler dbManag = new DbHandler(_SynCon.CompanyPath);
                if (FileName == "RKACCM45E.XML")
                {
                    // The table name is built from CurrentYear, so year 24 reads YR24\RKYRM45.
                    // Besides the SS and D conditions, this query also requires M45F85 to be G and
                    // Field03 to be one of the listed codes.
                    string strEx = "Select * from YR" + _SynCon.CurrentYear + "\\RKYRM45 Where Field22 = 'SS' And Field09 != 'D' And M45F85 = 'G' And Field03 in ('E','1','2','3','4','O')";
                    dbManag.conManager.GetData(strEx, ref dtEX);
                    if (_SynCon.CompanyLangId == "01")
                    {
                        List<String> fields = null;
                        fields = new List<string> { "FIELD02" };
                        if (fields != null)
                        {
                            UniCodeProcess(dtEX, fields);
                        }
                    }
                    return dtEX;
                }
                else if (FileName == "RKACCM45I.XML")
                {
                    // Invoice types come from RKYRM47 with the XML path's conditions, plus one
                    // more that excludes rows where field10 and M45f74 are both Y.
                    string strIt = "Select * from YR" + _SynCon.CurrentYear + "\\RKYRM47 Where M45F85 = 'G' And Field22 = 'SS' and field20 in ('1','2','O') and field09 != 'D' and (field10 != 'Y' or M45f74 != 'Y')";
                    dbManag.conManager.GetData(strIt, ref dtIT);
                    if (_SynCon.CompanyLangId == "01")
                    {
                        List<String> fields = null;
                        fields = new List<string> { "FIELD02" };
                        if (fields != null)
                        {
                            UniCodeProcess(dtIT, fields);
                        }
                    }
                    return dtIT;
                }
                // Reached only for an unrecognised file name: an empty, column-less table named
                // RKACCM45.
                return new DataTable("RKACCM45");
            }
        }
        /// <summary>
        /// Rewrites each listed column of every row in place through ConvertUniCodeChar. Columns
        /// the table lacks are skipped, and a conversion that throws is logged while that cell
        /// keeps its old value. The log path comes from _SyncConfig, which ReadDetail sets.
        /// </summary>
        private void UniCodeProcess(DataTable dt, List<String> _fields)
        {
            UniCodeProcessHandler uniProcess = new UniCodeProcessHandler();
            foreach (DataRow mDr in dt.Rows)
            {
                foreach (String strField in _fields)
                {
                    try
                    {
                        if (dt.Columns.Contains(strField))
                            mDr[strField] = uniProcess.ConvertUniCodeChar(Convert.ToString(mDr[strField]));
                    }
                    catch (Exception E)
                    {
                        GlobalClass.WriteLog(strField + ":" + Convert.ToString(mDr[strField]) + (Environment.NewLine) + E.Message + " ## " + ((String.IsNullOrEmpty(E.StackTrace)) ? "" : E.StackTrace), LogType.Error, _SyncConfig.CompanyPath);
                    }
                }
            }
            uniProcess = null;
        }
        /// <summary>
        /// Strips brackets, trims surrounding whitespace, and decrypts the result with the company
        /// setup object held in the config.
        /// </summary>
        private string ReturnDecryptString(string Val, SyncConfig _SynCon)
        {
            Val = GlobalClass.RemoveBracket(Val);
            return _SynCon._mSetup.DecryptSetup(Val.Trim());
        }

        /// <summary>
        /// Decrypts the .Xls file to a temporary .mir file next to it, loads that as XML, then
        /// deletes it; the file's extension is replaced by ".mir" whatever its casing.
        /// </summary>
        public DataTable ReadSelectedINVExp(string FilePath,MobileDataTable md,string _Companypath)
        {
            // The handler is built for the given company path, and the key comes from
            // GlobalClass.EncryKey.
            EncrDecrHandler _EncDec = new EncrDecrHandler(_Companypath);
            DataSet ds = new DataSet();
            string TmpPath = Path.ChangeExtension(FilePath, ".mir");
            if (System.IO.File.Exists(FilePath))
            {
                // A missing source file, or a decryption that reports failure, falls through to
                // the empty table at the end.
                if (_EncDec.WFA_DecryptFile(FilePath, TmpPath, GlobalClass.EncryKey))
                {
                    // ReadXml infers the schema from the decrypted content. The temporary file is
                    // deleted straight after loading, so only the in-memory DataSet is used from
                    // here on.
                    ds.ReadXml(TmpPath);
                    System.IO.File.Delete(TmpPath);

                    // For each entry in md._fields, a column named by its FIELD12 is added unless
                    // it already exists. The returned table therefore always has those columns;
                    // added ones are of string type and hold DBNull in every existing row.
                    foreach(var field in md._fields)
                    {
                        if(!ds.Tables[0].Columns.Contains(field.FIELD12.ToString()))
                        {
                            DataColumn col = new DataColumn();
                            col.ColumnName = field.FIELD12.ToString();

                            ds.Tables[0].Columns.Add(col);
                        }
                        
                    }

                    // Only the first inferred table is returned, so data that ReadXml placed in
                    // further tables for nested elements is not part of the result.
                    return ds.Tables[0];
                }
            }
            return new DataTable();
        }
    }
}
