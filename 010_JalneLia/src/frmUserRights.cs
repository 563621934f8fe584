/*
 * Shows the mobile users registered for this company in a grid, lets the operator change each
 * user's status and rights, and sends the changes to the web service. The constructor fills the
 * status combo; Load resolves the sync URL and calls FillGried, which fetches users, splits their
 * rights string into one "1"/"0" column per right and keeps an untouched copy in dtOrg. SaveData
 * rebuilds each rights string from the grid, compares statuses with dtOrg and pushes all rows in
 * one batch behind a wait dialog. Full-request and delete actions build on the same grid
 * selection, and each successful save or delete rewrites the approved-user store file through
 * GenerateUserFile.
 */
using ControlLibrary;
using System;
using System.IO;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Collections.Generic;
using JalneLia.Class;
using JalneLia.APIHandler;
using JalneLia.Model;
using RestSharp;
using System.Linq;
using RendaDex;

namespace JalneLia
{
    public partial class frmUserRights : Form
    {
        /// <summary>
        /// Shared state: dtOrg is the snapshot taken at load that SaveData compares against.
        /// ISLoading is true while the grid is being bound, so value-change events are ignored.
        /// </summary>
        SyncConfig sc;
        DataTable dtStatus = new DataTable();
        DataTable dtOrg = new DataTable();
        CompanyHandler ch;
        DbHandler dbh;
        msyncMain objMSync;
        string WebRights = "";
        bool IsForceFullRequest = false;
        bool ISLoading = true;
        /// <summary>
        /// Columns that the header "All" check box and a row's All cell set together. FillGried
        /// drops colFileRequest from this list when the setup is not ANDROIDIOS.
        /// </summary>
        string[] strcolumnName = { "colAllRights", "colLedger", "colReceivable", "colPayable", "colStock", "colAddressBook", "colRegister", "colFileRequest" };

        /// <summary>
        /// Builds the status lookup with codes A, S and P as combo values, so grid cells hold the
        /// one-letter code while the combo shows the name. The rights string is upper-cased so that
        /// SaveData's check for "O" ignores case.
        /// </summary>
        public frmUserRights(SyncConfig _sConfig, string _Rights, msyncMain _objmSync)
        {
            InitializeComponent();
            sc = _sConfig;
            objMSync = _objmSync;
            dbh = new DbHandler(sc.CompanyPath);
            dtStatus.Columns.Add("StatusID");
            dtStatus.Columns.Add("StatusName");
            DataRow dr1 = dtStatus.NewRow();
            dr1["StatusID"] = "A"; dr1["StatusName"] = "Approved";
            dtStatus.Rows.Add(dr1);

            DataRow dr2 = dtStatus.NewRow();
            dr2["StatusID"] = "S"; dr2["StatusName"] = "Suspend";
            dtStatus.Rows.Add(dr2);

            DataRow dr3 = dtStatus.NewRow();
            dr3["StatusID"] = "P"; dr3["StatusName"] = "Pending";
            dtStatus.Rows.Add(dr3);

            colSTATUS.DataSource = dtStatus;
            colSTATUS.DisplayMember = "StatusName";
            colSTATUS.ValueMember = "StatusID";
            dgvUsers.AutoGenerateColumns = false;
            WebRights = _Rights.ToUpper();
        }
        /// <summary>
        /// Loads the sync URL only when none is set yet. On failure it shows an error and returns,
        /// but callers still go on, so SaveData checks SYNC_URL again itself.
        /// </summary>
        void CheckSyncID()
        {
            if (GlobalClass.IsBlankEmptyNull(GlobalClass.SYNC_URL))
            {
                if (!new URLHandler().GetSyncURL("U0009"))
                {
                    MessageBox.Show("Web URL not found!", "Miracle Web Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
        }
        /// <summary>
        /// The force-full-request button is shown only for SQLite setups. The company handler must
        /// be created before FillGried, which uses it.
        /// </summary>
        private void frmUserRights_Load(object sender, EventArgs e)
        {
            CheckSyncID();
            ch = new CompanyHandler();
            ch.CmpPath = sc.CompanyPath;
            Btn_ForceFullRequest.Visible = sc._mSetup.SQLite;
            FillGried();
        }
        /// <summary>
        /// Fetches the registered users and prepares them for binding. If the result carries an
        /// "Error" column, the first row's message is shown, the user store file is deleted and the
        /// form closes. The code after the if/else still runs in that case.
        /// </summary>
        private void FillGried()
        {
            VerifyCompany model = new VerifyCompany();
            model.NodeId = sc.NodeID;
            model.SyncId = sc.SyncID;

            DataTable dtUserRights = ch.GetRegisterNode(model, sc.CurrentYear);
            if (dtUserRights.Columns.Contains("Error"))
            {
                MessageBox.Show(dtUserRights.Rows[0]["Error"].ToString(), "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Error);
                System.IO.File.Delete(System.IO.Path.Combine(sc.CompanyPath, GlobalClass.FetchStoreFileName(StoreFile.ReportUSER)));
                this.Close();
            }
            else
            {
                // Each right gets its own string column of "1" or "0", matching the TrueValue and
                // FalseValue of the grid's check box columns.
                dtUserRights.Columns.Add("L");
                dtUserRights.Columns.Add("R");
                dtUserRights.Columns.Add("P");
                dtUserRights.Columns.Add("S");
                dtUserRights.Columns.Add("A");
                dtUserRights.Columns.Add("O");
                dtUserRights.Columns.Add("B");
                dtUserRights.Columns.Add("D");
                dtUserRights.Columns.Add("F");
                DataColumn dcFullRequest = new DataColumn("FullRequest", typeof(int));
                dcFullRequest.DefaultValue = 0;
                dtUserRights.Columns.Add(dcFullRequest);

                DataColumn dc = new DataColumn("SelectAll", typeof(int));
                dtUserRights.Columns.Add(dc);
                // Splits RRIGHTS by letter. For example "LSD" gives L=1, S=1, D=1 and every other
                // column 0. Letter order does not matter because only Contains is used.
                foreach (DataRow dr in dtUserRights.Rows)
                {
                    dr["L"] = dr["RRIGHTS"].ToString().Contains("L") ? "1" : "0";
                    dr["R"] = dr["RRIGHTS"].ToString().Contains("R") ? "1" : "0";
                    dr["P"] = dr["RRIGHTS"].ToString().Contains("P") ? "1" : "0";
                    dr["S"] = dr["RRIGHTS"].ToString().Contains("S") ? "1" : "0";
                    dr["A"] = dr["RRIGHTS"].ToString().Contains("A") ? "1" : "0";
                    dr["O"] = dr["RRIGHTS"].ToString().Contains("O") ? "1" : "0";
                    dr["B"] = dr["RRIGHTS"].ToString().Contains("B") ? "1" : "0";
                    dr["D"] = dr["RRIGHTS"].ToString().Contains("D") ? "1" : "0";
                    dr["F"] = dr["RRIGHTS"].ToString().Contains("F") ? "1" : "0";
                    dr["SelectAll"] = 0;
                }
                // The copy is taken before binding, so later grid edits never reach dtOrg, and
                // SaveData can detect status changes against it.
                dtOrg = dtUserRights.Copy();
                dgvUsers.DataSource = dtUserRights;
                dgvUsers.AllowUserToResizeColumns = false;
                DataGridViewCellStyle dataGridViewCellStyle = new DataGridViewCellStyle();
                dataGridViewCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
                dataGridViewCellStyle.BackColor = SystemColors.Control;
                dataGridViewCellStyle.Font = new System.Drawing.Font("Verdana", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
                dataGridViewCellStyle.ForeColor = SystemColors.WindowText;
                dataGridViewCellStyle.SelectionBackColor = SystemColors.Highlight;
                dataGridViewCellStyle.SelectionForeColor = SystemColors.HighlightText;
                dataGridViewCellStyle.WrapMode = DataGridViewTriState.True;
                dgvUsers.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle;

                colAllRights.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
                colLedger.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
                colReceivable.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
                colPayable.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
                colStock.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
                colAddressBook.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;

                colRegister.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
                colFileRequest.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
                colPendingDwn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

                foreach (DataGridViewColumn column in dgvUsers.Columns)
                {
                    column.SortMode = DataGridViewColumnSortMode.NotSortable;
                }
                // Suspended users cannot have their status changed in the grid. SaveData also
                // rejects the change if it gets through another way.
                for (int i = 0; i < dgvUsers.Rows.Count; i++)
                {
                    if (dgvUsers.Rows[i].Cells["colSTATUS"].Value.ToString() == "S")
                    {
                        dgvUsers.Rows[i].Cells["colSTATUS"].ReadOnly = true;
                    }
                }
                // Rewrites the user store file right after loading, so it matches what the service
                // returned.
                GenerateUserFile();
            }
            // Without ANDROIDIOS the file right cannot be edited, and the All toggles stop
            // touching it.
            if (!sc._mSetup.ANDROIDIOS)
            {
                colFileRequest.ReadOnly = true;
                chkBoxFileRequest.Enabled = false;
                strcolumnName = new string[] { "colAllRights", "colLedger", "colReceivable", "colPayable", "colStock", "colAddressBook", "colRegister" };
            }
            ISLoading = false;
        }
        /// <summary>
        /// Works on a copy so that filtering does not change the bound table. Only rows whose
        /// status is A are handed to GenerateAppUser, which writes them to the user store file.
        /// </summary>
        private void GenerateUserFile()
        {
            DataTable dtU = ((DataTable)dgvUsers.DataSource).Copy();
            dtU.DefaultView.RowFilter = "Status = 'A'";
            dtU = dtU.DefaultView.ToTable();
            objMSync.GenerateAppUser(sc.CompanyPath, dtU, GlobalClass.FetchStoreFileName(StoreFile.ReportUSER));
        }

        /// <summary>
        /// Closes only when SaveData reports success. A validation message or a missing URL leaves
        /// the form open.
        /// </summary>
        private void btnSaveExit_Click(object sender, EventArgs e)
        {
            if (SaveData())
            {
                this.Close();
            }
        }
        /// <summary>
        /// Returns false, with nothing sent, when no sync URL is available, when a suspended user's
        /// status was changed, or when an approved user has no rights. Returns true after the batch
        /// has been sent and the store file rebuilt.
        /// </summary>
        private bool SaveData()
        {
            CheckSyncID();
            if (GlobalClass.IsBlankEmptyNull(GlobalClass.SYNC_URL))
            {
                return false;
            }
            // IsStartSync is set when some user newly becomes approved. IsStopSync stays true only
            // if no row ends up approved.
            SetRights sr = null;
            List<SetRights> U_righ = new List<SetRights>();
            bool IsStartSync = false;
            bool IsStopSync = true;
            string msg = "";

            // Rights are appended in the fixed order L, R, P, S, A, D, then O and B, then F. For
            // example, Ledger, Stock and Register checked gives "LSD".
            for (int i = 0; i < dgvUsers.Rows.Count; i++)
            {
                sr = new SetRights();
                sr.NodeId = sc.NodeID;
                sr.SyncId = sc.SyncID;
                sr.Status = dgvUsers.Rows[i].Cells["colSTATUS"].Value.ToString();
                sr.UserNodeId = dgvUsers.Rows[i].Cells["colField09"].Value.ToString();
                if (dgvUsers.Rows[i].Cells["colLedger"].Value.ToString() == "1")
                {
                    sr.UserRights += "L";
                }
                if (dgvUsers.Rows[i].Cells["colReceivable"].Value.ToString() == "1")
                {
                    sr.UserRights += "R";
                }
                if (dgvUsers.Rows[i].Cells["colPayable"].Value.ToString() == "1")
                {
                    sr.UserRights += "P";
                }
                if (dgvUsers.Rows[i].Cells["colStock"].Value.ToString() == "1")
                {
                    sr.UserRights += "S";
                }
                if (dgvUsers.Rows[i].Cells["colAddressBook"].Value.ToString() == "1")
                {
                    sr.UserRights += "A";
                }
                if (dgvUsers.Rows[i].Cells["colRegister"].Value.ToString() == "1")
                {
                    sr.UserRights += "D";
                }
                // Order (O) and Receipt (B) are sent only when the web rights given to the form
                // include O.
                if (WebRights.Contains("O"))
                {
                    if (dgvUsers.Rows[i].Cells["colOrder"].Value.ToString() == "1")
                    {
                        sr.UserRights += "O";
                    }
                    if (dgvUsers.Rows[i].Cells["colReceipt"].Value.ToString() == "1")
                    {
                        sr.UserRights += "B";
                    }
                }
                if (dgvUsers.Rows[i].Cells["colFileRequest"].Value.ToString() == "1")
                {
                    sr.UserRights += "F";
                }
                // Users that are not approved are always saved with an empty rights string,
                // whatever boxes are checked.
                if (sr.Status != "A")
                {
                    sr.UserRights = "";
                }
                // Collects the names of approved users with no rights as a comma list, for example
                // "Ann,Bob". A non-empty list blocks the whole save.
                if (sr.Status == "A" && GlobalClass.IsBlankEmptyNull(sr.UserRights))
                {
                    msg = msg + (msg == "" ? "" : ",") + dgvUsers.Rows[i].Cells["colField04"].Value.ToString();
                }
                if (IsStopSync && sr.Status == "A")
                {
                    IsStopSync = false;
                }
                // Looks up the user's original row by SyncID, doubling quotes so the Select
                // expression stays valid. Rows with no original match are never added to the
                // batch.
                string filter = "FIELD09='" + sr.UserNodeId.Replace("'", "''") + "'";
                DataRow[] drOrg = dtOrg.Select(filter);
                if (drOrg.Length > 0)
                {
                    // Returns inside the loop, so rows collected so far are discarded and nothing
                    // is sent.
                    if (drOrg[0]["STATUS"].ToString() == "S" && sr.Status != "S")
                    {
                        MessageBox.Show("Suspended user only deleted not modify.", "Miracle Inform", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }
                    U_righ.Add(sr);
                    // Runs only when the status changes to approved, the database is connected and
                    // the RKANDR02 table exists for the current year. If the device table exists,
                    // it adds the user's device by IMEI (Field05) when no row has it yet.
                    if (drOrg[0]["STATUS"].ToString() != sr.Status && sr.Status == "A" && dbh.isConnected && File.Exists(Path.Combine(dbh.dbPath + "YR" + sc.CurrentYear, "RKANDR02.dbf")))
                    {
                        try
                        {
                            if (File.Exists(Path.Combine(dbh.dbPath + "YR" + sc.CurrentYear, "RKANDM03.dbf")))
                            {
                                string query = string.Format("SELECT * FROM YR{0}\\RKANDM03 Where AM03F04='{1}'", sc.CurrentYear, drOrg[0]["Field05"].ToString().Replace("'", "''"));
                                DataTable dtDevice = new DataTable();
                                dbh.conManager.GetData(query, ref dtDevice);
                                if (dtDevice.Rows.Count == 0 && dtDevice.Columns.Contains("AM03F04"))
                                {
                                    query = string.Format("INSERT INTO YR{0}\\RKANDM03 (AM03F01, AM03F02, AM03F03,AM03F04) VALUES ('{1}', '{2}', '{3}','{4}')",
                                        sc.CurrentYear,
                                        sr.UserNodeId.Replace("'", "''"),
                                        drOrg[0]["FIELD04"].ToString().Replace("'", "''"),
                                        drOrg[0]["Field03"].ToString().Replace("'", "''"),
                                        drOrg[0]["Field05"].ToString().Replace("'", "''"));
                                    dbh.conManager.ExecuteNonQuery(CommandType.Text, query);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed device insert is only logged. IsStartSync is still set, so
                            // the save goes on.
                            GlobalClass.WriteLog(ex, LogType.Error, sc.CompanyPath);
                        }
                        IsStartSync = true;
                    }
                }
            }
            if (msg == "")
            {
                // The wait dialog runs the SetRights calls for every collected row and then
                // refreshes the active node. The form's DialogResult then tells the caller whether
                // sync should start (Yes) or stop (No); it is unchanged when neither case holds.
                using (FrmWait frmWait = new FrmWait("Please Wait...", "", WaitImages.FacebookWait, new Action(() =>
                {
                    foreach (SetRights rights in U_righ)
                    {
                        ch.SetRights(rights);
                    }
                    VerifyCompany model = new VerifyCompany();
                    model.NodeId = sc.NodeID;
                    model.SyncId = sc.SyncID;
                    objMSync.CheckActiveNodeExists(model, sc.CompanyPath);
                    // Yes wins over No. It requires that no web handler exists yet and that at
                    // least one user was newly approved.
                    if (objMSync.shWeb == null && IsStartSync)
                    {
                        this.DialogResult = DialogResult.Yes;
                        return;
                    }
                    if (IsStopSync)
                    {
                        this.DialogResult = DialogResult.No;
                    }
                })))
                {
                    frmWait.ShowDialog();
                }
                // Rebuilt after the dialog, so the store file reflects the statuses just saved.
                GenerateUserFile();
                return true;
            }
            MessageBox.Show("Please set atlist one rights to " + msg + " or set status Pending/Suspend.", "Miracle Inform", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            return false;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Form-level shortcuts work even while the grid has focus, because KeyPreview is on.
        /// Escape closes, Ctrl+Enter saves, Ctrl+F saves and requests full data, and Ctrl+Y
        /// deletes. Focus is moved to the button first so any open grid edit is ended before the
        /// handler reads cells.
        /// </summary>
        private void frmUserRights_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.Close();
            }
            if (e.Control && e.KeyCode == Keys.Enter)
            {
                btnSaveExit.Focus();
                btnSaveExit_Click(btnSaveExit, new EventArgs());
            }
            if (e.Control && e.KeyCode == Keys.F)
            {
                btnFullDataRequest.Focus();
                btnFullDataRequest_Click(btnFullDataRequest, new EventArgs());
            }
            if (e.Control && e.KeyCode == Keys.Y)
            {
                btnDeleteUsers.Focus();
                btnDeleteUsers_Click(btnDeleteUsers, new EventArgs());
            }
        }

        /// <summary>
        /// Collects the SyncIDs of rows that are ticked in Select and approved in the grid. For
        /// example, two such rows give "N1,N2," and then "N1,N2" once the trailing comma is cut.
        /// </summary>
        private void btnFullDataRequest_Click(object sender, EventArgs e)
        {
            string userIds = "";
            for (int i = 0; i < dgvUsers.Rows.Count; i++)
            {
                if (dgvUsers.Rows[i].Cells["colFullRequest"].Value.ToString() == "1" && dgvUsers.Rows[i].Cells["colSTATUS"].Value.ToString() == "A")
                {
                    userIds = userIds + dgvUsers.Rows[i].Cells["colField09"].Value.ToString() + ",";
                }
            }
            if (userIds.EndsWith(","))
            {
                userIds = userIds.Substring(0, userIds.Length - 1);
            }
            if (userIds != "")
            {
                // The full request is queued only after a successful save. IsForceFullRequest adds
                // the "Force" marker, and CanReadANDR02 tells the sync object to read the new
                // request.
                if (SaveData())
                {
                    dbh.conManager.InsertANDR02Request("FULL", "A", "F", sc.CurrentYear, userIds, IsForceFullRequest ? "Force" : "", "", "O");
                    objMSync.CanReadANDR02 = true;
                    MessageBox.Show("Full request inserted.", "Mobile Sync", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    this.Close();
                }
            }
            else
            {
                MessageBox.Show("Please select at least one approved user.", "Mobile Sync", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Each right check box is set from the header All box. Each one whose state really changes
        /// raises its own handler, which fills that column for every row. The final call then sets
        /// every column in strcolumnName, All included, for all rows. The file box is changed only
        /// with ANDROIDIOS.
        /// </summary>
        private void chkSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            chkLedger.Checked = chkSelectAll.Checked;
            chkReceivable.Checked = chkLedger.Checked;
            chkPayable.Checked = chkLedger.Checked;
            chkStock.Checked = chkLedger.Checked;
            chkAddress.Checked = chkLedger.Checked;
            if (sc._mSetup.ANDROIDIOS)
            {
                chkBoxFileRequest.Checked = chkLedger.Checked;
            }
            chkRegister.Checked = chkLedger.Checked;
            ChangeColumnValue(-1, "colAllRights", chkSelectAll.Checked ? 1 : 0);
        }

        private void chkLedger_CheckedChanged(object sender, EventArgs e)
        {
            ChangeColumnValue(0, "colLedger", ((CheckBox)sender).Checked ? 1 : 0);
        }

        private void chkReceivable_CheckedChanged(object sender, EventArgs e)
        {
            ChangeColumnValue(0, "colReceivable", ((CheckBox)sender).Checked ? 1 : 0);
        }

        private void chkPayable_CheckedChanged(object sender, EventArgs e)
        {
            ChangeColumnValue(0, "colPayable", ((CheckBox)sender).Checked ? 1 : 0);
        }

        private void chkStock_CheckedChanged(object sender, EventArgs e)
        {
            ChangeColumnValue(0, "colStock", ((CheckBox)sender).Checked ? 1 : 0);
        }

        private void chkAddress_CheckedChanged(object sender, EventArgs e)
        {
            ChangeColumnValue(0, "colAddressBook", ((CheckBox)sender).Checked ? 1 : 0);
        }

        /// <summary>
        /// Three modes. Row -1 with colAllRights sets every listed column in all rows. A row index
        /// with colAllRights sets that row's right columns but leaves its All cell as it is. Row 0
        /// with any other column sets that column in every row, so 0 means "all rows" here. Any
        /// other row index with a single column does nothing.
        /// </summary>
        private void ChangeColumnValue(int RowIndex, string CurrentColumnName, int value)
        {
            if (RowIndex == -1 && CurrentColumnName == "colAllRights")
            {
                foreach (string columnName in strcolumnName)
                {
                    for (int i = 0; i < dgvUsers.RowCount; i++)
                    {
                        dgvUsers.Rows[i].Cells[columnName].Value = value;
                    }
                }
                return;
            }
            if (CurrentColumnName == "colAllRights")
            {
                foreach (string columnName in strcolumnName)
                {
                    if (columnName != "colAllRights")
                    {
                        dgvUsers.Rows[RowIndex].Cells[columnName].Value = value;
                    }
                }
                return;
            }
            if (RowIndex == 0)
            {
                for (int i = 0; i < dgvUsers.RowCount; i++)
                {
                    dgvUsers.Rows[i].Cells[CurrentColumnName].Value = value;
                }
            }
        }

        /// <summary>
        /// Commits a check box click at once, so CellValueChanged fires on the click instead of
        /// only when the cell loses focus.
        /// </summary>
        private void dgvUsers_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            dgvUsers.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        /// <summary>
        /// Skipped while ISLoading, because binding and reloading also raise value changes. Only
        /// edits in the All column spread to the row's other rights.
        /// </summary>
        private void dgvUsers_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (!ISLoading && e.ColumnIndex == colAllRights.Index)
            {
                FillBinding();
            }
        }

        /// <summary>
        /// Uses the current cell rather than the event's indices. A value that does not parse, such
        /// as an empty cell, counts as 0 and clears the row.
        /// </summary>
        private void FillBinding()
        {
            string columnName = dgvUsers.Columns[dgvUsers.CurrentCell.ColumnIndex].Name.ToString();
            if (columnName == "colAllRights")
            {
                int rowIndex = dgvUsers.CurrentRow.Index;
                int value = 0;
                int.TryParse(dgvUsers.Rows[rowIndex].Cells[dgvUsers.CurrentCell.ColumnIndex].Value.ToString(), out value);
                ChangeColumnValue(rowIndex, columnName, value);
            }
        }

        /// <summary>
        /// Marks every row ticked in Select with status "D" and empty rights, and asks for
        /// confirmation with No as the default. The delete batch is sent behind the wait dialog;
        /// then the store file is rebuilt and the grid reloaded.
        /// </summary>
        private void btnDeleteUsers_Click(object sender, EventArgs e)
        {
            string userIds = "";
            SetRights sr = null;
            List<SetRights> U_righ = new List<SetRights>();
            for (int i = 0; i < dgvUsers.Rows.Count; i++)
            {
                if (dgvUsers.Rows[i].Cells["colFullRequest"].Value.ToString() == "1")
                {
                    sr = new SetRights();
                    sr.NodeId = sc.NodeID;
                    sr.SyncId = sc.SyncID;
                    sr.Status = "D";
                    sr.UserNodeId = dgvUsers.Rows[i].Cells["colField09"].Value.ToString();
                    sr.UserRights = "";
                    U_righ.Add(sr);
                    userIds = userIds + sr.UserNodeId + ",";
                }
            }
            if (userIds != "")
            {
                if (DialogResult.No == MessageBox.Show("Are you sure you want to delete selected user(s)?", "Mobile Sync", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
                {
                    return;
                }
            }
            else
            {
                MessageBox.Show("Please select at least one user.", "Mobile Sync", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            using (FrmWait frmWait = new FrmWait("Please Wait...", "", WaitImages.FacebookWait, new Action(() =>
            {
                foreach (SetRights rights in U_righ)
                {
                    ch.SetRights(rights);
                }
            })))
            {
                frmWait.ShowDialog();
            }
            GenerateUserFile();
            // Reloading sets ISLoading again, so rebinding does not trigger FillBinding. FillGried
            // clears it at the end.
            ISLoading = true;
            FillGried();
        }

        private void chkRegister_CheckedChanged(object sender, EventArgs e)
        {
            ChangeColumnValue(0, "colRegister", ((CheckBox)sender).Checked ? 1 : 0);
        }

        /// <summary>
        /// The column is changed only with ANDROIDIOS; otherwise the box is disabled by FillGried.
        /// </summary>
        private void chkFileRequest_CheckedChanged(object sender, EventArgs e)
        {
            if (sc._mSetup.ANDROIDIOS)
            {
                ChangeColumnValue(0, "colFileRequest", ((CheckBox)sender).Checked ? 1 : 0);
            }
        }

        /// <summary>
        /// The flag is read by btnFullDataRequest_Click while it runs and reset right after, so a
        /// later ordinary full request is not forced.
        /// </summary>
        private void btnForceFullRequest_Click(object sender, EventArgs e)
        {
            IsForceFullRequest = true;
            btnFullDataRequest_Click(btnFullDataRequest, new EventArgs());
            IsForceFullRequest = false;
        }
    }
}
