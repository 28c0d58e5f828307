/*
 * Turns a change status into its localized label. Done also appends the changeset that applied it,
 * so Done with id 42 gives the Done label followed by ": cs42". Pending and Discarded return their
 * labels alone, and any other status returns an empty string.
 */
using PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Summary;

namespace PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Comments
{
    public static class GetChangeStatusString
    {
        public static string Get(CommentSummaryData.Change.Status status, long appliedInChangesetId)
        {
            switch (status)
            {
                case CommentSummaryData.Change.Status.Done:
                    return string.Format("{0}: cs{1}",
                        PlasticLocalization.GetString(PlasticLocalization.Name.ChangeStatusDone),
                        appliedInChangesetId);

                case CommentSummaryData.Change.Status.Pending:
                    return PlasticLocalization.GetString(PlasticLocalization.Name.ChangeStatusPending);

                case CommentSummaryData.Change.Status.Discarded:
                    return PlasticLocalization.GetString(PlasticLocalization.Name.ChangeStatusDiscarded);
            }

            return string.Empty;
        }
    }
}
