using Codice.CM.SemanticMerge;
using Codice.CM.SemanticMerge.Gui.Model;

namespace Codice.CM.SemanticMerge.Gui.Controller
{
    internal static class FileMergeToolExecutor
    {
        /// <summary>
        /// Returns the executor's own verdict unchanged.
        /// </summary>
        internal static bool MergeContributors(SemanticToolInfo toolInfo, I3WayMergeExecutor executor)
        {
            ItemContributors itemContributors = toolInfo.ItemContributors[0];

            return executor.Merge(
                itemContributors.Base.FileInfo.FileName,
                itemContributors.Src.FileInfo.FileName,
                itemContributors.Dst.FileInfo.FileName,
                itemContributors.Base.FileInfo.SymbolicName,
                itemContributors.Src.FileInfo.SymbolicName,
                itemContributors.Dst.FileInfo.SymbolicName,
                toolInfo.GetComparisonMethodExternalTool(),
                toolInfo.GetDefaultSyntaxTypeExternalTool(),
                toolInfo.DefaultEncoding,
                itemContributors.ResultFile,
                toolInfo.UserResultEncoding);
        }
    }
}
