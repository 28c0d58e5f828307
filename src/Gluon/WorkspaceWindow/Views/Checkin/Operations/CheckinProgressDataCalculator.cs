/*
 * Builds a CheckinProgressData snapshot for the checkin or shelve progress display from a
 * CheckinProgress. It sets the status text, the total upload text and percent, and the current
 * block text and percent. The render object does the formatting. Any percent outside 0–100 is
 * replaced by 1 before the snapshot is returned.
 */
using ProgressData = Codice.Client.BaseCommands.BuildProgressSpeedAndRemainingTime.ProgressData;
using Codice.Client.BaseCommands.CheckIn.Progress;
using Codice.Client.GameUI.Checkin;
using PlasticGui.WorkspaceWindow;

namespace GluonGui.WorkspaceWindow.Views.Checkin.Operations
{
    public static class CheckinProgressDataCalculator
    {
        public static CheckinProgressData CalculateProgress(
            CheckinProgress progress,
            ProgressData progressState,
            CheckinUploadProgressRender render,
            string wkPath,
            bool bIsShelve)
        {
            // The tick count is sampled once, so both render calls that take a time see the same
            // instant.
            int currentTime = System.Environment.TickCount;

            CheckinProgressData progressData = new CheckinProgressData();

            progressData.ProgressText = bIsShelve
                ? progress.GetStatusStringForShelve()
                : progress.GetStatusStringForCheckin();

            progressData.TotalProgressText = render.GetUploadSize(
                progress.UploadedSize, progress.SizeToUpload, progressState);
            progressData.TotalProgressValue = GetProgressBarPercent.ForTransfer(
                progress.UploadedSize, progress.SizeToUpload);

            progressData.bShowCurrentBlock = render.NeedShowCurrentBlockForUploadProgress(
                progress.UploadedSize, progress.SizeToUpload, progress.CurrentCheckinBlock, currentTime);

            string currentBlockInfo = render.GetCurrentFileInfo(
                progress.CurrentCheckinBlock, wkPath);

            // Non-empty file info for the current block replaces the checkin or shelve status
            // string set above. Otherwise that status string stays.
            if (!string.IsNullOrEmpty(currentBlockInfo))
                progressData.ProgressText = currentBlockInfo;

            progressData.CurrentBlockProgressValue = GetProgressBarPercent.ForTransfer(
                progress.CurrentCheckinBlock.UploadedSize,
                progress.CurrentCheckinBlock.BlockSize);

            progressData.CurrentBlockText = render.GetCurrentBlockUploadSize(
                progress.CurrentCheckinBlock, currentTime);

            // For example, a computed total of -5 or 150 fails the range check and becomes 1. The
            // current block value gets the same treatment.
            if (!IsValidValue(progressData.TotalProgressValue))
                progressData.TotalProgressValue = 1;

            if (!IsValidValue(progressData.CurrentBlockProgressValue))
                progressData.CurrentBlockProgressValue = 1;

            return progressData;
        }

        /// <summary>
        /// Both bounds are inclusive, so 0 and 100 are both kept.
        /// </summary>
        static bool IsValidValue(int value)
        {
            return value >= 0 && value <= 100;
        }
    }
}
