// Stand-in for HttpUtility of the product's utilities (Codice.Utils): URL decoding, handing on to System.Net.WebUtility.
namespace Codice.Utils
{
    public static class HttpUtility
    {
        public static string UrlDecode(string text)
        {
            return System.Net.WebUtility.UrlDecode(text);
        }
    }
}
