/*
 * Writes a plain-text statistics report about a semantic merge to the file named by the tool
 * info's ConflictsReportFile. Print() computes the merge itself by parsing the contributors with a
 * language parser and running a MergeResolver, while Print(mergeResult) takes a result that was
 * already computed. GetMergeResultStr formats one line per category count, plus yes/no flags and
 * derived counts from the static helpers, which other code can also call on their own. Each call
 * rewrites the whole report file.
 */
using System.Collections.Generic;
using System.IO;
using Codice.CM.SemanticMerge.Gui.Model;

namespace Codice.CM.SemanticMerge.Gui
{
    public class ConflictsReportPrinter
    {
        public ConflictsReportPrinter(SemanticToolInfo toolInfo, IAutomatic3WayMergeExecutor automatic3WayMergeExecutor)
        {
            mToolInfo = toolInfo;
            mAutomatic3WayMergeExecutor = automatic3WayMergeExecutor;
        }

        /// <summary>
        /// The parser is disposed in the finally block even when building the merge throws.
        /// Printing comes after the try, so an exception here propagates and no report is written.
        /// </summary>
        public void Print()
        {
            SemanticMergeResult mergeResult = null;
            IParser parser = ParserUtils.InitParser(mToolInfo.FileLanguage);
            try
            {
                SemanticMergeSource mergeSource =
                    new SemanticMergeSource(
                        ItemContributorsAdapter.AdaptToModel(mToolInfo.ItemContributors),
                        parser);

                MergeResolver resolver = new MergeResolver(
                    mergeSource,
                    mToolInfo.MergeDeclarations,
                    mToolInfo.TextSettings,
                    FormatterFactory.GetFormatter(mToolInfo.FileLanguage),
                    mAutomatic3WayMergeExecutor);

                mergeResult = resolver.CalculateMerge();
            }
            finally
            {
                ParserUtils.DisposeParser(parser);
            }

            Print(mergeResult);
        }

        public void Print(SemanticMergeResult mergeResult)
        {
            // StreamWriter on a path overwrites any existing report rather than appending.
            using (StreamWriter w = new StreamWriter(mToolInfo.ConflictsReportFile))
                w.WriteLine(GetMergeResultStr(mergeResult));
        }

        /// <summary>
        /// An empty list counts as automatic. Otherwise the file is automatic only when no conflict
        /// needs manual work, e.g. three conflicts all resolved with AutoMerge give a manual count
        /// of 0 and true.
        /// </summary>
        public static bool IsAutomaticFileConflict(IList<Conflict> conflictList)
        {
            if (conflictList.Count == 0)
                return true;

            return GetManualConflictsCount(conflictList) == 0;
        }

        /// <summary>
        /// Both counts must agree: the number of conflicts must equal the ModifiedModified count
        /// and the standard-tool detection count. For example, 4 conflicts, 4 ModifiedModified
        /// entries and 3 detected give false.
        /// </summary>
        public static bool IsDetectedByStandardMergeTool(SemanticMergeResult mergeResult)
        {
            if(mergeResult.Conflicts.Count != mergeResult.ModifiedModified.Count)
                return false;

            return mergeResult.Conflicts.Count == StandardMergeConflictsCalculator.DetectedConflictsByStandardMergeTool(mergeResult);
        }

        /// <summary>
        /// A conflict counts as manual when it is neither automatic nor resolved with the AutoMerge
        /// option.
        /// </summary>
        public static int GetManualConflictsCount(IList<Conflict> conflictList)
        {
            int count = 0;

            foreach (var conflict in conflictList)
            {
                if (!conflict.IsAutomatic() &&
                    !(conflict.ConflictResolutionOption == ResolveConflictAction.AutoMerge))
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Counts the conflicts the standard merge tool would not detect, e.g. 5 conflicts with 2
        /// detected by it give 3.
        /// </summary>
        public static int GetSemanticConflictsCount(SemanticMergeResult mergeResult)
        {
            int detectedByStandardMergeTool = StandardMergeConflictsCalculator.DetectedConflictsByStandardMergeTool(mergeResult);
            return mergeResult.Conflicts.Count - detectedByStandardMergeTool;
        }

        /// <summary>
        /// The argument order must match placeholder indexes 0 to 26. The DeletedDeleted line reads
        /// the DeletedDeletedWarning list, and the last value is the comma-separated list of manual
        /// conflict sizes from ConflictsSizeCalculator.
        /// </summary>
        string GetMergeResultStr(SemanticMergeResult mergeResult)
        {
            return string.Format("EvilTwins: {0} " +
                "\nAddedMoved: {1} " +
                "\nAddedDeleted: {2} " +
                "\nModifiedModified: {3} " +
                "\nModifiedDeleted: {4} " +
                "\nMovedAdded: {5} " +
                "\nMovedDeleted: {6} " +
                "\nDivergentMoved: {7} " +
                "\nCycleMoved: {8} " +
                "\nMovedEvilTwins: {9} " +
                "\nDeletedAdded: {10} " +
                "\nDeletedModified: {11} " +
                "\nDeletedMoved: {12} " +
                "\nDeletedDeleted: {13} " +
                "\nAddsToApply: {14} " +
                "\nDeletesToApply: {15} " +
                "\nMovesToApply: {16} " +
                "\nModifiesToApply: {17} " +
                "\nDiscardedAdded: {18} " +
                "\nDiscardedModified: {19} " +
                "\nDiscardedMoved: {20} " +
                "\nDiscardedDeleted: {21} " +
                "\nDetectedByStandardMergeTool: {22} " +
                "\nAutomaticFileConflict: {23} " +
                "\nConflicts: {24} " +
                "\nSemanticConflicts: {25} " +
                "\nManualConflictsSize: {26} " +
                "\n",
                mergeResult.EvilTwins.Count,
                mergeResult.AddedMoved.Count,
                mergeResult.AddedDeleted.Count,
                mergeResult.ModifiedModified.Count,
                mergeResult.ModifiedDeleted.Count,
                mergeResult.MovedAdded.Count,
                mergeResult.MovedDeleted.Count,
                mergeResult.DivergentMoved.Count,
                mergeResult.CycleMoved.Count,
                mergeResult.MovedEvilTwins.Count,
                mergeResult.DeletedAdded.Count,
                mergeResult.DeletedModified.Count,
                mergeResult.DeletedMoved.Count,
                mergeResult.DeletedDeletedWarning.Count,
                mergeResult.AddsToApply.Count,
                mergeResult.DeletesToApply.Count,
                mergeResult.MovesToApply.Count,
                mergeResult.ModifiesToApply.Count,
                mergeResult.DiscardedAdded.Count,
                mergeResult.DiscardedModified.Count,
                mergeResult.DiscardedMoved.Count,
                mergeResult.DiscardedDeleted.Count,
                IsDetectedByStandardMergeTool(mergeResult) ? "yes" : "no",
                IsAutomaticFileConflict(mergeResult.Conflicts) ? "yes" : "no",
                mergeResult.Conflicts.Count,
                GetSemanticConflictsCount(mergeResult),
                ConflictsSizeCalculator.GetConflictsSizeStr(mergeResult.Conflicts));
        }

        /// <summary>
        /// Supplies the language, contributors, merge settings and report path used by both Print
        /// overloads.
        /// </summary>
        SemanticToolInfo mToolInfo;
        IAutomatic3WayMergeExecutor mAutomatic3WayMergeExecutor;
    }
}
