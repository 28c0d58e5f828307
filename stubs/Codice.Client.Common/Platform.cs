// Stand-in for Platform of the client core (Codice.Client.Common), the user's home folder.
using System;
using System.IO;

namespace Codice.Client.Common
{
    public static class Platform
    {
        public static string GetHomePath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        }

        public static string GetPath(string path)
        {
            return Path.GetFullPath(path);
        }

        public static bool PathIsContainedOnExcludingItself(string path, string parentPath)
        {
            return PathHelper.IsParentOf(parentPath, path);
        }

        public static bool IsSymlink(string path)
        {
            FileInfo info = new FileInfo(path);
            return info.Exists && info.LinkTarget != null;
        }

        public static string GetSymlinkTarget(string path)
        {
            return new FileInfo(path).LinkTarget;
        }

        public static string GetSymLinkPath(string path)
        {
            string target = GetSymlinkTarget(path);
            return target == null ? path : Path.GetFullPath(target, Path.GetDirectoryName(path));
        }
    }
}
