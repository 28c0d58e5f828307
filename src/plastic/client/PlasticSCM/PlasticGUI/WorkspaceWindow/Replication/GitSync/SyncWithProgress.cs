/*
 * Runs a git sync on a background thread while the workspace window shows its progress. Run builds
 * SyncSettings from GitSyncData and creates a SyncRunner, then gives three delegates to a thread
 * waiter. The first runs Sync, and the second periodically reads the runner's StatusContainer and
 * pushes it to the window. The third runs when the sync ends: it refreshes views and then reports
 * an error, a conflict or fully rejected pushes, or else ends the progress. The polling delegate
 * reuses one ProgressData instance, so phase values persist between ticks.
 */
using Codice.Client.BaseCommands.Sync;
using Codice.Client.Common.Threading;
using Codice.Foreign;

namespace PlasticGui.WorkspaceWindow.Replication.GitSync
{
    public static class SyncWithProgress
    {
        public static void Run(
            IWorkspaceWindow window,
            IProgressOperation progressOperation,
            IncomingChangesUpdater incomingChangesUpdater,
            ShelvedChangesUpdater shelvedChangesUpdater,
            GitSyncData gitSyncData)
        {
            // If another operation is already running, nothing is shown or started.
            if (window.CheckOperationInProgress())
                return;

            window.ShowProgress(progressOperation);

            SyncSettings settings = GenerateSettings(gitSyncData);

            SyncRunner syncRunner = new SyncRunner(
                gitSyncData.RepositoryInfo, gitSyncData.HashAlgorithmType, settings);

            ProgressData progressData = new ProgressData();
            // The three slots match phase numbers 0–2 from GetSyncPhaseNumber.
            progressData.PhasesProgressValues = new double[3];

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(PLASTIC_THREAD_UPDATE_INTERVAL);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    syncRunner.Sync();
                },
                /*afterOperationDelegate*/ delegate
                {
                    // An exception thrown by Sync itself is reported before any view is refreshed.
                    if (waiter.Exception != null)
                    {
                        HandleException(window, waiter.Exception);
                        return;
                    }

                    // Views are refreshed even when the status checks below end with an error, a
                    // conflict or a warning, because those checks come afterwards.
                    window.RefreshView(ViewType.BranchesView);
                    window.RefreshView(ViewType.ChangesetsView);
                    window.RefreshView(ViewType.LabelsView);
                    window.RefreshView(ViewType.BranchExplorerView);

                    if (incomingChangesUpdater != null)
                        incomingChangesUpdater.Update(System.DateTime.Now);

                    if (shelvedChangesUpdater != null)
                        shelvedChangesUpdater.Update(System.DateTime.Now);

                    // This handles errors that the runner recorded in its status container instead
                    // of throwing.
                    if (syncRunner.StatusContainer.Exception != null)
                    {
                        HandleException(window, syncRunner.StatusContainer.Exception);
                        return;
                    }

                    // A conflict and fully rejected pushes both end as warnings; EndProgress is
                    // not called on these paths, so the warning stays displayed.
                    if (syncRunner.StatusContainer.Status ==
                        SyncStatus.Conflict)
                    {
                        window.RefreshProgress(GetProgressDataForWarning(
                            PlasticLocalization.GetString(
                                PlasticLocalization.Name.SyncStatusConflict)));
                        return;
                    }

                    if (AreAllReferencesRejected(syncRunner.StatusContainer))
                    {
                        window.RefreshProgress(GetProgressDataForWarning(
                            GetSyncProgress.AllRefsRejectedMessage(
                                syncRunner.StatusContainer.Result.PushResult)));
                        return;
                    }

                    window.EndProgress();
                },
        /*keepOnRefreshingObject*/ delegate
                {
                    UpdateProgressData(gitSyncData, syncRunner.StatusContainer, progressData);

                    window.RefreshProgress(progressData);
                });
        }

        static void HandleException(IWorkspaceWindow window, System.Exception exception)
        {
            ProgressData progressData = GetProgressDataForError(exception.Message);

            // Only invalid credentials offer a retry; any other failure shows just its message.
            if (exception is ForeignSCMInvalidCredentialsException)
                progressData.IsRetryAvailable = true;

            window.RefreshProgress(progressData);
        }

        static void UpdateProgressData(
            GitSyncData gitSyncData, StatusContainer statusContainer, ProgressData progressData)
        {
            // While the container holds an exception, the data shown last is kept.
            if (statusContainer.Exception != null)
                return;

            progressData.Status = PlasticLocalization.GetString(
                GetSyncProgress.StatusKey(statusContainer.Status),
                gitSyncData.RepositoryInfo.Name, gitSyncData.GitUrl);

            var updates = statusContainer.GetUpdates();

            progressData.Details = GetSyncProgress.DetailsString(updates);

            // A phase with zero total fills its slot at 100 but leaves ProgressValue unchanged, so
            // ProgressValue ends as the percent of the last listed phase that has a total. For
            // example, Downloading 50/200 followed by Importing with total 0 gives ProgressValue
            // 25, slot 1 at 25 and slot 2 at 100.
            foreach (SyncPhase syncPhase in updates)
            {
                int syncPhasePercent = syncPhase.Total != 0 ?
                    GetSyncProgress.GetSyncPhasePercent(syncPhase) : PERCENT_MAX;

                if (syncPhase.Total != 0)
                    progressData.ProgressValue = syncPhasePercent;

                int phaseNumber = GetSyncProgress.GetSyncPhaseNumber(syncPhase.Name);
                // ProgressValue is set before this check, so unmapped phases can still move the
                // overall bar.
                if (phaseNumber == -1)
                    continue;

                progressData.PhasesProgressValues[phaseNumber] = syncPhasePercent;
            }
        }

        /// <summary>
        /// Empty status and details leave only the warning visible.
        /// </summary>
        static ProgressData GetProgressDataForWarning(string warningMessage)
        {
            ProgressData result = new ProgressData();

            result.WarningMessage = warningMessage;

            result.Status = string.Empty;
            result.Details = string.Empty;

            return result;
        }

        /// <summary>
        /// A fresh three-slot array resets all phase bars to zero.
        /// </summary>
        static ProgressData GetProgressDataForError(string errorMessage)
        {
            ProgressData result = new ProgressData();

            result.HasExceptionOccurred = true;
            result.Status = errorMessage;
            result.Details = string.Empty;

            result.PhasesProgressValues = new double[3];

            return result;
        }

        static SyncSettings GenerateSettings(GitSyncData gitSyncData)
        {
            SyncSettings result = new SyncSettings();
            result.Type = GitSyncType;
            result.SetRepositoryFromString(gitSyncData.GitUrl);
            result.User = gitSyncData.UserName;
            result.Password = gitSyncData.Password;

            return result;
        }

        /// <summary>
        /// Returns false when either the sync result or its push result is missing.
        /// </summary>
        static bool AreAllReferencesRejected(StatusContainer statusContainer)
        {
            return statusContainer.Result != null &&
                   statusContainer.Result.PushResult != null &&
                   statusContainer.Result.PushResult.AllReferencesRejected;
        }

        /// <summary>
        /// This interval is passed to the thread waiter, which uses it for the polling delegate.
        /// </summary>
        const int PLASTIC_THREAD_UPDATE_INTERVAL = 250;
        const int PERCENT_MAX = 100;
        const string GitSyncType = "git";
    }
}
