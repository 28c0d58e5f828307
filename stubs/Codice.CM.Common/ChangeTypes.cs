// Stand-in for ChangeTypes of the client core (Codice.CM.Common), which is not part of this project.
using System;

namespace Codice.CM.Common
{
    [Flags]
    public enum ChangeTypes
    {
        None = 0,
        Added = 1 << 0,
        Changed = 1 << 1,
        CheckedOut = 1 << 2,
        Controlled = 1 << 3,
        Copy = 1 << 4,
        Deleted = 1 << 5,
        Dir = 1 << 6,
        HiddenChanged = 1 << 7,
        Ignored = 1 << 8,
        Local = 1 << 9,
        LocallyDeleted = 1 << 10,
        Merged = 1 << 11,
        Moved = 1 << 12,
        MovedChanged = 1 << 13,
        Private = 1 << 14,
        Removed = 1 << 15,
        RemovedKept = 1 << 16,
        RenameModify = 1 << 17,
        Replaced = 1 << 18
    }
}
