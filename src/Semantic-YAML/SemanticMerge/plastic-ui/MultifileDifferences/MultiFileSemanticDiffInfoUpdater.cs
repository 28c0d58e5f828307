/*
 * Extracts per-item views from a multi-file diff and folds multi-file moves back into a single
 * file's diff. GetMultiFileDifferences takes the file node that matches the item descriptor from
 * each side of the combined tree, and keeps only the multi-file moved and modified entries that
 * touch that item. UpdateWithMultiFileDifferences tags a single-file diff's roots with the
 * descriptor. For each multi-file move of that item, it removes the matching added and deleted
 * entries and the added children of a matched added container. It then appends the moves and
 * modifications, so a declaration that crossed files is reported as moved rather than as added
 * plus deleted.
 */
using System.Collections.Generic;
using Codice.Tree;

namespace Codice.CM.SemanticMerge.MultiFile
{
    public static class MultiFileSemanticDiffInfoUpdater
    {
        /// <summary>
        /// Either tree node can be null when no file node in the combined tree carries this
        /// descriptor.
        /// </summary>
        public static SemanticDiffInfo GetMultiFileDifferences(string itemDescriptor, SemanticDiffInfo multiFileDifferences)
        {
            // Only Moved and Modified are filled in from the multi-file result. The new DiffResult
            // receives nothing else here.
            SemanticDiffInfo semanticDiffInfo = new SemanticDiffInfo(
                GetFileDeclarationNode(multiFileDifferences.SrcTree, itemDescriptor),
                GetFileDeclarationNode(multiFileDifferences.DstTree, itemDescriptor),
                new DiffResult(), multiFileDifferences.Language);

            semanticDiffInfo.DiffResult.Moved.AddRange(
                GetMultiFileDifferencesForItemDescriptor(
                    multiFileDifferences.DiffResult.Moved, itemDescriptor));

            semanticDiffInfo.DiffResult.Modified.AddRange(
                GetMultiFileDifferencesForItemDescriptor(
                    multiFileDifferences.DiffResult.Modified, itemDescriptor));

            return semanticDiffInfo;
        }

        public static void UpdateWithMultiFileDifferences(
            string itemDescriptor, string path, 
            SemanticDiffInfo semanticDiffInfo, DiffResult multiFileDifferences)
        {
            // The two roots get the same descriptor and path that DeclarationItemMarker gave this
            // item's nodes in the combined trees.
            DeclarationItemMarker.SetItemDescriptor(semanticDiffInfo.SrcTree.Declaration, itemDescriptor, path);
            DeclarationItemMarker.SetItemDescriptor(semanticDiffInfo.DstTree.Declaration, itemDescriptor, path);

            List<DiffMoved> multiFileMovedDifferences =
                GetMultiFileDifferencesForItemDescriptor(multiFileDifferences.Moved, itemDescriptor);

            // Cleanup uses the filtered moves before they are appended. The added and deleted
            // lists are edited in place.
            CleanAddedDifferences(semanticDiffInfo.DiffResult.Added, 
                multiFileMovedDifferences, itemDescriptor);

            CleanDeletedDifferences(semanticDiffInfo.DiffResult.Deleted, 
                multiFileMovedDifferences, itemDescriptor);

            semanticDiffInfo.DiffResult.Moved.AddRange(multiFileMovedDifferences);

            semanticDiffInfo.DiffResult.Modified.AddRange(
                GetMultiFileDifferencesForItemDescriptor(
                    multiFileDifferences.Modified, itemDescriptor));
        }

        /// <summary>
        /// A move only counts here when its destination declaration belongs to this item. The added
        /// entry is matched by declaration type and identifier, and then removed. For example,
        /// class Foo (id 7) moving in from another file appears as "added Foo" plus "added Bar"
        /// with ParentId 7, and both entries are dropped.
        /// </summary>
        static void CleanAddedDifferences(List<Difference> addedDiffs,
            List<DiffMoved> multiFileMovedDifferences, string itemDescriptor)
        {
            if (addedDiffs.Count == 0)
                return;

            List<long> updatedContainerIds = new List<long>();

            foreach (DiffMoved moved in multiFileMovedDifferences)
            {
                if (DeclarationItemMarker.GetItemDescriptor(moved.Declaration) != itemDescriptor)
                    continue;

                Difference addedDiff = GetDifferenceForDeclaration(addedDiffs, moved.Declaration);

                if (addedDiff == null)
                    continue;

                if (ContainerDeclaration.IsContainer(addedDiff.Declaration))
                    updatedContainerIds.Add(addedDiff.Declaration.Id);

                addedDiffs.Remove(addedDiff);
            }

            // Iterating backwards keeps indexes valid while items are removed. Only direct
            // children of the recorded containers are affected; an entry whose ParentId is one of
            // those children's ids is kept.
            for (int i = addedDiffs.Count - 1; i >= 0; i--)
            {
                Difference addedDiff = addedDiffs[i];

                if (updatedContainerIds.Contains(addedDiff.ParentId))
                    addedDiffs.Remove(addedDiff);
            }
        }

        /// <summary>
        /// Here the move's base declaration, the place it left, is matched against deleted entries.
        /// Unlike the added case, container children are not removed.
        /// </summary>
        static void CleanDeletedDifferences(List<Difference> deletedDiffs,
            List<DiffMoved> multiFileMovedDifferences, string itemDescriptor)
        {
            if (deletedDiffs.Count == 0)
                return;

            foreach (DiffMoved moved in multiFileMovedDifferences)
            {
                if (DeclarationItemMarker.GetItemDescriptor(moved.BaseDeclaration) != itemDescriptor)
                    continue;

                Difference deletedDiff = GetDifferenceForDeclaration(deletedDiffs, moved.BaseDeclaration);

                if (deletedDiff == null)
                    continue;

                deletedDiffs.Remove(deletedDiff);
            }
        }

        /// <summary>
        /// Returns the first entry with the same declaration type and an identifier equal under
        /// ordinal string comparison. Parents are not compared, so among equal matches list order
        /// decides.
        /// </summary>
        static Difference GetDifferenceForDeclaration(List<Difference> differences, Declaration declaration)
        {
            foreach (Difference diff in differences)
            {
                if (!DeclarationComparer.EqualsType(diff.Declaration, declaration))
                    continue;

                if (diff.Declaration.Identifier != declaration.Identifier)
                    continue;

                return diff;
            }

            return null;
        }

        /// <summary>
        /// Keeps multi-file entries in which either side belongs to the item. For example, a move
        /// from file A's item to file B's item is kept for both A and B.
        /// </summary>
        static List<T> GetMultiFileDifferencesForItemDescriptor<T>(List<T> multiFileDifferences, string itemDescriptor)
            where T : DiffChanged
        {
            List<T> updatedList = new List<T>();

            foreach (T difference in multiFileDifferences)
            {
                if (!difference.IsMultiFile())
                    continue;

                if (DeclarationItemMarker.GetItemDescriptor(difference.BaseDeclaration) != itemDescriptor
                    && DeclarationItemMarker.GetItemDescriptor(difference.Declaration) != itemDescriptor)
                    continue;

                updatedList.Add(difference);
            }

            return updatedList;
        }

        /// <summary>
        /// Only the root's direct children, the file-level nodes, are searched. Returns null if
        /// none of them matches.
        /// </summary>
        static TreeNode GetFileDeclarationNode(TreeNode tree, string itemDescriptor)
        {
            foreach (TreeNode child in tree.Children)
            {
                if (DeclarationItemMarker.GetItemDescriptor(child.Declaration) == itemDescriptor)
                    return child;
            }

            return null;
        }
    }
}
