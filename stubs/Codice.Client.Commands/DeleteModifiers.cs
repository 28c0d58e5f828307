// Stand-in for DeleteModifiers of the client core (Codice.Client.Commands), which is not part of this project.
using System;

namespace Codice.Client.Commands
{
    [Flags]
    public enum DeleteModifiers
    {
        ForceControlled,
        ForceLocalDeletion,
        KeepCheckouts,
        None,
        RemoveItemsFromDisk
    }
}
