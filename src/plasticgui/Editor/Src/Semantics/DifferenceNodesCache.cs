/*
 * Holds the working set of differences while a diff runs, before they become DiffResult entries.
 * Added and deleted nodes sit in dictionaries keyed by node, with the parent node as value.
 * Modified and moved nodes are kept as records holding the node, its parent and its base
 * counterpart. Searchers add, look up and remove entries as they refine matches, and KeepNewDiffs
 * logs every added or deleted node until ClearNewDiffs is called. Save turns the four maps into
 * DiffResult entries, working out each parent id and child position from the tree, and empties the
 * added map as it goes.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    internal class DifferenceNodesCache
    {
        internal bool HasDeleted { get { return mDeleted.Count > 0; } }

        internal void AddAddedNodes(IList<TreeNode> nodes, TreeNode parentNode)
        {
            if (nodes == null || nodes.Count == 0)
                return;

            foreach (TreeNode addedNode in nodes)
            {
                // The log is written before the duplicate check, so the new-diff lists can contain
                // a node the map already held, even twice.
                if (mbSavingNewDiffs)
                {
                    mNewAdded.Add(addedNode);
                }

                // The first parent recorded for a node wins; later calls with another parent are
                // ignored.
                if (!mAdded.ContainsKey(addedNode))
                {
                    mAdded.Add(addedNode, parentNode);
                }
            }
        }

        internal void AddDeletedNodes(IList<TreeNode> nodes, TreeNode parentNode)
        {
            if (nodes == null || nodes.Count == 0)
                return;

            foreach (TreeNode deletedNode in nodes)
            {
                if (mbSavingNewDiffs)
                {
                    mNewDeleted.Add(deletedNode);
                }

                if (!mDeleted.ContainsKey(deletedNode))
                {
                    mDeleted.Add(deletedNode, parentNode);
                }
            }
        }

        internal void AddModified(TreeNode node, TreeNode parentNode, TreeNode baseNode)
        {
            // Also first-wins: a second modification of the same node keeps the original parent
            // and base.
            if (mModified.ContainsKey(node))
                return;

            mModified.Add(node, new NodeModified(node, parentNode, baseNode));
        }

        internal void AddMoved(
            MovedType movedType,
            TreeNode node, TreeNode parentNode, TreeNode baseNode, TreeNode baseParent)
        {
            NodeMoved nodeMoved = null;

            // A node already recorded as moved keeps its parents and base, and only its move type
            // is widened.
            if (!mMoved.TryGetValue(node, out nodeMoved))
            {
                mMoved.Add(node, new NodeMoved(movedType, node, parentNode, baseNode, baseParent));
                return;
            }

            nodeMoved.UpdateType(movedType);
        }

        internal void Save(DiffResult diffResult)
        {
            SaveAdded(diffResult);

            // Deletes are saved before moves on purpose. DiffResult.AddMoved removes the moved
            // subtree from the result's deleted map, which only takes effect if the deletions
            // containing that subtree were added first.
            SaveDeleted(diffResult);

            SaveModified(diffResult);

            SaveMoved(diffResult);
        }

        internal void Clear()
        {
            mAdded.Clear();
            mNewAdded.Clear();
            mDeleted.Clear();
            mNewDeleted.Clear();
            mModified.Clear();
            mMoved.Clear();
        }

        /// <summary>
        /// Keys is a live view: it follows later additions and removals, and changing the map while
        /// enumerating it throws.
        /// </summary>
        internal ICollection<TreeNode> GetAdded()
        {
            return mAdded.Keys;
        }

        internal ICollection<TreeNode> GetDeleted()
        {
            return mDeleted.Keys;
        }

        /// <summary>
        /// Returns the cache's own dictionary, so changes made through it change this cache.
        /// </summary>
        internal Dictionary<TreeNode, TreeNode> GetDeletedDictionary()
        {
            return mDeleted;
        }

        internal TreeNode GetAddedParentNode(TreeNode addedNode)
        {
            // Null when the node is not in the added map.
            TreeNode parentNodeCandidate = null;
            mAdded.TryGetValue(addedNode, out parentNodeCandidate);
            return parentNodeCandidate;
        }

        internal TreeNode GetDeletedParentNode(TreeNode deletedNode)
        {
            TreeNode parentNodeCandidate = null;
            mDeleted.TryGetValue(deletedNode, out parentNodeCandidate);
            return parentNodeCandidate;
        }

        internal void RemoveAdded(TreeNode addedNode)
        {
            mAdded.Remove(addedNode);
        }

        internal void RemoveDeleted(TreeNode deletedNode)
        {
            mDeleted.Remove(deletedNode);
        }

        internal void RemoveMoved(TreeNode movedNode)
        {
            mMoved.Remove(movedNode);
        }

        internal void RemoveModified(TreeNode modifiedNode)
        {
            mModified.Remove(modifiedNode);
        }

        internal void KeepNewDiffs()
        {
            mbSavingNewDiffs = true;
        }

        internal void ClearNewDiffs()
        {
            mNewAdded.Clear();
            mNewDeleted.Clear();
            mbSavingNewDiffs = false;
        }

        internal IList<TreeNode> GetNewAdded()
        {
            return mNewAdded;
        }

        internal IList<TreeNode> GetNewDeleted()
        {
            return mNewDeleted;
        }

        internal void CleanAddedAndDeletedNodesMovedOutOfScope()
        {
            CleanNodesMovedOutOfScope(mAdded);
            CleanNodesMovedOutOfScope(mDeleted);
        }

        /// <summary>
        /// Drops every added or deleted node whose declaration id equals that of a moved node. The
        /// comparison is by id, not by node, so a deleted node is dropped even when the moved
        /// record holds a different node with the same id.
        /// </summary>
        void CleanNodesMovedOutOfScope(Dictionary<TreeNode, TreeNode> nodesToClean)
        {
            if (nodesToClean.Count == 0 || mMoved.Count == 0)
                return;

            // Keys are copied first because removing from a dictionary while enumerating it
            // throws.
            List<TreeNode> nodes = new List<TreeNode>(nodesToClean.Keys);

            foreach (TreeNode candidateNode in nodes)
            {
                if (!IsMoved(candidateNode))
                    continue;

                nodesToClean.Remove(candidateNode);
            }
        }

        /// <summary>
        /// Linear scan over the moved nodes, so cleaning costs one pass over them for each added or
        /// deleted node.
        /// </summary>
        bool IsMoved(TreeNode deleted)
        {
            foreach (TreeNode movedNode in mMoved.Keys)
            {
                if (movedNode.Declaration.Id == deleted.Declaration.Id)
                    return true;
            }
            return false;
        }

        void SaveAdded(DiffResult diffResult)
        {
            if (mAdded.Count == 0)
                return;

            AddSortedAddedDifference(diffResult);
        }

        /// <summary>
        /// Emits parents before children: a node is skipped while its parent is still waiting in
        /// the map, and the passes repeat until the map is empty. Example: class A is added under
        /// the root and method m under A. If m is visited first it is skipped, A is emitted and
        /// removed, and m follows later. The map ends empty, so GetAdded returns nothing after
        /// Save.
        /// </summary>
        void AddSortedAddedDifference(DiffResult diffResult)
        {
            while (mAdded.Count != 0)
            {
                // Iterates over a copy because entries are removed inside the loop.
                foreach (TreeNode addedNode in new List<TreeNode>(mAdded.Keys))
                {
                    if (mAdded.ContainsKey(GetAddedParentNode(addedNode)))
                        continue;

                    AddAddedDifference(diffResult, addedNode, GetAddedParentNode(addedNode));

                    mAdded.Remove(addedNode);
                }
            }
        }

        void SaveDeleted(DiffResult diffResult)
        {
            if (mDeleted.Count == 0)
                return;

            foreach (KeyValuePair<TreeNode, TreeNode> nodeParentPair in mDeleted)
            {
                AddDeletedDifference(diffResult, nodeParentPair.Key, nodeParentPair.Value);
            }
        }

        void SaveModified(DiffResult diffResult)
        {
            if (mModified.Count == 0)
                return;

            foreach (NodeModified modified in mModified.Values)
            {
                AddModifiedDifference(diffResult, modified.Node, modified.ParentNode, modified.BaseNode);
            }
        }

        void SaveMoved(DiffResult diffResult)
        {
            if (mMoved.Count == 0)
                return;

            // DiffResult.AddMoved may still drop an entry whose position and flags show no real
            // move.
            foreach (NodeMoved moved in mMoved.Values)
            {
                AddMovedDifference(diffResult,
                    moved.MovedType,
                    moved.Node, moved.ParentNode, moved.BaseNode, moved.BaseParent);
            }
        }

        /// <summary>
        /// The position comes from TreeOperations.GetPosition at save time, so it reflects the tree
        /// as it is when Save runs.
        /// </summary>
        void AddAddedDifference(DiffResult diffResult, TreeNode node, TreeNode parentNode)
        {
            diffResult.AddAdded(
                node.Declaration,
                parentNode.Declaration.Id,
                TreeOperations.GetPosition(parentNode, node));
        }

        void AddDeletedDifference(DiffResult diffResult, TreeNode node, TreeNode parentNode)
        {
            diffResult.AddDeleted(
                node,
                parentNode.Declaration.Id,
                TreeOperations.GetPosition(parentNode, node));
        }

        void AddModifiedDifference(DiffResult diffResult,
            TreeNode node, TreeNode parentNode, TreeNode baseNode)
        {
            diffResult.AddModified(
                node.Declaration,
                parentNode.Declaration.Id,
                TreeOperations.GetPosition(parentNode, node),
                baseNode.Declaration);
        }

        void AddMovedDifference(DiffResult diffResult,
            MovedType movedType,
            TreeNode dstNode, TreeNode dstParentNode,
            TreeNode srcNode, TreeNode srcParentNode)
        {
            // The destination node and parent give the new id and position, and the source node
            // and parent give the base ones.
            diffResult.AddMoved(
                movedType,
                dstNode,
                dstParentNode.Declaration.Id,
                TreeOperations.GetPosition(dstParentNode, dstNode),
                srcNode.Declaration,
                srcParentNode.Declaration.Id,
                TreeOperations.GetPosition(srcParentNode, srcNode));
        }

        internal class NodeDiff
        {
            internal TreeNode Node { get; private set; }
            internal TreeNode ParentNode { get; private set; }

            internal NodeDiff(TreeNode node, TreeNode parentNode)
            {
                Node = node;
                ParentNode = parentNode;
            }
        }

        internal class NodeModified : NodeDiff
        {
            internal TreeNode BaseNode { get; private set; }

            internal NodeModified(TreeNode node, TreeNode parentNode, TreeNode baseNode)
                : base(node, parentNode)
            {
                BaseNode = baseNode;
            }
        }

        internal class NodeMoved : NodeModified
        {
            internal MovedType MovedType { get; private set; }
            internal TreeNode BaseParent { get; private set; }

            internal NodeMoved(
                MovedType movedType,
                TreeNode node, TreeNode parentNode, TreeNode baseNode, TreeNode baseParent)
                : base(node, parentNode, baseNode)
            {
                MovedType = movedType;
                BaseParent = baseParent;
            }

            internal void UpdateType(MovedType movedType)
            {
                // When MovedTypesOperator.ContainsAny reports the new type already present,
                // nothing changes; otherwise it is OR-ed into the current flags.
                if (MovedTypesOperator.ContainsAny(MovedType, movedType))
                    return;

                MovedType |= movedType;
            }
        }

        Dictionary<TreeNode, NodeModified> mModified = new Dictionary<TreeNode, NodeModified>();

        Dictionary<TreeNode, NodeMoved> mMoved = new Dictionary<TreeNode, NodeMoved>();

        Dictionary<TreeNode, TreeNode> mAdded = new Dictionary<TreeNode, TreeNode>();
        Dictionary<TreeNode, TreeNode> mDeleted = new Dictionary<TreeNode, TreeNode>();

        /// <summary>
        /// While true, AddAddedNodes and AddDeletedNodes also append each node to mNewAdded or
        /// mNewDeleted.
        /// </summary>
        bool mbSavingNewDiffs = false;

        List<TreeNode> mNewAdded = new List<TreeNode>();
        List<TreeNode> mNewDeleted = new List<TreeNode>();
    }
}
