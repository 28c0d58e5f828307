/*
 * Creates DiffWindowParameters for a branch, a changeset, a shelve, a pair of changesets or a pair
 * of labels. Each overload forms a spec string for the title, such as "br:" plus the branch name
 * or "cs:" plus the changeset id, and takes the comment from the object's Comment. The pair
 * overloads first move the older object into the source slot using the NeedsToRevert checks. As a
 * result, the same two objects give the same window in whichever order they are passed.
 */
using System;

using Codice.Client.Common;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Diff
{
    public static class DiffWindowParametersBuilder
    {
        public static DiffWindowParameters Build(
            WorkspaceInfo wkInfo,
            RepositorySpec repSpec,
            IRegisterDiffWindows registerDiffWindows,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            IShelvedChangesUpdater shelvedChangesUpdater,
            IWorkspaceWindow workspaceWindow,
            BranchInfo branchInfo)
        {
            string spec = "br:" + branchInfo.BranchName;

            // Single-object windows pass null as the destination.
            return new DiffWindowParameters(
                wkInfo, repSpec,
                registerDiffWindows, pendingChangesUpdater, incomingChangesUpdater,
                shelvedChangesUpdater, workspaceWindow,
                branchInfo, null, GetTitle(spec), GetComment(branchInfo));
        }

        public static DiffWindowParameters Build(
            WorkspaceInfo wkInfo,
            RepositorySpec repSpec,
            IRegisterDiffWindows registerDiffWindows,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            IShelvedChangesUpdater shelvedChangesUpdater,
            IWorkspaceWindow workspaceWindow,
            ChangesetInfo csetInfo)
        {
            string spec = "cs:" + csetInfo.ChangesetId.ToString();

            return new DiffWindowParameters(
                wkInfo, repSpec,
                registerDiffWindows, pendingChangesUpdater, incomingChangesUpdater,
                shelvedChangesUpdater, workspaceWindow,
                csetInfo, null, GetTitle(spec), GetComment(csetInfo));
        }

        public static DiffWindowParameters Build(
            WorkspaceInfo wkInfo,
            RepositorySpec repSpec,
            IRegisterDiffWindows registerDiffWindows,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            IShelvedChangesUpdater shelvedChangesUpdater,
            IWorkspaceWindow workspaceWindow,
            ChangesetInfo srcCsetInfo,
            ChangesetInfo dstCsetInfo)
        {
            // Swaps the pair so the older changeset becomes the source; the comment then comes
            // from the newer one.
            if (NeedsToRevertChangesetDiffOrder(srcCsetInfo, dstCsetInfo))
            {
                ChangesetInfo tmpCsInfo = srcCsetInfo;
                srcCsetInfo = dstCsetInfo;
                dstCsetInfo = tmpCsInfo;
            }

            string srcSpec = "cs:" + srcCsetInfo.ChangesetId.ToString();
            string dstSpec = "cs:" + dstCsetInfo.ChangesetId.ToString();

            return new DiffWindowParameters(
                wkInfo, repSpec,
                registerDiffWindows, pendingChangesUpdater, incomingChangesUpdater,
                shelvedChangesUpdater, workspaceWindow,
                srcCsetInfo, dstCsetInfo, GetTitle(srcSpec, dstSpec), GetComment(dstCsetInfo));
        }

        public static DiffWindowParameters BuildFromShelve(
            WorkspaceInfo wkInfo,
            RepositorySpec repSpec,
            IRegisterDiffWindows registerDiffWindows,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            IShelvedChangesUpdater shelvedChangesUpdater,
            IWorkspaceWindow workspaceWindow,
            ChangesetInfo shelveInfo)
        {
            // The sign of the id is dropped in the title, so an id of -7 shows as "sh:7".
            string spec = "sh:" + Math.Abs(shelveInfo.ChangesetId).ToString();

            return new DiffWindowParameters(
                wkInfo, repSpec,
                registerDiffWindows, pendingChangesUpdater, incomingChangesUpdater,
                shelvedChangesUpdater, workspaceWindow,
                shelveInfo, null, GetTitle(spec), GetComment(shelveInfo));
        }

        public static DiffWindowParameters Build(
            WorkspaceInfo wkInfo,
            RepositorySpec repSpec,
            IRegisterDiffWindows registerDiffWindows,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            IShelvedChangesUpdater shelvedChangesUpdater,
            IWorkspaceWindow workspaceWindow,
            MarkerInfo srcLbInfo,
            MarkerInfo dstLbInfo)
        {
            // Uses the same ordering rule as for changesets, with each label's changeset number
            // breaking timestamp ties.
            if (NeedsToRevertLabelDiffOrder(srcLbInfo, dstLbInfo))
            {
                MarkerInfo tmpLbInfo = srcLbInfo;
                srcLbInfo = dstLbInfo;
                dstLbInfo = tmpLbInfo;
            }

            string srcSpec = "lb:" + srcLbInfo.Name;
            string dstSpec = "lb:" + dstLbInfo.Name;

            // The window compares the changesets the labels point to; the label names appear only
            // in the title, and the comment comes from the destination label.
            SpecResolver specResolver = new SpecResolver();

            ChangesetSpec changesetSpec1 = new ChangesetSpec()
            {
                csNumber = srcLbInfo.Changeset,
                repSpec = repSpec
            };

            ChangesetSpec changesetSpec2 = new ChangesetSpec()
            {
                csNumber = dstLbInfo.Changeset,
                repSpec = repSpec
            };

            // Each label's changeset number is resolved in the repository into a ChangesetInfo,
            // which becomes the source or destination.
            ChangesetInfo srcCsetInfo =
                specResolver.GetObjectInfoFromSpec(changesetSpec1) as ChangesetInfo;
            ChangesetInfo dstCsetInfo =
                specResolver.GetObjectInfoFromSpec(changesetSpec2) as ChangesetInfo;

            return new DiffWindowParameters(
                wkInfo, repSpec,
                registerDiffWindows, pendingChangesUpdater, incomingChangesUpdater,
                shelvedChangesUpdater, workspaceWindow,
                srcCsetInfo, dstCsetInfo, GetTitle(srcSpec, dstSpec), GetComment(dstLbInfo));
        }

        /// <summary>
        /// Fills the localized title template with one spec.
        /// </summary>
        public static string GetTitle(string spec)
        {
            return string.Format(
                PlasticLocalization.GetString(PlasticLocalization.Name.DiffWindowTitle),
                spec);
        }

        /// <summary>
        /// Fills the two-spec title template with source first, then destination.
        /// </summary>
        public static string GetTitle(string sourceSpec, string destinationSpec)
        {
            return string.Format(
                PlasticLocalization.GetString(PlasticLocalization.Name.ChangesetsDiffWindowTitle),
                sourceSpec, destinationSpec);
        }

        /// <summary>
        /// A null comment becomes an empty string.
        /// </summary>
        public static string GetComment(RepObjectInfo info)
        {
            return info.Comment ?? string.Empty;
        }

        /// <summary>
        /// Returns true when cset1 should be the destination: it has the later local timestamp, or
        /// the same timestamp and the higher id. For example, ids 10 and 8 with equal timestamps
        /// return true, so 8 becomes the source.
        /// </summary>
        public static bool NeedsToRevertChangesetDiffOrder(
            ChangesetInfo cset1,
            ChangesetInfo cset2)
        {
            if (cset1.LocalTimeStamp > cset2.LocalTimeStamp)
                return true;

            if (cset1.LocalTimeStamp < cset2.LocalTimeStamp)
                return false;

            return cset1.ChangesetId > cset2.ChangesetId;
        }

        /// <summary>
        /// Applies the same rule to labels, comparing changeset numbers on ties. Equal timestamps
        /// and equal changesets return false, which keeps the given order.
        /// </summary>
        public static bool NeedsToRevertLabelDiffOrder(
            MarkerInfo lb1,
            MarkerInfo lb2)
        {
            if (lb1.LocalTimeStamp > lb2.LocalTimeStamp)
                return true;

            if (lb1.LocalTimeStamp < lb2.LocalTimeStamp)
                return false;

            return lb1.Changeset > lb2.Changeset;
        }
    }
}
