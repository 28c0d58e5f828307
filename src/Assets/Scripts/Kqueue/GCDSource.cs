/*
 * Declares the 16-bit event flags and signed filter codes for kqueue events.
 */
using System;

namespace PlasticGui.Kqueue
{
    /// <summary>
    /// The low nibble holds actions and the next nibble holds behavior flags, so Add | OneShot is
    /// 0x0011.
    /// </summary>
    [Flags]
    internal enum EventFlags : ushort
    {
        // Actions
        Add = 0x0001,
        Delete = 0x0002,
        Enable = 0x0004,
        Disable = 0x0008,

        // Flags
        OneShot = 0x0010,
        Clear = 0x0020,
        Receipt = 0x0040,
        Dispatch = 0x0080,

        /// <summary>
        /// Flag0 and Flag1 fall inside the 0xF000 SystemFlags mask, which equals EOF | Error |
        /// Flag1 | Flag0.
        /// </summary>
        Flag0 = 0x1000,
        Flag1 = 0x2000,

        // Returned values
        SystemFlags = 0xF000,
        EOF = 0x8000,
        Error = 0x4000
    }

    /// <summary>
    /// Filters are negative 16-bit codes counting down from Read = -1 to VM = -11.
    /// </summary>
    internal enum EventFilter : short
    {
        Read = -1,
        Write = -2,
        Aio = -3,
        Vnode = -4,
        Proc = -5,
        Signal = -6,
        Timer = -7,
        MachPort = -8,
        FS = -9,
        User = -10,
        VM = -11
    }
}
