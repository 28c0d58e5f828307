/*
 * Deletes private files, private directories and controlled items on a background waiter, updating
 * a progress message item by item. The two public overloads differ in how they confirm with the
 * user. The private-only overload shows an alert and deletes with no modifiers. The mixed overload
 * asks for an action and always forces controlled deletion, adding local deletion when the user
 * picks deletion from disk. Both feed the private Delete, which removes the private files, then
 * the private directories that still exist, then passes the controlled paths to the API, and on
 * success refreshes the change updaters and the explorer view.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using Codice.LogWrapper;

using PlasticGui;
using Plastic = PlasticGui.Plastic;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.Items;
using static PlasticGui.WorkspaceWindow.Items.DeleteOperation;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.Operations
{
    public static class DeleteOperation
    {
        /// <summary>
        /// For private items only: the controlled list passed on is empty, and DeleteModifiers.None
        /// is used because there is nothing controlled to force.
        /// </summary>
        public static void Delete(WorkspaceInfo wkInfo, ViewHost viewHost, IProgressControls progressControls, List<string> privateDirectories, List<string> privateFiles, IPendingChangesUpdater pendingChangesUpdater, IIncomingChangesUpdater incomingChangesUpdater)
        {
            var total = privateDirectories.Count + privateFiles.Count;

            if (!DeleteObjectsAlert.ShowAlert(total))
                return;

            Delete(
                wkInfo,
                viewHost,
                progressControls,
                new List<string>(),
                privateDirectories,
                privateFiles,
                DeleteModifiers.None,
                pendingChangesUpdater,
                incomingChangesUpdater);
        }

        public static void Delete(WorkspaceInfo wkInfo, ViewHost viewHost, IProgressControls progressControls, List<string> controlled, List<string> privateDirectories, List<string> privateFiles, IPendingChangesUpdater pendingChangesUpdater, IIncomingChangesUpdater incomingChangesUpdater)
        {
            var total = controlled.Count + privateDirectories.Count + privateFiles.Count;

            // The second argument tells the prompt whether any controlled item is in the
            // selection. Cancel stops everything before any progress is shown.
            var deleteAction = DemandActionFromUser(
                total, controlled.Count > 0);

            if (deleteAction == DeleteAction.Cancel)
                return;

            DeleteModifiers deleteModifiers = DeleteModifiers.ForceControlled;

            if (deleteAction == DeleteAction.DeleteFromDisk)
                deleteModifiers |= DeleteModifiers.ForceLocalDeletion;

            Delete(
                wkInfo,
                viewHost,
                progressControls,
                controlled,
                privateDirectories,
                privateFiles,
                deleteModifiers,
                pendingChangesUpdater,
                incomingChangesUpdater);
        }

        /// <summary>
        /// The steps run in a fixed order: private files, then private directories, then controlled
        /// items. An exception stops the remaining steps and is displayed, and items deleted before
        /// it stay deleted.
        /// </summary>
        static void Delete(
            WorkspaceInfo wkInfo,
            ViewHost viewHost,
            IProgressControls progressControls,
            List<string> controlled,
            List<string> privateDirectories,
            List<string> privateFiles,
            DeleteModifiers deleteModifiers,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater)
        {
            var totalCount = controlled.Count + privateDirectories.Count + privateFiles.Count;

            // A total of exactly 1 picks the singular message; any other total, including 0, picks
            // the plural message with the count.
            progressControls.ShowProgress(totalCount == 1
                ? PlasticLocalization.GetString(PlasticLocalization.Name.DeletingObjectsSingular)
                : PlasticLocalization.GetString(PlasticLocalization.Name.DeletingObjectsPlural, totalCount));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            // The same progress object is updated by the background loop, read by the progress
            // delegate and handed to DeleteControlled, so the displayed counter covers all three
            // steps.
            DeleteProgress progress = new DeleteProgress();
            waiter.Execute(
            /*threadOperationDelegate*/ delegate
            {
                foreach (var privateFile in privateFiles)
                {
                    progress.CurrentItem = privateFile;

                    BaseServices.DeleteFile(
                        privateFile);

                    progress.DeletedItems++;
                }

                foreach (var privateDirectory in privateDirectories)
                {
                    // A listed directory may already be gone, for example when it sat inside
                    // another listed directory removed recursively before it. Skipped directories
                    // do not raise DeletedItems, so the counter can finish below the total.
                    if (Directory.Exists(privateDirectory))
                    {
                        progress.CurrentItem = privateDirectory;

                        Directory.Delete(privateDirectory, true);

                        progress.DeletedItems++;
                    }
                }

                Plastic.API.DeleteControlled(
                    wkInfo, controlled, deleteModifiers, progress);
            },
            /*afterOperationDelegate*/ delegate
            {
                progressControls.HideProgress();
                if (waiter.Exception != null)
                {
                    ExceptionsHandler.DisplayException(waiter.Exception);
                    return;
                }

                if (pendingChangesUpdater != null)
                    pendingChangesUpdater.Update(DateTime.Now);
                if (incomingChangesUpdater != null)
                    incomingChangesUpdater.Update(DateTime.Now);

                viewHost.RefreshView(ViewType.WorkspaceExplorerView);
            },
            /*progressDelegate*/ delegate
            {
                // Rebuilds the text from the shared progress object each time the waiter reports
                // progress.
                progressControls.ShowProgress(GetProgressText(progress, totalCount));
            });
        }

        static string GetProgressText(
            DeleteProgress progress, int totalCount)
        {
            // The localized format receives the deleted count, the total and the current item as
            // arguments 0, 1 and 2.
            return string.Format(
                    PlasticLocalization.GetString(PlasticLocalization.Name.DeletingProgress),
                    progress.DeletedItems, totalCount, progress.CurrentItem);
        }
    }
}
