/*
 * For selected nodes of a merge changes tree, collects those changes plus every change in the tree
 * linked to them by path. Two changes are linked when one's path or move source equals the other's
 * path or move source. A category node expands to all of its changes. A HashSet gathers the
 * results, so duplicates from overlapping selections collapse.
 */
using System.Collections.Generic;

namespace PlasticGui.WorkspaceWindow.Merge
{
    public static class GetRelatedChanges
    {
        public static HashSet<IPlasticTreeNode> ForNodes(
            MergeChangesTree tree, List<IPlasticTreeNode> nodes)
        {
            HashSet<IPlasticTreeNode> result = new HashSet<IPlasticTreeNode>();

            foreach (IPlasticTreeNode node in nodes)
                ForNode(tree, node, result);

            return result;
        }

        public static void ForNode(
            MergeChangesTree tree, IPlasticTreeNode node, HashSet<IPlasticTreeNode> result)
        {
            // The flat list is rebuilt on every call, so ForNodes over n nodes walks the whole
            // tree n times.
            List<MergeChangeInfo> allChanges = GetMergeChanges(tree);

            if (node is MergeChangeInfo)
            {
                GetRelatedNodes(
                    allChanges, (MergeChangeInfo)node, result);
                return;
            }

            // Any node that is not a MergeChangeInfo is cast to MergeChangesCategory; any other
            // node type throws InvalidCastException.
            foreach (MergeChangeInfo change in ((MergeChangesCategory)node).GetChanges())
            {
                GetRelatedNodes(allChanges, change, result);
            }
        }

        static void GetRelatedNodes(
            List<MergeChangeInfo> allChanges,
            MergeChangeInfo change,
            HashSet<IPlasticTreeNode> result)
        {
            // The change itself is always included, even when nothing else matches.
            result.Add(change);

            string path = change.GetPath();
            string moveSrcPath = change.GetMoveSrcPath();

            foreach (MergeChangeInfo mergeChange in allChanges)
            {
                if (!PathsMatch(mergeChange, path, moveSrcPath))
                    continue;

                result.Add(mergeChange);
            }
        }

        static List<MergeChangeInfo> GetMergeChanges(MergeChangesTree tree)
        {
            List<MergeChangeInfo> result = new List<MergeChangeInfo>();

            foreach (MergeChangesCategory category in tree.GetNodes())
                result.AddRange(category.GetChanges());

            return result;
        }

        /// <summary>
        /// For example, change A has path "/lib/a.cs" and move source "/src/a.cs", and change B has
        /// path "/src/a.cs". B's path equals A's move source, so they match. The comparisons are
        /// ordinal and case-sensitive.
        /// </summary>
        static bool PathsMatch(
            MergeChangeInfo change, string path, string moveSrcPath)
        {
            string changePath = change.GetPath();

            // GetPath is assumed non-null here; a null move source on the searched change just
            // never matches.
            if (changePath.Equals(path) || changePath.Equals(moveSrcPath))
                return true;

            string changeMoveSrcPath = change.GetMoveSrcPath();

            // A change with no move source can match only by its own path.
            if (changeMoveSrcPath == null)
                return false;

            if (changeMoveSrcPath.Equals(path) || changeMoveSrcPath.Equals(moveSrcPath))
                return true;

            return false;
        }
    }
}
