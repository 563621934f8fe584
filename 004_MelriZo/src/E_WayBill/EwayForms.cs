using MelriZo.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace MelriZo.E_WayBill
{
    /// <summary>The grid and buttons the e-way bill result forms share, styled as frmCancelEway's.</summary>
    internal static class EwayFormLayout
    {
        public static DataGridView Grid(Form form, string title, object dataSource)
        {
            form.Text = title;
            form.ClientSize = new Size(683, 329);
            form.StartPosition = FormStartPosition.CenterScreen;
            form.KeyPreview = true;
            form.KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape) form.Close(); };
            DataGridView grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                ReadOnly = true,
                RowHeadersVisible = false,
                BackgroundColor = Color.White,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                Font = new Font("Calibri", 11.25f, FontStyle.Bold, GraphicsUnit.Point, 0)
            };
            grid.ColumnHeadersDefaultCellStyle.BackColor = SystemColors.GradientActiveCaption;
            form.Controls.Add(grid);
            grid.DataSource = dataSource;
            return grid;
        }

        public static void Button(Form form, string text, EventHandler click)
        {
            Panel panel = form.Controls["panelButtons"] as Panel;
            if (panel == null)
            {
                panel = new Panel { Name = "panelButtons", Dock = DockStyle.Bottom, Height = 40 };
                form.Controls.Add(panel);
            }
            Button button = new Button { Text = text, FlatStyle = FlatStyle.Flat, AutoSize = true, Dock = DockStyle.Left, Font = new Font("Calibri", 11.25f, FontStyle.Bold, GraphicsUnit.Point, 0) };
            button.Click += click;
            panel.Controls.Add(button);
        }

        /// <summary>Names a column's header once the binding has made the column.</summary>
        public static void Header(DataGridView grid, string column, string text)
        {
            grid.DataBindingComplete += (s, e) =>
            {
                if (grid.Columns[column] != null)
                    grid.Columns[column].HeaderText = text;
            };
        }

        /// <summary>Saves a reply under SYDERIO_Upload_Result, as frmCancelEway does.</summary>
        public static void Save(Form form, string prefix, object reply)
        {
            try
            {
                string filename = prefix + DateTime.Now.ToString("dd_MM_yyyy_hh_mm_ss") + ".json";
                GlobalClass.SavePayloadToFile(filename, JsonConvert.SerializeObject(reply, Formatting.Indented), GlobalClass.SaveDirectory.SYDERIO_Upload_Result);
                MessageBox.Show($"File Saved.\n{filename}", form.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, GlobalClass.LogType.Error);
                MessageBox.Show("Error while saving error summary.", form.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }

    /// <summary>
    /// Result of an e-way bill upload: one row per document, the rejected records and the issued
    /// e-way bills in detail, and the replies saved for later use.
    /// </summary>
    public class frmUploadSummary : Form
    {
        List<EWayBillStatus> eWayBillStatusList;

        public frmUploadSummary(DataTable dtUpload, List<EWayBillStatus> eWayBillStatusList)
        {
            this.eWayBillStatusList = eWayBillStatusList;
            DataGridView grid = EwayFormLayout.Grid(this, "E-Way Bill Upload Summary", dtUpload);
            EwayFormLayout.Header(grid, "Success", "Status");
            EwayFormLayout.Header(grid, "DocumentNo", "Document No");
            EwayFormLayout.Header(grid, "EwayBillNo", "E-Way Bill No");
            EwayFormLayout.Header(grid, "EwayBillDate", "E-Way Bill Date");
            EwayFormLayout.Header(grid, "ValidUpto", "Valid Upto");
            EwayFormLayout.Header(grid, "Errorcode", "Error Code");
            EwayFormLayout.Header(grid, "ErrorDescription", "Error Description");
            EwayFormLayout.Button(this, "Save Information For Later Use", (s, e) => EwayFormLayout.Save(this, "Summary_", this.eWayBillStatusList));
            EwayFormLayout.Button(this, "View Uploaded Details", (s, e) => new frmViewUploadedDetails(Collect(false)).ShowDialog());
            EwayFormLayout.Button(this, "View Error in Detail", (s, e) => new frmViewErrors(Collect(true)).ShowDialog());
        }

        /// <summary>The rejected records (errors) or the issued e-way bills of all documents, in one table.</summary>
        DataSet Collect(bool errors)
        {
            DataSet ds = new DataSet();
            Wewb wewb = new Wewb();
            foreach (EWayBillStatus status in eWayBillStatusList)
            {
                DataTable dt = errors ? wewb.GenerateDataTableFromJson(status.ewb_Response) : wewb.GenerateDataTableFromJson_UploadedDetails(status.ewb_Response);
                if (dt == null) continue;
                if (ds.Tables.Count == 0) ds.Tables.Add(dt);
                else ds.Tables[0].Merge(dt);
            }
            return ds;
        }
    }

    /// <summary>Rejected records of an e-way bill upload.</summary>
    public class frmViewErrors : Form
    {
        public frmViewErrors(DataSet dsErrors)
        {
            DataGridView grid = EwayFormLayout.Grid(this, "E-Way Bill - View Error Data", dsErrors.Tables.Count > 0 ? dsErrors.Tables[0] : null);
            EwayFormLayout.Header(grid, "Errormessage", "Error Description");
            grid.DefaultCellStyle.ForeColor = Color.Red;
        }
    }

    /// <summary>E-way bills issued by an upload.</summary>
    public class frmViewUploadedDetails : Form
    {
        public frmViewUploadedDetails(DataSet dsUploaded)
        {
            EwayFormLayout.Grid(this, "E-Way Bill - Uploaded Details", dsUploaded.Tables.Count > 0 ? dsUploaded.Tables[0] : null);
        }
    }

    /// <summary>Result of a vehicle update: 0 the error, 1 the new validity.</summary>
    public class frmUpdateVehicle : Form
    {
        public frmUpdateVehicle(DataTable dtUpdateVehicle, int isReturnUpload)
        {
            DataGridView grid = EwayFormLayout.Grid(this, "Update Vehicle No E-way Bill Details", dtUpdateVehicle);
            EwayFormLayout.Header(grid, "Success", "Status");
            EwayFormLayout.Header(grid, "Errorcode", "Error Code");
            EwayFormLayout.Header(grid, "ErrorDescription", "Error Description");
            EwayFormLayout.Header(grid, "EwayBillNo", "E-Way Bill No");
            EwayFormLayout.Header(grid, "ValidUpto", "Valid Upto");
            EwayFormLayout.Header(grid, "vehUpdDate", "Vehicle Update Date");
            EwayFormLayout.Button(this, "Save Information For Later Use", (s, e) => EwayFormLayout.Save(this, "UpdateVehicle_", Wewb_UploadResponse.EwayResponseModel_UpdateVehicle));
        }
    }

    /// <summary>Result of an extension of validity: 0 the error, 1 the new validity.</summary>
    public class frmExtendValidity : Form
    {
        public frmExtendValidity(DataTable dtExtendValidity, int isReturnUpload)
        {
            DataGridView grid = EwayFormLayout.Grid(this, "Extend Validity E-way Bill Details", dtExtendValidity);
            EwayFormLayout.Header(grid, "Errorcode", "Error Code");
            EwayFormLayout.Header(grid, "ErrorDescription", "Error Description");
            EwayFormLayout.Header(grid, "ValidUpto", "Valid Upto");
            EwayFormLayout.Header(grid, "vehUpdDate", "Updated Date");
            EwayFormLayout.Button(this, "Save Information For Later Use", (s, e) => EwayFormLayout.Save(this, "ExtendValidity_", Wewb_UploadResponse.EwayResponseModel_ExtendValidity));
        }
    }
}
