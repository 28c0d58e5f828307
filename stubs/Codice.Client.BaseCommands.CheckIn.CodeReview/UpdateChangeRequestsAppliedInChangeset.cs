// Stand-in for UpdateChangeRequestsAppliedInChangeset of the client core (Codice.Client.BaseCommands.CheckIn.CodeReview):
// the in-process review store keeps no change requests, so a changeset's new comment applies none.
using Codice.CM.Common;

namespace Codice.Client.BaseCommands.CheckIn.CodeReview
{
    public static class UpdateChangeRequestsAppliedInChangeset
    {
        public static void Update(RepositoryInfo repInfo, long changesetId, string newComment)
        {
        }
    }
}
