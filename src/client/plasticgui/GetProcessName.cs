/*
 * Builds full paths to the gluon, plasticx and gluonx executables inside the running application's
 * base directory, appending .exe only on Windows.
 */
using System;
using System.IO;

using Codice.Utils;

namespace PlasticGui
{
    public static class GetProcessName
    {
        public static string ForGluon()
        {
            return InAppFolder("gluon");
        }

        public static string ForPlasticX()
        {
            return InAppFolder("plasticx");
        }

        public static string ForGluonX()
        {
            return InAppFolder("gluonx");
        }

        static string InAppFolder(string name)
        {
            // E.g. on Windows ForGluon gives BaseDirectory plus gluon.exe; on other platforms it
            // gives BaseDirectory plus gluon with no extension.
            return Path.Combine(
                AppContext.BaseDirectory,
                PlatformIdentifier.IsWindows() ? name + ".exe" : name);
        }
    }
}
