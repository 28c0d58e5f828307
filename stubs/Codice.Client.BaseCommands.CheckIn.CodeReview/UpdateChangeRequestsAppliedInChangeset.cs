// Stand-in for UpdateChangeRequestsAppliedInChangeset of the client core (Codice.Client.BaseCommands.CheckIn.CodeReview), which is not part of this project.
using System;

using Codice.CM.Common;

namespace Codice.Client.BaseCommands.CheckIn.CodeReview
{
    public static class UpdateChangeRequestsAppliedInChangeset
    {
        public static void Update(RepositoryInfo repInfo, long changesetId, string newComment)
        {
            throw new NotSupportedException("Update is not stood in");
        }
    }
}
