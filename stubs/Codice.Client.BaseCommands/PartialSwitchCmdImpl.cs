// Stand-in for PartialSwitchCmdImpl of the client core (Codice.Client.BaseCommands), which is not part of this project.
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Update.Partial;
using Codice.Client.Commands;

namespace Codice.Client.BaseCommands
{
    public class PartialSwitchCmdImpl
    {
        public List<OutOfDateItemsByMount> SetSelectorAndUpdate(RepositoryInfo repInfo, WorkspaceInfo wkInfo, string branchName, SetSelectorFlags saveSelectorBeforeUpdate, UpdateProgress progress)
        {
            throw new NotSupportedException("SetSelectorAndUpdate is not stood in");
        }

        public List<OutOfDateItemsByMount> SetSelectorAndUpdateToChangeset(RepositoryInfo repInfo, WorkspaceInfo wkInfo, string branchName, long changesetId, SetSelectorFlags saveSelectorBeforeUpdate, UpdateProgress progress)
        {
            throw new NotSupportedException("SetSelectorAndUpdateToChangeset is not stood in");
        }

        public PartialSwitchCmdImpl(ICmdNotifier notifier)
        {
        }
    }
}
