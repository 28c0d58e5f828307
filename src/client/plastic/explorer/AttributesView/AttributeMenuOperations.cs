/*
 * Bit flags for attribute menu actions: create, edit, delete and view permissions, combinable by
 * OR.
 */
using System;

namespace PlasticGui.WorkspaceWindow.QueryViews.Attributes
{
    [Flags]
    public enum AttributeMenuOperations
    {
        None = 0,
        Create = 1 << 0,
        Edit = 1 << 1,
        Delete = 1 << 2,
        ViewPermissions = 1 << 3
    }
}
