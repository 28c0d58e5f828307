/*
 * Builds every diff icon for the three-way merge view: the source-versus-base pair, the
 * base-versus-destination pair and the merged result. GenerateMergeIcons must be the entry point.
 * It replaces the static tree finder, conflict-info calculator and icon generator that every
 * helper reads, so each call overwrites the state of the previous one. Contributor icons are
 * delegated to DiffIconsGenerator. Result icons are built here: each difference's declaration id
 * is looked up in the result tree, so the icon position and line range describe the merged text.
 * Ids that are not found are logged and skipped.
 */
using System.Collections.Generic;

using log4net;

using Codice.CM.SemanticMerge;
using Codice.Tree;

using XDiffGui.Semantic;

namespace Codice.CM.SemanticMerge.Gui.Model
{
    internal static class MergeIconsCalculator
    {
        internal static MergeIcons GenerateMergeIcons(
            Codice.Tree.TreeNode resultTree,
            SemanticMergeResult mergeResult,
            DiffResult srcDifferences,
            DiffResult dstDifferences,
            string srcFileIdentifier,
            string dstFileIdentifier)
        {
            // These three fields must be set before any helper runs, because the helpers read them
            // rather than take them as parameters.
            mResultTreeNodeFinder = new TreeNodeFinder(resultTree);
            mConflictInfoCalculator = new DiffIconConflictInfoCalculator(
                mergeResult.Conflicts);
            mDiffIconsGenerator = new DiffIconsGenerator(mConflictInfoCalculator);

            MergeIcons result = new MergeIcons();
            // The MergeIcons lists are filled in place. Source differences go to SrcBase and Src,
            // and destination differences go to BaseDst and Dst.
            GenerateDiffIconsForDifferences(result.SrcBase, result.Src,
                srcDifferences, srcFileIdentifier);
            GenerateDiffIconsForDifferences(result.BaseDst, result.Dst,
                dstDifferences, dstFileIdentifier);
            GenerateDiffIconsForResult(result.Result, mergeResult);
            return result;
        }

        static void GenerateDiffIconsForDifferences(
            List<DiffIcon> leftIcons, List<DiffIcon> rightIcons,
            DiffResult differences, string fileIdentifier)
        {
            // DiffIcons holds references to the caller's lists, so whatever the generator adds
            // ends up directly in the MergeIcons being built.
            DiffIcons diffIcons = new DiffIcons();
            diffIcons.Left = leftIcons;
            diffIcons.Right = rightIcons;

            mDiffIconsGenerator.GenerateDiffIconsForDeleted(diffIcons, differences.Deleted);
            mDiffIconsGenerator.GenerateDiffIconsForAdded(diffIcons, differences.Added);

            List<DiffMoved> movedFileInside;
            List<DiffMoved> movedFileOutside;
            // Moves and modifications are each split into differences inside this file and
            // differences that cross to another file. Each generator call also receives the
            // matching list of the other kind, so a declaration that was both moved and modified
            // can be recognised.
            SemanticDiffCalculatorHelper.GetInsideOutsideFileDifferences(
                differences.Moved, out movedFileInside, out movedFileOutside);
            List<DiffChanged> modifiedFileInside;
            List<DiffChanged> modifiedFileOutside;
            SemanticDiffCalculatorHelper.GetInsideOutsideFileDifferences(
                differences.Modified, out modifiedFileInside, out modifiedFileOutside);

            mDiffIconsGenerator.GenerateDiffIconsForMoved(
                diffIcons, movedFileInside, modifiedFileInside);
            mDiffIconsGenerator.GenerateDiffIconsForMovedOutOfFile(
                diffIcons, movedFileOutside, modifiedFileOutside, fileIdentifier);
            mDiffIconsGenerator.GenerateDiffIconsForModified(
                diffIcons, modifiedFileInside, movedFileInside);
            mDiffIconsGenerator.GenerateDiffIconsForModifiedOutOfFile(
                diffIcons, modifiedFileOutside, movedFileOutside, fileIdentifier);
        }

        /// <summary>
        /// Icons are appended in a fixed order: adds, then moves, then modifications. Each kind
        /// covers both the pending (ToApply) and the already applied differences. After those come
        /// the differences taken from unsolved conflicts.
        /// </summary>
        static void GenerateDiffIconsForResult(List<DiffIcon> icons, SemanticMergeResult mergeResult)
        {
            GenerateResultDiffIconsForAdded(icons, mergeResult.AddsToApply);
            GenerateResultDiffIconsForAdded(icons, mergeResult.AddsApplied);
            GenerateResultDiffIconsForMoved(
                icons, mergeResult.MovesToApply, mergeResult.ModifiesToApply);
            GenerateResultDiffIconsForMoved(
                icons, mergeResult.MovesApplied, mergeResult.ModifiesApplied);
            GenerateResultDiffIconsForModified(
                icons, mergeResult.ModifiesToApply, mergeResult.MovesToApply);
            GenerateResultDiffIconsForModified(
                icons, mergeResult.ModifiesApplied, mergeResult.MovesApplied);

            List<Difference> addedDstDifferences;
            List<Difference> movedDstDifferences;
            List<Difference> modifiedDstDifferences;
            // Only the destination-side difference of each unsolved conflict is turned into a
            // result icon.
            GetDstDifferencesForConflicts(mergeResult.GetUnsolvedConflicts(),
                out addedDstDifferences, out movedDstDifferences, out modifiedDstDifferences);

            GenerateResultDiffIconsForAdded(icons, addedDstDifferences);
            GenerateResultDiffIconsForMoved(
                icons, movedDstDifferences, modifiedDstDifferences);
            GenerateResultDiffIconsForModified(
                icons, modifiedDstDifferences, movedDstDifferences);
        }

        static void GenerateResultDiffIconsForAdded(
            List<DiffIcon> icons, List<Difference> differences)
        {
            // The declaration is looked up in the result tree rather than taken from the
            // difference, so that the line range refers to the merged text.
            foreach (Difference difference in differences)
            {
                Declaration declaration = GetResultDeclaration(difference.Declaration.Id);

                if (declaration == null)
                    continue;

                icons.Add(new DiffIcon
                {
                    IconType = DiffIconType.Added,
                    IconPosition = DiffIconsGenerator.GetIconPosition(declaration),
                    DeclarationRange = new DeclarationRange(
                        declaration.LocationSpan.StartLine,
                        declaration.LocationSpan.EndLine),
                    ConflictInfo = mConflictInfoCalculator.GetConflictInfo(difference),
                });
            }
        }

        static void GenerateResultDiffIconsForMoved(
            List<DiffIcon> icons, List<Difference> moved, List<Difference> changed)
        {
            // The foreach casts each element to DiffMoved, so this list is expected to hold only
            // move differences.
            foreach (DiffMoved difference in moved)
            {
                Declaration declaration = GetResultDeclaration(
                    difference.Declaration.Id);

                if (declaration == null)
                    continue;

                DiffIcon icon = new DiffIcon
                {
                    IconType = DiffIconsGenerator.GetDiffIconMovedType(difference.MovedType),
                    IconPosition = DiffIconsGenerator.GetIconPosition(declaration),
                    DeclarationRange = new DeclarationRange(
                        declaration.LocationSpan.StartLine,
                        declaration.LocationSpan.EndLine),
                    BaseDeclaration = difference.BaseDeclaration,
                    Declaration = difference.Declaration,
                    ConflictInfo = mConflictInfoCalculator.GetConflictInfo(difference),
                };
                // For a move that spans more than one file, the moved declaration is also recorded
                // as the icon's target.
                if (difference.IsMultiFile())
                {
                    icon.TargetDeclaration = difference.Declaration;
                }
                // A declaration that was both moved and changed gets a single icon carrying both
                // flags. For example, Moved becomes Moved|Changed. The modified pass then skips
                // that declaration.
                if (changed.ContainsDifferenceForDeclaration(difference.Declaration.Id))
                {
                    icon.IconType |= DiffIconType.Changed;
                }
                icons.Add(icon);
            }
        }

        static void GenerateResultDiffIconsForModified(
            List<DiffIcon> icons, List<Difference> modified, List<Difference> moved)
        {
            foreach (DiffChanged difference in modified)
            {
                // This skip mirrors the flag merge in the moved pass and prevents a second,
                // Changed-only icon for a declaration that was also moved.
                if (moved.ContainsDifferenceForDeclaration(difference.Declaration.Id))
                    continue;

                Declaration declaration = GetResultDeclaration(difference.Declaration.Id);

                if (declaration == null)
                    continue;

                icons.Add(new DiffIcon
                {
                    IconType = DiffIconType.Changed,
                    IconPosition = DiffIconsGenerator.GetIconPosition(declaration),
                    DeclarationRange = new DeclarationRange(
                        declaration.LocationSpan.StartLine,
                        declaration.LocationSpan.EndLine),
                    BaseDeclaration = difference.BaseDeclaration,
                    Declaration = difference.Declaration,
                    ConflictInfo = mConflictInfoCalculator.GetConflictInfo(difference),
                });
            }
        }

        /// <summary>
        /// Sorts the destination differences of the given conflicts by type. Any type other than
        /// Added, Moved or Changed, such as a deletion, is dropped.
        /// </summary>
        static void GetDstDifferencesForConflicts(
            IList<Conflict> conflicts,
            out List<Difference> addedDstDifferences,
            out List<Difference> movedDstDifferences,
            out List<Difference> modifiedDstDifferences)
        {
            addedDstDifferences = new List<Difference>();
            movedDstDifferences = new List<Difference>();
            modifiedDstDifferences = new List<Difference>();

            foreach (Conflict conflict in conflicts)
            {
                if (conflict.DstDiff.Type == DifferenceType.Added)
                {
                    addedDstDifferences.Add(conflict.DstDiff);
                }
                else if (conflict.DstDiff.Type == DifferenceType.Moved)
                {
                    movedDstDifferences.Add(conflict.DstDiff);
                }
                else if (conflict.DstDiff.Type == DifferenceType.Changed)
                {
                    modifiedDstDifferences.Add(conflict.DstDiff);
                }
            }
        }

        /// <summary>
        /// Returns null after logging an error when the id has no node in the result tree. Every
        /// caller treats null as "skip this icon".
        /// </summary>
        static Declaration GetResultDeclaration(long declarationId)
        {
            TreeNode resultTreeNode = mResultTreeNodeFinder.GetNode(declarationId);

            if (resultTreeNode == null)
            {
                mLog.ErrorFormat(
                    "The result declaration (id: {0}) was not found.",
                    declarationId);
                return null;
            }

            return resultTreeNode.Declaration;
        }

        static readonly ILog mLog = LogManager.GetLogger("MergeIconsCalculator");

        /// <summary>
        /// Set by GenerateMergeIcons and shared by all helpers for the duration of that call.
        /// </summary>
        static TreeNodeFinder mResultTreeNodeFinder;
        static DiffIconConflictInfoCalculator mConflictInfoCalculator;

        static DiffIconsGenerator mDiffIconsGenerator;
    }
}
