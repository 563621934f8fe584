/*
 * Automates a browser through GSTR2AHelper to sign out of a returns dashboard, or to sign in
 * there, pick a year and month, download a GSTR-2A report and hand the file to BelneBex.MR for
 * processing. GSTR2A is the single entry point: command 1 ends the session, command 0 rebuilds the
 * helper with a new download folder, and command 6 runs the login check, period selection and
 * download clicks and then calls Download. All state is kept in static fields, so the browser
 * helper, credentials, download folder and last status carry over from one call to the next. Long
 * steps run as workers inside WaitFrm, which shows a modal wait form and exposes it through fw so
 * the steps can update its message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using TaldaNor.GSTR2A;
using TaldaNor.GSTR2A.Models;
using OpenQA.Selenium;
using TaldaNor.GSTR2A.Models.Enums;
using System.IO;
using BelneBex;
using System.Windows.Forms;
using LorbeDor;
using TaldaNor.Forms;

namespace TaldaNor
{
    public class MR
    {
        #region Variables
        /// <summary>
        /// Created on the first non-logout call and reused by later calls; null means there is no
        /// open browser session, and logout disposes it and sets it back to null.
        /// </summary>
        internal static GSTR2AHelper gstr2aHelper = null;
        /// <summary>
        /// Result of the current command; the WaitFrm workers and Download return nothing and
        /// report through this field, and GSTR2A returns it once the wait form has closed.
        /// </summary>
        internal static int status = 0;
        internal static GSTR2ASelectors Selectors = null;
        internal static string frmStatus = string.Empty;
        /// <summary>
        /// Username and Password are reloaded from the credentials file at the start of every
        /// non-logout call, and are saved back only after the dashboard reports a signed-in
        /// profile.
        /// </summary>
        internal static string Username = string.Empty;
        internal static string Password = string.Empty;
        internal static string _LastErr = string.Empty;
        /// <summary>
        /// Folder the browser downloads into; Download deletes everything in it before each
        /// download and then treats its newest file as the report.
        /// </summary>
        internal static string DefaultDownloadDirectory = string.Empty;
        internal static string LogFile = string.Empty;
        /// <summary>
        /// The period string passed as arg, used as a prefix when Download renames the downloaded
        /// file.
        /// </summary>
        internal static string YearMonthName = string.Empty;
        /// <summary>
        /// Number of extra 5-second checks for the years dropdown after login, so the wait can grow
        /// by about 15 seconds.
        /// </summary>
        internal const int RETRYCOUNT = 3;
        private static int counter = 0;
        /// <summary>
        /// The wait form currently on screen, set by WaitFrm; code that calls fw.ChangeMessage must
        /// run inside a WaitFrm worker.
        /// </summary>
        internal static frmWait fw = null;
        #endregion

        public static int GSTR2A(GSTR2ASelectors selectors, int cmd, string arg = null, string yearPath = null, string exportPath = null, string gstn = null, string cmpPath = null, int isHeaded = 0)
        {
            // Selectors are replaced on every call, while the log path is worked out only once,
            // next to the executable; if that fails it stays empty and the next call tries again.
            Selectors = selectors;
            if (string.IsNullOrWhiteSpace(LogFile))
            {
                try
                {
                    LogFile = Path.Combine(Application.StartupPath, "GSTR2A-Log.txt");
                }
                catch { }
            }
            //cmd: 0 = set download dir, 1 = logout, 6 = download
            //arg: if cmd = 0, then download dir, else navigationDate
            //yearPath: ledger file path
            //exportPath: tCalcDB file path
            //gstn = DealerGSTIN
            //cmpPath: user/mdb path
            //returns: 1 if success, 0 for an unknown command, else a negative code


            if (cmd == 1)
            {
                // Logout starts from Success, so it reports success even when the profile menu
                // cannot be found or clicked.
                status = (int)ResultCode.Success;

                // With no helper there is no session to close.
                if (gstr2aHelper == null)
                {
                    Utils.Log(LogFile, $"Info :: GSTR2AHelper is already null");
                    return status;
                }

                try
                {
                    WaitFrm(() =>
                    {
                        if (!gstr2aHelper.CheckIfElementExists(Selectors.ProfileDropDown))
                        {
                            status = (int)ResultCode.Success;
                        }

                        if (gstr2aHelper.BtnClick(Selectors.ProfileDropDown) && gstr2aHelper.BtnClick(Selectors.LogoutLink))
                        {
                            status = (int)ResultCode.Success;
                        }
                    }, "Logging out...");

                    // The helper is disposed and cleared whether or not the logout clicks worked,
                    // so the next download command starts a new browser.
                    gstr2aHelper.Dispose();
                    gstr2aHelper = null;
                    return status;
                }
                catch (Exception ex)
                {
                    // Even on an exception the browser is disposed and Success is returned, so
                    // callers always treat logout as complete.
                    gstr2aHelper.Dispose();
                    gstr2aHelper = null;
                    Utils.Log(LogFile, $"Error :: Error Logging Out");
                    return (int)ResultCode.Success;
                }
            }
            else
            {
                // Only the first stored entry is used; a missing or unreadable credentials file
                // leaves both values empty.
                var userpass = Utils.GetUserNameAndPassword(cmpPath);
                if (userpass != null && userpass.Count > 0)
                {
                    var first = userpass.First();
                    Username = first.Key;
                    Password = first.Value;
                }
                else
                {
                    Username = string.Empty;
                    Password = string.Empty;
                }

                try
                {
                    if (gstr2aHelper == null)
                    {
                        // The download folder defaults to a GSTR2A subfolder of the temp
                        // directory, created once; if creating it fails, the error is ignored.
                        if (string.IsNullOrWhiteSpace(DefaultDownloadDirectory))
                        {
                            try
                            {
                                DefaultDownloadDirectory = Path.Combine(Path.GetTempPath(), $"GSTR2A");
                                Directory.CreateDirectory(DefaultDownloadDirectory);
                            }
                            catch { }
                        }

                        // The helper gets a 30-minute TimeSpan, a profile folder named gstr2a-ff
                        // beside the executable, the download folder and the isHeaded flag.
                        WaitFrm(() =>
                        {
                            gstr2aHelper = new GSTR2AHelper(new TimeSpan(0, 30, 0), Path.Combine(Application.StartupPath, "gstr2a-ff"), DefaultDownloadDirectory, isHeaded);
                        }, "Setting things up...");

                        // A helper that is still null after the worker means the browser could not
                        // be started, so the command stops with InitFailed.
                        if (gstr2aHelper == null)
                        {
                            MessageBox.Show("Connection to the browser failed.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            Utils.Log(LogFile, $"Error :: Connection to browser failed.");
                            return (int)ResultCode.InitFailed;
                        }
                    }

                    switch (cmd)
                    {
                        // If the block above has just created a helper, it is disposed here and a
                        // new one is built with arg as the download folder; isHeaded is not passed
                        // on this path.
                        case 0:
                            if (gstr2aHelper != null)
                            {
                                gstr2aHelper.Dispose();
                            }

                            DefaultDownloadDirectory = arg;
                            gstr2aHelper = new GSTR2AHelper(new TimeSpan(0, 30, 0), Path.Combine(Application.StartupPath, "gstr2a-ff"), DefaultDownloadDirectory);
                            return (int)ResultCode.Success;
                        case 6:
                            // When the profile dropdown is missing the user is not signed in, so
                            // the login dialog is shown; everything after this point depends on
                            // status being Success.
                            if (!gstr2aHelper.CheckIfElementExists(Selectors.ProfileDropDown))
                            {
                                frmLogin frmLogin = new frmLogin();
                                frmLogin.ShowDialog();
                            }
                            else
                            {
                                status = (int)ResultCode.Success;
                            }
                            WaitFrm(() =>
                            {
                                if (status == (int)ResultCode.Success)
                                {
                                    // Credentials are written back only when both are non-blank,
                                    // so a failed or empty load does not overwrite the saved file.
                                    if (!string.IsNullOrWhiteSpace(Username) && !string.IsNullOrWhiteSpace(Password))
                                    {
                                        fw.ChangeMessage("Storing creds...");
                                        Utils.SaveUserNameAndPassword(cmpPath, Username, Password);
                                    }

                                    fw.ChangeMessage("Verifying creds...");
                                    Thread.Sleep(5000);
                                    // If the years dropdown is not on the page yet, the first
                                    // browser window is brought to the front and the dashboard
                                    // link and the file-return label are clicked, with fixed
                                    // pauses for the page to load.
                                    var found = gstr2aHelper.CheckIfElementExists(Selectors.YearsDDL);
                                    if (!found)
                                    {
                                        gstr2aHelper.Driver.SwitchTo().Window(gstr2aHelper.Driver.WindowHandles[0]);
                                        fw.ChangeMessage("Navigating to returns dashoard...");
                                        gstr2aHelper.BtnClick(Selectors.RetDashUrl);
                                        Thread.Sleep(7000);
                                        gstr2aHelper.BtnClick(Selectors.LblFileReturn);
                                        Thread.Sleep(5000);
                                    }
                                    counter = 0;
                                    while (counter < RETRYCOUNT && !found)
                                    {
                                        found = gstr2aHelper.CheckIfElementExists(Selectors.YearsDDL);
                                        if (found) { break; }
                                        Thread.Sleep(5000);
                                        counter++;
                                    }

                                    var input = arg;
                                    // arg must have at least 6 characters; GetYearAndMonthIndex
                                    // turns it into dropdown positions and returns -1 for a year
                                    // or month it cannot find, which ends the command with
                                    // Failure.
                                    if (input.Length >= 6)
                                    {
                                        var indices = GetYearsAndMonths().GetYearAndMonthIndex(input);
                                        if (indices[0] == -1 || indices[1] == -1)
                                        {
                                            status = (int)ResultCode.Failure;
                                            MessageBox.Show($"Passed year and month wasn't correct / available! Passed value: {input}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            return;
                                        }
                                        var (year, month) = (indices[0], indices[1]);
                                        // The year is set before the month because the month list
                                        // depends on the chosen year, as GetYearsAndMonths shows
                                        // by reading the months again after each year selection.
                                        gstr2aHelper.SelectDDLByIndex(Selectors.YearsDDL, year);
                                        Thread.Sleep(100);
                                        gstr2aHelper.SelectDDLByIndex(Selectors.MonthsDDL, month);
                                        Thread.Sleep(100);
                                        gstr2aHelper.BtnClick(Selectors.SearchBtn);

                                        fw.ChangeMessage("Searching...");
                                        Thread.Sleep(5000);                                       
                                        // When several dashboard download buttons match, the first
                                        // one whose text is exactly "DOWNLOAD" is clicked; with a
                                        // single match the selector is clicked directly. In both
                                        // cases the first element is scrolled into view first.
                                        ReadOnlyCollection<IWebElement> elems = gstr2aHelper.Driver.FindElements(By.CssSelector(Selectors.DownloadGSTR2ADashBtn));
                                        gstr2aHelper.ExecJS("arguments[0].scrollIntoView(true)", elems[0]);
                                        if (elems.Count > 1)
                                        {
                                            Thread.Sleep(500);
                                            for (int i = 0; i < elems.Count; i++)
                                            {
                                                if (elems[i].Text == "DOWNLOAD")
                                                {
                                                    elems[i].Click();
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            Thread.Sleep(500);
                                            gstr2aHelper.BtnClick(Selectors.DownloadGSTR2ADashBtn);
                                        }

                                        fw.ChangeMessage("Preparing for download...");
                                        Thread.Sleep(5000);
                                        // The period is stored before Download runs so the saved
                                        // file can be renamed with it.
                                        YearMonthName = arg;
                                        Download(exportPath, yearPath, gstn);
                                    }
                                    else
                                    {
                                        MessageBox.Show($"Passed year and month wasn't correct! Passed value: {input}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        status = (int)ResultCode.Failure;
                                    }
                                }
                                else
                                {
                                    MessageBox.Show($"Login Error", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    status = (int)ResultCode.Failure;
                                }

                            }, "Starting download process...");

                            return status;

                        // Unknown commands return 0 without changing status, although the helper
                        // may already have been created above.
                        default:
                            return 0;
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged with its stack trace and shown to the user, and the
                    // command returns Failure.
                    Utils.Log(LogFile, $"Error :: {ex.Message}\n{ex.StackTrace}");
                    MessageBox.Show($"Something went wrong! Error: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return (int)ResultCode.Failure;
                }
            }
        }

        /// <summary>
        /// Downloads the generated report and passes it to BelneBex for processing, setting status
        /// as it goes. It must run inside a WaitFrm worker because it updates fw, and its outcome
        /// is reported only through status.
        /// </summary>
        private static void Download(string exportPath, string yearPath, string gstn)
        {
            // The folder is emptied so that the newest file afterwards is this download; the try
            // surrounds the whole loop, so one failed delete stops the deletes still left.
            try
            {
                fw.ChangeMessage("Cleaning temp...");
                var files = Directory.GetFiles(DefaultDownloadDirectory);
                foreach (var file in files)
                {
                    File.Delete(file);
                }
            }
            catch { }

            gstr2aHelper.BtnClick(Selectors.DownloadBtn);
            fw.ChangeMessage("Checking if report is generated...");
            Thread.Sleep(3000);

            // If DownloadFlag is present, a generated report can be downloaded; if not, the alert
            // text in the else branch decides the result.
            if (gstr2aHelper.CheckIfElementExists(Selectors.DownloadFlag))
            {
                var lastDownloaded = gstr2aHelper.GetText(Selectors.AlertSuccess);
                // The text before the first period, from just after "on ", is cut out, "at " is
                // removed and slashes become dashes, so "...on DD/MM/YYYY at hh:mm." becomes
                // "DD-MM-YYYY hh:mm".
                var detIndex = lastDownloaded.IndexOf("on ");

                var last = lastDownloaded.Split('.')[0].Substring(detIndex + 3).Replace("at ", "").Replace('/', '-');
                Utils.Log(LogFile, $"Info :: Last downloaded at: {last}");

                // The main window is remembered so control can return to it after any pop-up
                // windows are closed.
                var mainWindow = gstr2aHelper.Driver.CurrentWindowHandle;

                if(gstr2aHelper.BtnClick(Selectors.DownloadFlag))
                {                
                    fw.ChangeMessage("Downloading report...");
                    Thread.Sleep(10000);

                    if (gstr2aHelper.Driver.WindowHandles.Count > 1)
                    {
                        // Each extra window is closed with a 500 ms implicit wait, and the
                        // original wait is restored afterwards; an error on one window is ignored
                        // and the others are still closed.
                        gstr2aHelper.Driver.WindowHandles.Where(w => w != mainWindow).ToList().ForEach(w =>
                        {
                            try
                            {
                                var origWait = gstr2aHelper.Driver.Manage().Timeouts().ImplicitWait;
                                gstr2aHelper.Driver.Manage().Timeouts().ImplicitWait = TimeSpan.FromMilliseconds(500);
                                gstr2aHelper.Driver.SwitchTo().Window(w);
                                gstr2aHelper.Driver.Close();
                                gstr2aHelper.Driver.Manage().Timeouts().ImplicitWait = origWait;
                            }
                            catch { }
                        });

                        gstr2aHelper.Driver.SwitchTo().Window(mainWindow);

                        // If the pop-up produced no file, DownloadBtn is clicked again to ask for
                        // a new generation, and the alert text turns into GenAccepted or Failure.
                        // This re-request happens only on the path where extra windows opened.
                        if (Directory.GetFiles(DefaultDownloadDirectory).Length == 0)
                        {

                            if (gstr2aHelper.BtnClick(Selectors.DownloadBtn))
                            {
                                Thread.Sleep(2000);

                                if (gstr2aHelper.CheckIfElementExists(Selectors.AlertMessage) && gstr2aHelper.CheckIfTextContentExists(Selectors.AlertMessage, "process may take upto 20 minutes"))
                                {
                                    MessageBox.Show("Your request for generation has been accepted kindly wait for 20 min.", "File Generation Started", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    status = (int)ResultCode.GenAccepted;
                                }
                                else if (gstr2aHelper.CheckIfElementExists(Selectors.AlertMessage) && gstr2aHelper.CheckIfTextContentExists(Selectors.AlertMessage, "File Generation is in progress"))
                                {
                                    MessageBox.Show("File Generation is in progress, please try after sometime.", "Please Wait", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    status = (int)ResultCode.Failure;
                                }
                                else
                                {
                                    MessageBox.Show("Something went wrong!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    status = (int)ResultCode.Failure;
                                }
                            }
                            else
                            {
                                MessageBox.Show("Something went wrong!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                status = (int)ResultCode.Failure;
                            }

                            return;
                        }
                    }


                    DirectoryInfo d = new DirectoryInfo(DefaultDownloadDirectory);
                    FileInfo[] Files = d.GetFiles();

                    var result = (int)ResultCode.Failure;

                    fw.ChangeMessage("Waiting for download to complete...");
                    // The loop polls every 500 ms while any recently written file has an extension
                    // containing "part", which treats such files as downloads still in progress.
                    while (Files.Where(x => (IsInRecentMinutes(x.LastWriteTimeUtc)
                        && new FileInfo(x.FullName).Extension.Contains("part"))
                    ).Count() > 0)
                    {
                        Thread.Sleep(500);
                        Files = d.GetFiles();
                    }

                    // If no file was written in the recent window, nothing from this download
                    // arrived, so status is set to Failure.
                    if (Files.Where(x => IsInRecentMinutes(x.LastWriteTimeUtc)).Count() <= 0)
                    {
                        MessageBox.Show("Can not find the downloaded file. Try again later.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        status = result;
                        return;
                    }

                    fw.ChangeMessage("Fetching file from disk...");
                    Thread.Sleep(1000);
                    d = new DirectoryInfo(DefaultDownloadDirectory);
                    Files = d.GetFiles();

                    if (Files.Length > 0)
                    {
                        // The newest file is renamed with the period prefix; for example, with arg
                        // "X" the file report.json becomes X-report.json in the same folder.
                        var latestFile = Files.OrderByDescending(f => f.LastWriteTimeUtc).FirstOrDefault();

                        if (latestFile != null)
                        {
                            var newFloc = Path.Combine(latestFile.DirectoryName, YearMonthName + "-" + latestFile.Name);
                            fw.ChangeMessage("Moving file...");
                            File.Move(latestFile.FullName, newFloc);

                            fw.ChangeMessage("Processing file...");
                            // The value returned by BelneBex becomes the command's status; if no
                            // file is found, status stays at Failure.
                            result = BelneBex.MR.GenerateDBFFromGSTR2AJson_New(exportPath, gstn, yearPath, null, newFloc);
                        }
                    }
                    status = result;
                }
            }
            else
            {
                // Without the download flag the portal has no file ready. A "process may take upto
                // 20 minutes" alert means a new generation was accepted; any other outcome is
                // reported as Failure.
                if (gstr2aHelper.CheckIfElementExists(Selectors.AlertMessage) && gstr2aHelper.CheckIfTextContentExists(Selectors.AlertMessage, "process may take upto 20 minutes"))
                {
                    MessageBox.Show("Your request for generation has been accepted kindly wait for 20 min.", "File Generation Started", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    status = (int)ResultCode.GenAccepted;
                }
                else if (gstr2aHelper.CheckIfElementExists(Selectors.AlertMessage) && gstr2aHelper.CheckIfTextContentExists(Selectors.AlertMessage, "File generation is in progress"))
                {
                    MessageBox.Show("File Generation is in progress, please try after sometime.", "Please Wait", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    status = (int)ResultCode.Failure;
                }
                else
                {
                    MessageBox.Show("Something went wrong!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    status = (int)ResultCode.Failure;
                }
            }            
        }

        /// <summary>
        /// Builds the list of years and months by selecting each year by index and reading the
        /// month dropdown it fills. YearId and MonthId are dropdown positions, so they can be
        /// passed straight to SelectDDLByIndex, and years that cannot be selected are skipped. The
        /// year dropdown is left on the last year selected, which is why GSTR2A selects it again
        /// afterwards.
        /// </summary>
        private static List<GSTR2AYears> GetYearsAndMonths()
        {
            var ddc = new List<GSTR2AYears>();
            var years = gstr2aHelper.GetDDLItems(Selectors.YearsDDL).ToList();

            for (int i = 0; i < years.Count; i++)
            {
                var selected = gstr2aHelper.SelectDDLByIndex(Selectors.YearsDDL, i);

                if (!selected)
                {
                    continue;
                }

                var months = gstr2aHelper.GetDDLItems(Selectors.MonthsDDL).ToList();
                var yearValue = years[i];
                var item = new GSTR2AYears()
                {
                    YearId = i,
                    YearValue = yearValue,
                    Months = new List<GSTR2AMonths>()
                };

                for (int j = 0; j < months.Count; j++)
                {
                    if (months[0] == "")
                    {
                        gstr2aHelper.SelectDDLByIndex(Selectors.YearsDDL, 2);
                        return GetYearsAndMonths();
                    }
                    var monthValue = months[j];
                    item.Months.Add(new GSTR2AMonths()
                    {
                        MonthId = j,
                        MonthValue = monthValue
                    });
                }

                ddc.Add(item);
            }

            return ddc;
        }

        /// <summary>
        /// The window starts one minute before the current UTC minute and lasts two minutes. For
        /// example, at 10:05:42 it runs from 10:04:00 up to but not including 10:06:00, so it looks
        /// back between 60 and 120 seconds depending on the second.
        /// </summary>
        private static bool IsInRecentMinutes(DateTime writeTimeUtc)
        {
            var now = DateTime.UtcNow;
            var windowStart = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerMinute, DateTimeKind.Utc).AddMinutes(-1);
            return writeTimeUtc >= windowStart && writeTimeUtc < windowStart.AddMinutes(2);
        }

        /// <summary>
        /// fw is set before the form is shown, so code running while the dialog is open can update
        /// its message; ShowDialog blocks until the form closes, and after that fw points to a
        /// disposed form.
        /// </summary>
        internal static void WaitFrm(Action worker, string message = "Processing...")
        {
            using (fw = new frmWait("Please Wait...", message, worker))
            {
                fw.ShowDialog();
            }
        }
    }
}
