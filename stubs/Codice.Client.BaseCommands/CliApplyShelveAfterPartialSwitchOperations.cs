// Stand-in for CliApplyShelveAfterPartialSwitchOperations of the client core (Codice.Client.BaseCommands): the shelved
// contents are written over the workspace and the automatic shelve is deleted.
using Codice.CM.Common;
using Codice.CM.WorkspaceServer;
using Codice.Client.Commands;

namespace Codice.Client.BaseCommands
{
    public class CliApplyShelveAfterPartialSwitchOperations : IApplyShelveAfterPartialSwitchOperations
    {
        public CliApplyShelveAfterPartialSwitchOperations(ICmdNotifier notifier)
        {
        }

        public void ApplyShelve(WorkspaceInfo wkInfo, long shelvesetId)
        {
            WorkspaceOperations.ApplyShelve(wkInfo, shelvesetId);
        }

        public void DeleteShelve(WorkspaceInfo wkInfo, long shelvesetId)
        {
            WorkspaceContent.GetRepository(wkInfo).DeleteChangeset(shelvesetId);
        }
    }
}
