/*
 * Flattens DOC_ISSUE error details from an upload response into a DataTable named DOCS, one row
 * per error record. GenerateDataTableFromJson_docs fills the layout from GetDOCSDataTableStructure
 * and returns null for null input or on any exception.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace MelriZo.Syderio_GSTR1
{
    class W1DOCS
    {
        /// <summary>
        /// Each detail's three counts are copied onto every one of its error rows. A detail whose
        /// ErrorRecords is null goes, with the table, to GlobalClass.TotalErrorRecords_gstr1.
        /// </summary>
        public DataTable GenerateDataTableFromJson_docs(List<G1Detail> jmodelDocs)
        {
            DataTable dt = null;
            try
            {
                if (jmodelDocs != null)
                {
                    dt = GetDOCSDataTableStructure();
                    foreach (var item in jmodelDocs)
                    {
                        if (item.ErrorRecords != null)
                        {
                            foreach (var item1 in item.ErrorRecords)
                            {
                                var row = dt.NewRow();
                                // The fields here are assigned without any Convert call, so no
                                // number parsing happens at this step.
                                row["Document_Number"] = item1.doc_num;
                                row["Number"] = item1.num;
                                row["Sr_no_From"] = item1.from;
                                row["Sr_no_To"] = item1.to;
                                row["Total_Number"] = item1.totnum;
                                row["Cancel"] = item1.cancel;
                                row["Net_Issue"] = item1.net_issue;
                                row["Errormessage"] = item1.errormessage;
                                row["Errorcode"] = item1.errorcode;
                                row["TotalRecordsCount"] = item.TotalRecordsCount;
                                row["ProcessedRecordscount"] = item.ProcessedRecordscount;
                                row["ErrorRecordsCount"] = item.ErrorRecordsCount;
                                dt.Rows.Add(row);
                            }
                        }
                        else
                        {
                            GlobalClass.TotalErrorRecords_gstr1(dt, item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                dt = null;
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
            }
            return dt;
        }
        /// <summary>
        /// The layout includes a Rate column, but GenerateDataTableFromJson_docs never sets it, so
        /// it stays DBNull in every row that method builds.
        /// </summary>
        private DataTable GetDOCSDataTableStructure()
        {
            DataTable dt = new DataTable()
            {
                TableName = "DOCS",
                Columns =
                {
                    {"Number", typeof(string)},
                    {"Document_Number", typeof(string)},
                    {"Sr_no_From", typeof(string)},
                    {"Sr_no_To", typeof(string)},
                    {"Total_Number", typeof(string)},
                    {"Cancel", typeof(string)},
                    {"Rate", typeof(decimal)},
                    {"Net_Issue", typeof(string)},
                    {"Errormessage", typeof(string)},
                    {"Errorcode", typeof(string)},
                    {"TotalRecordsCount", typeof(Int32)},
                    {"ProcessedRecordscount", typeof(Int32)},
                    {"ErrorRecordsCount", typeof(Int32)}
                }
            };
            return dt;

        }
    }
}
