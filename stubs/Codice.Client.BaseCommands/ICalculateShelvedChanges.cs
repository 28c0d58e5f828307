// Stand-in for ICalculateShelvedChanges of the client core (Codice.Client.BaseCommands), which is not part of this project.
using Codice.CM.Common;

namespace Codice.Client.BaseCommands
{
    public interface ICalculateShelvedChanges
    {
        ShelvedChangesInfo GetShelvedChanges(WorkspaceInfo wkInfo);
    }
}
