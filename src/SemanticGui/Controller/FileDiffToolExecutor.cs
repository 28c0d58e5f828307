/*
 * Launches whole-file comparisons through an IDifferencesExecutor, using paths and symbolic names
 * from the tool info's contributors. One entry point compares the base file with a chosen
 * contributor. The other two compare the first item's source with its destination, either with or
 * without waiting for the tool to exit. Every call passes false for cleanup, because these are the
 * actual input files rather than temporary copies.
 */
using System.IO;

using Codice.CM.SemanticMerge.Gui.Model;
using Codice.Tree;

namespace Codice.CM.SemanticMerge.Gui.Controller
{
    public static class FileDiffToolExecutor
    {
        /// <summary>
        /// Base is always the left side, so any contributor other than Source or Destination
        /// compares the base file with itself.
        /// </summary>
        public static void ShowDifferences(
            SemanticToolInfo toolInfo, ItemContributors itemContributors,
            Contributor contributor, IDifferencesExecutor executor)
        {
            SemanticMergeFileInfo srcFileInfo = 
                itemContributors.Base.FileInfo;

            SemanticMergeFileInfo dstFileInfo = GetDestination(
                itemContributors, contributor);

            executor.ShowDifferences(
                srcFileInfo.FileName, dstFileInfo.FileName,
                srcFileInfo.SymbolicName, dstFileInfo.SymbolicName,
                toolInfo.GetComparisonMethodExternalTool(),
                toolInfo.GetDefaultSyntaxTypeExternalTool(),
                toolInfo.DefaultEncoding, false);
        }

        /// <summary>
        /// Returns whatever the executor reports; ExternalDiffToolExecutor returns false when no
        /// tool is set or launching fails.
        /// </summary>
        internal static bool ShowDifferencesWaitForExit(
            SemanticToolInfo toolInfo, IDifferencesExecutor executor)
        {
            SemanticMergeFileInfo srcFileInfo = toolInfo.ItemContributors[0].Src.FileInfo;
            SemanticMergeFileInfo dstFileInfo = toolInfo.ItemContributors[0].Dst.FileInfo;

            return executor.ShowDifferencesWaitForExit(
                srcFileInfo.FileName, dstFileInfo.FileName,
                srcFileInfo.SymbolicName, dstFileInfo.SymbolicName,
                toolInfo.GetComparisonMethodExternalTool(),
                toolInfo.GetDefaultSyntaxTypeExternalTool(),
                toolInfo.DefaultEncoding, false);
        }

        /// <summary>
        /// Takes the same inputs as the method above but does not wait for the tool to exit.
        /// </summary>
        internal static bool ShowDifferences(
            SemanticToolInfo toolInfo,
            IDifferencesExecutor executor)
        {
            SemanticMergeFileInfo srcFileInfo = toolInfo.ItemContributors[0].Src.FileInfo;
            SemanticMergeFileInfo dstFileInfo = toolInfo.ItemContributors[0].Dst.FileInfo;

            return executor.ShowDifferences(
                srcFileInfo.FileName, dstFileInfo.FileName,
                srcFileInfo.SymbolicName, dstFileInfo.SymbolicName,
                toolInfo.GetComparisonMethodExternalTool(),
                toolInfo.GetDefaultSyntaxTypeExternalTool(),
                toolInfo.DefaultEncoding, false);
        }

        /// <summary>
        /// Maps the chosen contributor to its file info, with base as the default.
        /// </summary>
        static SemanticMergeFileInfo GetDestination(
            ItemContributors contributors, Contributor contributor)
        {
            switch (contributor)
            {
                case Contributor.Source:
                    return contributors.Src.FileInfo;
                case Contributor.Destination:
                    return contributors.Dst.FileInfo;
                default: return contributors.Base.FileInfo;
            }
        }
    }
}
