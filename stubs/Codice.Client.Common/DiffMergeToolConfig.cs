// Stand-in for DiffMergeToolConfig of the client core (Codice.Client.Common): the GUI program that runs the
// built-in diff and merge tools, next to the running program.
using System;
using System.IO;

using Codice.Utils;

namespace Codice.Client.Common
{
    public static class DiffMergeToolConfig
    {
        public static string GetPlasticGuiExecutableName()
        {
            return Path.Combine(
                AppContext.BaseDirectory, PlatformIdentifier.IsWindows() ? "plastic.exe" : "plastic");
        }
    }
}
