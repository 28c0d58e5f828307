// Stand-in for SetSelectorFlags of the client core (Codice.Client.Commands), which is not part of this project.
using System;

namespace Codice.Client.Commands
{
    [Flags]
    public enum SetSelectorFlags
    {
        None,
        SaveSelectorBeforeUpdate
    }
}
