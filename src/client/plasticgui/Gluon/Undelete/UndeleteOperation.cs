/*
 * Restores a deleted item on a background thread and reports start, end, failure and success
 * through callbacks the caller supplies.
 */
using System;

using Codice.CM.Common;
using Codice.Client.Common;
using Codice.Client.Common.Threading;

namespace PlasticGui.Gluon.Undelete
{
    public static class UndeleteOperation
    {
        /// <summary>
        /// Maps the item's repository path onto the workspace's client path, using the platform's
        /// directory separator.
        /// </summary>
        public static string GetRestorePath(
            WorkspaceInfo wkInfo,
            RemovedRealizationInfo removed)
        {
            return WorkspacePath.GetWorkspacePathFromCmPath(
                wkInfo.ClientPath, removed.CmPath,
                System.IO.Path.DirectorySeparatorChar);
        }

        public static void Undelete(
            RepositorySpec repSpec,
            RemovedRealizationInfo removed,
            string restorePath,
            Action<string> StartOperation,
            Action EndOperation,
            Action<Exception> ShowException,
            Action FinishedOk)
        {
            // StartOperation runs on the calling thread before the background work begins.
            StartOperation(PlasticLocalization.GetString(
                PlasticLocalization.Name.UndeletingItem));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    Plastic.API.UndeleteRevision(
                        repSpec, removed, restorePath);
                },
                /*afterOperationDelegate*/ delegate
                {
                    // EndOperation always runs after the work, and then exactly one of
                    // ShowException or FinishedOk follows.
                    EndOperation();

                    if (waiter.Exception != null)
                    {
                        ShowException(waiter.Exception);
                        return;
                    }

                    FinishedOk();
                });
        }
    }
}
