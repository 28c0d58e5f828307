/*
 * Deletes a mix of private files, private directories and controlled items from a workspace, after
 * asking the user how to proceed. The public overloads decide the delete modifiers: the
 * private-only one confirms with an alert and uses None, while the general one asks a question and
 * maps the clicked button to a DeleteAction and then to modifiers. Both end in the private Delete.
 * That method deletes private files, then private directories, then controlled items on the
 * waiter's thread operation. A DeleteProgress object is shared with the progress delegate, and
 * views are refreshed only when no exception occurred.
 */
using System.Collections.Generic;
using System.IO;

using Codice.Client.BaseCommands;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Items
{
    public static class DeleteOperation
    {
        public static void Delete(
            IWorkspaceWindow window,
            IProgressControls progressControls,
            WorkspaceInfo wkInfo,
            List<string> privateDirectories,
            List<string> privateFiles,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            IShelvedChangesUpdater shelvedChangesUpdater,
            System.Action endOperationDelegate)
        {
            // The alert is given the combined count of directories and files, so the wording can
            // reflect how many items go.
            int totalCount = privateDirectories.Count + privateFiles.Count;

            if (!DeleteObjectsAlert.ShowAlert(totalCount))
                return;

            // With no controlled items and no itemsView, the final refresh falls back to
            // refreshing the whole items view, and pathsToFocusAfterDelete is null.
            Delete(
                window, null, progressControls, wkInfo,
                new List<string>(), privateDirectories, privateFiles,
                null, Codice.Client.Commands.DeleteModifiers.None,
                pendingChangesUpdater, incomingChangesUpdater,
                shelvedChangesUpdater, endOperationDelegate);
        }

        public static void Delete(
            IWorkspaceWindow window,
            IItemsRefreshableView itemsView,
            IProgressControls progressControls,
            WorkspaceInfo wkInfo,
            List<string> controlled,
            List<string> privateDirectories,
            List<string> privateFiles,
            List<string> pathsToFocusAfterDelete,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            ShelvedChangesUpdater shelvedChangesUpdater,
            System.Action endOperationDelegate)
        {
            // The count includes every kind of item, but the three-button question only appears
            // when at least one controlled item is selected.
            int items = controlled.Count + privateDirectories.Count + privateFiles.Count;

            DeleteAction deleteAction = DemandActionFromUser(
                items, controlled.Count > 0);

            if (deleteAction == DeleteAction.Cancel)
                return;

            // KeepCheckouts is always set; choosing delete-from-disk adds RemoveItemsFromDisk, so
            // "do not delete from disk" leaves KeepCheckouts alone.
            Codice.Client.Commands.DeleteModifiers deleteModifiers =
                Codice.Client.Commands.DeleteModifiers.KeepCheckouts;

            if (deleteAction == DeleteAction.DeleteFromDisk)
                deleteModifiers |= Codice.Client.Commands.DeleteModifiers.RemoveItemsFromDisk;

            Delete(
                window,
                itemsView,
                progressControls,
                wkInfo,
                controlled,
                privateDirectories,
                privateFiles,
                pathsToFocusAfterDelete,
                deleteModifiers,
                pendingChangesUpdater,
                incomingChangesUpdater,
                (IShelvedChangesUpdater)shelvedChangesUpdater,
                endOperationDelegate);
        }

        /// <summary>
        /// Explicit values keep the members stable; only GetActionFromResponse produces them.
        /// </summary>
        internal enum DeleteAction
        {
            DeleteFromDisk = 0,
            Cancel = 1,
            DoNotDeleteFromDisk = 2
        }

        internal static DeleteAction DemandActionFromUser(int items, bool bControlledFilesSelected)
        {
            return GetActionFromResponse(ShowQuestion(items, bControlledFilesSelected));
        }

        static void Delete(
            IWorkspaceWindow window,
            IItemsRefreshableView itemsView,
            IProgressControls progressControls,
            WorkspaceInfo wkInfo,
            List<string> controlled,
            List<string> privateDirectories,
            List<string> privateFiles,
            List<string> pathsToFocusAfterDelete,
            Codice.Client.Commands.DeleteModifiers deleteModifiers,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            IShelvedChangesUpdater shelvedChangesUpdater,
            System.Action endOperationDelegate)
        {
            // Recomputed here because this overload is also reached from the private-only path,
            // where controlled is an empty list.
            int totalCount = controlled.Count + privateDirectories.Count +
                privateFiles.Count;

            // A count of exactly one picks the singular text; any other count, including zero,
            // uses the plural text with the number filled in.
            progressControls.ShowProgress(
                totalCount == 1 ?
                PlasticLocalization.GetString(PlasticLocalization.Name.DeletingObjectsSingular) :
                PlasticLocalization.GetString(PlasticLocalization.Name.DeletingObjectsPlural,
                    totalCount));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            // Shared between the thread operation, which updates it, and the progress delegate,
            // which reads it to build the progress text.
            DeleteProgress deleteProgress = new DeleteProgress();

            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // Private files go first, then directories, then controlled items;
                    // DeletedItems counts only the private items deleted in these loops.
                    foreach (string file in privateFiles)
                    {
                        deleteProgress.CurrentItem = file;

                        BaseServices.DeleteFile(file);
                        deleteProgress.DeletedItems++;
                    }

                    foreach (string directory in privateDirectories)
                    {
                        // A directory that no longer exists, for example because it was nested in
                        // one already deleted, is skipped without counting it, because
                        // Directory.Delete throws on a missing path.
                        if (!Directory.Exists(directory))
                            continue;

                        deleteProgress.CurrentItem = directory;

                        // The recursive flag removes the directory together with everything inside
                        // it.
                        Directory.Delete(directory, true);
                        deleteProgress.DeletedItems++;
                    }

                    // Controlled items are deleted last, with the chosen modifiers, and receive
                    // the same progress object.
                    Plastic.API.DeleteControlled(wkInfo, controlled, deleteModifiers, deleteProgress);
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
                        pendingChangesUpdater.Update(System.DateTime.Now);

                    if (incomingChangesUpdater != null)
                        incomingChangesUpdater.Update(System.DateTime.Now);

                    if (shelvedChangesUpdater != null)
                        shelvedChangesUpdater.Update(System.DateTime.Now);

                    // With an itemsView the given paths are reselected; without one, the whole
                    // items view is refreshed instead.
                    if (itemsView != null)
                        itemsView.RefreshAndSelect(pathsToFocusAfterDelete);
                    else
                        window.RefreshView(ViewType.ItemsView);

                    if (endOperationDelegate != null)
                        endOperationDelegate();
                },
                /*progressDelegate*/ delegate
                {
                    // Shows the progress text again while the operation runs, reusing the same
                    // progress controls as the initial message.
                    progressControls.ShowProgress(GetProgressText(deleteProgress, totalCount));
                });
        }

        /// <summary>
        /// Fills the localized template with deleted count, total and current item; for example 2
        /// private files, 1 directory and 3 controlled items give a total of 6, and after the files
        /// it reads 2 of 6 plus the last file's path.
        /// </summary>
        static string GetProgressText(DeleteProgress progress, int totalCount)
        {
            return string.Format(
                PlasticLocalization.GetString(PlasticLocalization.Name.DeletingProgress),
                progress.DeletedItems, totalCount, progress.CurrentItem);
        }

        static GuiMessage.GuiMessageResponseButton ShowQuestion(int items, bool bControlledFilesSelected)
        {
            // With controlled items the dialog offers a third choice, keeping them on disk;
            // otherwise the third button text is null and only delete or cancel is offered.
            if (bControlledFilesSelected)
                return GuiMessage.ShowQuestion(
                    items == 1 ? PlasticLocalization.GetString(PlasticLocalization.Name.DeleteDialogTitleSingular) : PlasticLocalization.GetString(PlasticLocalization.Name.DeleteDialogTitlePlural),
                    items == 1 ? PlasticLocalization.GetString(PlasticLocalization.Name.DeleteObjectsSingular) : PlasticLocalization.GetString(PlasticLocalization.Name.DeleteObjectsPlural, items),
                    items == 1 ? PlasticLocalization.GetString(PlasticLocalization.Name.DeleteFromDiskSingular) : PlasticLocalization.GetString(PlasticLocalization.Name.DeleteFromDiskPlural),
                    PlasticLocalization.GetString(PlasticLocalization.Name.CancelButton),
                    items == 1 ? PlasticLocalization.GetString(PlasticLocalization.Name.DoNotDeleteFromDiskSingular) : PlasticLocalization.GetString(PlasticLocalization.Name.DoNotDeleteFromDiskPlural));

            return GuiMessage.ShowQuestion(
                    items == 1 ? PlasticLocalization.GetString(PlasticLocalization.Name.DeleteDialogTitleSingular) : PlasticLocalization.GetString(PlasticLocalization.Name.DeleteDialogTitlePlural),
                    items == 1 ? PlasticLocalization.GetString(PlasticLocalization.Name.DeleteObjectsSingular) : PlasticLocalization.GetString(PlasticLocalization.Name.DeleteObjectsPlural, items),
                    items == 1 ? PlasticLocalization.GetString(PlasticLocalization.Name.DeleteFromDiskSingular) : PlasticLocalization.GetString(PlasticLocalization.Name.DeleteFromDiskPlural),
                    PlasticLocalization.GetString(PlasticLocalization.Name.CancelButton),
                    null);
        }

        /// <summary>
        /// Button1 gives DeleteFromDisk and Button3 gives DoNotDeleteFromDisk; any other response
        /// gives Cancel.
        /// </summary>
        static DeleteAction GetActionFromResponse(GuiMessage.GuiMessageResponseButton response)
        {
            switch (response)
            {
                case GuiMessage.GuiMessageResponseButton.Button1:
                    return DeleteAction.DeleteFromDisk;
                case GuiMessage.GuiMessageResponseButton.Button3:
                    return DeleteAction.DoNotDeleteFromDisk;
                default:
                    return DeleteAction.Cancel;
            }
        }
    }
}
