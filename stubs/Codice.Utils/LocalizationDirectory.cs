// Stand-in for LocalizationDirectory of the client core (Codice.Utils): the "localization" folder next to the program.
using System;
using System.IO;

namespace Codice.Utils
{
    public static class LocalizationDirectory
    {
        public static string Get()
        {
            return Path.Combine(AppContext.BaseDirectory, "localization");
        }
    }
}
