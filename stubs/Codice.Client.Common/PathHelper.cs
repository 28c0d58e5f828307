// Stand-in for the product's client core (Codice.Client.Common): path comparison helpers.
using System;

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
            string parent = parentPath.TrimEnd('/', '\\');

            return string.Equals(path.TrimEnd('/', '\\'), parent, GetPathComparison()) ||
                path.StartsWith(parent + System.IO.Path.DirectorySeparatorChar, GetPathComparison());
        }

        public static char GetDirectorySeparatorChar(string path)
        {
            if (path.IndexOf('\\') >= 0 && path.IndexOf('/') < 0)
                return '\\';

            return path.IndexOf('/') >= 0 ? '/' : System.IO.Path.DirectorySeparatorChar;
        }
    }
}
