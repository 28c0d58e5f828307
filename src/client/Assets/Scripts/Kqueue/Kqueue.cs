/*
 * Holds per-path watch data and a sequential-layout event record for native kernel-queue interop;
 * disposing an event frees the unmanaged block that UData points to, but only when UData is
 * non-zero.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

namespace PlasticGui.Kqueue
{
    class PathData
    {
        public string Path;
        public bool IsDirectory;
        public Int32 Fd;
    }

    [StructLayout(LayoutKind.Sequential)]
    struct Kevent : IDisposable
    {
        public UIntPtr Ident;
        public EventFilter Filter;
        public EventFlags EventFlags;
        public FilterFlags FilterFlags;
        public IntPtr Data;
        public IntPtr UData;

        public void Dispose()
        {
            if (UData != IntPtr.Zero)
                Marshal.FreeHGlobal(UData);
        }
    }
}
