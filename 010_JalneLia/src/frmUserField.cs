/*
 * Shows a dialog where the user ticks which user fields go into mobile sync, and saves the ticks
 * to an encrypted XML file in the company's year folder. On Load, rows from UserFieldDetail are
 * filtered and passed to FillControl, which decrypts any saved file and calls GenerateGridControl
 * once per distinct Field32 value. That method adds a heading, then a label and a grid per
 * section, pre-ticking rows found in the saved data. Save (the button or Ctrl+Enter) collects the
 * ticked rows of every grid into a DataSet whose table names match the names GenerateGridControl
 * looks up. It then writes and encrypts that DataSet and queues requests through dbh.conManager,
 * which is disposed when the form closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using JalneLia.Class;
using System.Linq;

namespace JalneLia
{
    public partial class frmUserField : Form
    {
        /// <summary>
        /// Decrypts the saved file when the grids are built and encrypts it again on save, both
        /// times with GlobalClass.EncryKey.
        /// </summary>
        EncrDecrHandler enc;
        /// <summary>
        /// Database access for the company path. Its isConnected flag gates Load and the request
        /// queueing in Save, and FrmUserField_FormClosing disposes its connection manager.
        /// </summary>
        DbHandler dbh;
        /// <summary>
        /// Starts as the bare store file name and the constructor turns it into a full path. The
        /// decrypted copy sits beside it with the ".mir" extension.
        /// </summary>
        string FileName = GlobalClass.FetchStoreFileName(StoreFile.UserField);
        /// <summary>
        /// Company setup loaded in the constructor and handed to UserFieldDetail in Load.
        /// </summary>
        CompanySetup CS;
        SyncConfig config;

        /// <summary>
        /// Makes the Help column visible in each grid and lets Save queue FieldHelp requests.
        /// </summary>
        bool SolnoRio = false;
        /// <summary>
        /// Picks the "YR" + year folder for the store file and is passed to every setup and request
        /// call.
        /// </summary>
        string CurrentYear = "";

        /// <summary>
        /// Builds the database, setup and encryption helpers for CompanyPath before the form loads,
        /// because Load relies on dbh and CS being ready.
        /// </summary>
        public frmUserField(string CompanyPath, string _CurrentYear, SyncConfig conf, bool SolnoRio = false) 
        {
            InitializeComponent();
            this.CurrentYear = _CurrentYear;
            this.SolnoRio = SolnoRio;
            dbh = new DbHandler(CompanyPath);
            CS = new CompanySetup(_CurrentYear);
            // LoadSetup takes dbh, so dbh has to be created on the line above first.
            CS.LoadSetup(dbh, MR.objSyncMain.miraclePath, SolnoRio);
            enc = new EncrDecrHandler(CompanyPath);
            // Resolves the store file to CompanyPath, then the "YR" + year folder, then the bare
            // name. For example, year "X" gives CompanyPath\YRX\name.
            FileName = Path.Combine(CompanyPath, "YR" + _CurrentYear, FileName);
            this.FormClosing += new FormClosingEventHandler(FrmUserField_FormClosing);
            config = conf;
            #region dgv_css
            // Both styles are created by field initializers in the designer file and get their
            // properties here. Each generated grid uses style 4 for its cells and style 3 for its
            // column headers.
            this.dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            this.dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Window;
            this.dataGridViewCellStyle4.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.ControlText;
            this.dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            this.dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            this.dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            //
            // Column HeaderStyle
            //
            this.dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            this.dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            this.dataGridViewCellStyle3.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            this.dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            this.dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            this.dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            #endregion
        }

        /// <summary>
        /// Runs on every close, including the early closes from Load, and releases the connection
        /// manager.
        /// </summary>
        private void FrmUserField_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (dbh != null)
            {
                dbh.conManager.Dispose();
            }
        }

        #region "Methods..."
        /// <summary>
        /// Takes the filtered user field rows, reads the previous selection, and builds one group
        /// of grids for each distinct Field32 value.
        /// </summary>
        private void FillControl(DataTable dt)
        {
            // Distinct Field32 values; each one becomes a single call to GenerateGridControl.
            DataTable dtGroup = dt.DefaultView.ToTable(true, new string[] { "Field32" });

            DataSet ds = new DataSet();

            // When there is no saved file the DataSet stays empty, so every grid starts with
            // nothing ticked.
            if(System.IO.File.Exists(FileName))
            {
                // Decrypts to a temporary ".mir" file, loads it as XML and deletes it, so the
                // plain copy exists only while it is being read.
                enc.WFA_DecryptFile(FileName, Path.ChangeExtension(FileName, ".mir"), GlobalClass.EncryKey);
                ds.ReadXml(Path.ChangeExtension(FileName, ".mir"));
                File.Delete(Path.ChangeExtension(FileName, ".mir"));
            }
            // Running tab index. It goes up once per group here and once per grid inside
            // GenerateGridControl through ref, so grids get rising TabIndex values in the order
            // they are created.
            int tbi=0;
            foreach (DataRow dr in dtGroup.Rows)
            {
                tbi+=1;
                // Each group gets its own copy of the full table, so the filters set inside
                // GenerateGridControl leave dt untouched.
                GenerateGridControl(ref tbi, dr["FIELD32"].ToString(), dt.Copy(), ds);
            }
        }

        /// <summary>
        /// Adds a heading for UserFieldType to flpUserField, then a section label and a bound grid
        /// for each (FIELD07, FIELD31) section that has matching rows. Returns true if at least one
        /// grid was added.
        /// </summary>
        private bool GenerateGridControl(ref int tbi, string UserFieldType, DataTable dtSource, DataSet dsRead)
        {
            bool Cond = false;
            try
            {
                // The heading is built here but added only when the first non-empty section is
                // found, so a type with no usable rows leaves no heading.
                Label lblMemoHead = new Label();
                lblMemoHead.AutoSize = false;
                lblMemoHead.TextAlign = ContentAlignment.MiddleCenter;
                lblMemoHead.Font = new System.Drawing.Font("Verdana", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                lblMemoHead.Dock = DockStyle.Top;
                lblMemoHead.Width = flpUserField.Width - 50;
                switch (UserFieldType)
                {
                    case "OS":
                        lblMemoHead.Name = "lbl" + UserFieldType;
                        lblMemoHead.Text = "Sales Order";
                        break;
                    case "PM":
                        lblMemoHead.Name = "lbl" + UserFieldType;
                        lblMemoHead.Text = "Product Master";
                        break;
                    default:
                        break;
                }

                 // "OS" keeps the header and middle sections and "PM" keeps only the middle one.
                 // Any other type is filtered on FIELD32 alone.
                 string RowFilter = "FIELD32='" + UserFieldType + "'";
                switch (UserFieldType)
                {
                    case "OS":
                        RowFilter+= " AND (Field07 = 'H' Or Field07 = 'M')";
                        break;
                    case "PM":
                        RowFilter+=" AND (Field07='M')";
                        break;
                    default:
                        break;
                }
               
                DataTable dtDummy = dtSource.Copy();
                dtDummy.DefaultView.RowFilter = RowFilter;
                // Sorting by Field07 before taking distinct pairs puts "H" sections ahead of "M"
                // sections, so header grids appear above middle grids.
                dtDummy.DefaultView.Sort = "Field07";

                // One pass per distinct (Field07, Field31) pair. For example, rows (H, A), (H, A)
                // and (M, B) give two passes.
                foreach (DataRow dr in dtDummy.DefaultView.ToTable().DefaultView.ToTable(true, new string[] { "Field07", "Field31" }).Rows)
                {
                    Label lblMemo = new Label();
                    lblMemo.AutoSize = false;
                    lblMemo.TextAlign = ContentAlignment.MiddleLeft;
                    lblMemo.Font = new System.Drawing.Font("Verdana", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                    lblMemo.Dock = DockStyle.Top;
                    lblMemo.Width = flpUserField.Width - 50;
                    switch (dr["FIELD07"].ToString())
                    {
                        case "H":
                            lblMemo.Name = "lbl_H_" + UserFieldType + dr["FIELD31"].ToString();
                            lblMemo.Text = "Header";
                            break;
                        case "M":
                            lblMemo.Name = "lbl_M_" + UserFieldType + dr["FIELD31"].ToString();
                            lblMemo.Text = "Middle";
                            break;
                    }

                    // Keeps the rows of this section whose FIELD04 is C, N, D or M, projected to
                    // the columns the grid binds to.
                    DataTable dtData = dtSource.Copy();
                    dtData.DefaultView.RowFilter = "FIELD32='" + UserFieldType + "' AND FIELD07 ='" + dr["FIELD07"].ToString() + "' AND FIELD31 ='" + dr["FIELD31"].ToString() + "' AND FIELD04 in ('C','N','D','M')";
                    dtData = dtData.DefaultView.ToTable(false, new string[] { "FIELD01", "FIELD02", "FIELD03", "FIELD04", "FIELD05", "FIELD06", "FIELD07", "FIELD10", "FIELD11", "FIELD30","FIELD31"});
                    // IsActive starts as DBNull in every row; only rows ticked from the saved file
                    // or by the user hold 1.
                    dtData.Columns.Add("IsActive", typeof(int));
                    // Marks the newly built rows as unchanged, so GetChanges in bntSave_Click
                    // reports only later edits.
                    dtData.AcceptChanges();
                    if (dtData.Rows.Count > 0)
                    {
                        if (!Cond)
                        {
                            flpUserField.Controls.Add(lblMemoHead);
                        }
                        Cond = true;

                        // Adds one more tab index per grid, on top of the per-group step in
                        // FillControl.
                        tbi += 1;
                        DataGridView dgv = new DataGridView();
                        // The name encodes type, section and FIELD31, for example
                        // "dgv_OS_H_RKACCT41". bntSave_Click strips "dgv_" to name the saved
                        // table, and that is the same key looked up in dsRead below.
                        dgv.Name = ("dgv_" + UserFieldType + "_" + dr["FIELD07"].ToString() + "_" + dr["FIELD31"].ToString());
                        dgv.BackgroundColor = System.Drawing.SystemColors.Control;
                        dgv.Dock = DockStyle.Top;
                        dgv.Margin = new Padding(4, 3, 4, 3);
                        dgv.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                        dgv.AllowUserToAddRows = false;
                        dgv.AllowUserToDeleteRows = false;
                        dgv.AllowUserToResizeColumns = false;
                        dgv.AllowUserToResizeRows = false;
                        dgv.RowHeadersVisible = false;
                        dgv.TabIndex = tbi;
                        dgv.BorderStyle = BorderStyle.None;
                        dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                        dgv.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCellsExceptHeaders;
                        dgv.MultiSelect = false;
                        dgv.ShowCellErrors = false;
                        dgv.ShowEditingIcon = false;
                        dgv.ShowRowErrors = false;
                        dgv.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
                        dgv.ColumnHeadersDefaultCellStyle = this.dataGridViewCellStyle3;
                        dgv.DefaultCellStyle = this.dataGridViewCellStyle4;
                        dgv.KeyDown += new KeyEventHandler(dgv_KeyDown);
                 

                        #region columns
                        // The order of the AddRange call below sets the cell indexes that
                        // dgv_KeyDown uses: colField03 is index 2 and colField09 (FIELD10) is
                        // index 11.
                        DataGridViewTextBoxColumn colField01 = new DataGridViewTextBoxColumn();
                        colField01.DataPropertyName = "FIELD01";
                        colField01.HeaderText = "FIELD01";
                        colField01.Name = "colField01";
                        colField01.ReadOnly = true;
                        colField01.Visible = false;
                        colField01.Width = 90;

                        DataGridViewTextBoxColumn colField02 = new DataGridViewTextBoxColumn();
                        colField02.DataPropertyName = "FIELD02";
                        colField02.HeaderText = "FIELD02";
                        colField02.Name = "colField02";
                        colField02.ReadOnly = true;
                        colField02.Visible = false;
                        colField02.Width = 90;

                        DataGridViewTextBoxColumn colField03 = new DataGridViewTextBoxColumn();
                        colField03.DataPropertyName = "FIELD03";
                        colField03.HeaderText = "User Field Name";
                        colField03.Name = "colField03";
                        colField03.ReadOnly = true;
                        colField03.FillWeight = 1F;
                        colField03.Width = 180;

                        DataGridViewTextBoxColumn colField04 = new DataGridViewTextBoxColumn();
                        colField04.DataPropertyName = "FIELD04";
                        colField04.HeaderText = "FIELD04";
                        colField04.Name = "colField04";
                        colField04.ReadOnly = true;
                        colField04.Visible = false;
                        colField04.Width = 90;

                        DataGridViewTextBoxColumn colField05 = new DataGridViewTextBoxColumn();
                        colField05.DataPropertyName = "FIELD05";
                        colField05.HeaderText = "FIELD05";
                        colField05.Name = "colField05";
                        colField05.ReadOnly = true;
                        colField05.Visible = false;
                        colField05.Width = 90;

                        DataGridViewTextBoxColumn colField06 = new DataGridViewTextBoxColumn();
                        colField06.DataPropertyName = "FIELD06";
                        colField06.HeaderText = "FIELD06";
                        colField06.Name = "colField06";
                        colField06.ReadOnly = true;
                        colField06.Visible = false;
                        colField06.Width = 90;

                        DataGridViewTextBoxColumn colField07 = new DataGridViewTextBoxColumn();
                        colField07.DataPropertyName = "FIELD07";
                        colField07.HeaderText = "FIELD07";
                        colField07.Name = "colField07";
                        colField07.ReadOnly = true;
                        colField07.Visible = false;
                        colField07.Width = 90;

                        DataGridViewTextBoxColumn colField08 = new DataGridViewTextBoxColumn();
                        colField08.DataPropertyName = "FIELD11";
                        colField08.HeaderText = "Help";
                        colField08.Name = "colField08";
                        colField08.ReadOnly = true;
                        // The Help column (FIELD11) is shown only when SolnoRio is set.
                        if (SolnoRio==true){colField08.Visible=true;}
                        else{colField08.Visible = false;}
                       
                        colField08.Width = 5;
                        colField08.FillWeight = 0.5F;
                        colField08.CellTemplate.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;

                        DataGridViewTextBoxColumn colField09 = new DataGridViewTextBoxColumn();
                        colField09.DataPropertyName = "FIELD10";
                        colField09.HeaderText = "S";
                        colField09.Name = "colField09";
                        colField09.ReadOnly = true;
                        colField09.Visible = false;
                        colField09.Width = 5;
                        colField09.FillWeight = 0.5F;
                        colField09.CellTemplate.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;

                        DataGridViewTextBoxColumn colField30 = new DataGridViewTextBoxColumn();
                        colField30.DataPropertyName = "FIELD30";
                        colField30.HeaderText = "FIELD30";
                        colField30.Name = "colField30";
                        colField30.ReadOnly = true;
                        colField30.Visible = false;
                        colField30.Width = 90;

                        // The check box maps "1" to checked and "0" to unchecked. Save keeps only
                        // rows whose IsActive equals 1.
                        DataGridViewCheckBoxColumn colIsActive = new DataGridViewCheckBoxColumn();
                        colIsActive.DataPropertyName = "IsActive";
                        colIsActive.FalseValue = "0";
                        colIsActive.HeaderText = "Is Active";
                        colIsActive.IndeterminateValue = "0";
                        colIsActive.Name = "colIsActive";
                        colIsActive.TrueValue = "1";
                        colIsActive.Width = 5;
                        colIsActive.FillWeight = 0.5F;

                        DataGridViewTextBoxColumn colFIELD31 = new DataGridViewTextBoxColumn();
                        colFIELD31.DataPropertyName = "FIELD31";
                        colFIELD31.HeaderText = "FIELD31";
                        colFIELD31.Name = "colFIELD31";
                        colFIELD31.ReadOnly = true;
                        colFIELD31.Visible = false;
                        colFIELD31.Width = 90;


                        dgv.Columns.AddRange(new DataGridViewColumn[]{colField01, colField02, colField03, colField04, colField05, colField06, colField07, colField30, colIsActive, colFIELD31, colField08, colField09});
                        #endregion
                        // Restores earlier ticks only when the saved file has a table for exactly
                        // this section.
                        if (dsRead.Tables.Count > 0 && dsRead.Tables.Contains(UserFieldType + "_" + dr["FIELD07"].ToString() + "_" + dr["FIELD31"].ToString()))
                        {

                            foreach (DataRow drt in dsRead.Tables[UserFieldType + "_" + dr["FIELD07"].ToString() + "_" + dr["FIELD31"].ToString()].Copy().Rows)
                            {
                                // Rows are matched on FIELD02. A saved row ticks a grid row only
                                // when exactly one row matches, so zero or several matches leave
                                // the row unticked.
                                DataRow[] dtrS = dtData.Select("FIELD02='" + drt["FIELD02"].ToString() + "'");
                                if (dtrS.Length == 1)
                                {
                                    dtrS[0]["IsActive"] = 1;
                                }
                                // Accepting after each restore keeps restored ticks out of
                                // GetChanges, so reopening and saving without edits writes
                                // nothing.
                                dtData.AcceptChanges();
                            }
                        }
                        // Height is 25 pixels per row plus 25 for the header, so 4 rows give 125
                        // pixels. Width follows the form width less 20.
                        dgv.Size = new Size(this.Width - 20, ((dtData.Rows.Count * 25) + 25));
                        dgv.DataSource = dtData;
                        // The label is added before the grid, so in the flow panel each section
                        // label sits just above its grid.
                        flpUserField.Controls.Add(lblMemo);
                        flpUserField.Controls.Add(dgv);

                    }
                }
            }
            catch (Exception eh)
            {
                // Any error is shown and the method returns the flag as it stood. Controls already
                // added stay on the panel.
                MessageBox.Show("Error:" + eh.Message);
            }
            return Cond;
        }


        #endregion

        #region "Events..."
        /// <summary>
        /// Gathers the ticked rows from every grid. Only when some grid has unsaved edits does it
        /// rewrite the encrypted file and queue sync requests. The form then closes with OK either
        /// way.
        /// </summary>
        private void bntSave_Click(object sender, EventArgs e)
        {
            bool Cond = false;
            DataSet dsWrite = new DataSet("UserField");
            foreach (Control ctr in flpUserField.Controls)
            {
                if (ctr.GetType() == typeof(DataGridView))
                {
                    // GetChanges returns null when a grid's table has no edits since its last
                    // AcceptChanges, so Cond becomes true only after a user edit in some grid.
                    DataTable table = ((DataTable)((DataGridView)ctr).DataSource).GetChanges();
                    if (!Cond)
                    {
                        if (table != null)
                        {
                            Cond = true;
                        }
                    }
                    DataTable dtData = (DataTable)((DataGridView)ctr).DataSource;
                    // Empty grids add no table, while every non-empty grid adds one, even if none
                    // of its rows is ticked.
                    if (dtData.Rows.Count > 0)
                    {
                        dtData.TableName = ctr.Name.Replace("dgv_","");
                        // The filter drops rows whose IsActive is DBNull or 0, so only ticked rows
                        // are written.
                        dtData.DefaultView.RowFilter = "IsActive=1";
                        dsWrite.Tables.Add(dtData.DefaultView.ToTable());
                        dsWrite.AcceptChanges();
                    }
                }
            }
            if (Cond)
            {
                // Any existing file is deleted and UpdateAndr02 is called with the FieldHelp
                // condition before new requests are queued.
                if (File.Exists(FileName))
                {
                    File.Delete(FileName);
                    dbh.conManager.UpdateAndr02(CurrentYear, "S", "UserChange", "R02F02 = 'FieldHelp'");
                }
                if (dbh.isConnected)
                {
                    // Requests are queued only when RKANDR02.dbf exists in the YR folder under
                    // dbh.dbPath.
                    if (System.IO.File.Exists(System.IO.Path.Combine(dbh.dbPath, "YR" + CurrentYear, "RKANDR02.dbf")))
                    {
                        dbh.conManager.InsertANDR02Request("VER", "A", "V", CurrentYear);
                        string[] tblName = { "OS_M_RKACCT02", "OS_H_RKACCT41" };
                        // FieldHelp requests are queued only when SolnoRio is set. They cover only
                        // the OS_M_RKACCT02 and OS_H_RKACCT41 tables, and only ticked rows whose
                        // FIELD11 equals "YES" in any letter case.
                        if (SolnoRio == true)
                        {
                            foreach (string tbl in tblName)
                            {
                                if (dsWrite.Tables.Contains(tbl))
                                {
                                    DataTable dtt = dsWrite.Tables[tbl];
                                    foreach (DataRow dr in dtt.AsEnumerable())
                                    {
                                        if (dr["FIELD11"].ToString().ToUpper().Equals("YES"))
                                        {
                                            // Each qualifying row queues one request that carries
                                            // its FIELD01 value.
                                            dbh.conManager.InsertANDR02Request("FieldHelp", "A", "S", CurrentYear, "", "", "", dr["FIELD01"].ToString());
                                        }                                       
                                    }
                                    dtt.Dispose();
                                }  
                            }
                            
                        }
                        dsWrite.Dispose();
                    }
                }

                // The DataSet, named "UserField", is written as plain XML to the ".mir" path and
                // then encrypted into FileName.
                dsWrite.WriteXml(Path.ChangeExtension(FileName, ".mir"));
                enc.WFA_EncryptFile(Path.ChangeExtension(FileName, ".mir"), FileName, GlobalClass.EncryKey);
                MessageBox.Show("UserField Saved For Mobile Sync.", "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            // Runs whether or not anything was saved, so callers see OK after any Save.
            this.DialogResult = DialogResult.OK;
            this.Close();

        }
        #endregion

        #region "Form..."
        /// <summary>
        /// Closes with Abort when the database is not connected. Otherwise it builds the grids, or
        /// deletes the saved file when no user fields qualify.
        /// </summary>
        private void frmUserField_Load(object sender, EventArgs e)
        {
            if (!dbh.isConnected)
            {
                this.DialogResult = DialogResult.Abort;
                MessageBox.Show("VFPoledb is not installed!", "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.Close();
                return;
            }
            UserFieldDetail UFD = new UserFieldDetail();
            DataTable dtUserFiledDetail = UFD.GenerateUserFieldDetail(CS, dbh, CurrentYear, config);
            // Keeps only rows whose Field12 is null or empty and whose Field32 is "OS".
            dtUserFiledDetail.DefaultView.RowFilter = "IsNull(Field12,'')='' AND Field32 IN ('OS')";
            dtUserFiledDetail = dtUserFiledDetail.DefaultView.ToTable();
            if (dtUserFiledDetail.Rows.Count > 0)
            {
                FillControl(dtUserFiledDetail);
            }
            else
            {
                // With no qualifying fields, an existing saved selection is deleted, a VER request
                // is queued and the FIELDHELP row is updated.
                if (File.Exists(FileName))
                {
                    File.Delete(FileName);
                    
                    dbh.conManager.InsertANDR02Request("VER", "A", "V", CurrentYear);
                    dbh.conManager.UpdateAndr02(CurrentYear, "S", "UserChange", "R02F02 = 'FIELDHELP'");



                }
                MessageBox.Show("User Field not Found", "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.Close();
            }
            
        }

        /// <summary>
        /// KeyPreview is on, so the form sees Ctrl+Enter before the focused grid does. Focus moves
        /// input to the button, then the same handler as a click runs.
        /// </summary>
        private void frmUserField_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.Return)
            {
                bntSave.Focus();
                bntSave_Click(bntSave, new EventArgs());
            }
        }

        /// <summary>
        /// Pressing space while column index 2 (User Field Name) is current flips that row's cell
        /// at index 11; by the AddRange order, that cell is colField09, bound to FIELD10. "0"
        /// becomes "1", and any other value becomes "0".
        /// </summary>
        private void dgv_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyValue == 32)
            {
                if (((DataGridView)sender).CurrentCell.ColumnIndex == 2)
                {
                    if (((DataGridView)sender).Rows[((DataGridView)sender).CurrentCell.RowIndex].Cells[11].Value.ToString() == "0")
                    {
                        ((DataGridView)sender).Rows[((DataGridView)sender).CurrentCell.RowIndex].Cells[11].Value = "1";
                    }
                    else
                    {
                        ((DataGridView)sender).Rows[((DataGridView)sender).CurrentCell.RowIndex].Cells[11].Value = "0";
                    }
                }
            }
        }

        #endregion
    }
}
