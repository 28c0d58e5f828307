// Stand-in for PendingChangesAfterPartialSwitch of the client core (Codice.Client.BaseCommands): brings the pending
// changes shelved before a switch to the switched workspace.
using Codice.CM.Common;

namespace Codice.Client.BaseCommands
{
    public class PendingChangesAfterPartialSwitch
    {
        public PendingChangesAfterPartialSwitch(IApplyShelveAfterPartialSwitchOperations operations)
        {
            mOperations = operations;
        }

        public void Apply(WorkspaceInfo wkInfo, PendingChangesBeforeSwitchResult switchResult)
        {
            mOperations.ApplyShelve(wkInfo, switchResult.ShelvesetId);
            mOperations.DeleteShelve(wkInfo, switchResult.ShelvesetId);
        }

        readonly IApplyShelveAfterPartialSwitchOperations mOperations;
    }
}
