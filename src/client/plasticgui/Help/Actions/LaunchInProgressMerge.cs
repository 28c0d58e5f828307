/*
 * Reopens the merge view for a merge left in progress in the workspace. Inside a thread waiter,
 * Run fetches the in-progress merge links, the source changeset and, when there is one, the base
 * changeset. The after-operation delegate then either reports an error or hands the data to
 * LaunchMerge.
 */
using System;
using System.Collections.Generic;

using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;

using PlasticGui;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.Merge;

namespace PlasticGui.Help.Actions
{
    public static class LaunchInProgressMerge
    {
        public static void Run(WorkspaceInfo wkInfo, IPlasticAPI api, IMergeViewLauncher mergeLauncher)
        {
            MergeInProgress.Info mergeInProgressInfo = MergeInProgress.Info.Empty;
            ChangesetInfo srcChangeset = null;
            ChangesetInfo baseChangeset = null;

            MountPoint mostExternalMount = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    IDictionary<MountPoint, PendingMergeLink> mergeLinks = 
                        api.GetInProgressMergeLinks(wkInfo);

                    // When GetMostExternalMountPoint returns null, the remaining queries are
                    // skipped and the after-operation step returns without showing anything.
                    mostExternalMount = MergeInProgress.GetMostExternalMountPoint(mergeLinks);

                    if (mostExternalMount == null)
                        return;

                    mergeInProgressInfo = MergeInProgress.GetLinkInfo(
                        mergeLinks, mostExternalMount);

                    srcChangeset = api.GetChangesetInfoFromId(
                        mostExternalMount.RepSpec,
                        mergeInProgressInfo.Link.SourceChangesetId);

                    // A base id of -1 leaves baseChangeset null, and LaunchMerge then calls
                    // MergeFrom instead of MergeFromInterval.
                    if (mergeInProgressInfo.Link.BaseChangesetId == -1)
                        return;

                    baseChangeset = api.GetChangesetInfoFromId(
                        mostExternalMount.RepSpec,
                        mergeInProgressInfo.Link.BaseChangesetId);
                },
                /*afterOperationDelegate*/ delegate
                {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    if (mostExternalMount == null)
                        return;

                    // A merge in progress below a nested mount is not launched; the user gets a
                    // localized error instead.
                    if (!mostExternalMount.Id.IsWorkspaceRoot)
                    {
                        ExceptionsHandler.DisplayException(
                            new Exception(PlasticLocalization.
                                GetString(PlasticLocalization.Name.CannotLaunchInProgressMergeFromNotRootMountPoint)));
                        return;
                    }

                    // This is checked after the root test, so an empty info on a non-root mount
                    // still shows the error.
                    if (mergeInProgressInfo.IsEmpty)
                        return;

                    LaunchMerge(
                        mergeInProgressInfo.Mount.RepSpec,
                        mergeInProgressInfo.Link.MergeType,
                        srcChangeset,
                        baseChangeset,
                        mergeLauncher);
                });
        }

        static void LaunchMerge(
            RepositorySpec repSpec,
            MergeType linkMergeType,
            ChangesetInfo srcChangeset,
            ChangesetInfo baseChangeset,
            IMergeViewLauncher launcher)
        {
            EnumMergeType mergeType = MergeTypeConverter.TranslateMergeType(linkMergeType);

            // A null base selects MergeFrom with the source changeset alone; otherwise
            // MergeFromInterval gets both changesets.
            if (baseChangeset == null)
            {
                launcher.MergeFrom(repSpec, srcChangeset, mergeType, false);
                return;
            }

            launcher.MergeFromInterval(
                repSpec, srcChangeset, baseChangeset, mergeType, false);
        }
    }
}
