/*
 * Reads a file into a TextFile and keeps the last one created, so that Cancel can stop that read.
 */
namespace MergetoolGui.Merge
{
    public class FileReader
    {
        public Codice.CM.Client.Differences.TextFile ReadFile(string fileName,
            System.Text.Encoding encoding, Codice.CM.Client.Differences.ComparisonMethodTypes comparisonMethod)
        {
            // Each call replaces the stored TextFile, so Cancel reaches only the newest read.
            mTextFile = new Codice.CM.Client.Differences.TextFile(comparisonMethod, encoding);
            mTextFile.BinaryReadComplete(fileName);
            return mTextFile;
        }

        internal void Cancel()
        {
            // Before the first ReadFile there is nothing to cancel.
            if (mTextFile == null)
                return;
            mTextFile.Cancel();
        }

        private Codice.CM.Client.Differences.TextFile mTextFile;
    }
}
