// Stand-in for CalculateShelvedChanges of the client core (Codice.Client.BaseCommands): the shelves the workspace
// made before switching away from the branch it is on now.
using Codice.CM.Common;
using Codice.CM.Server;
using Codice.CM.WorkspaceServer;

namespace Codice.Client.BaseCommands
{
    public class CalculateShelvedChanges : ICalculateShelvedChanges
    {
        public CalculateShelvedChanges(BaseCommandsImpl baseCommandsImpl)
        {
        }

        public ShelvedChangesInfo GetShelvedChanges(WorkspaceInfo wkInfo)
        {
            RepositoryData repository = WorkspaceContent.GetRepository(wkInfo);
            long branchId = repository.GetBranch(WorkspaceStore.GetBranchName(wkInfo)).Id;

            ShelvedChangesInfo result = new ShelvedChangesInfo();
            result.RepSpec = WorkspaceStore.GetRepositorySpec(wkInfo);

            foreach (ShelveData shelve in repository.GetShelves())
            {
                if (shelve.SwitchWorkspaceId == wkInfo.Id && shelve.Info.BranchId == branchId)
                    result.ShelvedChanges.Add(shelve.Info);
            }

            return result;
        }
    }
}
