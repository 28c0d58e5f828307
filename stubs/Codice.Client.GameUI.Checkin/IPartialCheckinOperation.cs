// Stand-in for IPartialCheckinOperation of the client core (Codice.Client.GameUI.Checkin): a Gluon check-in or shelve.
using System.Collections.Generic;

using Codice.Client.Commands;
using Codice.CM.Common;
using Codice.CM.Common.Checkin.Partial;

namespace Codice.Client.GameUI.Checkin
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
