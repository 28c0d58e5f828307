// Stand-in for ShelvesetCommon of the client core (Codice.Client.BaseCommands.CheckIn), which is not part of this project.
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.Commands;
using Codice.Client.Commands.CheckIn;

namespace Codice.Client.BaseCommands.CheckIn
{
    public static class ShelvesetCommon
    {
        public static CheckinResult RunShelveOperation(WorkspaceInfo wkInfo, CheckinParams parameters, List<string> localPathsToInclude, ICmdNotifier notifier)
        {
            Codice.CM.Server.ShelveData shelve = Codice.CM.WorkspaceServer.WorkspaceOperations.Shelve(
                wkInfo, parameters.paths, parameters.comment);

            if (shelve == null)
                return null;

            CheckinResult result = new CheckinResult();
            result.LastCreatedChangesetId = shelve.Info.ChangesetId;
            result.RepSpec = Codice.CM.WorkspaceServer.WorkspaceStore.GetRepositorySpec(wkInfo);
            result.wkInfo = wkInfo;
            return result;
        }
    }
}
