namespace IxmeDex.Tray
{
    /// <summary>
    /// The program's tray icon, carrying the sync agent's menu.
    /// </summary>
    public class TrayIcon : ElbeTor.TrayIcon
    {
        public new void Display()
        {
            base.Display();
            ni.Text = "M-Sync";
            ni.ContextMenuStrip = new TrayMenu().Create();
        }
    }
}
