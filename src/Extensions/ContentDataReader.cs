/*
 * Loads the text shown for a diff side and reports whether it may be edited. Editing depends only
 * on whether an edit path was supplied, not on the file read.
 */
using System.IO;
using System.Text;

namespace MergetoolGui
{
    public static class ContentDataReader
    {
        public static string GetContent(
            string path,
            Encoding encoding,
            string pathForEdition,
            out bool allowEdit)
        {
            allowEdit = pathForEdition != null;
            return ReadFile(path, encoding);
        }

        static string ReadFile(string fileName, Encoding encoding)
        {
            // For a symlink, the returned text is its target path, not the linked file's contents.
            if (Codice.Client.Common.Platform.IsSymlink(fileName))
                return Codice.Client.Common.Platform.GetSymlinkTarget(fileName);

            using (StreamReader streamReader = new StreamReader(
                    fileName,
                    encoding != null ? encoding : Encoding.Default))
            {
                return streamReader.ReadToEnd();
            }
        }
    }
}
