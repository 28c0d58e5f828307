/*
 * Turns an UpdateProgress snapshot into ProgressData for display. It builds a localized status
 * line from downloaded and total sizes, file counts and applied operations. It computes a progress
 * value from bytes only, and writes a details line naming the current file or block. A null
 * snapshot yields empty texts.
 */
using System;
using System.IO;

using PlasticGui.WorkspaceWindow.PendingChanges;

using Codice.Client.BaseCommands;
using Codice.Client.Common;

namespace PlasticGui.WorkspaceWindow.Merge
{
    public static class CalculateMergeProgressData
    {
        public static ProgressData FromProgress(UpdateProgress progress)
        {
            ProgressData result = new ProgressData();

            // With no progress, both texts are empty and ProgressValue keeps its default.
            if (progress == null)
            {
                result.Status = String.Empty;
                result.Details = String.Empty;
                return result;
            }

            result.Status = PlasticLocalization.GetString(
                PlasticLocalization.Name.MergeProgressStatus,
                SizeConverter.ConvertToSizeString(progress.DownloadedSize),
                SizeConverter.ConvertToSizeString(progress.SizeToDownload),
                progress.DownloadedFiles,
                progress.FilesToDownload,
                progress.AppliedOperations,
                progress.OperationsToApply);

            // The bar follows bytes downloaded against bytes to download; file and operation
            // counts do not affect it.
            result.ProgressValue = GetProgressBarPercent.ForTransfer(
                progress.DownloadedSize,
                progress.SizeToDownload);

            // With no current file, the status and value are still filled and only the details are
            // empty.
            if (string.IsNullOrEmpty(progress.CurrentFile))
            {
                result.Details = String.Empty;
                return result;
            }

            // A rooted path is shortened to its file name with the file message, so
            // "/ws/src/a.txt" shows as "a.txt". Anything not rooted is shown whole with the block
            // message.
            if (Path.IsPathRooted(progress.CurrentFile))
            {
                result.Details = PlasticLocalization.GetString(
                    PlasticLocalization.Name.MergeProgressDownloadingFile,
                    Path.GetFileName(progress.CurrentFile),
                    SizeConverter.ConvertToSizeString(progress.CurrentSize));
                return result;
            }

            result.Details = PlasticLocalization.GetString(
                PlasticLocalization.Name.MergeProgressDownloadingBlock,
                progress.CurrentFile,
                SizeConverter.ConvertToSizeString(progress.CurrentSize));
            return result;
        }
    }
}
