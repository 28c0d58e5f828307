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
            return System.IO.Path.Combine(clientPath,
                cmPath.TrimStart('/').Replace('/', directorySeparatorChar));
        }

        public static string CmPathFromWorkspacePath(string path, string clientPath)
        {
            return ClientToCM(path, clientPath);
        }

        public static string ClientToCM(string path, string clientPath)
        {
            string relative = System.IO.Path.GetRelativePath(clientPath, path);
            return relative == "." ? "/" : "/" + relative.Replace(System.IO.Path.DirectorySeparatorChar, '/');
        }
    }
}
