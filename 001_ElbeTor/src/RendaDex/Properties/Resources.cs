using System.Drawing;

namespace RendaDex.Properties
{
    /// <summary>
    /// The tray icon. The original icon is not at hand, so it is a plain placeholder drawn once.
    /// </summary>
    internal static class Resources
    {
        private static Icon _miracle;

        internal static Icon miracle
        {
            get
            {
                if (_miracle == null)
                {
                    using (Bitmap bmp = new Bitmap(16, 16))
                    {
                        using (Graphics g = Graphics.FromImage(bmp))
                        {
                            g.Clear(Color.SteelBlue);
                        }
                        _miracle = Icon.FromHandle(bmp.GetHicon());
                    }
                }
                return _miracle;
            }
        }
    }
}
