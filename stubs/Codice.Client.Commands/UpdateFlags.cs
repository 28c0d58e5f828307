// Stand-in for UpdateFlags of the client core (Codice.Client.Commands), which is not part of this project.
using System;

namespace Codice.Client.Commands
{
    [Flags]
    public enum UpdateFlags
    {
        GenerateReport,
        None,
        ParentUpdateInProgress
    }
}
