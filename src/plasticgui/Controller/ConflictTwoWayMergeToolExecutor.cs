using XDiffGui.Semantic;

using Codice.CM.SemanticMerge;
using Codice.CM.SemanticMerge.Gui.Model;
using Codice.Tree;

namespace Codice.CM.SemanticMerge.Gui.Controller
{
    internal static class ConflictTwoWayMergeToolExecutor
    {
        /// <summary>
        /// Returns false with resultText null when the executor is not usable or Merge fails;
        /// otherwise it returns the text read back from the result file.
        /// </summary>
        internal static bool TryMergeConflict(
            Conflict conflict,
            TreeNode srcTree,
            TreeNode dstTree,
            SemanticToolInfo toolInfo,
            IHeaderPrinter headerPrinter,
            I2WayMergeExecutor mergeExecutor,
            out string resultText)
        {
            resultText = null;

            if (!mergeExecutor.CheckIsValid()) return false;

            string fileExtension = toolInfo.GetFileExtension();
            ItemContributors itemContributors = toolInfo.ItemContributors[0];

            // Label format is "<role>:<declaration header>", for example "Source:<header>".
            string srcContributorName = string.Format("{0}:{1}",
                SemanticLocalization.GetString(SemanticLocalization.Name.Source),
                headerPrinter.Print(conflict.SrcDiff.Declaration));

            string dstContributorName = string.Format("{0}:{1}",
                SemanticLocalization.GetString(SemanticLocalization.Name.Destination),
                headerPrinter.Print(conflict.DstDiff.Declaration));

            // These start as null so that cleanup skips any file that was never created.
            string tmpSrc = null;
            string tmpDst = null;

            try
            {
                tmpSrc = TextDumper.DumpTextToTempFile(
                    GetText(conflict.SrcDiff.Declaration, srcTree), fileExtension);
                tmpDst = TextDumper.DumpTextToTempFile(
                    GetText(conflict.DstDiff.Declaration, dstTree), fileExtension);

                string tmpResult = TmpFSHelper.GetTmpFilePathWithExtension(fileExtension);

                if (!mergeExecutor.Merge(
                    tmpSrc, tmpDst,
                    srcContributorName, dstContributorName,
                    toolInfo.GetComparisonMethodExternalTool(),
                    toolInfo.GetDefaultSyntaxTypeExternalTool(),
                    toolInfo.DefaultEncoding,
                    tmpResult, null))
                {
                    return false;
                }

                resultText = TextDumper.ReadAndDeleteTempFile(tmpResult);
                return true;
            }
            finally
            {
                if (tmpSrc != null) TextDumper.SafeDeleteFile(tmpSrc);
                if (tmpDst != null) TextDumper.SafeDeleteFile(tmpDst);
            }
        }

        /// <summary>
        /// Containers are looked up by Id in the given tree and their full node text is used; other
        /// declarations supply their own Text directly.
        /// </summary>
        static string GetText(Declaration declaration, TreeNode tree)
        {
            if (!ContainerDeclaration.IsContainer(declaration))
                return declaration.Text;

            return TreeNodeFinder.FindNode(declaration.Id, tree).GetFullText();
        }
    }
}
