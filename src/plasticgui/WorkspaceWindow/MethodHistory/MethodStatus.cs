/*
 * Bit flags for the status of a method in its history, so one value can combine several statuses.
 */
using System;

namespace PlasticGui.WorkspaceWindow.MethodHistory
{
    [Flags]
    public enum MethodStatus
    {
        /// <summary>
        /// No member is zero, so the default value 0 matches no named status.
        /// </summary>
        NotChanged = 1 << 0,
        Added = 1 << 1,
        Deleted = 1 << 2,
        Changed = 1 << 3,
        Moved = 1 << 4,
        MovedOutOfScope = 1 << 5,
        Renamed = 1 << 6,
        Merged = 1 << 7,
        ChangedChanged = 1 << 8,
        NotFound = 1 << 9,
        NotConnected = 1 << 10,
        PendingToSolve = 1 << 11
    }
}
