// Stand-in for BuildMerge of the client core (Codice.Client.BaseCommands.Merge): the progress and the applier of
// a merge into a workspace.
using Codice.CM.Common;

namespace Codice.Client.BaseCommands.Merge
{
    public static class BuildMerge
    {
        public static StoreMergeProgress ProgressForIncomingChanges(WorkspaceInfo wkInfo)
        {
            return new StoreMergeProgress(wkInfo);
        }
    }
}
