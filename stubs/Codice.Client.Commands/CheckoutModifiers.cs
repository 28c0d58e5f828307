// Stand-in for CheckoutModifiers of the client core (Codice.Client.Commands), which is not part of this project.
using System;

namespace Codice.Client.Commands
{
    [Flags]
    public enum CheckoutModifiers
    {
        IgnoreFailedLocks = 1,
        ProcessSymlinks = 2,
        RemovePrivatedFile = 4
    }
}
