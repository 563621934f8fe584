using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.VisualBasic;
using Td = Telegram.Td;
using TdApi = Telegram.Td.Api;

namespace TalraVex
{
    /// <summary>
    /// Drives TDLib for one Telegram account: logs it in by its mobile number and the login code Telegram
    /// sends to its app, finds the receiver by mobile number (imported as a contact), sends a text or a
    /// document to the private chat, and logs out. The TDLib database is &lt;sessionBasePath&gt;\td_miracle.
    /// </summary>
    public class TelegramHelper
    {
        // The program's Telegram API id and hash are not in the sources: placeholders.
        private const int ApiId = 0;
        private const string ApiHash = "TELEGRAM_API_HASH";
        private const int TimeOut = 30000;

        protected readonly string mobileNo;
        protected readonly string databasePath;
        private readonly object sync = new object();
        private Td.Client client;
        private TdApi.AuthorizationState authState;

        public string LastError { get; protected set; } = "";

        public TelegramHelper(string mobileNo, string sessionBasePath)
        {
            this.mobileNo = mobileNo;
            databasePath = Path.Combine(sessionBasePath, "td_miracle");
        }

        /// <summary>
        /// Logs the account in; when Telegram asks for the login code, the user types it in a dialog.
        /// </summary>
        public bool LogIn()
        {
            LastError = "";
            try
            {
                TdApi.AuthorizationState state = StartLogIn();
                while (state is TdApi.AuthorizationStateWaitCode)
                {
                    string code = Interaction.InputBox((LastError == "" ? "" : LastError + Environment.NewLine)
                        + "Telegram login code for " + mobileNo + ":", "Telegram Login", "");
                    if (String.IsNullOrWhiteSpace(code))
                    {
                        LastError = "Login code is not entered.";
                        break;
                    }
                    try
                    {
                        state = CheckCode(state, code);
                    }
                    catch (Exception ex)
                    {
                        LastError = ex.Message;
                    }
                }
                if (state is TdApi.AuthorizationStateReady)
                {
                    LastError = "";
                    return true;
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
            return false;
        }

        public bool IsConnected()
        {
            return client != null && authState is TdApi.AuthorizationStateReady;
        }

        /// <summary>
        /// msgType 1 sends msg as text; any other sends the file msg names as a document.
        /// Returns "1" when sent, else the error text.
        /// </summary>
        public string SendTelegram(int msgType, string mobileNo, string msg)
        {
            LastError = "";
            try
            {
                if (!(Open() is TdApi.AuthorizationStateReady))
                {
                    throw new Exception("Please first login in telegram.");
                }
                var imported = (TdApi.ImportedContacts)Call(new TdApi.ImportContacts(new[] { new TdApi.Contact(PhoneNumber(mobileNo), mobileNo, "", null, 0) }));
                if (imported.UserIds.Length == 0 || imported.UserIds[0] == 0)
                {
                    throw new Exception("Mobile number " + mobileNo + " is not registered in Telegram.");
                }
                var chat = (TdApi.Chat)Call(new TdApi.CreatePrivateChat(imported.UserIds[0], false));

                TdApi.InputMessageContent content;
                if (msgType == 1)
                {
                    content = new TdApi.InputMessageText(new TdApi.FormattedText(msg, null), false, true);
                }
                else
                {
                    if (!File.Exists(msg))
                    {
                        throw new Exception("File not found: " + msg);
                    }
                    content = new TdApi.InputMessageDocument(new TdApi.InputFileLocal(Path.GetFullPath(msg)), null, false, null);
                }
                Call(new TdApi.SendMessage(chat.Id, 0, 0, null, null, content));
                return "1";
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return ex.Message;
            }
        }

        /// <summary>
        /// Logs the account out of Telegram (its session ends) and closes TDLib.
        /// </summary>
        public void LogOut()
        {
            Open();
            Call(new TdApi.LogOut());
            WaitState(null);
        }

        /// <summary>
        /// Starts TDLib when it is not running and gives the phone number when it asks for one; returns the
        /// authorization state it then waits in.
        /// </summary>
        protected TdApi.AuthorizationState StartLogIn()
        {
            TdApi.AuthorizationState state = Open();
            if (state is TdApi.AuthorizationStateWaitPhoneNumber)
            {
                Call(new TdApi.SetAuthenticationPhoneNumber(PhoneNumber(mobileNo), null));
                state = WaitState(state);
            }
            return state;
        }

        protected TdApi.AuthorizationState CheckCode(TdApi.AuthorizationState state, string code)
        {
            Call(new TdApi.CheckAuthenticationCode(code.Trim()));
            return WaitState(state);
        }

        protected TdApi.AuthorizationState Open()
        {
            lock (sync)
            {
                if (client == null)
                {
                    authState = null;
                    client = Td.Client.Create(new Handler(OnUpdate));
                    Td.Client running = client;
                    new Thread(() => running.Run()) { IsBackground = true }.Start();
                }
            }
            return WaitState(null);
        }

        protected void Close()
        {
            try
            {
                if (client != null)
                {
                    Call(new TdApi.Close());
                    WaitState(null);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Waits until TDLib is ready, closed, or waits for the user (phone number, code), and the state is
        /// another than the one given.
        /// </summary>
        protected TdApi.AuthorizationState WaitState(TdApi.AuthorizationState from)
        {
            lock (sync)
            {
                DateTime end = DateTime.Now.AddMilliseconds(TimeOut);
                while (authState == null || authState == from || authState is TdApi.AuthorizationStateWaitTdlibParameters
                    || authState is TdApi.AuthorizationStateWaitEncryptionKey || authState is TdApi.AuthorizationStateLoggingOut
                    || authState is TdApi.AuthorizationStateClosing)
                {
                    int left = (int)(end - DateTime.Now).TotalMilliseconds;
                    if (left <= 0)
                    {
                        throw new TimeoutException("Telegram is not responding.");
                    }
                    Monitor.Wait(sync, left);
                }
                return authState;
            }
        }

        /// <summary>
        /// Sends a request to TDLib and waits for its answer; a TDLib error is thrown with its message.
        /// </summary>
        protected TdApi.BaseObject Call(TdApi.Function function)
        {
            Td.Client running = client;
            if (running == null)
            {
                throw new Exception("Please first login in telegram.");
            }
            TdApi.BaseObject result = null;
            ManualResetEvent done = new ManualResetEvent(false);
            running.Send(function, new Handler(r =>
            {
                result = r;
                done.Set();
            }));
            if (!done.WaitOne(TimeOut))
            {
                throw new TimeoutException("Telegram is not responding.");
            }
            if (result is TdApi.Error)
            {
                throw new Exception(((TdApi.Error)result).Message);
            }
            return result;
        }

        private void OnUpdate(TdApi.BaseObject update)
        {
            var u = update as TdApi.UpdateAuthorizationState;
            if (u == null)
            {
                return;
            }
            if (u.AuthorizationState is TdApi.AuthorizationStateWaitTdlibParameters)
            {
                client.Send(new TdApi.SetTdlibParameters(new TdApi.TdlibParameters
                {
                    DatabaseDirectory = databasePath,
                    ApiId = ApiId,
                    ApiHash = ApiHash,
                    SystemLanguageCode = "en",
                    DeviceModel = "Desktop",
                    ApplicationVersion = typeof(TelegramHelper).Assembly.GetName().Version.ToString()
                }), new Handler(OnSetupResult));
            }
            else if (u.AuthorizationState is TdApi.AuthorizationStateWaitEncryptionKey)
            {
                client.Send(new TdApi.CheckDatabaseEncryptionKey(new byte[0]), new Handler(OnSetupResult));
            }
            lock (sync)
            {
                authState = u.AuthorizationState;
                if (authState is TdApi.AuthorizationStateClosed)
                {
                    client = null;
                }
                Monitor.PulseAll(sync);
            }
        }

        // TDLib refused its parameters or database: nothing more can be done with it
        private void OnSetupResult(TdApi.BaseObject result)
        {
            if (result is TdApi.Error)
            {
                LastError = ((TdApi.Error)result).Message;
                client.Send(new TdApi.Close(), null);
            }
        }

        /// <summary>
        /// The number in international form; a ten-digit number is an Indian mobile number.
        /// </summary>
        protected static string PhoneNumber(string number)
        {
            string digits = new string((number ?? "").Where(Char.IsDigit).ToArray());
            return "+" + (digits.Length == 10 ? "91" + digits : digits);
        }

        private class Handler : Td.ClientResultHandler
        {
            private readonly Action<TdApi.BaseObject> onResult;

            public Handler(Action<TdApi.BaseObject> onResult)
            {
                this.onResult = onResult;
            }

            public void OnResult(TdApi.BaseObject obj)
            {
                onResult(obj);
            }
        }
    }
}
