using System;
using System.IO;
using System.Windows.Forms;
using TdApi = Telegram.Td.Api;

namespace TalraVex
{
    /// <summary>
    /// The Telegram session of one user of the web program: kept in &lt;StartupPath&gt;\&lt;userID&gt;, and the
    /// login code is given through Authenticate instead of a dialog.
    /// </summary>
    public class TelegramHelperWEB : TelegramHelper
    {
        public TelegramHelperWEB(string mobileNo, string userID) : base(mobileNo, Path.Combine(Application.StartupPath, userID))
        {
        }

        /// <summary>
        /// Returns "1" when logged in, "2" when Telegram has sent the login code to the user's Telegram app
        /// (give it to Authenticate), else the error text.
        /// </summary>
        public new string LogIn()
        {
            LastError = "";
            try
            {
                TdApi.AuthorizationState state = StartLogIn();
                if (state is TdApi.AuthorizationStateReady)
                {
                    return "1";
                }
                if (state is TdApi.AuthorizationStateWaitCode)
                {
                    return "2";
                }
                if (LastError == "")
                {
                    LastError = "Telegram login failed.";
                }
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
            }
            Close();
            return LastError;
        }

        /// <summary>
        /// Gives the login code; returns "1" when logged in, else the error text.
        /// </summary>
        public string Authenticate(string authCode)
        {
            LastError = "";
            try
            {
                TdApi.AuthorizationState state = Open();
                if (state is TdApi.AuthorizationStateWaitCode)
                {
                    state = CheckCode(state, authCode ?? "");
                }
                if (state is TdApi.AuthorizationStateReady)
                {
                    return "1";
                }
                LastError = "Please first login in telegram.";
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
            }
            return LastError;
        }
    }
}
