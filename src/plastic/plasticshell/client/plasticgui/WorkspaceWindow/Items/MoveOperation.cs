/*
 * Keeps one process-wide cut set of paths and carries out the move when it is pasted. Because the
 * state is static, a cut in one view is visible to every caller. Paste moves each cut path on a
 * worker thread. When the moves end it hides progress and reports any error; otherwise it updates
 * the optional change updaters, refreshes the view selecting the moved items and clears the cut
 * set.
 */
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.Client.Common.Threading;

namespace PlasticGui.WorkspaceWindow.Items
{
    public static class MoveOperation
    {
        internal static bool HasCutItems
        {
            get
            {
                return mCutPaths != null && mCutPaths.Count > 0;
            }
        }

        public static void Cut(List<string> selectedPaths)
        {
            // Stores the caller's list reference, not a copy, so later changes to that list change
            // the cut set.
            mCutPaths = selectedPaths;
        }

        public static void ClearCut()
        {
            mCutPaths = null;
        }

        public static void Paste(
            WorkspaceInfo wkInfo,
            IWorkspaceWindow window,
            IItemsRefreshableView itemsView,
            IProgressControls progressControls,
            string destinationDirectory,
            PendingChangesUpdater pendingChangesUpdater,
            IncomingChangesUpdater incomingChangesUpdater,
            ShelvedChangesUpdater shelvedChangesUpdater)
        {
            // Paste does nothing without cut items or a destination, and then no progress is
            // shown.
            if (!HasCutItems)
                return;

            if (destinationDirectory == null)
                return;

            progressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.MovingItems));

            List<string> targetPaths = new List<string>();

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(

                /*threadOperationDelegate*/ delegate
                {
                    string parentPath;
                    foreach (string path in mCutPaths)
                    {
                        WorkspacePath.GetWorkspaceItemDirectory(path, null, out parentPath);
                        // The target is destinationDirectory joined with the parentPath value from
                        // the call above. That target is what is passed to Move and later selected
                        // in the view.
                        string targetDirectory = WorkspacePath.ConcatWorkspacePath(
                            destinationDirectory, parentPath);

                        targetPaths.Add(targetDirectory);

                        // Moves run one by one, so an exception stops the loop and leaves earlier
                        // moves done.
                        Plastic.API.Move(wkInfo,
                            path,
                            targetDirectory,
                            MoveModifiers.Silent | MoveModifiers.KeepPrivateOnMove);
                    }
                },

                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        // After an error the cut set is not cleared, so the same paths remain cut.
                        return;
                    }

                    if (pendingChangesUpdater != null)
                        pendingChangesUpdater.Update(System.DateTime.Now);

                    if (incomingChangesUpdater != null)
                        incomingChangesUpdater.Update(System.DateTime.Now);

                    if (shelvedChangesUpdater != null)
                        shelvedChangesUpdater.Update(System.DateTime.Now);

                    itemsView.RefreshAndSelect(targetPaths);

                    // Cleared only after a successful move and refresh.
                    mCutPaths = null;
                });
        }

        public static bool IsPathCut(string path)
        {
            if (!HasCutItems)
                return false;

            // List<string>.Contains uses exact string equality.
            return mCutPaths.Contains(path);
        }

        static List<string> mCutPaths = null;
    }
}
