// Stand-in for Permissions of the client core (Codice.CM.Common), which is not part of this project.
using System;

namespace Codice.CM.Common
{
    [Flags]
    public enum Permissions
    {
        ApplyAttribute,
        Delete
    }
}
