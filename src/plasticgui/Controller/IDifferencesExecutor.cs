/*
 * Contract for showing the differences between a source and a destination file, given names, a
 * comparison method, a syntax and an encoding; ShowDifferencesWaitForExit takes the same arguments
 * and waits for exit.
 */
using System.Text;

using Codice.CM.Client.Differences;

namespace Codice.CM.SemanticMerge.Gui.Controller
{
    public interface IDifferencesExecutor
    {
        bool CheckIsValid();

        bool ShowDifferences(
            string srcFile, string dstFile,
            string srcSymbolicName, string dstSymbolicName,
            ComparisonMethodTypes comparisonMethod, string syntaxType,
            Encoding defaultEncoding, bool bCleanUpFile);

        bool ShowDifferencesWaitForExit(
            string srcFile, string dstFile,
            string srcSymbolicName, string dstSymbolicName,
            ComparisonMethodTypes comparisonMethod, string syntaxType,
            Encoding defaultEncoding, bool bCleanUpFile);
    }
}
