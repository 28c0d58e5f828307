// Stand-in for WorkspacePath of the client core (Codice.Client.Common), which is not part of this project.
using System;

namespace Codice.Client.Common
{
    public static class WorkspacePath
    {
        public static string GetWorkspaceRelativePath(string wkPath, string path)
        {
            return System.IO.Path.GetRelativePath(wkPath, path);
        }

        public static string GetParentDirectory(string wkPath, Char directorySeparatorChar)
        {
            throw new NotSupportedException("GetParentDirectory is not stood in");
        }

        public static string GetWorkspacePathFromCmPath(string clientPath, string cmPath, char directorySeparatorChar)
        {
            throw new NotSupportedException("GetWorkspacePathFromCmPath is not stood in");
        }
    }
}
