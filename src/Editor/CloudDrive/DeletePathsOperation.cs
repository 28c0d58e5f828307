/*
 * Deletes the selected files and folders after the user confirms. The deletion runs on a
 * background thread, and each path that fails is recorded with its error message. While it runs,
 * the progress delegate shows the current item and refreshes the view at most once per interval.
 * At the end the view is refreshed and any errors are shown for the workspace.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;

namespace PlasticGui.CloudDrive
{
    public static class DeletePathsOperation
    {
        public static void DeleteRecursively(
            string[] paths,
            string wkName,
            INotifyUpdatePaths notify,
            IProgressControls progressControls)
        {
            // If the confirmation alert is declined, nothing is deleted and no thread is started.
            if (!DeleteObjectsAlert.ShowItemsAlert(paths))
                return;

            List<ErrorMessage> errors = new List<ErrorMessage>();

            string progressMessage = PlasticLocalization.GetString(
                PlasticLocalization.Name.DeletingObjectsPlural, paths.Length);

            // Start time for throttling the silent view refreshes in the progress delegate.
            int lastRefreshViewTime = Environment.TickCount;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // Each path is handled independently. An exception on one path is recorded,
                    // and the loop moves on to the next.
                    for (int i = 0; i < paths.Length; i++)
                    {
                        string currentPath = paths[i];

                        try
                        {
                            progressMessage = PlasticLocalization.GetString(
                                PlasticLocalization.Name.DeletingProgress, i + 1, paths.Length, currentPath);

                            // Paths that aren't existing files are handed to DeleteDirectory.
                            if (File.Exists(currentPath))
                            {
                                BaseServices.DeleteFile(currentPath);
                                continue;
                            }

                            BaseServices.DeleteDirectory(currentPath);
                        }
                        catch (Exception e)
                        {
                            errors.Add(new ErrorMessage(currentPath, e.Message));
                        }
                    }
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // Refreshes once more at the end even if some paths failed, so the view
                    // matches what was actually deleted.
                    notify.RefreshViewSilently();

                    if (errors.Count > 0)
                        notify.ShowErrors(wkName, errors);
                },
                /*progressOperationDelegate*/ delegate
                {
                    progressControls.ShowProgress(progressMessage);

                    int currentTime = Environment.TickCount;
                    if (currentTime - lastRefreshViewTime < REFRESH_VIEW_INTERVAL)
                        return;

                    notify.RefreshViewSilently();
                    lastRefreshViewTime = currentTime;
                }
            );
        }

        /// <summary>
        /// Minimum time in milliseconds between view refreshes during deletion.
        /// </summary>
        const int REFRESH_VIEW_INTERVAL = 500;
    }
}
