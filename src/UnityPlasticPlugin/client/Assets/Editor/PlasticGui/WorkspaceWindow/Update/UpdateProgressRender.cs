/*
 * Builds the text shown while an update runs. FixNotificationPath strips the workspace path from a
 * notification, and GetProgressString formats sizes, file counts, speed and remaining time. The
 * short GetProgressString overload supplies the current time, the smoothing factor and localized
 * texts to the full overload. It logs any exception and returns an empty string instead. The full
 * overload takes every input as a parameter, including the time and message texts.
 */
using System.Text;

using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.LogWrapper;

namespace PlasticGui.WorkspaceWindow.Update
{
    public static class UpdateProgressRender
    {
        /// <summary>
        /// Removes the first occurrence of wkPath plus the one character after it. With wkPath
        /// "C:\wk" and notification "Downloading C:\wk\a.txt", the match is at 12 and 6 characters
        /// go, leaving "Downloading a.txt". A null notification gives an empty string, and a text
        /// without the path is returned unchanged.
        /// </summary>
        public static string FixNotificationPath(string wkPath, string notification)
        {
            if (notification == null)
                return string.Empty;

            var notificationCleaned = notification.IndexOf(wkPath);

            if (notificationCleaned < 0)
                return notification;

            return notification.Remove(notificationCleaned, wkPath.Length + 1);
        }

        public static string GetProgressString(
            UpdateOperationStatus status,
            BuildProgressSpeedAndRemainingTime.ProgressData progressState)
        {
            try
            {
                return GetProgressString(
                    status,
                    progressState,
                    System.DateTime.Now,
                    SMOOTHING_FACTOR,
                    PlasticLocalization.GetString(PlasticLocalization.Name.UpdateProgressCalculating),
                    PlasticLocalization.GetString(PlasticLocalization.Name.UpdateProgressUpdating),
                    PlasticLocalization.GetString(PlasticLocalization.Name.UpdateProgressSingular),
                    PlasticLocalization.GetString(PlasticLocalization.Name.UpdateProgressPlural),
                    PlasticLocalization.GetString(PlasticLocalization.Name.RemainingProgressMessage));
            }
            catch (System.Exception ex)
            {
                mLog.ErrorFormat("An error occurred while building update progress message: {0}", ex.Message);
                mLog.DebugFormat("Stacktrace: {0}", ex.StackTrace);
                return string.Empty;
            }
        }

        /// <summary>
        /// Passed to BuildProgressSpeedAndRemainingTime.ForTransfer when it computes speed and
        /// remaining time.
        /// </summary>
        private const double SMOOTHING_FACTOR = 0.05;

        private static ILog mLog = LogManager.GetLogger("UpdateProgressRender");

        public static string GetProgressString(
            UpdateOperationStatus status,
            BuildProgressSpeedAndRemainingTime.ProgressData progressData,
            System.DateTime now,
            double smoothingFactor,
            string updateProgressCalculatingMessage,
            string updateProgressUpdatingMessage,
            string updateProgressSingularMessage,
            string updateProgressPluralMessage,
            string remainingMessage)
        {
            // With no file total yet, only the calculating or updating message is shown and the
            // speed timer is not started.
            if (status.TotalFiles == 0)
            {
                return status.IsCalculating ?
                    updateProgressCalculatingMessage :
                    updateProgressUpdatingMessage;
            }

            // The timer starts only once, on the first status that has files to update.
            progressData.StartTimerIfNotStarted(System.DateTime.Now);

            GetFormattedSizes.ForTransfer(
                status.UpdatedSize,
                status.TotalSize,
                out string updatedFS,
                out string totalFS);

            // The localized format gets updated size, total size, updated files, total files and
            // the speed and remaining text as arguments 0 to 4. The singular text is used only
            // when the total is exactly one file.
            string progressString = string.Format(
                status.TotalFiles == 1 ?
                    updateProgressSingularMessage :
                    updateProgressPluralMessage,
                updatedFS,
                totalFS,
                status.UpdatedFiles,
                status.TotalFiles,
                BuildProgressSpeedAndRemainingTime.ForTransfer(
                    progressData,
                    now,
                    status.TotalSize,
                    status.UpdatedSize,
                    smoothingFactor,
                    remainingMessage));

            // While the update is still calculating, the calculating message is put in front of
            // the progress figures.
            if (status.IsCalculating)
                return string.Format("{0} {1}",
                    updateProgressCalculatingMessage,
                    progressString);

            return progressString;
        }
    }
}
