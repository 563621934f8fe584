namespace LorbeDor
{
    partial class FrmUserRights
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dgvUsers = new System.Windows.Forms.DataGridView();
            this.colFullRequest = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colField09 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colFIELD03 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colField04 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colField05 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColPendingPackets = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colSTATUS = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.colConfig = new System.Windows.Forms.DataGridViewButtonColumn();
            this.ColVno = new System.Windows.Forms.DataGridViewButtonColumn();
            this.ColAccount = new System.Windows.Forms.DataGridViewImageColumn();
            this.ColProduct = new System.Windows.Forms.DataGridViewImageColumn();
            this.colM01 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.colPLS = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.colPLSID = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnFullRequest = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.btnDeleteUsers = new System.Windows.Forms.Button();
            this.btnCopyProduct = new System.Windows.Forms.Button();
            this.btnCopyAccount = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.txtSearch = new System.Windows.Forms.TextBox();
            this.lblStatus = new System.Windows.Forms.Label();
            this.chkApprove = new System.Windows.Forms.CheckBox();
            this.chkPending = new System.Windows.Forms.CheckBox();
            this.chkSuspend = new System.Windows.Forms.CheckBox();
            this.chkSelectAllFull = new System.Windows.Forms.CheckBox();
            this.dataGridViewImageColumn1 = new System.Windows.Forms.DataGridViewImageColumn();
            this.dataGridViewImageColumn2 = new System.Windows.Forms.DataGridViewImageColumn();
            this.btnLRGIMG = new System.Windows.Forms.Button();
            this.Btn_Force_Full_Reuqest = new System.Windows.Forms.Button();
            this.Btn_Upload_Pricelist = new System.Windows.Forms.Button();
            this.Btn_Consumer_Group = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvUsers)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvUsers
            // 
            this.dgvUsers.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.dgvUsers.AllowUserToAddRows = false;
            this.dgvUsers.AllowUserToDeleteRows = false;
            this.dgvUsers.AllowUserToResizeColumns = false;
            this.dgvUsers.AllowUserToResizeRows = false;
            this.dgvUsers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvUsers.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvUsers.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCellsExceptHeaders;
            this.dgvUsers.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dgvUsers.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgvUsers.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvUsers.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colFullRequest,
            this.colField09,
            this.colFIELD03,
            this.colField04,
            this.colField05,
            this.ColPendingPackets,
            this.colSTATUS,
            this.colConfig,
            this.ColVno,
            this.ColAccount,
            this.ColProduct,
            this.colM01,
            this.colPLS,
            this.colPLSID});
            this.dgvUsers.Location = new System.Drawing.Point(0, 31);
            this.dgvUsers.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.dgvUsers.MultiSelect = false;
            this.dgvUsers.Name = "dgvUsers";
            this.dgvUsers.RowHeadersVisible = false;
            this.dgvUsers.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvUsers.ShowCellErrors = false;
            this.dgvUsers.ShowEditingIcon = false;
            this.dgvUsers.ShowRowErrors = false;
            this.dgvUsers.Size = new System.Drawing.Size(1258, 303);
            this.dgvUsers.TabIndex = 7;
            this.dgvUsers.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvUsers_CellContentClick);
            this.dgvUsers.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.DgvUser_CellUpdated);
            this.dgvUsers.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgvUsers_DataError);
            this.dgvUsers.SelectionChanged += new System.EventHandler(this.dgvUsers_SelectionChanged);
            this.dgvUsers.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown_DGVUser);
            // 
            // colFullRequest
            // 
            this.colFullRequest.DataPropertyName = "FullRequest";
            this.colFullRequest.FalseValue = "0";
            this.colFullRequest.FillWeight = 3.2F;
            this.colFullRequest.HeaderText = "Select";
            this.colFullRequest.Name = "colFullRequest";
            this.colFullRequest.TrueValue = "1";
            // 
            // colField09
            // 
            this.colField09.DataPropertyName = "FIELD09";
            this.colField09.FillWeight = 7F;
            this.colField09.HeaderText = "NodeID";
            this.colField09.Name = "colField09";
            this.colField09.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colField09.Visible = false;
            // 
            // colFIELD03
            // 
            this.colFIELD03.DataPropertyName = "FIELD03";
            this.colFIELD03.FillWeight = 7F;
            this.colFIELD03.HeaderText = "Mobile";
            this.colFIELD03.Name = "colFIELD03";
            this.colFIELD03.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colField04
            // 
            this.colField04.DataPropertyName = "FIELD04";
            this.colField04.FillWeight = 7F;
            this.colField04.HeaderText = "User Name";
            this.colField04.Name = "colField04";
            this.colField04.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colField05
            // 
            this.colField05.DataPropertyName = "FIELD05";
            this.colField05.FillWeight = 5F;
            this.colField05.HeaderText = "IMEI No.";
            this.colField05.Name = "colField05";
            this.colField05.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColPendingPackets
            // 
            this.ColPendingPackets.DataPropertyName = "PendingDwn";
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.ColPendingPackets.DefaultCellStyle = dataGridViewCellStyle1;
            this.ColPendingPackets.FillWeight = 4F;
            this.ColPendingPackets.HeaderText = "Pending Pkt.";
            this.ColPendingPackets.Name = "ColPendingPackets";
            this.ColPendingPackets.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colSTATUS
            // 
            this.colSTATUS.DataPropertyName = "Status";
            this.colSTATUS.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
            this.colSTATUS.FillWeight = 3.607665F;
            this.colSTATUS.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.colSTATUS.HeaderText = "Status";
            this.colSTATUS.Name = "colSTATUS";
            this.colSTATUS.ReadOnly = true;
            this.colSTATUS.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // colConfig
            // 
            this.colConfig.DataPropertyName = "Config";
            this.colConfig.FillWeight = 3F;
            this.colConfig.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.colConfig.HeaderText = "";
            this.colConfig.Name = "colConfig";
            // 
            // ColVno
            // 
            this.ColVno.DataPropertyName = "Vno";
            this.ColVno.FillWeight = 3F;
            this.ColVno.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ColVno.HeaderText = "";
            this.ColVno.Name = "ColVno";
            // 
            // ColAccount
            // 
            this.ColAccount.DataPropertyName = "ACCTSelect";
            this.ColAccount.FillWeight = 4.329197F;
            this.ColAccount.HeaderText = "Account";
            this.ColAccount.Image = global::LorbeDor.Properties.Resources.Account;
            this.ColAccount.Name = "ColAccount";
            this.ColAccount.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // ColProduct
            // 
            this.ColProduct.DataPropertyName = "ProdSelect";
            this.ColProduct.FillWeight = 3.607665F;
            this.ColProduct.HeaderText = "Product";
            this.ColProduct.Image = global::LorbeDor.Properties.Resources.Product;
            this.ColProduct.Name = "ColProduct";
            this.ColProduct.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // colM01
            // 
            this.colM01.DataPropertyName = "Field06";
            this.colM01.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
            this.colM01.FillWeight = 3.607665F;
            this.colM01.HeaderText = "Account";
            this.colM01.Name = "colM01";
            this.colM01.ReadOnly = true;
            this.colM01.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // colPLS
            // 
            this.colPLS.DataPropertyName = "PriceList";
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.colPLS.DefaultCellStyle = dataGridViewCellStyle2;
            this.colPLS.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.ComboBox;
            this.colPLS.FillWeight = 5F;
            this.colPLS.HeaderText = "PriceList";
            this.colPLS.Name = "colPLS";
            // 
            // colPLSID
            // 
            this.colPLSID.DataPropertyName = "PLSID";
            this.colPLSID.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.ComboBox;
            this.colPLSID.FillWeight = 4F;
            this.colPLSID.HeaderText = "PricelistID";
            this.colPLSID.Name = "colPLSID";
            this.colPLSID.ReadOnly = true;
            this.colPLSID.Visible = false;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(1154, 345);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 25);
            this.btnCancel.TabIndex = 14;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnFullRequest
            // 
            this.btnFullRequest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFullRequest.Location = new System.Drawing.Point(1009, 345);
            this.btnFullRequest.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnFullRequest.Name = "btnFullRequest";
            this.btnFullRequest.Size = new System.Drawing.Size(137, 25);
            this.btnFullRequest.TabIndex = 13;
            this.btnFullRequest.Text = "Full Data Request";
            this.toolTip1.SetToolTip(this.btnFullRequest, "Ctrl + F\r\nFull request for approved users.");
            this.btnFullRequest.UseVisualStyleBackColor = true;
            this.btnFullRequest.Click += new System.EventHandler(this.btnFullRequest_Click);
            // 
            // btnDeleteUsers
            // 
            this.btnDeleteUsers.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDeleteUsers.Location = new System.Drawing.Point(13, 345);
            this.btnDeleteUsers.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnDeleteUsers.Name = "btnDeleteUsers";
            this.btnDeleteUsers.Size = new System.Drawing.Size(100, 25);
            this.btnDeleteUsers.TabIndex = 8;
            this.btnDeleteUsers.Text = "Delete Users";
            this.toolTip1.SetToolTip(this.btnDeleteUsers, "Ctrl + Y");
            this.btnDeleteUsers.UseVisualStyleBackColor = true;
            this.btnDeleteUsers.Click += new System.EventHandler(this.btnDeleteUsers_Click);
            // 
            // btnCopyProduct
            // 
            this.btnCopyProduct.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCopyProduct.Location = new System.Drawing.Point(588, 345);
            this.btnCopyProduct.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnCopyProduct.Name = "btnCopyProduct";
            this.btnCopyProduct.Size = new System.Drawing.Size(137, 25);
            this.btnCopyProduct.TabIndex = 10;
            this.btnCopyProduct.Text = "Copy Product";
            this.toolTip1.SetToolTip(this.btnCopyProduct, "Ctrl + Shift + P For Copy Another User Product");
            this.btnCopyProduct.UseVisualStyleBackColor = true;
            this.btnCopyProduct.Click += new System.EventHandler(this.btnCopyProduct_Click);
            // 
            // btnCopyAccount
            // 
            this.btnCopyAccount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCopyAccount.Location = new System.Drawing.Point(733, 345);
            this.btnCopyAccount.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnCopyAccount.Name = "btnCopyAccount";
            this.btnCopyAccount.Size = new System.Drawing.Size(137, 25);
            this.btnCopyAccount.TabIndex = 11;
            this.btnCopyAccount.Text = "Copy Account";
            this.toolTip1.SetToolTip(this.btnCopyAccount, "Ctrl + Shift + A For Copy Another User Account");
            this.btnCopyAccount.UseVisualStyleBackColor = true;
            this.btnCopyAccount.Click += new System.EventHandler(this.btnCopyAccount_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(4, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(55, 14);
            this.label1.TabIndex = 0;
            this.label1.Text = "Search:";
            // 
            // txtSearch
            // 
            this.txtSearch.Location = new System.Drawing.Point(66, 4);
            this.txtSearch.Name = "txtSearch";
            this.txtSearch.Size = new System.Drawing.Size(208, 22);
            this.txtSearch.TabIndex = 1;
            this.txtSearch.TextChanged += new System.EventHandler(this.txtSearch_TextChanged);
            // 
            // lblStatus
            // 
            this.lblStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblStatus.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatus.Location = new System.Drawing.Point(1154, 7);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(100, 17);
            this.lblStatus.TabIndex = 5;
            this.lblStatus.Text = "Total: 000";
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // chkApprove
            // 
            this.chkApprove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkApprove.AutoSize = true;
            this.chkApprove.Location = new System.Drawing.Point(793, 6);
            this.chkApprove.Name = "chkApprove";
            this.chkApprove.Size = new System.Drawing.Size(119, 18);
            this.chkApprove.TabIndex = 2;
            this.chkApprove.Text = "Approved: 000";
            this.chkApprove.UseVisualStyleBackColor = true;
            this.chkApprove.CheckedChanged += new System.EventHandler(this.chkApprove_CheckedChanged);
            // 
            // chkPending
            // 
            this.chkPending.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkPending.AutoSize = true;
            this.chkPending.Location = new System.Drawing.Point(918, 6);
            this.chkPending.Name = "chkPending";
            this.chkPending.Size = new System.Drawing.Size(110, 18);
            this.chkPending.TabIndex = 3;
            this.chkPending.Text = "Pending: 000";
            this.chkPending.UseVisualStyleBackColor = true;
            this.chkPending.CheckedChanged += new System.EventHandler(this.chkApprove_CheckedChanged);
            // 
            // chkSuspend
            // 
            this.chkSuspend.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkSuspend.AutoSize = true;
            this.chkSuspend.Location = new System.Drawing.Point(1034, 6);
            this.chkSuspend.Name = "chkSuspend";
            this.chkSuspend.Size = new System.Drawing.Size(114, 18);
            this.chkSuspend.TabIndex = 4;
            this.chkSuspend.Text = "Suspend: 000";
            this.chkSuspend.UseVisualStyleBackColor = true;
            this.chkSuspend.CheckedChanged += new System.EventHandler(this.chkApprove_CheckedChanged);
            // 
            // chkSelectAllFull
            // 
            this.chkSelectAllFull.AutoSize = true;
            this.chkSelectAllFull.Location = new System.Drawing.Point(54, 35);
            this.chkSelectAllFull.Name = "chkSelectAllFull";
            this.chkSelectAllFull.Size = new System.Drawing.Size(15, 14);
            this.chkSelectAllFull.TabIndex = 6;
            this.chkSelectAllFull.UseVisualStyleBackColor = true;
            this.chkSelectAllFull.CheckedChanged += new System.EventHandler(this.chkSelectAllFull_CheckedChanged);
            // 
            // dataGridViewImageColumn1
            // 
            this.dataGridViewImageColumn1.DataPropertyName = "ACCTSelect";
            this.dataGridViewImageColumn1.FillWeight = 193.4142F;
            this.dataGridViewImageColumn1.HeaderText = "";
            this.dataGridViewImageColumn1.Image = global::LorbeDor.Properties.Resources.Account;
            this.dataGridViewImageColumn1.Name = "dataGridViewImageColumn1";
            this.dataGridViewImageColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewImageColumn1.Width = 221;
            // 
            // dataGridViewImageColumn2
            // 
            this.dataGridViewImageColumn2.DataPropertyName = "ProdSelect";
            this.dataGridViewImageColumn2.FillWeight = 223.3503F;
            this.dataGridViewImageColumn2.HeaderText = "";
            this.dataGridViewImageColumn2.Image = global::LorbeDor.Properties.Resources.Product;
            this.dataGridViewImageColumn2.Name = "dataGridViewImageColumn2";
            this.dataGridViewImageColumn2.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewImageColumn2.Width = 255;
            // 
            // btnLRGIMG
            // 
            this.btnLRGIMG.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnLRGIMG.Location = new System.Drawing.Point(443, 345);
            this.btnLRGIMG.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnLRGIMG.Name = "btnLRGIMG";
            this.btnLRGIMG.Size = new System.Drawing.Size(137, 25);
            this.btnLRGIMG.TabIndex = 9;
            this.btnLRGIMG.Text = "Required LRG-IMG";
            this.btnLRGIMG.UseVisualStyleBackColor = true;
            this.btnLRGIMG.Click += new System.EventHandler(this.btnLRGIMG_Click);
            // 
            // Btn_Force_Full_Reuqest
            // 
            this.Btn_Force_Full_Reuqest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Btn_Force_Full_Reuqest.Location = new System.Drawing.Point(878, 345);
            this.Btn_Force_Full_Reuqest.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.Btn_Force_Full_Reuqest.Name = "Btn_Force_Full_Reuqest";
            this.Btn_Force_Full_Reuqest.Size = new System.Drawing.Size(123, 25);
            this.Btn_Force_Full_Reuqest.TabIndex = 12;
            this.Btn_Force_Full_Reuqest.Text = "Force Full Data";
            this.Btn_Force_Full_Reuqest.UseVisualStyleBackColor = true;
            this.Btn_Force_Full_Reuqest.Click += new System.EventHandler(this.btnForceFullRequest_Click);
            // 
            // Btn_Upload_Pricelist
            // 
            this.Btn_Upload_Pricelist.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Btn_Upload_Pricelist.Location = new System.Drawing.Point(121, 345);
            this.Btn_Upload_Pricelist.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.Btn_Upload_Pricelist.Name = "Btn_Upload_Pricelist";
            this.Btn_Upload_Pricelist.Size = new System.Drawing.Size(137, 25);
            this.Btn_Upload_Pricelist.TabIndex = 9;
            this.Btn_Upload_Pricelist.Text = "Upload Pricelist";
            this.Btn_Upload_Pricelist.UseVisualStyleBackColor = true;
            this.Btn_Upload_Pricelist.Click += new System.EventHandler(this.Btn_Upload_Pricelist_Click);
            // 
            // Btn_Consumer_Group
            // 
            this.Btn_Consumer_Group.Location = new System.Drawing.Point(266, 346);
            this.Btn_Consumer_Group.Name = "Btn_Consumer_Group";
            this.Btn_Consumer_Group.Size = new System.Drawing.Size(125, 23);
            this.Btn_Consumer_Group.TabIndex = 15;
            this.Btn_Consumer_Group.Text = "Group Filter: OFF";
            this.Btn_Consumer_Group.UseVisualStyleBackColor = true;
            this.Btn_Consumer_Group.Click += new System.EventHandler(this.Btn_Consumer_Group_Click);
            // 
            // FrmUserRights
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1259, 374);
            this.Controls.Add(this.Btn_Consumer_Group);
            this.Controls.Add(this.btnCopyAccount);
            this.Controls.Add(this.Btn_Upload_Pricelist);
            this.Controls.Add(this.btnLRGIMG);
            this.Controls.Add(this.btnCopyProduct);
            this.Controls.Add(this.chkSelectAllFull);
            this.Controls.Add(this.chkSuspend);
            this.Controls.Add(this.chkPending);
            this.Controls.Add(this.chkApprove);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.txtSearch);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnDeleteUsers);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.dgvUsers);
            this.Controls.Add(this.Btn_Force_Full_Reuqest);
            this.Controls.Add(this.btnFullRequest);
            this.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmUserRights";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Mobile Synchronization Security Setup";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmUserRights_FormClosing);
            this.Load += new System.EventHandler(this.frmUserRights_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmUserRights_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.dgvUsers)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.DataGridView dgvUsers;
        private System.Windows.Forms.Button btnFullRequest;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button btnDeleteUsers;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtSearch;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.CheckBox chkApprove;
        private System.Windows.Forms.CheckBox chkPending;
        private System.Windows.Forms.CheckBox chkSuspend;
        private System.Windows.Forms.CheckBox chkSelectAllFull;
        private System.Windows.Forms.Button btnCopyProduct;
        private System.Windows.Forms.Button btnCopyAccount;
        private System.Windows.Forms.DataGridViewImageColumn dataGridViewImageColumn1;
        private System.Windows.Forms.DataGridViewImageColumn dataGridViewImageColumn2;
        private System.Windows.Forms.Button btnLRGIMG;
        private System.Windows.Forms.Button Btn_Force_Full_Reuqest;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colFullRequest;
        private System.Windows.Forms.DataGridViewTextBoxColumn colField09;
        private System.Windows.Forms.DataGridViewTextBoxColumn colFIELD03;
        private System.Windows.Forms.DataGridViewTextBoxColumn colField04;
        private System.Windows.Forms.DataGridViewTextBoxColumn colField05;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColPendingPackets;
        private System.Windows.Forms.DataGridViewComboBoxColumn colSTATUS;
        private System.Windows.Forms.DataGridViewButtonColumn colConfig;
        private System.Windows.Forms.DataGridViewButtonColumn ColVno;
        private System.Windows.Forms.DataGridViewImageColumn ColAccount;
        private System.Windows.Forms.DataGridViewImageColumn ColProduct;
        private System.Windows.Forms.DataGridViewComboBoxColumn colM01;
        private System.Windows.Forms.DataGridViewComboBoxColumn colPLS;
        private System.Windows.Forms.DataGridViewComboBoxColumn colPLSID;
        private System.Windows.Forms.Button Btn_Upload_Pricelist;
        private System.Windows.Forms.Button Btn_Consumer_Group;
    }
}
