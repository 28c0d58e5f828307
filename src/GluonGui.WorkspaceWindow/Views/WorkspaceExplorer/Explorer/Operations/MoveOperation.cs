/*
 * Keeps a static clipboard of cut paths and moves them into a destination directory on paste. Cut
 * stores the caller's list, HasCutItems and IsPathCut read it, and the selection info elsewhere
 * reads HasCutItems. Paste moves each cut path in the background to the destination joined with
 * the workspace path that GetWorkspaceItemDirectory returns for it. Afterwards it refreshes the
 * change updaters, selects the new paths in the tree and clears the clipboard.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.Client.Common.Threading;

using PlasticGui;
using PlasticGui.Help;
using static PlasticGui.Help.ShowHelp;
using PlasticGui.WorkspaceWindow;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.Operations
{
    public static class MoveOperation
    {
        /// <summary>
        /// True only for a non-null list with at least one path.
        /// </summary>
        public static bool HasCutItems { get { return mCutPaths != null && mCutPaths.Count > 0; } }

        public static void Cut(List<string> selectedPaths)
        {
            // Keeps the list reference itself, so later changes the caller makes to that list also
            // change the cut set.
            mCutPaths = selectedPaths;
        }

        public static void ClearCut()
        {
            mCutPaths = null;
        }

        public static bool IsPathCut(string path)
        {
            if (!HasCutItems)
                return false;
            return mCutPaths.Contains(path);
        }

        /// <summary>
        /// Does nothing when nothing is cut or the destination is null. The clipboard is cleared
        /// only after a successful paste; after a failure the cut paths stay, so the paste can be
        /// tried again.
        /// </summary>
        public static void Paste(WorkspaceInfo wkInfo, ViewHost viewHost, IExplorerTreeRefreshableView explorerTreeView, IProgressControls progressControls, string destinationDirectory, GuiHelpEvents guiHelpEvents, GuiHelp guiHelp, IHelpPanel helpPanel, IPendingChangesUpdater pendingChangesUpdater, IIncomingChangesUpdater incomingChangesUpdater)
        {
            if (!HasCutItems)
                return;

            if (destinationDirectory == null)
                return;

            progressControls.ShowProgress(PlasticLocalization.GetString(PlasticLocalization.Name.MovingItems));

            var targetPaths = new List<string>();

            var waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(/*threadOperationDelegate*/ delegate
            {
                string tmpWorkspacePath;
                foreach (var cutPath in mCutPaths)
                {
                    WorkspacePath.GetWorkspaceItemDirectory(cutPath, null, out tmpWorkspacePath);
                    var targetPath = WorkspacePath.ConcatWorkspacePath(
                        destinationDirectory, tmpWorkspacePath);

                    targetPaths.Add(targetPath);

                    // Items are moved one at a time; if a move throws, the rest are skipped and
                    // the moves already done stay in place.
                    Plastic.API.Move(wkInfo, cutPath, targetPath,
                        MoveModifiers.MoveAlreadyMovedItems | MoveModifiers.RemountAlreadyMovedDirectories | MoveModifiers.MoveJunctions);
                }
            }, /*afterOperationDelegate*/ delegate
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

                // Selects the computed target paths, so the moved items are highlighted in their
                // new location.
                explorerTreeView.RefreshAndSelect(targetPaths, guiHelpEvents, guiHelp, helpPanel);
                mCutPaths = null;
            });
        }

        static List<string> mCutPaths;
    }
}
