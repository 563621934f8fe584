namespace LorbeDor
{
    partial class frmProductSelection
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.dgvProducts = new System.Windows.Forms.DataGridView();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.label3 = new System.Windows.Forms.Label();
            this.txtProductName = new System.Windows.Forms.TextBox();
            this.pnlGroup = new System.Windows.Forms.Panel();
            this.txtGroupFilter = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.lnkClearGroup = new System.Windows.Forms.LinkLabel();
            this.dgvGroup = new System.Windows.Forms.DataGridView();
            this.pnlCategory = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.lnkClearCategory = new System.Windows.Forms.LinkLabel();
            this.dgvCategory = new System.Windows.Forms.DataGridView();
            this.txtCategorySearch = new System.Windows.Forms.TextBox();
            this.chkShowSelected = new System.Windows.Forms.CheckBox();
            this.btnExist = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.chkSelectAll = new System.Windows.Forms.CheckBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dgvProducts)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.pnlGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvGroup)).BeginInit();
            this.pnlCategory.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvCategory)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvProducts
            // 
            this.dgvProducts.AllowUserToAddRows = false;
            this.dgvProducts.AllowUserToDeleteRows = false;
            this.dgvProducts.AllowUserToResizeColumns = false;
            this.dgvProducts.AllowUserToResizeRows = false;
            this.dgvProducts.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvProducts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvProducts.Location = new System.Drawing.Point(0, 0);
            this.dgvProducts.Name = "dgvProducts";
            this.dgvProducts.Size = new System.Drawing.Size(225, 575);
            this.dgvProducts.TabIndex = 0;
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
            this.splitContainer1.Panel1.Controls.Add(this.flowLayoutPanel1);
            this.splitContainer1.Panel1.Controls.Add(this.btnExist);
            this.splitContainer1.Panel1.Controls.Add(this.btnSave);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.chkSelectAll);
            this.splitContainer1.Panel2.Controls.Add(this.dgvProducts);
            this.splitContainer1.Size = new System.Drawing.Size(478, 575);
            this.splitContainer1.SplitterDistance = 249;
            this.splitContainer1.TabIndex = 1;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.label3);
            this.flowLayoutPanel1.Controls.Add(this.txtProductName);
            this.flowLayoutPanel1.Controls.Add(this.pnlGroup);
            this.flowLayoutPanel1.Controls.Add(this.pnlCategory);
            this.flowLayoutPanel1.Controls.Add(this.chkShowSelected);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(249, 499);
            this.flowLayoutPanel1.TabIndex = 16;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(3, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(154, 16);
            this.label3.TabIndex = 4;
            this.label3.Text = "Product Name / Alias";
            // 
            // txtProductName
            // 
            this.txtProductName.Location = new System.Drawing.Point(3, 19);
            this.txtProductName.Name = "txtProductName";
            this.txtProductName.Size = new System.Drawing.Size(234, 20);
            this.txtProductName.TabIndex = 5;
            this.txtProductName.TextChanged += new System.EventHandler(this.txtProductName_TextChanged);
            // 
            // pnlGroup
            // 
            this.pnlGroup.Controls.Add(this.txtGroupFilter);
            this.pnlGroup.Controls.Add(this.label2);
            this.pnlGroup.Controls.Add(this.lnkClearGroup);
            this.pnlGroup.Controls.Add(this.dgvGroup);
            this.pnlGroup.Location = new System.Drawing.Point(3, 45);
            this.pnlGroup.Name = "pnlGroup";
            this.pnlGroup.Size = new System.Drawing.Size(240, 205);
            this.pnlGroup.TabIndex = 14;
            // 
            // txtGroupFilter
            // 
            this.txtGroupFilter.Location = new System.Drawing.Point(1, 26);
            this.txtGroupFilter.Name = "txtGroupFilter";
            this.txtGroupFilter.Size = new System.Drawing.Size(234, 20);
            this.txtGroupFilter.TabIndex = 13;
            this.txtGroupFilter.TextChanged += new System.EventHandler(this.txtGroupFilter_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(1, 3);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(50, 16);
            this.label2.TabIndex = 3;
            this.label2.Text = "Group";
            // 
            // lnkClearGroup
            // 
            this.lnkClearGroup.AutoSize = true;
            this.lnkClearGroup.Location = new System.Drawing.Point(183, 7);
            this.lnkClearGroup.Name = "lnkClearGroup";
            this.lnkClearGroup.Size = new System.Drawing.Size(45, 13);
            this.lnkClearGroup.TabIndex = 6;
            this.lnkClearGroup.TabStop = true;
            this.lnkClearGroup.Text = "Clear All";
            this.lnkClearGroup.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkClearGroup_LinkClicked);
            // 
            // dgvGroup
            // 
            this.dgvGroup.AllowUserToAddRows = false;
            this.dgvGroup.AllowUserToDeleteRows = false;
            this.dgvGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvGroup.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvGroup.ColumnHeadersVisible = false;
            this.dgvGroup.Location = new System.Drawing.Point(1, 52);
            this.dgvGroup.Name = "dgvGroup";
            this.dgvGroup.RowHeadersVisible = false;
            this.dgvGroup.Size = new System.Drawing.Size(234, 150);
            this.dgvGroup.TabIndex = 12;
            this.dgvGroup.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvGroup_CellContentClick);
            // 
            // pnlCategory
            // 
            this.pnlCategory.Controls.Add(this.label1);
            this.pnlCategory.Controls.Add(this.lnkClearCategory);
            this.pnlCategory.Controls.Add(this.dgvCategory);
            this.pnlCategory.Controls.Add(this.txtCategorySearch);
            this.pnlCategory.Location = new System.Drawing.Point(3, 256);
            this.pnlCategory.Name = "pnlCategory";
            this.pnlCategory.Size = new System.Drawing.Size(240, 204);
            this.pnlCategory.TabIndex = 15;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(1, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(71, 16);
            this.label1.TabIndex = 2;
            this.label1.Text = "Category";
            // 
            // lnkClearCategory
            // 
            this.lnkClearCategory.AutoSize = true;
            this.lnkClearCategory.Location = new System.Drawing.Point(183, 7);
            this.lnkClearCategory.Name = "lnkClearCategory";
            this.lnkClearCategory.Size = new System.Drawing.Size(45, 13);
            this.lnkClearCategory.TabIndex = 2;
            this.lnkClearCategory.TabStop = true;
            this.lnkClearCategory.Text = "Clear All";
            this.lnkClearCategory.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkClearCategory_LinkClicked);
            // 
            // dgvCategory
            // 
            this.dgvCategory.AllowUserToAddRows = false;
            this.dgvCategory.AllowUserToDeleteRows = false;
            this.dgvCategory.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvCategory.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvCategory.ColumnHeadersVisible = false;
            this.dgvCategory.Location = new System.Drawing.Point(1, 52);
            this.dgvCategory.Name = "dgvCategory";
            this.dgvCategory.RowHeadersVisible = false;
            this.dgvCategory.Size = new System.Drawing.Size(234, 150);
            this.dgvCategory.TabIndex = 10;
            this.dgvCategory.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCategory_CellContentClick);
            // 
            // txtCategorySearch
            // 
            this.txtCategorySearch.Location = new System.Drawing.Point(1, 26);
            this.txtCategorySearch.Name = "txtCategorySearch";
            this.txtCategorySearch.Size = new System.Drawing.Size(234, 20);
            this.txtCategorySearch.TabIndex = 11;
            this.txtCategorySearch.TextChanged += new System.EventHandler(this.txtCategorySearch_TextChanged);
            // 
            // chkShowSelected
            // 
            this.chkShowSelected.AutoSize = true;
            this.chkShowSelected.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkShowSelected.Location = new System.Drawing.Point(3, 466);
            this.chkShowSelected.Name = "chkShowSelected";
            this.chkShowSelected.Size = new System.Drawing.Size(141, 19);
            this.chkShowSelected.TabIndex = 4;
            this.chkShowSelected.Text = "Show All Selected";
            this.chkShowSelected.UseVisualStyleBackColor = true;
            this.chkShowSelected.CheckedChanged += new System.EventHandler(this.chkShowSelected_CheckedChanged);
            // 
            // btnExist
            // 
            this.btnExist.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExist.Location = new System.Drawing.Point(130, 540);
            this.btnExist.Name = "btnExist";
            this.btnExist.Size = new System.Drawing.Size(109, 23);
            this.btnExist.TabIndex = 9;
            this.btnExist.Text = "Cancel";
            this.toolTip1.SetToolTip(this.btnExist, "Esc");
            this.btnExist.UseVisualStyleBackColor = true;
            this.btnExist.Click += new System.EventHandler(this.btnExist_Click);
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSave.Location = new System.Drawing.Point(12, 540);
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
            // frmProductSelection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(478, 575);
            this.Controls.Add(this.splitContainer1);
            this.KeyPreview = true;
            this.Name = "frmProductSelection";
            this.Text = "Product Selection";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmProductSelection_FormClosing);
            this.Load += new System.EventHandler(this.frmProductSelection_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmProductSelection_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.dgvProducts)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.pnlGroup.ResumeLayout(false);
            this.pnlGroup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvGroup)).EndInit();
            this.pnlCategory.ResumeLayout(false);
            this.pnlCategory.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvCategory)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.DataGridView dgvProducts;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtProductName;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox chkSelectAll;
        private System.Windows.Forms.LinkLabel lnkClearCategory;
        private System.Windows.Forms.LinkLabel lnkClearGroup;
        private System.Windows.Forms.Button btnExist;
        private System.Windows.Forms.DataGridView dgvCategory;
        private System.Windows.Forms.TextBox txtCategorySearch;
        private System.Windows.Forms.TextBox txtGroupFilter;
        private System.Windows.Forms.DataGridView dgvGroup;
        private System.Windows.Forms.CheckBox chkShowSelected;
        private System.Windows.Forms.Panel pnlGroup;
        private System.Windows.Forms.Panel pnlCategory;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
