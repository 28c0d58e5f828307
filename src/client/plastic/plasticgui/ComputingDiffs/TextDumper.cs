/*
 * Round-trips text through temporary files. Declaration text or plain text is written to a new
 * temp file with the requested extension. The file can then be read back and deleted in one call.
 */
using System;
using System.IO;

using Codice.CM.Common;
using Codice.LogWrapper;
using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    public class TextDumper
    {
        public static string DumpDeclarationTextToTempFile(
            Declaration declaration,
            string fileExtension)
        {
            // A null declaration gives an empty file rather than failing.
            string content = declaration != null ? declaration.GetText() : string.Empty;

            return DumpTextToTempFile(content, fileExtension);
        }

        public static string DumpTextToTempFile(string text, string fileExtension)
        {
            string file = TmpFSHelper.GetTmpFilePathWithExtension(fileExtension);

            // File.CreateText writes UTF-8 and replaces any existing file.
            using (StreamWriter sw = File.CreateText(file))
            {
                sw.Write(text);
            }

            return file;
        }

        public static string ReadAndDeleteTempFile(string file)
        {
            try
            {
                using (StreamReader sr = new StreamReader(file))
                {
                    return sr.ReadToEnd();
                }
            }
            finally
            {
                // Deletion happens even when reading throws.
                SafeDeleteFile(file);
            }
        }

        public static void SafeDeleteFile(string file)
        {
            mLog.DebugFormat("SafeDeleteFile {0}", file);

            // Missing files and delete failures are both ignored, so this never throws on cleanup.
            if (!File.Exists(file))
                return;

            try
            {
                File.Delete(file);
            }
            catch (Exception)
            {
            }
        }

        static readonly ILog mLog = LogManager.GetLogger("TextDumper");
    }
}
