/*
 * Resolves one semantic conflict by writing the base, source and destination text of the
 * conflicting declaration to temporary files and handing them to a 3-way merge executor. If the
 * executor reports success, the merged text comes back in resultText. The conflict is handled only
 * when both sides are modifications, because the base text comes from the source side's
 * BaseDeclaration. The temporary input files are removed in every case.
 */
using XDiffGui.Semantic;

using Codice.CM.SemanticMerge;
using Codice.CM.SemanticMerge.Gui.Model;
using System.IO;

namespace Codice.CM.SemanticMerge.Gui.Controller
{
    internal class ConflictMergeToolExecutor
    {
        /// <summary>
        /// Returns false and leaves resultText null when the executor is not usable, when either
        /// side is not a DiffChanged, or when Merge reports failure; it returns true only after the
        /// result file has been read.
        /// </summary>
        internal static bool TryMergeConflict(
            Conflict conflict,
            SemanticToolInfo toolInfo, 
            IHeaderPrinter headerPrinter,
            I3WayMergeExecutor mergeExecutor,
            out string resultText)
        {
            resultText = null;

            if (!mergeExecutor.CheckIsValid()) return false;

            DiffChanged srcChanged = conflict.SrcDiff as DiffChanged;
            DiffChanged dstChanged = conflict.DstDiff as DiffChanged;

            // Only modified/modified pairs supply a base declaration and a changed declaration on
            // each side, which is what a 3-way merge needs.
            if (srcChanged == null || dstChanged == null) return false;

            string fileExtension = toolInfo.GetFileExtension();
            // Symbolic names always come from the first contributor set, whatever file the
            // conflict belongs to.
            ItemContributors itemContributors = toolInfo.ItemContributors[0];

            // Each label is "<role>:<declaration header> (<symbolic name>)"; the base header is
            // printed from the source side's BaseDeclaration.
            string baseContributorName = string.Format("{0}:{1} ({2})", 
                SemanticLocalization.GetString(SemanticLocalization.Name.Base),
                headerPrinter.Print(srcChanged.BaseDeclaration),
                itemContributors.Base.FileInfo.SymbolicName);

            string srcContributorName = string.Format("{0}:{1} ({2})",
                SemanticLocalization.GetString(SemanticLocalization.Name.Source),
                headerPrinter.Print(srcChanged.Declaration),
                itemContributors.Src.FileInfo.SymbolicName);

            string dstContributorName = string.Format("{0}:{1} ({2})",
                SemanticLocalization.GetString(SemanticLocalization.Name.Destination),
                headerPrinter.Print(dstChanged.Declaration),
                itemContributors.Dst.FileInfo.SymbolicName);

            // These start as null so the finally block deletes only the files created before any
            // dump throws.
            string tmpBase = null;
            string tmpSrc = null;
            string tmpDst = null;

            try
            {
                tmpBase = TextDumper.DumpTextToTempFile(
                    srcChanged.BaseDeclaration.GetTextForMergeResolution(), fileExtension);
                tmpSrc = TextDumper.DumpTextToTempFile(
                    srcChanged.Declaration.GetTextForMergeResolution(), fileExtension);
                tmpDst = TextDumper.DumpTextToTempFile(
                    dstChanged.Declaration.GetTextForMergeResolution(), fileExtension);

                // Only a path is produced here; the merge tool is expected to write the result to
                // it.
                string tmpResult = TmpFSHelper.GetTmpFilePathWithExtension(fileExtension);

                if (!mergeExecutor.Merge(
                    tmpBase, tmpSrc, tmpDst,
                    baseContributorName, srcContributorName, dstContributorName,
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
                if (tmpBase != null) TextDumper.SafeDeleteFile(tmpBase);
                if (tmpSrc != null) TextDumper.SafeDeleteFile(tmpSrc);
                if (tmpDst != null) TextDumper.SafeDeleteFile(tmpDst);
            }
        }
    }
}
