// Stand-in for Localization of the client core (Codice.CM.Common): the message shown for an error.
namespace Codice.CM.Common
{
    public static class Localization
    {
        public static string GetCorrectExceptionMessage(string message)
        {
            return string.IsNullOrEmpty(message) ? message : message.Trim();
        }
    }
}
