// Stand-in for IApplyShelveAfterPartialSwitchOperations of the client core (Codice.Client.BaseCommands): how the
// shelved pending changes come back to a switched workspace.
using Codice.CM.Common;

namespace Codice.Client.BaseCommands
{
    public interface IApplyShelveAfterPartialSwitchOperations
    {
        void ApplyShelve(WorkspaceInfo wkInfo, long shelvesetId);

        void DeleteShelve(WorkspaceInfo wkInfo, long shelvesetId);
    }
}
