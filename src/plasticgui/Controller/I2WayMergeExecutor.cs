/*
 * Contract for merging a source and a destination file into a result file, given names, a
 * comparison method, a syntax and encodings.
 */
using System.Text;

using Codice.CM.Client.Differences;

namespace Codice.CM.SemanticMerge.Gui.Controller
{
    public interface I2WayMergeExecutor
    {
        bool CheckIsValid();

        bool Merge(
            string srcFile, string dstFile,
            string srcSymbolicName, string dstSymbolicName,
            ComparisonMethodTypes comparisonMethod, string syntaxType,
            Encoding defaultEncoding, string resultFile, Encoding resultEncoding);
    }
}
