namespace JalneLia
{
    partial class frmUserRights
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.dgvUsers = new System.Windows.Forms.DataGridView();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.chkBoxFileRequest = new System.Windows.Forms.CheckBox();
            this.chkRegister = new System.Windows.Forms.CheckBox();
            this.chkAddress = new System.Windows.Forms.CheckBox();
            this.chkStock = new System.Windows.Forms.CheckBox();
            this.chkPayable = new System.Windows.Forms.CheckBox();
            this.chkReceivable = new System.Windows.Forms.CheckBox();
            this.chkLedger = new System.Windows.Forms.CheckBox();
            this.chkSelectAll = new System.Windows.Forms.CheckBox();
            this.btnDeleteUsers = new System.Windows.Forms.Button();
            this.Btn_ForceFullRequest = new System.Windows.Forms.Button();
            this.btnFullDataRequest = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnSaveExit = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.colFullRequest = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colField09 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colFIELD03 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colField04 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colField05 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPendingDwn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colSTATUS = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.colAllRights = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colLedger = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colReceivable = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colPayable = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colStock = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colAddressBook = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colOrder = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colReceipt = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colRegister = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colFileRequest = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dgvUsers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgvUsers
            // 
            this.dgvUsers.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.dgvUsers.AllowUserToAddRows = false;
            this.dgvUsers.AllowUserToDeleteRows = false;
            this.dgvUsers.AllowUserToResizeColumns = false;
            this.dgvUsers.AllowUserToResizeRows = false;
            this.dgvUsers.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dgvUsers.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgvUsers.ColumnHeadersHeight = 25;
            this.dgvUsers.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dgvUsers.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colFullRequest,
            this.colField09,
            this.colFIELD03,
            this.colField04,
            this.colField05,
            this.colPendingDwn,
            this.colSTATUS,
            this.colAllRights,
            this.colLedger,
            this.colReceivable,
            this.colPayable,
            this.colStock,
            this.colAddressBook,
            this.colOrder,
            this.colReceipt,
            this.colRegister,
            this.colFileRequest});
            this.dgvUsers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvUsers.Location = new System.Drawing.Point(0, 0);
            this.dgvUsers.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.dgvUsers.MultiSelect = false;
            this.dgvUsers.Name = "dgvUsers";
            this.dgvUsers.RowHeadersVisible = false;
            this.dgvUsers.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dgvUsers.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvUsers.ShowCellErrors = false;
            this.dgvUsers.ShowEditingIcon = false;
            this.dgvUsers.ShowRowErrors = false;
            this.dgvUsers.Size = new System.Drawing.Size(1259, 294);
            this.dgvUsers.TabIndex = 0;
            this.dgvUsers.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvUsers_CellContentClick);
            this.dgvUsers.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvUsers_CellValueChanged);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.chkBoxFileRequest);
            this.splitContainer1.Panel1.Controls.Add(this.chkRegister);
            this.splitContainer1.Panel1.Controls.Add(this.chkAddress);
            this.splitContainer1.Panel1.Controls.Add(this.chkStock);
            this.splitContainer1.Panel1.Controls.Add(this.chkPayable);
            this.splitContainer1.Panel1.Controls.Add(this.chkReceivable);
            this.splitContainer1.Panel1.Controls.Add(this.chkLedger);
            this.splitContainer1.Panel1.Controls.Add(this.chkSelectAll);
            this.splitContainer1.Panel1.Controls.Add(this.dgvUsers);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.btnDeleteUsers);
            this.splitContainer1.Panel2.Controls.Add(this.Btn_ForceFullRequest);
            this.splitContainer1.Panel2.Controls.Add(this.btnFullDataRequest);
            this.splitContainer1.Panel2.Controls.Add(this.btnCancel);
            this.splitContainer1.Panel2.Controls.Add(this.btnSaveExit);
            this.splitContainer1.Size = new System.Drawing.Size(1259, 335);
            this.splitContainer1.SplitterDistance = 294;
            this.splitContainer1.TabIndex = 0;
            // 
            // chkBoxFileRequest
            // 
            this.chkBoxFileRequest.AutoSize = true;
            this.chkBoxFileRequest.Location = new System.Drawing.Point(1152, 7);
            this.chkBoxFileRequest.Name = "chkBoxFileRequest";
            this.chkBoxFileRequest.Size = new System.Drawing.Size(15, 14);
            this.chkBoxFileRequest.TabIndex = 7;
            this.chkBoxFileRequest.UseVisualStyleBackColor = true;
            this.chkBoxFileRequest.CheckedChanged += new System.EventHandler(this.chkFileRequest_CheckedChanged);
            // 
            // chkRegister
            // 
            this.chkRegister.AutoSize = true;
            this.chkRegister.Location = new System.Drawing.Point(1067, 7);
            this.chkRegister.Name = "chkRegister";
            this.chkRegister.Size = new System.Drawing.Size(15, 14);
            this.chkRegister.TabIndex = 7;
            this.chkRegister.UseVisualStyleBackColor = true;
            this.chkRegister.CheckedChanged += new System.EventHandler(this.chkRegister_CheckedChanged);
            // 
            // chkAddress
            // 
            this.chkAddress.AutoSize = true;
            this.chkAddress.Location = new System.Drawing.Point(947, 7);
            this.chkAddress.Name = "chkAddress";
            this.chkAddress.Size = new System.Drawing.Size(15, 14);
            this.chkAddress.TabIndex = 6;
            this.chkAddress.UseVisualStyleBackColor = true;
            this.chkAddress.CheckedChanged += new System.EventHandler(this.chkAddress_CheckedChanged);
            // 
            // chkStock
            // 
            this.chkStock.AutoSize = true;
            this.chkStock.Location = new System.Drawing.Point(879, 7);
            this.chkStock.Name = "chkStock";
            this.chkStock.Size = new System.Drawing.Size(15, 14);
            this.chkStock.TabIndex = 5;
            this.chkStock.UseVisualStyleBackColor = true;
            this.chkStock.CheckedChanged += new System.EventHandler(this.chkStock_CheckedChanged);
            // 
            // chkPayable
            // 
            this.chkPayable.AutoSize = true;
            this.chkPayable.Location = new System.Drawing.Point(799, 7);
            this.chkPayable.Name = "chkPayable";
            this.chkPayable.Size = new System.Drawing.Size(15, 14);
            this.chkPayable.TabIndex = 4;
            this.chkPayable.UseVisualStyleBackColor = true;
            this.chkPayable.CheckedChanged += new System.EventHandler(this.chkPayable_CheckedChanged);
            // 
            // chkReceivable
            // 
            this.chkReceivable.AutoSize = true;
            this.chkReceivable.Location = new System.Drawing.Point(699, 7);
            this.chkReceivable.Name = "chkReceivable";
            this.chkReceivable.Size = new System.Drawing.Size(15, 14);
            this.chkReceivable.TabIndex = 3;
            this.chkReceivable.UseVisualStyleBackColor = true;
            this.chkReceivable.CheckedChanged += new System.EventHandler(this.chkReceivable_CheckedChanged);
            // 
            // chkLedger
            // 
            this.chkLedger.AutoSize = true;
            this.chkLedger.Location = new System.Drawing.Point(624, 7);
            this.chkLedger.Name = "chkLedger";
            this.chkLedger.Size = new System.Drawing.Size(15, 14);
            this.chkLedger.TabIndex = 2;
            this.chkLedger.UseVisualStyleBackColor = true;
            this.chkLedger.CheckedChanged += new System.EventHandler(this.chkLedger_CheckedChanged);
            // 
            // chkSelectAll
            // 
            this.chkSelectAll.AutoSize = true;
            this.chkSelectAll.Location = new System.Drawing.Point(578, 7);
            this.chkSelectAll.Name = "chkSelectAll";
            this.chkSelectAll.Size = new System.Drawing.Size(15, 14);
            this.chkSelectAll.TabIndex = 1;
            this.chkSelectAll.UseVisualStyleBackColor = true;
            this.chkSelectAll.CheckedChanged += new System.EventHandler(this.chkSelectAll_CheckedChanged);
            // 
            // btnDeleteUsers
            // 
            this.btnDeleteUsers.Location = new System.Drawing.Point(10, 6);
            this.btnDeleteUsers.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnDeleteUsers.Name = "btnDeleteUsers";
            this.btnDeleteUsers.Size = new System.Drawing.Size(100, 25);
            this.btnDeleteUsers.TabIndex = 4;
            this.btnDeleteUsers.Text = "Delete Users";
            this.toolTip1.SetToolTip(this.btnDeleteUsers, "Ctrl + Y");
            this.btnDeleteUsers.UseVisualStyleBackColor = true;
            this.btnDeleteUsers.Click += new System.EventHandler(this.btnDeleteUsers_Click);
            // 
            // Btn_ForceFullRequest
            // 
            this.Btn_ForceFullRequest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Btn_ForceFullRequest.Location = new System.Drawing.Point(629, 6);
            this.Btn_ForceFullRequest.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.Btn_ForceFullRequest.Name = "Btn_ForceFullRequest";
            this.Btn_ForceFullRequest.Size = new System.Drawing.Size(178, 25);
            this.Btn_ForceFullRequest.TabIndex = 3;
            this.Btn_ForceFullRequest.Text = "Force Full Request";
            this.Btn_ForceFullRequest.UseVisualStyleBackColor = true;
            this.Btn_ForceFullRequest.Click += new System.EventHandler(this.btnForceFullRequest_Click);
            // 
            // btnFullDataRequest
            // 
            this.btnFullDataRequest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFullDataRequest.Location = new System.Drawing.Point(815, 6);
            this.btnFullDataRequest.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnFullDataRequest.Name = "btnFullDataRequest";
            this.btnFullDataRequest.Size = new System.Drawing.Size(178, 25);
            this.btnFullDataRequest.TabIndex = 3;
            this.btnFullDataRequest.Text = "Save && Full Data Request";
            this.toolTip1.SetToolTip(this.btnFullDataRequest, "Ctrl + F");
            this.btnFullDataRequest.UseVisualStyleBackColor = true;
            this.btnFullDataRequest.Click += new System.EventHandler(this.btnFullDataRequest_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(1106, 6);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 25);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnSaveExit
            // 
            this.btnSaveExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSaveExit.Location = new System.Drawing.Point(998, 6);
            this.btnSaveExit.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnSaveExit.Name = "btnSaveExit";
            this.btnSaveExit.Size = new System.Drawing.Size(100, 25);
            this.btnSaveExit.TabIndex = 1;
            this.btnSaveExit.Text = "Save Exit";
            this.toolTip1.SetToolTip(this.btnSaveExit, "Ctrl + Entr");
            this.btnSaveExit.UseVisualStyleBackColor = true;
            this.btnSaveExit.Click += new System.EventHandler(this.btnSaveExit_Click);
            // 
            // colFullRequest
            // 
            this.colFullRequest.DataPropertyName = "FullRequest";
            this.colFullRequest.FalseValue = "0";
            this.colFullRequest.HeaderText = "Select";
            this.colFullRequest.Name = "colFullRequest";
            this.colFullRequest.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colFullRequest.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.colFullRequest.TrueValue = "1";
            this.colFullRequest.Width = 55;
            // 
            // colField09
            // 
            this.colField09.DataPropertyName = "FIELD09";
            this.colField09.HeaderText = "SyncID";
            this.colField09.Name = "colField09";
            this.colField09.ReadOnly = true;
            this.colField09.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colField09.Visible = false;
            // 
            // colFIELD03
            // 
            this.colFIELD03.DataPropertyName = "FIELD03";
            this.colFIELD03.HeaderText = "Mobile";
            this.colFIELD03.Name = "colFIELD03";
            this.colFIELD03.ReadOnly = true;
            this.colFIELD03.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // colField04
            // 
            this.colField04.DataPropertyName = "FIELD04";
            this.colField04.HeaderText = "User Name";
            this.colField04.Name = "colField04";
            this.colField04.ReadOnly = true;
            this.colField04.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colField04.Width = 150;
            // 
            // colField05
            // 
            this.colField05.DataPropertyName = "FIELD05";
            this.colField05.HeaderText = "IMEI No.";
            this.colField05.Name = "colField05";
            this.colField05.ReadOnly = true;
            this.colField05.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colField05.Width = 140;
            // 
            // colPendingDwn
            // 
            this.colPendingDwn.DataPropertyName = "PendingDwn";
            this.colPendingDwn.HeaderText = "Pkt.";
            this.colPendingDwn.Name = "colPendingDwn";
            this.colPendingDwn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colPendingDwn.Width = 40;
            // 
            // colSTATUS
            // 
            this.colSTATUS.DataPropertyName = "STATUS";
            this.colSTATUS.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.colSTATUS.HeaderText = "Status";
            this.colSTATUS.Name = "colSTATUS";
            this.colSTATUS.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colSTATUS.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.colSTATUS.Width = 90;
            // 
            // colAllRights
            // 
            this.colAllRights.DataPropertyName = "SelectAll";
            this.colAllRights.FalseValue = "0";
            this.colAllRights.HeaderText = "All";
            this.colAllRights.Name = "colAllRights";
            this.colAllRights.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colAllRights.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.colAllRights.TrueValue = "1";
            this.colAllRights.Width = 45;
            // 
            // colLedger
            // 
            this.colLedger.DataPropertyName = "L";
            this.colLedger.FalseValue = "0";
            this.colLedger.HeaderText = "Ledger";
            this.colLedger.IndeterminateValue = "0";
            this.colLedger.Name = "colLedger";
            this.colLedger.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colLedger.TrueValue = "1";
            this.colLedger.Width = 75;
            // 
            // colReceivable
            // 
            this.colReceivable.DataPropertyName = "R";
            this.colReceivable.FalseValue = "0";
            this.colReceivable.HeaderText = "Receivable";
            this.colReceivable.IndeterminateValue = "0";
            this.colReceivable.Name = "colReceivable";
            this.colReceivable.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colReceivable.TrueValue = "1";
            // 
            // colPayable
            // 
            this.colPayable.DataPropertyName = "P";
            this.colPayable.FalseValue = "0";
            this.colPayable.HeaderText = "Payable";
            this.colPayable.IndeterminateValue = "0";
            this.colPayable.Name = "colPayable";
            this.colPayable.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colPayable.TrueValue = "1";
            this.colPayable.Width = 80;
            // 
            // colStock
            // 
            this.colStock.DataPropertyName = "S";
            this.colStock.FalseValue = "0";
            this.colStock.HeaderText = "Stock";
            this.colStock.IndeterminateValue = "0";
            this.colStock.Name = "colStock";
            this.colStock.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colStock.TrueValue = "1";
            this.colStock.Width = 68;
            // 
            // colAddressBook
            // 
            this.colAddressBook.DataPropertyName = "A";
            this.colAddressBook.FalseValue = "0";
            this.colAddressBook.HeaderText = "Address Book";
            this.colAddressBook.IndeterminateValue = "0";
            this.colAddressBook.Name = "colAddressBook";
            this.colAddressBook.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colAddressBook.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.colAddressBook.TrueValue = "1";
            this.colAddressBook.Width = 120;
            // 
            // colOrder
            // 
            this.colOrder.DataPropertyName = "O";
            this.colOrder.FalseValue = "0";
            this.colOrder.HeaderText = "Order";
            this.colOrder.IndeterminateValue = "0";
            this.colOrder.Name = "colOrder";
            this.colOrder.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colOrder.TrueValue = "1";
            this.colOrder.Visible = false;
            // 
            // colReceipt
            // 
            this.colReceipt.DataPropertyName = "B";
            this.colReceipt.FalseValue = "0";
            this.colReceipt.HeaderText = "Receipt";
            this.colReceipt.IndeterminateValue = "0";
            this.colReceipt.Name = "colReceipt";
            this.colReceipt.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colReceipt.TrueValue = "1";
            this.colReceipt.Visible = false;
            // 
            // colRegister
            // 
            this.colRegister.DataPropertyName = "D";
            this.colRegister.FalseValue = "0";
            this.colRegister.HeaderText = "Register";
            this.colRegister.IndeterminateValue = "0";
            this.colRegister.Name = "colRegister";
            this.colRegister.TrueValue = "1";
            this.colRegister.Width = 85;
            // 
            // colFileRequest
            // 
            this.colFileRequest.DataPropertyName = "F";
            this.colFileRequest.FalseValue = "0";
            this.colFileRequest.HeaderText = "M-Files       ";
            this.colFileRequest.IndeterminateValue = "0";
            this.colFileRequest.Name = "colFileRequest";
            this.colFileRequest.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colFileRequest.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.colFileRequest.TrueValue = "1";
            this.colFileRequest.Width = 110;
            // 
            // frmUserRights
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1259, 335);
            this.Controls.Add(this.splitContainer1);
            this.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmUserRights";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Mobile Synchronization Security Setup";
            this.Load += new System.EventHandler(this.frmUserRights_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmUserRights_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.dgvUsers)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.DataGridView dgvUsers;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Button btnSaveExit;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.CheckBox chkSelectAll;
        private System.Windows.Forms.CheckBox chkLedger;
        private System.Windows.Forms.CheckBox chkAddress;
        private System.Windows.Forms.CheckBox chkStock;
        private System.Windows.Forms.CheckBox chkPayable;
        private System.Windows.Forms.CheckBox chkReceivable;
        private System.Windows.Forms.Button btnFullDataRequest;
        private System.Windows.Forms.Button btnDeleteUsers;
        private System.Windows.Forms.CheckBox chkRegister;
        private System.Windows.Forms.CheckBox chkBoxFileRequest;
        private System.Windows.Forms.Button Btn_ForceFullRequest;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colFullRequest;
        private System.Windows.Forms.DataGridViewTextBoxColumn colField09;
        private System.Windows.Forms.DataGridViewTextBoxColumn colFIELD03;
        private System.Windows.Forms.DataGridViewTextBoxColumn colField04;
        private System.Windows.Forms.DataGridViewTextBoxColumn colField05;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPendingDwn;
        private System.Windows.Forms.DataGridViewComboBoxColumn colSTATUS;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colAllRights;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colLedger;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colReceivable;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colPayable;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colStock;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colAddressBook;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colOrder;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colReceipt;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colRegister;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colFileRequest;
    }
}
