// Stand-in for ApplyWorkspaceLocalChanges of the client core (Codice.Client.BaseCommands.Merge): the local changes of
// a workspace that a merge calculation takes into account (they stay on disk: the merge reads the files there).
using System.Collections.Generic;

using Codice.Client.Commands;
using Codice.Client.Commands.Tree;
using Codice.CM.Common;
using Codice.CM.WorkspaceServer;

namespace Codice.Client.BaseCommands.Merge
{
    public static class ApplyWorkspaceLocalChanges
    {
        public class ResultForFindMerge
        {
            public static readonly ResultForFindMerge Empty = new ResultForFindMerge();

            public TreeChangedNode ChangedTree;
            public List<ChangeInfo> AppliedChanges = new List<ChangeInfo>();
        }

        // The local changes stay on disk in a workspace of the stand-in: a checkin or a shelve reads them there.
        public static void ApplyForCheckin(WorkspaceInfo wkInfo, MovedMatchingOptions matchingOptions)
        {
        }

        public static LocalChangesApplierResult ApplyForShelve(WorkspaceInfo wkInfo, MovedMatchingOptions matchingOptions)
        {
            return new LocalChangesApplierResult();
        }

        public static ResultForFindMerge ApplyInMemoryForFindMerge(WorkspaceInfo wkInfo, MovedMatchingOptions options)
        {
            ResultForFindMerge result = new ResultForFindMerge();
            result.ChangedTree = WorkspaceTreeLoader.UnsafeGetInternalChangedTree(wkInfo);
            result.AppliedChanges = WorkspaceContent.GetChanges(wkInfo,
                WorkspaceStatusOptions.FindChanged | WorkspaceStatusOptions.FindLocallyDeleted);
            return result;
        }

        public class ResultForGluon
        {
            public Codice.Client.Common.GameUI.ConfigurationTreeNode LocalTree;
            public TreeChangedNode ChangedTree;
            public List<ChangeInfo> AppliedChanges = new List<ChangeInfo>();
        }

        public static ResultForGluon ApplyInMemoryForGluon(WorkspaceInfo wkInfo, MovedMatchingOptions options)
        {
            ResultForFindMerge applied = ApplyInMemoryForFindMerge(wkInfo, options);

            ResultForGluon result = new ResultForGluon();
            result.LocalTree = Codice.Client.GameUI.Trees.LocalTreeLoader.GetLocalConfigurationTree(wkInfo);
            result.ChangedTree = applied.ChangedTree;
            result.AppliedChanges = applied.AppliedChanges;
            return result;
        }

        public static bool ApplyForGluon(WorkspaceInfo wkInfo, List<ChangeInfo> localChanges,
            MovedMatchingOptions options, out List<ItemError> ignoredErrors)
        {
            ignoredErrors = new List<ItemError>();
            ApplyForProcessMerge(wkInfo, localChanges, options, false);
            return localChanges.Count > 0;
        }

        public static void ApplyForProcessMerge(
            WorkspaceInfo wkInfo, List<ChangeInfo> localChanges, MovedMatchingOptions options, bool bIsShelve)
        {
        }
    }
}
