/*
 * Runs repository actions from the home view: create, rename, delete, undelete, sync-view creation
 * and download into a workspace. Most follow one sequence. They check the dialog result or
 * confirmation, record a usage event, show progress, and run the server call on a background
 * thread through a ThreadWaiter. The after-delegate then hides progress and either displays the
 * captured exception or refreshes a view. Progress is hidden before the exception check, so it is
 * cleared on failure too. The views, progress controls and listener come from the constructor and
 * are the only state the methods share.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Codice.CM.Common;
using Codice.Client.BaseCommands;
using Codice.Client.Common;
using Codice.Client.Common.EventTracking;
using Codice.Client.Common.Threading;
using PlasticGui.WorkspaceWindow.Home.Workspaces;
using PlasticGui.WorkspaceWindow.Sync;
using PlasticGui;

namespace PlasticGui.WorkspaceWindow.Home.Repositories
{
    public class RepositoryOperations
    {
        /// <summary>
        /// Asked before deleting. A task result of false cancels the deletion with nothing done.
        /// </summary>
        public interface IConfirmDeleteRepository
        {
            Task<bool> Confirm(List<RepositoryInfo> repInfos);
        }

        /// <summary>
        /// Told which repositories were deleted, after a successful delete and before the view
        /// refreshes.
        /// </summary>
        public interface IDeleteRepositoriesListener
        {
            void OnDeleteRepositories(IList<RepositoryInfo> repInfos);
        }

        public RepositoryOperations(
            IRefreshableView refreshableView,
            IRepositoriesRefreshableView repositoriesView,
            IProgressControls progressControls,
            IDeleteRepositoriesListener deleteRepositoriesListener)
        {
            mRefreshableView = refreshableView;
            mRepositoriesView = repositoriesView;
            mProgressControls = progressControls;
            mDeleteRepositoriesListener = deleteRepositoriesListener;
        }

        public void CreateSyncView(
            CreateSyncViewDialog.SyncViewCreationData syncViewCreationData,
            Action successOperationDelegate)
        {
            // A false Result means the creation dialog did not complete, so nothing runs.
            if (!syncViewCreationData.Result)
                return;

            TrackFeatureUseEvent.For(
                EventTracking.GetEventCloudOrganization.Default(), "create sync view");

            mProgressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.CreatingSyncView));

            // The first delegate does the work in the background. The second runs afterwards and
            // sees any failure through waiter.Exception.
            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // The specs are parsed inside the background delegate, so a parse failure
                    // shows up through waiter.Exception like a server error.
                    SyncViewActions.CreateaSyncView(
                        syncViewCreationData.SyncViewName,
                        RepositorySpec.Parse(syncViewCreationData.SourceRepSpec),
                        RepositorySpec.Parse(syncViewCreationData.DestinationRepSpec));
                },
                /*afterOperationDelegate*/ delegate
                {
                    mProgressControls.HideProgress();
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // The success callback is optional and runs only when creation succeeded.
                    if (successOperationDelegate != null)
                        successOperationDelegate();
                });
        }

        public void DownloadRepository(
            WorkspaceCreationData wkCreationData,
            Action<WorkspaceInfo> openAndUpdateWorkspaceDelegate)
        {
            // Downloading is just workspace creation. Progress and opening the new workspace are
            // handled by CreateWorkspace.
            CreateWorkspace.ForHomeView(
                wkCreationData,
                mProgressControls,
                openAndUpdateWorkspaceDelegate);
        }

        public void CreateRepository(RepositoryCreationData repCreationData)
        {
            if (!repCreationData.Result)
                return;

            TrackFeatureUseEvent.For(
                RepositorySpec.BuildFromNameAndResolvedServer(
                    repCreationData.RepName, repCreationData.ServerName),
                "create repository");

            mProgressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.CreatingRepository, repCreationData.RepName));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            // Captured by both delegates: written on the background thread and read in the
            // after-delegate only when no exception occurred.
            RepositoryInfo repInfoResult = null;
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    repInfoResult = Plastic.API.CreateRepository(repCreationData.ServerName, repCreationData.RepName);
                },
                /*afterOperationDelegate*/ delegate
                {
                    mProgressControls.HideProgress();
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // Refreshes the list and selects the newly created repository.
                    mRepositoriesView.RefreshAndSelect(repInfoResult);
                });
        }

        public void RenameRepository(RepositoryRenameData repRenameData)
        {
            if (!repRenameData.Result)
                return;

            TrackFeatureUseEvent.For(
                repRenameData.RepInfo.GetRepSpec(),
                "rename repository");

            mProgressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.RenamingRepository, repRenameData.NewName));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            RepositoryInfo repInfoResult = null;
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // The rename call returns the updated repository info, which is then selected
                    // in the refreshed list.
                    repInfoResult = Plastic.API.RenameRepository(
                        repRenameData.RepInfo, repRenameData.NewName);
                },
                /*afterOperationDelegate*/ delegate
                {
                    mProgressControls.HideProgress();
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    mRepositoriesView.RefreshAndSelect(repInfoResult);
                });
        }

        public async Task DeleteRepository(
            List<RepositoryInfo> repInfos,
            IConfirmDeleteRepository confirmDeleteRepository)
        {
            // The catch covers the confirmation await and the setup. Failures inside the
            // background work go to waiter.Exception instead.
            try
            {
                // A null or empty list returns without asking for confirmation.
                if (repInfos == null || repInfos.Count == 0)
                    return;

                if (!await confirmDeleteRepository.Confirm(repInfos))
                    return;

                // Only the first repository's spec is used to record the event, however many are
                // deleted.
                TrackFeatureUseEvent.For(
                    repInfos[0].GetRepSpec(),
                    "delete repository");

                // Picks the singular or plural message. The names are joined, so deleting "a" and
                // "b" shows "a, b".
                mProgressControls.ShowProgress(PlasticLocalization.GetString(
                    repInfos.Count == 1 ?
                        PlasticLocalization.Name.DeletingOneRepository :
                        PlasticLocalization.Name.DeletingRepositories,
                    GetRepositoryNames(repInfos)));

                IThreadWaiter waiter = ThreadWaiter.GetWaiter();
                waiter.Execute(
                    /*threadOperationDelegate*/ delegate
                    {
                        // Repositories are removed in order. If one removal throws, the remaining
                        // ones are not attempted, and the listener and refresh are skipped.
                        foreach (RepositoryInfo repInfo in repInfos)
                        {
                            Plastic.API.RemoveRepository(repInfo);
                        }
                    },
                    /*afterOperationDelegate*/ delegate
                    {
                        mProgressControls.HideProgress();
                        if (waiter.Exception != null)
                        {
                            ExceptionsHandler.DisplayException(waiter.Exception);
                            return;
                        }

                        if (mDeleteRepositoriesListener != null)
                            mDeleteRepositoriesListener.OnDeleteRepositories(repInfos);

                        mRefreshableView.Refresh();
                    });
            }
            catch (Exception e)
            {
                ExceptionsHandler.DisplayException(e);
            }
        }

        /// <summary>
        /// Progress is shown before the yes/no question and hidden again if the answer is no.
        /// repInfos must be non-empty because repInfos[0] is read after confirmation.
        /// </summary>
        public void UndeleteRepository(IList<RepositoryInfo> repInfos)
        {
            string repositoryNames = GetDeletedRepositoryNames(repInfos);

            mProgressControls.ShowProgress(PlasticLocalization.GetString(
                repInfos.Count == 1 ?
                    PlasticLocalization.Name.UndeletingOneRepository :
                    PlasticLocalization.Name.UndeletingRepositories,
                repositoryNames));

            if (!GuiMessage.ShowYesNoQuestion(
                    PlasticLocalization.GetString(PlasticLocalization.Name.UndeleteRepositoryTitle),
                    PlasticLocalization.GetString(PlasticLocalization.Name.UndeleteRepositoryConfirmText, repositoryNames)))
            {
                mProgressControls.HideProgress();
                return;
            }

            TrackFeatureUseEvent.For(
                repInfos[0].GetRepSpec(),
                "undelete repository");

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // Restores each repository in turn. The first failure stops the loop and is
                    // shown instead of refreshing.
                    foreach (RepositoryInfo repInfo in repInfos)
                    {
                        Plastic.API.UndeleteRepository(repInfo);
                    }
                },
                /*afterOperationDelegate*/ delegate
                {
                    mProgressControls.HideProgress();
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    mRefreshableView.Refresh();
                });
        }

        /// <summary>
        /// Creates a repository and then a workspace. The workspace step starts only from the
        /// after-delegate, and only if repository creation raised no exception.
        /// </summary>
        public void CreateRepositoryAndWorkspace(
            RepositoryCreationData repCreationData,
            WorkspaceCreationData wkCreationData,
            Action<WorkspaceInfo> openAndUpdateWorkspaceDelegate)
        {
            if (!repCreationData.Result)
                return;

            TrackFeatureUseEvent.For(
                RepositorySpec.BuildFromNameAndResolvedServer(
                    repCreationData.RepName, repCreationData.ServerName),
                "create repository");

            mProgressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.CreatingRepository, repCreationData.RepName));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            RepositoryInfo repInfoResult = null;
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    repInfoResult = Plastic.API.CreateRepository(repCreationData.ServerName, repCreationData.RepName);
                },
                /*afterOperationDelegate*/ delegate
                {
                    mProgressControls.HideProgress();
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // Runs after repository creation succeeds, handing progress and the open
                    // callback to CreateWorkspace.
                    CreateWorkspace.ForHomeView(
                        wkCreationData,
                        mProgressControls,
                        openAndUpdateWorkspaceDelegate);
                });
        }

        /// <summary>
        /// Joins the plain repository names with ", " for the delete progress message.
        /// </summary>
        static string GetRepositoryNames(IList<RepositoryInfo> repInfos)
        {
            List<string> repNames = new List<string>(repInfos.Count);
            foreach (RepositoryInfo repInfo in repInfos)
                repNames.Add(repInfo.Name);
            return string.Join(", ", repNames.ToArray());
        }

        /// <summary>
        /// Same joining as GetRepositoryNames, but each name goes through GetDeletedRepoCleanName
        /// for the undelete messages.
        /// </summary>
        static string GetDeletedRepositoryNames(IList<RepositoryInfo> repInfos)
        {
            List<string> repNames = new List<string>(repInfos.Count);
            foreach (RepositoryInfo repInfo in repInfos)
                repNames.Add(RepositoryInfo.GetDeletedRepoCleanName(repInfo));
            return string.Join(", ", repNames.ToArray());
        }

        readonly IRefreshableView mRefreshableView;
        readonly IRepositoriesRefreshableView mRepositoriesView;
        readonly IProgressControls mProgressControls;
        readonly IDeleteRepositoriesListener mDeleteRepositoriesListener;
    }
}
