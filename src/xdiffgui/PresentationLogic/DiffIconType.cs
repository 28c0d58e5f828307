/*
 * Bit flags for the kinds of change a diff icon shows, combinable.
 */
using System;

namespace XDiffGui.Semantic
{
    [Flags]
    public enum DiffIconType
    {
        None = 0,
        Added = 1,
        Deleted = 2,
        Changed = 4,
        Moved = 8,
        Renamed = 16
    }
}
