// Stand-in for SizeConverter of the client core (Codice.Client.Common): sizes as text.
using System.Globalization;

namespace Codice.Client.Common
{
    public static class SizeConverter
    {
        public static string ConvertToSizeString(long size)
        {
            return BaseServices.GetFileSizeStr(size);
        }

        public static string ConvertToSizeStringKeepingDecimals(long bytes)
        {
            string[] units = { "bytes", "KB", "MB", "GB", "TB" };
            double size = bytes;
            int unit = 0;

            while (size >= 1024 && unit < units.Length - 1)
            {
                size /= 1024;
                unit++;
            }

            return unit == 0 ?
                string.Format(CultureInfo.InvariantCulture, "{0} {1}", bytes, units[0]) :
                string.Format(CultureInfo.InvariantCulture, "{0:0.00} {1}", size, units[unit]);
        }
    }
}
