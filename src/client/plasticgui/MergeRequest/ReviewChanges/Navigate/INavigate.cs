/*
 * Contract for two targets: an applied changeset, and a comment given by item, revision,
 * changeset, comment id and line.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges
{
    public interface INavigate
    {
        void ToAppliedChangeset(RepId repId, long changesetId);
        void ToComment(RepId repId, long itemId, long revisionId, long changesetId, long commentId, int line);
    }
}
