/*
 * Declares the contracts between GUI views and the code that drives them: config persistence,
 * dialog closing, table and tree filling, progress reporting, view refreshing, view switching and
 * the workspace window. Tree models are walked through IPlasticTree, whose nodes expose their
 * parent and children through IPlasticTreeNode, and a view implementing IPlasticTree<T> is handed
 * such a model to fill. IWorkspaceWindow groups Show, Refresh and End progress calls per
 * operation, and it tracks views through RegisterView and UnregisterView. Several small interfaces
 * differ only in the object passed to RefreshAndSelect.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Codice.CM.Common;

namespace PlasticGui
{
    public interface IPlasticConfigAPI
    {
        void SaveDefaultWorkspace(string wkPath);
        void SaveDefaultWorkspaceRoot(string wkPath);
        void SaveLastOpenedWorkspace(string wkPath);
        void CreateSyncView(
            string syncViewName,
            RepositorySpec source,
            RepositorySpec target);
        List<WorkspaceWindow.Sync.SyncView> ReadSyncViews();
        string GetClientConfServer();
    }

    public interface IPlasticDialogCloser
    {
        void CloseDialog();
    }

    public interface IPlasticTable<T>
    {
        /// <summary>
        /// Entries arrive as an IList&lt;T&gt; and the rows to select as a List&lt;T&gt;; the
        /// filter here is a plain string, unlike the Filter object that trees receive.
        /// </summary>
        void FillEntriesAndSelectRows(
            IList<T> entries,
            List<T> entriesToSelect,
            string currentFilter);
    }

    public interface IPlasticTree
    {
        int GetNodesCount();

        IEnumerable<IPlasticTreeNode> GetNodes();

        /// <summary>
        /// Filtering takes a Filter object together with the names of the columns it applies to.
        /// </summary>
        void Filter(Filter filter, List<string> columnNames);
    }

    public interface IPlasticTreeNode
    {
        int GetChildrenCount();

        /// <summary>
        /// GetParent lets code climb from a node toward the root, the opposite direction to
        /// GetChildren.
        /// </summary>
        IPlasticTreeNode GetParent();

        IEnumerable<IPlasticTreeNode> GetChildren();
    }

    public interface IPlasticTreeNodeKey
    {
        string GetKey();
    }

    public interface IPlasticTree<T>
    {
        /// <summary>
        /// Receives the whole tree model rather than a flat list, plus the nodes to select once the
        /// view is filled.
        /// </summary>
        void FillItemsAndSelectRows(
            IPlasticTree treeModel,
            List<IPlasticTreeNode> itemsToSelect,
            Filter currentFilter);
    }

    public interface IPreferencesView
    {
        bool SavePreferences();
    }

    public interface IProgressControls
    {
        void ShowProgress(string message);

        void HideProgress();

        void ShowNotification(string message);

        void ShowError(string message);

        void ShowWarning(string message);

        void ShowSuccess(string message);
    }

    public interface IProgressOperationHandler
    {
        bool CheckOperationInProgress();
    }

    public interface IQueryRefreshableView
    {
        /// <summary>
        /// Refreshes and selects by repository object; IRepositoriesRefreshableView and
        /// IWorkspacesRefreshableView repeat this shape for RepositoryInfo and WorkspaceInfo.
        /// </summary>
        void RefreshAndSelect(RepObjectInfo repObj);
    }

    public interface IRecalculateLayoutView
    {
        void RecalculateLayout();
    }

    public interface IRefreshView
    {
        void ForType(ViewType viewType);
    }

    public interface IRefreshableView
    {
        void Refresh();
    }

    public interface IRepositoriesRefreshableView
    {
        void RefreshAndSelect(RepositoryInfo repInfo);
    }

    public interface IResolveChangeset
    {
        ChangesetInfo GetChangesetInfo(RepositorySpec repSpec, long csetId);
        /// <summary>
        /// Takes a batch of changeset ids within one repository, unlike GetChangesetInfo, which
        /// takes a single id.
        /// </summary>
        void ResolveChangesetsIfNeeded(RepositorySpec repSpec, List<long> csetIds);
        void Clear();
    }

    public interface IShelvePendingChangesQuestionerBuilder
    {
        Codice.Client.Commands.IShelvePendingChangesQuestioner Get();
    }

    public interface ITreeSortable
    {
        void Sort(string key, bool bAscending);
    }

    public interface IViewSwitcher
    {
        /// <summary>
        /// ShowView switches by ViewType and the other Show methods are dedicated shortcuts;
        /// ShowSyncView takes the name of the sync view to select.
        /// </summary>
        void ShowView(ViewType viewType);
        void ShowPendingChanges();
        void ShowShelvesView();
        void ShowSyncView(string syncViewToSelect);
        void ShowBranchExplorerView();
        IMergeView GetMergeView();
        bool IsIncomingChangesView();
        void DisableMergeView();
        void CloseMergeView();
    }

    public interface IWorkingObjectRefreshableView
    {
        void Refresh(WorkingObjectInfo workingObjectInfo);
    }

    public interface IWorkspaceWindow
    {
        void RefreshView(ViewType viewType);

        void RefreshWorkingObjectViews(WorkingObjectInfo workingObjectInfo);

        void UpdateTitle();

        bool IsOperationInProgress();

        bool CheckOperationInProgress();

        /// <summary>
        /// Update, checkin, replication and generic progress each come as a Show call and an End
        /// call. Checkin, replication and generic progress also get a Refresh call in between,
        /// while update progress receives an UpdateNotifier instead.
        /// </summary>
        void ShowUpdateProgress(
            string title, Codice.Client.BaseCommands.UpdateNotifier notifier);

        void EndUpdateProgress();

        void ShowCheckinProgress();

        void EndCheckinProgress();

        void RefreshCheckinProgress(
            Codice.Client.Commands.CheckIn.CheckinStatus checkinStatus,
            Codice.Client.BaseCommands.BuildProgressSpeedAndRemainingTime.ProgressData progressState);

        bool HasCheckinCancelled();

        void ShowReplicationProgress(
            WorkspaceWindow.Replication.IReplicationOperation replicationOperation);

        /// <summary>
        /// Reports the branch being replicated, its status and a current and total count, for
        /// example 3 of 10.
        /// </summary>
        void RefreshReplicationProgress(
            WorkspaceWindow.Replication.BranchReplicationData replicationData,
            Codice.CM.Common.Replication.ReplicationStatus replicationStatus,
            int current,
            int total);

        void EndReplicationProgress(Codice.CM.Common.Replication.ReplicationStatus replicationStatus);

        void ShowProgress();

        void ShowProgress(
            WorkspaceWindow.IProgressOperation progressOperation);

        void RefreshProgress(WorkspaceWindow.ProgressData progressData);

        void EndProgress();

        /// <summary>
        /// Asks for the encryption password of the given server and returns the dialog's data.
        /// </summary>
        EncryptionConfigurationDialogData
            RequestEncryptionPassword(string server);

        /// <summary>
        /// Register and Unregister take the same four arguments: a view type, its disposable and
        /// its two refresh interfaces. GetRegisteredViews hands the views back as IDisposable.
        /// </summary>
        void RegisterView(
            ViewType type,
            IDisposable disposable,
            IRefreshableView refreshable,
            IWorkingObjectRefreshableView workingObjectRefreshableView);

        void UnregisterView(
            ViewType type,
            IDisposable disposable,
            IRefreshableView refreshable,
            IWorkingObjectRefreshableView workingObjectRefreshableView);

        List<IDisposable> GetRegisteredViews();
    }

    public interface IWorkspacesRefreshableView
    {
        void RefreshAndSelect(WorkspaceInfo wkInfo);
    }
}
