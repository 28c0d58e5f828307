/*
 * Puts back into a result tree the ancestor nodes a node needs but the result lacks, copying them
 * from either the base tree or the source tree. Each tree gets its own MissingTreeNodeFinder, or
 * none when that tree is null, and a request against a missing finder returns an empty result.
 * Every node added is reported as an added difference, so the caller can bring its own index up to
 * date.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    class MissingNodeRestorer
    {
        internal MissingNodeRestorer(
            Codice.Tree.TreeNode baseTree, Codice.Tree.TreeNode srcTree)
        {
            mBaseMissingFinder = baseTree == null ? null :
                new MissingTreeNodeFinder(baseTree);

            mSourceMissingFinder = srcTree == null ? null :
                new MissingTreeNodeFinder(srcTree);
        }

        internal RestoreResult AddMissingNodesFromAncestor(
            TreeOperations treeOperations,
            TreeNodeFinder resultNodeFinder,
            Codice.Tree.TreeNode resultTree,
            long nodeIdToCheck)
        {
            return AddMissingNodes(
                mBaseMissingFinder, treeOperations, resultNodeFinder,
                resultTree, nodeIdToCheck, false);
        }

        internal RestoreResult AddMissingNodesFromSource(
            TreeOperations treeOperations,
            TreeNodeFinder resultNodeFinder,
            Codice.Tree.TreeNode resultTree,
            long nodeIdToCheck)
        {
            return AddMissingNodes(
                mSourceMissingFinder, treeOperations, resultNodeFinder,
                resultTree, nodeIdToCheck, true);
        }

        RestoreResult AddMissingNodes(
            MissingTreeNodeFinder missingFinder,
            TreeOperations treeOperations,
            TreeNodeFinder resultNodeFinder,
            Codice.Tree.TreeNode resultTree,
            long nodeIdToCheck,
            bool bOperationsToApply)
        {
            RestoreResult result = new RestoreResult();

            if (missingFinder == null)
                return result;

            // Returning here also keeps GetMissingNodes away from its null-returning branch, since
            // both test the same id against the same finder, so the loop below always gets a list.
            if (resultNodeFinder.ContainsNode(nodeIdToCheck))
                return result;

            long commonNodeId;
            int position;
            List<TreeNode> missingNodes =
                missingFinder.GetMissingNodes(
                    resultNodeFinder,
                    nodeIdToCheck,
                    out commonNodeId,
                    out position);

            // The chain starts under the shared ancestor. Each added node then becomes the parent
            // of the next, and its id becomes the parent id recorded for the next added
            // difference.
            TreeNode parent = treeOperations.FindNode(resultTree, commonNodeId);

            foreach (TreeNode node in missingNodes)
            {
                parent = treeOperations.AddMissingNode(node, parent, position);

                result.Added.Add(DiffResult.CreateDiffAdded(node.Declaration, commonNodeId, position));

                commonNodeId = parent.Declaration.Id;
            }

            return result;
        }

        internal class RestoreResult
        {
            internal List<Difference> Added;

            internal RestoreResult()
            {
                Added = new List<Difference>();
            }
        }

        MissingTreeNodeFinder mSourceMissingFinder;
        MissingTreeNodeFinder mBaseMissingFinder;
    }
}
