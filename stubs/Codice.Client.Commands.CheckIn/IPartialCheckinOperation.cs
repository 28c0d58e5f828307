// Stand-in for IPartialCheckinOperation of the client core (Codice.Client.Commands.CheckIn), which is not part of this project.
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Checkin.Partial;

namespace Codice.Client.Commands.CheckIn
{
    public interface IPartialCheckinOperation
    {
        CheckinTree Checkin(
            string[] paths, string comment, List<string> localPathsToInclude,
            IList<CheckinConflict> conflictingChangesToFilter, IUnityOrgResolver unityOrgResolver,
            ref string logCheckinInIssueTrackerErrorMessage);

        void UpdateCurrentUploadBlock();
    }
}
