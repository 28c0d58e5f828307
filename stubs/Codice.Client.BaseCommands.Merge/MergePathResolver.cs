// Stand-in for MergePathResolver of the client core (Codice.Client.BaseCommands.Merge): where a difference's item is in the workspace.
using Codice.Client.Commands;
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
            string loadedPath = mNodeFinder.FindCmPath(difference.ItemId);

            return loadedPath ?? mMount.GetFullCmPath(difference.Path);
        }

        readonly MountPointWithPath mMount;
        readonly WorkspaceNodeFinder mNodeFinder;
    }
}
