// Stand-in for ShortGuid of the client core (Codice.Utils): the short form of an object's GUID shown to users.
using System;

namespace Codice.Utils
{
    public static class ShortGuid
    {
        public static string Get(string guid)
        {
            if (string.IsNullOrEmpty(guid))
                return string.Empty;

            return Guid.Parse(guid).ToString("N").Substring(0, 8);
        }
    }
}
