/*
 * Keeps the user's explicit pairings between source and destination declarations, the pairings
 * they rejected, and the destination parent of each destination declaration involved. Stored
 * declarations are resolved back to live nodes of mDstTree by id. Adding a match drops that same
 * pair from the rejections, and adding a rejection drops the source's match. A stored declaration
 * whose id is -1 resolves to null.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    // Destination nodes that may replace original one
    public class ManualMatches
    {
        public ManualMatches(Codice.Tree.TreeNode dstTree)
        {
            mDstTree = dstTree;
        }

        public bool HasManualMatches()
        {
            return mManualMatches.Count > 0;
        }

        public bool HasManualUnmatches()
        {
            return mManualUnmatches.Count > 0;
        }

        public void AddManualMatchedNode(
            Codice.Tree.Declaration srcDeclaration, 
            Codice.Tree.Declaration dstDeclaration, 
            long dstParentNodeId)
        {
            // The indexer overwrites, so a later match for the same source replaces the earlier
            // destination.
            mManualMatches[srcDeclaration] = dstDeclaration;
            RemoveManualUnmatchedNode(srcDeclaration, dstDeclaration);

            SaveParentNode(dstDeclaration, dstParentNodeId);
        }

        internal void AddManualUnmatchedNode(
            Codice.Tree.Declaration srcDeclaration, 
            Codice.Tree.Declaration dstDeclaration, 
            long dstParentNodeId)
        {
            // The destination declaration gets a new Id from Sequencer before it is stored.
            // IdMatchesSearcher pairs nodes only by equal Declaration.Id, so this change affects
            // whether the declaration is later paired by id.
            dstDeclaration.Id = Sequencer.Get().GeId();

            SaveManualUnmatchedNode(srcDeclaration, dstDeclaration);
            // Rejecting removes any manual match of this source, whichever destination it pointed
            // to.
            mManualMatches.Remove(srcDeclaration);

            SaveParentNode(dstDeclaration, dstParentNodeId);
        }

        /// <summary>
        /// The source declaration is looked up first, then the node carrying the stored
        /// declaration's id is searched for in the destination tree. Returns null when nothing is
        /// stored or the id is -1.
        /// </summary>
        internal Codice.Tree.TreeNode GetManualMatchedNode(Codice.Tree.TreeNode nodeToFind)
        {
            if (mManualMatches.Count == 0)
                return null;

            Codice.Tree.Declaration result =
                GetValue(nodeToFind.Declaration, mManualMatches);

            if (result == null)
                return null;

            return FindNode(result.Id);
        }

        internal bool IsManualUnmatchedNode(
            Codice.Tree.TreeNode srcNode, Codice.Tree.TreeNode dstNode)
        {
            if (mManualUnmatches.Count == 0)
                return false;

            List<Codice.Tree.Declaration> dstDeclarationList;

            if (!mManualUnmatches.TryGetValue(
                    srcNode.Declaration, out dstDeclarationList))
            {
                return false;
            }

            // Compares by Id, so a rejected destination is recognised even through a different
            // Declaration object that has the same id.
            return IsContained(dstNode.Declaration, dstDeclarationList);
        }

        internal Codice.Tree.TreeNode GetParentNode(Codice.Tree.TreeNode node)
        {
            Codice.Tree.Declaration result =
                GetValue(node.Declaration, mParentNodes);

            if (result == null)
                return null;

            // The parent is stored as a declaration and found anew in the destination tree by its
            // id.
            return FindNode(result.Id);
        }

        Codice.Tree.Declaration GetValue(
            Codice.Tree.Declaration nodeToFind, 
            Dictionary<Codice.Tree.Declaration, Codice.Tree.Declaration> nodes)
        {
            Codice.Tree.Declaration result;
            if (!nodes.TryGetValue(nodeToFind, out result))
                return null;

            return result;
        }

        Codice.Tree.TreeNode FindNode(long nodeId)
        {
            if (nodeId == -1)
                return null;

            return TreeNodeFinder.FindNode(nodeId, mDstTree);
        }

        bool IsContained(
            Codice.Tree.Declaration declaration,
            List<Codice.Tree.Declaration> dstDeclarationList)
        {
            foreach (Codice.Tree.Declaration d in dstDeclarationList)
            {
                if (d.Id == declaration.Id)
                    return true;
            }

            return false;
        }

        void SaveManualUnmatchedNode(
            Codice.Tree.Declaration srcDeclaration, 
            Codice.Tree.Declaration dstDeclaration)
        { 
            List<Codice.Tree.Declaration> dstDeclarationList;

            // Several rejected destinations accumulate under one source.
            if (mManualUnmatches.TryGetValue(srcDeclaration, out dstDeclarationList))
            {
                dstDeclarationList.Add(dstDeclaration);
                return;
            }

            dstDeclarationList = new List<Codice.Tree.Declaration>() { dstDeclaration };
            
            mManualUnmatches.Add(srcDeclaration, dstDeclarationList);
        }

        void RemoveManualUnmatchedNode(
            Codice.Tree.Declaration srcDeclaration, 
            Codice.Tree.Declaration dstDeclaration)
        {
            if (!mManualUnmatches.ContainsKey(srcDeclaration))
                return;

            // List.Remove uses the declaration's Equals, unlike IsManualUnmatchedNode, which
            // compares ids. The source entry is dropped once its list is empty.
            mManualUnmatches[srcDeclaration].Remove(dstDeclaration);

            if (mManualUnmatches[srcDeclaration].Count > 0)
                return;

            mManualUnmatches.Remove(srcDeclaration);
        }

        void SaveParentNode(
            Codice.Tree.Declaration dstDeclaration, 
            long dstParentNodeId)
        {
            // The first parent wins: a later call for the same destination declaration keeps the
            // earlier parent.
            if (mParentNodes.ContainsKey(dstDeclaration))
                return;

            // dstParentNodeId must resolve to a destination node. With -1, FindNode returns null
            // and reading its Declaration throws NullReferenceException.
            mParentNodes.Add(dstDeclaration, FindNode(dstParentNodeId).Declaration);
        }

        Codice.Tree.TreeNode mDstTree;

        Dictionary<Codice.Tree.Declaration, Codice.Tree.Declaration> mManualMatches = 
            new Dictionary<Codice.Tree.Declaration, Codice.Tree.Declaration>();

        // DstList
        Dictionary<Codice.Tree.Declaration, List<Codice.Tree.Declaration>> mManualUnmatches = 
            new Dictionary<Codice.Tree.Declaration, List<Codice.Tree.Declaration>>();

        // DstNode, DstParentNode
        Dictionary<Codice.Tree.Declaration, Codice.Tree.Declaration> mParentNodes =
            new Dictionary<Codice.Tree.Declaration, Codice.Tree.Declaration>();
    }
}
