/*
 * Builds node paths relative to the repository root, joined with the directory separator used by
 * the workspace's client path.
 */
using Codice.Client.Common;

namespace PlasticGui.WorkspaceWindow.BrowseRepository
{
    public class NodeRelativePath
    {
        public NodeRelativePath(string wkClientPath)
        {
            mDirectorySeparator = WorkspacePath.GetDirectorySeparator(wkClientPath);
        }

        /// <summary>
        /// A null or empty parent means the node sits at the root, so its name alone is its path.
        /// </summary>
        public string Get(string parentRelativePath, string name)
        {
            if (string.IsNullOrEmpty(parentRelativePath))
                return name;

            return WorkspacePath.ConcatWorkspacePath(parentRelativePath, name, mDirectorySeparator);
        }

        char mDirectorySeparator;
    }
}
