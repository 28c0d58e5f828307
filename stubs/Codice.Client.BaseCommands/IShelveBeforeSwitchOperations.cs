// Stand-in for IShelveBeforeSwitchOperations of the client core (Codice.Client.BaseCommands), which is not part of this project.
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.Client.BaseCommands
{
    public interface IShelveBeforeSwitchOperations
    {
        List<string> ApplyLocalChanges(WorkspaceInfo wkInfo);

        long ShelvePendingChanges(WorkspaceInfo wkInfo, List<string> logicalChangesAppliedToShelve);

        void UndoPendingChanges(WorkspaceInfo wkInfo, List<string> logicalChangesAppliedToShelve);
    }
}
