// Stand-in for OperationExtensionManager of the client core (Codice.Client.BaseCommands): tells the repository's
// issue tracker about a check-in (issue-tracker extensions are not stood in, so there is none to tell).
using System.Collections.Generic;

using Codice.Client.Commands.CheckIn;
using Codice.Client.IssueTracker;

namespace Codice.Client.BaseCommands
{
    public static class OperationExtensionManager
    {
        public static void Checkin(
            IssueTrackerExtension issueTracker, CheckinResult checkinResult, string comment,
            List<PlasticTask> linkedTasks, ref string errorMessage)
        {
            if (issueTracker == null || issueTracker.Extension == null)
                return;

            errorMessage = "Issue-tracker extensions are not supported.";
        }
    }
}
