// Stand-in for ShelveBeforeSwitchOperations of the client core (Codice.Client.BaseCommands), which is not part of this project.
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.Commands;

namespace Codice.Client.BaseCommands
{
    public class ShelveBeforeSwitchOperations : IShelveBeforeSwitchOperations
    {
        public ShelveBeforeSwitchOperations(ICmdNotifier notifier)
        {
        }

        public List<string> ApplyLocalChanges(WorkspaceInfo wkInfo)
        {
            throw new NotSupportedException("ApplyLocalChanges is not stood in");
        }

        public long ShelvePendingChanges(WorkspaceInfo wkInfo, List<string> logicalChangesAppliedToShelve)
        {
            throw new NotSupportedException("ShelvePendingChanges is not stood in");
        }

        public void UndoPendingChanges(WorkspaceInfo wkInfo, List<string> logicalChangesAppliedToShelve)
        {
            throw new NotSupportedException("UndoPendingChanges is not stood in");
        }
    }
}
