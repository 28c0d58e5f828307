// Stand-in for ChangeTypes of the client core (Codice.CM.Common), which is not part of this project.
using System;

namespace Codice.CM.Common
{
    [Flags]
    public enum ChangeTypes
    {
        Added,
        Changed,
        CheckedOut,
        Controlled,
        Copy,
        Deleted,
        Dir,
        HiddenChanged,
        Ignored,
        Local,
        LocallyDeleted,
        Merged,
        Moved,
        MovedChanged,
        Private,
        Removed,
        RemovedKept,
        RenameModify,
        Replaced
    }
}
