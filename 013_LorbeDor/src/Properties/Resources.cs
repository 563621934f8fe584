using System.Drawing;

namespace LorbeDor.Properties
{
    /// <summary>
    /// The form images (grid buttons and the empty picture). The original pictures are not
    /// at hand, so each is a plain placeholder drawn once.
    /// </summary>
    internal static class Resources
    {
        private static Bitmap _account, _product, _noImage;

        internal static Bitmap Account
        {
            get { return _account ?? (_account = Placeholder(24, Color.SteelBlue)); }
        }

        internal static Bitmap Product
        {
            get { return _product ?? (_product = Placeholder(24, Color.SeaGreen)); }
        }

        internal static Bitmap No_Image
        {
            get { return _noImage ?? (_noImage = Placeholder(100, Color.LightGray)); }
        }

        private static Bitmap Placeholder(int size, Color color)
        {
            Bitmap bmp = new Bitmap(size, size);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(color);
            }
            return bmp;
        }
    }
}
