/*
 * Turns query results into BranchTreeNode objects, either as a flat list or as a forest linked by
 * parent branch id. Each input is either a BranchInfo or an extended entry, and an extended
 * entry's own repository spec replaces the one passed in. GenerateTree records the nodes it has
 * built by branch id. A branch therefore finds its parent only if the parent came earlier in the
 * input; otherwise it becomes a root.
 */
using System.Collections.Generic;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.QueryViews.Branches
{
    public static class BranchTreeNodeBuilder
    {
        /// <summary>
        /// Returns an empty list for null input.
        /// </summary>
        public static List<BranchTreeNode> GenerateList(
            RepositorySpec repSpec, IEnumerable<object> branches)
        {
            List<BranchTreeNode> result = new List<BranchTreeNode>();

            if (branches == null)
                return result;

            // Every entry becomes a parentless node, and repeated branches are kept.
            foreach (object branch in branches)
            {
                BranchInfo branchInfo;

                if (branch is BranchInfo)
                {
                    branchInfo = (BranchInfo)branch;
                }
                else
                {
                    repSpec = ((ViewQueryResult.ExtendedRepObjectInfo)branch).RepSpec;
                    branchInfo = (BranchInfo)((ViewQueryResult.ExtendedRepObjectInfo)branch).RepObjectInfo;
                }

                result.Add(new BranchTreeNode(repSpec, branchInfo, null));
            }

            return result;
        }

        public static List<BranchTreeNode> GenerateTree(
            RepositorySpec repSpec, IEnumerable<object> branches)
        {
            List<BranchTreeNode> result = new List<BranchTreeNode>();

            if (branches == null)
                return result;

            Dictionary<long, BranchTreeNode> processedNodes = new Dictionary<long, BranchTreeNode>();

            foreach (object branch in branches)
            {
                BranchInfo branchInfo;

                if (branch is BranchInfo)
                {
                    branchInfo = (BranchInfo)branch;
                }
                else
                {
                    repSpec = ((ViewQueryResult.ExtendedRepObjectInfo)branch).RepSpec;
                    branchInfo = (BranchInfo)((ViewQueryResult.ExtendedRepObjectInfo)branch).RepObjectInfo;
                }

                // A repeated branch id is skipped, so the first node built for it stays.
                if (processedNodes.ContainsKey(branchInfo.Id))
                    continue;

                // A negative parent id marks a top-level branch.
                if (branchInfo.ParentBranch < 0)
                    AddRoot(repSpec, branchInfo, processedNodes, result);
                else
                    AddChild(repSpec, branchInfo, processedNodes, result);
            }

            return result;
        }

        static void AddRoot(
            RepositorySpec repSpec, BranchInfo branch,
            Dictionary<long, BranchTreeNode> processedNodes, List<BranchTreeNode> result)
        {
            BranchTreeNode item = new BranchTreeNode(repSpec, branch, null);
            result.Add(item);
            processedNodes.Add(branch.Id, item);
        }

        /// <summary>
        /// Example: main (id 3, parent -1) then task (id 7, parent 3) puts task under main. If task
        /// comes first, id 3 is not yet in processedNodes, so task becomes a root as well.
        /// </summary>
        static void AddChild(
            RepositorySpec repSpec, BranchInfo branch,
            Dictionary<long, BranchTreeNode> processedNodes, List<BranchTreeNode> result)
        {
            BranchTreeNode parent = GetParent(branch, processedNodes);

            if (parent == null)
            {
                AddRoot(repSpec, branch, processedNodes, result);
                return;
            }

            BranchTreeNode item = new BranchTreeNode(repSpec, branch, parent);

            parent.AddChild(item);

            processedNodes.Add(branch.Id, item);
        }

        /// <summary>
        /// TryGetValue leaves parent null when the id is missing.
        /// </summary>
        static BranchTreeNode GetParent(BranchInfo branch, Dictionary<long, BranchTreeNode> processedNodes)
        {
            BranchTreeNode parent;
            processedNodes.TryGetValue(branch.ParentBranch, out parent);
            return parent;
        }
    }
}
