// Stand-in for the product's client core (Codice.Utils): the temporary files folder.
using System.IO;

namespace Codice.Utils
{
    public static class TempPath
    {
        public static string GetTempPath()
        {
            return Path.GetTempPath();
        }
    }
}
