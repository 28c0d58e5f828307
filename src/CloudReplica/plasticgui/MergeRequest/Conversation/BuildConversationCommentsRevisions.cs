/*
 * A revision matches when it is non-null and both its item id and repository id equal the given
 * ones. A null revision never matches.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.MergeRequest.Conversation
{
    internal partial class BuildConversationComments
    {
        internal static bool Compare(RevisionInfo revInfo, RepId repId, long itemId)
        {
            return revInfo != null && revInfo.ItemId == itemId && repId.Equals(revInfo.RepId);
        }
    }
}
