/*
 * Declares the shared enums, setting-name constants and delegates that the GUI uses for menu
 * actions, code review behavior, product flavor, shelving, startup sequences, view types and
 * workspace events.
 */
using Codice.CM.Common;

namespace PlasticGui
{
    /// <summary>
    /// Members are numbered implicitly in declaration order, from Checkin = 0 to JumpToSelection =
    /// 23.
    /// </summary>
    public enum MainMenuAction
    {
        Checkin,
        Merge,
        CreateBranch,
        CreateLabel,
        SwitchTo,
        CreateRepository,
        CreateWorkspace,
        Refresh,
        NewFile,
        NewDirectory,
        Save,
        Close,
        Undo,
        Redo,
        Cut,
        Copy,
        Paste,
        Delete,
        SelectAll,
        Find,
        FindNext,
        FindPrevious,
        UseSelection,
        JumpToSelection
    }

    /// <summary>
    /// Stored in a byte; only Ask is numbered explicitly, so CreateAndOpenInDesktop is 1 and
    /// RequestFromUnityCloud is 2.
    /// </summary>
    public enum NewCodeReviewBehavior : byte
    {
        Ask = 0,
        CreateAndOpenInDesktop,
        RequestFromUnityCloud
    }

    public enum PlasticFlavor
    {
        Plastic,
        Gluon
    }

    /// <summary>
    /// Nine of these values match ViewType member names, but they are separate strings, so renaming
    /// a ViewType member does not change them.
    /// </summary>
    public static class SettingSerializationName
    {
        public const string ATTRIBUTES_VIEW_NAME = "AttributesView";
        public const string BRANCHES_VIEW_NAME = "BranchesView";
        public const string BRANCH_EXPLORER_VIEW_NAME = "BranchExplorerView";
        public const string BROWSE_REPOSITORY_SPLIT_VIEW_NAME = "BrowseRepositorySplitView";
        public const string CHANGESETS_VIEW_NAME = "ChangesetsView";
        public const string CREATE_BRANCH_DIALOG_NAME = "CreateBranchDialog";
        public const string CHECKIN_VIEW_NAME = "CheckinView";
        public const string DIFF_TOOLS_TABLE_NAME = "DiffToolsTable";
        public const string ITEMS_SPLIT_VIEW_NAME = "ItemsSplitView";
        public const string LABELS_VIEW_NAME = "LabelsView";
        public const string MERGE_REQUESTS_VIEW_NAME = "MergeRequestsView";
        public const string MERGE_TOOLS_TABLE_NAME = "MergeToolsTable";
        public const string PENDING_CHANGES_VIEW_NAME = "PendingChangesView";
        public const string WORKSPACE_EXPLORER_VIEW_NAME = "WorkspaceExplorerView";
    }

    /// <summary>
    /// Bit flags that combine: UndoShelvedChanges | ThrowOnError is 3, and None (0) means neither.
    /// </summary>
    [System.Flags]
    public enum ShelveOptions
    {
        None = 0,
        UndoShelvedChanges = 1,
        ThrowOnError = 2
    }

    public enum StartupSequenceType
    {
        DistributedCloudProject,
        StartNewTeamProject,
        JoinTeamProject
    }

    /// <summary>
    /// Numbered implicitly from None = 0, so PendingChangesView is 15; inserting a member shifts
    /// the value of every later one.
    /// </summary>
    public enum ViewType
    {
        None,
        ChangesetsView,
        AttributesView,
        MergeRequestsView,
        ReviewsView,
        MergeRequestsNeedsMyReview,
        MergeRequestsOpenedByMe,
        HomeView,
        BranchesListPopup,
        BranchesView,
        BranchExplorerView,
        HistoryView,
        AnnotateView,
        ItemsView,
        LabelsView,
        PendingChangesView,
        RepositoriesView,
        ShelvesView,
        LocksView,
        BrowseRepositoryView,
        WorkspacesView,
        CloudView,
        SyncView,
        MergeView,
        MergeRequestWindow,
        LinkedTasksView,
        DiffWindow,
        MethodHistoryView,
        WorkspaceExplorerView,
        WorkspaceConfigurationView,
        CheckinView,
        IncomingChangesView,
        SearchView,
        UndeleteView
    }

    /// <summary>
    /// Receives the repository and the id of the changeset that the operation created.
    /// </summary>
    public delegate void SuccessOperationDelegateForCreatedChangeset(
        RepositorySpec repSpec,
        long createdChangesetId);

    public delegate void WorkspaceChangedDelegate(
        WorkspaceInfo oldWk, WorkspaceInfo newWk);

    public delegate void WorkspaceDelegate(WorkspaceInfo workspace);

    /// <summary>
    /// Passes the previous name as a string together with the renamed workspace's info.
    /// </summary>
    public delegate void WorkspaceRenamedDelegate(
        string oldName, WorkspaceInfo workspace);

    public delegate void WorkspacesRefresh();
}
