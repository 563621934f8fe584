using GarveRen;
using IxmeDex.APIHandler;
using IxmeDex.Classes;
using IxmeDex.IMPEXP;
using IxmeDex.Models;
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using frmWait = LorbeDor.frmWait;

namespace IxmeDex.GUI
{
    /// <summary>
    /// Full export ("E"): every account, product and voucher of the year is sent as a packet to
    /// the other nodes. Full import ("I"): every packet the other nodes sent for the year is
    /// downloaded again and imported.
    /// </summary>
    public class frmFullImportExport : Form
    {
        readonly string mode;
        readonly SyncConfig sc;
        Label lblInfo, lblResult;
        Button btnStart;

        public frmFullImportExport(string mode, SyncConfig sc)
        {
            this.mode = mode;
            this.sc = sc;
            lblInfo = new Label { Dock = DockStyle.Top, Height = 60, Padding = new Padding(8), TextAlign = ContentAlignment.MiddleLeft };
            lblResult = new Label { Name = "lblResult", Dock = DockStyle.Fill, Padding = new Padding(8), TextAlign = ContentAlignment.MiddleLeft };
            btnStart = new Button { Text = mode == "E" ? "Export" : "Import", Width = 100 };
            btnStart.Click += (s, e) => Run();
            DialogLayout.Lay(this, "frmFullImportExport", mode == "E" ? "Full Export" : "Full Import", new Size(460, 220), lblResult, lblInfo, btnStart);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            Load += (s, e) => ShowInfo();
        }

        void ShowInfo()
        {
            string info = sc.CompanyName + ", year " + sc.CurrentYear + Environment.NewLine;
            if (!GlobalClass.CheckSyncURI())
            {
                lblInfo.Text = info + "URL not found.";
                btnStart.Enabled = false;
                return;
            }
            if (mode == "E")
                lblInfo.Text = info + "Send every account, product and voucher of the year to the other nodes.";
            else
                lblInfo.Text = info + new DownloadHandler().GetFullPacket(DownloadManager.Model(sc)) + " packet(s) of the other nodes on the sync server.";
        }

        void Run()
        {
            string result = "";
            using (frmWait fw = new frmWait("Please Wait...", Text, () =>
            {
                result = mode == "E" ? FullExport() : FullImport();
            }))
            {
                fw.ShowDialog();
            }
            lblResult.Text = result;
        }

        string FullExport()
        {
            ImportExportManager im = new ImportExportManager(sc);
            string yearPath = Path.Combine(sc.CompanyPath, "YR" + sc.CurrentYear);
            RenteZo.DbHandler db = new RenteZo.DbHandler(yearPath);
            int count = 0, failed = 0;
            try
            {
                foreach (string[] entry in new[] { new[] { "ACCT", DBF.RKACCM01, "M" }, new[] { "PROD", DBF.RKACCM21, "M" }, new[] { "TRAN", DBF.RKACCT41, "T" } })
                {
                    if (!File.Exists(Path.Combine(yearPath, entry[1] + ".DBF")))
                        continue;
                    foreach (DataRow dr in db.GetDataTable("SELECT * FROM " + entry[1]).Rows)
                    {
                        PendingUpload pu = new PendingUpload();
                        pu.PacketType = "F";
                        pu.ActionName = entry[0];
                        pu.Action = "A";
                        pu.M_Code = dr["FIELD01"].ConvertToString().Trim();
                        pu.SyncType = entry[2];
                        pu.pktFileType = "A";
                        pu.SubVoucherType = dr.Table.Columns.Contains("FIELD98") ? dr["FIELD98"].ConvertToString().Trim() : "";
                        try
                        {
                            im.ExportEntity(pu);
                            count++;
                        }
                        catch (Exception ex)
                        {
                            failed++;
                            GlobalClass.WriteLog("Full export of " + pu.ActionName + " " + pu.M_Code + " failed: " + ex.Message, LogType.Error);
                        }
                    }
                }
            }
            finally
            {
                db.Close();
            }
            int uploaded = new UploadManager(sc).UploadAll();
            return count + " exported, " + uploaded + " uploaded" + (failed > 0 ? ", " + failed + " failed (see dsync.log)" : "") + ".";
        }

        string FullImport()
        {
            UploadHandler uh = new UploadHandler();
            if (uh.FullDataImportRequestStatus(frmExport.Model(sc, "Y")) != "Y")
                return "The sync server refused the full import.";
            try
            {
                int downloaded = new DownloadManager(sc).DownloadAll();
                int imported = new ImportExportManager(sc).ImportPackets();
                return downloaded + " downloaded, " + imported + " imported.";
            }
            finally
            {
                uh.FullDataImportRequestStatus(frmExport.Model(sc, "N"));
            }
        }
    }
}
