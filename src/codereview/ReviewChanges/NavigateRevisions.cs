/*
 * Tells review navigation whether an entry holds a commented revision by delegating to the merge
 * request navigation check.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges
{
    public partial class Navigate
    {
        static bool IsCommentedRevision(DiffViewEntry entry, RepId repId, long revisionId)
        {
            return MergeRequest.ReviewChanges.Navigate.IsCommentedRevision(entry, repId, revisionId);
        }
    }
}
