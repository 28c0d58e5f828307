// Stand-in for BuildMerge of the client core (Codice.Client.BaseCommands.Merge): the progress and the applier of
// a merge into a workspace.
using Codice.Client.Interfaces;
using Codice.CM.Common;

namespace Codice.Client.BaseCommands.Merge
{
    public static class BuildMerge
    {
        public static StoreMergeProgress ProgressForIncomingChanges(WorkspaceInfo wkInfo)
        {
            return new StoreMergeProgress(wkInfo);
        }

        public static StoreMergeProgress ProgressForMerge(WorkspaceInfo wkInfo)
        {
            return new StoreMergeProgress(wkInfo);
        }

        public static StoreMergeProgress ProgressForShelve(WorkspaceInfo wkInfo)
        {
            return new StoreMergeProgress(wkInfo);
        }

        public static ApplyMerge ApplyMergeForRegularMergeWithMergeProgressAndProgressNotifier(
            WorkspaceInfo wkInfo, StoreMergeProgress mergeProgress, IProgressNotifier notifier)
        {
            return new ApplyMerge(wkInfo, notifier);
        }

        public static ApplyMerge ApplyMergeForIncomingChangesWithMergeProgressAndProgressNotifier(
            WorkspaceInfo wkInfo, StoreMergeProgress mergeProgress, IProgressNotifier notifier)
        {
            return new ApplyMerge(wkInfo, notifier);
        }

        public static ApplyMerge ApplyMergeForShelveWithMergeProgressAndProgressNotifier(
            WorkspaceInfo wkInfo, StoreMergeProgress mergeProgress, IProgressNotifier notifier)
        {
            return new ApplyMerge(wkInfo, notifier);
        }

        public static ApplyMerge ApplyMergeImplForShelve(
            WorkspaceInfo wkInfo, Codice.Client.Commands.ICmdNotifier cmdNotifier, IProgressNotifier notifier)
        {
            return new ApplyMerge(wkInfo, notifier);
        }
    }
}
