/*
 * Opens an external two-way comparison of two conflicting declarations. Each declaration's text is
 * written to a temporary file with the configured extension, and each label is a localized
 * contributor name plus the printed declaration header. Both files go to the executor, which is
 * asked to clean them up.
 */
using System.Text;

using Codice.CM.SemanticMerge.Gui.Model;
using Codice.Tree;
using XDiffGui.Semantic;

namespace Codice.CM.SemanticMerge.Gui.Controller
{
    public static class ConflictDiffToolExecutor
    {
        public static void ShowConflictDifferences(
            Declaration srcDeclaration, Declaration dstDeclaration,
            SemanticToolInfo toolInfo, IHeaderPrinter headerPrinter,
            IDifferencesExecutor executor)
        {

            // The label format is "<localized source name>:<printed header>".
            string srcContributorName = string.Format("{0}:{1}",
                    SemanticLocalization.GetString(SemanticLocalization.Name.ContributorNameSource),
                    headerPrinter.Print(srcDeclaration));

            string dstContributorName = string.Format("{0}:{1}",
                SemanticLocalization.GetString(SemanticLocalization.Name.ContributorNameDestination),
                headerPrinter.Print(dstDeclaration));

            string defaultExtension = toolInfo.GetFileExtension();

            string srcFile = TextDumper.DumpDeclarationTextToTempFile(
                srcDeclaration, defaultExtension);

            string dstFile;
            // If writing the destination file fails, the source temp file already written is
            // deleted before rethrowing, because no executor will receive it.
            try
            {
                dstFile = TextDumper.DumpDeclarationTextToTempFile(
    dstDeclaration, defaultExtension);
            }
            catch
            {
                TextDumper.SafeDeleteFile(srcFile);
                throw;
            }

            // The final true hands both temp files to the executor for cleanup;
            // ExternalDiffToolExecutor deletes them once the tool ends or fails.
            executor.ShowDifferences(
                srcFile, dstFile, srcContributorName, dstContributorName,
                toolInfo.GetComparisonMethodExternalTool(),
                toolInfo.GetDefaultSyntaxTypeExternalTool(),
                toolInfo.DefaultEncoding, true);
        }
    }
}
