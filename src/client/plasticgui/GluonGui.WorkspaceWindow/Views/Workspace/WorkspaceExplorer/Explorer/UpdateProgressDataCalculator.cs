/*
 * Turns the counters of an UpdateProgress into the status text, percentage and detail line that a
 * progress panel shows. The workspace variant renders counts, sizes and calculating state through
 * the shared progress renderer, together with the speed and time estimate, and shows the current
 * file as a path relative to the workspace root. The revision-download variant formats a localized
 * size and file count and shows only the current file name.
 */
using System;
using System.IO;

using Codice.Client.BaseCommands;
using static Codice.Client.BaseCommands.BuildProgressSpeedAndRemainingTime;
using Codice.Client.Commands;
using Codice.Client.Common;

using PlasticGui;
using PlasticGui.WorkspaceWindow;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer
{
    public static class UpdateProgressDataCalculator
    {

        public static UpdateProgressData CalculateProgressForWorkspaceUpdate(
            string wkPath, UpdateProgress progress, BuildProgressSpeedAndRemainingTime.ProgressData progressState)
        {
            UpdateProgressData result = new UpdateProgressData();

            UpdateOperationStatus operationStatus = new UpdateOperationStatus()
            {
                UpdatedFiles = progress.DownloadedFiles,
                TotalFiles = progress.FilesToDownload,
                UpdatedSize = progress.DownloadedSize,
                TotalSize = progress.SizeToDownload,
                IsCalculating = progress.IsCalculating,
                IsFinished = progress.IsCanceled
            };

            result.Status = PlasticGui.WorkspaceWindow.Update
                .UpdateProgressRender.GetProgressString(operationStatus, progressState);

            // The percentage is based on bytes transferred, not on the number of files.
            result.ProgressValue = GetProgressBarPercent.ForTransfer(
                progress.DownloadedSize, progress.SizeToDownload);

            if (string.IsNullOrEmpty(progress.CurrentFile))
            {
                result.Details = String.Empty;
                return result;
            }

            // A current file that is not an absolute path leaves Details unset rather than
            // converting it against wkPath.
            if (!Path.IsPathRooted(progress.CurrentFile))
                return result;

            result.Details = WorkspacePath.CmPathFromWorkspacePath(progress.CurrentFile, wkPath);
            return result;
        }

        public static UpdateProgressData CalculateProgressForRevisionDownload(
            UpdateProgress progress)
        {
            UpdateProgressData result = new UpdateProgressData();

            result.Status = GetRevisionDownloadProgress(progress);

            result.ProgressValue = GetProgressBarPercent.ForTransfer(
                progress.DownloadedSize, progress.SizeToDownload);

            if (string.IsNullOrEmpty(progress.CurrentFile))
            {
                result.Details = String.Empty;
                return result;
            }

            // Only the file name is shown, without its directory.
            result.Details = System.IO.Path.GetFileName(progress.CurrentFile);
            return result;
        }

        static string GetRevisionDownloadProgress(UpdateProgress progress)
        {
            return PlasticLocalization.GetString(PlasticLocalization.Name.DownloadFilesProgress,
              SizeConverter.ConvertToSizeString(progress.DownloadedSize),
              SizeConverter.ConvertToSizeString(progress.SizeToDownload),
              progress.DownloadedFiles,
              progress.FilesToDownload);
        }
    }
}
