/*
 * Pairs added and deleted declarations that sit under different parents, records each pair as a
 * move out of its scope, and diffs the pair. The first pass compares the cache's own added and
 * deleted nodes. Unmatched added nodes, and added nodes found by diffing moved pairs, gather in
 * mExpandedAdded. All deleted nodes and their descendants then fill mExpandedDeleted. Later passes
 * descend one level at a time, swapping each unmatched added node for its children, until either
 * set is empty. Leftover added nodes are then registered on the cache with all their descendants.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    internal class MoveOutOfScopeSearcher
    {
        internal MoveOutOfScopeSearcher (
            DiffNode diffNode, 
            DifferenceNodesCache diffCache, 
            ManualMatches manualMatches)
        {
            mDiffNode = diffNode;
            mDifferencesCache = diffCache;
            mManualMatches = manualMatches;
        }

        /// <summary>
        /// Works on the added and deleted nodes already held in the cache. With nothing deleted no
        /// pairing is possible. Otherwise the search runs, then pending added nodes are registered,
        /// and the cache's cleanup runs last, after every pass.
        /// </summary>
        internal void FindMovesOutOfScope (
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            // If there is no deleted nodes, we just have to 
            // mark the appearance of the new nodes
            if (!mDifferencesCache.HasDeleted)
            {
                // Passes a list copy of the cache's added nodes, so the recursion walks a
                // snapshot.
                ExpandAddedNodesOnCache(new List<TreeNode>(mDifferencesCache.GetAdded()));
                return;
            }

            DoFindMovesOutOfScope(textSettings, formatter);

            ExpandPendingAddedNodes();
            mDifferencesCache.CleanAddedAndDeletedNodesMovedOutOfScope();
        }

        void DoFindMovesOutOfScope(
            TextComparer.Settings textSettings, 
            IFormatter formatter)
        {
            // The first iteration checks the nodes that are in the root of each class
            FindMovesOutOfScope(
                mDifferencesCache.GetAdded(),
                mDifferencesCache.GetDeleted(),
                textSettings, formatter);

            // Stop after the first pass when it matched every deleted node or left no added node
            // to descend into.
            if (!mDifferencesCache.HasDeleted || mExpandedAdded == null || mExpandedAdded.Count == 0)
                return;

            // Deleted nodes are expanded only now, so the first pass sees just the cache's own
            // deleted nodes, while later passes may pair with any deleted descendant. Creating
            // mExpandedDeleted also switches ExpandAdded to child expansion and
            // GetDeletedParentNode to the dictionary.
            ExpandDeletedList();

            // Each pass removes every key it started with, either as a move or by swapping it for
            // its children. So, apart from nodes that diffing a moved pair adds, the added side
            // sinks one tree level per pass and leaves drop out.
            while (mExpandedAdded.Count != 0 && mExpandedDeleted.Count != 0)
            {
                FindMovesOutOfScope(mExpandedAdded.Keys, mExpandedDeleted.Keys, textSettings, formatter);
            }
        }

        void FindMovesOutOfScope(
            ICollection<TreeNode> addedCollection,
            ICollection<TreeNode> deletedList,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            // A snapshot is needed because AddMoved and ExpandAdded add to and remove from
            // mExpandedAdded, whose Keys may be the collection passed in. GetMatchingNode also
            // receives it as the set of added nodes.
            var addedListCopy = new List<TreeNode>(addedCollection);
            
            ICollection<TreeNode> addedToBeExpanded = new List<TreeNode>();

            foreach (var added in addedListCopy)
            {
                List<TreeNode> deletedCandidates = GetDeletedCandidates(
                    added, deletedList);

                // Unmatched nodes go to ExpandAdded, which decides how they take part in later
                // passes.
                if (deletedCandidates.Count == 0)
                {
                    addedToBeExpanded.Add(added);
                    continue;
                }

                // If the moved node is preserved inside the same class,
                // we chould have catch it in the standard process
                TreeNode deletedNode = mDiffNode.GetMatchingNode(
                    added, deletedCandidates, 
                    addedListCopy,
                    textSettings, formatter);

                // No acceptable candidate was chosen, so the node is treated as unmatched.
                if (deletedNode == null)
                {
                    addedToBeExpanded.Add(added);
                    continue;
                }

                AddMoved(deletedNode, added, textSettings, formatter);
            }

            ExpandAdded(addedToBeExpanded);
        }

        /// <summary>
        /// KeepNewDiffs and ClearNewDiffs bracket the diff, so the added and deleted nodes it
        /// reports inside the pair can be read back and queued for later passes. In the first pass
        /// mExpandedDeleted is still null, so only the new added nodes are queued.
        /// </summary>
        void SaveMovedNodeDifferences (
            TreeNode deletedNode, 
            TreeNode addedNode,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            mDifferencesCache.KeepNewDiffs();

            SaveModifiedNodeDifferences(deletedNode, addedNode, textSettings, formatter);

            AddToExpandedAdded(mDifferencesCache.GetNewAdded());
            AddToExpandedDeleted(mDifferencesCache.GetNewDeleted());

            mDifferencesCache.ClearNewDiffs();
        }

        /// <summary>
        /// Diffs the pair through mDiffNode. The destination is flagged modified only when the two
        /// differ beyond indentation and empty lines.
        /// </summary>
        void SaveModifiedNodeDifferences(
            TreeNode srcNode, TreeNode dstNode,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            mDiffNode.Diff(srcNode, dstNode, textSettings, formatter);

            if (TreeNodeComparer.Modifies(
                    srcNode, dstNode, textSettings, formatter, 
                    CompareOptions.IgnoreIndent|CompareOptions.IgnoreEmptyLines))
            {
                mDifferencesCache.AddModified(dstNode,
                    mDifferencesCache.GetAddedParentNode(dstNode), srcNode);
            }
        }

        /// <summary>
        /// Keeps deleted nodes whose parent Id differs from the added node's parent Id, whose type
        /// matches, and which MovedCandidateChecker accepts. Pairs marked as manually unmatched are
        /// skipped. An added node with no parent in the cache gets no candidates.
        /// </summary>
        List<TreeNode> GetDeletedCandidates(
            TreeNode added, ICollection<TreeNode> deletedList)
        {
            List<TreeNode> result = new List<TreeNode>();
            
            TreeNode addedParentNode = mDifferencesCache.GetAddedParentNode(added);

            if (addedParentNode == null)
                return result;

            foreach (var deleted in deletedList)
            {
                if (mManualMatches.IsManualUnmatchedNode(deleted, added))
                    continue;

                // After expansion this reads mExpandedDeleted, so a nested deleted node reports
                // its direct parent.
                TreeNode deletedParentNode = GetDeletedParentNode(deleted);

                if (deletedParentNode.Declaration.Id == addedParentNode.Declaration.Id)
                    continue;

                // GetTypeReplacement should only be necessary to find modified nodes
                // nodes with different type means also identifier changed
                if (!DeclarationComparer.EqualsType(deleted.Declaration, added.Declaration))
                    continue;

                if (!MovedCandidateChecker.CanBeMoved(deleted, added))
                    continue;

                result.Add(deleted);
            }

            return result;
        }

        void ExpandDeletedList()
        {
            mExpandedDeleted = new Dictionary<TreeNode, TreeNode>();

            AddToExpandedDeleted(mDifferencesCache.GetDeleted());
        }

        /// <summary>
        /// Maps every descendant of a deleted node to its direct parent, depth first.
        /// </summary>
        void ExpandDeleted(TreeNode deleted)
        {
            if (!deleted.HasChildren)
                return;

            foreach (TreeNode child in deleted.Children)
            {
                mExpandedDeleted.Add(child, deleted);
                ExpandDeleted(child);
            }
        }

        /// <summary>
        /// Before deleted nodes are expanded, unmatched added nodes are queued unchanged, to be
        /// retried against deleted descendants. Afterwards each one is replaced by its direct
        /// children.
        /// </summary>
        void ExpandAdded(ICollection<TreeNode> addedToBeExpanded)
        {
            if (mExpandedDeleted != null)
                ExpandFirstLevelChildren(addedToBeExpanded);
            else
                AddToExpandedAdded(addedToBeExpanded);
        }

        void ExpandFirstLevelChildren(ICollection<TreeNode> addedList)
        {
            if (addedList == null || addedList.Count == 0)
                return;

            if (mExpandedAdded == null)
                mExpandedAdded = new Dictionary<TreeNode, TreeNode>();

            foreach (TreeNode added in addedList)
            {
                // Removing the parent key is what lets the loop in DoFindMovesOutOfScope end once
                // the tree is exhausted.
                mExpandedAdded.Remove(added);
                ExpandFirstLevelChildren(added);
            }
        }

        /// <summary>
        /// Children are queued with this node as parent and registered on the cache as added under
        /// it. GetDeletedCandidates and AddMoved look up an added node's parent through the cache.
        /// </summary>
        void ExpandFirstLevelChildren(TreeNode added)
        {
            if (!added.HasChildren)
                return;

            foreach (TreeNode child in added.Children)
            {
                // If i remove node - i can't expand node.Children...
                mExpandedAdded.Add(child, added);
            }

            mDifferencesCache.AddAddedNodes(added.Children, added);
        }

        void AddToExpandedAdded(ICollection<TreeNode> addedList)
        {
            if (mExpandedAdded == null)
                mExpandedAdded = new Dictionary<TreeNode, TreeNode>();

            foreach (TreeNode added in addedList)
            {
                mExpandedAdded.Add(added, mDifferencesCache.GetAddedParentNode(added));
            }
        }

        /// <summary>
        /// Does nothing until ExpandDeletedList has created the dictionary. After that, each node
        /// is added with its cache parent, along with all its descendants.
        /// </summary>
        void AddToExpandedDeleted(ICollection<TreeNode> deletedList)
        {
            if (mExpandedDeleted == null)
                return;

            foreach (TreeNode deleted in deletedList)
            {
                mExpandedDeleted.Add(deleted, mDifferencesCache.GetDeletedParentNode(deleted));
                ExpandDeleted(deleted);
            }
        }

        /// <summary>
        /// The added node takes the deleted node's Id, so later Id comparisons treat the two as one
        /// declaration. Both parents are read before RemoveDeletedFromExpanded, because after it
        /// the dictionary lookup would return null. The deleted node leaves the expanded set with
        /// its descendants, so none of them becomes a candidate again.
        /// </summary>
        void AddMoved(
            TreeNode deletedNode, TreeNode addedNode,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            addedNode.Declaration.Id = deletedNode.Declaration.Id;
            TreeNode deletedParentNode = GetDeletedParentNode(deletedNode);
            TreeNode addedParentNode = mDifferencesCache.GetAddedParentNode(addedNode);

            mDifferencesCache.AddMoved(
                GetMovedType(deletedNode, addedNode),
                addedNode, addedParentNode,
                deletedNode, deletedParentNode);

            RemoveAddedFromExpanded(addedNode);
            RemoveDeletedFromExpanded(deletedNode);

            SaveMovedNodeDifferences(
                deletedNode, addedNode, textSettings, formatter);

            mDifferencesCache.RemoveAdded(addedNode);
            mDifferencesCache.RemoveDeleted(deletedNode);
        }

        /// <summary>
        /// ParentChanged always holds here, and Renamed is OR-ed in when TreeNodeComparer.Renames
        /// holds: a pair that also renames yields ParentChanged | Renamed.
        /// </summary>
        MovedType GetMovedType(TreeNode deletedNode, TreeNode addedNode)
        {
            MovedType result = MovedType.ParentChanged;

            if (!TreeNodeComparer.Renames(deletedNode, addedNode))
                return result;

            result |= MovedType.Renamed;
            return result;
        }

        void RemoveAddedFromExpanded(TreeNode addedNode)
        {
            if (mExpandedAdded == null)
                return;

            mExpandedAdded.Remove(addedNode);
        }

        /// <summary>
        /// Recursive, mirroring ExpandDeleted, which made every descendant its own key.
        /// </summary>
        void RemoveDeletedFromExpanded(TreeNode deletedNode)
        {
            if (mExpandedDeleted == null)
                return;

            mExpandedDeleted.Remove(deletedNode);

            if (!deletedNode.HasChildren)
                return;

            foreach (TreeNode child in deletedNode.Children)
            {
                RemoveDeletedFromExpanded(child);
            }
        }

        /// <summary>
        /// Before expansion the cache answers. Afterwards only mExpandedDeleted does, and a node
        /// that is not a key yields null.
        /// </summary>
        TreeNode GetDeletedParentNode(TreeNode deletedNode)
        {
            if (mExpandedDeleted == null)
                return mDifferencesCache.GetDeletedParentNode(deletedNode);

            TreeNode result = null;
            mExpandedDeleted.TryGetValue(deletedNode, out result);
            return result;
        }

        /// <summary>
        /// Added nodes still queued when the passes end are registered with their whole subtree,
        /// then the queue is emptied.
        /// </summary>
        void ExpandPendingAddedNodes()
        {
            if (mExpandedAdded == null || mExpandedAdded.Count == 0)
                return;

            ExpandAddedNodesOnCache(new List<TreeNode>(mExpandedAdded.Keys));
            mExpandedAdded.Clear();
        }

        /// <summary>
        /// Each level's children are registered under their own parent, so the full subtree of
        /// every node reaches the cache.
        /// </summary>
        void ExpandAddedNodesOnCache(ICollection<TreeNode> nodes)
        {
            if (nodes == null || nodes.Count == 0)
                return;

            foreach (TreeNode node in nodes)
            {
                mDifferencesCache.AddAddedNodes(node.Children, node);
                ExpandAddedNodesOnCache(node.Children);
            }
        }

        /// <summary>
        /// Added nodes still to be tried, mapped to their parent. Keys leave when matched or
        /// replaced by their children.
        /// </summary>
        Dictionary<TreeNode, TreeNode> mExpandedAdded;
        /// <summary>
        /// Deleted nodes and all their descendants, mapped to their direct parent. It stays null
        /// until ExpandDeletedList runs, and that null selects the first-pass behaviour of
        /// ExpandAdded, AddToExpandedDeleted and GetDeletedParentNode.
        /// </summary>
        Dictionary<TreeNode, TreeNode> mExpandedDeleted;

        DiffNode mDiffNode;
        DifferenceNodesCache mDifferencesCache;
        ManualMatches mManualMatches;
    }
}
