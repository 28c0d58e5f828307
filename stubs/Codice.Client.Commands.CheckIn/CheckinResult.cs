// Stand-in for CheckinResult of the client core (Codice.Client.Commands.CheckIn), which is not part of this project.
using System;

using Codice.CM.Common;

namespace Codice.Client.Commands.CheckIn
{
    public class CheckinResult
    {
        public long LastCreatedChangesetId;
        public RepositorySpec RepSpec;
        public WorkspaceInfo wkInfo;
        public long WorkingBrId;
        public bool AreChangeRequestsApplied;
        public Exception AfterServerCheckInTriggerException;
    }
}
