/*
 * Wraps an HtmlRichTextBox in a COM-visible WinForms user control that hosts can open, edit, style
 * and save as RTF, plain text or HTML. Each instance makes a GUID, passes it through
 * Globalclass.rkEncrypt and exposes the result as QueryKey; the host must then set
 * AuthorizationKey to a value that Globalclass.rkDecrypt turns back into that same GUID. Only
 * after that match do OpenDocument, SaveDocument, ApplyStyle, key forwarding and selection
 * reporting do anything; before it they return silently. InsertText, LoadRtfFromString, PlainText,
 * RtfContent and ReadOnlyState do not check authorization. Selection changes are reported to the
 * host as one "~R~"-joined style string, and styles are applied back by name.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.IO;
using RalleRel.Classes;

namespace RalleRel
{
    /// <summary>
    /// ClassInterfaceType.None hides the class's own members from COM, so COM clients reach it only
    /// through rtfinterface, and events are raised to them through rtfeventinterface.
    /// </summary>
    [Guid("7725A1A2-544F-4B1C-9189-5D64E3512DAF")]
    [ProgId("RalleRel.MRRTF")]
    [Description("MRRTF")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(rtfeventinterface))]
    [ComVisible(true)]
    [ToolboxBitmap(typeof(RichTextBox))]
    public class MRRTF : UserControl, rtfinterface
    {

        #region Delegate Func
        [ComVisible(false)]
        public delegate void SelectionChange(string cStyle);
        /// <summary>
        /// The key arrives as the name of the Keys value, with each modifier as a separate flag.
        /// </summary>
        public delegate void OnKeyPressed(string nKeyCode, bool nShift, bool nAlt, bool nCtrl);

        /// <summary>
        /// Created and docked to fill the control in InitializeComponent; every document and style
        /// operation goes through it.
        /// </summary>
        private HtmlRichTextBox richtextbox;

        public event SelectionChange SelectionChanged;

        public event OnKeyPressed KeyPressed;
        #endregion

        /// <summary>
        /// Encrypted form of qkey, handed out by QueryKey.
        /// </summary>
        private string rkq = "";
        /// <summary>
        /// Last value given to AuthorizationKey, kept as passed in.
        /// </summary>
        private string rka = "";
        /// <summary>
        /// Raw GUID string for this instance; the decrypted authorization key must equal it.
        /// </summary>
        private string qkey = "";
        /// <summary>
        /// Decrypted authorization key, compared against qkey.
        /// </summary>
        private string akey = "";
        /// <summary>
        /// Holds the marker "obnolor" once authorized; nothing here ever clears it again.
        /// </summary>
        private string isAuth = "";

        public MRRTF()
        {
            InitializeComponent();
            // A fresh GUID per instance means a key made for one control will not authorize
            // another.
            qkey = Guid.NewGuid().ToString();
            rkq = Globalclass.rkEncrypt(qkey, Globalclass.enKey);

            // KeyDown is wired here, while SelectionChanged is wired in InitializeComponent.
            this.richtextbox.KeyDown += new KeyEventHandler(richtextbox_KeyDown);
        }

        private void richtextbox_KeyDown(object sender, KeyEventArgs e)
        {
            if (isAuth != "obnolor")
                return;

            if (KeyPressed != null)
            {
                // Convert.ToString on the Keys enum gives its name, for example "A", "Return" or
                // "F5", not a numeric code.
                KeyPressed((Convert.ToString(e.KeyCode)), e.Shift, e.Alt, e.Control);
            }
        }

        public string QueryKey
        {
            get { return rkq; }
        }

        /// <summary>
        /// Write-only. A key that fails to decrypt or does not match leaves the state as it was,
        /// and the exception is swallowed, so a bad key gives no error. A later wrong key does not
        /// revoke an earlier success.
        /// </summary>
        public string AuthorizationKey
        {
            set
            {
                try
                {
                    rka = value;
                    akey = Globalclass.rkDecrypt(value, Globalclass.enKey);
                    
                    if (qkey == akey)
                        isAuth = "obnolor";
                }
                catch { }
            }
        }
        
        public void OpenDocument(string fpath)
        {
            if (isAuth != "obnolor")
                return;

            // A missing file or an extension other than .rtf, .txt, .htm or .html is ignored.
            // There is no catch, so load errors reach the caller.
            if (File.Exists(fpath))
            {
                // Lowercasing lets ".RTF" or ".Html" match too.
                string extr = Path.GetExtension(fpath).ToLower();
                if (extr == ".rtf")
                {
                    richtextbox.LoadFile(fpath);
                }
                else if (extr == ".txt")
                {
                    richtextbox.LoadFile(fpath, RichTextBoxStreamType.PlainText);
                }
                else if (extr == ".htm" || extr == ".html")
                {
                    // HTML files are read as text and converted by the editor's AddHTML rather
                    // than loaded directly.
                    richtextbox.AddHTML(File.ReadAllText(fpath));
                }
            }
        }

        public void SaveDocument(string fpath)
        {
            if (isAuth != "obnolor")
                return;

            try
            {
                // Errors here are shown in a message box instead of being thrown to the caller.
                string extr = Path.GetExtension(fpath).ToLower();
                if (extr == ".rtf")
                {
                    richtextbox.SaveFile(fpath);
                }
                else if (extr == ".txt")
                {
                    richtextbox.SaveFile(fpath, RichTextBoxStreamType.PlainText);
                }
                else if (extr == ".htm" || extr == ".html")
                {
                    string HTML = richtextbox.GetHTML(true, true);
                    if (File.Exists(fpath))
                        File.Delete(fpath);

                    // File.CreateText writes UTF-8.
                    StreamWriter SW = File.CreateText(fpath);
                    SW.Write(HTML);
                    SW.Close();
                }
                else
                {
                    MessageBox.Show("File type is not valid!");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Replaces the current selection, or inserts at the caret when nothing is selected. It is
        /// not gated by authorization, and errors are swallowed.
        /// </summary>
        public void InsertText(string text)
        {
            try
            {
                richtextbox.SelectedText = text;
            }
            catch { }

        }

        public void LoadRtfFromString(string text)
        {
            try
            {
                // The string is encoded as UTF-8 bytes and read as RTF. Text that is not valid RTF
                // raises an exception that is swallowed here.
                using (MemoryStream MS = new MemoryStream(Encoding.UTF8.GetBytes(text)))
                {
                    richtextbox.LoadFile(MS, RichTextBoxStreamType.RichText);
                }
            }
            catch { }
        }

        public string PlainText
        {
            get { return richtextbox.Text; }
        }

        public string RtfContent
        {
            get
            {
                string strRT = "";
                try
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        richtextbox.SaveFile(ms, RichTextBoxStreamType.RichText);
                        // The bytes are decoded with the system default code page. If saving
                        // fails, the getter returns an empty string.
                        strRT = Encoding.Default.GetString(ms.ToArray());
                    }
                }
                catch { }
                return strRT;
            }
        }

        /// <summary>
        /// Style names are matched case-insensitively, and unknown names do nothing. A null style
        /// throws from ToUpper, which is not caught.
        /// </summary>
        public void ApplyStyle(string style, string val)
        {
            if (isAuth != "obnolor")
                return;

            switch (style.ToUpper())
            {
                case "BOLD":
                    // SelectionFont is null when the selection mixes fonts, so the toggle is
                    // skipped then. XOR flips only one flag, so Bold|Italic becomes Italic.
                    if (richtextbox.SelectionFont != null)
                        richtextbox.SelectionFont = new Font(richtextbox.SelectionFont, richtextbox.SelectionFont.Style ^ FontStyle.Bold);
                    break;
                case "ITALIC":
                    if (richtextbox.SelectionFont != null)
                        richtextbox.SelectionFont = new Font(richtextbox.SelectionFont, richtextbox.SelectionFont.Style ^ FontStyle.Italic);
                    break;
                case "UNDERLINE":
                    if (richtextbox.SelectionFont != null)
                        richtextbox.SelectionFont = new Font(richtextbox.SelectionFont, richtextbox.SelectionFont.Style ^ FontStyle.Underline);
                    break;
                case "STRIKEOUT":
                    if (richtextbox.SelectionFont != null)
                        richtextbox.SelectionFont = new Font(richtextbox.SelectionFont, richtextbox.SelectionFont.Style ^ FontStyle.Strikeout);
                    break;
                // Superscript and subscript exclude each other: turning one on turns the other
                // off, while a second call turns it off again.
                case "SUPER":
                    if (!richtextbox.IsSuperScript())
                    {
                        richtextbox.SetSuperScript(true);
                        richtextbox.SetSubScript(false);
                    }
                    else
                    {
                        richtextbox.SetSuperScript(false);
                    }
                    break;
                case "SUB":
                    if (!richtextbox.IsSubScript())
                    {
                        richtextbox.SetSubScript(true);
                        richtextbox.SetSuperScript(false);
                    }
                    else
                    {
                        richtextbox.SetSubScript(false);
                    }
                    break;
                case "LEFT":
                    richtextbox.SelectionAlignment = HorizontalAlignment.Left;
                    break;
                case "RIGHT":
                    richtextbox.SelectionAlignment = HorizontalAlignment.Right;
                    break;
                case "CENTER":
                    richtextbox.SelectionAlignment = HorizontalAlignment.Center;
                    break;
                // val is a font family name; the selection keeps its size and style. Failures,
                // including a null SelectionFont, are swallowed.
                case "FONT":
                    try
                    {
                        richtextbox.SelectionFont = new Font(val, richtextbox.SelectionFont.Size, richtextbox.SelectionFont.Style);
                    }
                    catch { }
                    break;
                case "FONTSIZE":
                    try
                    {
                        // val is parsed with the current culture, so "12.5" works where "." is the
                        // decimal separator. Unparsable text leaves the font unchanged.
                        richtextbox.SelectionFont = new Font(richtextbox.SelectionFont.Name, float.Parse(val), richtextbox.SelectionFont.Style);
                    }
                    catch { }
                    break;
                case "COLOR":
                    try
                    {
                        // val must be "R,G,B", for example "255,0,0" for red. Any other count is
                        // ignored, and a part outside 0–255 makes FromArgb throw, which is
                        // swallowed.
                        string[] tgd = val.Split(',');
                        if (tgd.Length == 3)
                        {
                            richtextbox.SelectionColor = Color.FromArgb(Int32.Parse(tgd[0]), Int32.Parse(tgd[1]), Int32.Parse(tgd[2]));
                        }
                    }
                    catch { }
                    break;
            }
        }

        public int ReadOnlyState
        {
            set
            {
                // Only 1 makes the editor read-only; every other value makes it editable. This
                // setter is not gated.
                if (value == 1)
                    richtextbox.ReadOnly = true;
                else
                    richtextbox.ReadOnly = false;
            }
        }

        private void richTextBox_SelectionChanged(object sender, EventArgs e)
        {
            if (isAuth != "obnolor")
                return;

            try
            {
                // Nothing is raised while richtextbox.InternalUpdating is true.
                if ((!richtextbox.InternalUpdating) && (SelectionChanged != null))
                {
                    string style = "";

                    // When the selection mixes fonts, the control's base font is reported instead.
                    if (richtextbox.SelectionFont != null)
                    {
                        // Booleans print as "True"/"False", giving for example
                        // "FONT=Verdana~R~FONTSIZE=9~R~BOLD=False…".
                        style = "FONT=" + richtextbox.SelectionFont.Name +
                           "~R~FONTSIZE=" + richtextbox.SelectionFont.Size +
                           "~R~BOLD=" + richtextbox.SelectionFont.Bold +
                           "~R~ITALIC=" + richtextbox.SelectionFont.Italic +
                           "~R~UNDERLINE=" + richtextbox.SelectionFont.Underline +
                           "~R~STRIKOUT=" + richtextbox.SelectionFont.Strikeout;
                    }
                    else
                    {
                        style = "FONT=" + richtextbox.Font.Name +
                           "~R~FONTSIZE=" + richtextbox.Font.Size +
                           "~R~BOLD=" + richtextbox.Font.Bold +
                           "~R~ITALIC=" + richtextbox.Font.Italic +
                           "~R~UNDERLINE=" + richtextbox.Font.Underline +
                           "~R~STRIKOUT=" + richtextbox.Font.Strikeout;
                    }

                    // At most one of these three flags is True.
                    style += "~R~LEFT=" + (richtextbox.SelectionAlignment == HorizontalAlignment.Left) +
                           "~R~RIGHT=" + (richtextbox.SelectionAlignment == HorizontalAlignment.Right) +
                           "~R~CENTER=" + (richtextbox.SelectionAlignment == HorizontalAlignment.Center);

                    style += "~R~SUPER=" + richtextbox.IsSuperScript() +
                            "~R~SUB=" + richtextbox.IsSubScript();

                    // Exceptions from the host's handler are swallowed by the catch below.
                    SelectionChanged(style);

                }
            }
            catch { }
        }


        #region ActiveX implementation
        /// <summary>
        /// Called by regasm. A failure is written to the console and rethrown so that registration
        /// fails.
        /// </summary>
        [ComRegisterFunction()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void Register(Type t)
        {
            try
            {
                ActiveXHelper.RegasmRegisterControl(t);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Same as Register, but for regasm /unregister.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ComUnregisterFunction()]
        public static void Unregister(Type t)
        {
            try
            {
                ActiveXHelper.RegasmUnregisterControl(t);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                throw;
            }
        }

        #endregion

        /// <summary>
        /// Designer layout: the editor fills the control, keeps the selection visible when it loses
        /// focus, and starts in 9pt Verdana.
        /// </summary>
        private void InitializeComponent()
        {
        	this.richtextbox = new RalleRel.HtmlRichTextBox();
        	this.SuspendLayout();
        	// 
        	// richtextbox
        	// 
        	this.richtextbox.BorderStyle = System.Windows.Forms.BorderStyle.None;
        	this.richtextbox.Dock = System.Windows.Forms.DockStyle.Fill;
        	this.richtextbox.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        	this.richtextbox.HideSelection = false;
        	this.richtextbox.Location = new System.Drawing.Point(0, 0);
        	this.richtextbox.Name = "richtextbox";
        	this.richtextbox.Size = new System.Drawing.Size(418, 148);
        	this.richtextbox.TabIndex = 1;
        	this.richtextbox.Text = "";
        	this.richtextbox.SelectionChanged += new System.EventHandler(this.richTextBox_SelectionChanged);
        	// 
        	// MRRTF
        	// 
        	this.AccessibleDescription = "Miracle RichText Editor";
        	this.AccessibleName = "MRRTF";
        	this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        	this.Controls.Add(this.richtextbox);
        	this.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        	this.Name = "MRRTF";
        	this.Size = new System.Drawing.Size(418, 148);
        	this.ResumeLayout(false);
        }
    }
}
