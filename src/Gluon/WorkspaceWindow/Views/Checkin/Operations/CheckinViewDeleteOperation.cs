/*
 * Deletes the selected private items from disk after the user confirms, then refreshes the views.
 * The public DeletePrivate shows the alert and the progress, then sorts and deletes the items on a
 * worker thread. When the worker finishes, it hides the progress and either reports the error or
 * hands off to AfterDelete. AfterDelete restores the selection and refreshes pending changes and
 * the workspace explorer. The optional ISelectItem works out the path to reselect before anything
 * is deleted.
 */
using System.Collections.Generic;

using Codice.Client.Common;
using static Codice.Client.Common.GuiMessage;
using Codice.Client.Common.Threading;
using Codice.Client.BaseCommands;
using PlasticGui;
using PlasticGui.WorkspaceWindow;
using System;

namespace GluonGui.WorkspaceWindow.Views.Checkin.Operations
{
    public static class CheckinViewDeleteOperation
    {
        public static void DeletePrivate(
            List<ChangeInfo> selection,
            PlasticGui.IProgressControls progressControls,
            ViewHost viewHost,
            ISelectItem selectItems,
            IGuiMessage guiMessage,
            IPendingChangesUpdater pendingChangesUpdater)
        {
            if (!DeleteObjectsAlert.ShowAlert(selection.Count))
                return;

            // Captured on the calling thread before any deletion. It stays null when no selector
            // is given, and AfterDelete then skips reselection.
            string pathToSelect = null;
            if (selectItems != null)
                pathToSelect = selectItems.GetPathToSelect(selection);

            progressControls.ShowProgress(
                selection.Count == 1 ?
                    PlasticLocalization.GetString(PlasticLocalization.Name.DeletingObjectsSingular) :
                    PlasticLocalization.GetString(PlasticLocalization.Name.DeletingObjectsPlural, selection.Count));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // Sorts the caller's list in place, by path in descending order, so children
                    // are deleted before their parent directory; for example, "a/b.txt" comes
                    // before "a".
                    selection.Sort(
                        new ChangeInfoInvertedPathComparer());

                    foreach (ChangeInfo item in selection)
                    {
                        DeletePrivate(item.GetFullPath(), item.IsDirectory);
                    }
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    // An exception from any delete stops the loop; items deleted before it stay
                    // deleted, and no view is refreshed.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    AfterDelete(viewHost, selectItems, pendingChangesUpdater, pathToSelect);
                });
        }

        /// <summary>
        /// The flag taken from the ChangeInfo chooses between the separate BaseServices calls for
        /// directories and for files.
        /// </summary>
        internal static void DeletePrivate(string path, bool isDirectory)
        {
            if (isDirectory)
            {
                BaseServices.DeleteDirectory(path);
                return;
            }

            BaseServices.DeleteFile(path);
        }

        static void AfterDelete(
            ViewHost viewHost,
            ISelectItem selectTreeNode,
            IPendingChangesUpdater pendingChangesUpdater,
            string pathToSelect)
        {
            if (selectTreeNode != null && pathToSelect != null)
                selectTreeNode.SetPathToSelect(pathToSelect);

            if (pendingChangesUpdater != null)
            {
                pendingChangesUpdater.Update(DateTime.Now);
            }

            viewHost.RefreshView(ViewType.WorkspaceExplorerView);
        }

        /// <summary>
        /// GetPathToSelect is called before the deletion starts; SetPathToSelect is called only
        /// after the whole deletion succeeded.
        /// </summary>
        public interface ISelectItem
        {
            string GetPathToSelect(List<ChangeInfo> selection);
            void SetPathToSelect(string pathToSelect);
        }
    }
}
