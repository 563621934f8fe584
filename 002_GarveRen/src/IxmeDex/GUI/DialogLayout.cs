using System.Drawing;
using System.Windows.Forms;

namespace IxmeDex.GUI
{
    /// <summary>
    /// The layout the sync's dialogs share: the body filling the form, a row of buttons along the
    /// bottom (the given ones, then Close at the right), a line at the top where given, centred on
    /// the screen.
    /// </summary>
    static class DialogLayout
    {
        internal static void Lay(Form form, string name, string title, Size size, Control body, Control top, params Button[] buttons)
        {
            Button btnClose = new Button { Text = "Close", Width = 100 };
            btnClose.Click += (s, e) => form.Close();
            FlowLayoutPanel row = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft };
            row.Controls.Add(btnClose);
            for (int i = buttons.Length - 1; i >= 0; i--)
                row.Controls.Add(buttons[i]);
            form.Controls.Add(body);
            form.Controls.Add(row);
            if (top != null)
                form.Controls.Add(top);
            form.Name = name;
            form.Text = title;
            form.Size = size;
            form.StartPosition = FormStartPosition.CenterScreen;
        }
    }
}
