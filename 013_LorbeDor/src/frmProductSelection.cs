/*
 * Lets the user tick the products that belong to one node and saves the ticked product codes into
 * an encrypted file. The load handler reads every product with its group and category names,
 * builds distinct group and category lists, and ticks the products already saved in the file's
 * table for this node. The group and category ticks, the selected-only box and the name search
 * each keep a filter fragment in a field, and FilterGried joins these with AND into the product
 * grid's BindingSource filter. Saving replaces only this node's table in the decrypted DataSet,
 * writes the whole set back, and then sends a request through the DbHandler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LorbeDor.Class;

namespace LorbeDor
{
    public partial class frmProductSelection : Form
    {
        /// <summary>
        /// Holds every product row, with an added IsSelected column; after loading it is replaced
        /// by a copy cut down to the visible columns. That copy is the table that bs is bound to
        /// and that saving reads.
        /// </summary>
        private DataTable dtProducts = new DataTable();
        private BindingSource bs = new BindingSource();
        /// <summary>
        /// The whole decrypted file. Saving replaces only the table named TBLName, so tables for
        /// other nodes are written back unchanged.
        /// </summary>
        DataSet dsProducts = new DataSet();
        /// <summary>
        /// Each of the three filter fragments is empty when it is not in use, so FilterGried leaves
        /// it out. A used group or category fragment is a bracketed OR chain.
        /// </summary>
        string GroupFilter = "";
        string CategoryFilter = "";
        string PFileName = "";
        string TBLName = "";
        string NodeID;
        string SelectedFilter = "";
        string App = "";
        DbHandler dbh;
        /// <summary>
        /// Set only while FilterGried moves chkSelectAll to match chkShowSelected. It stops that
        /// change from clearing and re-ticking the products.
        /// </summary>
        bool atFilterTime = false;
        private BindingSource bsCategory = new BindingSource(), bsGroup = new BindingSource();
        string CurrentYear;
        bool isProductGroupRequired;
        bool IsProductCategoryRequired;

        public frmProductSelection(ref DbHandler _dbh, string _CurrentYear, string _NodeID, string _PFileName, string _App, bool _isProductGroupRequired, bool _IsProductCategoryRequired)
        {
            InitializeComponent();
            NodeID = _NodeID;
            PFileName = _PFileName;
            App = _App;
            // For example, App "X" and NodeID "12" give the table name "XP_12".
            TBLName = App + "P_" + NodeID;
            CurrentYear = _CurrentYear;
            this.isProductGroupRequired = _isProductGroupRequired;
            this.IsProductCategoryRequired = _IsProductCategoryRequired;
            // When a list is not required, its panel is hidden. Load then builds no grid for it
            // and adds no column for it to the product grid.
            pnlGroup.Visible = this.isProductGroupRequired;
            pnlCategory.Visible = this.IsProductCategoryRequired;
            dbh = _dbh;
            // For language "01", the MIRACLE font is applied to all three grids and to the three
            // search boxes.
            if (GlobalClass.CompanyLangId == "01")
            {
                Font f = new Font("MIRACLE", 10, FontStyle.Regular);
                dgvProducts.DefaultCellStyle.Font = dgvGroup.DefaultCellStyle.Font = dgvCategory.DefaultCellStyle.Font = f;
                txtProductName.Font = txtGroupFilter.Font = txtCategorySearch.Font = f;
            }
        }

        private void frmProductSelection_Load(object sender, EventArgs e)
        {
            // Each product row carries its code, name and alias, plus its group and category names
            // from the two joined lookup tables. The table names use the year prefix. A product
            // with no match still appears, because the joins are LEFT.
            string SQL = $"Select M21.FIELD01, M21.FIELD02, M21.FIELD40, M26.M26f02, M27.M27f02 FROM YR{CurrentYear}/RKACCM21 M21 " +
                $@"LEFT JOIN YR{CurrentYear}/rkaccm26 M26 ON M26.M26F01 = M21.Field11
                                    LEFT JOIN YR{CurrentYear}/rkaccm27 M27 ON M27.M27F01 = M21.Field12 
                                    Order BY M21.FIELD02 ASC";
            dbh.conManager.GetData(SQL, ref dtProducts);

            // Because the default is false, every product starts unticked until the saved file is
            // read.
            DataColumn dc = new DataColumn("IsSelected", typeof(bool));
            dc.DefaultValue = false;
            dtProducts.Columns.Add(dc);

            List<string> VisibleColumns = new List<string>();
            VisibleColumns.Add("IsSelected");
            VisibleColumns.Add("FIELD01");
            VisibleColumns.Add("FIELD02");
            VisibleColumns.Add("FIELD40");

            // No product is ticked yet, so the distinct pairs of IsSelected and M26f02 give one
            // row per non-blank group name. Sorting the view and copying it again stores the rows
            // in name order.
            if (isProductGroupRequired)
            {
                dtProducts.DefaultView.RowFilter = "Len(Trim(M26F02))>0";
                var dtGroup = dtProducts.DefaultView.ToTable(true, new string[] { "IsSelected", "M26f02" });
                dtGroup.DefaultView.Sort = "M26f02 ASC";
                dtGroup = dtGroup.DefaultView.ToTable();
                bsGroup.DataSource = dtGroup;
                dgvGroup.DataSource = bsGroup;
                FormatGried(dgvGroup, (new string[] { "m26f02" }));
                dtGroup.Dispose();
                VisibleColumns.Add("M26f02");
            }

            if (IsProductCategoryRequired)
            {
                // This row filter replaces the group filter, it does not add to it. Both are
                // cleared again before the visible columns are copied.
                dtProducts.DefaultView.RowFilter = "Len(Trim(M27F02))>0";
                var dtCategory = dtProducts.DefaultView.ToTable(true, new string[] { "IsSelected", "M27f02" });
                dtCategory.DefaultView.Sort = "M27f02 ASC";
                dtCategory = dtCategory.DefaultView.ToTable();
                bsCategory.DataSource = dtCategory;
                dgvCategory.DataSource = bsCategory;
                FormatGried(dgvCategory, (new string[] { "m27f02" }));
                dtCategory.Dispose();
                VisibleColumns.Add("M27f02");
            }

            // The wait dialog runs the decryption and the ticking while it is shown. Select
            // searches the whole table and ignores the view's row filter, so every saved code can
            // find its product row.
            using (frmWait m = new frmWait("Please Wait...", "", delegate ()
            {
                dsProducts = GlobalClass.DecryptSourceFile(dbh.dbPath, PFileName);
                if (dsProducts.Tables.Contains(TBLName))
                {
                    foreach (DataRow w in dsProducts.Tables[TBLName].Rows)
                    {
                        var dr = dtProducts.Select("FIELD01='" + w["FIELD01"].ToString() + "'");
                        if (dr.Count() > 0)
                        {
                            dr[0]["IsSelected"] = true;
                        }
                    }
                }
            }))
            {
                m.ShowDialog();
            }
            // Clearing the filter first makes the copy keep every product. The copy also drops
            // columns that are not shown, so the group or category column appears only when that
            // list is required.
            dtProducts.DefaultView.RowFilter = "";
            dtProducts = dtProducts.DefaultView.ToTable(false, VisibleColumns.ToArray());
            bs.DataSource = dtProducts;
            dgvProducts.DataSource = bs;

            dgvProducts.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dgvProducts.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgvProducts.RowHeadersVisible = false;

            DataGridViewCellStyle ColumnHeaderStyle = new DataGridViewCellStyle();
            ColumnHeaderStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            ColumnHeaderStyle.BackColor = SystemColors.Control;
            ColumnHeaderStyle.Font = new Font("Verdana", 9, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            ColumnHeaderStyle.ForeColor = SystemColors.WindowText;
            ColumnHeaderStyle.SelectionBackColor = SystemColors.Highlight;
            ColumnHeaderStyle.SelectionForeColor = SystemColors.HighlightText;
            ColumnHeaderStyle.WrapMode = DataGridViewTriState.True;
            dgvProducts.ColumnHeadersDefaultCellStyle = ColumnHeaderStyle;

            // The code column is hidden but is still kept, because saving writes it out.
            dgvProducts.Columns["field01"].Visible = false;
            dgvProducts.Columns["field02"].HeaderText = "Product Name";
            dgvProducts.Columns["field40"].HeaderText = "Alias";
            dgvProducts.Columns["IsSelected"].HeaderText = "";

            // Only the IsSelected checkbox stays editable; the name, alias, group and category
            // columns are read-only.
            dgvProducts.Columns["field02"].ReadOnly = true;
            dgvProducts.Columns["field40"].ReadOnly = true;
            if (dgvProducts.Columns.Contains("m26f02"))
            {
                dgvProducts.Columns["m26f02"].HeaderText = "Group";
                dgvProducts.Columns["m26f02"].ReadOnly = true;
                dgvProducts.Columns["m26f02"].Width = 200;
            }
            if (dgvProducts.Columns.Contains("m27f02"))
            {
                dgvProducts.Columns["m27f02"].HeaderText = "Category";
                dgvProducts.Columns["m27f02"].ReadOnly = true;
                dgvProducts.Columns["m27f02"].Width = 200;
            }
            dgvProducts.Columns["IsSelected"].Width = 40;
        }

        /// <summary>
        /// Sets up a group or category grid so that only its IsSelected column can be edited. The
        /// filter handlers call it again after they change the grid's BindingSource filter.
        /// </summary>
        void FormatGried(DataGridView _dgv, string[] ReadOnlyFieldName)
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
            foreach (string S in ReadOnlyFieldName)
            {
                _dgv.Columns[S].ReadOnly = true;
            }
            _dgv.Columns["IsSelected"].Width = 20;
        }

        private void frmProductSelection_FormClosing(object sender, FormClosingEventArgs e)
        {

        }

        private void txtProductName_TextChanged(object sender, EventArgs e)
        {
            FilterGried();
        }

        /// <summary>
        /// Only rows that pass the current filter get ticked. Every other product is unticked
        /// first, so a filtered select-all changes the selection for the whole table.
        /// </summary>
        private void chkSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            // When FilterGried flips this box, the reset is skipped. Changing the filter alone
            // therefore never changes which products are ticked.
            if (atFilterTime == false)
            {
                foreach (DataRow DR in ((DataTable)((BindingSource)dgvProducts.DataSource).DataSource).Rows)
                {
                    DR["IsSelected"] = false;
                }
                for (int r = 0; r < dgvProducts.Rows.Count; r++)
                {
                    dgvProducts.Rows[r].Cells["IsSelected"].Value = chkSelectAll.Checked;
                }

                if (chkSelectAll.Checked == false)
                {
                    for (int r = dgvProducts.Rows.Count - 1; r != 0; r--)
                    {
                        dgvProducts.Rows[r].Cells["IsSelected"].Value = chkSelectAll.Checked;
                    }
                }
            }
            ((DataTable)((BindingSource)dgvProducts.DataSource).DataSource).AcceptChanges();
        }

        /// <summary>
        /// Each fragment is added with AND only when it is non-empty. For example, groups A and B
        /// plus the search text ab give "(M26f02 = 'A' OR M26f02 = 'B') AND  (FIELD02 LIKE '%ab%'
        /// OR FIELD40 LIKE '%ab%')". An empty result shows every product.
        /// </summary>
        void FilterGried()
        {
            string _filter = "";
            if (GroupFilter != "")
            {
                _filter += ((_filter != "") ? " AND " : "") + GroupFilter;
            }
            if (CategoryFilter != "")
            {
                _filter += ((_filter != "") ? " AND " : "") + CategoryFilter;
            }
            if (SelectedFilter != "")
            {
                _filter += ((_filter == "") ? "" : " AND ") + SelectedFilter;
            }
            if (txtProductName.Text.Trim() != "")
            {
                // Single quotes are doubled so that a name such as O'Neil stays a valid string
                // literal in the filter.
                string searchText = txtProductName.Text.Replace("'", "''");
                _filter += ((_filter == "") ? "" : " AND ") + " (FIELD02 LIKE '%" + searchText + "%' OR FIELD40 LIKE '%" + searchText + "%')";
            }

            bs.Filter = _filter;
            atFilterTime = true;
            // Keeps the select-all box in line with the selected-only view. The guard field is set
            // around this line so the reset in chkSelectAll_CheckedChanged does not run.
            chkSelectAll.Checked = chkShowSelected.Checked;
            atFilterTime = false;
        }

        private void lnkClearGroup_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Clears the ticks only on the group rows that the group search box currently shows.
            for (int r = 0; r < dgvGroup.Rows.Count; r++)
            {
                dgvGroup.Rows[r].Cells["IsSelected"].Value = false;
            }
            GenerateGroupFilterString();
        }

        /// <summary>
        /// Only grid rows are read, and those are the groups that pass txtGroupFilter. A ticked
        /// group that the search hides is left out of the filter. For example, ticks on A and B
        /// give "M26f02 = 'A' OR M26f02 = 'B' OR ", and the trailing four characters are cut before
        /// the brackets are added.
        /// </summary>
        private void GenerateGroupFilterString()
        {
            GroupFilter = "";
            if (dgvGroup.DataSource != null)
            {
                for (int r = 0; r < dgvGroup.Rows.Count; r++)
                {
                    if (Convert.ToBoolean(dgvGroup.Rows[r].Cells["IsSelected"].Value.ToString()))
                    {
                        GroupFilter += "M26f02 = '" + dgvGroup.Rows[r].Cells["m26f02"].Value.ToString().Replace("'", "''") + "' OR ";
                    }
                }
            }
            if (GroupFilter.EndsWith(" OR "))
            {
                GroupFilter = "(" + GroupFilter.Substring(0, GroupFilter.Length - 4) + ")";
            }
            FilterGried();
        }
        private void dgvGroup_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Flips the stored tick and then commits the edit to the bound table before the filter
            // is rebuilt from the grid.
            dgvGroup.Rows[e.RowIndex].Cells["IsSelected"].Value = !Convert.ToBoolean(dgvGroup.Rows[e.RowIndex].Cells["IsSelected"].Value.ToString());
            dgvGroup.CommitEdit(DataGridViewDataErrorContexts.Commit);
            GenerateGroupFilterString();
        }

        private void txtGroupFilter_TextChanged(object sender, EventArgs e)
        {
            // Narrows the group list to names that contain the typed text. The group ticks already
            // stored are not changed.
            bsGroup.Filter = " M26f02 LIKE '%" + txtGroupFilter.Text.Replace("'", "''") + "%'";
            FormatGried(dgvGroup, (new string[] { "m26f02" }));
        }

        private void frmProductSelection_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is set on the form, so these keys reach this handler even when a child
            // control has focus. Moving the focus to Save before calling its handler takes the
            // focus away from the grid.
            if (e.Control && e.KeyCode == Keys.Return)
            {
                btnSave.Focus();
                btnSave_Click(btnSave, new EventArgs());
            }
            if (e.KeyCode == Keys.Escape)
            {
                // PerformClick goes through the Cancel button, so the confirmation prompt is still
                // shown.
                btnExist.PerformClick();
            }
        }

        private void lnkClearCategory_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            for (int r = 0; r < dgvCategory.Rows.Count; r++)
            {
                dgvCategory.Rows[r].Cells["IsSelected"].Value = false;
            }
            GenerateCategoryFilterString();
        }

        /// <summary>
        /// The default button is No, so pressing Enter on the prompt keeps the form open.
        /// </summary>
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
                // This filter uses the same IsSelected column that the checkboxes and saving use.
                SelectedFilter = "IsSelected = true";
            }

            FilterGried();
        }

        private void txtCategorySearch_TextChanged(object sender, EventArgs e)
        {
            // Works like the group search, but on the category list and the M27f02 column.
            bsCategory.Filter = " M27f02 LIKE '%" + txtCategorySearch.Text.Replace("'", "''") + "%'";
            FormatGried(dgvCategory, (new string[] { "m27f02" }));
        }

        private void dgvCategory_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            dgvCategory.Rows[e.RowIndex].Cells["IsSelected"].Value = !Convert.ToBoolean(dgvCategory.Rows[e.RowIndex].Cells["IsSelected"].Value.ToString());
            dgvCategory.CommitEdit(DataGridViewDataErrorContexts.Commit);
            GenerateCategoryFilterString();
        }

        /// <summary>
        /// Follows the same rules as GenerateGroupFilterString. Only the category rows that pass
        /// txtCategorySearch are read, and selected names are joined with OR and wrapped in
        /// brackets.
        /// </summary>
        private void GenerateCategoryFilterString()
        {
            CategoryFilter = "";
            if (dgvCategory.DataSource != null)
            {
                for (int r = 0; r < dgvCategory.Rows.Count; r++)
                {
                    if (Convert.ToBoolean(dgvCategory.Rows[r].Cells["IsSelected"].Value.ToString()))
                    {
                        CategoryFilter += "M27f02 = '" + dgvCategory.Rows[r].Cells["m27f02"].Value.ToString().Replace("'", "''") + "' OR ";
                    }
                }
            }
            if (CategoryFilter.EndsWith(" OR "))
            {
                CategoryFilter = "(" + CategoryFilter.Substring(0, CategoryFilter.Length - 4) + ")";
            }
            FilterGried();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Are you sure you want to save changes?" + Environment.NewLine + "After applying changes other account and product related order etc. not showing.", "MIRACLE", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                if (dsProducts.Tables.Contains(TBLName))
                {
                    // The old table for this node is removed first, so the new selection replaces
                    // it and is not added next to it.
                    dsProducts.Tables.Remove(TBLName);
                }
                // Copying the bound table takes every product, whatever the grid filter. The
                // selection saved is therefore the full ticked set, not only the rows shown.
                DataTable dt = ((DataTable)bs.DataSource).Copy();
                dt.TableName = TBLName;
                dt.DefaultView.RowFilter = "IsSelected = true";
                // The column goes by the provider's lower-case name. Distinct keeps each
                // product code once.
                dt = dt.DefaultView.ToTable(true, new string[] { "field01" });
                // When nothing is ticked, no table is added, so the file is saved with no table
                // for this node.
                if (dt.Rows.Count > 0)
                {
                    dsProducts.Tables.Add(dt);
                }

                GlobalClass.EncryptSourceFile(dbh.dbPath, PFileName, dsProducts);

                // Runs only after the encrypted file has been written.
                dbh.InsertANDR02Request("RKACCM21", "A", "S", CurrentYear, NodeID, "", App, "PROD");
                MessageBox.Show("Product changes saved.", "MIRACLE");
                this.Close();
            }
        }
    }
}
