/*
 * Builds new ReviewInfo objects for a code review of a changeset or a branch, or for a merge
 * request, along with their titles. Changeset and branch reviews are assigned to the user logged
 * in to the given server, unless that user owns the target. Merge requests instead get a Draft or
 * Open status and the destination branch id, but no assignee. Every object starts with StatusId 0.
 */
using Codice.CM.Common;
using Codice.Client.Common;
using Codice.Client.Commands;
using PlasticGui.WorkspaceWindow.QueryViews.Branches;

namespace PlasticGui.WorkspaceWindow.MergeRequest
{
    public static class BuildReviewInfo
    {
        public static ReviewInfo FromChangeset(ChangesetInfo changeset, string server)
        {
            ReviewInfo reviewInfo = new ReviewInfo();
            reviewInfo.RepId = changeset.RepId;
            reviewInfo.Title = GetTitle.FromChangeset(changeset);
            reviewInfo.StatusId = 0;
            reviewInfo.TargetId = changeset.ChangesetId;
            reviewInfo.TargetType = ObjectType.Changeset;
            reviewInfo.SetLegacyAssignee(GetAssignee(changeset.Owner, server));
            return reviewInfo;
        }

        public static ReviewInfo FromBranch(BranchInfo branch, string server)
        {
            ReviewInfo reviewInfo = new ReviewInfo();
            reviewInfo.RepId = branch.RepId;
            // Passing false selects the review wording with the full branch name, not the short
            // branch name used for merge requests.
            reviewInfo.Title = GetTitle.FromBranch(branch, false);
            reviewInfo.StatusId = 0;
            reviewInfo.TargetId = branch.Id;
            reviewInfo.TargetType = ObjectType.Branch;
            reviewInfo.SetLegacyAssignee(GetAssignee(branch.Owner, server));
            return reviewInfo;
        }

        public static ReviewInfo ForMergeRequest(MergeRequestCreationData data)
        {
            ReviewInfo reviewInfo = new ReviewInfo();
            reviewInfo.RepId = data.SourceBranch.RepId;
            reviewInfo.Title = data.Title;
            reviewInfo.StatusId = 0;
            reviewInfo.TargetId = data.SourceBranch.Id;
            reviewInfo.TargetType = ObjectType.Branch;
            reviewInfo.MergeRequestStatus = data.IsDraft ?
                MergeRequestStatus.Draft : MergeRequestStatus.Open;
            reviewInfo.MergeDestinationBranchId = data.DestinationBranch.Id;
            return reviewInfo;
        }

        /// <summary>
        /// Returns null when the logged-in user owns the target, so nobody is assigned to review
        /// their own work.
        /// </summary>
        static SEID GetAssignee(SEID targetOwner, string server)
        {
            SEID loggedUser = CmConnection.Get().GetRemoteSEIDForServer(server);

            if (loggedUser.Equals(targetOwner))
                return null;

            return loggedUser;
        }

        public static class GetTitle
        {
            /// <summary>
            /// The comment, when not empty, is appended after " - " to the localized title that
            /// carries the changeset id.
            /// </summary>
            internal static string FromChangeset(ChangesetInfo changeset)
            {
                string title = PlasticLocalization.GetString(
                    PlasticLocalization.Name.ReviewOfChangesetTitle, changeset.ChangesetId);

                if (string.IsNullOrEmpty(changeset.Comment))
                    return title;

                return string.Format("{0} - {1}", title, changeset.Comment);
            }

            /// <summary>
            /// The branch comment is formatted before the emptiness check, so it is appended only
            /// if something remains after formatting.
            /// </summary>
            public static string FromBranch(BranchInfo branch, bool isMergeRequest)
            {
                string title = isMergeRequest ?
                    branch.GetShortBranchName() :
                    PlasticLocalization.GetString(PlasticLocalization.Name.ReviewOfBranchTitle, branch.BranchName);

                string branchComment = CommentFormatter.GetFormattedComment(
                    branch.Comment);

                if (string.IsNullOrEmpty(branchComment))
                    return title;

                return string.Format("{0} - {1}", title, branchComment);
            }
        }
    }
}
