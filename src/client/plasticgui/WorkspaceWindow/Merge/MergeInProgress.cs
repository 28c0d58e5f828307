/*
 * Detects a merge left pending in a workspace by reading its in-progress merge links and choosing
 * the link of the outermost mount point. ShowIfNeeded loads the source and, if present, base
 * changesets on a worker thread, then reports to an IShowMergeView on completion. IsInProgress
 * compares the pending link with a given merge, and Info pairs a mount with its link, Empty
 * meaning none.
 */
using System.Collections.Generic;

using Codice.Client.Common.Threading;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;


namespace PlasticGui.WorkspaceWindow.Merge
{
    public static class MergeInProgress
    {
        public interface IShowMergeView
        {
            void MergeLinkNotFound();

            void ForPendingMergeLink(
                Codice.CM.Common.RepositorySpec repSpec,
                Codice.CM.Common.MergeType pendingLinkMergeType,
                Codice.CM.Common.ChangesetInfo srcChangeset,
                Codice.CM.Common.ChangesetInfo baseChangeset);
        }

        /// <summary>
        /// The background delegate fills linkInfo and the changesets; the completion delegate reads
        /// them, so these locals are shared between both.
        /// </summary>
        public static void ShowIfNeeded(Codice.CM.Common.WorkspaceInfo wkInfo, IShowMergeView showMergeView)
        {
            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            MergeInProgress.Info linkInfo = MergeInProgress.Info.Empty;

            Codice.CM.Common.ChangesetInfo srcChangeset = null;
            Codice.CM.Common.ChangesetInfo baseChangeset = null;

            waiter.Execute(
                delegate
                {
                    linkInfo = GetLinkInfo(wkInfo, Plastic.API);

                    if (linkInfo.IsEmpty)
                        return;

                    baseChangeset = null;

                    srcChangeset = Plastic.API.GetChangesetInfoFromId(
                        wkInfo, linkInfo.Link.SourceChangesetId);

                    // A BaseChangesetId of -1 means the link has no base, so baseChangeset stays
                    // null when passed to ForPendingMergeLink.
                    if (linkInfo.Link.BaseChangesetId == -1)
                        return;

                    baseChangeset = Plastic.API.GetChangesetInfoFromId(
                        wkInfo, linkInfo.Link.BaseChangesetId);
                },
                delegate
                {
                    if (waiter.Exception != null)
                    {
                        Codice.Client.Common.Threading.ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    if (linkInfo.IsEmpty)
                    {
                        showMergeView.MergeLinkNotFound();
                        return;
                    }

                    showMergeView.ForPendingMergeLink(
                        linkInfo.Mount.RepSpec,
                        linkInfo.Link.MergeType,
                        srcChangeset,
                        baseChangeset);
                });
        }

        /// <summary>
        /// True only if the pending link has the same merge type and source changeset; a base of -1
        /// matches any ancestor, otherwise the ancestor ids must be equal.
        /// </summary>
        public static bool IsInProgress(
            Codice.CM.Common.WorkspaceInfo wkInfo,
            IPlasticAPI api,
            long srcCsetId,
            long ancestorCsetId,
            Codice.CM.Common.MergeType mergeType)
        {
            MergeInProgress.Info linkInfo = MergeInProgress.GetLinkInfo(wkInfo, Plastic.API);

            if (linkInfo.IsEmpty)
                return false;

            if (linkInfo.Link.MergeType != mergeType)
                return false;

            return linkInfo.Link.SourceChangesetId == srcCsetId
                && (linkInfo.Link.BaseChangesetId == -1
                    || linkInfo.Link.BaseChangesetId == ancestorCsetId);
        }

        /// <summary>
        /// An empty dictionary yields a null mount and therefore Info.Empty.
        /// </summary>
        public static Info GetLinkInfo(
            Codice.CM.Common.WorkspaceInfo wkInfo, IPlasticAPI api)
        {
            IDictionary<MountPoint, PendingMergeLink> pendingMergeLinks =
                api.GetInProgressMergeLinks(wkInfo);

            MountPoint mountPoint = MergeInProgress.GetMostExternalMountPoint(pendingMergeLinks);

            return GetLinkInfo(pendingMergeLinks, mountPoint);
        }

        public static Info GetLinkInfo(
            IDictionary<MountPoint, PendingMergeLink> inProgressMergeLinks,
            MountPoint mount)
        {
            PendingMergeLink projectMergeLink;
            if (mount == null || !inProgressMergeLinks.TryGetValue(
                    mount, out projectMergeLink))
                return Info.Empty;

            return new Info(mount, projectMergeLink);
        }

        /// <summary>
        /// Returns the first mount that is the workspace root or whose parent is not itself
        /// pending. Several independent top-level mounts are decided by the dictionary's
        /// enumeration order. It returns null only when there are no links.
        /// </summary>
        public static MountPoint GetMostExternalMountPoint(
            IDictionary<MountPoint, PendingMergeLink> inProgressLinks)
        {
            foreach (MountPoint mountPoint in inProgressLinks.Keys)
            {
                if (mountPoint.Id.IsWorkspaceRoot)
                    return mountPoint;

                if (FindMountPoint(inProgressLinks.Keys, mountPoint.Id.Parent) == null)
                    return mountPoint;
            }

            return null;
        }

        static MountPoint FindMountPoint(
            ICollection<MountPoint> mountPoints, MountPointId target)
        {
            foreach (MountPoint mountPoint in mountPoints)
            {
                if (mountPoint.Id.Equals(target))
                    return mountPoint;
            }
            return null;
        }

        public struct Info
        {
            /// <summary>
            /// Empty only when both parts are null.
            /// </summary>
            public bool IsEmpty { get { return Mount == null && Link == null; } }

            public readonly MountPoint Mount;
            public readonly PendingMergeLink Link;

            public static readonly Info Empty = new Info(null, null);

            public Info(MountPoint mount, PendingMergeLink link)
            {
                Mount = mount;
                Link = link;
            }
        }
    }
}
