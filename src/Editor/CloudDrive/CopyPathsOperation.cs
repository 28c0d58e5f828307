/*
 * Copies files and folders chosen by the user into a destination folder in three steps. First a
 * background pass walks the sources and sorts them into new files, files whose destination already
 * exists, and empty folders. Back on the calling thread, the user is asked what to do with each
 * clashing file. A second background pass then creates the empty folders and copies the files,
 * collecting per-item errors instead of stopping. While it runs, progress text is updated and, if
 * asked, the view is refreshed at most once per interval. Any Cancel answer stops the whole
 * operation before anything is written.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using Codice.Utils;

namespace PlasticGui.CloudDrive
{
    public static class CopyPathsOperation
    {
        /// <summary>
        /// The user's answer for one destination file that already exists. Replace and KeepBoth
        /// become FileToCopy behaviors, Skip drops the file, and Cancel aborts the whole copy.
        /// </summary>
        public enum CopyAction
        {
            Replace,
            KeepBoth,
            Skip,
            Cancel
        }

        /// <summary>
        /// Implemented by the UI to ask about one clashing file. It returns the chosen action and
        /// sets applyToAll when the same answer should be reused for every remaining clash.
        /// </summary>
        public interface IAskUserForExistingFile
        {
            CopyAction Ask(string filePath, bool showApplyToAllCheckbox, out bool applyToAll);
        }

        /// <summary>
        /// Runs the scan on a worker thread and handles the answers in the after-operation
        /// delegate. The three lists are filled by the scan and then read by the later steps, so
        /// they are shared across both threads. beforeStartingOperationDelegate and
        /// endOperationDelegate only run if the copy phase is reached. Neither runs when the scan
        /// fails or the user cancels.
        /// </summary>
        public static void CopyRecursivelyTo(
            string[] srcPaths,
            string dstPath,
            string wkName,
            IAskUserForExistingFile askUserForExistingFile,
            INotifyUpdatePaths notify,
            IProgressControls progressControls,
            Action beforeStartingOperationDelegate,
            Action endOperationDelegate,
            bool shouldNotifyRefresh)
        {
            List<string> emptyDirsToCreate = new List<string>();
            List<FileToCopy> existingFilesToCopy = new List<FileToCopy>();
            List<FileToCopy> filesToCopy = new List<FileToCopy>();

            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.CopyingFilesIndeterminateProgress));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    BuildItemsToCopy(
                        srcPaths,
                        dstPath,
                        emptyDirsToCreate,
                        existingFilesToCopy,
                        filesToCopy);
                },
                /*afterOperationDelegate*/ delegate
                {
                    // A scan failure ends the operation here with nothing copied and no dialog
                    // shown to the user. For example, this happens when a source path that is
                    // neither a file nor a folder makes Directory.GetFileSystemEntries throw.
                    if (waiter.Exception != null)
                    {
                        progressControls.HideProgress();
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // Local token that AskUserForExistingFiles sets when the user picks Cancel. It
                    // is checked immediately after that call.
                    CancelToken cancelToken = new CancelToken();

                    AskUserForExistingFiles(
                        existingFilesToCopy,
                        filesToCopy,
                        askUserForExistingFile,
                        cancelToken);

                    if (cancelToken.IsCancelled())
                    {
                        progressControls.HideProgress();
                        return;
                    }

                    CopyItems(
                        emptyDirsToCreate,
                        filesToCopy,
                        wkName,
                        notify,
                        progressControls,
                        beforeStartingOperationDelegate,
                        endOperationDelegate,
                        shouldNotifyRefresh);
                }
            );
        }

        /// <summary>
        /// Recursively maps each source path to parentDstPath plus its file name. Files go to
        /// filesToCopy, or to existingFilesToCopy if the destination is already there. A folder is
        /// recursed into with its own destination as the new parent. Example: with destination "D"
        /// and a source folder "photos" holding "x.jpg" and an empty "old", "D/photos/x.jpg"
        /// becomes a file to copy and "D/photos/old" becomes an empty folder to create.
        /// </summary>
        static void BuildItemsToCopy(
            string[] srcPaths,
            string parentDstPath,
            List<string> emptyDirsToCreate,
            List<FileToCopy> existingFilesToCopy,
            List<FileToCopy> filesToCopy)
        {
            foreach (string path in srcPaths)
            {
                string dstPath = parentDstPath +
                    PathHelper.GetDirectorySeparatorChar(parentDstPath) +
                    Path.GetFileName(path);

                // Anything that isn't an existing file is treated as a directory.
                if (File.Exists(path))
                {
                    FileToCopy itemToCopy = new FileToCopy(path, dstPath, FileToCopy.Behavior.Copy);

                    if (!File.Exists(dstPath))
                    {
                        filesToCopy.Add(itemToCopy);
                    }
                    else
                    {
                        existingFilesToCopy.Add(itemToCopy);
                    }

                    continue;
                }

                string[] childItems = Directory.GetFileSystemEntries(path);

                // Empty folders are recorded separately because a folder that has files is created
                // implicitly when CopyFile creates each file's parent.
                if (childItems.Length == 0)
                {
                    emptyDirsToCreate.Add(dstPath);
                    continue;
                }

                BuildItemsToCopy(
                    childItems, dstPath, emptyDirsToCreate, existingFilesToCopy, filesToCopy);
            }
        }

        /// <summary>
        /// One pending copy. SrcPath is fixed. CopyBehavior is changed by AskUserForExistingFiles.
        /// DstPath is rewritten by CopyFile for KeepBoth, so error messages show the name actually
        /// used.
        /// </summary>
        class FileToCopy
        {
            internal enum Behavior
            {
                Copy,
                Overwrite,
                KeepBoth
            }

            internal FileToCopy(string srcPath, string dstPath, Behavior behavior)
            {
                SrcPath = srcPath;
                DstPath = dstPath;
                CopyBehavior = behavior;
            }

            internal readonly string SrcPath;
            internal string DstPath;
            internal Behavior CopyBehavior;
        }

        /// <summary>
        /// Asks about each clashing file in order and moves the accepted ones into filesToCopy with
        /// the matching behavior. Once applyToAll is set, the last answer is reused for every
        /// remaining file without asking again, including Skip. The initial Replace value is never
        /// used without a question, because bApplyToAll starts false.
        /// </summary>
        static void AskUserForExistingFiles(
            List<FileToCopy> existingFilesToCopy,
            List<FileToCopy> filesToCopy,
            IAskUserForExistingFile askUserForExistingFile,
            CancelToken cancelToken)
        {
            bool bApplyToAll = false;
            CopyAction copyAction = CopyAction.Replace;
            int itemIndex = 0;

            while (itemIndex < existingFilesToCopy.Count)
            {
                FileToCopy itemToCopy = existingFilesToCopy[itemIndex];

                if (!bApplyToAll)
                {
                    // The apply-to-all checkbox is hidden for the last clash, since no files would
                    // remain to apply it to. Example: with 3 clashes it shows for indexes 0 and 1
                    // but not for 2.
                    bool bShouldShowApplyToAllCheckbox = itemIndex != existingFilesToCopy.Count - 1;
                    copyAction = askUserForExistingFile.Ask(
                        itemToCopy.DstPath,
                        bShouldShowApplyToAllCheckbox,
                        out bApplyToAll);
                }

                if (copyAction == CopyAction.Cancel)
                {
                    // Returning immediately leaves filesToCopy partly filled, but the caller stops
                    // on the cancelled token, so nothing is copied.
                    cancelToken.Cancel();
                    return;
                }

                if (copyAction == CopyAction.Skip)
                {
                    itemIndex++;
                    continue;
                }

                if (copyAction == CopyAction.Replace)
                    itemToCopy.CopyBehavior = FileToCopy.Behavior.Overwrite;

                if (copyAction == CopyAction.KeepBoth)
                    itemToCopy.CopyBehavior = FileToCopy.Behavior.KeepBoth;

                filesToCopy.Add(itemToCopy);

                itemIndex++;
            }
        }

        /// <summary>
        /// Copies everything on a worker thread. Empty folders are created first and then files in
        /// list order. A failure on one item is recorded in errors and the loop continues, so only
        /// an exception outside these try blocks reaches waiter.Exception. progressMessage and
        /// lastRefreshViewTime are written by the worker and read by the progress delegate.
        /// </summary>
        static void CopyItems(
            List<string> emptyDirsToCreate,
            List<FileToCopy> filesToCopy,
            string wkName,
            INotifyUpdatePaths notify,
            IProgressControls progressControls,
            Action beforeStartingOperationDelegate,
            Action endOperationDelegate,
            bool shouldNotifyRefresh)
        {
            List<ErrorMessage> errors = new List<ErrorMessage>();

            string progressMessage = PlasticLocalization.GetString(
                PlasticLocalization.Name.CopyingFilesIndeterminateProgress);

            int lastRefreshViewTime = Environment.TickCount;

            if (beforeStartingOperationDelegate != null)
                beforeStartingOperationDelegate();

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    foreach (string dirPath in emptyDirsToCreate)
                    {
                        try
                        {
                            Directory.CreateDirectory(dirPath);
                        }
                        catch (Exception e)
                        {
                            errors.Add(new ErrorMessage(dirPath, e.Message));
                        }
                    }

                    for (int i = 0; i < filesToCopy.Count; i++)
                    {
                        progressMessage = PlasticLocalization.GetString(
                            PlasticLocalization.Name.CopyingFilesProgress, i + 1, filesToCopy.Count, filesToCopy[i].DstPath);

                        try
                        {
                            CopyFile(filesToCopy[i]);
                        }
                        catch (Exception e)
                        {
                            errors.Add(new ErrorMessage(filesToCopy[i].DstPath, e.Message));
                        }
                    }
                },
                /*afterOperationDelegate*/ delegate
                {
                    // endOperationDelegate runs before the exception check, so it always pairs
                    // with the earlier beforeStartingOperationDelegate call.
                    progressControls.HideProgress();

                    if (endOperationDelegate != null)
                        endOperationDelegate();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // A final refresh so the view reflects the last copies, which the throttled
                    // progress refreshes may have missed.
                    if (shouldNotifyRefresh )
                        notify.RefreshViewSilently();

                    if (errors.Count > 0)
                        notify.ShowErrors(wkName, errors);
                },
                /*progressOperationDelegate*/ delegate
                {
                    progressControls.ShowProgress(progressMessage);

                    if (!shouldNotifyRefresh)
                        return;
                    
                    // Environment.TickCount is in milliseconds, and the int subtraction stays
                    // correct across its wraparound in the default unchecked context.
                    int currentTime = Environment.TickCount;
                    if (currentTime - lastRefreshViewTime < REFRESH_VIEW_INTERVAL)
                        return;
                    
                    notify.RefreshViewSilently();
                    lastRefreshViewTime = currentTime;
                }
            );
        }

        /// <summary>
        /// Creates the destination's parent folder first, because files found inside source
        /// subfolders land in folders that may not exist yet.
        /// </summary>
        static void CopyFile(FileToCopy fileToCopy)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(fileToCopy.DstPath));

            switch (fileToCopy.CopyBehavior)
            {
                case FileToCopy.Behavior.Copy:
                    // A plain Copy refuses to overwrite. If the destination appeared after the
                    // scan, File.Copy throws and the file is reported as an error.
                    File.Copy(fileToCopy.SrcPath, fileToCopy.DstPath, false);
                    break;

                case FileToCopy.Behavior.Overwrite:
                    File.Copy(fileToCopy.SrcPath, fileToCopy.DstPath, true);
                    break;

                case FileToCopy.Behavior.KeepBoth:
                    // KeepBoth picks a free name just before copying and stores it back in
                    // DstPath.
                    fileToCopy.DstPath = GetNonExistingFilename(fileToCopy.DstPath);
                    File.Copy(fileToCopy.SrcPath, fileToCopy.DstPath, false);
                    break;
            }
        }

        /// <summary>
        /// Appends "_N" before the extension, starting at 2, until no file has that name. Example:
        /// "a/report.txt" gives "a/report_2.txt", or "a/report_3.txt" if that also exists.
        /// </summary>
        static string GetNonExistingFilename(string path)
        {
            string dir = Path.GetDirectoryName(path);
            string name = Path.GetFileNameWithoutExtension(path);
            string extension = Path.GetExtension(path);

            string nonExistingPath;
            int i = 2;

            do
            {
                nonExistingPath = Path.Combine(dir, name + "_" + i + extension);
                i++;
            } while (File.Exists(nonExistingPath));

            return nonExistingPath;
        }

        /// <summary>
        /// Minimum time in milliseconds between view refreshes during the copy.
        /// </summary>
        const int REFRESH_VIEW_INTERVAL = 500;
    }
}
