// Stand-in for the product's client core (Codice.Client.Common): path comparison helpers.
using System;
using System.IO;

using Codice.Utils;

namespace Codice.Client.Common
{
    public static class PathHelper
    {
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

        public static bool IsContainedOn(string path, string parentPath)
        {
            StringComparison comparison = GetPathComparison();
            string parent = parentPath.TrimEnd(Path.DirectorySeparatorChar);

            return string.Equals(path.TrimEnd(Path.DirectorySeparatorChar), parent, comparison)
                || path.StartsWith(parent + Path.DirectorySeparatorChar, comparison);
        }
    }
}
