/*
 * Builds and holds the per-table sync metadata. LoadMDataStructure reads a table list and a field
 * list through PacketConfig, creates one MobileDataTable per table row with its query from
 * GeneratePacketquery and any extra fields, and stores it in _mData under that row's Field02 text.
 * FillFreezDetail reads the "RKYRMM" entry of that dictionary, so it has an effect only after
 * LoadMDataStructure has loaded that table. FillGstExp_InvDetail does not use the dictionary: it
 * decrypts two stored XML files, copies one table from each into _GstExpense and _GstInvoice, and
 * pads them with the columns of matching detail templates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using JalneLia.Export;

namespace JalneLia.Class
{
    public partial class MDataStructure
    {
        /// <summary>
        /// Keyed by the Field02 text exactly as read. LoadMDataStructure clears and refills it, and
        /// FillFreezDetail looks up "RKYRMM" in it.
        /// </summary>
        public Dictionary<string, MobileDataTable> _mData = new Dictionary<string, MobileDataTable>();
        /// <summary>
        /// Reused by the load loop: each pass assigns a new instance before it is added, so
        /// dictionary entries never share one object; after loading it still points at the last
        /// table added.
        /// </summary>
        MobileDataTable md;
        /// <summary>
        /// Stays null unless FillGstExp_InvDetail found and read its stored file, so readers must
        /// handle null.
        /// </summary>
        public DataTable _GstExpense;
        public DataTable _GstInvoice;
        /// <summary>
        /// Null until FillFreezDetail runs, and still null afterwards when no "RKYRMM" table was
        /// loaded.
        /// </summary>
        public DataTable _dtFreeze;

        public MDataStructure()
        {

        }

        /// <summary>
        /// Rebuilds _mData from scratch. ds and config go to PacketConfig, config is also read
        /// inside the loop, and YearNo is passed on to GeneratePacketquery. A non-numeric Field01
        /// or Field03 makes Int32.Parse throw, and a repeated Field02 makes Dictionary.Add throw;
        /// either way _mData is left partly filled.
        /// </summary>
        public void LoadMDataStructure(DbHandler dbh, string YearNo, DataSet ds=null, SyncConfig config = null)
        {
            // Clearing first lets a second call reload without duplicate-key errors from the
            // previous load.
            _mData.Clear();
            PacketConfig p = new PacketConfig(ds, config);
            if (p.dtANV02.Rows.Count > 0)
            {
                foreach (DataRow dr in p.dtANV02.Rows)
                {
                    md = new MobileDataTable();

                    md._table.FIELD01 = Int32.Parse(dr["Field01"].ToString());
                    md._table.FIELD02 = dr["Field02"].ToString();
                    md._table.FIELD03 = Int32.Parse(dr["Field03"].ToString());
                    md._table.FIELD04 = dr["Field04"].ToString();
                    md._table.FIELD05 = dr["Field05"].ToString();
                    md._table.AppCode = dr["AppCode"].ToString();

                    // Only the case of report rights without consumer or sales rights narrows the
                    // fields to rows whose Field19 is OS, OC, OSC or O; every other combination
                    // keeps all fields of the table.
                    if(config.IsConsumerAppRights == false && config.IsSalesAppRights == false && config.IsReporAppRights == true)
                    {
                        // Field01 is appended unquoted, so the filter compares FIELD02 as a
                        // number; for Field01 = 5 it reads "FIELD02=5 And Field19 in
                        // ('OS','OC','OSC','O')".
                        p.dtANV03.DefaultView.RowFilter = "FIELD02=" + dr["Field01"].ToString() + " And Field19 in ('OS','OC','OSC','O')";
                    }
                    else
                    {
                        p.dtANV03.DefaultView.RowFilter = "FIELD02=" + dr["Field01"].ToString();
                    }
                    // The filtered view is turned into a separate table, so setting the next row's
                    // RowFilter does not change the fields handed over here; md is passed by ref,
                    // so GeneratePacketquery may change or replace it before it is stored.
                    md._query = GeneratePacketquery(ref dbh, dr["Field02"].ToString(), p.dtANV03.DefaultView.ToTable().Copy(), ref md, YearNo);

                    // for send field to mobile which is not in dtAnv03. ex RKACCT41 have year opening balance FIELD03 
                    AddExtraFields(Convert.ToString(dr["Field02"]).ToUpper(), md);
                    
                    // AddExtraFields got the upper-cased name while the key keeps the original
                    // casing, so lookups such as "RKYRMM" must match the case stored in Field02.
                    _mData.Add(dr["Field02"].ToString(), md);
                }
            }
        }
        /// <summary>
        /// Both halves follow the same steps: read the template columns, decrypt the stored file,
        /// take one table, and add any template columns it lacks. If _SSInvReq is false, the file
        /// is missing or the table is absent, that field stays null.
        /// </summary>
        public void FillGstExp_InvDetail(SyncConfig _sSetup)
        {
            ReadExpenseInvoiceType eType = new ReadExpenseInvoiceType();
            DataTable _dtExp = eType.ReadDetail("RKACCM45E.XML", _sSetup);
            DataTable _dtInv = eType.ReadDetail("RKACCM45I.XML", _sSetup);

            _GstExpense = null;
            // Path is CompanyPath\YR<CurrentYear>\<store file name>, so the file is looked up per
            // financial-year folder.
            string filePath = Path.Combine(_sSetup.CompanyPath, "YR" + _sSetup.CurrentYear, GlobalClass.FetchStoreFileName(StoreFile.ExpenseType));
            if(_sSetup._mSetup._SSInvReq && File.Exists(filePath))
            {
                DataSet ds = new DataSet();
                EncrDecrHandler encDecrHandler = new EncrDecrHandler(_sSetup.CompanyPath);
                // Decrypts to a sibling file with a .mir extension, reads it as XML, then deletes
                // it, so the decrypted copy exists on disk only between these steps.
                encDecrHandler.WFA_DecryptFile(filePath, Path.ChangeExtension(filePath, ".mir"), GlobalClass.EncryKey);
                ds.ReadXml(Path.ChangeExtension(filePath, ".mir"));
                File.Delete(Path.ChangeExtension(filePath, ".mir"));
                if (ds.Tables.Contains("RKACCM45E"))
                {
                    _GstExpense = ds.Tables["RKACCM45E"].Copy();
                    // Adds only the columns the template has and the stored table lacks, using
                    // name and type only; existing rows get DBNull in them, and extra columns from
                    // the stored file are kept.
                    foreach (DataColumn dc in _dtExp.Columns)
                    {
                        if (!_GstExpense.Columns.Contains(dc.ColumnName))
                        {
                            DataColumn _dc = new DataColumn(dc.ColumnName, dc.DataType);
                            _GstExpense.Columns.Add(_dc);
                        }
                    }
                }
            }
            // Same steps for the invoice type file and the RKACCM45I table.
            _GstInvoice = null;
            filePath = Path.Combine(_sSetup.CompanyPath, "YR" + _sSetup.CurrentYear, GlobalClass.FetchStoreFileName(StoreFile.InvoiceType));
            if (_sSetup._mSetup._SSInvReq && File.Exists(filePath))
            {
                DataSet ds = new DataSet();
                EncrDecrHandler encDecrHandler = new EncrDecrHandler(_sSetup.CompanyPath);
                encDecrHandler.WFA_DecryptFile(filePath, Path.ChangeExtension(filePath, ".mir"), GlobalClass.EncryKey);
                ds.ReadXml(Path.ChangeExtension(filePath, ".mir"));
                File.Delete(Path.ChangeExtension(filePath, ".mir"));
                if (ds.Tables.Contains("RKACCM45I"))
                {
                    _GstInvoice = ds.Tables["RKACCM45I"].Copy();
                    foreach (DataColumn dc in _dtInv.Columns)
                    {
                        if (!_GstInvoice.Columns.Contains(dc.ColumnName))
                        {
                            DataColumn _dc = new DataColumn(dc.ColumnName, dc.DataType);
                            _GstInvoice.Columns.Add(_dc);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Needs a prior LoadMDataStructure; without an "RKYRMM" entry it returns with _dtFreeze
        /// null.
        /// </summary>
        public void FillFreezDetail(DbHandler dbh)
        {
            _dtFreeze = null;
            if (!_mData.ContainsKey("RKYRMM"))
                return;
            MobileDataTable _yrmm = _mData["RKYRMM"];
            _dtFreeze = new DataTable();
            DataFreeze df_ = new DataFreeze();
            // The table built just above is replaced by GeneratePacket's result; the four
            // remaining arguments are passed as empty strings.
            _dtFreeze = df_.GeneratePacket(dbh, _yrmm,"","","","");
        }

        /// <summary>
        /// _tbl is compared upper-case. RKACCT41 gets seven extra fields; RKACCT02 and RKACCT02O
        /// get five, the same list without T52F46 and T52F06; any other table gets none. Each entry
        /// uses the same name for FIELD03 and FIELD12, FIELD19 "OSC", and either "N" with 17 and 4
        /// or "C" with 1 and 0.
        /// </summary>
        private void AddExtraFields(string _tbl, MobileDataTable md)
        {
            if (_tbl == "RKACCT41")
            {
                md._extraFields.Add(new RKANV03 { FIELD03 = "T52F13", FIELD12 = "T52F13", FIELD04 = "N", FIELD05 = 17, FIELD06 = 4, FIELD19 = "OSC" });
                md._extraFields.Add(new RKANV03 { FIELD03 = "T52F20", FIELD12 = "T52F20", FIELD04 = "N", FIELD05 = 17, FIELD06 = 4, FIELD19 = "OSC" });
                md._extraFields.Add(new RKANV03 { FIELD03 = "T52F26", FIELD12 = "T52F26", FIELD04 = "N", FIELD05 = 17, FIELD06 = 4, FIELD19 = "OSC" });
                md._extraFields.Add(new RKANV03 { FIELD03 = "T52F46", FIELD12 = "T52F46", FIELD04 = "C", FIELD05 = 1, FIELD06 = 0, FIELD19 = "OSC" });
                md._extraFields.Add(new RKANV03 { FIELD03 = "T52F06", FIELD12 = "T52F06", FIELD04 = "C", FIELD05 = 1, FIELD06 = 0, FIELD19 = "OSC" });
                md._extraFields.Add(new RKANV03 { FIELD03 = "T52F37", FIELD12 = "T52F37", FIELD04 = "N", FIELD05 = 17, FIELD06 = 4, FIELD19 = "OSC" });
                md._extraFields.Add(new RKANV03 { FIELD03 = "T52F41", FIELD12 = "T52F41", FIELD04 = "N", FIELD05 = 17, FIELD06 = 4, FIELD19 = "OSC" });
            }
            else if (_tbl == "RKACCT02" || _tbl == "RKACCT02O")
            {
                md._extraFields.Add(new RKANV03 { FIELD03 = "T52F13", FIELD12 = "T52F13", FIELD04 = "N", FIELD05 = 17, FIELD06 = 4, FIELD19 = "OSC" });
                md._extraFields.Add(new RKANV03 { FIELD03 = "T52F20", FIELD12 = "T52F20", FIELD04 = "N", FIELD05 = 17, FIELD06 = 4, FIELD19 = "OSC" });
                md._extraFields.Add(new RKANV03 { FIELD03 = "T52F26", FIELD12 = "T52F26", FIELD04 = "N", FIELD05 = 17, FIELD06 = 4, FIELD19 = "OSC" });
                md._extraFields.Add(new RKANV03 { FIELD03 = "T52F37", FIELD12 = "T52F37", FIELD04 = "N", FIELD05 = 17, FIELD06 = 4, FIELD19 = "OSC" });
                md._extraFields.Add(new RKANV03 { FIELD03 = "T52F41", FIELD12 = "T52F41", FIELD04 = "N", FIELD05 = 17, FIELD06 = 4, FIELD19 = "OSC" });
            }
        }
    }
}
