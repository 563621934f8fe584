/*
 * Lets the user pick which accounts are included, with filters by group, city, area and name, and
 * writes the picks to an encrypted file. On load, accounts are read from the database and given an
 * IsSelected checkbox column, three pick lists are built from their group, city and area values,
 * and earlier picks are restored from the file. Checking list rows or typing rebuilds filter
 * strings that FilterGried joins into one row filter for the account grid. Save writes the ids of
 * the checked accounts as one table in the file's data set and queues a request through DbHandler.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Linq;
using LorbeDor.Class;

namespace LorbeDor
{
    public partial class frmAcctSelection : Form
    {
        /// <summary>
        /// Table behind bs. Load replaces it with a reordered copy, and Save reads whichever table
        /// bs currently holds.
        /// </summary>
        DataTable dtAccounts = new DataTable();
        /// <summary>
        /// View of the account table used by dgvAccount. Its Filter hides rows without changing the
        /// table, so Save still sees checks on hidden rows.
        /// </summary>
        BindingSource bs = new BindingSource();
        /// <summary>
        /// Whole content of the encrypted file. Only the table named TBLName is replaced on save,
        /// so any other tables it holds are written back as they were loaded.
        /// </summary>
        DataSet dsAccounts = new DataSet();
        BindingSource bsGroup = new BindingSource();
        BindingSource bsCity = new BindingSource();
        BindingSource bsArea = new BindingSource();
        DbHandler dbh;
        string TBLName = "";

        string App = "";
        string PFileName = "";

        /// <summary>
        /// True only while FilterGried sets chkSelectAll. It stops that change from overwriting
        /// every visible row's IsSelected value.
        /// </summary>
        bool atFilterTime = false;
        string CurrentYear;
        string NodeID;
        /// <summary>
        /// Each list filter is either empty or a bracketed OR chain made by its
        /// Generate...FilterString method.
        /// </summary>
        string GroupFilter = "";
        string CityFilter = "";
        string AreaFilter = "";
        string SelectedFilter = "";

        public frmAcctSelection(ref DbHandler _dbh, string _CurrentYear, string _NodeID, string _PFileName, string _App)
        {
            InitializeComponent();
            NodeID = _NodeID;
            App = _App;
            // Name of this selection's table in the file. For example, App "X" and NodeID "5" give
            // "XP_5".
            TBLName = App + "P_" + NodeID;
            CurrentYear = _CurrentYear;
            PFileName = _PFileName;
            dbh = _dbh;

            // When the id is "01", the four grids and the four search boxes share one font.
            if (GlobalClass.CompanyLangId == "01")
            {
                System.Drawing.Font _fontName = new System.Drawing.Font("MIRACLE" ,10, System.Drawing.FontStyle.Regular);
                dgvAccount.DefaultCellStyle.Font = dgvGroup.DefaultCellStyle.Font = dgvArea.DefaultCellStyle.Font =dgvCity.DefaultCellStyle.Font =  _fontName;
                txtAccountName.Font = txtGroupSearch.Font = txtCitySearch.Font = txtAreaSearch.Font = _fontName;
            }
        }

        private void txtAccountName_TextChanged(object sender, EventArgs e)
        {
            FilterGried();
        }

        /// <summary>
        /// The filters are joined with AND, and each list filter is already a bracketed OR chain.
        /// For example, "(GROUPNAME = 'A' OR GROUPNAME = 'B') AND (IsNull(M08F02, '') = 'X')" matches
        /// accounts in A or B that are also in city X; the blank city entry, '', matches accounts
        /// with no city. An empty part adds no restriction.
        /// </summary>
        private void FilterGried()
        {
            string CommonFilter = "";
            if (GroupFilter != "")
            {
                CommonFilter = GroupFilter;
            }

            if (CityFilter != "")
            {
                CommonFilter = CommonFilter + (CommonFilter != "" ? " AND " : "") + CityFilter;
            }

            if (AreaFilter != "")
            {
                CommonFilter = CommonFilter + (CommonFilter != "" ? " AND " : "") + AreaFilter;
            }

            if (SelectedFilter != "")
            {
                CommonFilter = CommonFilter + (CommonFilter == "" ?  "" : " AND ") + SelectedFilter;
            }

            if (txtAccountName.Text.Trim() != "")
            {
                // Quotes are doubled so the typed text stays inside the LIKE literal. Text that is
                // only spaces adds no condition, because of the trimmed check above.
                CommonFilter = CommonFilter + (CommonFilter == "" ? "" : " AND ") +  " FIELD02 LIKE '%" + txtAccountName.Text.Replace("'", "''") + "%'";
            }

            bs.Filter = CommonFilter;
            // The select-all box mirrors Show All Selected. When that box is on, every visible row
            // is checked.
            atFilterTime = true;
            chkSelectAll.Checked = chkShowSelected.Checked;
            atFilterTime = false;
        }

        /// <summary>
        /// Sets IsSelected on the rows dgvAccount shows, which are only those that pass bs.Filter,
        /// so hidden accounts keep their state.
        /// </summary>
        private void chkSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            if (!atFilterTime)
            {
                for (int i = 0; i < dgvAccount.Rows.Count; i++)
                {
                    dgvAccount.Rows[i].Cells["IsSelected"].Value = chkSelectAll.Checked;
                }

                //Revarce Order is for database changes update
                if (!chkSelectAll.Checked)
                {
                    for (int i = dgvAccount.Rows.Count - 1; i >= 0; i--)
                    {
                        dgvAccount.Rows[i].Cells["IsSelected"].Value = chkSelectAll.Checked;
                    }
                }
            }
            ((DataTable)((BindingSource)dgvAccount.DataSource).DataSource).AcceptChanges();
        }

        /// <summary>
        /// Reads dgvGroup.Rows, which holds only the groups left visible by the group search text.
        /// A checked group hidden by the search is therefore left out of GroupFilter until the
        /// search is cleared.
        /// </summary>
        private void GenerateGroupFilterString()
        {
            GroupFilter = "";
            if (dgvGroup.DataSource != null)
            {
                for (int i = 0; i < dgvGroup.Rows.Count; i++)
                {
                    // The cell holds a bool, and Convert parses its "True" or "False" text.
                    if (Convert.ToBoolean(dgvGroup.Rows[i].Cells["IsSelected"].Value.ToString()))
                    {
                        GroupFilter = GroupFilter + "GROUPNAME = '" + dgvGroup.Rows[i].Cells["groupname"].Value.ToString().Replace("'", "''") + "' OR ";
                    }
                }
            }

            // With checked groups A and B, the loop gives "GROUPNAME = 'A' OR GROUPNAME = 'B' OR
            // ", which becomes "(GROUPNAME = 'A' OR GROUPNAME = 'B')". When nothing is checked,
            // the filter stays "" and adds no restriction.
            if (GroupFilter.EndsWith(" OR "))
            {
                GroupFilter = "(" + GroupFilter.Substring(0, GroupFilter.Length - 4) + ")";
            }

            FilterGried();
        }

        private void lnkClearGroup_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            for (int i = 0; i < dgvGroup.Rows.Count; i++)
            {
                dgvGroup.Rows[i].Cells["IsSelected"].Value = false;
            }

            GenerateGroupFilterString();
        }

        private void GenerateCityFilterString()
        {
            CityFilter = "";
            if (dgvCity.DataSource != null)
            {
                for (int i = 0; i < dgvCity.Rows.Count; i++)
                {
                    if (Convert.ToBoolean(dgvCity.Rows[i].Cells["IsSelected"].Value.ToString()))
                    {
                        // A null city shows as a blank row whose value converts to "". IsNull
                        // turns nulls into '' so that blank row matches accounts with no city.
                        CityFilter = CityFilter + "IsNull(M08F02, '') = '" + dgvCity.Rows[i].Cells["m08f02"].Value.ToString().Replace("'", "''") + "' OR ";
                    }
                }
            }

            // Removes the trailing four-character " OR " and brackets the chain, so it can be
            // joined with AND.
            if (CityFilter.EndsWith(" OR "))
            {
                CityFilter = "(" + CityFilter.Substring(0, CityFilter.Length - 4) + ")";
            }

            FilterGried();
        }
        
        private void lnkClearCity_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            for (int i = 0; i < dgvCity.Rows.Count; i++)
            {
                dgvCity.Rows[i].Cells["IsSelected"].Value = false;
            }

            GenerateCityFilterString();
        }

        private void GenerateAreaFilterString()
        {
            AreaFilter = "";
            if (dgvArea.DataSource != null)
            {
                for (int i = 0; i < dgvArea.Rows.Count; i++)
                {
                    if (Convert.ToBoolean(dgvArea.Rows[i].Cells["IsSelected"].Value.ToString()))
                    {
                        // Works the same way as the city filter: IsNull lets the blank area row
                        // match accounts with no area.
                        AreaFilter = AreaFilter + "IsNull(M09F02, '') = '" + dgvArea.Rows[i].Cells["m09f02"].Value.ToString().Replace("'", "''") + "' OR ";
                    }
                }
            }

            if (AreaFilter.EndsWith(" OR "))
            {
                AreaFilter = "(" + AreaFilter.Substring(0, AreaFilter.Length - 4) + ")";
            }

            FilterGried();
        }

        private void txtGroupSearch_TextChanged(object sender, EventArgs e)
        {
            // Narrows only the visible list rows. Checks stay in the list's table, but the next
            // filter rebuild sees only the rows still shown.
            bsGroup.Filter = " GROUPNAME LIKE '%" + txtGroupSearch.Text.Replace("'", "''") + "%'";
            FormatGried(dgvGroup, new string[] { "groupname" });
        }

        private void txtCitySearch_TextChanged(object sender, EventArgs e)
        {
            bsCity.Filter  = " M08F02 LIKE '%" + txtCitySearch.Text.Replace("'", "''") + "%'";
            FormatGried(dgvCity, new string[] { "m08f02" });
        }

        private void txtAreaSearch_TextChanged(object sender, EventArgs e)
        {
            bsArea.Filter = " M09F02 LIKE '%" + txtAreaSearch.Text.Replace("'", "''") + "%'";
            FormatGried(dgvArea, new string[] { "m09f02" });
        }

        /// <summary>
        /// Makes only the IsSelected column editable by marking the named value columns read-only.
        /// It is called again after each search filter change.
        /// </summary>
        private void FormatGried(DataGridView _dgv, string[] ReadOnlyFieldName)
        {
            _dgv.AllowUserToAddRows = false;
            _dgv.AllowUserToDeleteRows = false;
            _dgv.AllowUserToOrderColumns = false;
            _dgv.AllowUserToResizeColumns = false;
            _dgv.AllowUserToResizeRows = false;
            _dgv.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            _dgv.CellBorderStyle = DataGridViewCellBorderStyle.None;
            _dgv.BorderStyle = BorderStyle.None;
            _dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

            foreach (string str in ReadOnlyFieldName)
            {
                _dgv.Columns[str].ReadOnly = true;
            }

            _dgv.Columns["IsSelected"].Width = 20;
        }

        private void dgvGroup_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // CellContentClick fires for any cell's content, so clicking a name's text also
            // toggles that row. CommitEdit pushes the new value to the bound row before the filter
            // string is rebuilt.
            dgvGroup.Rows[e.RowIndex].Cells["IsSelected"].Value = !Convert.ToBoolean(dgvGroup.Rows[e.RowIndex].Cells["IsSelected"].Value.ToString());
            dgvGroup.CommitEdit(DataGridViewDataErrorContexts.Commit);
            GenerateGroupFilterString();
        }

        private void dgvCity_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            dgvCity.Rows[e.RowIndex].Cells["IsSelected"].Value = !Convert.ToBoolean(dgvCity.Rows[e.RowIndex].Cells["IsSelected"].Value.ToString());
            dgvCity.CommitEdit(DataGridViewDataErrorContexts.Commit);
            GenerateCityFilterString();
        }

        private void dgvArea_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            dgvArea.Rows[e.RowIndex].Cells["IsSelected"].Value = !Convert.ToBoolean(dgvArea.Rows[e.RowIndex].Cells["IsSelected"].Value.ToString());
            dgvArea.CommitEdit(DataGridViewDataErrorContexts.Commit);
            GenerateAreaFilterString();
        }

        private void frmAcctSelection_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is on, so the form gets these keys before the focused control. Ctrl+Enter
            // calls the save handler directly, and it still asks for confirmation.
            if (e.Control && e.KeyCode == Keys.Return)
            {
                btnSave.Focus();
                btnSave_Click(btnSave, new EventArgs());
            }

            if (e.KeyCode == Keys.Escape)
            {
                // Goes through the Cancel button's handler, so Escape also asks before closing.
                btnExist.PerformClick();
            }
        }

        private void txtAccountName_MouseHover(object sender, EventArgs e)
        {
            // Shows the box's current font description, which reveals whether the "01" font was
            // applied.
            toolTip1.SetToolTip(txtAccountName, txtAccountName.Font.ToString());
        }

        private void btnExist_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Are you sure you want to exist?", "Miracle", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes)
            {
                this.Close();
            }
        }

        private void chkShowSelected_CheckedChanged(object sender, EventArgs e)
        {
            SelectedFilter = "";
            if (chkShowSelected.Checked)
            {
                // Keeps only checked accounts in view. FilterGried then checks the select-all box
                // to match.
                SelectedFilter = "IsSelected = true";
            }

            FilterGried();
        }

        private void lnkClearArea_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            for (int i = 0; i < dgvArea.Rows.Count; i++)
            {
                dgvArea.Rows[i].Cells["IsSelected"].Value = false;
            }

            GenerateAreaFilterString();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Nothing is written unless the user answers Yes.
            if (MessageBox.Show("Are you sure you want to save changes?" + Environment.NewLine + "After applying changes other account and product related order etc. not showing.", "MIRACLE", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == System.Windows.Forms.DialogResult.Yes)
            {
                // Drops the earlier selection first. If nothing is checked, no new table is added,
                // so the saved file holds no selection for this name.
                if (dsAccounts.Tables.Contains(TBLName))
                {
                    dsAccounts.Tables.Remove(TBLName);
                }

                // Copies the full table behind bs, ignoring bs.Filter, then keeps the distinct
                // field01 values of the checked rows as a one-column table.
                DataTable dt = ((DataTable)bs.DataSource).Copy();
                dt.TableName = TBLName;
                dt.DefaultView.RowFilter = "IsSelected = true";
                dt = dt.DefaultView.ToTable(true, new string[] { "field01" });

                if (dt.Rows.Count > 0)
                {
                    dsAccounts.Tables.Add(dt);
                }

                // The data set is written to the file before the request row is inserted.
                GlobalClass.EncryptSourceFile(dbh.dbPath, PFileName, dsAccounts);
                dbh.InsertANDR02Request("RKACCM01", "A", "S", CurrentYear, NodeID, "", "S", "ACCT");

                MessageBox.Show("Account changes saved.", "MIRACLE");
                this.Close();
            }
        }

        private void frmAcctSelection_Load(object sender, EventArgs e)
        {
            // {0} is replaced by CurrentYear in each table reference. The inner join keeps only
            // accounts whose group row passes the listed code conditions. The left joins keep
            // accounts that have no city or area, with nulls in those columns.
            string Query = string.Format(@"Select M01.FIELD01, M01.FIELD02, M11.FIELD02 AS GROUPNAME, M08.M08F02, M09.M09F02  
                                    FROM YR{0}/RKACCM01 M01 
                                    Inner JOIN YR{0}/RKACCM11 M11 ON M11.FIELD01 = M01.FIELD05 AND M11.FIELD04 in ('G0000003','G0000010', 'G0000013','G0000004','G0000005','G0000009') AND M11.FIELD01 NOT IN ('G0000011', 'G0000006', 'G0000007','G0000012')
                                    LEFT JOIN YR{0}/RKACCM08 M08 ON M08.m08f01 = M01.FIELD16
                                    LEFT JOIN YR{0}/RKACCM09 M09 ON M09.M09F01 = M01.FIELD18
                                    Order BY M01.FIELD02 ASC", CurrentYear);

            dbh.conManager.GetData(Query, ref dtAccounts);
            // The new column defaults to false, so every fetched row starts unchecked.
            DataColumn Col = new DataColumn("IsSelected", typeof(System.Boolean));
            Col.DefaultValue = false;
            dtAccounts.Columns.Add(Col);

            // The distinct lists are built before saved picks are restored, while every IsSelected
            // is still false, so each group appears once. After a restore, a group could appear
            // once per checkbox value. Sorting the view and then copying it fixes the sorted order
            // into the new table.
            DataTable dtGroups = dtAccounts.DefaultView.ToTable(true, new string[] { "IsSelected", "GROUPNAME" });
            dtGroups.DefaultView.Sort = "GROUPNAME ASC";
            dtGroups = dtGroups.DefaultView.ToTable();
            bsGroup.DataSource = dtGroups;
            dgvGroup.DataSource = bsGroup;
            FormatGried(dgvGroup, new string[] { "groupname" });
            dtGroups.Dispose();
            
            // Cities are built in the same way. A null M08F02 becomes one blank row, which the
            // city filter matches with ''.
            DataTable dtCities = dtAccounts.DefaultView.ToTable(true, new string[] { "IsSelected", "M08F02" });
            dtCities.DefaultView.Sort = "M08F02 ASC";
            dtCities = dtCities.DefaultView.ToTable();
            bsCity.DataSource = dtCities;
            dgvCity.DataSource = bsCity;
            FormatGried(dgvCity, new string[] { "m08f02" });
            dtCities.Dispose();
            
            DataTable dtAreas = dtAccounts.DefaultView.ToTable(true, new string[] { "IsSelected", "M09F02" });
            dtAreas.DefaultView.Sort = "M09F02 ASC";
            dtAreas = dtAreas.DefaultView.ToTable();
            bsArea.DataSource = dtAreas;
            dgvArea.DataSource = bsArea;
            FormatGried(dgvArea, new string[] { "m09f02" });
            dtAreas.Dispose();

            // The work is passed to frmWait, which is shown modally. It loads the file's data set
            // and checks the first account whose FIELD01 matches each saved id. Saved ids that are
            // not in the current account list are ignored.
            using (var f = new frmWait("Please Wait...", "", () =>
            {
                dsAccounts = GlobalClass.DecryptSourceFile(dbh.dbPath, PFileName);
                if (dsAccounts.Tables.Contains(TBLName))
                {
                    foreach (DataRow dr1 in dsAccounts.Tables[TBLName].Rows)
                    {
                        DataRow[] dR = dtAccounts.Select("FIELD01='" + dr1["FIELD01"].ToString().Replace("'", "''") + "'");
                        if (dR.Count() > 0)
                        {
                            dR[0]["IsSelected"] = true;
                        }
                    }
                }
            }))
            {
                f.ShowDialog();
            }

            // Copies all rows with IsSelected moved to the first column. The copy replaces
            // dtAccounts and becomes the table that bs, the select-all handler and Save all work
            // on.
            dtAccounts = dtAccounts.DefaultView.ToTable(false, new string[] { "IsSelected", "FIELD01", "FIELD02", "GROUPNAME", "M08F02", "M09F02" });
            bs.DataSource = dtAccounts;
            dgvAccount.DataSource = bs;

            dgvAccount.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dgvAccount.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgvAccount.RowHeadersVisible = false;
            DataGridViewCellStyle columnHeaderStyle = new DataGridViewCellStyle();
            columnHeaderStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            columnHeaderStyle.BackColor = System.Drawing.SystemColors.Control;
            columnHeaderStyle.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            columnHeaderStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            columnHeaderStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            columnHeaderStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            columnHeaderStyle.WrapMode = DataGridViewTriState.True;

            this.dgvAccount.ColumnHeadersDefaultCellStyle = columnHeaderStyle;

            // field01 stays hidden but is kept, because Save reads the ids from it.
            dgvAccount.Columns["field01"].Visible = false;
            dgvAccount.Columns["field02"].HeaderText = "Account Name";
            dgvAccount.Columns["groupname"].HeaderText = "Group Name";
            dgvAccount.Columns["m08f02"].HeaderText = "City";
            dgvAccount.Columns["m09f02"].HeaderText = "Area";
            // The header is left empty so chkSelectAll, placed at the grid's top-left corner, can
            // act as its header.
            dgvAccount.Columns["IsSelected"].HeaderText = "";

            dgvAccount.Columns["field02"].ReadOnly = true;
            dgvAccount.Columns["groupname"].ReadOnly = true;
            dgvAccount.Columns["m08f02"].ReadOnly = true;

            dgvAccount.Columns["groupname"].Width = 200;
            dgvAccount.Columns["m09f02"].Width = 200;
            dgvAccount.Columns["m08f02"].Width = 200;
            // Width 40 gives the checkbox column room for chkSelectAll. The three text columns
            // start at 200, and the Fill mode set above can resize them.
            dgvAccount.Columns["IsSelected"].Width=40;
        }
    }
}
