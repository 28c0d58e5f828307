/*
 * Handles a clicked file link. It reads the repository, item path and changeset from the URI,
 * finds or creates a Gluon workspace, opens its window and focuses the item, downloading it first
 * if needed. Server and disk work runs in ThreadWaiter background operations, and each next step
 * runs in the after-operation callback. An exception is shown to the user and ends the chain. A
 * workspace that already has the item on disk is preferred; otherwise any workspace for the
 * repository, or a new one, is used, and the item is downloaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PlasticGui;
using Plastic = PlasticGui.Plastic;
using PlasticGui.Gluon.WorkspaceWindow.Views.WorkspaceExplorer;
using PlasticGui.WorkspaceWindow.Home.Workspaces;

using Codice.Client.BaseCommands;
using Codice.Client.Common;
using Codice.Client.Common.EventTracking;
using static Codice.Client.Common.GuiMessage;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer
{
    public static class ProcessFilePlasticLink
    {
        /// <summary>
        /// Decides whether a full local path exists; the first ProcessLink overload passes
        /// ItemPathExists, which checks files and directories on disk.
        /// </summary>
        public interface IItemPathExists
        {
            bool ForPath(string itemPath);
        }

        public interface ILaunchWorkspaceWindow
        {
            WorkspaceWindow ForWkInfo(WorkspaceInfo wkInfo);
        }

        public interface IWorkspaceWindow
        {
            void FocusWorkspaceExplorerPath(string itemPath, string changeset);
        }

        /// <summary>
        /// Groups the parts of an opened workspace window that DownloadAndFocus and
        /// FocusPathAndChangeset use for progress, error messages and focusing.
        /// </summary>
        public class WorkspaceWindow
        {
            public IUpdateProgress UpdateProgressPanel;
            public IProgressControls ProgressControls;
            public IGuiMessage GuiMessage;
            public IWorkspaceWindow IWorkspaceWindow;
        }

        public static void ProcessLink(
            string link,
            IProgressControls workspaceExplorerDialogProgressControls,
            IGuiMessage workspaceExplorerDialogGuiMessage,
            ILaunchWorkspaceWindow launchWorkspaceWindow,
            string workspaceRootPath)
        {
            ProcessLink(
                link,
                new ItemPathExists(),
                workspaceExplorerDialogProgressControls,
                workspaceExplorerDialogGuiMessage,
                launchWorkspaceWindow,
                workspaceRootPath);
        }

        public static void ProcessLink(
            string link,
            IItemPathExists itemPathExists,
            IProgressControls workspaceExplorerDialogProgressControls,
            IGuiMessage workspaceExplorerDialogGuiMessage,
            ILaunchWorkspaceWindow launchWorkspaceWindow,
            string workspaceRootPath)
        {
            // An invalid link string makes the Uri constructor throw here, before any progress is
            // shown.
            Uri uri = new Uri(link);

            RepositorySpec repSpec = PlasticGui.CreateRepSpecFromUri.GetRepSpecFromUri(uri);

            TrackFeatureUseEvent.For(
                repSpec,
                "click gluon file plastic link");

            string itemPath = IsFilePlasticLink.GetPathFromUri(uri);
            string changeset = IsFilePlasticLink.GetChangesetFromUri(uri);
            // This initial value is overwritten through GetExistingWorkspaceForRepo's out
            // parameter before it is read.
            bool needsDownload = true;

            workspaceExplorerDialogProgressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.LoadingWorkspaces));

            // Filled on the background thread and read only in the after-operation callback, which
            // runs once the operation has finished.
            List<WorkspaceGuiEntry> workspaces = null;
            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    workspaces = Plastic.API.GetAllWorkspaces();
                },
                /*afterOperationDelegate*/ delegate
                {
                    workspaceExplorerDialogProgressControls.HideProgress();

                    // On failure the progress is already hidden, the error is shown, and no
                    // workspace is opened.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(
                            workspaceExplorerDialogGuiMessage, waiter.Exception);
                        return;
                    }

                    WorkspaceInfo wkInfo = GetExistingWorkspaceForRepo(
                        workspaces,
                        repSpec,
                        itemPath,
                        itemPathExists,
                        out needsDownload);

                    if (wkInfo != null)
                    {
                        OpenWorkspace(wkInfo,
                            itemPath,
                            changeset,
                            launchWorkspaceWindow,
                            needsDownload);
                        return;
                    }

                    // Reached when no workspace for the repository exists, in which case
                    // needsDownload is true. The existing workspace infos are passed so the new
                    // name does not clash with them.
                    CreateWorkspaceAndOpen(
                        repSpec,
                        itemPath,
                        changeset,
                        workspaces.Select(wkEntry => wkEntry.Info).ToArray(),
                        workspaceExplorerDialogProgressControls,
                        workspaceExplorerDialogGuiMessage,
                        launchWorkspaceWindow,
                        needsDownload,
                        workspaceRootPath);
                });
        }

        static void CreateWorkspaceAndOpen(
            RepositorySpec repSpec,
            string itemPath,
            string changeset,
            WorkspaceInfo[] existingWorkspaces,
            IProgressControls workspaceExplorerDialogProgressControls,
            IGuiMessage workspaceExplorerDialogGuiMessage,
            ILaunchWorkspaceWindow launchWorkspaceWindow,
            bool needsDownload,
            string workspaceRootPath)
        {
            // Picks a name based on the repository name that no existing workspace uses, then a
            // path for that name under workspaceRootPath.
            string workspaceName =
                CreateWorkspaceDialogUserAssistant.GetNonExistingWkNameForName(
                    repSpec.Name, existingWorkspaces);

            string workspacePath =
                CreateWorkspaceDialogUserAssistant.GetNonExistingWkPathForName(
                    workspaceName, workspaceRootPath);

            workspaceExplorerDialogProgressControls.ShowProgress(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.CreatingWorkspace, workspaceName));

            WorkspaceInfo wkInfo = null;
            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // The repository is given as "name@server". The workspace is marked as a Gluon
                    // workspace in the same background operation, so a failure in either step is
                    // reported once and nothing is opened.
                    wkInfo = Plastic.API.CreateWorkspace(
                        workspacePath,
                        workspaceName,
                        repSpec.Name + "@" + repSpec.Server);

                    Plastic.API.SetAsGluonWorkspace(wkInfo);
                },
                /*afterOperationDelegate*/ delegate
                {
                    workspaceExplorerDialogProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(
                            workspaceExplorerDialogGuiMessage, waiter.Exception);
                        return;
                    }

                    OpenWorkspace(wkInfo,
                        itemPath,
                        changeset,
                        launchWorkspaceWindow,
                        needsDownload);
                });
        }

        static void OpenWorkspace(
            WorkspaceInfo wkInfo,
            string itemPath,
            string changeset,
            ILaunchWorkspaceWindow launchWorkspaceWindow,
            bool needsDownload)
        {
            WorkspaceWindow workspaceWindow = launchWorkspaceWindow.ForWkInfo(wkInfo);

            // A null window means the launcher opened none, and nothing further happens.
            if (workspaceWindow == null)
                return;

            if (needsDownload)
            {
                DownloadAndFocus(
                    itemPath,
                    changeset,
                    wkInfo,
                    workspaceWindow);

                return;
            }

            FocusPathAndChangeset(
                wkInfo,
                itemPath,
                changeset,
                workspaceWindow);
        }

        static void DownloadAndFocus(
            string itemPath,
            string changeset,
            WorkspaceInfo wkInfo,
            WorkspaceWindow workspaceWindow)
        {
            // Only the linked item is requested, as a single configured path.
            ConfiguredPath configuredPath = new ConfiguredPath(itemPath, true);

            var paths = new List<ConfiguredPath>();
            paths.Add(configuredPath);

            workspaceWindow.UpdateProgressPanel.ShowCancelableProgress();

            // Holds the time captured before the download starts; it is passed to every progress
            // refresh.
            var progressState = new BuildProgressSpeedAndRemainingTime.ProgressData(
                    DateTime.Now);

            UpdateProgress updateProgress = new UpdateProgress();

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    PlasticGui.Plastic.API.DownloadFileFromPath(
                        paths,
                        wkInfo,
                        updateProgress);
                },
                /*afterOperationDelegate*/ delegate
                {
                    // The progress panel is closed before errors are checked, so it closes on
                    // success, failure or cancel.
                    workspaceWindow.UpdateProgressPanel.EndProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(
                            workspaceWindow.GuiMessage, waiter.Exception);
                        return;
                    }

                    FocusPathAndChangeset(
                        wkInfo, itemPath, changeset, workspaceWindow);
                },
                /*progressControl*/ delegate
                {
                    if (updateProgress == null)
                        return;

                    // Cancellation only changes the notification shown; the panel keeps refreshing
                    // until the operation ends.
                    if (updateProgress.IsCanceled)
                    {
                        workspaceWindow.ProgressControls.ShowNotification(
                            PlasticLocalization.GetString(
                                PlasticLocalization.Name.Canceling));
                    }

                    workspaceWindow.UpdateProgressPanel.RefreshProgress(
                        updateProgress,
                        UpdateProgressDataCalculator.CalculateProgressForWorkspaceUpdate(
                            wkInfo.ClientPath, updateProgress, progressState));
                });
        }

        static void FocusPathAndChangeset(
            WorkspaceInfo wkInfo,
            string itemPath,
            string changeset,
            WorkspaceWindow workspaceWindow)
        {
            // The item path is appended to the client path by plain string concatenation and then
            // normalized. For example, client path "C:\\ws" and item path "/src/a.cs" give
            // "C:\\ws/src/a.cs", which GetFullPath turns into "C:\\ws\\src\\a.cs" on Windows.
            workspaceWindow.IWorkspaceWindow.FocusWorkspaceExplorerPath(
                System.IO.Path.GetFullPath(wkInfo.ClientPath + itemPath),
                changeset);
        }

        static WorkspaceInfo GetExistingWorkspaceForRepo(
            IList<WorkspaceGuiEntry> wkEntries,
            RepositorySpec repSpec,
            string itemPath,
            IItemPathExists itemPathExists,
            out bool needDownload)
        {
            // First choice: the first workspace for the same repository where the item already
            // exists locally, so no download is needed.
            WorkspaceGuiEntry wkEntry =
                wkEntries.FirstOrDefault(wk =>
                    wk.RepSpec.Equals(repSpec) &&
                    LocalPathExist(itemPathExists, wk, itemPath));

            if (wkEntry != null)
            {
                needDownload = false;
                return wkEntry.Info;
            }

            // Fallback: the first workspace for the repository regardless of the item.
            // needDownload is true even when none is found, so a newly created workspace also
            // downloads the item.
            wkEntry =
                wkEntries.FirstOrDefault(wk => wk.RepSpec.Equals(repSpec));

            needDownload = true;
            return wkEntry != null ? wkEntry.Info : null;
        }

        static bool LocalPathExist(IItemPathExists itemPathExists, WorkspaceGuiEntry wkEntry, string itemPath)
        {
            return itemPathExists.ForPath(System.IO.Path.GetFullPath(wkEntry.Info.ClientPath + itemPath));
        }
    }

    internal class ItemPathExists : ProcessFilePlasticLink.IItemPathExists
    {
        /// <summary>
        /// Explicit interface implementation, so ForPath can be called only through
        /// IItemPathExists.
        /// </summary>
        bool ProcessFilePlasticLink.IItemPathExists.ForPath(string itemPath)
        {
            return System.IO.File.Exists(itemPath) ||
                   System.IO.Directory.Exists(itemPath);
        }
    }
}
