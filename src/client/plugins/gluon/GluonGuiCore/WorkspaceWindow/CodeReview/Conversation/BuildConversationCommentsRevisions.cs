/*
 * Matches a revision to a repository and item id for conversation comments by delegating to the
 * merge request conversation comparison.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.CodeReview.Conversation
{
    internal partial class BuildConversationComments
    {
        static bool Compare(RevisionInfo revInfo, RepId repId, long itemId)
        {
            return MergeRequest.Conversation.BuildConversationComments.Compare(revInfo, repId, itemId);
        }
    }
}
