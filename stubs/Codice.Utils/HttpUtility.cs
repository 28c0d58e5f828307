// Stand-in for HttpUtility of the client core (Codice.Utils): URL encoding with lower-case escapes, handing on to System.Web.HttpUtility.
namespace Codice.Utils
{
    public static class HttpUtility
    {
        public static string UrlEncode(string text)
        {
            return System.Web.HttpUtility.UrlEncode(text);
        }

        public static string UrlDecode(string text)
        {
            return System.Web.HttpUtility.UrlDecode(text);
        }
    }
}
