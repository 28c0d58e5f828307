// Stand-in for ItemIconImageType of the product's theme images (Codice.ThemeImages): the overlays of an item's icon.
using System;

namespace Codice.ThemeImages
{
    [Flags]
    public enum ItemIconImageType
    {
        Private = 0,
        CheckedOut = 1 << 0,
        Changed = 1 << 1,
        Ignored = 1 << 2,
        Controlled = 1 << 3,
        Deleted = 1 << 4,
        XLink = 1 << 5,
        UnresolvedXLink = 1 << 6,
        HiddenChanged = 1 << 7
    }
}
