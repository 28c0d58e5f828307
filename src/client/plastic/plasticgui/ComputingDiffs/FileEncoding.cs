/*
 * Small helpers for file encodings and writing text files. One picks the encoding for a path,
 * falling back to the default. One derives a merge result's encoding from its base, source and
 * destination contributors. One writes text to disk, either with the line endings rewritten or
 * verbatim.
 */
using System.IO;
using System;
using System.Text;

using Codice.Client.Common;
using Codice.Client.Common.Encryption;
using Codice.Client.Common.EventTracking;
using Codice.Client.BaseCommands;
using Codice.Utils;
using Codice.LogWrapper;

namespace Codice.CM.SemanticMerge
{
    public static class FileEncoding
    {
        public static Encoding Get(string path)
        {
            // A null or empty path gives null rather than the default encoding, so callers must
            // handle null.
            if (String.IsNullOrEmpty(path))
                return null;

            Encoding encoding = EncodingManager.GetEncoding(path);

            if (encoding != null)
                return encoding;

            // Paths with no known encoding fall back to the default encoding.
            return EncodingManager.DefaultEncoding;
        }
    }

    public static class ResultEncoding
    {
        public static Encoding Get(SemanticMergeSource.ItemContributors contributor)
        {
            return Codice.CM.Client.Differences.MergeEncodingCalculator.CalculateResultEncoding(
                contributor.Base.Encoding,
                contributor.Src.Encoding,
                contributor.Dst.Encoding);
        }
    }

    public static class FileWriter
    {
        public static void WriteFile(string text, string file)
        {
            WriteFile(text, file, EncodingManager.DefaultEncoding, Environment.NewLine);
        }

        /// <summary>
        /// Each line is rewritten with endOfLine, so the output ends with endOfLine even if the
        /// text did not; for example "a\r\nb" with "\n" becomes "a\nb\n". Empty text gives an empty
        /// file.
        /// </summary>
        public static void WriteFile(string text, string file, Encoding encoding, string endOfLine)
        {
            using (StringReader sr = new StringReader(text))
            {
                using (StreamWriter sw = new StreamWriter(file, false, encoding))
                {
                    sw.NewLine = endOfLine;

                    string line;
                    while ((line = sr.ReadLine()) != null)
                        sw.WriteLine(line);
                }
            }
        }

        internal static void WriteFile(string text, string fileName, Encoding encoding)
        {
            // A read-only file is made writable first so it can be overwritten.
            if (File.Exists(fileName))
                Codice.CM.Client.Differences.Graphic.SaveFileOperations.SetWritable(fileName);

            if (encoding == null)
                encoding = Codice.Client.Common.EncodingManager.DefaultEncoding;

            // Unlike the overload above, the text is written verbatim with its line endings
            // untouched.
            using (StreamWriter sw = new StreamWriter(fileName, false, encoding))
            {
                sw.Write(text);
            }
        }
    }
}
