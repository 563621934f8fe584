/*
 * Shows each sync user from the setup data in an editable grid of rights checkboxes and saves the
 * edits back. On load, every row of the User table becomes a grid row: its Allow letters are split
 * into five checkbox columns and its Mode becomes a sixth. If the setup data has no tables, a
 * warning is shown and the form closes. Update turns each grid row back into Allow and Mode on its
 * source user row, calls WriteXML and closes. Escape closes without saving.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AxMRDLLST91.MApp;

namespace ElbeTor.Syncfrms
{
    public class FrmSecurity : Form
    {
        private IContainer components;
        private Panel panel1;
        private Button btnupdate;
        private DataGridView dgusers;
        private SyncConfig sConfig;
        /// <summary>
        /// Holds xmldata, whose User table feeds the grid on load and receives the edits on Update.
        /// </summary>
        private WifiSetup wfSetup;

        public FrmSecurity(SyncConfig sCfg, WifiSetup wSetup)
        {
            sConfig = sCfg;
            wfSetup = wSetup;
            InitializeComponent();
            // Lets the form's KeyDown see Escape even while the grid has focus.
            this.KeyPreview = true;
            this.Text = this.Text + " (" + sConfig.CompanyName + ")";
            this.Load += new EventHandler(FrmSecurity_Load);
            this.KeyDown += new KeyEventHandler(FrmSecurity_KeyDown);
        }

        private void FrmSecurity_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                this.Close();
        }

        private void FrmSecurity_Load(object sender, EventArgs e)
        {
            if (wfSetup.xmldata.Tables.Count > 0)
            {
                System.Data.DataTable dt = new System.Data.DataTable();
                dt.Columns.Add("Name");
                dt.Columns.Add("Mobile");
                dt.Columns.Add("IMEI");
                // The bool columns make the grid generate checkbox columns. Cells that are never
                // set stay DBNull rather than false.
                dt.Columns.Add("Ledger",typeof(bool));
                dt.Columns.Add("StockLedger", typeof(bool));
                dt.Columns.Add("Receivable", typeof(bool));
                dt.Columns.Add("Payable", typeof(bool));
                dt.Columns.Add("AddressBook", typeof(bool));
                dt.Columns.Add("AutoSync", typeof(bool));
                for (int i = 0; i < wfSetup.xmldata.Tables["User"].Rows.Count; i++)
                {
                    System.Data.DataRow dr = dt.NewRow();
                    dr["Name"] = wfSetup.xmldata.Tables["User"].Rows[i]["Uname"].ToString();
                    dr["Mobile"] = wfSetup.xmldata.Tables["User"].Rows[i]["Mobile"].ToString();
                    dr["IMEI"] = wfSetup.xmldata.Tables["User"].Rows[i]["Imei"].ToString();
                    // Each letter present ticks one column. For example, Allow "LRA" ticks Ledger,
                    // Receivable and AddressBook and leaves StockLedger and Payable unset. The 1
                    // assigned below is stored as true.
                    String rights=wfSetup.xmldata.Tables["User"].Rows[i]["Allow"].ToString();
                    if(rights.Contains("L"))
                        dr["Ledger"]=1;
                    if (rights.Contains("S"))
                        dr["StockLedger"] = 1;
                    if (rights.Contains("R"))
                        dr["Receivable"] = 1;
                    if (rights.Contains("P"))
                        dr["Payable"] = 1;
                    if (rights.Contains("A"))
                        dr["AddressBook"] = 1;
                    // Only Mode "M" ticks this column, which is shown under the header "Ask
                    // Permission?".
                    if (wfSetup.xmldata.Tables["User"].Rows[i]["Mode"].ToString() == "M")
                        dr["AutoSync"] = 1;
                    dt.Rows.Add(dr);

                }
                dgusers.DataSource = dt;
                // The indexes follow the order the columns were added above: 0 Name, 1 Mobile, 2
                // IMEI, 3 to 7 rights, 8 AutoSync.
                dgusers.Columns[8].HeaderText = "Ask Permission?";
                dgusers.Columns[4].HeaderText = "Stock Ledger";
                dgusers.Columns[7].HeaderText = "Address Book";
                // Name, Mobile and IMEI are locked, so only the checkboxes can be edited.
                dgusers.Columns[0].ReadOnly = true;
                dgusers.Columns[1].ReadOnly = true;
                dgusers.Columns[2].ReadOnly = true;
                dgusers.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                dgusers.Columns[1].Width = 90;
                dgusers.Columns[2].Width = 130;
                dgusers.Columns[3].Width = 60;
                dgusers.Columns[4].Width = 100;
                dgusers.Columns[5].Width = 80;
                dgusers.Columns[6].Width = 80;
                dgusers.Columns[7].Width = 110;
                dgusers.Columns[8].Width = 130;
            }
            else
            {
                MessageBox.Show("Sync users not found in this company!", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Close is queued to run after the Load handler returns, rather than called inside
                // it.
                this.BeginInvoke((MethodInvoker)Close);
            }
        }

        private void btnupdate_Click(object sender, EventArgs e)
        {
            try
            {
                String rights = "";
                // Adding rows is disabled in the grid, so Rows.Count covers only bound user rows.
                for (int i = 0; i < dgusers.Rows.Count; i++)
                {
                    rights = "";
                    // The grid may be sorted: the user row is the one behind the grid row, not row i.
                    System.Data.DataRow user = wfSetup.xmldata.Tables["User"].Rows[((System.Data.DataTable)dgusers.DataSource).Rows.IndexOf(((System.Data.DataRowView)dgusers.Rows[i].DataBoundItem).Row)];
                    // A DBNull cell gives an empty string, so it counts as unticked. Letters are
                    // always built in the order L, S, R, P, A; for example, Ledger plus Payable
                    // gives "LP".
                    if (dgusers.Rows[i].Cells["Ledger"].Value.ToString() == "True")
                        rights += "L";
                    if (dgusers.Rows[i].Cells["StockLedger"].Value.ToString() == "True")
                        rights += "S";
                    if (dgusers.Rows[i].Cells["Receivable"].Value.ToString() == "True")
                        rights += "R";
                    if (dgusers.Rows[i].Cells["Payable"].Value.ToString() == "True")
                        rights += "P";
                    if (dgusers.Rows[i].Cells["AddressBook"].Value.ToString() == "True")
                        rights += "A";
                    user["Allow"] = rights;
                    // This mirrors the load step: ticked writes "M" and anything else writes "A".
                    if (dgusers.Rows[i].Cells["AutoSync"].Value.ToString() == "True")
                        user["Mode"] = "M";
                    else
                        user["Mode"] = "A";
                }
                // Saving runs once, after every user row has been rewritten.
                wfSetup.WriteXML();
            }
            catch { }
            // This runs whether or not the loop and the save succeeded.
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The grid columns are not defined here; they are generated from the DataSource set in
        /// Load.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle headerStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle cellStyle = new DataGridViewCellStyle();
            this.panel1 = new Panel();
            this.btnupdate = new Button();
            this.dgusers = new DataGridView();
            this.panel1.SuspendLayout();
            ((ISupportInitialize)(this.dgusers)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = Color.FromArgb(211, 233, 250);
            this.panel1.Controls.Add(this.btnupdate);
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Location = new Point(0, 230);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(846, 44);
            this.panel1.TabIndex = 0;
            // 
            // btnupdate
            // 
            this.btnupdate.Font = new Font("Tahoma", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnupdate.Location = new Point(757, 9);
            this.btnupdate.Name = "btnupdate";
            this.btnupdate.Size = new Size(75, 28);
            this.btnupdate.TabIndex = 0;
            this.btnupdate.Text = "&Update";
            this.btnupdate.UseVisualStyleBackColor = true;
            this.btnupdate.Click += new EventHandler(this.btnupdate_Click);
            // 
            // dgusers
            // 
            this.dgusers.AllowUserToAddRows = false;
            this.dgusers.AllowUserToDeleteRows = false;
            this.dgusers.AllowUserToResizeColumns = false;
            this.dgusers.AllowUserToResizeRows = false;
            this.dgusers.BackgroundColor = Color.White;
            this.dgusers.BorderStyle = BorderStyle.None;
            headerStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            headerStyle.BackColor = SystemColors.Control;
            headerStyle.Font = new Font("Verdana", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            headerStyle.ForeColor = SystemColors.WindowText;
            headerStyle.SelectionBackColor = SystemColors.Highlight;
            headerStyle.SelectionForeColor = SystemColors.HighlightText;
            headerStyle.WrapMode = DataGridViewTriState.True;
            this.dgusers.ColumnHeadersDefaultCellStyle = headerStyle;
            this.dgusers.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            cellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            cellStyle.BackColor = SystemColors.Window;
            cellStyle.Font = new Font("Verdana", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            cellStyle.ForeColor = SystemColors.ControlText;
            cellStyle.SelectionBackColor = SystemColors.Highlight;
            cellStyle.SelectionForeColor = SystemColors.HighlightText;
            cellStyle.WrapMode = DataGridViewTriState.False;
            this.dgusers.DefaultCellStyle = cellStyle;
            this.dgusers.Dock = DockStyle.Fill;
            this.dgusers.Location = new Point(0, 0);
            this.dgusers.MultiSelect = false;
            this.dgusers.Name = "dgusers";
            this.dgusers.RowHeadersVisible = false;
            this.dgusers.ShowCellErrors = false;
            this.dgusers.ShowEditingIcon = false;
            this.dgusers.ShowRowErrors = false;
            this.dgusers.Size = new Size(846, 230);
            this.dgusers.TabIndex = 1;
            // 
            // FrmSecurity
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(846, 274);
            this.Controls.Add(this.dgusers);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "FrmSecurity";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Wi-Fi Sync User Rights";
            this.panel1.ResumeLayout(false);
            ((ISupportInitialize)(this.dgusers)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
