/*
 * Groups a diff result into the categories shown in the differences tree. Moves are split into
 * within-file and multi-file groups, and any move carrying a rename is also listed in the Renamed
 * category, so one move can appear twice. Categories are added in the fixed order Added,
 * MultiFileMoved, Moved, Changed, Deleted, Renamed, each is sorted by location, and empty ones are
 * left out.
 */
using System;
using System.Collections.Generic;

using Codice.Client.Common.Threading;
using Codice.CM.SemanticMerge;
using Codice.CM.SemanticMerge.Gui;
using Codice.Tree;

namespace XDiffGui.Semantic
{
    public static class DifferencesTreeBuilder
    {
        public static List<DifferenceCategory> BuildDifferencesCategories(DiffResult differences)
        {
            List<Difference> withinFileDifferences;
            List<Difference> outOfFileDifferences;
            GetMovedDifferences(differences.Moved, out withinFileDifferences, out outOfFileDifferences);

            List<DifferenceCategory> differenceCategories = new List<DifferenceCategory>();

            FillDifferencesTreeViewCategory(differenceCategories,
                DifferenceCategoryType.Added, differences.Added);

            FillDifferencesTreeViewCategory(differenceCategories,
                DifferenceCategoryType.MultiFileMoved, outOfFileDifferences);

            FillDifferencesTreeViewCategory(differenceCategories,
                DifferenceCategoryType.Moved, withinFileDifferences);

            FillDifferencesTreeViewCategory(differenceCategories,
                DifferenceCategoryType.Changed, differences.Modified);

            FillDifferencesTreeViewCategory(differenceCategories,
                DifferenceCategoryType.Deleted, differences.Deleted);

            FillDifferencesTreeViewCategory(differenceCategories,
                DifferenceCategoryType.Renamed, GetRenamedDifferences(differences.Moved));

            return differenceCategories;
        }

        /// <summary>
        /// Sort runs on the list passed in, so the diff result's own Added, Modified and Deleted
        /// lists are reordered by location. The category object is created before its nodes because
        /// each node keeps a reference to it as its parent.
        /// </summary>
        static void FillDifferencesTreeViewCategory<T>(
            List<DifferenceCategory> differenceCategories, DifferenceCategoryType type, List<T> differences) where T : Difference
        {
            if (differences.Count == 0)
                return;

            differences.Sort(new DifferencesByLocationComparer());

            DifferenceCategory diffCategory = new DifferenceCategory(type);
            List<DifferenceNode> diffNodes = new List<DifferenceNode>();
            foreach (T difference in differences)
            {
                diffNodes.Add(new DifferenceNode(diffCategory, difference));
            }
            diffCategory.SetDifferences(diffNodes);
            differenceCategories.Add(diffCategory);
        }

        /// <summary>
        /// A move with neither a position nor a parent change, such as a pure rename, lands in
        /// neither list and shows up only under Renamed.
        /// </summary>
        static void GetMovedDifferences(List<DiffMoved> movedDifferences,
            out List<Difference> withinFileDifferences, out List<Difference> outOfFileDifferences)
        {
            withinFileDifferences = new List<Difference>();
            outOfFileDifferences = new List<Difference>();
            foreach (DiffMoved diffMoved in movedDifferences)
            {
                if (!MovedTypesOperator.ContainsAny(diffMoved.MovedType, MovedType.PositionChanged | MovedType.ParentChanged))
                    continue;

                if (diffMoved.IsMultiFile())
                {
                    outOfFileDifferences.Add(diffMoved);
                    continue;
                }
                withinFileDifferences.Add(diffMoved);
            }
        }

        static List<Difference> GetRenamedDifferences(List<DiffMoved> differences)
        {
            List<Difference> renamedDifferences = new List<Difference>();
            foreach (DiffMoved diff in differences)
            {
                if (MovedTypesOperator.ContainsAny(diff.MovedType, MovedType.Renamed))
                    renamedDifferences.Add(diff);
            }
            return renamedDifferences;
        }
    }
}
