/*
 * Vnode event flags, each a distinct bit of a uint, so several events combine with bitwise OR.
 */
using System;

namespace PlasticGui.Kqueue
{
    [Flags]
    internal enum FilterFlags : uint
    {
        None = 0,
        VnodeDelete = 0x0001,
        VnodeWrite = 0x0002,
        VnodeExtend = 0x0004,
        VnodeAttrib = 0x0008,
        VnodeLink = 0x0010,
        VnodeRename = 0x0020,
        VnodeRevoke = 0x0040
    }
}
