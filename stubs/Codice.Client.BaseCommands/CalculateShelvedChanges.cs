// Stand-in for CalculateShelvedChanges of the client core (Codice.Client.BaseCommands), which is not part of this project.
using System;

using Codice.CM.Common;

namespace Codice.Client.BaseCommands
{
    public class CalculateShelvedChanges : ICalculateShelvedChanges
    {
        public CalculateShelvedChanges(BaseCommandsImpl baseCommandsImpl)
        {
        }

        public ShelvedChangesInfo GetShelvedChanges(WorkspaceInfo wkInfo)
        {
            throw new NotSupportedException("GetShelvedChanges is not stood in");
        }
    }
}
