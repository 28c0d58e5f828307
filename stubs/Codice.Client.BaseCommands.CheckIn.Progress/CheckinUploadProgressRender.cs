// Stand-in for CheckinUploadProgressRender of the client core (Codice.Client.BaseCommands.CheckIn.Progress): the
// texts of a check-in's upload progress.
using System;

using Codice.Client.GameUI.Checkin;

namespace Codice.Client.BaseCommands.CheckIn.Progress
{
    public class CheckinUploadProgressRender
    {
        public CheckinUploadProgressRender(
            string multiThreadUploading, string numOfBlocks, string uploadingFiles,
            string uploadingFileData, string of, string remaining)
        {
            mUploadingFiles = uploadingFiles;
            mOf = of;
            mRemaining = remaining;
        }

        public string GetUploadSize(
            long uploadedSize, long sizeToUpload, BuildProgressSpeedAndRemainingTime.ProgressData progressState)
        {
            return string.Format("{0} {1} {2} {3}", uploadedSize, mOf, sizeToUpload,
                BuildProgressSpeedAndRemainingTime.ForTransfer(
                    progressState, DateTime.Now, sizeToUpload, uploadedSize, 1, mRemaining)).TrimEnd();
        }

        public bool NeedShowCurrentBlockForUploadProgress(
            long uploadedSize, long sizeToUpload, CheckinBlock block, int currentTime)
        {
            return uploadedSize < sizeToUpload && block.BlockSize > 0;
        }

        public string GetCurrentFileInfo(CheckinBlock block, string wkPath)
        {
            if (block.Path == null)
                return null;

            return mUploadingFiles + " " + System.IO.Path.GetRelativePath(wkPath, block.Path);
        }

        public string GetCurrentBlockUploadSize(CheckinBlock block, int currentTime)
        {
            return string.Format("{0} {1} {2}", block.UploadedSize, mOf, block.BlockSize);
        }

        readonly string mUploadingFiles;
        readonly string mOf;
        readonly string mRemaining;
    }
}
