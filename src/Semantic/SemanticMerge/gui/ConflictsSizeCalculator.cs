/*
 * Measures how many lines each manual conflict spans and joins those sizes into a comma-separated
 * string for the conflicts report. Conflicts that are automatic or resolved with AutoMerge are
 * skipped. A modified-modified conflict is sized by diffing each side's text against its base
 * declaration and merging both block lists into text conflicts. Other conflicts take the larger of
 * the two sides' sizes: deletions, moves and container changes count as one line, additions count
 * their declared line span, and changes count their differing text.
 */
using System;
using System.Text;
using System.Collections.Generic;

using Codice.CM.Client.Differences;
using Codice.CM.Client.Differences.Graphic;
using Codice.CM.Client.Differences.Merge;
using Codice.Tree;

namespace Codice.CM.SemanticMerge.Gui
{
    public static class ConflictsSizeCalculator
    {
        /// <summary>
        /// With no manual conflicts the result is "0". Otherwise the trailing separator is trimmed,
        /// e.g. sizes 3 and 1 give "3,1".
        /// </summary>
        public static string GetConflictsSizeStr(IList<Conflict> conflictList)
        {
            string separator = ",";

            StringBuilder sb = new StringBuilder();
            foreach(int size in GetConflictsSize(conflictList))
            {
                sb.Append(size.ToString() + separator);
            }

            if (sb.Length == 0)
                return "0";

            if (sb.Length > 0)
                sb.Remove(sb.Length - separator.Length, separator.Length);

            return sb.ToString();
        }

        /// <summary>
        /// Other conflict kinds use the larger side, e.g. a source addition spanning 5 lines
        /// against a destination deletion sized 1 gives 5.
        /// </summary>
        public static int GetManualConflictSize(Conflict conflict)
        {
            if (conflict is ModifiedModifiedConflict)
                return GetModifiedModifiedConflictSize((ModifiedModifiedConflict)conflict);

            int srcSize = GetDifferenceSize(conflict.SrcDiff);
            int dstSize = GetDifferenceSize(conflict.DstDiff);

            return Math.Max(srcSize, dstSize);
        }

        static List<int> GetConflictsSize(IList<Conflict> conflictList)
        {
            List<int> conflictsSize = new List<int>();
            foreach(Conflict conflict in conflictList)
            {
                if(conflict.IsAutomatic() ||
                    conflict.ConflictResolutionOption == ResolveConflictAction.AutoMerge)
                    continue;

                int conflictSize = ConflictsSizeCalculator.GetManualConflictSize(conflict);
                conflictsSize.Add(conflictSize);
            }

            return conflictsSize;
        }

        static int GetModifiedModifiedConflictSize(ModifiedModifiedConflict conflict)
        {
            // A container declaration counts as a single line without text diffing. Only the
            // destination declaration is checked for this.
            if (ContainerDeclaration.IsContainer(conflict.DstDiff.Declaration))
                return 1;

            List<DifferencesBlock> srcTextDifferencesBlock = GenerateTextDifferences((DiffChanged)conflict.SrcDiff);
            List<DifferencesBlock> dstTextDifferencesBlock = GenerateTextDifferences((DiffChanged)conflict.DstDiff);

            ConflictCollection conflicts = FileMerge.GenerateConflictsFromBoth(srcTextDifferencesBlock, dstTextDifferencesBlock, false);
            return MergetoolGui.ConflictsSizeCalculator.GetConflictsTotalSize(conflicts.Conflicts);
        }

        static int GetDifferenceSize(Difference diff)
        {
            if ( diff.Type == DifferenceType.Deleted ||
                diff.Type == DifferenceType.Moved)
            {
                return 1; // only single line changed
            }

            if (diff.Type == DifferenceType.Added)
                return GetLines(diff.Declaration.LocationSpan);

            // Any type other than Deleted, Moved or Added is cast to DiffChanged.
            return GetDiffChangedSize((DiffChanged)diff);
        }

        static int GetDiffChangedSize(DiffChanged diffChanged)
        {
            if (ContainerDeclaration.IsContainer(diffChanged.Declaration))
                return 1; // It can be size of function header, attribute, namespace...

            List<DifferencesBlock> textDifferencesBlock = GenerateTextDifferences(diffChanged);
            return MergetoolGui.ConflictsSizeCalculator.GetDifferencesSize(textDifferencesBlock);
        }
        
        static int GetLines(LocationSpan location)
        {
            return location.EndLine - location.StartLine + 1;
        }

        /// <summary>
        /// Diffs the base declaration's text against this side's declaration text, both using
        /// NoComparison, and groups the differences into blocks that the size calculations consume.
        /// </summary>
        static List<DifferencesBlock> GenerateTextDifferences(DiffChanged diffChanged)
        {
            DiffComparableContent baseContent = new DiffComparableContent(
                DiffContent.Build(diffChanged.BaseDeclaration.GetText()),
                ComparisonMethodTypes.NoComparison);
            DiffComparableContent declContent = new DiffComparableContent(
                DiffContent.Build(diffChanged.Declaration.GetText()),
                ComparisonMethodTypes.NoComparison);

            DiffCollection differences = TextDiffInfoCalculator.CalculateDifferences(
                baseContent,
                declContent,
                ComparisonMethodTypes.NoComparison);

            return TextDiffInfoCalculator.GenerateDifferencesBlock(differences);
        }
    }
}
