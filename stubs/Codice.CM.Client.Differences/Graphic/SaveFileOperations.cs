// Stand-in for the product's text diff library (Codice.CM.Client.Differences.Graphic): file saving.
using System.IO;

namespace Codice.CM.Client.Differences.Graphic
{
    public static class SaveFileOperations
    {
        public static void SetWritable(string path)
        {
            FileInfo info = new FileInfo(path);
            if (info.Exists && info.IsReadOnly)
                info.IsReadOnly = false;
        }
    }
}
