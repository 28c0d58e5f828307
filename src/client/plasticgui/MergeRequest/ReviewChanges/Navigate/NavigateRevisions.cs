/*
 * Checks whether a review diff entry points at a given revision in a given repository.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges
{
    public partial class Navigate
    {
        internal static bool IsCommentedRevision(DiffViewEntry entry, RepId repId, long revisionId)
        {
            if (entry == null)
                return false;

            // Left entries are checked against their left data; every other entry type uses the
            // right data.
            CodeReviewData data = entry.Type == EnumCodeReviewEntryType.Left ? entry.Left : entry.Right;

            // Both revision id and repository id must match; missing data or a missing revision
            // gives false.
            return data != null && data.Revision != null &&
                data.Revision.Id == revisionId && repId.Equals(data.Revision.RepId);
        }
    }
}
