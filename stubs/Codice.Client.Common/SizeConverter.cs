// Stand-in for SizeConverter of the client core (Codice.Client.Common): a size in bytes as text.
namespace Codice.Client.Common
{
    public static class SizeConverter
    {
        public static string ConvertToSizeString(long size)
        {
            return BaseServices.GetFileSizeStr(size);
        }
    }
}
