// Stand-in for the Telegram.Td.Api classes of TDLib's .NET binding (Telegram.Td.dll): only the
// objects, functions and members 008 (TalraVex) uses. Client.cs does the work they ask for.
namespace Telegram.Td.Api
{
    public abstract class BaseObject
    {
        public override string ToString()
        {
            return GetType().Name;
        }
    }

    public abstract class Object : BaseObject { }

    public abstract class Function : BaseObject { }

    public class Ok : Object { }

    public class Error : Object
    {
        public int Code { get; set; }
        public string Message { get; set; }

        public Error(int code, string message)
        {
            Code = code;
            Message = message;
        }

        public override string ToString()
        {
            return "Error " + Code + ": " + Message;
        }
    }

    // authorization
    public abstract class Update : Object { }

    public class UpdateAuthorizationState : Update
    {
        public AuthorizationState AuthorizationState { get; set; }

        public UpdateAuthorizationState(AuthorizationState authorizationState)
        {
            AuthorizationState = authorizationState;
        }
    }

    public abstract class AuthorizationState : Object { }
    public class AuthorizationStateWaitTdlibParameters : AuthorizationState { }
    public class AuthorizationStateWaitEncryptionKey : AuthorizationState { }
    public class AuthorizationStateWaitPhoneNumber : AuthorizationState { }
    public class AuthorizationStateWaitCode : AuthorizationState { }
    public class AuthorizationStateReady : AuthorizationState { }
    public class AuthorizationStateLoggingOut : AuthorizationState { }
    public class AuthorizationStateClosing : AuthorizationState { }
    public class AuthorizationStateClosed : AuthorizationState { }

    public class TdlibParameters : Object
    {
        public string DatabaseDirectory { get; set; }
        public int ApiId { get; set; }
        public string ApiHash { get; set; }
        public string SystemLanguageCode { get; set; }
        public string DeviceModel { get; set; }
        public string ApplicationVersion { get; set; }
    }

    public class SetTdlibParameters : Function
    {
        public TdlibParameters Parameters { get; set; }

        public SetTdlibParameters(TdlibParameters parameters)
        {
            Parameters = parameters;
        }
    }

    public class CheckDatabaseEncryptionKey : Function
    {
        public byte[] EncryptionKey { get; set; }

        public CheckDatabaseEncryptionKey(byte[] encryptionKey)
        {
            EncryptionKey = encryptionKey;
        }
    }

    public class PhoneNumberAuthenticationSettings : Object { }

    public class SetAuthenticationPhoneNumber : Function
    {
        public string PhoneNumber { get; set; }
        public PhoneNumberAuthenticationSettings Settings { get; set; }

        public SetAuthenticationPhoneNumber(string phoneNumber, PhoneNumberAuthenticationSettings settings)
        {
            PhoneNumber = phoneNumber;
            Settings = settings;
        }
    }

    public class CheckAuthenticationCode : Function
    {
        public string Code { get; set; }

        public CheckAuthenticationCode(string code)
        {
            Code = code;
        }
    }

    public class LogOut : Function { }

    public class Close : Function { }

    // contacts and chats
    public class Contact : Object
    {
        public string PhoneNumber { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Vcard { get; set; }
        public long UserId { get; set; }

        public Contact(string phoneNumber, string firstName, string lastName, string vcard, long userId)
        {
            PhoneNumber = phoneNumber;
            FirstName = firstName;
            LastName = lastName;
            Vcard = vcard;
            UserId = userId;
        }
    }

    public class ImportContacts : Function
    {
        public Contact[] Contacts { get; set; }

        public ImportContacts(Contact[] contacts)
        {
            Contacts = contacts;
        }
    }

    public class ImportedContacts : Object
    {
        public long[] UserIds { get; set; }
        public int[] ImporterCount { get; set; }
    }

    public class CreatePrivateChat : Function
    {
        public long UserId { get; set; }
        public bool Force { get; set; }

        public CreatePrivateChat(long userId, bool force)
        {
            UserId = userId;
            Force = force;
        }
    }

    public class Chat : Object
    {
        public long Id { get; set; }
    }

    // messages
    public class MessageSendOptions : Object { }
    public abstract class ReplyMarkup : Object { }
    public class TextEntity : Object { }
    public class InputThumbnail : Object { }

    public class FormattedText : Object
    {
        public string Text { get; set; }
        public TextEntity[] Entities { get; set; }

        public FormattedText(string text, TextEntity[] entities)
        {
            Text = text;
            Entities = entities;
        }
    }

    public abstract class InputFile : Object { }

    public class InputFileLocal : InputFile
    {
        public string Path { get; set; }

        public InputFileLocal(string path)
        {
            Path = path;
        }
    }

    public abstract class InputMessageContent : Object { }

    public class InputMessageText : InputMessageContent
    {
        public FormattedText Text { get; set; }
        public bool DisableWebPagePreview { get; set; }
        public bool ClearDraft { get; set; }

        public InputMessageText(FormattedText text, bool disableWebPagePreview, bool clearDraft)
        {
            Text = text;
            DisableWebPagePreview = disableWebPagePreview;
            ClearDraft = clearDraft;
        }
    }

    public class InputMessageDocument : InputMessageContent
    {
        public InputFile Document { get; set; }
        public InputThumbnail Thumbnail { get; set; }
        public bool DisableContentTypeDetection { get; set; }
        public FormattedText Caption { get; set; }

        public InputMessageDocument(InputFile document, InputThumbnail thumbnail, bool disableContentTypeDetection, FormattedText caption)
        {
            Document = document;
            Thumbnail = thumbnail;
            DisableContentTypeDetection = disableContentTypeDetection;
            Caption = caption;
        }
    }

    public class SendMessage : Function
    {
        public long ChatId { get; set; }
        public long MessageThreadId { get; set; }
        public long ReplyToMessageId { get; set; }
        public MessageSendOptions Options { get; set; }
        public ReplyMarkup ReplyMarkup { get; set; }
        public InputMessageContent InputMessageContent { get; set; }

        public SendMessage(long chatId, long messageThreadId, long replyToMessageId, MessageSendOptions options, ReplyMarkup replyMarkup, InputMessageContent inputMessageContent)
        {
            ChatId = chatId;
            MessageThreadId = messageThreadId;
            ReplyToMessageId = replyToMessageId;
            Options = options;
            ReplyMarkup = replyMarkup;
            InputMessageContent = inputMessageContent;
        }
    }

    public class Message : Object
    {
        public long Id { get; set; }
        public long ChatId { get; set; }
    }
}
