// Stand-in for ItemIconImageType of the product's theme images (Codice.ThemeImages): the overlay flags of an item icon.
using System;

namespace Codice.ThemeImages
{
    [Flags]
    public enum ItemIconImageType
    {
        Private = 0,
        Controlled = 1 << 0,
        CheckedOut = 1 << 1,
        Changed = 1 << 2,
        NotOnDisk = 1 << 3,
        Ignored = 1 << 4,
        Locked = 1 << 5,
        Retained = 1 << 6,
        OutOfDate = 1 << 7,
        Xlink = 1 << 8,
        Xlink_Unresolved = 1 << 9,
        Deleted = 1 << 10,
        HiddenChanged = 1 << 11
    }
}
