// Stand-in for the client of TDLib's .NET binding (Telegram.Td.dll), the library that logs a user's own
// Telegram account in and sends its messages. It reaches no service: it keeps the account's state in the
// database folder the caller sets (session.txt: the logged-in number), writes the login code it expects to
// login_code.txt there when a phone number is set, and records each sent message in outbox/ there
// (<n>-<chat id>.txt holding the text, or <n>-<chat id>-<file name>, a copy of the document sent).
// A number's user (and private chat) id is the number's digits. Like the real library it needs its native
// libraries (zlib1, libssl-1_1, libcrypto-1_1) in the program's folder or the working directory.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using Telegram.Td.Api;

namespace Telegram.Td
{
    public interface ClientResultHandler
    {
        void OnResult(BaseObject obj);
    }

    public sealed class Client
    {
        private readonly ClientResultHandler updateHandler;
        private readonly BlockingCollection<System.Action> queue = new BlockingCollection<System.Action>();
        private AuthorizationState state;
        private string database;

        private Client(ClientResultHandler updateHandler)
        {
            this.updateHandler = updateHandler;
        }

        public static Client Create(ClientResultHandler updateHandler)
        {
            string program = Path.GetDirectoryName(Path.GetFullPath(Environment.GetCommandLineArgs()[0]));
            foreach (string lib in new[] { "zlib1.dll", "libssl-1_1.dll", "libcrypto-1_1.dll" })
            {
                if (!File.Exists(Path.Combine(program, lib)) && !File.Exists(lib))
                {
                    throw new DllNotFoundException("Unable to load DLL '" + lib + "': The specified module could not be found.");
                }
            }
            Client client = new Client(updateHandler);
            client.queue.Add(() => client.SetState(new AuthorizationStateWaitTdlibParameters()));
            return client;
        }

        public void Send(Function function, ClientResultHandler handler)
        {
            try
            {
                queue.Add(() =>
                {
                    BaseObject result;
                    try
                    {
                        result = Process(function);
                    }
                    catch (Exception ex)
                    {
                        result = new Error(500, ex.Message);
                    }
                    if (handler != null) handler.OnResult(result);
                    if (result is Ok && (function is LogOut || function is Close))
                    {
                        SetState(new AuthorizationStateClosing());
                        SetState(new AuthorizationStateClosed());
                        queue.CompleteAdding();
                    }
                });
            }
            catch (InvalidOperationException)
            {
                if (handler != null) handler.OnResult(new Error(500, "Request aborted"));
            }
        }

        // Handles the requests and sends the updates, on the caller's thread, until the client is closed.
        public void Run()
        {
            foreach (System.Action a in queue.GetConsumingEnumerable())
            {
                a();
            }
        }

        private void SetState(AuthorizationState s)
        {
            state = s;
            updateHandler.OnResult(new UpdateAuthorizationState(s));
        }

        private string DbFile(string name)
        {
            return Path.Combine(database, name);
        }

        private static string Digits(string phone)
        {
            return new string((phone ?? "").Where(char.IsDigit).ToArray());
        }

        private BaseObject Process(Function f)
        {
            if (state is AuthorizationStateClosed)
            {
                return new Error(500, "Request aborted");
            }
            if (f is SetTdlibParameters p && state is AuthorizationStateWaitTdlibParameters)
            {
                if (p.Parameters == null || string.IsNullOrWhiteSpace(p.Parameters.DatabaseDirectory))
                    return new Error(400, "Parameters are invalid");
                database = Directory.CreateDirectory(p.Parameters.DatabaseDirectory).FullName;
                queue.Add(() => SetState(new AuthorizationStateWaitEncryptionKey()));
                return new Ok();
            }
            if (f is CheckDatabaseEncryptionKey && state is AuthorizationStateWaitEncryptionKey)
            {
                queue.Add(() => SetState(File.Exists(DbFile("session.txt")) ? (AuthorizationState)new AuthorizationStateReady() : new AuthorizationStateWaitPhoneNumber()));
                return new Ok();
            }
            if (f is SetAuthenticationPhoneNumber n && (state is AuthorizationStateWaitPhoneNumber || state is AuthorizationStateWaitCode))
            {
                string digits = Digits(n.PhoneNumber);
                if (digits.Length < 10 || digits.Length > 15)
                    return new Error(400, "PHONE_NUMBER_INVALID");
                // the code "sent" to the account's app: a new one each time
                File.WriteAllText(DbFile("login_code.txt"), new Random().Next(10000, 100000).ToString());
                File.WriteAllText(DbFile("login_phone.txt"), digits);
                queue.Add(() => SetState(new AuthorizationStateWaitCode()));
                return new Ok();
            }
            if (f is CheckAuthenticationCode c && state is AuthorizationStateWaitCode)
            {
                if (c.Code == null || c.Code.Trim() != File.ReadAllText(DbFile("login_code.txt")).Trim())
                    return new Error(400, "PHONE_CODE_INVALID");
                File.WriteAllText(DbFile("session.txt"), File.ReadAllText(DbFile("login_phone.txt")));
                File.Delete(DbFile("login_code.txt"));
                File.Delete(DbFile("login_phone.txt"));
                queue.Add(() => SetState(new AuthorizationStateReady()));
                return new Ok();
            }
            if (f is Close)
            {
                return new Ok();
            }
            if (f is LogOut)
            {
                SetState(new AuthorizationStateLoggingOut());
                if (database != null) File.Delete(DbFile("session.txt"));
                return new Ok();
            }
            if (!(state is AuthorizationStateReady))
            {
                return new Error(401, "Unauthorized");
            }
            if (f is ImportContacts ic)
            {
                long[] ids = ic.Contacts.Select(k => { string d = Digits(k.PhoneNumber); return d.Length >= 10 && d.Length <= 15 ? long.Parse(d) : 0L; }).ToArray();
                return new ImportedContacts { UserIds = ids, ImporterCount = new int[ids.Length] };
            }
            if (f is CreatePrivateChat pc)
            {
                if (pc.UserId <= 0) return new Error(400, "User not found");
                return new Chat { Id = pc.UserId };
            }
            if (f is SendMessage m)
            {
                string outbox = Directory.CreateDirectory(DbFile("outbox")).FullName;
                long id = Directory.GetFiles(outbox).Length + 1;
                if (m.InputMessageContent is InputMessageText t)
                {
                    if (t.Text == null || string.IsNullOrWhiteSpace(t.Text.Text)) return new Error(400, "Message text is empty");
                    File.WriteAllText(Path.Combine(outbox, id + "-" + m.ChatId + ".txt"), t.Text.Text);
                }
                else if (m.InputMessageContent is InputMessageDocument doc && doc.Document is InputFileLocal local)
                {
                    if (!File.Exists(local.Path)) return new Error(400, "File not found: " + local.Path);
                    File.Copy(local.Path, Path.Combine(outbox, id + "-" + m.ChatId + "-" + Path.GetFileName(local.Path)));
                }
                else
                {
                    return new Error(400, "Message content is not supported");
                }
                return new Message { Id = id, ChatId = m.ChatId };
            }
            return new Error(400, "Request " + f + " is not supported here");
        }
    }
}
