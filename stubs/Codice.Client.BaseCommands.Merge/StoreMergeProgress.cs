// Stand-in for StoreMergeProgress of the client core (Codice.Client.BaseCommands.Merge): the workspace a merge
// calculation and its application report on.
using Codice.CM.Common;

namespace Codice.Client.BaseCommands.Merge
{
    public class StoreMergeProgress
    {
        public StoreMergeProgress(WorkspaceInfo wkInfo)
        {
            WkInfo = wkInfo;
        }

        public readonly WorkspaceInfo WkInfo;
    }
}
