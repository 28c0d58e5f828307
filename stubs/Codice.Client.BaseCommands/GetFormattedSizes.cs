// Stand-in for GetFormattedSizes of the client core (Codice.Client.BaseCommands): sizes of a transfer as text.
namespace Codice.Client.BaseCommands
{
    public static class GetFormattedSizes
    {
        public static void ForTransfer(long transferred, long total, out string transferredText, out string totalText)
        {
            transferredText = Format(transferred);
            totalText = Format(total);
        }

        static string Format(long bytes)
        {
            if (bytes < 1024)
                return string.Format("{0} bytes", bytes);
            if (bytes < 1024 * 1024)
                return string.Format("{0:0.##} KB", bytes / 1024.0);
            return string.Format("{0:0.##} MB", bytes / (1024.0 * 1024));
        }
    }
}
