// Stand-in for the product's client core (Codice.Utils): where the running program is.
using System;

namespace Codice.Utils
{
    public static class ApplicationLocation
    {
        public static string GetAppPath()
        {
            return AppContext.BaseDirectory;
        }
    }
}
