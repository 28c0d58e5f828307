// Stand-in for GetLanguage of the client core (Codice.Client.Common): the language setting for the user's culture.
using System.Globalization;

namespace Codice.Client.Common
{
    public static class GetLanguage
    {
        public static string FromCurrentCulture()
        {
            return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        }
    }
}
