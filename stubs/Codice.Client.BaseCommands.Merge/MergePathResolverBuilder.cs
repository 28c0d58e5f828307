// Stand-in for MergePathResolverBuilder of the client core (Codice.Client.BaseCommands.Merge).
using Codice.CM.Common.Mount;

namespace Codice.Client.BaseCommands.Merge
{
    public static class MergePathResolverBuilder
    {
        public static MergePathResolver BuildPathResolver(MountPointWithPath mount, WorkspaceNodeFinder nodeFinder)
        {
            return new MergePathResolver(mount, nodeFinder);
        }
    }
}
