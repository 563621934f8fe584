using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace RalleRel
{
    /// <summary>
    /// The rich text box MRRTF hosts: a RichTextBox that takes HTML in (AddHTML), gives its text out as
    /// HTML (GetHTML) and marks superscript and subscript on the selection.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class HtmlRichTextBox : RichTextBox
    {
        private bool internalUpdating;

        /// <summary>True while AddHTML or GetHTML moves the selection, so selection handlers can skip it.</summary>
        public bool InternalUpdating
        {
            get { return internalUpdating; }
        }

        public bool IsSuperScript()
        {
            return SelectionCharOffset > 0;
        }

        public bool IsSubScript()
        {
            return SelectionCharOffset < 0;
        }

        public void SetSuperScript(bool bSet)
        {
            if (bSet)
                SelectionCharOffset = ScriptOffset();
            else if (IsSuperScript())
                SelectionCharOffset = 0;
        }

        public void SetSubScript(bool bSet)
        {
            if (bSet)
                SelectionCharOffset = -ScriptOffset();
            else if (IsSubScript())
                SelectionCharOffset = 0;
        }

        private int ScriptOffset()
        {
            Font f = SelectionFont ?? Font;
            return Math.Max(1, (int)Math.Round(f.SizeInPoints / 3));
        }

        private class Style
        {
            public string Face;
            public float Size;
            public FontStyle Flags;
            public Color Color;
            public int Offset;
            public HorizontalAlignment Align;

            public Style Copy()
            {
                return (Style)MemberwiseClone();
            }

            public bool Same(Style s)
            {
                return s != null && s.Face == Face && s.Size == Size && s.Flags == Flags && s.Color.ToArgb() == Color.ToArgb() && s.Offset == Offset;
            }
        }

        private static readonly float[] htmlSizes = { 8, 10, 12, 14, 18, 24, 36 };

        /// <summary>Inserts the HTML at the caret as formatted text.</summary>
        public void AddHTML(string html)
        {
            internalUpdating = true;
            try
            {
                Style cur = new Style { Face = Font.Name, Size = Font.SizeInPoints, Color = ForeColor, Align = HorizontalAlignment.Left };
                Stack<KeyValuePair<string, Style>> open = new Stack<KeyValuePair<string, Style>>();
                int paraStart = -1;
                html = Regex.Replace(html, @"<!--.*?-->|<(head|style|script|title)\b[^>]*>.*?</\1\s*>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                foreach (Match m in Regex.Matches(html, @"<(/?)(\w+)([^>]*)>|<[^>]*>|[^<]+"))
                {
                    if (!m.Value.StartsWith("<"))
                    {
                        string text = WebUtility.HtmlDecode(Regex.Replace(m.Value, @"\s+", " "));
                        if (text.Trim().Length > 0 || !AtLineStart())
                            Insert(text, cur);
                        continue;
                    }
                    if (!m.Groups[2].Success)
                        continue;
                    string tag = m.Groups[2].Value.ToLowerInvariant();
                    bool block = tag == "p" || tag == "div" || tag == "center" || tag == "li" || Regex.IsMatch(tag, "^h[1-6]$");
                    if (m.Groups[1].Length > 0)
                    {
                        Style inner = cur;
                        while (open.Count > 0)
                        {
                            KeyValuePair<string, Style> top = open.Pop();
                            cur = top.Value;
                            if (top.Key == tag) break;
                        }
                        if (block && paraStart >= 0)
                        {
                            EndParagraph(paraStart, inner.Align, cur);
                            paraStart = -1;
                        }
                        continue;
                    }
                    if (tag == "br")
                    {
                        Insert("\n", cur);
                        continue;
                    }
                    if (tag == "img" || tag == "hr" || tag == "meta" || tag == "link" || tag == "input")
                        continue;
                    open.Push(new KeyValuePair<string, Style>(tag, cur));
                    cur = cur.Copy();
                    Dictionary<string, string> attrs = Attributes(m.Groups[3].Value);
                    switch (tag)
                    {
                        case "b": case "strong": case "th": cur.Flags |= FontStyle.Bold; break;
                        case "i": case "em": cur.Flags |= FontStyle.Italic; break;
                        case "u": case "ins": cur.Flags |= FontStyle.Underline; break;
                        case "s": case "strike": case "del": cur.Flags |= FontStyle.Strikeout; break;
                        case "sup": cur.Offset = Math.Max(1, (int)Math.Round(cur.Size / 3)); break;
                        case "sub": cur.Offset = -Math.Max(1, (int)Math.Round(cur.Size / 3)); break;
                        case "center": cur.Align = HorizontalAlignment.Center; break;
                        case "font":
                            string v;
                            if (attrs.TryGetValue("face", out v)) cur.Face = v.Split(',')[0].Trim();
                            if (attrs.TryGetValue("color", out v)) cur.Color = ToColor(v, cur.Color);
                            int n;
                            if (attrs.TryGetValue("size", out v) && int.TryParse(v, out n)) cur.Size = htmlSizes[Math.Max(1, Math.Min(7, n)) - 1];
                            break;
                    }
                    if (Regex.IsMatch(tag, "^h[1-6]$"))
                    {
                        cur.Flags |= FontStyle.Bold;
                        cur.Size = htmlSizes[Math.Min(6, 7 - (tag[1] - '0'))];
                    }
                    string align;
                    if (attrs.TryGetValue("align", out align)) cur.Align = ToAlign(align, cur.Align);
                    string style;
                    if (attrs.TryGetValue("style", out style)) ApplyCss(style, cur);
                    if (block)
                    {
                        if (paraStart >= 0) EndParagraph(paraStart, open.Peek().Value.Align, open.Peek().Value);
                        else if (!AtLineStart()) Insert("\n", cur);
                        paraStart = SelectionStart;
                    }
                }
                if (paraStart >= 0) EndParagraph(paraStart, cur.Align, cur);
            }
            finally
            {
                internalUpdating = false;
            }
        }

        /// <summary>
        /// The text as HTML: each run of one format in its span and tags; isHTML wraps it in a whole
        /// page, isParagraphFormat makes each line a paragraph with its alignment (else lines end in br).
        /// </summary>
        public string GetHTML(bool isHTML, bool isParagraphFormat)
        {
            internalUpdating = true;
            int selStart = SelectionStart, selLength = SelectionLength;
            StringBuilder sb = new StringBuilder();
            try
            {
                string[] lines = Text.Replace("\r\n", "\n").Split('\n');
                int count = lines.Length;
                if (count > 1 && lines[count - 1].Length == 0) count--;
                int pos = 0;
                for (int l = 0; l < count; l++)
                {
                    string line = lines[l];
                    if (isParagraphFormat)
                    {
                        Select(pos, 0);
                        sb.Append("<p align=\"" + SelectionAlignment.ToString().ToLowerInvariant() + "\">");
                    }
                    Style last = null;
                    for (int i = 0; i < line.Length; i++)
                    {
                        Select(pos + i, 1);
                        Style st = Current();
                        if (!st.Same(last))
                        {
                            if (last != null) sb.Append(CloseTags(last));
                            sb.Append(OpenTags(st));
                            last = st;
                        }
                        char c = line[i];
                        if (c == ' ' && (i == 0 || line[i - 1] == ' '))
                            sb.Append("&nbsp;");
                        else
                            sb.Append(WebUtility.HtmlEncode(c.ToString()));
                    }
                    if (last != null) sb.Append(CloseTags(last));
                    if (isParagraphFormat)
                        sb.Append("</p>\r\n");
                    else if (l < count - 1)
                        sb.Append("<br>\r\n");
                    pos += line.Length + 1;
                }
            }
            finally
            {
                Select(selStart, selLength);
                internalUpdating = false;
            }
            if (!isHTML)
                return sb.ToString();
            return "<html>\r\n<head>\r\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">\r\n</head>\r\n<body>\r\n"
                + sb + "\r\n</body>\r\n</html>\r\n";
        }

        private Style Current()
        {
            Font f = SelectionFont ?? Font;
            return new Style { Face = f.Name, Size = f.SizeInPoints, Flags = f.Style, Color = SelectionColor, Offset = SelectionCharOffset };
        }

        private static string OpenTags(Style st)
        {
            string s = "<span style=\"font-family:" + st.Face + ";font-size:" + st.Size.ToString(CultureInfo.InvariantCulture)
                + "pt;color:#" + (st.Color.ToArgb() & 0xFFFFFF).ToString("X6") + "\">";
            if ((st.Flags & FontStyle.Bold) != 0) s += "<b>";
            if ((st.Flags & FontStyle.Italic) != 0) s += "<i>";
            if ((st.Flags & FontStyle.Underline) != 0) s += "<u>";
            if ((st.Flags & FontStyle.Strikeout) != 0) s += "<s>";
            if (st.Offset > 0) s += "<sup>";
            if (st.Offset < 0) s += "<sub>";
            return s;
        }

        private static string CloseTags(Style st)
        {
            string s = "";
            if (st.Offset < 0) s += "</sub>";
            if (st.Offset > 0) s += "</sup>";
            if ((st.Flags & FontStyle.Strikeout) != 0) s += "</s>";
            if ((st.Flags & FontStyle.Underline) != 0) s += "</u>";
            if ((st.Flags & FontStyle.Italic) != 0) s += "</i>";
            if ((st.Flags & FontStyle.Bold) != 0) s += "</b>";
            return s + "</span>";
        }

        private bool AtLineStart()
        {
            int p = SelectionStart;
            return p == 0 || Text[p - 1] == '\n';
        }

        private void Insert(string text, Style st)
        {
            int start = SelectionStart;
            SelectedText = text;
            Select(start, text.Length);
            try
            {
                SelectionFont = new Font(st.Face, st.Size, st.Flags);
            }
            catch { }
            SelectionColor = st.Color;
            if (st.Offset != 0) SelectionCharOffset = st.Offset;
            Select(start + text.Length, 0);
        }

        private void EndParagraph(int start, HorizontalAlignment align, Style after)
        {
            int end = SelectionStart;
            Select(start, Math.Max(0, end - start));
            SelectionAlignment = align;
            Select(end, 0);
            Insert("\n", after);
        }

        private static Dictionary<string, string> Attributes(string text)
        {
            Dictionary<string, string> attrs = new Dictionary<string, string>();
            foreach (Match a in Regex.Matches(text, @"([\w-]+)\s*=\s*(""[^""]*""|'[^']*'|[^\s>]+)"))
                attrs[a.Groups[1].Value.ToLowerInvariant()] = WebUtility.HtmlDecode(a.Groups[2].Value.Trim('"', '\''));
            return attrs;
        }

        private static void ApplyCss(string css, Style st)
        {
            foreach (string decl in css.Split(';'))
            {
                int colon = decl.IndexOf(':');
                if (colon < 0) continue;
                string name = decl.Substring(0, colon).Trim().ToLowerInvariant();
                string val = decl.Substring(colon + 1).Trim();
                float size;
                switch (name)
                {
                    case "font-family": st.Face = val.Split(',')[0].Trim('"', '\'', ' '); break;
                    case "color": st.Color = ToColor(val, st.Color); break;
                    case "text-align": st.Align = ToAlign(val, st.Align); break;
                    case "font-weight": if (val == "bold" || val == "700") st.Flags |= FontStyle.Bold; break;
                    case "font-style": if (val == "italic") st.Flags |= FontStyle.Italic; break;
                    case "text-decoration":
                        if (val.Contains("underline")) st.Flags |= FontStyle.Underline;
                        if (val.Contains("line-through")) st.Flags |= FontStyle.Strikeout;
                        break;
                    case "font-size":
                        if (float.TryParse(Regex.Replace(val, "[a-z]+$", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out size) && size > 0)
                            st.Size = val.EndsWith("px") ? size * 0.75f : size;
                        break;
                }
            }
        }

        private static Color ToColor(string val, Color def)
        {
            try
            {
                return ColorTranslator.FromHtml(val.Trim());
            }
            catch
            {
                return def;
            }
        }

        private static HorizontalAlignment ToAlign(string val, HorizontalAlignment def)
        {
            switch (val.Trim().ToLowerInvariant())
            {
                case "left": return HorizontalAlignment.Left;
                case "right": return HorizontalAlignment.Right;
                case "center": return HorizontalAlignment.Center;
                default: return def;
            }
        }
    }
}
