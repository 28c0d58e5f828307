// Stand-in for MergePathResolver of the client core (Codice.Client.BaseCommands.Merge): the repository path an item of
// a difference has in the workspace (where the workspace has it, or the difference's path), under its mount point.
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;

namespace Codice.Client.BaseCommands.Merge
{
    public class MergePathResolver
    {
        public MergePathResolver(MountPointWithPath mount, WorkspaceNodeFinder nodeFinder)
        {
            mMount = mount;
            mNodeFinder = nodeFinder;
        }

        public string GetDifferencePath(Difference difference)
        {
            string path = mNodeFinder.FindPath(difference.ItemId) ?? difference.Path;

            if (mMount.MountPath == "/")
                return path;

            return mMount.MountPath.TrimEnd('/') + path;
        }

        readonly MountPointWithPath mMount;
        readonly WorkspaceNodeFinder mNodeFinder;
    }
}
