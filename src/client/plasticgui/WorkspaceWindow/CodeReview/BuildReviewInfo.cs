/*
 * Builds a new review record for a changeset or a branch. Both public builders fill in the
 * repository id, a localized title, status id 0, the target's id and object type, and a legacy
 * assignee. The nested GetTitle class makes the title. GetAssignee picks the assignee from the
 * current connection's identity on the given server.
 */
using Codice.Client.Common;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.CodeReview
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
            // The assignee is null when the connection's user for this server is the changeset's
            // owner.
            reviewInfo.SetLegacyAssignee(GetAssignee(changeset.Owner, server));
            return reviewInfo;
        }

        public static ReviewInfo FromBranch(BranchInfo branch, string server)
        {
            ReviewInfo reviewInfo = new ReviewInfo();
            reviewInfo.RepId = branch.RepId;
            reviewInfo.Title = GetTitle.FromBranch(branch);
            reviewInfo.StatusId = 0;
            reviewInfo.TargetId = branch.Id;
            reviewInfo.TargetType = ObjectType.Branch;
            reviewInfo.SetLegacyAssignee(GetAssignee(branch.Owner, server));
            return reviewInfo;
        }

        /// <summary>
        /// Asks CmConnection for the SEID it uses on the given server and compares it with the
        /// target's owner. A match returns null, so no assignee is set. Any other result returns
        /// that SEID.
        /// </summary>
        static SEID GetAssignee(SEID targetOwner, string server)
        {
            SEID remoteSEIDForServer = CmConnection.Get().GetRemoteSEIDForServer(server);
            if (remoteSEIDForServer.Equals(targetOwner))
                return null;
            return remoteSEIDForServer;
        }

        static class GetTitle
        {
            internal static string FromChangeset(ChangesetInfo changeset)
            {
                string titleBase = PlasticLocalization.GetString(
                    PlasticLocalization.Name.ReviewOfChangesetTitle,
                    changeset.ChangesetId);

                // A null or empty comment leaves the localized base title alone.
                if (string.IsNullOrEmpty(changeset.Comment))
                    return titleBase;

                // The result is the base title, then " - ", then the comment. For example, base
                // "T" and comment "fix" give "T - fix".
                return string.Format("{0} - {1}", titleBase, changeset.Comment);
            }

            internal static string FromBranch(BranchInfo branch)
            {
                string titleBase = PlasticLocalization.GetString(
                    PlasticLocalization.Name.ReviewOfBranchTitle,
                    branch.BranchName);

                if (string.IsNullOrEmpty(branch.Comment))
                    return titleBase;

                return string.Format("{0} - {1}", titleBase, branch.Comment);
            }
        }
    }
}
