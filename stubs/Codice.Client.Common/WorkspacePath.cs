// Stand-in for WorkspacePath of the client core (Codice.Client.Common), which is not part of this project.
namespace Codice.Client.Common
{
    public static class WorkspacePath
    {
        public static string GetParentDirectory(string path, char directorySeparatorChar)
        {
            string trimmed = path.TrimEnd(directorySeparatorChar);
            int separator = trimmed.LastIndexOf(directorySeparatorChar);

            if (separator < 0)
                return string.Empty;

            return separator == 0 ? directorySeparatorChar.ToString() : trimmed.Substring(0, separator);
        }

        public static string GetWorkspacePathFromCmPath(string clientPath, string cmPath, char directorySeparatorChar)
        {
            return ConcatWorkspacePath(
                clientPath, cmPath.Trim('/').Replace('/', directorySeparatorChar), directorySeparatorChar);
        }

        public static string CmPathFromWorkspacePath(string fullPath, string wkPath)
        {
            string relative = System.IO.Path.GetRelativePath(wkPath, fullPath);

            if (relative == ".")
                return "/";

            return "/" + relative.Replace(System.IO.Path.DirectorySeparatorChar, '/');
        }

        public static string GetWorkspaceRelativePath(string wkPath, string path)
        {
            string relative = System.IO.Path.GetRelativePath(wkPath, path);
            return relative == "." ? string.Empty : relative;
        }

        public static string ConcatWorkspacePath(string path, string relativePath)
        {
            return ConcatWorkspacePath(path, relativePath, System.IO.Path.DirectorySeparatorChar);
        }

        public static string ConcatWorkspacePath(string path, string relativePath, char directorySeparatorChar)
        {
            if (string.IsNullOrEmpty(relativePath))
                return path;

            return path.TrimEnd(directorySeparatorChar) + directorySeparatorChar
                + relativePath.TrimStart(directorySeparatorChar);
        }

        public static string GetParentDirectory(string cmPath)
        {
            int index = cmPath.TrimEnd('/').LastIndexOf('/');
            return index <= 0 ? "/" : cmPath.Substring(0, index);
        }

        public static string GetWorkspaceItemDirectory(string path, string wkPath, out string itemName)
        {
            string trimmed = path.TrimEnd(System.IO.Path.DirectorySeparatorChar);
            itemName = System.IO.Path.GetFileName(trimmed);
            return System.IO.Path.GetDirectoryName(trimmed);
        }

        public static char GetDirectorySeparator(string wkPath)
        {
            return System.IO.Path.DirectorySeparatorChar;
        }

        public static string ClientToCM(string path, string clientPath)
        {
            string relative = System.IO.Path.GetRelativePath(clientPath, path);
            return relative == "." ? "/" : "/" + relative.Replace(System.IO.Path.DirectorySeparatorChar, '/');
        }
    }
}
