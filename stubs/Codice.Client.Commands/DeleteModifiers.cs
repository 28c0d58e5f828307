// Stand-in for DeleteModifiers of the client core (Codice.Client.Commands), which is not part of this project.
using System;

namespace Codice.Client.Commands
{
    [Flags]
    public enum DeleteModifiers
    {
        ForceControlled = 1,
        ForceLocalDeletion = 2,
        KeepCheckouts = 4,
        None = 0,
        RemoveItemsFromDisk = 8
    }
}
