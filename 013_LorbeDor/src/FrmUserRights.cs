/*
 * Manages the mobile sync users of one company in a grid. The constructor reads settings and setup
 * files, and Load loads the account list, creates the API handler and calls FillGrid. FillGrid
 * fetches the registered nodes, writes the approved ones to the user file and binds one row per
 * user with extra columns. FillColor colours and locks cells by status and by whether the
 * decrypted account and product files hold a table for that user. Buttons, shortcuts and grid
 * clicks queue requests through InsertANDR02Request, delete users through the API, or open child
 * forms. After a child form closes, FillGrid rebuilds the grid and CommonProcess restores the
 * ticks and the selection. PricelistID carries each user's price list choice across rebuilds and
 * into the user file on closing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Data.SqlTypes;
using LorbeDor.Class;

namespace LorbeDor
{
    public partial class FrmUserRights : Form
    {
        #region Variable
        /// <summary>
        /// Set from the constructor arguments. NodeId and SyncId identify this installation to the
        /// API calls and child forms.
        /// </summary>
        string Companypath, NodeId, SyncId, CurrentYear;
        string AppName;
        /// <summary>
        /// Set true only after btnFullRequest_Click has queued its requests; public so the caller
        /// can read it after the dialog closes.
        /// </summary>
        public bool IsInsertRecordOnAndr02;
        public bool ISAccountSelection;
        public bool IsProductSelection;
        private bool IsAssignVoucherSeries;
        /// <summary>
        /// Names of the encrypted datasets that hold one selection table per user, named AppName +
        /// "P_" + node id.
        /// </summary>
        string SpecificAccountFileName = "AndrAcct.Mir";
        string SpecificProductFileName = "AndrProd.Mir";
        /// <summary>
        /// Created in Load, not in the constructor. FillGrid, the delete handler and FormClosing
        /// all use it, so they only work once Load has run.
        /// </summary>
        APIHandler.UserRights ch;
        DbHandler dbh;
        /// <summary>
        /// Set in the constructor: "ConsumerUser.mir" for AppName "C", "SalesUser.mir" for any
        /// other app name.
        /// </summary>
        string tblFileName = "";
        /// <summary>
        /// dtM01 is the account list loaded in Load. dtStatus maps status codes to names for the
        /// combo. dtOrg keeps every row returned for the registered nodes.
        /// </summary>
        DataTable dtM01, dtStatus = new DataTable(), dtOrg = new DataTable();
        /// <summary>
        /// Each is true only when the constructor flag is set and the matching token is found in
        /// the cmpsetup.mem file.
        /// </summary>
        bool IsSolnoRio, IsLRGIMG;
        /// <summary>
        /// True only while btnForceFullRequest_Click runs, so a full request made then is marked
        /// "Force".
        /// </summary>
        public bool IsForceFullRequest { get; private set; }
        /// <summary>
        /// Maps a trimmed node id to an index into colPLS.Items and colPLSID.Items. Both lists are
        /// filled in the same order, so one index gives both the name and the id.
        /// </summary>
        private Dictionary<string, int> PricelistID = null;
        private bool isProductGroupRequired;
        private bool IsProductCategoryRequired;
        string CustomerID = "";
        bool OrderRequired;
        /// <summary>
        /// GE000132 is passed to the full-packet builder and, with ANDRPLST, switches the price
        /// list features on.
        /// </summary>
        bool GE000132, SolnoRio,LRGIMG;
        /// <summary>
        /// Set when the cmpsetup.mem file holds the sqlite token. It only controls whether the
        /// force button is shown.
        /// </summary>
        bool SQLite;
        bool ANDRPLST;
        /// <summary>
        /// When OrderRequired is set, this keeps RID 13 in the rights filter of OpenRightsForm.
        /// </summary>
        bool Consumer_Order_Report;
        #endregion

        #region Constructor
        /// <summary>
        /// Stores the settings, reads the consumer group filter and the setup tokens, and builds
        /// the status list. Nothing is fetched from the API here; that first happens in Load
        /// through FillGrid.
        /// </summary>
        public FrmUserRights(string _CustomerID, string _Companypath, string _NodeId, string _SyncId, string _CurrentYear, bool _OrderRequired, bool _GE000132, string _AppName, bool _IsAssignVoucherSeries, bool _ISAccountSelection, bool _IsProductSelection, bool _isProductGroupRequired, bool _IsProductCategoryRequired, bool SolnoRio, bool LRGIMG, bool aNDRPLST, bool ConRpt)
        {
            InitializeComponent();
            Companypath = _Companypath;
            NodeId = _NodeId;
            SyncId = _SyncId;
            AppName = _AppName;
            OrderRequired = _OrderRequired;
            GE000132 = _GE000132;
            CurrentYear = _CurrentYear;
            CustomerID = _CustomerID;
            GlobalClass.ReadCompanySetup(Companypath);
            this.SolnoRio = SolnoRio;
            this.LRGIMG = LRGIMG;
            ANDRPLST = aNDRPLST;
            Consumer_Order_Report = ConRpt;
            // Starts off, so a missing file or a file without the setting leaves the filter off.
            MS.CompanySetup.Con_Group_Filter = false;

            #region Reading AndrCmpSetup.Mir File's line that contains On/Off status of Consumer Group Setting i.e. :- consumer_group_filter|0
            try
            {
                //Reads Individual lines of file and sets Consumer Group On / Off Filter Status according to file
                foreach (string line in File.ReadAllLines(Path.Combine(Companypath, "AndrCmpSetup.mir")))
                {
                    //If Line contains following string then set coNsumer group On / Off Filter Status according to file
                    if (line.StartsWith("consumer_group_filter"))
                    {
                        // Example: "consumer_group_filter|1" splits into two parts and Parts[1] is
                        // "1", so the filter turns on. A line without '|' has no Parts[1]; the
                        // exception is caught below and the filter stays off.
                        var Parts = line.Split('|');
                        if (Parts.Count() == 0)
                            break;
                        //Sets coNsumer group On / Off Filter Status according to file
                        MS.CompanySetup.Con_Group_Filter = Parts[1] == "1" ? true : false;
                        // Only the first matching line counts.
                        break;
                    }
                }
            }
            catch
            {
                //sets Coonsumer Group Filter Off In case of any error in file reading i.e File Not Found, Invalid File Format or Any other
                MS.CompanySetup.Con_Group_Filter = false;
            }
            #endregion

            IsAssignVoucherSeries = _IsAssignVoucherSeries;
            ISAccountSelection = _ISAccountSelection;
            IsProductSelection = _IsProductSelection;
            isProductGroupRequired = _isProductGroupRequired;
            IsProductCategoryRequired = _IsProductCategoryRequired;
            // The DbHandler gives the database folder scanned below and is used later to queue
            // requests and run queries.
            dbh = new DbHandler(Companypath);

            #region Condition to check if Customer is SolnoRio or other + SolnoRio+LRGIMG+SQLite 
            // Only the first file whose lowered name contains "cmpsetup.mem" is read, because of
            // the break below.
            foreach (var FilePath in Directory.GetFiles(dbh.dbPath))
            {
                if (Path.GetFileName(FilePath).ToLower().Contains("cmpsetup.mem") && File.Exists(Path.Combine(dbh.dbPath, FilePath)))
                {
                    string mFileData = File.ReadAllText(Path.Combine(dbh.dbPath, FilePath)).ToLower();
                    // Tokens are matched with commas on both sides on the lowered text, so a
                    // longer word containing "solnorio" does not match. The file token and the
                    // constructor flag must both be set.
                    if (mFileData.Contains(",solnorio,") && SolnoRio==true)
                    {
                        IsSolnoRio = true;
                    }
                    if (mFileData.Contains(",lrgimg,") && LRGIMG==true)
                    {
                        IsLRGIMG = true;
                    }
                    // Unlike the two tokens above, sqlite needs no constructor flag.
                    if (mFileData.Contains(",sqlite,"))
                    {
                        SQLite = true;
                    }
                    break;
                }
            }
            #endregion

            // The Status column of the grid holds the codes A, S and P. This table lets the combo
            // show "Approved", "Suspend" and "Pending" instead.
            dtStatus.Columns.Add("StatusID");
            dtStatus.Columns.Add("StatusName");
            DataRow dr = dtStatus.NewRow();
            dr["StatusID"] = "A";
            dr["StatusName"] = "Approved";
            dtStatus.Rows.Add(dr);
            dr = dtStatus.NewRow();
            dr["StatusID"] = "S";
            dr["StatusName"] = "Suspend";
            dtStatus.Rows.Add(dr);
            dr = dtStatus.NewRow();
            dr["StatusID"] = "P";
            dr["StatusName"] = "Pending";
            dtStatus.Rows.Add(dr);
            colSTATUS.DataSource = dtStatus;
            colSTATUS.DisplayMember = "StatusName";
            colSTATUS.ValueMember = "StatusID";
            // The file name decides which user file ReadUserFile and GenerateAppUser work on
            // throughout the form.
            tblFileName = "ConsumerUser.mir";
            if(AppName!="C")
                tblFileName = "SalesUser.mir";

            // Starts empty. It is filled by price list edits in the grid, or by FillGrid from a
            // stored PLSID value.
            PricelistID = new Dictionary<string, int>();
            // For language id "01" the account column uses its own font for the names.
            if (GlobalClass.CompanyLangId == "01")
            {
                System.Drawing.Font lanhindi = new System.Drawing.Font("MIRACLE", 10, FontStyle.Regular);
                colM01.DefaultCellStyle.Font = lanhindi;
            }
        }
        #endregion
       
        #region Method

        #region On Key Methods

        /// <summary>
        /// Method for changing focus to next control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrmUserRights_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is on, so this handler sees keys before the focused control does.
            if (e.KeyCode == Keys.Tab)
            {
                if (!dgvUsers.Focused)
                {
                    GetNextControl((Control)sender, true).Focus();
                }
                else
                {
                    // Inside the grid, Tab only moves on when the selected cell's indexes equal
                    // the row and column counts.
                    if (dgvUsers.SelectedCells[0].RowIndex == dgvUsers.RowCount && dgvUsers.SelectedCells[0].ColumnIndex == dgvUsers.ColumnCount)
                        GetNextControl(this, true).Focus();
                }
            }
            // Escape runs the cancel handler, which closes the form.
            if (e.KeyCode == Keys.Escape)
            {
                btnCancel.Focus();
                btnCancel_Click(btnCancel, new EventArgs());
            }
            // Each shortcut moves focus to its button and then calls the button's handler, just as
            // a click would. The checks are separate ifs, so they do not exclude each other.
            if (e.Control && e.KeyCode == Keys.F)
            {
                btnFullRequest.Focus();
                btnFullRequest_Click(btnFullRequest, new EventArgs());
            }
            if (e.Control && e.KeyCode == Keys.Y)
            {
                btnDeleteUsers.Focus();
                btnDeleteUsers_Click(btnFullRequest, new EventArgs());
            }
            if (e.Control && e.Shift && e.KeyCode == Keys.A)
            {
                btnCopyAccount.Focus();
                btnCopyAccount_Click(btnCopyAccount, new EventArgs());
            }
            if (e.Control && e.Shift && e.KeyCode == Keys.P)
            {
                btnCopyProduct.Focus();
                btnCopyProduct_Click(btnCopyProduct, new EventArgs());
            }
        }
        #endregion

        /// <summary>
        /// Methos for creating full request for approved users only
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFullRequest_Click(object sender, EventArgs e)
        {
            // Collects the users that are approved and ticked. AcctIds, IsProductSelection and
            // IsAcctSelection get one entry per collected user, in the same order as the node ids
            // in NodeIds, so index k below matches the k-th split item.
            string NodeIds = "";
            List<string> AcctIds = new List<string>();
            List<string> IsProductSelection = new List<string>();
            List<string> IsAcctSelection = new List<string>();
            for (int i = 0; i < dgvUsers.Rows.Count; i++)
            {
                // The status cell holds the code, so "A" means approved.
                if (dgvUsers.Rows[i].Cells["colSTATUS"].Value.ToString() == "A")
                {
                    // colFullRequest stores the strings "1" and "0" as its TrueValue and
                    // FalseValue; the FullRequest column in the table defaults to 0.
                    if (dgvUsers.Rows[i].Cells["colFullRequest"].Value.ToString() == "1")
                    {
                        // Example: ticked approved users N1 and N2 give "N1,N2,". The trailing
                        // comma is cut off below, and the split gives N1 and N2 with k = 0 and 1.
                        NodeIds = NodeIds + dgvUsers.Rows[i].Cells["colField09"].Value.ToString() + ",";
                        if (AppName == "C")
                        {
                            // For the consumer app, each user's account code from the account
                            // column is sent with its account request.
                            AcctIds.Add(dgvUsers.Rows[i].Cells["colM01"].Value.ToString());
                        }

                        // A user counts as having a product selection only when FillColor painted
                        // the cell green, which it does when the product file holds a table for
                        // that user, and when product selection is switched on.
                        IsProductSelection.Add(dgvUsers.Rows[i].Cells["ColProduct"].Style.BackColor == Color.Green && this.IsProductSelection ? "1" : "0");
                        IsAcctSelection.Add(dgvUsers.Rows[i].Cells["ColAccount"].Style.BackColor == Color.Green && ISAccountSelection ? "1" : "0");

                    }
                }
                else
                {
                    // Rows that are not approved are unticked, so a later run never picks them up.
                    dgvUsers.Rows[i].Cells["colFullRequest"].Value = 0;
                }
            }
            // A trailing comma means at least one approved user was ticked.
            if (NodeIds.EndsWith(","))
            {
                if (NodeIds.EndsWith(","))
                {
                    NodeIds = NodeIds.Substring(0, NodeIds.Length - 1);
                }
                if (AppName == "C")
                {
                    // In the consumer app the full packet is built first. Then each user gets an
                    // account request in "E" mode carrying its account code, plus optional product
                    // and price list requests.
                    GlobalClass.AddFullPacketForConsumer(ref dbh, CurrentYear, OrderRequired, GE000132, NodeIds, IsForceFullRequest ? "Force" : "", AppName);
                    int k = 0;
                    foreach (var item in NodeIds.Split(','))
                    {
                        dbh.InsertANDR02Request("RKACCM01", "E", "S", CurrentYear, item, AcctIds[k], AppName, "ACCT");

                        if (IsProductSelection[k] == "1")
                        {
                            dbh.InsertANDR02Request("RKACCM21", "A", "S", CurrentYear, item, "", AppName, "PROD");
                        }
                        // A price list request is made only when both price list flags are on and
                        // the user has an entry in PricelistID. The id sent is the colPLSID item
                        // at that index.
                        if (ANDRPLST && GE000132 && PricelistID.ContainsKey(item.Trim()))
                        {
                            dbh.InsertANDR02Request("RKACCM24", "A", "S", CurrentYear, item, colPLSID.Items[PricelistID[item.Trim()]].ToString(), "", AppName);
                        }
                        k++;
                    }
                }
                else
                { if (NodeIds.Trim().Length > 0)
                        GlobalClass.AddFullPacketForConsumer(ref dbh, CurrentYear, OrderRequired, GE000132, NodeIds, IsForceFullRequest ? "Force" : "", AppName);
                    int k = 0;
                    foreach (var item in NodeIds.Split(','))
                    {
                        // The sales app sends an account request only for users whose account cell
                        // was green.
                        if (IsAcctSelection[k] == "1")
                        {
                            dbh.InsertANDR02Request("RKACCM01", "A", "S", CurrentYear, item, "", AppName, "ACCT");
                        }
                        if (IsProductSelection[k] == "1")
                        {
                            dbh.InsertANDR02Request("RKACCM21", "A", "S", CurrentYear, item, "", AppName, "PROD");
                        }
                        if (ANDRPLST && GE000132 && PricelistID.ContainsKey(item))
                        {
                            dbh.InsertANDR02Request("RKACCM24", "A", "S", CurrentYear, item, colPLSID.Items[PricelistID[item]].ToString(), "", AppName);
                        }
                        if (IsSolnoRio)
                        {
                            // The report rights come from dtOrg, which keeps every row per user,
                            // including RID and isRights.
                            DataRow[] rowsMonthlyreport = dtOrg.Select("RID=13 and isRights=1 and field09 = '" + item + "'");
                            DataRow[] rowsCompReport = dtOrg.Select("RID=14 and isRights=1 and field09 = '" + item + "'");
                            // Example: a user with only an RID 13 right gets two requests tagged
                            // "RPT". A user with an RID 14 right gets them tagged "MRPT".
                            bool IsMonAct = rowsCompReport.Count() > 0;
                            if (rowsMonthlyreport.Count() > 0 || rowsCompReport.Count() > 0)
                            {
                                dbh.InsertANDR02Request("RKACCT41", "A", "S", CurrentYear, item, "", AppName, IsMonAct ? "MRPT" : "RPT");
                                dbh.InsertANDR02Request("RKACCT02", "A", "S", CurrentYear, item, "", AppName, IsMonAct ? "MRPT" : "RPT");
                            }
                        }
                        k++;
                    }
                }
                // The caller can read this flag after Close to see that requests were queued.
                this.IsInsertRecordOnAndr02 = true;
                MessageBox.Show("Full request inserted.", "Mobile Sync", MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.Close();
            }
            else
            {
                dgvUsers.Focus();
                MessageBox.Show("Please select at least one Approved user.", "Mobile Sync", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Methos for Deleting users
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDeleteUsers_Click(object sender, EventArgs e)
        {
            // Builds one delete request (Status "D") for each ticked row, whatever that row's
            // status. Nothing is sent until the user confirms.
            string DeleteUserName = "";
            Model.SetRights U_righ = null;
            List<Model.SetRights> lstdwUser = new List<Model.SetRights>();
            for (int i = 0; i < dgvUsers.Rows.Count; i++)
            {
                if (dgvUsers.Rows[i].Cells["colFullRequest"].Value.ToString() == "1")
                {
                    U_righ = new Model.SetRights();
                    U_righ.NodeId = NodeId;
                    U_righ.SyncId = SyncId;
                    U_righ.Status = "D";
                    U_righ.UserNodeId = dgvUsers.Rows[i].Cells["colField09"].Value.ToString();
                    U_righ.UserRights = "";
                    U_righ.AccountCode = "";
                    // Used only to tell whether any row was ticked.
                    DeleteUserName = DeleteUserName + U_righ.UserNodeId + ",";
                    lstdwUser.Add(U_righ);
                }
            }
            if (DeleteUserName != "")
            {
                // The default button is No, so pressing Enter cancels the delete.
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
            // frmWait runs the lambda while it is shown. Each SetAppRights call uses ch, which
            // Load has created.
            using (frmWait f = new frmWait("Please Wait...", "", () =>
             {
                 foreach (var item in lstdwUser)
                 {
                     ch.SetAppRights(item);
                 }
             }))
            {
                f.ShowDialog();
            }
            // Reloads from the API so that deleted users disappear and the user file and selection
            // files are pruned.
            FillGrid();
        }

        /// <summary>
        /// Methos for removing unwanted Account and product file
        /// </summary>
        private void RemoveStoredTable()
        {
            // Removes per-user selection tables for users that are no longer in the approved user
            // file. It rewrites the product file, and for the sales app the account file too.
            // FillGrid calls it right after reading dttmpur.
            List<string> tbllist = new List<string>();
            DataSet Dsource = new DataSet();
            DataSet Psource = null;

            // The product file is always read. The account file is read only when AppName is not
            // "C", which matches the account column being shown only for the sales app.
            Dsource = GlobalClass.DecryptSourceFile(dbh.dbPath, SpecificProductFileName);
            if (AppName != "C")
            {
                Psource = GlobalClass.DecryptSourceFile(dbh.dbPath, SpecificAccountFileName);
            }
            foreach (DataTable dt in Dsource.Tables)
            {
                // With a one-letter app name the prefix is three characters. Example: AppName "S"
                // and table "SP_N1" give a prefix "SP_" and a node id "N1".
                if (dt.TableName.Substring(0, 3) == AppName + "P_")
                {
                    string n = dt.TableName.Replace(AppName + "P_", "");
                    // With no user file, every table with the prefix is removed.
                    if (dttmpur == null)
                    {
                        tbllist.Add(dt.TableName);
                    }
                    else
                    {
                        // dttmpur holds only approved users, because FillGrid writes the user file
                        // from the Status='A' rows. So tables of pending, suspended or vanished
                        // users are removed.
                        DataRow[] dr = dttmpur.Select("FIELD09 = '" + n + "'");
                        if (dr.Length == 0)
                        {
                            tbllist.Add(dt.TableName);
                        }
                    }
                }
            }
            if (Psource != null)
            {
                foreach (DataTable dt in Psource.Tables)
                {
                    if (dt.TableName.Substring(0, 3) == AppName + "P_")
                    {
                        string n = dt.TableName.Replace(AppName + "P_", "");
                        if (dttmpur == null)
                        {
                            tbllist.Add(dt.TableName);
                        }
                        else
                        {
                            DataRow[] dr = dttmpur.Select("FIELD09 = '" + n + "'");
                            if (dr.Length == 0)
                            {
                                // The same table name can turn up in both files, so it is listed
                                // only once.
                                if (!tbllist.Contains(dt.TableName))
                                    tbllist.Add(dt.TableName);
                            }
                        }
                    }
                }
            }
            // Each listed name is removed from whichever of the two datasets holds it.
            foreach (var item in tbllist)
            {
                if (Psource != null)
                {
                    if (Psource.Tables.Contains(item))
                        Psource.Tables.Remove(item);
                }
                if (Dsource.Tables.Contains(item))
                    Dsource.Tables.Remove(item);
                
            }
            // Both files are encrypted and written back even when no table was removed.
            GlobalClass.EncryptSourceFile(dbh.dbPath, SpecificProductFileName, Dsource);
            if (Psource != null)
            {
                GlobalClass.EncryptSourceFile(dbh.dbPath, SpecificAccountFileName, Psource);
            }
        }

        /// <summary>
        /// Datagridview control click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgvUsers_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            //Open rights form
            if (dgvUsers.CurrentCell.ColumnIndex == colConfig.Index)
            {
                // This handler is wired to CellClick. It dispatches on the column of CurrentCell,
                // which the click has already moved to the clicked cell.
                OpenRightsForm();
            }
            //Open Voucher No. form
            else if (dgvUsers.CurrentCell.ColumnIndex == ColVno.Index)
            {
                OpenVnoForm();
            }
            //Open Product selection form
            else if (dgvUsers.CurrentCell.ColumnIndex == ColProduct.Index)
            {
                OpenProductSelectionForm();
            }
            //Open Account selection form
            else if (dgvUsers.CurrentCell.ColumnIndex == ColAccount.Index)
            {
                OpenAccountSelectionForm();
            }
        }

        /// <summary>
        /// Runs on every cell value change, but only acts for the price list column when ANDRPLST
        /// is on. It records the chosen list in PricelistID and copies the matching id into the
        /// hidden PLSID cell.
        /// </summary>
        private void DgvUser_CellUpdated(object sender, DataGridViewCellEventArgs e)
        {
            if (ANDRPLST)
            {
                DataGridView dgv = (DataGridView)sender;
                if (e.ColumnIndex == colPLS.Index && e.RowIndex >= 0)
                {
                    // Example: items "Retail","Bulk" with choosing "Bulk" gives index 1.
                    // PricelistID[node] becomes 1 and the PLSID cell gets colPLSID.Items[1].
                    string selectPls = dgv.Rows[e.RowIndex].Cells[colPLS.Name].Value.ToString();
                    // An empty choice leaves the user's earlier mapping unchanged.
                    if (selectPls.Equals(""))
                        return;
                    int index_ = 0;

                    foreach (var item in colPLS.Items)
                    {
                        if (selectPls.Equals(item.ToString()))
                            break;
                        index_++;
                    }
                    // A name that is not found leaves the index equal to the item count, so the
                    // first list is used instead.
                    if (index_ >= colPLSID.Items.Count)
                        index_ = 0;

                    // The key is trimmed here, in updatePLS and in the consumer branch of the full
                    // request, so keys match even when node ids carry padding.
                    string nodeId = dgv.Rows[e.RowIndex].Cells["colField09"].Value.ToString().Trim();

                    if (PricelistID.ContainsKey(nodeId))
                        PricelistID[nodeId] = index_;
                    else PricelistID.Add(nodeId, index_);

                    dgv.Rows[e.RowIndex].Cells[colPLSID.Name].Value = colPLSID.Items[index_].ToString();
                }
            }
        }
        /// <summary>
        /// Method for opening rights form
        /// </summary>
        private void OpenRightsForm()
        {
            string UserRow = dgvUsers.CurrentRow.Cells["colField09"].Value.ToString();
            string UserRow2;
            // Example: sales app, no SolnoRio, OrderRequired set, Consumer_Order_Report off gives
            // "FIELD09='<node>' AND RID NOT IN (13,14,16,17)". Without OrderRequired, RIDs 6, 9
            // and 10 are also left out.
            if (AppName == "S")
            {
                if (IsSolnoRio)
                    UserRow2 = "FIELD09='" + UserRow + "' " + (OrderRequired ? "" : " AND RID NOT IN (6,9,10,13,14,16,17)");
                else
                    UserRow2 = "FIELD09='" + UserRow + "' " + (OrderRequired ? (Consumer_Order_Report ? " AND RID NOT IN (14,16,17)" : " AND RID NOT IN (13,14,16,17)") : " AND RID NOT IN (6,9,10,13,14,16,17)");
            }
            else
            {
                // For the consumer app with SollaRo and DualStockReq on, RIDs 16 and 17 stay in.
                if(MS.CompanySetup.SollaRo && MS.CompanySetup.DualStockReq)
                    UserRow2 = "FIELD09='" + UserRow + "' " + (OrderRequired ? (Consumer_Order_Report ? " AND RID NOT IN (14)" : " AND RID NOT IN (13,14)") : " AND RID NOT IN (6,9,10,13,14)");
                else
                    UserRow2 = "FIELD09='" + UserRow + "' " + (OrderRequired ? (Consumer_Order_Report ? " AND RID NOT IN (14,16,17)" : " AND RID NOT IN (13,14,16,17)") : " AND RID NOT IN (6,9,10,13,14,16,17)");
            }
            // dtOrg has one row per right, so the result holds all of this user's rights rows
            // except the RIDs left out above.
            DataRow[] userRow = dtOrg.Select(UserRow2);
            if (userRow.Length != 0)
            {
                // Suspended users only get a message; the rights form is not opened.
                if (userRow[0]["STATUS"].ToString() == "S")
                {
                    MessageBox.Show("Suspended user only deleted not modify.", "Miracle Inform", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }
            // The ticked rows are captured before FillGrid replaces the grid's table, whose
            // FullRequest column starts at 0. CommonProcess uses them to restore the ticks.
            UserRow2 = "FullRequest=1";
            DataRow[] fullReqRow = ((DataTable)dgvUsers.DataSource).Select(UserRow2);
            if (userRow.Length != 0)
            {
                // The filtered rows are passed by reference to the rights form, along with the
                // account list.
                var f = new frmRights(Companypath, NodeId, SyncId, CurrentYear, OrderRequired, GE000132, ref userRow, dtM01, AppName);
                f.Text = f.Text + (AppName == "C" ? " [Consumer APP]" : " [SalesMan APP]");
                f.ShowDialog();
                // The grid is rebuilt after the dialog so that changed rights show up.
                FillGrid();
                this.Focus();
                f.Dispose();
            }
            // Runs even when no rows matched, so the ticks and the selected row are still
            // restored.
            CommonProcess(UserRow,  fullReqRow);
        }
        private void FrmUserRights_FormClosing(object sender, FormClosingEventArgs e)
        {
            // On closing, each user's chosen price list id is written into the PLSID column of the
            // user file, adding the column if it is missing. Nothing is written unless both price
            // list flags are on.
            if (ANDRPLST)
            {
                DataTable tbl = GlobalClass.ReadUserFile(ch.CmpPath, tblFileName);
                if (tbl != null && GE000132)
                {
                    if (!tbl.Columns.Contains("PLSID"))
                        tbl.Columns.Add("PLSID");
                    foreach (var item in tbl.AsEnumerable())
                    {
                        NodeId = item["FIeld09"].ToString().Trim();
                        if (PricelistID.ContainsKey(NodeId))
                        {
                            // The stored value is the colPLSID item at the user's index, so it is
                            // an id and not a display name.
                            item["PLSID"] = colPLSID.Items[PricelistID[NodeId]];
                        }
                    }
                    tbl.AcceptChanges();
                    // The user file is written back through the path kept by ch, which Load set to
                    // Companypath.
                    GlobalClass.GenerateAppUser(ch.CmpPath, tbl, tblFileName);
                }
            }
        }
        /// <summary>
        /// Method for user additional setting common
        /// </summary>
        /// <param name="NodeRow"></param>
        /// <param name="drFullReq"></param>
        private void CommonProcess(string NodeRow, DataRow[] drFullReq)
        {
            // Unticking select-all fires its handler only if it was ticked. That handler sets
            // every row to 0, and the loop below then ticks again the approved rows from
            // drFullReq.
            chkSelectAllFull.Checked = false;
            int idx = 0;
            foreach (DataGridViewRow Row in dgvUsers.Rows)
            {
                if (Row.Cells["colSTATUS"].Value.ToString() == "A")
                {
                    // Example: N1 and N2 were ticked before the rebuild. Both are approved, so
                    // both get 1 again, while a row that is no longer approved stays 0.
                    if (drFullReq.Where(s => s["FIELD09"].ToString() == Row.Cells["colField09"].Value.ToString()).Count() > 0)
                        Row.Cells["colFullRequest"].Value = 1;
                }
                if (NodeRow == Row.Cells["colField09"].Value.ToString())
                {
                    // If the node is no longer in the grid, idx stays 0 and the first row is
                    // selected.
                    idx = Row.Index;
                }
            }
            dgvUsers.Rows[idx].Selected = true;
            dgvUsers.Refresh();
            // The rebuilt rows get their price list choices back from PricelistID.
            updatePLS();
        }
        private void dgvUsers_SelectionChanged(object sender, EventArgs e)
        {
            if(dgvUsers.CurrentRow != null)
            {
                // The selection colour is set to the cell colour, so the red and green status
                // colours stay visible on the selected row.
                dgvUsers.CurrentRow.Cells["ColVno"].Style.SelectionBackColor = dgvUsers.CurrentRow.Cells["ColVno"].Style.BackColor;
                dgvUsers.CurrentRow.Cells["ColAccount"].Style.SelectionBackColor = dgvUsers.CurrentRow.Cells["ColAccount"].Style.BackColor;
                dgvUsers.CurrentRow.Cells["ColProduct"].Style.SelectionBackColor = dgvUsers.CurrentRow.Cells["ColProduct"].Style.BackColor;
            }
        }
        /// <summary>
        /// Handling DataError, even with an empty body, stops the grid from showing its default
        /// error dialog, for example for a combo value that is not in its list.
        /// </summary>
        private void dgvUsers_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
        }
        /// <summary>
        /// Method for creating user status wise search filter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtSearch_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Quotes are doubled for the RowFilter literal. Example: O'Neil becomes 'O''Neil'
                // inside the LIKE pattern.
                string searchText = this.txtSearch.Text.Replace("'", "''");
                // Matches the text anywhere in the user name (FIELD04) or the mobile number
                // (FIELD03).
                string strrowfilter = "FIELD04 LIKE '%" + searchText + "%' OR " +
                  "FIELD03 LIKE '%" + searchText + "%'";
                ((DataTable)dgvUsers.DataSource).DefaultView.RowFilter = strrowfilter;
                // Colours are applied again over the rows the new filter shows.
                FillColor();

                // The status counts and check boxes are shown only while the search box is blank.
                lblStatus.Visible = string.IsNullOrWhiteSpace(txtSearch.Text);
                chkApprove.Visible = lblStatus.Visible;
                chkPending.Visible = lblStatus.Visible;
                chkSuspend.Visible = lblStatus.Visible;

                // Each change of these boxes fires chkApprove_CheckedChanged, which sets its own
                // RowFilter.
                chkApprove.Checked = false;
                chkPending.Checked = false;
                chkSuspend.Checked = false;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Method for status wise search filter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkApprove_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Joins the checked statuses with OR. Example: Approved and Suspend give
                // "Status='A' OR Status='S'". With none checked the filter is empty and all rows
                // show. This replaces any search filter.
                string rowfilter = "";
                if (chkApprove.Checked)
                {
                    rowfilter = "Status='A'";
                }
                if (chkPending.Checked)
                {
                    rowfilter = rowfilter + (rowfilter == "" ? "" : " OR ") + "Status='P'";
                }
                if (chkSuspend.Checked)
                {
                    rowfilter = rowfilter + (rowfilter == "" ? "" : " OR ") + "Status='S'";
                }
                ((DataTable)dgvUsers.DataSource).DefaultView.RowFilter = rowfilter;
                FillColor();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Method for Vouchar number assign
        /// </summary>
        private void OpenVnoForm()
        {
            // Reads the user file, which holds only approved users. If the current user is not in
            // it, no form opens, but the ticks and selection are still restored.
            DataTable dtUser = GlobalClass.ReadUserFile(Companypath, tblFileName);
            if (dtUser != null)
            {
                string UserRow = dgvUsers.CurrentRow.Cells["colField09"].Value.ToString();
                string UserRow2 = "FIELD09='" + UserRow + "' ";
                DataRow[] userRow = dtUser.Select(UserRow2);
                if (userRow.Length != 0)
                {
                    // Voucher series are only assigned to approved users.
                    if (userRow[0]["STATUS"].ToString() != "A")
                    {
                        MessageBox.Show("Voucher Series Assign only Approve User(s).", "Miracle Inform", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                }
                UserRow2 = "FullRequest=1";
                DataRow[] fullReqRow = ((DataTable)dgvUsers.DataSource).Select(UserRow2);
                if (userRow.Length != 0)
                {
                    // Loads the RKACCT92 table from the current year's folder for the voucher
                    // form.
                    string mQry = "SELECT * FROM YR" + CurrentYear + "\\RKACCT92 ";
                    DataTable dtAcc01 = new DataTable();
                    dbh.conManager.GetData(mQry, ref dtAcc01);

                    // Only the user's first row is passed, by reference, together with the user
                    // file name.
                    var f = new frmVno(Companypath, tblFileName, ref userRow[0], dtAcc01, AppName);
                    f.Text = f.Text + (AppName == "C" ? " [Consumer APP]" : " [SalesMan APP]");
                    f.ShowDialog();
                    dtAcc01.Dispose();
                    FillGrid();
                    this.Focus();
                }
                CommonProcess(UserRow, fullReqRow);
            }
        }

        /// <summary>
        /// Method for cheks Sync Urls
        /// </summary>
        private void CheckSyncID()
        {
            // A URL is looked up only when none is set yet. On failure a message is shown and Load
            // still goes on.
            if (GlobalClass.IsBlankEmptyNull(GlobalClass.SYNC_URL))
            {
                var restURL = new APIHandler.URLHandler();
                if(!restURL.GetSyncURL("U0009"))
                {
                    MessageBox.Show("Web URL not found!", "Miracle Web Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
        }

        /// <summary>
        /// Method for all approved user select
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkSelectAllFull_CheckedChanged(object sender, EventArgs e)
        {
            // Approved rows follow the select-all box; every other row is always unticked.
            for (int i = 0; i < dgvUsers.Rows.Count; i++)
            {
                if (dgvUsers.Rows[i].Cells["colSTATUS"].Value.ToString() == "A")
                {
                    dgvUsers.Rows[i].Cells["colFullRequest"].Value = chkSelectAllFull.Checked ? 1 : 0;
                }
                else
                {
                    dgvUsers.Rows[i].Cells["colFullRequest"].Value = 0;
                }
            }
        }

        /// <summary>
        /// Approved users as read back from the user file; null when ReadUserFile gives null.
        /// FillColor and RemoveStoredTable read it.
        /// </summary>
        DataTable dttmpur;
        /// <summary>
        /// First the API result, then replaced by the one-row-per-user table that the grid is bound
        /// to.
        /// </summary>
        DataTable dtNodes;
        /// <summary>
        /// Method for fill grid and validate company setup
        /// </summary>
        private void FillGrid()
        {
            try
            {
                // Rebuilds everything from the API. It writes the approved-user file, builds the
                // grid table with the extra columns, sets the counts, reads the user file back,
                // prunes the selection files and recolours. Any exception is only logged.
                var inputModel = new Model.VerifyCompany();
                inputModel.NodeId = NodeId;
                inputModel.SyncId = SyncId;
                using (frmWait f = new frmWait("Please Wait...", "", () =>
                {
                    // The API call runs inside the wait dialog. ch must have been created by Load.
                    dtNodes = ch.GetRegisterNode(inputModel, AppName, CurrentYear);
                }))
                {
                    f.ShowDialog();
                }

                // A result with an Error column means failure. The first row's message is shown,
                // the user file is deleted and the form closes.
                if (dtNodes.Columns.Contains("Error"))
                {
                    MessageBox.Show(dtNodes.Rows[0]["Error"].ToString(), "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    File.Delete(Path.Combine(Companypath, tblFileName));
                    this.Close();
                }
                else
                {
                    DataTable dt1 = dtNodes.Copy();
                    dt1.DefaultView.RowFilter = "Status='A'";
                    // Only approved, distinct users are written. The table is named after the file
                    // without ".mir", for example "SalesUser".
                    dt1 = dt1.DefaultView.ToTable(tblFileName.Replace(".mir", ""), true, "Field03", "Field04", "Field05", "Field06", "Field09", "Status");
                    GlobalClass.GenerateAppUser(Companypath, dt1, tblFileName);

                    // dtOrg keeps every rights row, including RID and isRights, for the rights
                    // filters and the SolnoRio report check.
                    dtOrg = dtNodes.Copy();
                    // dtNodes can hold several rows per user (dtOrg is filtered per user by RID).
                    // The distinct projection keeps one grid row for each user and status.
                    dtNodes = dtNodes.DefaultView.ToTable(true, "FIELD03", "FIELD04", "FIELD05", "FIELD09", "STATUS","Field06", "PendingDwn");
                    //Validation
                    foreach (DataRow dr in dtNodes.Rows)
                    {
                        // An account code that is not in the account list bound in Load is
                        // blanked, so the combo cell does not get a value outside its list. This
                        // is why Load binds colM01 before calling FillGrid.
                        if (((DataTable)colM01.DataSource).Select("Field01='" + dr["Field06"].ToString() + "'").Length == 0)
                        {
                            dr["Field06"] = "";
                        }
                    }

                    // An int column with default 0, read back through ToString as "0" or "1" by
                    // the full request, delete and copy handlers.
                    DataColumn clmfrDataReq = new DataColumn("FullRequest", typeof(int));
                    clmfrDataReq.DefaultValue = 0;
                    dtNodes.Columns.Add(clmfrDataReq);

                    // The default text is what each config button cell shows.
                    DataColumn clmConfig = new DataColumn("Config", typeof(string));
                    clmConfig.DefaultValue = "Config.";
                    dtNodes.Columns.Add(clmConfig);

                    // Only added when voucher series assignment is on; frmUserRights_Load hides
                    // the column otherwise.
                    if (IsAssignVoucherSeries)
                    {
                        DataColumn clmfrDataReqvno = new DataColumn("Vno", typeof(string));
                        clmfrDataReqvno.DefaultValue = "Vou. No.";
                        dtNodes.Columns.Add(clmfrDataReqvno);
                    }

                    if (AppName != "C")
                    {
                        if (ISAccountSelection)
                        {
                            // The image is stored as bytes in every row so the bound image column
                            // shows it.
                            DataColumn clmAcctSelect = new DataColumn("ACCTSelect", typeof(byte[]));
                            clmAcctSelect.DefaultValue = GlobalClass.ConvertImageToByte(Properties.Resources.Account);
                            dtNodes.Columns.Add(clmAcctSelect);
                        }
                    }
                    if (this.IsProductSelection)
                    {
                        DataColumn clmProdSelect = new DataColumn("ProdSelect", typeof(byte[]));
                        clmProdSelect.DefaultValue = GlobalClass.ConvertImageToByte(Properties.Resources.Product);
                        dtNodes.Columns.Add(clmProdSelect);
                    }
                    if (ANDRPLST)
                    {
                        if (GE000132)
                        {
                            DataColumn cl_PriceList = new DataColumn("PriceList", typeof(string));
                            DataColumn cl_PriceListID = new DataColumn("PricelistID", typeof(string));
                            DataTable dtPriceList = new DataTable();
                            // Only price lists with FIELD06 'A' are loaded. Names (Field02) and
                            // ids (Field01) are added to the two combo item lists in the same
                            // order.
                            string pls = "Select Field01,Field02 from YR" + CurrentYear + "\\RKACCM24 Where FIELD06 = 'A' ";
                            dbh.conManager.GetData(pls, ref dtPriceList);
                            colPLS.Items.Clear();
                            colPLSID.Items.Clear();
                            if (dtPriceList.Rows.Count > 0)
                            {
                                colPLS.Visible = true;
                                foreach (var item in dtPriceList.AsEnumerable())
                                {
                                    colPLS.Items.Add(item["Field02"].ToString());
                                    colPLSID.Items.Add(item["Field01"].ToString());
                                }

                                dtNodes.Columns.Add(cl_PriceList);
                                dtNodes.Columns.Add(cl_PriceListID);

                                #region specific select logic for individual pricelist selection on other user
                                // Choices already made in this session take precedence over values
                                // from the user file.
                                if (PricelistID.Count > 0)
                                {
                                    string user = "";
                                    foreach (var nod in dtNodes.AsEnumerable())
                                    {
                                        user = nod["Field09"].ToString();
                                        if (PricelistID.ContainsKey(user))
                                        {
                                            // The index picks the name and the id from the
                                            // parallel item lists.
                                            nod["PriceList"] = colPLS.Items[PricelistID[user]].ToString();
                                            nod["PricelistID"] = colPLSID.Items[PricelistID[user]].ToString();

                                        }
                                    }
                                }
                                else if (dt1.Columns.Contains("PLSID"))
                                {
                                    string val = "";
                                    string nid = "";

                                    foreach (DataRow dr in dtNodes.AsEnumerable())
                                    {
                                        nid = dr["Field09"].ToString();
                                        // A stored PLSID is looked up in the approved-user table
                                        // and turned back into an index, with the first list used
                                        // when the id is not found.
                                        DataRow[] drs = dt1.Select("Field09 = '" + nid + "'");
                                        if (drs.Count() > 0)
                                        {
                                            val = drs[0]["PLSID"].ToString();
                                            if (!val.Equals(""))
                                            {
                                                int index_ = 0;
                                                foreach (var item in colPLSID.Items)
                                                {
                                                    if (item.ToString().Equals(val))
                                                        break;
                                                    index_++;
                                                }
                                                if (index_ >= colPLSID.Items.Count)
                                                    index_ = 0;
                                                dr["PriceList"] = colPLS.Items[index_].ToString();
                                                dr["PricelistID"] = colPLSID.Items[index_].ToString();
                                                if (PricelistID.ContainsKey(nid))
                                                    PricelistID[nid] = index_;
                                                else PricelistID.Add(nid, index_);
                                            }
                                        }
                                    }
                                }
                                #endregion
                            }
                            else
                            {
                                // With no active price list, the price list columns are removed
                                // and hidden.
                                if (dtNodes.Columns.Contains("PriceList"))
                                    dtNodes.Columns.Remove("PriceList");
                                if (dtNodes.Columns.Contains("PricelistID"))
                                    dtNodes.Columns.Remove("PricelistID");
                                colPLS.Visible = false;
                                colPLSID.Visible = false;
                            }
                        }
                        else
                        {
                            if (dtNodes.Columns.Contains("PriceList"))
                                dtNodes.Columns.Remove("PriceList");
                            if (dtNodes.Columns.Contains("PricelistID"))
                                dtNodes.Columns.Remove("PricelistID");
                            colPLS.Visible = false;
                            colPLSID.Visible = false;
                        }
                    }
                    else
                    {
                        colPLS.Visible = false;
                        colPLSID.Visible = false;
                    }
                    // Load turns off AutoGenerateColumns, so only the designer columns show,
                    // matched by DataPropertyName.
                    dgvUsers.DataSource = dtNodes;

                    lblStatus.Text = "Total: " + dtNodes.Rows.Count.ToString();
                    // COUNT(Status) with a status filter counts the users per code. Example: three
                    // approved users give "Approved: 3".
                    chkApprove.Text = "Approved: " + dtNodes.Compute("COUNT(Status)", "Status='A'").ToString();
                    chkPending.Text = "Pending: " + dtNodes.Compute("COUNT(Status)", "Status='P'").ToString();
                    chkSuspend.Text = "Suspend: " + dtNodes.Compute("COUNT(Status)", "Status='S'").ToString();
                    // Applies the current search text again, which also resets the status boxes
                    // and recolours.
                    txtSearch_TextChanged(txtSearch, new EventArgs());

                    dttmpur = new DataTable();
                    // The file is read after GenerateAppUser above, so it matches this fetch.
                    dttmpur = GlobalClass.ReadUserFile(Companypath, tblFileName);

                    // Pruning comes before FillColor, so the colours reflect the pruned files. The
                    // FillColor inside the search handler ran before dttmpur was refreshed, which
                    // is why it runs again here.
                    RemoveStoredTable();

                    FillColor();
                }
                if (AppName == "S")
                {
                    // The account column is hidden in the sales app.
                    colM01.Visible = false;
                }
                if (dgvUsers.Rows.Count > 0)
                {
                    dgvUsers_SelectionChanged(dgvUsers, new EventArgs());
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, Companypath);
            }
        }

        /// <summary>
        /// Method for grid design
        /// </summary>
        private void FormatGrid()
        {
            #region Format Grid
            // Sets a bold, wrapping header style and makes the data columns read-only, leaving the
            // check box, price list and button columns open.
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = SystemColors.Control;
            dataGridViewCellStyle1.Font = new Font("Verdana", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
            this.dgvUsers.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;

            ColPendingPackets.ReadOnly = true;
            colM01.ReadOnly = true;
            colSTATUS.ReadOnly = true;
            colFIELD03.ReadOnly = true;
            colField04.ReadOnly = true;
            colField05.ReadOnly = true;
            #endregion
        }

        /// <summary>
        /// Method for changing row cell color as per business logic
        /// </summary>
        private void FillColor()
        {
            // Decrypts the product and account files only when their columns are visible; a hidden
            // column keeps a null dataset here.
            DataSet pSource = null, Psource = null;
            if (ColProduct.Visible)
            {
                pSource = GlobalClass.DecryptSourceFile(dbh.dbPath, SpecificProductFileName);
            }
            if (ColAccount.Visible)
            {
                Psource = GlobalClass.DecryptSourceFile(dbh.dbPath, SpecificAccountFileName);
            }

            if (dttmpur != null)
            {
                for (int i = 0; i < dgvUsers.Rows.Count; i++)
                {
                    // Looks up the row's user in the approved-user file to check for a voucher
                    // series.
                    string UserRow2 = "FIELD09='" + dgvUsers.Rows[i].Cells["colField09"].Value.ToString() + "' ";
                    DataRow[] userRow = dttmpur.Select(UserRow2);
                    if (dgvUsers.Rows[i].Cells["colSTATUS"].Value.ToString() == "A")
                    {
                        // Red only when the user is in the file with an empty OS_Vno. A user
                        // missing from the file is shown green.
                        if (userRow.Length != 0 && userRow[0]["OS_Vno"].ToString() == "")
                        {
                            dgvUsers.Rows[i].Cells["ColVno"].Style.BackColor = Color.Red;
                        }
                        else
                        {
                            dgvUsers.Rows[i].Cells["ColVno"].Style.BackColor = Color.Green;
                        }
                        dgvUsers.Rows[i].Cells["ColVno"].Style.ForeColor = Color.White;

                        if (ColProduct.Visible)
                        {
                            // Green when the product file holds a table for this user. Example:
                            // AppName "S" and node "N1" look for "SP_N1".
                            if (pSource != null && pSource.Tables.Contains(AppName + "P_" + dgvUsers.Rows[i].Cells["colField09"].Value.ToString()))
                            {
                                dgvUsers.Rows[i].Cells["ColProduct"].Style.BackColor = Color.Green;
                            }
                            else
                            {
                                dgvUsers.Rows[i].Cells["ColProduct"].Style.BackColor = Color.Red;
                            }
                            dgvUsers.Rows[i].Cells["ColProduct"].Style.ForeColor = Color.White;
                        }
                        if (ColAccount.Visible)
                        {
                            if (Psource != null && Psource.Tables.Contains(AppName + "P_" + dgvUsers.Rows[i].Cells["colField09"].Value.ToString()))
                            {
                                dgvUsers.Rows[i].Cells["ColAccount"].Style.BackColor = Color.Green;
                            }
                            else
                            {
                                dgvUsers.Rows[i].Cells["ColAccount"].Style.BackColor = Color.Red;
                            }
                            dgvUsers.Rows[i].Cells["ColAccount"].Style.ForeColor = Color.White;
                        }
                    }

                    // Pending users can only open config, suspended users nothing, and any other
                    // status can use every button.
                    switch (dgvUsers.Rows[i].Cells["colSTATUS"].Value.ToString())
                    {
                        case "P":
                            dgvUsers.Rows[i].Cells["colConfig"].ReadOnly = false;
                            dgvUsers.Rows[i].Cells["ColVno"].ReadOnly = true;
                            dgvUsers.Rows[i].Cells["ColProduct"].ReadOnly = true;
                            dgvUsers.Rows[i].Cells["ColAccount"].ReadOnly = true;
                            break;

                        case "S":
                            dgvUsers.Rows[i].Cells["colConfig"].ReadOnly = true;
                            dgvUsers.Rows[i].Cells["ColVno"].ReadOnly = true;
                            dgvUsers.Rows[i].Cells["ColProduct"].ReadOnly = true;
                            dgvUsers.Rows[i].Cells["ColAccount"].ReadOnly = true;
                            break;

                        default:
                            dgvUsers.Rows[i].Cells["colConfig"].ReadOnly = false;
                            dgvUsers.Rows[i].Cells["ColVno"].ReadOnly = false;
                            dgvUsers.Rows[i].Cells["ColProduct"].ReadOnly = false;
                            dgvUsers.Rows[i].Cells["ColAccount"].ReadOnly = false;
                            break;
                    }
                }
            }
            // Refreshes, keeps the colours visible on the selected row, and puts the price list
            // choices back.
            dgvUsers.Refresh();
            dgvUsers_SelectionChanged(dgvUsers, new EventArgs());
            updatePLS();
        }
        private void updatePLS()
        {
            // Writes each mapped user's price list name and id back into the grid. A rebuilt table
            // would otherwise lose choices that were not stored in the file.
            for (int i = 0; i < dgvUsers.Rows.Count; i++)
            {
                string nid = dgvUsers.Rows[i].Cells["colField09"].Value.ToString().Trim();
                if (PricelistID.ContainsKey(nid))
                {
                    dgvUsers.Rows[i].Cells["colPLS"].Value = colPLS.Items[PricelistID[nid]];
                    dgvUsers.Rows[i].Cells["colPLSID"].Value = colPLSID.Items[PricelistID[nid]];
                }
            }
        }
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        private void OpenProductSelectionForm()
        {
            // Same gate as the voucher form. The user must be in the approved-user file and have
            // status A before the product selection form opens.
            DataTable dtUser = GlobalClass.ReadUserFile(Companypath, tblFileName);
            if (dtUser != null)
            {
                string UserRow = dgvUsers.CurrentRow.Cells["colField09"].Value.ToString();
                string UserRow2 = "FIELD09='" + UserRow + "' ";
                DataRow[] userRow = dtUser.Select(UserRow2);
                if (userRow.Length != 0)
                {
                    if (userRow[0]["STATUS"].ToString() != "A")
                    {
                        MessageBox.Show("Product Selection Allow for only Approve User(s).", "Miracle Inform", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                }
                UserRow2 = "FullRequest=1";
                DataRow[] fullReqRow = ((DataTable)dgvUsers.DataSource).Select(UserRow2);
                if (userRow.Length != 0)
                {
                    // The form works on the product selection file. FillGrid afterwards turns this
                    // user's product cell green or red from that file.
                    var f = new frmProductSelection(ref dbh, CurrentYear, UserRow, SpecificProductFileName, AppName, isProductGroupRequired, IsProductCategoryRequired);
                    f.Text = f.Text + " [Company: " + GlobalClass.CompanyName + " | User Name: " + dgvUsers.CurrentRow.Cells["colField04"].Value.ToString() + "]";
                    f.ShowDialog();
                    f.ShowInTaskbar = false;
                    FillGrid();
                    this.Focus();
                }
                CommonProcess(UserRow, fullReqRow);
            }
        }

        private void OpenAccountSelectionForm()
        {
            // Same gate as product selection, but for the account file and frmAcctSelection.
            DataTable dtUser = GlobalClass.ReadUserFile(Companypath, tblFileName);
            if (dtUser != null)
            {
                string UserRow = dgvUsers.CurrentRow.Cells["colField09"].Value.ToString();
                string UserRow2 = "FIELD09='" + UserRow + "' ";
                DataRow[] userRow = dtUser.Select(UserRow2);
                if (userRow.Length != 0)
                {
                    if (userRow[0]["STATUS"].ToString() != "A")
                    {
                        MessageBox.Show("Account Selection Allow for only Approve User(s).", "Miracle Inform", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                }
                UserRow2 = "FullRequest=1";
                DataRow[] fullReqRow = ((DataTable)dgvUsers.DataSource).Select(UserRow2);
                if (userRow.Length != 0)
                {
                    var f = new frmAcctSelection(ref dbh, CurrentYear, UserRow, SpecificAccountFileName, AppName);
                    f.Text = f.Text + " [Company: " + GlobalClass.CompanyName + " | User Name: " + dgvUsers.CurrentRow.Cells["colField04"].Value.ToString()+"]";
                    f.WindowState = FormWindowState.Maximized;
                    f.ShowDialog();
                    f.ShowInTaskbar = false;
                    FillGrid();
                    this.Focus();
                }
                CommonProcess(UserRow, fullReqRow);
            }
        }
        private void OnKeyDown_DGVUser(object sender, KeyEventArgs e)
        {
            // Space on a product or account cell opens its selection form, like a click.
            if (e.KeyCode == Keys.Space && dgvUsers.CurrentCell.ColumnIndex == ColProduct.Index)
            {
                OpenProductSelectionForm();
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Space && dgvUsers.CurrentCell.ColumnIndex == ColAccount.Index)
            {
                OpenAccountSelectionForm();
                e.Handled = true;
            }
            // The key press is suppressed for every key in the grid, so typing never reaches a
            // cell.
            e.SuppressKeyPress = true;
            e.Handled = false;
        }
        private void btnCopyProduct_Click(object sender, EventArgs e)
        {
            // The copy works on the ticked rows rather than on the current row. frmCopy gets the
            // full user file, the ticked rows, the product file name and Tag "PRODUCT".
            DataTable dtUser = GlobalClass.ReadUserFile(Companypath, tblFileName);
            if (dtUser != null)
            {
                string UserRow = dgvUsers.CurrentRow.Cells["colField09"].Value.ToString();
                string UserRow2 = "FIELD09='" + UserRow + "' ";
                DataRow[] userRow = dtUser.Select(UserRow2);

                UserRow2 = "FullRequest=1";
                DataRow[] fullReqRow = ((DataTable)dgvUsers.DataSource).Select(UserRow2);
                // Nothing is ticked, so the user is asked to select approved users.
                if (fullReqRow.Length != 0)
                {
                    var c = new frmCopy(ref dbh, CurrentYear, dtUser, fullReqRow, SpecificProductFileName, AppName)
                    {
                        WindowState = FormWindowState.Maximized,
                        Tag = "PRODUCT"
                    };
                    c.Text = c.Text + " Product";
                    c.ShowDialog();
                    c.ShowInTaskbar = false;
                    FillGrid();
                    this.Focus();
                    // Restores the ticks captured before FillGrid, so the same users stay selected
                    // after the copy.
                    CommonProcess(UserRow, fullReqRow);
                }
                else
                {
                    MessageBox.Show("Please Selection Approve User(s).", "Miracle Inform", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        private void btnCopyAccount_Click(object sender, EventArgs e)
        {
            // Same as the product copy, but with the account file and Tag "ACCOUNT".
            DataTable dtUser = GlobalClass.ReadUserFile(Companypath, tblFileName);
            if (dtUser != null)
            {
                string UserRow = dgvUsers.CurrentRow.Cells["colField09"].Value.ToString();
                string UserRow2 = "FIELD09='" + UserRow + "' ";
                DataRow[] userRow = dtUser.Select(UserRow2);

                UserRow2 = "FullRequest=1";
                DataRow[] fullReqRow = ((DataTable)dgvUsers.DataSource).Select(UserRow2);
                if (fullReqRow.Length != 0)
                {
                    var c = new frmCopy(ref dbh, CurrentYear, dtUser, fullReqRow, SpecificAccountFileName, AppName)
                    {
                        WindowState = FormWindowState.Maximized,
                        Tag = "ACCOUNT"
                    };
                    c.Text = c.Text + " Account";
                    c.ShowDialog();
                    c.ShowInTaskbar = false;
                    FillGrid();
                    this.Focus();
                    CommonProcess(UserRow, fullReqRow);
                }
                else
                {
                    MessageBox.Show("Please Selection Approve User(s).", "Miracle Inform", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        private void btnLRGIMG_Click(object sender, EventArgs e)
        {
            // A single request with no node id and the "LRGIMG" tag; no user needs to be ticked.
            dbh.InsertANDR02Request("RKACCM21", "A", "S", CurrentYear, "", "", "", "LRGIMG");
            MessageBox.Show("Large Image request inserted.", "Mobile Sync", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void btnForceFullRequest_Click(object sender, EventArgs e)
        {
            // The flag is only true for this one call, so the full packet is marked "Force". It is
            // reset afterwards, even though the call may close the form.
            IsForceFullRequest = true;
            btnFullRequest_Click(btnFullRequest, e);
            IsForceFullRequest = false;
        }

        #endregion
      
        private void frmUserRights_Load(object sender, EventArgs e)
        {
            // Column and button visibility is set before FillGrid, because FillColor and the copy
            // buttons depend on which columns are visible.
            ColVno.Visible = IsAssignVoucherSeries;
            ColAccount.Visible = AppName != "C" && ISAccountSelection;
            ColProduct.Visible = this.IsProductSelection;

            btnLRGIMG.Visible = false;
            if (IsLRGIMG)
            {
                // The large-image button is shown only for the consumer app, and only when
                // IsLRGIMG is set.
                btnLRGIMG.Visible = AppName != "C" ? false : true;
            }
            Btn_Consumer_Group.Visible = AppName != "C" ? false : true;
            if (MS.CompanySetup.Con_Group_Filter)
            {
                Btn_Consumer_Group.Text = "Group Filter: ON";
            }
            else
            {
                Btn_Consumer_Group.Text = "Group Filter: OFF";
            }
            // Price list upload is offered only for the consumer app with SollaRo on.
            if (MS.CompanySetup.SollaRo && AppName =="C")
            {
                Btn_Upload_Pricelist.Visible = true;
                Btn_Upload_Pricelist.Enabled = true;
            }
            else
            {
                Btn_Upload_Pricelist.Visible = false;
                Btn_Upload_Pricelist.Enabled = false;
            }
            // The force button is shown only when the sqlite token was found.
            Btn_Force_Full_Reuqest.Visible = SQLite;



            btnCopyAccount.Visible = ColAccount.Visible;
            btnCopyProduct.Visible = ColProduct.Visible;
            dtM01 = new DataTable();
            // Loads accounts of type 'PR' in the two listed groups, with trimmed names and the
            // joined RKACCM08 name. The table is sorted by name and bound as the account combo's
            // list.
            string mQry = string.Format(@"SELECT 
                                            M01.FIELD01 AS FIELD01, 
                                            ALLTRIM(M01.FIELD02) AS FIELD02, 
                                            M01.FIELD06, 
                                            ALLTRIM(M08.M08F02) AS M08F02
                                         FROM YR{0}\\RKACCM01 AS M01
                                         LEFT JOIN YR{0}/RKACCM08 AS M08 ON M08.M08F01 = M01.FIELD16
                                         WHERE 
                                            M01.FIELD07 = 'PR' AND M01.FIELD06 IN ('G0000003','G0000010')", CurrentYear);
            dbh.conManager.GetData(mQry, ref dtM01);
            dtM01.DefaultView.Sort = "FIELD02 ASC";
            dtM01 = dtM01.DefaultView.ToTable();
            colM01.DataSource = dtM01;
            colM01.DisplayMember = "Field02";
            colM01.ValueMember = "Field01";
            dgvUsers.AutoGenerateColumns = false;
            // The order matters. ch must exist and dtM01 must be bound before FillGrid, which
            // calls the API through ch and checks account codes against colM01.DataSource.
            CheckSyncID();
            ch = new APIHandler.UserRights();
            ch.CmpPath = Companypath;
            FormatGrid();
            FillGrid();
        }

        private void Btn_Upload_Pricelist_Click(object sender, EventArgs e)
        {
            // The upload form gets the sync ids, the display id, the company path and the year,
            // and runs modally.
            var f = new FrmUpload_Pricelist()
            {
                SyncId = SyncId,
                NodeId = NodeId,
                SyncDisplayId = MS.CompanySetup.SyncDisplayID,
                CompanyPath = Companypath,
                CurrentYr = CurrentYear,
            };
            f.ShowDialog();
        }

        private void Btn_Consumer_Group_Click(object sender, EventArgs e)
        {
            // At least one approved user must be in the grid before the filter can be switched.
            string NodeIds = "";
            for (int i = 0; i < dgvUsers.Rows.Count; i++)
            {
                if (dgvUsers.Rows[i].Cells["colSTATUS"].Value.ToString() == "A")
                {
                    NodeIds = NodeIds + dgvUsers.Rows[i].Cells["colField09"].Value.ToString() + ",";
                }
            }
            if (!NodeIds.EndsWith(","))
            {
                dgvUsers.Focus();
                MessageBox.Show("Approved user not found.", "Mobile Sync", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            Btn_Consumer_Group.Text = "Group Filter: ";

            // Toggles the shared setting that the constructor reads at startup.
            MS.CompanySetup.Con_Group_Filter = !MS.CompanySetup.Con_Group_Filter;

            if (MS.CompanySetup.Con_Group_Filter)
            {
                Btn_Consumer_Group.Text += "ON";
            }
            else
            {
                Btn_Consumer_Group.Text += "OFF";
            }

            // Replaces the whole file with this single line. The constructor reads it back on the
            // next open, for example "consumer_group_filter|0".
            File.WriteAllText((Path.Combine(Companypath, "AndrCmpSetup.mir")), "consumer_group_filter|" + (MS.CompanySetup.Con_Group_Filter ? "1":"0"));


            foreach (var item in NodeIds.Split(','))
            {
                // Queues an "E" mode account request for each approved node after the toggle.
                dbh.InsertANDR02Request("C01", "E", "S", CurrentYear, item, "", AppName, "ACCT");
            }
        }
    }
}
