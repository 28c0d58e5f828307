/*
 * Reads a file's content as a single string. A symbolic link yields its target path instead of the
 * linked file's content.
 */
using System.Text;

using Codice.Client.Common;

namespace XDiffGui
{
    public static class FileReader
    {
        public static string ReadFile(string fileName, Encoding encoding)
        {
            if (Platform.IsSymlink(fileName))
                return Platform.GetSymlinkTarget(fileName);

            // A null encoding falls back to Encoding.Default.
            using (System.IO.StreamReader reader = new System.IO.StreamReader(fileName, encoding != null ? encoding : Encoding.Default))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
