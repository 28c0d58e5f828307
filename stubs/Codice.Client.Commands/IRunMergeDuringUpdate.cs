// Stand-in for IRunMergeDuringUpdate of the client core (Codice.Client.Commands): told when an update needs a merge.
using Codice.CM.Common;
using Codice.CM.Common.Mount;

namespace Codice.Client.Commands
{
    public interface IRunMergeDuringUpdate
    {
        void ProcessMerge(WorkspaceInfo wkInfo, MergeSource mergeSource, MountPointWithPath mount);
    }
}
