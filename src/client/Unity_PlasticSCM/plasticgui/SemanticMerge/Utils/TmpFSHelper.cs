using System.Collections.Generic;
using System;
using System.IO;

namespace Codice.CM.SemanticMerge
{
    public static class TmpFSHelper
    {
        public static string GetTmpFilePathWithExtension(string extension)
        {
            return GetTmpFilePathWithExtensionInLocation(extension, mTmpFolder);
        }

        public static void DeleteTmpFiles(List<string> tmpFiles)
        {
            foreach (string tmpFile in tmpFiles)
                DeleteTmpFile(tmpFile);
        }

        /// <summary>
        /// Null paths, missing files and delete failures are all ignored, so callers may pass paths
        /// that were never created.
        /// </summary>
        public static void DeleteTmpFile(string tmpFile)
        {
            if (tmpFile == null)
                return;

            try
            {
                if (!File.Exists(tmpFile))
                    return;

                File.Delete(tmpFile);
            }
            catch {}
        }

        public static string GetTmpFilePath()
        {
            return GetTmpFilePathWithExtension(string.Empty);
        }

        internal static string GetTmpFilePathWithExtensionInLocation(
            string extension, string location)
        {
            // A null location falls back to the shared temp folder.
            if (location == null)
                location = mTmpFolder;

            return Path.Combine(location, GetTmpFileNameWithExtension(extension));
        }

        static string GetTmpFileNameWithExtension(string extension)
        {
            //this was done this way because this way we open the file
            //in the form uuid.extension, instead of uuid.tmp.extension, causing
            //open the diff within an external process.
            string result = System.Guid.NewGuid().ToString();
            if (string.IsNullOrEmpty(extension))
            {
                extension = ".txt"; // MONO: Can't open files for which the extension isn't in the list because we don't have a default app assigned.
            }
            // The extension is appended verbatim, so it must carry its own dot: ".cs" gives
            // "<guid>.cs".
            return result + extension;
        }

        /// <summary>
        /// Resolved once, when the type is initialized.
        /// </summary>
        static string mTmpFolder = Codice.Utils.TempPath.GetTempPath();
    }
}
