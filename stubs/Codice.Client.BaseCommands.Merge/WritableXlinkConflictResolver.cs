// Stand-in for WritableXlinkConflictResolver of the client core (Codice.Client.BaseCommands.Merge): recalculates the
// merge of the repository of a writable Xlink conflict with the directory conflicts solved in it.
using Codice.Client.Commands;
using Codice.Client.Commands.Merge;
using Codice.Client.Commands.Tree;
using Codice.CM.Common;
using Codice.CM.Common.Mount;
using Codice.CM.Interfaces;

namespace Codice.Client.BaseCommands.Merge
{
    public static class WritableXlinkConflictResolver
    {
        public static void UpdateResolvedConflict(
            WorkspaceInfo wkInfo,
            ClientWritableXlinkConflict conflict,
            MountPoint mountPoint,
            TreeChangedNode changedTree,
            StoreMergeProgress mergeProgress,
            IOperationsHandler opHandler,
            IWorkspaceTreeHandler treeHandler)
        {
            conflict.XlinkMergeResult = FindMerge.FindWithSolvedConflicts(
                wkInfo, conflict.XlinkMergeSource, mountPoint, changedTree, mergeProgress,
                conflict.ResolvedConflicts, false, opHandler, treeHandler, null);
        }
    }
}
