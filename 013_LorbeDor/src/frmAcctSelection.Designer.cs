namespace LorbeDor
{
    partial class frmAcctSelection
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.chkShowSelected = new System.Windows.Forms.CheckBox();
            this.txtAreaSearch = new System.Windows.Forms.TextBox();
            this.dgvArea = new System.Windows.Forms.DataGridView();
            this.txtCitySearch = new System.Windows.Forms.TextBox();
            this.dgvCity = new System.Windows.Forms.DataGridView();
            this.txtGroupSearch = new System.Windows.Forms.TextBox();
            this.dgvGroup = new System.Windows.Forms.DataGridView();
            this.lnkClearArea = new System.Windows.Forms.LinkLabel();
            this.lnkClearCity = new System.Windows.Forms.LinkLabel();
            this.lnkClearGroup = new System.Windows.Forms.LinkLabel();
            this.btnExist = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.txtAccountName = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btnSave = new System.Windows.Forms.Button();
            this.chkSelectAll = new System.Windows.Forms.CheckBox();
            this.dgvAccount = new System.Windows.Forms.DataGridView();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvArea)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvCity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvGroup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvAccount)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.chkShowSelected);
            this.splitContainer1.Panel1.Controls.Add(this.txtAreaSearch);
            this.splitContainer1.Panel1.Controls.Add(this.dgvArea);
            this.splitContainer1.Panel1.Controls.Add(this.txtCitySearch);
            this.splitContainer1.Panel1.Controls.Add(this.dgvCity);
            this.splitContainer1.Panel1.Controls.Add(this.txtGroupSearch);
            this.splitContainer1.Panel1.Controls.Add(this.dgvGroup);
            this.splitContainer1.Panel1.Controls.Add(this.lnkClearArea);
            this.splitContainer1.Panel1.Controls.Add(this.lnkClearCity);
            this.splitContainer1.Panel1.Controls.Add(this.lnkClearGroup);
            this.splitContainer1.Panel1.Controls.Add(this.btnExist);
            this.splitContainer1.Panel1.Controls.Add(this.label4);
            this.splitContainer1.Panel1.Controls.Add(this.txtAccountName);
            this.splitContainer1.Panel1.Controls.Add(this.label3);
            this.splitContainer1.Panel1.Controls.Add(this.label2);
            this.splitContainer1.Panel1.Controls.Add(this.label1);
            this.splitContainer1.Panel1.Controls.Add(this.btnSave);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.chkSelectAll);
            this.splitContainer1.Panel2.Controls.Add(this.dgvAccount);
            this.splitContainer1.Size = new System.Drawing.Size(534, 574);
            this.splitContainer1.SplitterDistance = 249;
            this.splitContainer1.TabIndex = 2;
            // 
            // chkShowSelected
            // 
            this.chkShowSelected.AutoSize = true;
            this.chkShowSelected.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkShowSelected.Location = new System.Drawing.Point(12, 519);
            this.chkShowSelected.Name = "chkShowSelected";
            this.chkShowSelected.Size = new System.Drawing.Size(141, 19);
            this.chkShowSelected.TabIndex = 3;
            this.chkShowSelected.Text = "Show All Selected";
            this.chkShowSelected.UseVisualStyleBackColor = true;
            this.chkShowSelected.CheckedChanged += new System.EventHandler(this.chkShowSelected_CheckedChanged);
            // 
            // txtAreaSearch
            // 
            this.txtAreaSearch.Location = new System.Drawing.Point(12, 382);
            this.txtAreaSearch.Name = "txtAreaSearch";
            this.txtAreaSearch.Size = new System.Drawing.Size(227, 20);
            this.txtAreaSearch.TabIndex = 15;
            this.txtAreaSearch.TextChanged += new System.EventHandler(this.txtAreaSearch_TextChanged);
            // 
            // dgvArea
            // 
            this.dgvArea.AllowUserToAddRows = false;
            this.dgvArea.AllowUserToDeleteRows = false;
            this.dgvArea.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvArea.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvArea.ColumnHeadersVisible = false;
            this.dgvArea.Location = new System.Drawing.Point(12, 408);
            this.dgvArea.Name = "dgvArea";
            this.dgvArea.RowHeadersVisible = false;
            this.dgvArea.Size = new System.Drawing.Size(227, 105);
            this.dgvArea.TabIndex = 14;
            this.dgvArea.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvArea_CellContentClick);
            // 
            // txtCitySearch
            // 
            this.txtCitySearch.Location = new System.Drawing.Point(12, 229);
            this.txtCitySearch.Name = "txtCitySearch";
            this.txtCitySearch.Size = new System.Drawing.Size(227, 20);
            this.txtCitySearch.TabIndex = 17;
            this.txtCitySearch.TextChanged += new System.EventHandler(this.txtCitySearch_TextChanged);
            // 
            // dgvCity
            // 
            this.dgvCity.AllowUserToAddRows = false;
            this.dgvCity.AllowUserToDeleteRows = false;
            this.dgvCity.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvCity.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvCity.ColumnHeadersVisible = false;
            this.dgvCity.Location = new System.Drawing.Point(12, 255);
            this.dgvCity.Name = "dgvCity";
            this.dgvCity.RowHeadersVisible = false;
            this.dgvCity.Size = new System.Drawing.Size(227, 105);
            this.dgvCity.TabIndex = 16;
            this.dgvCity.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCity_CellContentClick);
            // 
            // txtGroupSearch
            // 
            this.txtGroupSearch.Location = new System.Drawing.Point(12, 78);
            this.txtGroupSearch.Name = "txtGroupSearch";
            this.txtGroupSearch.Size = new System.Drawing.Size(227, 20);
            this.txtGroupSearch.TabIndex = 15;
            this.txtGroupSearch.TextChanged += new System.EventHandler(this.txtGroupSearch_TextChanged);
            // 
            // dgvGroup
            // 
            this.dgvGroup.AllowUserToAddRows = false;
            this.dgvGroup.AllowUserToDeleteRows = false;
            this.dgvGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvGroup.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvGroup.ColumnHeadersVisible = false;
            this.dgvGroup.Location = new System.Drawing.Point(12, 105);
            this.dgvGroup.Name = "dgvGroup";
            this.dgvGroup.RowHeadersVisible = false;
            this.dgvGroup.Size = new System.Drawing.Size(227, 105);
            this.dgvGroup.TabIndex = 14;
            this.dgvGroup.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvGroup_CellContentClick);
            // 
            // lnkClearArea
            // 
            this.lnkClearArea.AutoSize = true;
            this.lnkClearArea.Location = new System.Drawing.Point(208, 366);
            this.lnkClearArea.Name = "lnkClearArea";
            this.lnkClearArea.Size = new System.Drawing.Size(31, 13);
            this.lnkClearArea.TabIndex = 11;
            this.lnkClearArea.TabStop = true;
            this.lnkClearArea.Text = "Clear";
            this.lnkClearArea.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkClearArea_LinkClicked);
            // 
            // lnkClearCity
            // 
            this.lnkClearCity.AutoSize = true;
            this.lnkClearCity.Location = new System.Drawing.Point(208, 212);
            this.lnkClearCity.Name = "lnkClearCity";
            this.lnkClearCity.Size = new System.Drawing.Size(31, 13);
            this.lnkClearCity.TabIndex = 10;
            this.lnkClearCity.TabStop = true;
            this.lnkClearCity.Text = "Clear";
            this.lnkClearCity.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkClearCity_LinkClicked);
            // 
            // lnkClearGroup
            // 
            this.lnkClearGroup.AutoSize = true;
            this.lnkClearGroup.Location = new System.Drawing.Point(208, 58);
            this.lnkClearGroup.Name = "lnkClearGroup";
            this.lnkClearGroup.Size = new System.Drawing.Size(31, 13);
            this.lnkClearGroup.TabIndex = 9;
            this.lnkClearGroup.TabStop = true;
            this.lnkClearGroup.Text = "Clear";
            this.lnkClearGroup.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkClearGroup_LinkClicked);
            // 
            // btnExist
            // 
            this.btnExist.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExist.Location = new System.Drawing.Point(127, 539);
            this.btnExist.Name = "btnExist";
            this.btnExist.Size = new System.Drawing.Size(109, 23);
            this.btnExist.TabIndex = 8;
            this.btnExist.Text = "Cancel";
            this.btnExist.UseVisualStyleBackColor = true;
            this.btnExist.Click += new System.EventHandler(this.btnExist_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(16, 363);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(41, 16);
            this.label4.TabIndex = 7;
            this.label4.Text = "Area";
            // 
            // txtAccountName
            // 
            this.txtAccountName.Location = new System.Drawing.Point(12, 28);
            this.txtAccountName.Name = "txtAccountName";
            this.txtAccountName.Size = new System.Drawing.Size(227, 20);
            this.txtAccountName.TabIndex = 5;
            this.txtAccountName.TextChanged += new System.EventHandler(this.txtAccountName_TextChanged);
            this.txtAccountName.MouseHover += new System.EventHandler(this.txtAccountName_MouseHover);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(16, 9);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(63, 16);
            this.label3.TabIndex = 4;
            this.label3.Text = "Account";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(16, 58);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(50, 16);
            this.label2.TabIndex = 3;
            this.label2.Text = "Group";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(16, 209);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(34, 16);
            this.label1.TabIndex = 2;
            this.label1.Text = "City";
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSave.Location = new System.Drawing.Point(12, 539);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(109, 23);
            this.btnSave.TabIndex = 0;
            this.btnSave.Text = "Save";
            this.toolTip1.SetToolTip(this.btnSave, "Ctrl + Entr");
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // chkSelectAll
            // 
            this.chkSelectAll.AutoSize = true;
            this.chkSelectAll.Location = new System.Drawing.Point(15, 4);
            this.chkSelectAll.Name = "chkSelectAll";
            this.chkSelectAll.Size = new System.Drawing.Size(15, 14);
            this.chkSelectAll.TabIndex = 1;
            this.chkSelectAll.UseVisualStyleBackColor = true;
            this.chkSelectAll.CheckedChanged += new System.EventHandler(this.chkSelectAll_CheckedChanged);
            // 
            // dgvAccount
            // 
            this.dgvAccount.AllowUserToAddRows = false;
            this.dgvAccount.AllowUserToDeleteRows = false;
            this.dgvAccount.AllowUserToResizeColumns = false;
            this.dgvAccount.AllowUserToResizeRows = false;
            this.dgvAccount.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvAccount.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvAccount.Location = new System.Drawing.Point(0, 0);
            this.dgvAccount.Name = "dgvAccount";
            this.dgvAccount.Size = new System.Drawing.Size(281, 574);
            this.dgvAccount.TabIndex = 0;
            // 
            // frmAcctSelection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(534, 574);
            this.Controls.Add(this.splitContainer1);
            this.KeyPreview = true;
            this.Name = "frmAcctSelection";
            this.Text = "Account Selection";
            this.Load += new System.EventHandler(this.frmAcctSelection_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmAcctSelection_KeyDown);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvArea)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvCity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvGroup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvAccount)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TextBox txtAccountName;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.CheckBox chkSelectAll;
        private System.Windows.Forms.DataGridView dgvAccount;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button btnExist;
        private System.Windows.Forms.LinkLabel lnkClearArea;
        private System.Windows.Forms.LinkLabel lnkClearCity;
        private System.Windows.Forms.LinkLabel lnkClearGroup;
        private System.Windows.Forms.TextBox txtAreaSearch;
        private System.Windows.Forms.DataGridView dgvArea;
        private System.Windows.Forms.TextBox txtCitySearch;
        private System.Windows.Forms.DataGridView dgvCity;
        private System.Windows.Forms.TextBox txtGroupSearch;
        private System.Windows.Forms.DataGridView dgvGroup;
        private System.Windows.Forms.CheckBox chkShowSelected;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
