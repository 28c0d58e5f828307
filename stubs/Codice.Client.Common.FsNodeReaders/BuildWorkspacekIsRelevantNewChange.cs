// Stand-in for BuildWorkspacekIsRelevantNewChange of the client core (Codice.Client.Common.FsNodeReaders): tells a
// workspace watcher which changes on disk matter. The stand-in has no watchers.
namespace Codice.Client.Common.FsNodeReaders
{
    public class BuildWorkspacekIsRelevantNewChange
    {
    }
}
