/*
 * Builds a two-way MergeToolInfo for diffing two in-memory texts. It writes each text to its own
 * new temp file and records those paths with the given symbolic names. It marks both files for
 * deletion, since nothing else owns them.
 */
using System.IO;

using Codice.CM.Client.Differences.Merge;

namespace MergetoolGui.Diff
{
    public static class MergeToolInfoCreator
    {
        public static MergeToolInfo CreateToDiffSelection(
            string leftSymbolic, string leftContent,
            string rightSymbolic, string rightContent)
        {
            MergeToolInfo toolInfo = new MergeToolInfo();
            // GetTempFileName creates an empty file and returns its path, so both files exist
            // before anything is written.
            string leftPath = Path.GetTempFileName();
            string rightPath = Path.GetTempFileName();

            Write(leftPath, leftContent);
            Write(rightPath, rightContent);

            toolInfo.Left.SymbolicName = leftSymbolic;
            toolInfo.Right.SymbolicName = rightSymbolic;
            toolInfo.Left.FileName = leftPath;
            toolInfo.Right.FileName = rightPath;

            // These flags tell the consumer to remove the temp files; this class never deletes
            // them.
            toolInfo.DeleteLeftFile = true;
            toolInfo.DeleteRightFile = true;

            return toolInfo;
        }

        static void Write(string path, string content)
        {
            // Disposing the writer flushes the content, and the outer using then closes the
            // stream.
            using (FileStream fileStream = File.OpenWrite(path))
            {
                using (StreamWriter writer = new StreamWriter(fileStream))
                {
                    writer.Write(content);
                }
            }
        }
    }
}
