/*
 * Downloads an installer from a release URL into an upgrade folder under the temp directory, and
 * checks whether a copy downloaded earlier can still be used. Callers reach it through the
 * IDownloadTask interface that Get returns; Get lazily builds one shared instance unless a test
 * substitute was installed. Download and GetDownloadedInstallerPath both open a web response first
 * and name the local file after the last segment of the response URI. A file counts as valid only
 * when its size equals the response's content length. A file with the wrong size is deleted on the
 * spot, and after a fresh download every other file in the folder is removed.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;

using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.LogWrapper;
using Codice.Utils;

namespace PlasticGui.NewVersion
{
    public class DownloadTask : DownloadTask.IDownloadTask
    {
        /// <summary>
        /// The outer null test skips the lock once the instance exists; the inner test stops two
        /// threads that both saw null from each building an instance.
        /// </summary>
        public static IDownloadTask Get()
        {
            if (mInstance == null)
            {
                lock (mInitializationLock)
                {
                    if (mInstance == null)
                        mInstance = new DownloadTask();
                }
            }

            return mInstance;
        }

        /// <summary>
        /// Replaces the shared instance so later Get calls return the substitute; CleanForTesting
        /// resets it so the next Get builds a real DownloadTask again.
        /// </summary>
        public static void InitializeForTesting(IDownloadTask downloadTask)
        {
            mInstance = downloadTask;
        }

        /// <summary>
        /// Makes GetPlasticUpgradeDirectory use a folder below this path instead of the system temp
        /// directory.
        /// </summary>
        public static void InitializeTempPathForTesting(string tempPath)
        {
            mUnitTestTempPath = tempPath;
        }

        public static void CleanForTesting()
        {
            mInstance = null;
            mUnitTestTempPath = null;
        }

        bool IDownloadTask.IsNewVersionDownloaded(string installerUrl)
        {
            return IsNewVersionDownloaded(installerUrl);
        }

        bool IDownloadTask.GetDownloadedInstallerPath(
            string installerUrl,
            out string downloadFilePath,
            out long expectedFileLength)
        {
            return GetDownloadedInstallerPath(
                installerUrl, out downloadFilePath, out expectedFileLength);
        }

        /// <summary>
        /// Returns null without touching the network while this instance already has a download
        /// under way, and leaves the expected length at -1. The flag is reset in finally, so an
        /// exception from the download does not leave it stuck at true.
        /// </summary>
        string IDownloadTask.Download(
            string releaseUri,
            Progress progress,
            CancellationToken downloadCancellationToken,
            out long downloadInstallerExpectedLength)
        {
            downloadInstallerExpectedLength = -1;

            if (mbDownloadInProgress)
                return null;

            mbDownloadInProgress = true;

            string installerDownloadedPath;

            try
            {
                installerDownloadedPath = Download(
                    releaseUri,
                    progress,
                    downloadCancellationToken,
                    out downloadInstallerExpectedLength);
            }
            finally
            {
                mbDownloadInProgress = false;
            }

            return installerDownloadedPath;
        }

        bool IDownloadTask.DownloadInProgress()
        {
            return mbDownloadInProgress;
        }

        /// <summary>
        /// Removes the whole upgrade folder with its contents. Any failure is logged and swallowed,
        /// so callers never see an exception from this method.
        /// </summary>
        void IDownloadTask.CleanUpgradeFolder()
        {
            try
            {
                string upgradeFolder = GetPlasticUpgradeDirectory();

                if (!Directory.Exists(upgradeFolder))
                    return;

                Directory.Delete(upgradeFolder, true);
            }
            catch (Exception ex)
            {
                ExceptionsHandler.LogException("CleanUpgradeFolder", ex);
            }
        }

        /// <summary>
        /// Only the boolean is used, but the call still issues a web request and may delete a
        /// wrong-sized local file during validation.
        /// </summary>
        static bool IsNewVersionDownloaded(string installerUrl)
        {
            string unused1;
            long unused2;

            return GetDownloadedInstallerPath(installerUrl, out unused1, out unused2);
        }

        /// <summary>
        /// A file that already has the right size is returned without transferring anything. The
        /// cancellation check comes after that test, so a valid cached file is returned even when
        /// cancellation was requested; otherwise null is returned before any folder or file is
        /// created.
        /// </summary>
        static string Download(
            string releaseUri,
            Progress progress,
            CancellationToken downloadCancellationToken,
            out long downloadInstallerExpectedLength)
        {
            using (WebResponse response = Plastic.WebRestAPI.GetWebResponse(releaseUri))
            {
                downloadInstallerExpectedLength = response.ContentLength;

                string releaseFileName = GetReleaseFileName(response.ResponseUri.AbsolutePath);
                string downloadDirectory = GetPlasticUpgradeDirectory();
                string destinationFile = Path.Combine(downloadDirectory, releaseFileName);

                // If the existing file has the wrong size, ValidateDownloadFileContent deletes it
                // before the download writes the file again.
                if (File.Exists(destinationFile) &&
                    ValidateDownloadFileContent(destinationFile, downloadInstallerExpectedLength))
                    return destinationFile;

                if (downloadCancellationToken.IsCancellationRequested)
                    return null;

                if (!Directory.Exists(downloadDirectory))
                    Directory.CreateDirectory(downloadDirectory);

                DownloadRelease(response, destinationFile, progress, downloadCancellationToken);
                // Pruning runs after the copy, so the freshly written installer is the only file
                // kept in the folder.
                DeleteOldInstallers(downloadDirectory, destinationFile);

                return destinationFile;
            }
        }

        /// <summary>
        /// Asks the server for the release so the local name follows any redirect: a response URI
        /// path of /downloads/setup.exe maps to &lt;temp&gt;/plasticupgrade/setup.exe. Returns
        /// true, with the server's content length, only when that file exists with exactly that
        /// size. The path is set even when false is returned.
        /// </summary>
        static bool GetDownloadedInstallerPath(
            string downloadLink,
            out string downloadedFilePath,
            out long expectedFileLength)
        {
            downloadedFilePath = null;
            expectedFileLength = -1;

            using (WebResponse response = Plastic.WebRestAPI.GetWebResponse(downloadLink))
            {
                string releaseFileName = GetReleaseFileName(response.ResponseUri.AbsolutePath);
                string downloadDirectory = GetPlasticUpgradeDirectory();
                downloadedFilePath = Path.Combine(downloadDirectory, releaseFileName);

                if (!ValidateDownloadFileExists(downloadedFilePath))
                    return false;

                if (!ValidateDownloadFileContent(downloadedFilePath, response.ContentLength))
                    return false;

                expectedFileLength = response.ContentLength;
                return true;
            }
        }

        /// <summary>
        /// Compares only the byte count, not the content. On a mismatch the file is deleted, so a
        /// later check finds no file instead of a partial one.
        /// </summary>
        static bool ValidateDownloadFileContent(string downloadFilePath, long responseContentLength)
        {
            if (new FileInfo(downloadFilePath).Length == responseContentLength)
                return true;

            mLog.Error("An error occurred when validating the installer, invalid contents.");

            File.Delete(downloadFilePath);
            return false;
        }

        static bool ValidateDownloadFileExists(string downloadFilePath)
        {
            if (File.Exists(downloadFilePath))
                return true;

            mLog.Error("An error occurred when validating the installer, downloaded file doesn't exists.");
            return false;
        }

        /// <summary>
        /// The test path, when set, takes precedence, so tests do not write into the real temp
        /// folder.
        /// </summary>
        static string GetPlasticUpgradeDirectory()
        {
            if (mUnitTestTempPath != null)
                return Path.Combine(
                    mUnitTestTempPath, PLASTIC_UPGRADE_DIR);

            return Path.Combine(
                Path.GetTempPath(), PLASTIC_UPGRADE_DIR);
        }

        /// <summary>
        /// Path.GetFileName keeps the part after the last slash, so /a/b/setup.exe gives setup.exe.
        /// </summary>
        static string GetReleaseFileName(string releaseUri)
        {
            return Path.GetFileName(releaseUri);
        }

        /// <summary>
        /// Restarts progress with the total byte count before copying. A cancelled copy deletes the
        /// partly written file; on any exception the file is deleted if present and the exception
        /// is rethrown to the caller.
        /// </summary>
        static void DownloadRelease(
            WebResponse response,
            string destinationFile,
            Progress progress,
            CancellationToken downloadCancellationToken)
        {
            if (progress != null)
                progress.RestartProgress(response.ContentLength);

            try
            {
                using (Stream destinationFileStream = response.GetResponseStream())
                using (FileStream file = GetFileStream(destinationFile))
                    if (!CopyStreamTo(
                            destinationFileStream, file, progress, downloadCancellationToken))
                        File.Delete(destinationFile);
            }
            catch
            {
                if (File.Exists(destinationFile))
                    File.Delete(destinationFile);
                throw;
            }
        }

        /// <summary>
        /// Reads chunks until the source returns zero bytes. Cancellation is checked after each
        /// read but before the write, so the chunk just read is dropped; the method returns false
        /// on cancellation and true when the stream ends. Progress advances by the number of bytes
        /// written in each pass.
        /// </summary>
        static bool CopyStreamTo(
            Stream source,
            Stream destination,
            Progress progress,
            CancellationToken downloadCancellationToken)
        {
            byte[] buffer = new byte[1024 * 1024 * 1024];

            int bytesRead;

            while ((bytesRead = source.Read(buffer, 0, buffer.Length)) > 0)
            {
                if (downloadCancellationToken.IsCancellationRequested)
                    return false;

                destination.Write(buffer, 0, bytesRead);

                if (progress != null)
                    progress.IncrementCurrent(bytesRead);
            }

            return true;
        }

        /// <summary>
        /// FileShare.Delete lets the file be deleted while this stream is still open, which
        /// DownloadRelease needs because it calls File.Delete inside the using block on
        /// cancellation.
        /// </summary>
        static FileStream GetFileStream(string path)
        {
            return File.Open(
                path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Delete);
        }

        /// <summary>
        /// Deletes every file in the folder except the new installer; subfolders are left alone.
        /// The exact string match works because both paths are built from the same directory
        /// string.
        /// </summary>
        static void DeleteOldInstallers(string installerDir, string newInstallerPath)
        {
            foreach (string installerFilePath in Directory.EnumerateFiles(installerDir))
            {
                if (installerFilePath.Equals(newInstallerPath))
                    continue;

                File.Delete(installerFilePath);
            }
        }

        /// <summary>
        /// True only while Download runs on this instance; DownloadInProgress reports it.
        /// </summary>
        bool mbDownloadInProgress;
        static string mUnitTestTempPath;

        /// <summary>
        /// Holds either the lazily built DownloadTask or a test substitute.
        /// </summary>
        static IDownloadTask mInstance;

        static readonly object mInitializationLock = new object();

        static readonly ILog mLog = LogManager.GetLogger("DownloadTask");

        internal const string PLASTIC_UPGRADE_DIR = "plasticupgrade";

        /// <summary>
        /// Internal, so outside code obtains instances through Get.
        /// </summary>
        internal DownloadTask()
        {
        }

        /// <summary>
        /// DownloadTask implements these members explicitly, so they can be reached only through
        /// this interface, which test doubles also implement.
        /// </summary>
        public interface IDownloadTask
        {
            string Download(
                string releaseUri,
                Progress progress,
                CancellationToken downloadCancellationToken,
                out long downloadInstallerExpectedLength);

            bool DownloadInProgress();

            bool IsNewVersionDownloaded(string downloadLink);

            bool GetDownloadedInstallerPath(
                string releaseUri,
                out string downloadedFilePath,
                out long expectedFileLength);

            void CleanUpgradeFolder();
        }
    }
}
