// Stand-in for URLUtils of the client core (Codice.Utils): unescapes addresses.
using System;

namespace Codice.Utils
{
    public class URLUtils
    {
        public static URLUtils Get()
        {
            return mInstance;
        }

        public string UnEscapeUrl(string url)
        {
            return Uri.UnescapeDataString(url);
        }

        static readonly URLUtils mInstance = new URLUtils();
    }
}
