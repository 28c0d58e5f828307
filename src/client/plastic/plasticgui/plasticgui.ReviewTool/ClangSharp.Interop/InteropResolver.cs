/*
 * Chooses one IInterop implementation for the running platform and caches it: a Unix variant
 * outside Windows, otherwise a 64-bit or 32-bit variant matching the process bitness.
 */
using System;

namespace ClangSharp.Interop
{
    internal class InteropResolver
    {
        /// <summary>
        /// Created on the first GetInterop call and returned on every later call.
        /// </summary>
        private static IInterop mInterop;

        internal static IInterop GetInterop()
        {
            if (mInterop == null)
                mInterop = CreateInterop();

            return mInterop;
        }

        private static IInterop CreateInterop()
        {
            // Non-Windows platforms get the Unix variant whatever the process bitness.
            if (!IsWindowsPlatform())
                return new InteropUnix();

            if (Environment.Is64BitProcess)
                return new Interop64();

            return new Interop32();
        }

        private InteropResolver()
        {
        }

        static bool IsWindowsPlatform()
        {
            var p = Environment.OSVersion.Platform;
            // Only the three Win32 platform IDs count as Windows; every other value returns false.
            switch (p)
            {
                case PlatformID.Win32NT:
                case PlatformID.Win32Windows:
                case PlatformID.Win32S:
                    return true;
                default:
                    return false;
            }
        }
    }
}
