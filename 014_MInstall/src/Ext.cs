using System;

namespace MInstall
{
    public static class Ext
    {
        private static readonly string[] units = { "B", "KB", "MB", "GB", "TB" };

        // 1536 with 3 decimals gives "1.500 KB"
        public static string ToPrettySize(this long value, int decimalPlaces = 0)
        {
            double size = value;
            int unit = 0;
            while (Math.Abs(size) >= 1024 && unit < units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            return size.ToString("F" + decimalPlaces) + " " + units[unit];
        }
    }
}
