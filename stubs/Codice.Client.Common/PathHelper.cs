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

        public static bool IsParentOf(string parentPath, string path)
        {
            return path.StartsWith(
                parentPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, GetPathComparison());
        }

        public static bool IsSamePath(string path1, string path2)
        {
            return string.Equals(Path.GetFullPath(path1).TrimEnd(Path.DirectorySeparatorChar),
                Path.GetFullPath(path2).TrimEnd(Path.DirectorySeparatorChar), GetPathComparison());
        }

        public static StringComparer GetPathComparer()
        {
            return GetPathSorter();
        }

        public static bool IsSameName(string name1, string name2)
        {
            return string.Equals(name1, name2, GetPathComparison());
        }

        public static bool IsCaseInsensitiveFsSameName(string name1, string name2)
        {
            return GetPathComparison() == StringComparison.OrdinalIgnoreCase
                && string.Equals(name1, name2, StringComparison.OrdinalIgnoreCase);
        }

        public static string GetParentPath(string path)
        {
            return Path.GetDirectoryName(path.TrimEnd(GetDirectorySeparatorChar(path)));
        }

        public static char GetDirectorySeparatorChar(string path)
        {
            if (path.IndexOf('\\') >= 0 && path.IndexOf('/') < 0)
                return '\\';

            return path.IndexOf('/') >= 0 ? '/' : System.IO.Path.DirectorySeparatorChar;
        }
    }
}
