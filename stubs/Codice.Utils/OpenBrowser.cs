// Stand-in for OpenBrowser of the client core (Codice.Utils): opens a web address with the desktop's browser.
using System;
using System.Diagnostics;

namespace Codice.Utils
{
    public static class OpenBrowser
    {
        public static bool TryOpen(string url)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(url);
                startInfo.UseShellExecute = true;
                Process.Start(startInfo);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
