/*
 * Fetches a workspace's pending changes and logs how long each phase of the query took.
 * DefaultOptions asks for the root to be returned even when there are no changes, to be marked as
 * changed, and for change types, then adds the options PendingChangesOptions supplies.
 */
using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public static class GetStatus
    {
        public static WorkspaceStatusResult ForWorkspace(
            WorkspaceInfo wkInfo,
            WorkspaceStatusOptions options,
            MovedMatchingOptions matchingOptions)
        {
            WorkspaceStatusResult result = Plastic.API.GetChanges(
                wkInfo, options, matchingOptions);

            // Logs the total time and the time per phase from the result's ExecutionTimes, in
            // milliseconds; this assumes GetChanges returned a result.
            mLog.InfoFormat(
                "Time to retrieve the pending changes: {0} ms " +
                    "(searching: {1} ms, " +
                    "processingmoved: {2} (downloading: {3} ms, matching: {4} ms), " +
                    "splitting: {5} ms)",
                result.ExecutionTimes.Total,
                result.ExecutionTimes.GettingChanges,
                result.ExecutionTimes.ProcessingMoved,
                result.ExecutionTimes.DownloadingMovedMatchCandidates,
                result.ExecutionTimes.MatchingMoved,
                result.ExecutionTimes.SplittingChanges);

            return result;
        }

        public static WorkspaceStatusOptions DefaultOptions()
        {
            return (WorkspaceStatusOptions)(
                WorkspaceStatusOptions.ReturnRootIfNoChanges |
                WorkspaceStatusOptions.ReturnRootAsChanged |
                WorkspaceStatusOptions.ReturnChangeTypes) |
                PendingChangesOptions.GetWorkspaceStatusOptions();
        }

        static readonly Codice.LogWrapper.ILog mLog =
            Codice.LogWrapper.LogManager.GetLogger("GetStatus");
    }
}
