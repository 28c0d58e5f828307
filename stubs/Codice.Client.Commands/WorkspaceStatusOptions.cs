// Stand-in for WorkspaceStatusOptions of the client core (Codice.Client.Commands), which is not part of this project.
using System;

namespace Codice.Client.Commands
{
    [Flags]
    public enum WorkspaceStatusOptions
    {
        None = 0,
        ExcludePrivateContentAdded = 1,
        PendingChanges = 2,
        FilterShelvedChanges = 4,
        ReplaceLocalIds
    }
}
