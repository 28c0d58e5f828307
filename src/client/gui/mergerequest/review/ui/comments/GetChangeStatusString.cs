/*
 * Formats a change request's status for the comment summary as localized text, adding the
 * changeset number when the change is done.
 */
namespace PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Comments
{
    public static class GetChangeStatusString
    {
        public static string Get(
            Summary.CommentSummaryData.Change.Status status,
            long appliedInChangesetId)
        {
            switch (status)
            {
                case Summary.CommentSummaryData.Change.Status.Done:
                    // For Done with changeset 42 this gives the Done label followed by ": cs42".
                    return string.Format("{0}: cs{1}",
                        PlasticLocalization.GetString(PlasticLocalization.Name.ChangeStatusDone),
                        appliedInChangesetId);
                case Summary.CommentSummaryData.Change.Status.Pending:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.ChangeStatusPending);
                case Summary.CommentSummaryData.Change.Status.Discarded:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.ChangeStatusDiscarded);
                // Any other status yields an empty string.
                default:
                    return string.Empty;
            }
        }
    }
}
