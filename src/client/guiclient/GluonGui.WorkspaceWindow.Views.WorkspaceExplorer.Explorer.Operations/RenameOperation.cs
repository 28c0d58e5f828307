/*
 * Renames a workspace item and, on request, the ".meta" file next to it, then refreshes the
 * explorer and selects the new path. Rename sends controlled items through the version control
 * API's Move and private items through plain file system moves. Both paths run on a background
 * thread waiter behind a progress message. When the work ends the progress is hidden. A failure
 * shows the exception. A success notifies the change updaters and reselects the item.
 */
using System.IO;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.Client.Common.Threading;

using PlasticGui;
using PlasticGui.Help;
using static PlasticGui.Help.ShowHelp;
using PlasticGui.WorkspaceWindow;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.Operations
{
    public static class RenameOperation
    {
        public static void Rename(
            WorkspaceInfo wkInfo,
            ViewHost viewHost,
            IExplorerTreeRefreshableView explorerTreeView,
            IProgressControls progressControls,
            bool bIsControlled,
            bool bIsDirectory,
            string oldPath,
            string newPath,
            bool bRenameMetaFile,
            GuiHelpEvents guiHelpEvents,
            GuiHelp guiHelp,
            IHelpPanel helpPanel,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater)
        {
            // A null or empty new path means nothing is renamed and nothing is refreshed.
            if (string.IsNullOrEmpty(newPath))
                return;

            // The branch decides whether the move is recorded through the API (controlled) or done
            // directly on disk (private).
            if (bIsControlled)
            {
                RenameControlled(wkInfo, viewHost, explorerTreeView,
                    progressControls, bIsDirectory, oldPath, newPath, bRenameMetaFile,
                    guiHelpEvents, guiHelp, helpPanel,
                    pendingChangesUpdater, incomingChangesUpdater);
                // Controlled items must not fall through to RenamePrivate, which would move the
                // item a second time on disk.
                return;
            }

            RenamePrivate(
                viewHost, explorerTreeView,
                progressControls, bIsDirectory, oldPath, newPath, bRenameMetaFile,
                guiHelpEvents, guiHelp, helpPanel,
                pendingChangesUpdater);
        }

        static void RenameControlled(
            WorkspaceInfo wkInfo,
            ViewHost viewHost,
            IExplorerTreeRefreshableView explorerTreeView,
            IProgressControls progressControls,
            bool bIsDirectory,
            string oldPath,
            string newPath,
            bool bRenameMetaFile,
            GuiHelpEvents guiHelpEvents,
            GuiHelp guiHelp,
            IHelpPanel helpPanel,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater)
        {
            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.MovingItems, oldPath, newPath));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    // Runs on the worker thread. Any exception it throws ends up in
                    // waiter.Exception and is shown in the completion callback.
                    PlasticGui.Plastic.API.Move(
                        wkInfo,
                        oldPath,
                        newPath,
                        MoveModifiers.DoNotLinkOnlyTheFileSystemObject |
                        MoveModifiers.FileSystemOnly);

                    // The meta file is moved after the main item, so if the item move throws, the
                    // meta file is left in place.
                    if (bRenameMetaFile)
                    {
                        RenameMetaFileIfExists(
                            wkInfo,
                            oldPath,
                            newPath,
                            true);
                    }
                },
                delegate
                {
                    progressControls.HideProgress();
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                    }
                    else
                    {
                        // Controlled renames notify both pending and incoming updaters, while
                        // private renames notify only pending changes.
                        if (pendingChangesUpdater != null)
                            pendingChangesUpdater.Update(System.DateTime.Now);

                        if (incomingChangesUpdater != null)
                            incomingChangesUpdater.Update(System.DateTime.Now);

                        // The tree is refreshed and the item reselected under its new path. On
                        // failure the tree is left unrefreshed.
                        List<string> names = new List<string>();
                        names.Add(newPath);

                        explorerTreeView.RefreshAndSelect(
                            names, guiHelpEvents, guiHelp, helpPanel);
                    }
                });
        }

        static void RenamePrivate(
            ViewHost viewHost,
            IExplorerTreeRefreshableView explorerTreeView,
            IProgressControls progressControls,
            bool bIsDirectory,
            string oldPath,
            string newPath,
            bool bRenameMetaFile,
            GuiHelpEvents guiHelpEvents,
            GuiHelp guiHelp,
            IHelpPanel helpPanel,
            IPendingChangesUpdater pendingChangesUpdater)
        {
            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.MovingItems, oldPath, newPath));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    // A directory is checked first. If no file or directory exists at oldPath,
                    // nothing is moved, yet the completion callback still refreshes and tries to
                    // select newPath.
                    if (Directory.Exists(oldPath))
                    {
                        Directory.Move(oldPath, newPath);
                        if (bRenameMetaFile)
                        {
                            // No workspace is passed, and isControlled is false, so the meta file
                            // is moved with File.Move.
                            RenameMetaFileIfExists(null, oldPath, newPath, false);
                        }
                    }
                    else if (File.Exists(oldPath))
                    {
                        File.Move(oldPath, newPath);
                        if (bRenameMetaFile)
                        {
                            RenameMetaFileIfExists(null, oldPath, newPath, false);
                        }
                    }
                },
                delegate
                {
                    progressControls.HideProgress();
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                    }
                    else
                    {
                        if (pendingChangesUpdater != null)
                            pendingChangesUpdater.Update(System.DateTime.Now);

                        List<string> names = new List<string>();
                        names.Add(newPath);

                        explorerTreeView.RefreshAndSelect(
                            names, guiHelpEvents, guiHelp, helpPanel);
                    }
                });
        }

        /// <summary>
        /// The meta path is the item path with ".meta" appended, for example "Assets/Tex.png"
        /// becomes "Assets/Tex.png.meta". A missing meta file is silently skipped.
        /// </summary>
        static void RenameMetaFileIfExists(
            WorkspaceInfo wkInfo,
            string oldPath,
            string newPath,
            bool isControlled)
        {
            string oldMetaPath = oldPath + ".meta";
            string newMetaPath = newPath + ".meta";

            if (!File.Exists(oldMetaPath))
                return;

            // The meta file uses the same route as its owning item, so a controlled item's meta
            // move is also recorded through the API.
            if (isControlled)
            {
                PlasticGui.Plastic.API.Move(wkInfo, oldMetaPath, newMetaPath,
                    MoveModifiers.DoNotLinkOnlyTheFileSystemObject |
                    MoveModifiers.FileSystemOnly);
                return;
            }

            File.Move(oldMetaPath, newMetaPath);
        }
    }
}
