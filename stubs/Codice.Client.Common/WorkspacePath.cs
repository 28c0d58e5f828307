// Stand-in for WorkspacePath of the client core (Codice.Client.Common), which is not part of this project.
using System;

namespace Codice.Client.Common
{
    public static class WorkspacePath
    {
        public static string GetParentDirectory(string wkPath, Char directorySeparatorChar)
        {
            string path = wkPath.TrimEnd(directorySeparatorChar);
            int separator = path.LastIndexOf(directorySeparatorChar);
            return separator <= 0 ? path : path.Substring(0, separator);
        }

        public static string GetWorkspacePathFromCmPath(string clientPath, string cmPath, char directorySeparatorChar)
        {
            throw new NotSupportedException("GetWorkspacePathFromCmPath is not stood in");
        }
    }
}
