/*
 * Finds the moves that a structural diff of a fixed base tree against a later tree reports,
 * limited to the part of the tree under a given node. The diff runs once and its moved list is
 * cached in mMoved. Later calls get that cache whatever tree they pass, until Invalidate clears it
 * or InvalidateUnderNode prunes the entries below a node. Filtering copies the matching moves into
 * a new list and then drops every move that lies inside another moved container, so only the
 * outermost moves remain.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    class MovedNodeFinder
    {
        internal MovedNodeFinder(
            TreeNode baseTree,
            ManualMatches manualMatches,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            mBaseTree = baseTree;
            mManualMatches = manualMatches;
            mTextSettings = textSettings;
            mFormatter = formatter;
        }

        internal List<DiffMoved> GetMovedNodesUnderNode(
            TreeNode tree, long parentId, TreeNodeFinder nodeFinder)
        {
            return FilterMovedUnderPath(
                GetMoved(tree), parentId, nodeFinder);
        }

        internal void Invalidate()
        {
            mMoved = null;
        }

        internal void InvalidateUnderNode(long declarationId, TreeNodeFinder nodeFinder)
        {
            if (mMoved == null)
                return;

            // The walk goes backwards so RemoveAt does not shift entries not yet visited. It edits
            // the cached list in place.
            for (int i = mMoved.Count - 1; i >= 0; i--)
            {
                Difference move = mMoved[i];

                if (!nodeFinder.IsNodeUnderFolder(
                        move.Declaration.Id, declarationId))
                    continue;

                mMoved.RemoveAt(i);
            }
        }

        List<DiffMoved> GetMoved(TreeNode tree)
        {
            if (mMoved != null)
                return mMoved;

            DiffTree diffTree = new DiffTree(
                mBaseTree, tree, mTextSettings, mFormatter, mManualMatches);

            diffTree.Diff();

            mMoved = diffTree.Differences.Moved;
            return mMoved;
        }

        static List<DiffMoved> FilterMovedUnderPath(
            List<DiffMoved> moved,
            long parentId,
            TreeNodeFinder nodeFinder)
        {
            List<DiffMoved> result = new List<DiffMoved>();

            if (moved == null || moved.Count == 0)
                return result;

            foreach (DiffMoved item in moved)
            {
                if (!nodeFinder.IsNodeUnderFolder(item.Declaration.Id, parentId))
                    continue;

                result.Add(item);
            }

            // This runs on the filtered copy, so removing nested moves leaves the cache as it was.
            FilterMovesUnderMove(result, nodeFinder);
            return result;
        }

        static void FilterMovesUnderMove(List<DiffMoved> moved, TreeNodeFinder nodeFinder)
        {
            if (moved == null || moved.Count == 0)
                return;

            for (int i = moved.Count - 1; i >= 0; i--)
            {
                if (!IsMoveUnderAMove(moved[i], moved, nodeFinder))
                    continue;

                moved.RemoveAt(i);
            }
        }

        /// <summary>
        /// Returns true when some moved container in the list has mv's declaration below it, for
        /// example a method that sits inside a class that was itself moved.
        /// </summary>
        static bool IsMoveUnderAMove(
            DiffMoved mv, List<DiffMoved> moved, TreeNodeFinder nodeFinder)
        {
            foreach (DiffMoved item in moved)
            {
                if (!ContainerDeclaration.IsContainer(item.Declaration))
                    continue;

                if (!nodeFinder.IsNodeUnderFolder(mv.Declaration.Id, item.Declaration.Id))
                    continue;

                return true;
            }

            return false;
        }

        List<DiffMoved> mMoved = null;

        readonly TreeNode mBaseTree;
        readonly ManualMatches mManualMatches;
        readonly TextComparer.Settings mTextSettings;
        readonly IFormatter mFormatter;
    }
}
