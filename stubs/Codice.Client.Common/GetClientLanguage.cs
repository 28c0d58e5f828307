// Stand-in for GetClientLanguage of the client core (Codice.Client.Common): the language of the user's culture.
using System.Globalization;

namespace Codice.Client.Common
{
    public static class GetClientLanguage
    {
        public static string ToUse()
        {
            return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        }
    }
}
