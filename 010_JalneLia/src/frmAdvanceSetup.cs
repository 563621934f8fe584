/*
 * Dialog that registers or unregisters a company for mobile sync and saves that choice along with
 * its app rights. The constructor binds a Yes/No combo and sizes the form to the salesman and
 * consumer options it is given. Load then reads the saved SyncConfig into the shared sc field, and
 * FillData shows it. Picking Yes checks the sync URI and subscription, registers and verifies the
 * company, and re-sends its years; picking No clears the IDs after a confirmation. OK (or
 * Ctrl+Enter) writes an AdvanceSetup table through sc, adds a voucher series row to the year
 * database and sends the app permission.
 */
namespace JalneLia
{
    using JalneLia.APIHandler;
    using JalneLia.Class;
    using JalneLia.Model;
    using JalneLia.Properties;
    using ControlLibrary;
    using Year = AxMRDLLST91.MSync.Year;
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    public class frmAdvanceSetup : Form
    {
        private Button btnCancel;
        private Button btnOk;
        private CheckBox chkConsumer;
        private CheckBox chkSalesman;
        private string CompanyDesc = "";
        private string CompanyFolderPath = "";
        private string CompanyGUID = "";
        private string CompanyLangID = "";
        private string CompanyNam = "";
        private string CompanyYr = "";
        private ComboBox cmbRegister;
        private IContainer components = null;
        /// <summary>
        /// Opened on the company folder in the constructor and passed to CompanySetup.LoadSetup
        /// during registration; AddVouNumberSeries uses its own local handler on the year folder
        /// instead.
        /// </summary>
        private JalneLia.DbHandler dbh;
        /// <summary>
        /// True until the constructor has bound the combo, so the SelectedValueChanged events
        /// raised by that binding do not record a PrevValue.
        /// </summary>
        private bool IsLoading = true;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label lblWebSyncID;
        /// <summary>
        /// Last Yes/No text the combo showed; SelectionChangeCommitted returns early when the
        /// committed text equals it, so re-picking the current value does nothing.
        /// </summary>
        private string PrevValue = "";
        /// <summary>
        /// Created and read in the Load handler; every handler that uses it assumes Load has
        /// already run.
        /// </summary>
        private SyncConfig sc;
        private ToolTip toolTip1;
        private CheckBox chkCSpecificVoucher;
        private CheckBox chkSSpecificVoucher;
        private Button btnQrCode;
        /// <summary>
        /// Passed to sc.FillYears in Load; the resulting sc.Years are the years re-sent after a
        /// successful sync registration.
        /// </summary>
        private string YearList = "";
        private TextBox txtSyncDisplayID;

        /// <summary>
        /// Binds the combo to a two-row table (value 1 shown as Yes, 0 as No) starting on No, then
        /// sizes the form from the flags. The base size is 353x145; the salesman option widens it
        /// to 446x171, and consumer on top of salesman grows it to 208 high. With consumer only,
        /// the consumer checkboxes take over the salesman slots, so one row serves either app.
        /// </summary>
        public frmAdvanceSetup(string cmpPath, string cmpName, string cmpDesc, string cmpGUID, string cmpLangID, string cmpYr, string yearList, bool IsConsumerApp, bool IsSalseApp, bool IsSpecificVoucherSeries)
        {
            this.InitializeComponent();
            DataTable table = new DataTable();
            table.Columns.Add("ValueID");
            table.Columns.Add("ValueDis");
            DataRow row = table.NewRow();
            row["ValueID"] = "1";
            row["ValueDis"] = "Yes";
            table.Rows.Add(row);
            row = table.NewRow();
            row["ValueID"] = "0";
            row["ValueDis"] = "No";
            table.Rows.Add(row);
            table.AcceptChanges();
            this.cmbRegister.DataSource = table;
            this.cmbRegister.ValueMember = "ValueID";
            this.cmbRegister.DisplayMember = "ValueDis";
            this.cmbRegister.SelectedValue = "0";
            this.CompanyFolderPath = cmpPath;
            this.CompanyNam = cmpName;
            this.CompanyDesc = cmpDesc;
            this.CompanyGUID = cmpGUID;
            this.CompanyYr = cmpYr;
            this.CompanyLangID = cmpLangID;
            this.YearList = yearList;
            this.IsLoading = false;
            int width = 353;
            int height = 0x91;
            if (IsSalseApp)
            {
                width = 0x1be;
                height = 0xab;
                chkSalesman.Visible = true;
                chkSSpecificVoucher.Visible = IsSpecificVoucherSeries;
            }
            // Without voucher series checkboxes, the salesman checkbox moves right to line up with
            // the sync ID box (x 147), and the consumer checkbox below then takes that same X.
            if(IsSpecificVoucherSeries == false) chkSalesman.Location = new System.Drawing.Point(this.txtSyncDisplayID.Location.X, chkSalesman.Location.Y);
            if (IsConsumerApp)
            {
                if (height == 0xab)
                {
                    height = 0xd0;
                    chkConsumer.Location = new System.Drawing.Point(chkSalesman.Location.X, chkConsumer.Location.Y);
                }
                else
                {
                    width = 0x1be;
                    height = 0xab;
                    chkConsumer.Location = chkSalesman.Location;
                    chkCSpecificVoucher.Location = chkSSpecificVoucher.Location;
                }
                chkConsumer.Visible = true;
                chkCSpecificVoucher.Visible = IsSpecificVoucherSeries;
            }
            // Buttons sit 55 pixels above the form's bottom edge; for example, with both apps the
            // height of 208 puts them at y 153.
            btnOk.Location = new System.Drawing.Point(0x84, height - 0x37);
            btnCancel.Location = new System.Drawing.Point(0xe3, height - 0x37);
            base.Size = new Size(width, height);
            dbh = new JalneLia.DbHandler(cmpPath);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            base.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Collects the dialog into a single-row AdvanceSetup table, saves it through sc, and sends
        /// the app permission before closing with OK. A hidden checkbox always counts as 0,
        /// whatever its Checked state. A failed CheckSyncURI only shows a message; the permission
        /// call and the OK result still follow.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            DataTable table = new DataTable();
            table.TableName = "AdvanceSetup";
            table.Columns.Add("IsSync");
            table.Columns.Add("SyncID");
            table.Columns.Add("SyncDisplayID");
            table.Columns.Add("CompanyGuid");
            table.Columns.Add("CompanyName");
            table.Columns.Add("CompanyLangId");
            table.Columns.Add("IsConsumerApp");
            table.Columns.Add("IsSalesApp");
            table.Columns.Add("IsConsumerVoucherSeries");
            table.Columns.Add("IsSalesVoucherSeries");
            DataRow row = table.NewRow();
            row["IsSync"] = cmbRegister.SelectedValue;
            // IsSync 0 stores blank IDs even if sc still holds them, so choosing No clears the
            // saved registration.
            if (cmbRegister.SelectedValue.ToString() == "0")
            {
                row["SyncID"] = "";
                row["SyncDisplayID"] = "";
            }
            else
            {
                row["SyncID"] = sc.SyncID;
                row["SyncDisplayID"] = sc.SyncDisplayID;
            }
            row["CompanyGuid"] = CompanyGUID;
            row["CompanyName"] = CompanyNam;
            row["CompanyLangId"] = CompanyLangID;
            row["IsConsumerApp"] = (chkConsumer.Visible&&chkConsumer.Checked) ? "1" : "0";
            row["IsSalesApp"] = (chkSalesman.Visible && chkSalesman.Checked) ? "1" : "0";
            row["IsConsumerVoucherSeries"] = (chkCSpecificVoucher.Visible && chkCSpecificVoucher.Checked) ? "1" : "0";
            row["IsSalesVoucherSeries"] = (chkSSpecificVoucher.Visible && chkSSpecificVoucher.Checked) ? "1" : "0";

            table.Rows.Add(row);
            table.AcceptChanges();
            // Runs before WriteConfig; its errors are logged inside it and never stop the save.
            AddVouNumberSeries();

            sc.WriteConfig(CompanyFolderPath, table);
            string msg = "";
            if (!GlobalClass.CheckSyncURI(ref msg))
            {
                MessageBox.Show(msg, "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            CompanyHandler cmp = new CompanyHandler();
            cmp.CmpPath = sc.CompanyPath;
            AppPermission objAp = new AppPermission();
            objAp.NodeId = sc.NodeID;
            objAp.SyncId = sc.SyncID;
            // AppType starts as O, adds S for salesman and then C for consumer: both checked gives
            // OSC, consumer only gives OC.
            if (chkSalesman.Visible && chkSalesman.Checked)
                objAp.AppType = "OS";
            else
                objAp.AppType = "O";
            if (chkConsumer.Visible && chkConsumer.Checked)
                objAp.AppType += "C";
            // The permission call is handed to FrmWait as an action and shown modally;
            // DialogResult is set only after ShowDialog returns.
            using (FrmWait f = new FrmWait("Please Wait...", "", WaitImages.FacebookWait, () =>
            {
                cmp.SetAppPermission(objAp);
            }))
            {
                f.ShowDialog();
            }

            // Setting DialogResult on a modal form closes it and returns OK to the caller.
            base.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Makes sure the company's year database (folder YR plus the year) has an OS voucher
        /// series row keyed by MOB/ left-padded with spaces; nothing is written when such a row
        /// already exists.
        /// </summary>
        public void AddVouNumberSeries()
        {
            try
            {
                DbHandler dbh = new DbHandler(Path.Combine(this.CompanyFolderPath, "YR" + CompanyYr));
                DataTable dt = new DataTable();
                // The padded width depends on the version: for 9.5, 9.6 or 9.7 it is 10, giving
                // six spaces before MOB/; otherwise it is 5, giving one.
                string field2 = "MOB/".PadLeft(((this.sc.MiracleVersionNo == "9.5") || (sc.MiracleVersionNo == "9.6") || (sc.MiracleVersionNo == "9.7")) ? 10 : 5, ' ');
                dbh.conManager.GetData("SELECT * FROM RKACCT92 WHERE FIELD01='OS' AND FIELD02 = '" + field2 + "' ", ref dt);
                if (dt.Rows.Count == 0)
                {
                    DataRow dr = dt.NewRow();
                    // The row is filled by column name compared in upper case, so only columns the
                    // table really has are set, and any others keep their defaults.
                    foreach (DataColumn dataColumn in dt.Columns)
                    {
                        string column = dataColumn.ToString();
                        if (column.ToUpper() == "FIELD01")
                        {
                            dr["FIELD01"] = "OS";
                        }
                        else if (column.ToUpper() == "FIELD02")
                        {
                            dr["FIELD02"] = field2;
                        }
                        else if (column.ToUpper() == "T92F06")
                        {
                            dr["T92F06"] = "G";
                        }
                        else if (column.ToUpper() == "T92F07")
                        {
                            dr["T92F07"] = "N";
                        }
                        else if (column.ToUpper() == "FIELD04")
                        {
                            dr["FIELD04"] = "TB";
                        }
                        else if (column.ToUpper() == "T92F05")
                        {
                            dr["T92F05"] = "OS";
                        }
                        else if (column.ToUpper() == "T92F09")
                        {
                            // Only version 9.5 gets 6, 10 and 6 in T92F09 to T92F11; every other
                            // version, 9.6 and 9.7 included, gets 5, 5 and 15.
                            dr["T92F09"] = (this.sc.MiracleVersionNo == "9.5") ? 6 : 5;
                        }
                        else if (column.ToUpper() == "T92F10")
                        {
                            dr["T92F10"] = (this.sc.MiracleVersionNo == "9.5") ? 10 : 5;
                        }
                        else if (column.ToUpper() == "T92F11")
                        {
                            dr["T92F11"] = (this.sc.MiracleVersionNo == "9.5") ? 6 : 15;
                        }
                    }
                    dt.Rows.Add(dr);
                    dt.AcceptChanges();
                    dbh.FillDBF(dt, "RKACCT92");
                    dbh.conManager.Close();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged under the company folder and swallowed, so OK carries on to
                // WriteConfig.
                GlobalClass.WriteLog(ex, LogType.Error, this.CompanyFolderPath);
            }
        }

        private void cmbRegister_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Records the combo text as PrevValue on every value change after loading, including
        /// changes made by code such as reverting to No, so SelectionChangeCommitted compares
        /// against the last value shown.
        /// </summary>
        private void cmbRegister_SelectedValueChanged(object sender, EventArgs e)
        {
            // Mono raises this before SelectionChangeCommitted for a pick from the open list (Windows
            // after it), so there the pick is recorded once that handler has compared it.
            if (!IsLoading && cmbRegister.DroppedDown && Type.GetType("Mono.Runtime") != null) BeginInvoke(new Action(() => PrevValue = cmbRegister.Text));
            else if (!IsLoading) PrevValue = cmbRegister.Text;
        }

        /// <summary>
        /// Acts only when the user commits a value different from PrevValue. Yes runs the URI and
        /// subscription checks, registers the company if it has no sync display ID yet, verifies
        /// the registration and re-sends its years; a failed check or verification sets the combo
        /// back to No. No asks for confirmation and goes back to Yes if refused.
        /// </summary>
        private void cmbRegister_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (PrevValue == cmbRegister.Text)
                return;
            if (cmbRegister.Text == "Yes")
            {
                bool canRegister = true;
                // The lambda cannot return a value, so it reports failure through canRegister,
                // which is checked once the wait dialog closes.
                using (FrmWait f = new FrmWait("Please Wait...", "", WaitImages.FacebookWait, () =>
                {
                    string msg = "";
                    if (!GlobalClass.CheckSyncURI(ref msg))
                    {
                        MessageBox.Show(msg, "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        canRegister = false;
                        return;
                    }
                    // The subscription check runs only when ISNeedToCheckAMC says so for this
                    // customer. An error reading it, or an expired warranty (type W) or
                    // subscription, blocks registration with its own message ID.
                    if (GlobalClass.ISNeedToCheckAMC(sc.CustomerID))
                    {
                        AxMRDLLST91.AMCParams p = AxMRDLLST91.MR.AmcExpired();
                        if (p.IsError)
                        {
                            AxMRDLLST91.MR.ShowMessage("ID0009", MessageBoxButtons.OK, MessageBoxIcon.Hand, Color.Black, "");
                            p = null;
                            canRegister = false;
                            return;
                        }
                        else if (p.IsAMCExpired)
                        {
                            string amcMessage = "Software " + ((p.AMCType == "W") ? "Warranty" : "Subscription") + " is Expired!";
                            AxMRDLLST91.MR.ShowMessage((p.AMCType == "W") ? "ID0016" : "ID0015", MessageBoxButtons.OK, MessageBoxIcon.Hand, Color.Black, amcMessage);
                            p = null;
                            canRegister = false;
                            return;
                        }
                        p = null;
                    }
                }))
                {
                    f.ShowDialog();
                }
                if (!canRegister)
                {
                    cmbRegister.Text = "No";
                    return;
                }
                CompanyHandler cmp = new CompanyHandler();
                cmp.CmpPath = sc.CompanyPath;
                VerifyCompany objVerify = new VerifyCompany();
                Company objCmp = new Company();
                objCmp.CompanyGuid = CompanyGUID;

                // For language 01, the name and description go through ConvertUniCodeChar before
                // being sent; other languages send them as stored.
                if (CompanyLangID == "01")
                {
                    UniCodeProcessHandler cmpUni = new UniCodeProcessHandler();
                    objCmp.CompanyName = cmpUni.ConvertUniCodeChar(CompanyNam);
                    objCmp.Description = cmpUni.ConvertUniCodeChar(CompanyDesc);
                }
                else
                {
                    objCmp.CompanyName = CompanyNam;
                    objCmp.Description = CompanyDesc;
                }

                objCmp.CompanyLangId = CompanyLangID;
                objCmp.NodeId = sc.NodeID;
                objCmp.SyncDisplayId = sc.SyncDisplayID;
                objCmp.Miracle_Version = sc.Miracle_Version;
                CompanySetup cmpSetup = new CompanySetup(sc.CurrentYear);
                cmpSetup.LoadSetup(dbh, MR.objSyncMain.miraclePath, (MR.MCopyType == "SF"));
                // The SQLite flag is copied only when the setup reports true, so objCmp keeps its
                // own value otherwise.
                if (cmpSetup.SQLite)
                    objCmp.SQLite = cmpSetup.SQLite;
                // ReadCompanyInfo fills the remaining company details from the company folder,
                // using the version number from sc.
                GlobalClass.ReadCompanyInfo(new JalneLia.DbHandler(CompanyFolderPath), ref objCmp,sc.MiracleVersionNo);
                using (FrmWait f = new FrmWait("Please Wait...", "", WaitImages.FacebookWait, () =>
                {
                    // RegisterSync is called only when no display ID is known yet.
                    // objVerify.SyncId is assigned only from its result, using field03, while
                    // field01 becomes the display ID.
                    if (GlobalClass.IsBlankEmptyNull(objCmp.SyncDisplayId))
                    {
                        DataTable dt = cmp.RegisterSync(objCmp);
                        if (dt.Rows.Count > 0 && dt.Columns.Contains("field01"))
                        {
                            objVerify.NodeId = objCmp.NodeId;
                            objVerify.SyncId = dt.Rows[0]["field03"].ToString();
                            objCmp.SyncDisplayId = dt.Rows[0]["field01"].ToString();
                        }
                    }
                }))
                {
                    f.ShowDialog();
                }

                try
                {
                    // A null or blank display ID, or a clipboard failure, ends in the catch, which
                    // only logs; whether registration succeeded is decided below.
                    if (objCmp.SyncDisplayId.Trim().Length > 0)
                        Clipboard.SetText(objCmp.SyncDisplayId);
                    else
                        throw new Exception();
                }
                catch
                {
                    GlobalClass.WriteLog("Company Registration For Sync Failed", LogType.Error, CompanyFolderPath);
                }
                // Success needs a sync ID from RegisterSync and a positive VerifysyncRegistration;
                // only then are the IDs kept in sc and shown.
                if (!GlobalClass.IsBlankEmptyNull(objVerify.SyncId)
                    && cmp.VerifysyncRegistration(objVerify))
                {
                    MessageBox.Show("Company registered successfully for mobile sync.", "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    txtSyncDisplayID.Text = objCmp.SyncDisplayId.ToString();
                    sc.SyncDisplayID = objCmp.SyncDisplayId;
                    sc.SyncID = objVerify.SyncId;
                    sc.CompanyGuid = CompanyGUID;
                    using (FrmWait f = new FrmWait("Please Wait....", "", WaitImages.FacebookWait, () =>
                    {
                        // Existing server years are deleted first, then each year in sc.Years is
                        // sent with its dates formatted as yyyy-MM-dd. A year is sent only when
                        // both its start and end strings are non-empty.
                        cmp.DeleteSyncYears(objVerify.SyncId);
                        RegisterYear objYr = null;
                        foreach (Year y in sc.Years)
                        {
                            objYr = new RegisterYear();
                            objYr.SyncId = objVerify.SyncId;
                            objYr.NodeId = objVerify.NodeId;
                            objYr.Year = int.Parse(y._yearNo);
                            if (y._fStartDate != null)
                                objYr.StartDate = ((DateTime)y._fStartDate).ToString("yyyy-MM-dd");
                            if (y._fEndDate != null)
                                objYr.EndDate = ((DateTime)y._fEndDate).ToString("yyyy-MM-dd");
                            if (objYr.StartDate != "" && objYr.EndDate != "")
                                cmp.RegisterSyncYears(objYr);
                        }
                    }))
                    {
                        f.ShowDialog();
                    }
                }
                else
                {
                    MessageBox.Show(MR.GetLastError(), "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    // Resetting SelectedValue to 0 shows No again and, through
                    // SelectedValueChanged, makes it the new PrevValue.
                    cmbRegister.SelectedValue = "0";
                    return;
                }
            }
            else if (cmbRegister.Text == "No")
            {
                // Confirming only changes sc and the text box; the blank IDs reach the config when
                // OK saves IsSync 0.
                if (
                MessageBox.Show("Do you want to unregister from synchronization?", "Miracle", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    sc.SyncDisplayID = "";
                    sc.SyncID = "";
                    txtSyncDisplayID.Text = "";
                }
                else
                {
                    // Refusing restores Yes, which SelectedValueChanged records as PrevValue, so
                    // the registration is kept.
                    cmbRegister.Text = "Yes";
                }
            }
        }

        /// <summary>
        /// Shows the saved state: a sync-enabled config whose display ID is exactly 10 characters
        /// counts as registered, selects Yes and restores the visible checkboxes, while any other
        /// length shows No. When sc.IsSync is false, the combo stays on the No chosen in the
        /// constructor.
        /// </summary>
        private void FillData()
        {
            btnQrCode.Visible = true;
            if (sc.IsSync)
            {
                if (sc.SyncDisplayID.Length == 10)
                {
                    txtSyncDisplayID.Text = sc.SyncDisplayID;
                    cmbRegister.SelectedValue = "1";
                    // Set explicitly so that a later commit of Yes is seen as no change.
                    PrevValue = "Yes";
                    if (chkSalesman.Visible)
                    {
                        chkSalesman.Checked = sc.IsSalesAppRights;
                        chkSSpecificVoucher.Checked = sc.IsSalesVoucherSeries;
                    }
                    if (chkConsumer.Visible)
                    {
                        chkConsumer.Checked = sc.IsConsumerAppRights;
                        chkCSpecificVoucher.Checked = sc.IsConsumerVoucherSeries;
                    }
                }
                else
                {
                    txtSyncDisplayID.Text = "";
                    cmbRegister.SelectedValue = "0";
                    PrevValue = "No";
                }
            }
        }

        /// <summary>
        /// KeyPreview is on, so Ctrl+Enter pressed in any control runs the OK logic.
        /// </summary>
        private void frmAdvanceSetup_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.Enter)
            {
                btnOk_Click(btnOk, new EventArgs());
            }
        }

        /// <summary>
        /// sc must be read before FillData and before any button or combo handler, all of which use
        /// it; FillYears takes the year list passed to the constructor.
        /// </summary>
        private void frmAdvanceSetup_Load(object sender, EventArgs e)
        {
            sc = new JalneLia.Class.SyncConfig();
            sc.ReadConfig(MR.objSyncMain.miraclePath, CompanyFolderPath, CompanyYr);
            sc.FillYears(YearList);
            FillData();
        }

        private void frmAdvanceSetup_Shown(object sender, EventArgs e)
        {
            cmbRegister.Focus();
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
        /// Designer layout; the ClientSize set here is replaced by the Size the constructor
        /// computes after this call returns.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.lblWebSyncID = new System.Windows.Forms.Label();
            this.txtSyncDisplayID = new System.Windows.Forms.TextBox();
            this.cmbRegister = new System.Windows.Forms.ComboBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.btnQrCode = new System.Windows.Forms.Button();
            this.chkSalesman = new System.Windows.Forms.CheckBox();
            this.chkConsumer = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.chkCSpecificVoucher = new System.Windows.Forms.CheckBox();
            this.chkSSpecificVoucher = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = System.Drawing.SystemColors.Control;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.Location = new System.Drawing.Point(227, 153);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(87, 22);
            this.btnCancel.TabIndex = 11;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOk
            // 
            this.btnOk.BackColor = System.Drawing.SystemColors.Control;
            this.btnOk.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnOk.Location = new System.Drawing.Point(132, 153);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(87, 22);
            this.btnOk.TabIndex = 10;
            this.btnOk.Text = "Ok";
            this.toolTip1.SetToolTip(this.btnOk, "Ctrl + Entr");
            this.btnOk.UseVisualStyleBackColor = false;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(10, 15);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(116, 14);
            this.label2.TabIndex = 0;
            this.label2.Text = "Web Registration";
            // 
            // lblWebSyncID
            // 
            this.lblWebSyncID.AutoSize = true;
            this.lblWebSyncID.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblWebSyncID.Location = new System.Drawing.Point(10, 51);
            this.lblWebSyncID.Name = "lblWebSyncID";
            this.lblWebSyncID.Size = new System.Drawing.Size(87, 14);
            this.lblWebSyncID.TabIndex = 3;
            this.lblWebSyncID.Text = "Web Sync ID";
            // 
            // txtSyncDisplayID
            // 
            this.txtSyncDisplayID.BackColor = System.Drawing.Color.White;
            this.txtSyncDisplayID.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtSyncDisplayID.Location = new System.Drawing.Point(147, 47);
            this.txtSyncDisplayID.Name = "txtSyncDisplayID";
            this.txtSyncDisplayID.ReadOnly = true;
            this.txtSyncDisplayID.Size = new System.Drawing.Size(164, 22);
            this.txtSyncDisplayID.TabIndex = 5;
            // 
            // cmbRegister
            // 
            this.cmbRegister.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbRegister.Font = new System.Drawing.Font("Verdana", 9F);
            this.cmbRegister.FormattingEnabled = true;
            this.cmbRegister.Location = new System.Drawing.Point(147, 11);
            this.cmbRegister.Name = "cmbRegister";
            this.cmbRegister.Size = new System.Drawing.Size(108, 22);
            this.cmbRegister.TabIndex = 2;
            this.cmbRegister.SelectedIndexChanged += new System.EventHandler(this.cmbRegister_SelectedIndexChanged);
            this.cmbRegister.SelectionChangeCommitted += new System.EventHandler(this.cmbRegister_SelectionChangeCommitted);
            this.cmbRegister.SelectedValueChanged += new System.EventHandler(this.cmbRegister_SelectedValueChanged);
            // 
            // btnQrCode
            // 
            this.btnQrCode.BackColor = System.Drawing.SystemColors.Control;
            this.btnQrCode.BackgroundImage = global::JalneLia.Properties.Resources.Qrcode;
            this.btnQrCode.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnQrCode.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnQrCode.Location = new System.Drawing.Point(317, 47);
            this.btnQrCode.Name = "btnQrCode";
            this.btnQrCode.Size = new System.Drawing.Size(22, 22);
            this.btnQrCode.TabIndex = 12;
            this.toolTip1.SetToolTip(this.btnQrCode, "Show QrCode");
            this.btnQrCode.UseVisualStyleBackColor = false;
            this.btnQrCode.Click += new System.EventHandler(this.btnQrCode_Click);
            // 
            // chkSalesman
            // 
            this.chkSalesman.AutoSize = true;
            this.chkSalesman.Font = new System.Drawing.Font("Verdana", 9F);
            this.chkSalesman.Location = new System.Drawing.Point(12, 86);
            this.chkSalesman.Name = "chkSalesman";
            this.chkSalesman.Size = new System.Drawing.Size(131, 18);
            this.chkSalesman.TabIndex = 6;
            this.chkSalesman.Text = "Is Salesman App";
            this.chkSalesman.UseVisualStyleBackColor = true;
            this.chkSalesman.Visible = false;
            // 
            // chkConsumer
            // 
            this.chkConsumer.AutoSize = true;
            this.chkConsumer.Font = new System.Drawing.Font("Verdana", 9F);
            this.chkConsumer.Location = new System.Drawing.Point(12, 120);
            this.chkConsumer.Name = "chkConsumer";
            this.chkConsumer.Size = new System.Drawing.Size(134, 18);
            this.chkConsumer.TabIndex = 8;
            this.chkConsumer.Text = "Is Consumer App";
            this.chkConsumer.UseVisualStyleBackColor = true;
            this.chkConsumer.Visible = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(129, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(12, 14);
            this.label1.TabIndex = 1;
            this.label1.Text = ":";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(129, 51);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(12, 14);
            this.label3.TabIndex = 4;
            this.label3.Text = ":";
            // 
            // chkCSpecificVoucher
            // 
            this.chkCSpecificVoucher.AutoSize = true;
            this.chkCSpecificVoucher.Font = new System.Drawing.Font("Verdana", 9F);
            this.chkCSpecificVoucher.Location = new System.Drawing.Point(149, 120);
            this.chkCSpecificVoucher.Name = "chkCSpecificVoucher";
            this.chkCSpecificVoucher.Size = new System.Drawing.Size(287, 18);
            this.chkCSpecificVoucher.TabIndex = 9;
            this.chkCSpecificVoucher.Text = "Is Specific Voucher no. For Consumer App";
            this.chkCSpecificVoucher.UseVisualStyleBackColor = true;
            this.chkCSpecificVoucher.Visible = false;
            // 
            // chkSSpecificVoucher
            // 
            this.chkSSpecificVoucher.AutoSize = true;
            this.chkSSpecificVoucher.Font = new System.Drawing.Font("Verdana", 9F);
            this.chkSSpecificVoucher.Location = new System.Drawing.Point(149, 86);
            this.chkSSpecificVoucher.Name = "chkSSpecificVoucher";
            this.chkSSpecificVoucher.Size = new System.Drawing.Size(281, 18);
            this.chkSSpecificVoucher.TabIndex = 7;
            this.chkSSpecificVoucher.Text = "Is Specific Voucher no. for Salesman App";
            this.chkSSpecificVoucher.UseVisualStyleBackColor = true;
            this.chkSSpecificVoucher.Visible = false;
            // 
            // frmAdvanceSetup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(440, 183);
            this.Controls.Add(this.btnQrCode);
            this.Controls.Add(this.chkCSpecificVoucher);
            this.Controls.Add(this.chkSSpecificVoucher);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.chkConsumer);
            this.Controls.Add(this.chkSalesman);
            this.Controls.Add(this.cmbRegister);
            this.Controls.Add(this.txtSyncDisplayID);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lblWebSyncID);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAdvanceSetup";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Mobile Synchronization Company Setup";
            this.Load += new System.EventHandler(this.frmAdvanceSetup_Load);
            this.Shown += new System.EventHandler(this.frmAdvanceSetup_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmAdvanceSetup_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// A QR code can only be shown once sc holds a display ID; the QR form gets the ID and a
        /// caption line, is shown modally, and is disposed after it closes.
        /// </summary>
        private void btnQrCode_Click(object sender, EventArgs e)
        {
            if (sc.SyncDisplayID == "")
            {
                MessageBox.Show("Please First Generate SyncID.", "Miracle", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            frmQrCode frm = new frmQrCode(sc.SyncDisplayID, "Sync Display ID : " + sc.SyncDisplayID);
            frm.Text = "Mobile Sync QrCode";
            frm.ShowDialog();
            frm.Dispose();
        }
    }
}
