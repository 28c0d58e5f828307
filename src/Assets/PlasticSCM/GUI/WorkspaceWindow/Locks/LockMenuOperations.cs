/*
 * Flag set of lock menu actions; Remove and Release combine to 3.
 */
using System;

namespace PlasticGui.WorkspaceWindow.Locks
{
    [Flags]
    public enum LockMenuOperations
    {
        None = 0,
        Remove = 1,
        Release = 2
    }
}
