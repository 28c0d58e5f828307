/*
 * Contract for merging base, source and destination files into a result file, with a symbolic name
 * for each input, a comparison method, a syntax and encodings.
 */
using System.Text;

using Codice.CM.Client.Differences;

namespace Codice.CM.SemanticMerge.Gui.Controller
{
    public interface I3WayMergeExecutor
    {
        bool CheckIsValid();

        bool Merge(
            string baseFile, string srcFile, string dstFile,
            string baseSymbolicName, string srcSymbolicName, string dstSymbolicName,
            ComparisonMethodTypes comparisonMethod, string syntaxType,
            Encoding defaultEncoding, string resultFile, Encoding resultEncoding);
    }
}
