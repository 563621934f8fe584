using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using OpenQA.Selenium;
using TaldaNor.GSTR2A.Models.Enums;

namespace TaldaNor.Forms
{
    /// <summary>
    /// Logs in to the GST portal in the browser MR drives: the user types the user name and
    /// password (filled from the stored ones) and the captcha shown from the portal's page.
    /// On success MR.status is Success and MR.Username/MR.Password hold what was typed.
    /// </summary>
    public partial class frmLogin : Form
    {
        public frmLogin()
        {
            InitializeComponent();
            btnRefresh.Image = Properties.Resources.icons8_refresh_24;
        }

        private void frmLogin_Load(object sender, EventArgs e)
        {
            MR.status = (int)ResultCode.Failure;
            txtUserName.Text = MR.Username;
            txtPassword.Text = MR.Password;

            WithWaitCursor(() =>
            {
                if (!string.IsNullOrWhiteSpace(MR.Selectors.LoginUrl))
                {
                    MR.gstr2aHelper.Driver.Navigate().GoToUrl(MR.Selectors.LoginUrl);
                }
                LoadCaptcha();
            }, "Could not open the login page.", "Login page");
        }

        // Runs a step on the portal's page under the wait cursor; a failure shows error and is logged as what.
        private void WithWaitCursor(Action step, string error, string what)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                step();
            }
            catch (Exception ex)
            {
                lblError.Text = error;
                Utils.Log(MR.LogFile, $"Error :: {what} :: {ex.Message}");
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void LoadCaptcha()
        {
            var img = MR.gstr2aHelper.Driver.FindElement(By.CssSelector(MR.Selectors.CaptchaImg));
            var shot = ((ITakesScreenshot)img).GetScreenshot();
            var old = picCaptcha.Image;
            picCaptcha.Image = Image.FromStream(new MemoryStream(shot.AsByteArray));
            if (old != null) old.Dispose();
            txtCaptcha.Text = string.Empty;
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            WithWaitCursor(() =>
            {
                MR.gstr2aHelper.BtnClick(MR.Selectors.CaptchaRefreshBtn);
                System.Threading.Thread.Sleep(1000);
                LoadCaptcha();
            }, "Could not refresh the captcha.", "Captcha");
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtUserName.Text) || string.IsNullOrWhiteSpace(txtPassword.Text) || string.IsNullOrWhiteSpace(txtCaptcha.Text))
            {
                lblError.Text = "Enter the user name, the password and the captcha.";
                return;
            }

            try
            {
                Cursor = Cursors.WaitCursor;
                lblError.Text = string.Empty;
                var driver = MR.gstr2aHelper.Driver;
                Fill(driver, MR.Selectors.UserNameTxt, txtUserName.Text.Trim());
                Fill(driver, MR.Selectors.PasswordTxt, txtPassword.Text);
                Fill(driver, MR.Selectors.CaptchaTxt, txtCaptcha.Text.Trim());
                MR.gstr2aHelper.BtnClick(MR.Selectors.LoginBtn);

                if (MR.gstr2aHelper.CheckIfElementExists(MR.Selectors.ProfileDropDown))
                {
                    MR.Username = txtUserName.Text.Trim();
                    MR.Password = txtPassword.Text;
                    MR.status = (int)ResultCode.Success;
                    DialogResult = DialogResult.OK;
                    Close();
                    return;
                }

                var msg = string.IsNullOrWhiteSpace(MR.Selectors.LoginErrorMsg) ? "" : MR.gstr2aHelper.GetText(MR.Selectors.LoginErrorMsg);
                lblError.Text = string.IsNullOrWhiteSpace(msg) ? "Login failed. Check the details and the captcha." : msg;
                Utils.Log(MR.LogFile, $"Info :: Login failed :: {lblError.Text}");
                LoadCaptcha();
            }
            catch (Exception ex)
            {
                lblError.Text = "Login failed: " + ex.Message;
                Utils.Log(MR.LogFile, $"Error :: Login :: {ex.Message}");
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private static void Fill(IWebDriver driver, string css, string text)
        {
            var elem = driver.FindElement(By.CssSelector(css));
            elem.Clear();
            elem.SendKeys(text);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
