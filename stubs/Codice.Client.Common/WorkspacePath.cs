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
            string relativePath = cmPath.Trim('/').Replace('/', directorySeparatorChar);

            if (relativePath.Length == 0)
                return clientPath;

            return clientPath.TrimEnd(directorySeparatorChar) + directorySeparatorChar + relativePath;
        }
    }
}
