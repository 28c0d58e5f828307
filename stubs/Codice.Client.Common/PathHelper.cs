// Stand-in for the product's client core (Codice.Client.Common): path comparison helpers.
using System;

using Codice.Utils;

namespace Codice.Client.Common
{
    public static class PathHelper
    {
        public static bool IsContainedOn(string path, string parentPath)
        {
            return parentPath.StartsWith(
                path.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar,
                PlatformIdentifier.IsWindows() || PlatformIdentifier.IsMac() ?
                    StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        public static StringComparer GetPathSorter()
        {
            return PlatformIdentifier.IsWindows() || PlatformIdentifier.IsMac() ?
                StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal;
        }

        public static StringComparison GetPathComparison()
        {
            return PlatformIdentifier.IsWindows() || PlatformIdentifier.IsMac() ?
                StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
        }
    }
}
