/*
 * Bit flags for ignore, cloak and hide-changed menu actions, each also offered by extension.
 */
using System;

namespace PlasticGui.WorkspaceWindow.Items
{
    [Flags]
    public enum FilterMenuOperations
    {
        None = 0,
        Ignore = 1 << 0,
        IgnoreByExtension = 1 << 1,
        Cloak = 1 << 2,
        CloakByExtension = 1 << 3,
        HideChanged = 1 << 4,
        HideChangedByExtension = 1 << 5
    }
}
