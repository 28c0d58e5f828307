// Stand-in for OpenBrowser of the client core (Codice.Utils): hands the address to the opener the front end
// installs (none by default: the address is only logged).
using System;

using Codice.LogWrapper;

namespace Codice.Utils
{
    public static class OpenBrowser
    {
        public static Action<string> Opener;

        public static bool TryOpen(string url)
        {
            mLog.DebugFormat("Open browser at '{0}'", url);

            if (Opener == null)
                return false;

            Opener(url);
            return true;
        }

        static readonly ILog mLog = LogManager.GetLogger("OpenBrowser");
    }
}
