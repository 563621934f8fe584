using System;
using System.IO;
using System.Windows.Forms;
using LorbeDor.Class;
using LorbeDor.Model;

namespace LorbeDor
{
    /// <summary>
    /// Uploads a price-list file for the consumer app to the sync server as a "PLST" packet
    /// (chunked upload, then RenameIDPL_PLSTFile).
    /// </summary>
    public partial class FrmUpload_Pricelist : Form
    {
        public string SyncId { get; set; }
        public string NodeId { get; set; }
        public string SyncDisplayId { get; set; }
        public string CompanyPath { get; set; }
        public string CurrentYr { get; set; }

        public FrmUpload_Pricelist()
        {
            InitializeComponent();
        }

        private void FrmUpload_Pricelist_Load(object sender, EventArgs e)
        {
            lblSyncId.Text = SyncDisplayId;
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = "Price List (*.xls;*.xlsx)|*.xls;*.xlsx|All Files (*.*)|*.*";
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    txtFile.Text = ofd.FileName;
                }
            }
        }

        private void btnUpload_Click(object sender, EventArgs e)
        {
            string _FilePath = txtFile.Text.Trim();
            if (!File.Exists(_FilePath))
            {
                MessageBox.Show("Please select the price list file.", "Mobile Sync", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            PROP_Uploading pkt = new PROP_Uploading();
            pkt.SyncID = SyncId;
            pkt.NodeID = NodeId;
            pkt.YearNo = CurrentYr;
            pkt.CompanyFolderPath = CompanyPath;
            pkt.FileName = Path.GetFileName(_FilePath);
            pkt.SHA1 = GlobalClass.GetHasValue(_FilePath);
            pkt.PacketType = "PLST";
            pkt.Tnode = "";
            pkt.AppName = "C";

            string returnMsg = "";
            using (frmWait f = new frmWait("Please Wait...", "Uploading Price List", () =>
            {
                APIHandler.UploadHandler uh = new APIHandler.UploadHandler();
                uh.CmpPath = CompanyPath;
                uh.Uploading(pkt, _FilePath, ref returnMsg);
            }))
            {
                f.ShowDialog();
            }
            if (returnMsg == "Success")
            {
                MessageBox.Show("Price list uploaded.", "Mobile Sync", MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.Close();
            }
            else
            {
                MessageBox.Show("Price list not uploaded." + Environment.NewLine + returnMsg, "Mobile Sync", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
    }
}
