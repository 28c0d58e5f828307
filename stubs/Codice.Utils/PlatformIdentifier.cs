// Stand-in for the product's client core (Codice.Utils): tells the running platform.
using System;

namespace Codice.Utils
{
    public static class PlatformIdentifier
    {
        public static bool IsWindows()
        {
            return OperatingSystem.IsWindows();
        }

        public static bool IsMac()
        {
            return OperatingSystem.IsMacOS();
        }
    }
}
