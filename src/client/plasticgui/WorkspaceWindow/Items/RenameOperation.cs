/*
 * Renames or moves a workspace item, using a version-control move for controlled items and a plain
 * file-system move for private ones. Rename checks the new path and dispatches to one of the two
 * variants. Each variant shows progress and runs the move on a background thread through an
 * IThreadWaiter. Its completion delegate then hides progress, reports any exception, updates the
 * change updaters and reselects the item at its new path. When asked, a sibling .meta file is
 * renamed along with the item, using the same kind of move as the item.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Codice.Client.Common.Threading;
using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.CM.Common;

using PlasticGui;

namespace PlasticGui.WorkspaceWindow.Items
{
    public static class RenameOperation
    {
        public static void Rename(
            WorkspaceInfo wkInfo,
            IWorkspaceWindow window,
            IItemsRefreshableView itemsView,
            IProgressControls progressControls,
            bool bIsControlled,
            bool bIsDirectory,
            string oldPath,
            string newPath,
            bool bRenameMetaFile,
            PendingChangesUpdater pendingChangesUpdater,
            IncomingChangesUpdater incomingChangesUpdater,
            ShelvedChangesUpdater shelvedChangesUpdater)
        {
            // A null or empty target returns at once, before any progress is shown; oldPath is not
            // checked here.
            if (String.IsNullOrEmpty(newPath))
                return;

            if (bIsControlled)
            {
                RenameControlled(
                    wkInfo,
                    window,
                    itemsView,
                    progressControls,
                    bIsDirectory,
                    oldPath,
                    newPath,
                    bRenameMetaFile,
                    pendingChangesUpdater,
                    incomingChangesUpdater,
                    shelvedChangesUpdater);
                return;
            }

            RenamePrivate(
                window,
                itemsView,
                progressControls,
                bIsDirectory,
                oldPath,
                newPath,
                bRenameMetaFile,
                pendingChangesUpdater);
        }

        /// <summary>
        /// progressControls and itemsView must be non-null, while each of the three updaters may be
        /// null and is then skipped.
        /// </summary>
        static void RenameControlled(
            WorkspaceInfo wkInfo,
            IWorkspaceWindow window,
            IItemsRefreshableView itemsView,
            IProgressControls progressControls,
            bool bIsDirectory,
            string oldPath,
            string newPath,
            bool bRenameMetaFile,
            PendingChangesUpdater pendingChangesUpdater,
            IncomingChangesUpdater incomingChangesUpdater,
            ShelvedChangesUpdater shelvedChangesUpdater)
        {
            progressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.MovingItems, oldPath, newPath));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // Force and OverwriteDynamically are combined on every controlled move,
                    // including the meta file move below.
                    Plastic.API.Move(
                        wkInfo, oldPath, newPath, MoveModifiers.Force | MoveModifiers.OverwriteDynamically);
                    // If the item move throws, the meta file is never attempted, and the
                    // completion delegate reports the exception.
                    if (bRenameMetaFile)
                    {
                        RenameMetaFileIfExists(wkInfo, oldPath, newPath, true);
                    }
                },
                    /*afterOperationDelegate*/ delegate
                {
                    // Progress is hidden first so it disappears whether the operation succeeded or
                    // failed.
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        // On failure the updaters and the view refresh are skipped, and the view
                        // is left as it was.
                        return;
                    }

                    // Each updater is given the current time, and any updater passed as null is
                    // not touched.
                    if (pendingChangesUpdater != null)
                        pendingChangesUpdater.Update(DateTime.Now);

                    if (incomingChangesUpdater != null)
                        incomingChangesUpdater.Update(DateTime.Now);

                    if (shelvedChangesUpdater != null)
                        shelvedChangesUpdater.Update(DateTime.Now);

                    // The view is refreshed and the item selected by its new path, because after a
                    // successful move it exists only there.
                    List<string> pathsToSelect = new List<string>();
                    pathsToSelect.Add(newPath);

                    itemsView.RefreshAndSelect(pathsToSelect);
                });
        }

        /// <summary>
        /// Only the pending changes updater is refreshed here; this variant takes no incoming or
        /// shelved updater.
        /// </summary>
        static void RenamePrivate(
            IWorkspaceWindow window,
            IItemsRefreshableView itemsView,
            IProgressControls progressControls,
            bool bIsDirectory,
            string oldPath,
            string newPath,
            bool bRenameMetaFile,
            PendingChangesUpdater pendingChangesUpdater)
        {
            progressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.MovingItems, oldPath, newPath));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // Directories are checked first. If oldPath is neither a directory nor a file,
                    // nothing is moved and no exception is raised, yet the completion delegate
                    // still refreshes and selects newPath.
                    if (Directory.Exists(oldPath))
                    {
                        Directory.Move(oldPath, newPath);
                        if (bRenameMetaFile) {
                            // wkInfo is null because the meta file is moved on disk rather than
                            // through the API.
                            RenameMetaFileIfExists(null, oldPath, newPath, false);
                        }

                        return;
                    }

                    if (File.Exists(oldPath))
                    {
                        File.Move(oldPath, newPath);
                        if (bRenameMetaFile) {
                            RenameMetaFileIfExists(null, oldPath, newPath, false);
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

                    if (pendingChangesUpdater != null)
                        pendingChangesUpdater.Update(DateTime.Now);

                    List<string> pathsToSelect = new List<string>();
                    pathsToSelect.Add(newPath);

                    itemsView.RefreshAndSelect(pathsToSelect);
                });
        }

        /// <summary>
        /// Both meta paths are built by appending .meta, so renaming Assets/icon.png to
        /// Assets/logo.png moves Assets/icon.png.meta to Assets/logo.png.meta.
        /// </summary>
        static void RenameMetaFileIfExists(WorkspaceInfo wkInfo, string oldPath, string newPath, bool isControlled)
        {
            string oldMetaFilePath = oldPath  + ".meta";
            string newMetaFilePath = newPath + ".meta";
            
            // Items without a meta file rename normally, because the method simply returns.
            if (!File.Exists(oldMetaFilePath))
            {
                return;
            }
            // isControlled chooses the API move, which uses wkInfo, or a plain disk move, which
            // ignores it.
            if (isControlled)
            {
                Plastic.API.Move(wkInfo, oldMetaFilePath, newMetaFilePath,
                    MoveModifiers.Force | MoveModifiers.OverwriteDynamically);
            }
            else
            {
                File.Move(oldMetaFilePath, newMetaFilePath);
            }
        }
    }
}
