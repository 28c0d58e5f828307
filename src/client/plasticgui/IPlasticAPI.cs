/*
 * Gathers into one interface the operations the GUI layer needs. These cover workspaces,
 * repositories, users and security, branches, labels and changesets, updates and switches, diffs,
 * shelves, attributes, code reviews, locks and cloud-drive workspaces. Most members are anchored
 * on one of three things: a WorkspaceInfo, a RepositorySpec or RepositoryInfo, or a server name
 * string paired with a RepId. Many operations come as overload sets that differ only in which
 * anchor identifies the target. Extra results are reported through out parameters in several
 * members, and an implementation has to assign these before returning.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.BranchExplorer;
using Codice.Client.BaseCommands.BranchExplorer.ExplorerTree;
using Codice.Client.BaseCommands.BranchExplorer.Layout;
using Codice.Client.BaseCommands.Config;
using Codice.Client.BaseCommands.Differences;
using Codice.Client.BaseCommands.Submodules;
using Codice.Client.BaseCommands.IssueTracker;
using Codice.Client.Commands;
using Codice.Client.Commands.CheckIn;
using Codice.Client.Commands.WkTree;
using Codice.Client.Commands.Xlinks;
using Codice.Client.Common;
using Codice.Client.Common.Config;
using Codice.Client.Common.GameUI;
using Codice.Client.GameUI.Checkin;
using Codice.Client.IssueTracker;
using Codice.CM.Common;
using PlasticGui.Diff;
using static PlasticGui.Gluon.WorkspaceWindow.CheckIncomingChanges;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.BranchExplorer;
using PlasticGui.WorkspaceWindow.Diff;
using PlasticGui.WorkspaceWindow.Home.Repositories;
using PlasticGui.WorkspaceWindow.Home.Workspaces;
using PlasticGui.WorkspaceWindow.Replication;
using Codice.Utils;


namespace PlasticGui
{
    /// <summary>
    /// Interface members are implicitly public and abstract, so every implementing class must
    /// supply all of them. Adding, removing or changing a member here therefore changes the
    /// contract for every implementation and every caller at once.
    /// </summary>
    public interface IPlasticAPI
    {
        SEIDWorkingMode GetWorkingMode(string server);
        /// <summary>
        /// Returns void, so a rejected user or password has no return value to report it. The mode
        /// argument has the same type that GetWorkingMode returns for a server.
        /// </summary>
        void CheckCredentials(string server, SEIDWorkingMode mode, string user, string password);
        /// <summary>
        /// This and the next member share the same path-to-WorkspaceInfo signature, so callers
        /// choose between them by name alone.
        /// </summary>
        WorkspaceInfo GetWorkspaceFromPath(string wkPath);
        WorkspaceInfo GetWorkspaceFromPathOnCache(string wkPath);
        WorkspaceInfo GetWorkspaceFromId(Guid wkId);
        /// <summary>
        /// Lists every workspace in two shapes: a list of WorkspaceGuiEntry here and a
        /// WorkspaceInfo array in the next member.
        /// </summary>
        List<WorkspaceGuiEntry> GetAllWorkspaces();
        WorkspaceInfo[] GetAllWorkspacesArray();
        WorkspaceInfo AddExistingWorkspace(string path);
        WebadminAddress GetServerWebPortAndProtocol(string server);
        /// <summary>
        /// Every overload takes bFilterDeleted. The single-argument form has no server parameter,
        /// and the three-argument forms narrow the listing by a RepositoryType or a ServerProfile.
        /// </summary>
        List<RepositoryInfo> GetAllRepositories(bool bFilterDeleted);
        List<RepositoryInfo> GetAllRepositories(string server, bool bFilterDeleted);
        List<RepositoryInfo> GetAllRepositories(string server, bool bFilterDeleted, RepositoryType type);
        List<RepositoryInfo> GetAllRepositories(string server, bool bFilterDeleted, ServerProfile profile);
        ResolvedUser GetCurrentUser(string server);
        /// <summary>
        /// ResolveUserNamesOnServer and GetUserNames have identical parameter and return types, so
        /// only their names tell them apart. GetUserName is the single-SEID form and returns a
        /// plain string.
        /// </summary>
        List<ResolvedUser> ResolveUserNamesOnServer(string server, List<SEID> seids);
        string GetUserName(string server, SEID seid);
        List<ResolvedUser> GetUserNames(string server, List<SEID> seids);
        /// <summary>
        /// Users, groups and security members are each queried with a serverSideFilter string and
        /// returned as SecurityMember arrays.
        /// </summary>
        SecurityMember[] GetUsers(string server, string serverSideFilter);
        SecurityMember[] GetGroups(string server, string serverSideFilter);
        SecurityMember[] GetSecurityMembers(string server, string serverSideFilter);
        /// <summary>
        /// solveGroupMembersRecursively is passed straight to the implementation and chooses
        /// between direct and recursive membership of groupName.
        /// </summary>
        SecurityMember[] GetGroupMembers(string server, string groupName, bool solveGroupMembersRecursively);
        SecurityMember GetSecurityMemberFromName(string server, string name);
        /// <summary>
        /// isGroup tells the lookup whether name refers to a group or a user.
        /// </summary>
        SEID GetSeidFromName(string server, string name, bool isGroup);
        /// <summary>
        /// Both sign-in URL requests take a caller-supplied Guid alongside the server.
        /// </summary>
        OidcSignInInfo GetOidcSignInUrl(string server, Guid state);
        SamlSignOnInfo GetSamlSignInUrl(string server, Guid id);
        RepositorySpec GetRepositorySpec(WorkspaceInfo wkInfo);
        /// <summary>
        /// Two bool probes that report reachability and existence without throwing for a negative
        /// answer.
        /// </summary>
        bool CheckServerConnection(string repServer);
        bool CheckRepositoryExists(string repServer, string repName);
        /// <summary>
        /// Create and Rename return a RepositoryInfo, while Undelete and Remove return nothing and
        /// take the existing RepositoryInfo.
        /// </summary>
        RepositoryInfo CreateRepository(string repServer, string repName);
        void UndeleteRepository(RepositoryInfo repInfo);
        RepositoryInfo RenameRepository(RepositoryInfo repInfo, string newName);
        void RemoveRepository(RepositoryInfo repInfo);
        WorkspaceInfo CreateWorkspace(string wkPath, string wkName, string repName);
        /// <summary>
        /// Pairs with WaitUntilDynamicWorkspaceIsMounted below, which takes the WorkspaceInfo
        /// returned here together with a maximum wait time.
        /// </summary>
        WorkspaceInfo CreateDynamicWorkspace(string wkPath, string wkName, string repName);
        /// <summary>
        /// Returns void, so running out of maxWaitTime has no return value to report it.
        /// </summary>
        void WaitUntilDynamicWorkspaceIsMounted(WorkspaceInfo wkInfo, TimeSpan maxWaitTime);
        /// <summary>
        /// Builds a workspace from a RepositorySpec alone, with no path or name supplied by the
        /// caller.
        /// </summary>
        WorkspaceInfo CreateTemporaryWorkspace(RepositorySpec repSpec);
        WorkspaceInfo RenameWorkspace(WorkspaceInfo wkInfo, string newName);
        void RemoveWorkspace(WorkspaceInfo wkInfo);
        /// <summary>
        /// FindQuery runs the same query string against a workspace, a RepositoryInfo or a
        /// RepositorySpec, depending on the overload.
        /// </summary>
        QueryResult FindQuery(WorkspaceInfo wkInfo, string query);
        QueryResult FindQuery(RepositoryInfo repInfo, string query);
        QueryResult FindQuery(RepositorySpec repSpec, string query);
        /// <summary>
        /// Returns a HashSet, so each Guid appears at most once in the result however many objects
        /// match the condition.
        /// </summary>
        HashSet<Guid> FindGuids(RepositorySpec repSpec, WorkspaceInfo wkInfo, string condition, ObjectType objectType);
        /// <summary>
        /// SwitchWorkspaceSelector takes an array of entries and returns a string. SetSelector
        /// takes the selector text directly, with SetSelectorFlags.
        /// </summary>
        string SwitchWorkspaceSelector(WorkspaceInfo wkInfo, SwitchToSelectorEntry[] entries);
        void SetSelector(WorkspaceInfo wkInfo, string selector, SetSelectorFlags flags);
        bool IsFsReaderWatchLimitReached(WorkspaceInfo wkInfo);
        /// <summary>
        /// The two GetChanges overloads differ in scope and result. This one limits the query to
        /// basePaths and returns a plain ChangeInfo list. The next takes MovedMatchingOptions and
        /// returns a WorkspaceStatusResult.
        /// </summary>
        List<ChangeInfo> GetChanges(WorkspaceInfo wkInfo, List<string> basePaths, WorkspaceStatusOptions options);
        WorkspaceStatusResult GetChanges(WorkspaceInfo wkInfo, WorkspaceStatusOptions options, MovedMatchingOptions matchingOptions);
        /// <summary>
        /// allowedChangesPerUnit is a double passed through to the matching search for path.
        /// </summary>
        List<ChangeInfo> SearchMatches(WorkspaceInfo wkInfo, string path, double allowedChangesPerUnit);
        bool IsIncomingChangesInProgress(WorkspaceInfo wkInfo);
        /// <summary>
        /// The full check-in operation is created without arguments. The partial form is bound at
        /// creation to a workspace, a progress object and the bKeepLock and bShelve flags.
        /// </summary>
        ICheckinOperation CreateCheckInOperation();
        IPartialCheckinOperation CreatePartialCheckinOperation(
            WorkspaceInfo wkInfo, CheckinProgress progress, bool bKeepLock, bool bShelve);
        /// <summary>
        /// checkouts is an out parameter, so the implementation must assign it on every normal
        /// return, even when nothing was checked out.
        /// </summary>
        WkAddResult Add(WorkspaceInfo wkInfo, string[] paths, AddOptions options, out IList checkouts);
        /// <summary>
        /// Checkout with and without CheckoutModifiers; the shorter form has no way to pass
        /// modifiers.
        /// </summary>
        WkCheckoutResult Checkout(WorkspaceInfo wkInfo, string[] paths);
        WkCheckoutResult Checkout(WorkspaceInfo wkInfo, string[] paths, CheckoutModifiers options);
        /// <summary>
        /// localPathsToInclude is a list separate from the paths array, and both are passed to the
        /// shelve.
        /// </summary>
        CheckinResult ShelveChanges(
            WorkspaceInfo wkInfo, string[] paths, string comment, List<string> localPathsToInclude);
        /// <summary>
        /// skippedLocks is a list handed in by the caller alongside the paths whose shelved changes
        /// are undone.
        /// </summary>
        void UndoShelvedChanges(WorkspaceInfo wkInfo, List<string> paths, List<string> skippedLocks);
        /// <summary>
        /// Three UndoCheckout overloads exist: this one, one adding UndoCheckoutModifiers, and one
        /// further down taking IList paths plus skippedLocks instead of an ICmdNotifier.
        /// </summary>
        void UndoCheckout(WorkspaceInfo wkInfo, string[] paths, ICmdNotifier notifier);
        void UndoCheckout(WorkspaceInfo wkInfo, string[] paths, ICmdNotifier notifier, UndoCheckoutModifiers flags);
        /// <summary>
        /// Returns an EnumRevisionType, which the caller gets back after requesting the change to
        /// type.
        /// </summary>
        EnumRevisionType ChangeRevisionType(WorkspaceInfo wkInfo, string path, EnumRevisionType type);
        /// <summary>
        /// Errors come back as a list of ErrorMessage rather than as a single failure. The
        /// xMergeLauncher is the tool launcher supplied for the merge work.
        /// </summary>
        List<ErrorMessage> ApplyPartialShelveset(
            WorkspaceInfo wkInfo, ChangesetInfo shelveInfo, IToolLauncher xMergeLauncher, UpdateProgress updateProgress);
        void UndoCheckout(WorkspaceInfo wkInfo, IList<string> paths, IList<string> skippedLocks,
            UndoCheckoutModifiers flags);
        /// <summary>
        /// typesToApply limits which kinds of change from the changes list are applied, under the
        /// chosen LocalChangesApplierMode.
        /// </summary>
        LocalChangesApplierResult ApplyLocalChanges(
            WorkspaceInfo wkInfo,
            List<ChangeInfo> changes,
            LocalChangesApplierMode applierMode,
            ChangeTypes typesToApply);
        /// <summary>
        /// The two-argument form has no bRecurse parameter. GetWorkspaceTreeNode has the same
        /// two-argument signature as GetWorkspaceTree, so only the name distinguishes them.
        /// </summary>
        WorkspaceTreeNode GetWorkspaceTree(WorkspaceInfo wkInfo, string path);
        WorkspaceTreeNode GetWorkspaceTree(WorkspaceInfo wkInfo, string path, bool bRecurse);
        WorkspaceTreeNode GetWorkspaceTreeNode(WorkspaceInfo wkInfo, string path);
        /// <summary>
        /// Identified by server name and RepId rather than a RepositorySpec. The object is
        /// addressed by objId together with its ObjectType.
        /// </summary>
        IList<RevisionMerge> GetRevisionMerges(string serverName, RepId repId, long objId, ObjectType type, MergeChangeType changeType);
        void DeleteLabel(RepositorySpec repSpec, MarkerInfo labelInfo);
        void MoveChangeset(RepositorySpec repSpec, ChangesetInfo csetInfo, BranchInfo dstBrInfo);
        /// <summary>
        /// Unlike DeleteLabel, which is void, DeleteChangeset returns a bool result.
        /// </summary>
        bool DeleteChangeset(RepositorySpec repSpec, ChangesetInfo changesetInfo);
        MarkerInfo RenameLabel(WorkspaceInfo wkInfo, RepositorySpec repSpec, MarkerInfo labelInfo, string newName);
        /// <summary>
        /// bReplaced is an out parameter and must be assigned whatever the bool result is.
        /// </summary>
        bool IsCopied(WorkspaceInfo wkInfo, string path, out bool bReplaced);
        bool CheckLabelExists(RepositorySpec repSpec, MarkerInfo mkInfo);
        /// <summary>
        /// The label is placed on the changeset number given; the result is the MarkerInfo of the
        /// new label.
        /// </summary>
        MarkerInfo MkLabel(RepositorySpec repSpec, string labelName, long changeset, string comment);
        /// <summary>
        /// Returns a non-generic IList, so callers must cast its elements themselves.
        /// </summary>
        IList MkLabelInAllXlinkedRepositories(
            IList<ClientXlink> targetXlinks, string labelName, string comment);
        void ApplyLabelToWorkspace(WorkspaceInfo wkInfo, RepositorySpec repSpec, MarkerInfo labelInfo);
        /// <summary>
        /// GetMainBranch resolves from either a RepositorySpec or a WorkspaceInfo.
        /// </summary>
        BranchInfo GetMainBranch(RepositorySpec repSpec);
        BranchInfo GetMainBranch(WorkspaceInfo wkInfo);
        /// <summary>
        /// Hide and unhide come in two forms. These take BranchInfo objects across a list of
        /// RepositorySpecs. The ById forms below take long branch ids within a single
        /// RepositorySpec.
        /// </summary>
        void HideBranches(IList<RepositorySpec> repSpecs, IList<BranchInfo> branchInfos);
        void UnhideBranches(IList<RepositorySpec> repSpecs, IList<BranchInfo> branchInfos);
        void HideBranchesById(RepositorySpec repSpec, List<long> branchIds);
        void UnhideBranchesById(RepositorySpec repSpec, List<long> branchIds);
        /// <summary>
        /// Takes both the workspace and the RepositorySpec of the branch, plus DeleteBranchOptions.
        /// </summary>
        void DeleteBranch(
            WorkspaceInfo wkInfo,
            RepositorySpec repSpec,
            BranchInfo branchInfo,
            DeleteBranchOptions deleteBranchOptions);
        bool WorkspaceHasChanges(WorkspaceInfo wkInfo);
        ChangesetInfo GetChangesetInfoFromId(WorkspaceInfo wkInfo, long csId);
        /// <summary>
        /// Returns the loaded changeset as a bare long id. GetChangesetInfoFromId above turns such
        /// an id into a ChangesetInfo.
        /// </summary>
        long GetLoadedChangeset(WorkspaceInfo wkInfo);
        /// <summary>
        /// Returns a BranchInfo for the renamed branch, so callers have a result object after
        /// renaming.
        /// </summary>
        BranchInfo RenameBranch(
            WorkspaceInfo wkInfo, RepositorySpec repSpec, BranchInfo branchInfo, string newName);
        /// <summary>
        /// Branch lookups are offered by full name, by Guid, by long id, and in batches by id list.
        /// bGetGuids on the batch form is passed through with the request.
        /// </summary>
        BranchInfo GetBranchInfo(RepositorySpec repSpec, string fullBranchName);
        ChangesetInfo GetChangesetInfoFromId(RepositorySpec repSpec, long csId);
        ChangesetInfo GetChangesetInfoFromId(RepositoryInfo repInfo, long csId);
        BranchInfo GetBranchInfo(RepositorySpec repSpec, Guid brGuid);
        BranchInfo GetBranchInfo(RepositoryInfo repInfo, long brId);
        List<BranchInfo> GetBranchInfos(RepositorySpec repSpec, List<long> ids);
        List<BranchInfo> GetBranchInfos(RepositoryInfo repInfo, List<long> ids, bool bGetGuids);
        /// <summary>
        /// Markers are looked up either by numeric id or by name within a RepositorySpec.
        /// </summary>
        MarkerInfo GetMarkerInfo(RepositorySpec repSpec, long markerId);
        MarkerInfo GetMarkerInfoByName(RepositorySpec repSpec, string markerName);
        ChangesetInfo GetChangesetInfo(RepositorySpec repSpec, Guid csetGuid);
        /// <summary>
        /// Batch form taking a list of changeset ids and returning a list of ChangesetInfo.
        /// </summary>
        List<ChangesetInfo> GetChangesetInfos(RepositorySpec repSpec, List<long> csetIds);

        /// <summary>
        /// Takes a RepObjectInfo, so one member serves any repository object that type covers.
        /// </summary>
        void UpdateObjectComment(RepositorySpec repSpec, RepObjectInfo repObject, string newComment);
        IList<Codice.CM.Common.Replication.ReplicationSourceInfo> GetReplicationSources(
             RepositorySpec repSpec, RepObjectInfo repObject);
        /// <summary>
        /// Compares a source and a destination repository under a BranchesFilter and returns the
        /// serialized sync status.
        /// </summary>
        Codice.CM.Common.Serialization.Replication.SerializedReplicationSyncStatus GetReplicationSyncStatus(
             RepositoryInfo sourceRepository,
             RepositoryInfo destinationRepository,
             Codice.CM.Common.Replication.BranchesFilter filter);
        /// <summary>
        /// Returns void; the outcome of the replica run has no return value here.
        /// </summary>
        void RunReplica(
             Codice.Client.BaseCommands.Replication.DirectReplicationOperation operation,
             BranchReplicationData replicationData);
        /// <summary>
        /// Maps a numeric object id to its Guid. GetChangesetGuid below does the same for
        /// changesets specifically.
        /// </summary>
        Guid GetObjectGuid(RepositorySpec repSpec, long objectId);

        /// <summary>
        /// MkBranch creates from a full branch name and a changeset id. The CreateChildBranch
        /// overloads create under a parent BranchInfo, either at a given changeset or without one.
        /// </summary>
        BranchInfo MkBranch(RepositorySpec repSpec, string fullBranchName, long changeset, string comment);
        bool CheckBranchExists(RepositorySpec repSpec, BranchInfo brInfo);
        /// <summary>
        /// This overload takes a workspace and a title, where the others take a RepositorySpec with
        /// a name and optionally a comment.
        /// </summary>
        BranchInfo CreateChildBranch(
            WorkspaceInfo wkInfo, BranchInfo branchInfo, string title);
        BranchInfo CreateChildBranch(
            RepositorySpec repSpec, BranchInfo parentBranchInfo, string name, string comment);
        BranchInfo CreateChildBranchFromChangeset(
            RepositorySpec repSpec, BranchInfo parentBranchInfo, long changeset, string name);
        BranchInfo CreateChildBranchFromChangeset(
            RepositorySpec repSpec, BranchInfo parentBranchInfo, long changeset, string name, string comment);
        /// <summary>
        /// Both members take task ids as strings. MarkTaskAsOpen also takes an assignee and returns
        /// nothing, while LoadTasks returns PlasticTask objects.
        /// </summary>
        void MarkTaskAsOpen(IPlasticIssueTrackerExtension extension, List<string> taskIds, string assignee);
        List<PlasticTask> LoadTasks(IPlasticIssueTrackerExtension extension, List<string> taskIds);
        /// <summary>
        /// The issue tracker is resolved from the global config plus either a RepositorySpec or a
        /// WorkspaceInfo.
        /// </summary>
        IIssueTrackerExtension GetIssueTracker(IGlobalConfig globalConfig, RepositorySpec mRepSpec);
        IIssueTrackerExtension GetIssueTracker(IGlobalConfig globalConfig, WorkspaceInfo wkInfo);
        IPlasticIssueTrackerExtensionFactory GetExtensionFactoryFromConfigLoader(
            ExtensionConfigurationLoader configLoader, WorkspaceInfo wkInfo);
        /// <summary>
        /// Configuration is read either for all repositories on a server or for a single
        /// RepositorySpec, always for a named issue tracker.
        /// </summary>
        IssueTrackerConfiguration GetAllReposIssueTrackerConfig(
            IGlobalConfig globalConfig, string serverName, string issueTrackerName);
        IssueTrackerConfiguration GetSingleRepoIssueTrackerConfig(
            IGlobalConfig globalConfig, RepositorySpec repSpec, string issueTrackerName);
        /// <summary>
        /// Update is addressed by a path string, while UpdateToLatest below is addressed by a
        /// WorkspaceInfo. Both accept a merge controller and a notifier and return an
        /// IUpdateResult.
        /// </summary>
        IUpdateResult Update(
            string path,
            UpdateFlags flags,
            IRunMergeDuringUpdate mergeController,
            ICmdNotifier notifier);
        IUpdateResult UpdateToLatest(
            WorkspaceInfo wkInfo,
            UpdateFlags flags,
            IRunMergeDuringUpdate mergeController,
            ICmdNotifier notifier);
        /// <summary>
        /// dirs and files are non-generic ILists, and the result is too, so element types are not
        /// checked at compile time.
        /// </summary>
        IList SelectiveUpdate(
            WorkspaceInfo wkInfo,
            UpdateFlags flags,
            IList dirs,
            IList files);
        /// <summary>
        /// Errors are returned as a list of ErrorMessage for the given paths.
        /// </summary>
        List<ErrorMessage> PartialUpdate(
            WorkspaceInfo wkInfo,
            List<string> paths);
        /// <summary>
        /// Returns the nested Action type of PendingChangesBeforeSwitchAction for a prospective
        /// selector entry, before the switch itself is made.
        /// </summary>
        PendingChangesBeforeSwitchAction.Action GetPendingChangesActionBeforeSwitch(
            WorkspaceInfo wkInfo, SwitchToSelectorEntry newSelectorEntry, ICmdNotifier notifier);
        /// <summary>
        /// The SwitchTo overloads share a notifier and a genUpdateReport flag and return an
        /// IUpdateResult. SwitchToChangeset takes the branch as well as the changeset.
        /// </summary>
        IUpdateResult SwitchToBranch(
            WorkspaceInfo wkInfo, RepositorySpec repSpec, BranchInfo brInfo, ICmdNotifier notifier, bool genUpdateReport);
        IUpdateResult SwitchToChangeset(
            WorkspaceInfo wkInfo, RepositorySpec repSpec,
            BranchInfo brInfo, ChangesetInfo csInfo,
            ICmdNotifier notifier, bool genUpdateReport);
        IUpdateResult SwitchToLabel(
            WorkspaceInfo wkInfo, RepositorySpec repSpec,
            MarkerInfo labelInfo, ICmdNotifier notifier, bool genUpdateReport);
        /// <summary>
        /// This SwitchToBranch overload takes no RepositorySpec, notifier or report flag and
        /// returns nothing.
        /// </summary>
        void SwitchToBranch(WorkspaceInfo wkInfo, BranchInfo branchInfo);
        void UpdateCheckoutBranch(WorkspaceInfo wkInfo, BranchInfo branchInfo);
        long GetCurrentChangesetOnWorkspace(WorkspaceInfo wkInfo);
        /// <summary>
        /// Returns pending merge links grouped by MountPoint, as a list per mount. The next member
        /// returns a single in-progress link per mount.
        /// </summary>
        IDictionary<Codice.CM.Common.Mount.MountPoint, IList<Codice.CM.Common.Merge.PendingMergeLink>> GetPendingMergeLinks(WorkspaceInfo wkInfo);
        IDictionary<Codice.CM.Common.Mount.MountPoint, Codice.CM.Common.Merge.PendingMergeLink> GetInProgressMergeLinks(WorkspaceInfo wkInfo);
        bool HasWorkspaceMergeChanges(WorkspaceInfo wkInfo);
        /// <summary>
        /// Single-revision form: one revSpec, symbolic name and default path, plus the file
        /// extension and the current workspace.
        /// </summary>
        DiffInfo GetDiffInfo(
            string revSpec, string symbolicName, string defaultPath, string fileExtension,
            WorkspaceInfo currrentWk);
        /// <summary>
        /// Two-sided form taking matching pairs of revspec, symbolic name and default path with one
        /// shared extension.
        /// </summary>
        DiffInfo GetDiffInfo(
            string revspec1, string revspec2,
            string symbolicName1, string symbolicName2,
            string defaultPath1, string defaultPath2,
            string fileExtension,
            WorkspaceInfo currrentWk);
        DiffInfo GetDiffInfo(WorkspaceInfo wkInfo, ChangeInfo changeInfo);
        /// <summary>
        /// changedForMoved supplies a second ChangeInfo paired with the first when building the
        /// diff.
        /// </summary>
        DiffInfo GetDiffInfo(
            WorkspaceInfo wkInfo, ChangeInfo changeInfo, ChangeInfo changedForMoved);
        DiffInfo GetDiffInfo(WorkspaceInfo wkInfo, Codice.CM.Common.Mount.MountPoint mount, Codice.CM.Common.Merge.Difference diff);
        DiffInfo GetDiffInfo(
            WorkspaceInfo wkInfo, RepositorySpec repSpec,
            RevisionInfo leftRev, RevisionInfo rightRev,
            string leftDefaultPath, string rightDefaultPath);
        /// <summary>
        /// Consumes a DiffInfo built by one of the GetDiffInfo or BuildDiffInfo members and hands
        /// it to the given diff launcher.
        /// </summary>
        void LaunchDifferences(DiffInfo diffInfo, IToolLauncher xDiffLauncher);
        DiffInfo BuildDiffInfoForDiffWithPrevious(
            string revspec2, string symbolicName2, string defaultPath2, string fileExt,
            WorkspaceInfo currentWk);
        /// <summary>
        /// Branch differences with merge tracking, per mount point, or without merge tracking from
        /// an explicit baseCsetId.
        /// </summary>
        List<ClientDiff> GetBranchDifferences(RepositorySpec repSpec, BranchInfo brInfo);
        List<ClientDiff> GetBranchDifferencesForMountPoint(Codice.CM.Common.Mount.MountPointWithPath mount, BranchInfo brInfo);
        List<ClientDiff> GetBranchDifferencesWithoutMergeTracking(
            RepositorySpec repSpec, BranchInfo brInfo, long baseCsetId);
        /// <summary>
        /// commonAncestorId is an out parameter and must be assigned even when the bool result is
        /// false. The handler types match those returned by GetItemHandler and GetBranchHandler for
        /// a server.
        /// </summary>
        bool GetParentBranchCommonAncestorId(
            RepositoryInfo repInfo,
            BranchInfo brInfo,
            Codice.CM.Interfaces.IItemHandler itemHandler,
            Codice.CM.Interfaces.IBranchHandler branchHandler,
            out long commonAncestorId);
        long GetParentChangesetIdForBranch(RepositoryInfo repInfo, BranchInfo brInfo);
        /// <summary>
        /// Single-changeset differences, addressed by RepositorySpec or by a mount point with path.
        /// </summary>
        List<ClientDiff> GetChangesetDifferences(RepositorySpec repSpec, ChangesetInfo csetInfo);
        List<ClientDiff> GetChangesetDifferences(
            Codice.CM.Common.Mount.MountPointWithPath mount, ChangesetInfo csetInfo);
        /// <summary>
        /// Differences between two changesets, given either as ChangesetInfo objects or as long ids
        /// on a RepositoryInfo.
        /// </summary>
        List<ClientDiff> GetChangesetsDifferences(
            RepositorySpec repSpec, ChangesetInfo sourceCsetInfo, ChangesetInfo destinationCsetInfo);
        List<ClientDiff> GetChangesetsDifferences(
            RepositoryInfo repInfo, long sourceCsetId, long destinationCsetId);
        /// <summary>
        /// Working branch and checkout branch are read separately. UpdateCheckoutBranch above sets
        /// the latter.
        /// </summary>
        BranchInfo GetWorkingBranch(WorkspaceInfo wkInfo);
        BranchInfo GetCheckoutBranch(WorkspaceInfo wkInfo);
        /// <summary>
        /// Maps localRevInfo from the local repository to the matching revision in remoteRepSpec.
        /// </summary>
        RevisionInfo GetRemoteRevInfo(
            RepositorySpec localRepSpec,
            RepositorySpec remoteRepSpec,
            RevisionInfo localRevInfo);
        SelectorInformation GetSelectorUserInformation(WorkspaceInfo wkInfo);
        /// <summary>
        /// Restores a removed revision given as RemovedRealizationInfo to restorePath.
        /// UndeleteClientDiff does the same from a diff entry.
        /// </summary>
        void UndeleteRevision(
            RepositorySpec repSpec, RemovedRealizationInfo removed, string restorePath);
        void UndeleteClientDiff(ClientDiffInfo diff, string restorePath);
        /// <summary>
        /// Single and batch revision lookups by numeric id.
        /// </summary>
        RevisionInfo GetRevisionInfo(RepositorySpec repSpec, long revisionId);
        List<RevisionInfo> GetRevisionsInfo(RepositorySpec repSpec, List<long> revisionIds);
        ObjectInfo GetObjectInfoFromSpec(ObjectSpec objectSpec);
        /// <summary>
        /// Move takes one source and one destination per call. DeleteControlled takes a list of
        /// paths and reports through a DeleteProgress.
        /// </summary>
        void Move(WorkspaceInfo wkInfo, string source, string destination, MoveModifiers options);
        void DeleteControlled(
            WorkspaceInfo wkInfo, List<string> paths, DeleteModifiers options,
            DeleteProgress progress);
        bool IsOnChangedTree(WorkspaceInfo wkInfo, string path);
        /// <summary>
        /// Returns a string naming the type of the given Xlink.
        /// </summary>
        string GetXlinkTypeString(Codice.CM.Common.Tree.Xlink xlink);
        /// <summary>
        /// Xlinks come either from a changeset tree in a repository or from the workspace itself.
        /// </summary>
        List<ClientXlink> GetXLinksInChangesetTree(RepositorySpec repSpec, long changesetId);
        List<WorkspaceXlink> GetWorkspaceXLinks(WorkspaceInfo wkInfo);
        List<RepObjectInfo> GetHistory(RepositorySpec repSpec, long itemId);
        ItemHistory GetRevisionHistory(RepositoryInfo repInfo, long itemId);
        /// <summary>
        /// Reverts path to a HistoryRevision. The next member reverts from a ClientDiffInfo and
        /// takes a WorkspaceTreeNode plus the workspace path.
        /// </summary>
        void RevertToThisRevision(
            WorkspaceInfo wkInfo, RepositorySpec repSpec,
            Codice.CM.Common.HistoryRevision revision, string path);
        void RevertToClientDiffRevisions(
            WorkspaceInfo wkInfo,
            ClientDiffInfo clientDiff,
            WorkspaceTreeNode wkNode,
            string workspacePath);
        /// <summary>
        /// Handlers obtained per server here fit the parameters of GetParentBranchCommonAncestorId
        /// above.
        /// </summary>
        Codice.CM.Interfaces.IItemHandler GetItemHandler(string server);
        Codice.CM.Interfaces.IBranchHandler GetBranchHandler(string server);
        RepositoryInfo GetRootRepositoryInfo(WorkspaceInfo wkInfo);
        /// <summary>
        /// Writes revision content to tmpFile. The batch form takes three separate arrays rather
        /// than one array of triples, so nothing in the types keeps their lengths equal.
        /// </summary>
        void GetRevisionDataToFile(RepositorySpec repSpec, HistoryRevision revision, string tmpFile);
        void GetRevisionDataToFile(RepositorySpec repSpec, RevisionInfo revInfo, string tmpFile);
        void GetRevisionDatasToFiles(RepositorySpec[] repSpecs, RevisionInfo[] revInfos, string[] tmpFiles);
        /// <summary>
        /// Both members return replication log entries as arrays, either for one branch or for the
        /// whole repository.
        /// </summary>
        Codice.CM.Common.Replication.ReplicationLogEntryInfo[] GetSortedReplicationLogsFromBranch(
            RepositorySpec repSpec, BranchInfo branchInfo);
        Codice.CM.Common.Replication.ReplicationLogEntryInfo[] GetSortedReplicationLogsFromRepository(
            RepositorySpec repSpec);
        Codice.Client.Common.Xlinks.HumanReadableXlinkDataGenerator GetHumanReadableXlinkDataGenerator();
        Guid GetProjectGuid(RepositorySpec repSpec);
        /// <summary>
        /// Repository info is resolved from a RepositorySpec or from a server name and repository
        /// name.
        /// </summary>
        RepositoryInfo GetRepositoryInfo(RepositorySpec repSpec);
        RepositoryInfo GetRepositoryInfo(string server, string repName);
        /// <summary>
        /// Returns the HashAlgorithmType of a repository identified by server and RepId.
        /// </summary>
        HashAlgorithmType GetRepositoryHashingAlgorithm(
            string server, RepId repId);
        /// <summary>
        /// Reads and writes of client-side preferences take no workspace or server.
        /// </summary>
        bool IsStackTraceEnabled();
        bool IsReadOnlyFilesPreferenceEnabled();
        void SetReadonlyFilesPreference(bool value);
        /// <summary>
        /// Builds a DiffInfo for an added entry of a diff view within a mount point.
        /// </summary>
        DiffInfo GetAddedDiffInfo(
            WorkspaceInfo wkInfo, Codice.CM.Common.Mount.MountPoint mount, DiffViewEntry entry,
            WorkspaceInfo currentWk);
        ChildItem[] GetRevisionChildren(RepositorySpec repSpec, RevisionInfo revInfo);
        Codice.Client.Commands.Tree.TreeChangedNode GetChangedNodeForPath(
            WorkspaceInfo wkInfo, string path);
        /// <summary>
        /// The first member tests whether a Difference is a moved-and-changed one. The second
        /// returns the Difference for the change attached to it.
        /// </summary>
        bool IsMovedChangedDifference(Codice.CM.Common.Merge.Difference diff);
        Codice.CM.Common.Merge.Difference GetChangedForMovedDifference(Codice.CM.Common.Merge.Difference diff);
        /// <summary>
        /// Takes a list of paths and returns a list of strings.
        /// </summary>
        List<string> UndoUnchanged(
            WorkspaceInfo wkInfo, List<string> paths);
        long GetWorkingChangeset(RepositorySpec repSpec, WorkspaceInfo wkInfo);
        /// <summary>
        /// IsBranchEmpty and UpdateBranchHead address the branch by numeric id; the head is set to
        /// changesetId.
        /// </summary>
        bool IsBranchEmpty(RepositorySpec repSpec, long branchId);
        void UpdateBranchHead(RepositorySpec repSpec, long branchId, long changesetId);
        Guid GetChangesetGuid(RepositorySpec repSpec, long changesetId);
        /// <summary>
        /// Tree content is read at a changeset id or at a branch name; bRecurse applies to both.
        /// </summary>
        TreeContent GetTreeContent(
            RepositorySpec repSpec, string path, long changesetId, bool bRecurse);
        TreeContent GetTreeContent(
            RepositorySpec repSpec, string path, string branchName, bool bRecurse);
        LockRule GetLockRule(RepositorySpec repSpec);
        /// <summary>
        /// bDryRun is passed with the new rule text.
        /// </summary>
        void AddLockRule(RepositorySpec repSpec, string newRule, bool bDryRun);
        LicenseData GetLicenseData(string server);
        /// <summary>
        /// The license is sent as raw bytes, while GetLicenseData returns a typed LicenseData.
        /// </summary>
        void SendLicense(string server, byte[] licenseData);
        /// <summary>
        /// Returns the out-of-date items of the workspace as an OutOfDateItems value.
        /// </summary>
        Codice.CM.Common.Update.Partial.OutOfDateItems CalculateOutOfDateItems(WorkspaceInfo wkInfo);
        long GetLoadedRevisionId(WorkspaceInfo wkInfo, RepositorySpec repSpec, long itemId);
        bool IsWorkingChangesetDeleted(WorkspaceInfo wkInfo);
        /// <summary>
        /// Downloads a list of ConfiguredPath entries into the workspace, reporting through
        /// updateProgress.
        /// </summary>
        void DownloadFileFromPath(List<ConfiguredPath> filePaths, WorkspaceInfo wkInfo, UpdateProgress updateProgress);

        /// <summary>
        /// The provider is built from the workspace, a DiffViewManager, a BranchResolver and a
        /// preview generator factory passed by the caller.
        /// </summary>
        IDiffViewerDataProvider GetDiffViewerDataProvider(
            WorkspaceInfo wkInfo,
            DiffViewManager diffViewManager,
            Codice.Client.Common.BranchResolver brResolver,
            IPreviewGeneratorFactory previewGeneratorFactory);
        /// <summary>
        /// Returns void and has no out parameters, so nothing fetched comes back through this
        /// signature. revIds, types and segments are separate arrays.
        /// </summary>
        void GetObjectsData(
            string proxy,
            string server,
            RepositoryInfo repInfo,
            long[] revIds,
            EnumDataType[] types,
            UInt64[] segments);

        bool IsCloud(string server);
        /// <summary>
        /// CleanCredsToSolveCloudOrg takes no arguments, so whatever SetCredsToSolveCloudOrg
        /// records is held by the implementing object between the two calls.
        /// </summary>
        void SetCredsToSolveCloudOrg(string user, string password);
        void CleanCredsToSolveCloudOrg();
        /// <summary>
        /// Takes the server text as typed and returns a server string.
        /// </summary>
        string ResolveServerFromUserInput(string server);
        /// <summary>
        /// genesisOrgIds and slugs are passed as two separate lists.
        /// </summary>
        void SetUnityOrganizationsSlugData(IList<string> genesisOrgIds, IList<string> slugs);
        ShelvedChangesInfo GetShelvedChanges(WorkspaceInfo wkInfo);
        /// <summary>
        /// Returns a long from the shelve performed before a switch.
        /// </summary>
        long ShelvePendingChangesBeforeSwitch(
            WorkspaceInfo wkInfo,
            ICmdNotifier notifier);
        bool HasPendingChangesBeforeShelving(WorkspaceInfo wkInfo);
        /// <summary>
        /// Check-in and shelve take a comment and return a long. ShelvePendingChangesWithOptions
        /// adds ShelveOptions to the plain shelve.
        /// </summary>
        long CheckinPendingChanges(WorkspaceInfo wkInfo, string comment);
        long ShelvePendingChanges(
            WorkspaceInfo wkInfo,
            string comment);
        long ShelvePendingChangesWithOptions(
            WorkspaceInfo wkInfo,
            string comment,
            ShelveOptions options);
        void UpgradeWorkspaceMetadataAfterOrgUnificationNeeded(WorkspaceInfo wkInfo);
        string GetCustomClientMessage(string server);

        /// <summary>
        /// IsGluonWorkspace reads a flag that SetAsGluonWorkspace sets on a workspace.
        /// </summary>
        bool IsGluonWorkspace(WorkspaceInfo wkInfo);
        void SetAsGluonWorkspace(WorkspaceInfo wkInfo);

        ConfigurationTreeNode GetConfigurationTree(WorkspaceInfo wkInfo);
        /// <summary>
        /// bOnlyControlled and the FsReader are passed in with the mount point and path whose
        /// children are listed.
        /// </summary>
        List<ConfigurationTreeNode> GetConfigurationTreeNodeChildren(
            WorkspaceInfo wkInfo, Codice.CM.Common.Mount.MountPoint mount, string path,
            bool bOnlyControlled, FsReader fsReader);
        ConfigurationTreeNode GetLocalConfigurationTree(WorkspaceInfo wkInfo);
        /// <summary>
        /// Takes a CancelToken, so a caller can cancel the status calculation. bSkipPrivate is
        /// passed along with it.
        /// </summary>
        GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.StatusLoader.ICalculatedStatus CalculateConfigurationTreeStatus(
            WorkspaceInfo wkInfo, bool bSkipPrivate, FsReader fsReader, Codice.Utils.CancelToken cancelToken);
        ConfigurationTreeNode GetHeadConfigurationTree(WorkspaceInfo wkInfo);
        Codice.Client.Commands.Tree.TreeChangedNode GetChangesTree(WorkspaceInfo wkInfo);
        /// <summary>
        /// Partial-switch counterpart of GetPendingChangesActionBeforeSwitch, with no selector
        /// entry argument.
        /// </summary>
        PendingChangesBeforeSwitchAction.Action GetPendingChangesActionBeforePartialSwitch(
            WorkspaceInfo wkInfo, ICmdNotifier notifier);
        /// <summary>
        /// Takes both a branch name and a changeset id, and returns the out-of-date items grouped
        /// by mount.
        /// </summary>
        List<Codice.CM.Common.Update.Partial.OutOfDateItemsByMount> SetSelectorAndUpdate(
            WorkspaceInfo wkInfo, string branchName, long changesetId, UpdateProgress progress);
        ICalculateIncomingChanges GetCheckIncomingChangesCalculateIncomingChanges();

        RepositoryServerInfo GetRepositoryServerInfo(string server);

        void UpdateSecuredPath(RepositorySpec repSpec, SecuredPathInfo secPathInfo, long[] newBrIds, Codice.Client.BaseCommands.Acl.AclParams aclParams);
        SecuredPathInfo CreateSecuredPath(RepositorySpec repSpec, string path, string tag, long[] brIds, Codice.Client.BaseCommands.Acl.AclParams aclParams);

        void DeleteSecuredPath(RepositorySpec repSpec, SecuredPathInfo secPathInfo);
        /// <summary>
        /// aclInfo, calculatedPermissions and bIsOwner are all out parameters, so an implementation
        /// must assign each of them.
        /// </summary>
        void CalculateAcl(string server, ObjectInfo obj, out AclInfo aclInfo,
            out AclEntry[] calculatedPermissions,
            out bool bIsOwner);
        SEID GetOwner(string server, ObjectInfo obj);
        /// <summary>
        /// Secured paths are listed for the whole repository, for one path, or by server, RepId,
        /// path, tag and branch ids.
        /// </summary>
        IList<SecuredPathInfo> GetAllSecuredPaths(RepositorySpec repSpec);
        IList<SecuredPathInfo> GetSecuredPaths(RepositorySpec repSpec, string path);
        IList<SecuredPathInfo> GetSecuredPaths(
            string server,
            RepId repId,
            string path,
            string tag,
            long[] brIds);
        /// <summary>
        /// Four separate Permissions values are set for one SEID on one object. RemovePermissions
        /// clears that SEID from the object.
        /// </summary>
        void SetPermissions(
            string server,
            ObjectInfo obj,
            SEID seid,
            Permissions granted,
            Permissions denied,
            Permissions overrideGranted,
            Permissions overrideDenied);
        void RemovePermissions(string server, ObjectInfo obj, SEID seid);

        /// <summary>
        /// The default-user form takes no arguments. The per-user form takes a server, a working
        /// mode and a security config string.
        /// </summary>
        string BuildWebApiTokenForCloudEditionDefaultUser();

        string BuildWebApiTokenForCloudEditionForUser(string server, SEIDWorkingMode workingMode, string securityConfig);

        /// <summary>
        /// Saves token and seidData under a server and user.
        /// </summary>
        void SaveToken(string server, string user, string token, string seidData);
        SEID GetSeidFromProfile(ServerProfile profile);

        SEID GetRemoteSeidForServer(string server);
        bool IsAdmin(SEID seid, string server);

        /// <summary>
        /// Two overloads hand back the computed BrExTree through an out parameter. The third takes
        /// a BrExTree as input, so a tree obtained from the first two can be laid out again with
        /// new DisplayOptions.
        /// </summary>
        BrExLayout GetBranchExplorerLayout(
            WorkspaceInfo wkInfo,
            RepositorySpec repSpec,
            FilterCollection filters,
            DisplayOptions options,
            WorkingObjectInfo workingObjectInfo,
            out BrExTree explorerTree);
        BrExLayout GetBranchExplorerLayout(
            WorkspaceInfo wkInfo,
            RepositoryExplainMergeData explainMergeData,
            DisplayOptions displayOptions,
            out BrExTree explorerTree);
        BrExLayout GetBranchExplorerLayout(
            RepositorySpec repSpec,
            BrExTree explorerTree,
            DisplayOptions options);

        /// <summary>
        /// Attribute members mix their anchors. Creation and existence checks use a RepositorySpec,
        /// edits use a RepositoryInfo, and lookups use a server name with a RepId.
        /// </summary>
        bool CheckAttributeExists(RepositorySpec repSpec, string attributeName);

        AttributeInfo CreateAttribute(
            RepositorySpec repSpec, string attributeName, string attributeComment);

        void EditAttributeComment(
            RepositoryInfo repInfo, string attributeSpec, string newComment);

        void RenameAttribute(RepositoryInfo repInfo, long attId, string newName);

        void DeleteAttribute(
            RepositoryInfo repInfo, long attId);

        /// <summary>
        /// Returns the attribute realizations on one object. DeleteAttributeFromObject takes one of
        /// those realizations back.
        /// </summary>
        AttributeRealizationInfo[] GetAttributeRealizations(
            RepositorySpec repSpec, long objId);

        void DeleteAttributeFromObject(
            RepositorySpec repSpec, AttributeRealizationInfo attribute);

        AttributeInfo GetAttribute(
            string server, RepId repId, string attributeName);
        /// <summary>
        /// Returns a non-generic IList of values, so callers cast the elements.
        /// </summary>
        IList GetValuesForAttribute(
            string server, RepId repId, string attributeName);
        void SetAttribute(
            RepositorySpec repSpec, long attId, long objId, string attributeValue);
        IList FindAttributeTypes(
            RepositorySpec repSpec);
        long GetAttributeIdForRepository(
            RepositorySpec repSpec, string attributeName);

        /// <summary>
        /// comparisonMethod and encoding are plain strings passed through with the revision,
        /// extension and local path.
        /// </summary>
        List<AnnotatedLine> GetAnnotations(
            WorkspaceInfo wkInfo, RepositorySpec repSpec,
            RevisionInfo revInfo, string extension,
            string localPath, string comparisonMethod, string encoding);

        /// <summary>
        /// Parent lookups by revision and by changeset id. GetRevisionAtChangeset resolves an item
        /// id at a changeset.
        /// </summary>
        RevisionInfo GetParentRevision(
            RepositorySpec repSpec, RevisionInfo revInfo);
        long GetParentChangeset(RepositorySpec repSpec, long changesetId);
        RevisionInfo GetRevisionAtChangeset(
            RepositorySpec repSpec, long itemId, long changesetId);

        ReviewInfo CreateReview(RepositorySpec repSpec, ReviewInfo reviewInfo);
        void DeleteReview(RepositorySpec repSpec, ReviewInfo reviewInfo);

        /// <summary>
        /// GetReviewComments returns a non-generic IList for one review id, and the FromReviewIds
        /// form does the same for a list of ids.
        /// </summary>
        IList GetReviewComments(RepositorySpec repSpec, long reviewId);
        CodeReviewCommentInfo GetReviewComment(
            RepositorySpec repSpec, long reviewId, long commentId);
        IList GetReviewCommentsFromReviewIds(
            RepositorySpec repSpec, List<long> reviewIds);
        /// <summary>
        /// CreateComment returns the new comment as a long id, while UpdateComment returns a
        /// ReviewCommentInfo.
        /// </summary>
        long CreateComment(
            RepositorySpec repSpec, long reviewId, CodeReviewCommentInfo comment);
        ReviewCommentInfo UpdateComment(
            RepositorySpec repSpec, long reviewId,
            CodeReviewCommentInfo editedComment);
        void DeleteComment(RepositorySpec repSpec, long commentId);

        ReviewInfo GetReview(RepositorySpec repSpec, long reviewId);

        List<CodeReviewerInfo> GetReviewers(
            RepositorySpec repSpec, long reviewId);
        CodeReviewerInfo AddReviewer(
            RepositorySpec repSpec, long reviewId, SEID reviewer);
        void RemoveReviewer(
            RepositorySpec repSpec, long reviewId, SEID reviewer);
        /// <summary>
        /// LegacyUpdateReviewer and the five-argument UpdateReviewer have identical signatures, so
        /// only the name selects between them. The last overload drops statusChangeComment.
        /// </summary>
        CodeReviewerInfo LegacyUpdateReviewer(
            RepositorySpec repSpec, long reviewId, SEID reviewer,
            CodeReviewStatus status, string statusChangeComment);
        CodeReviewerInfo UpdateReviewer(
            RepositorySpec repSpec, long reviewId, SEID reviewer,
            CodeReviewStatus status, string statusChangeComment);
        CodeReviewerInfo UpdateReviewer(
            RepositorySpec repSpec, long reviewId, SEID reviewer, CodeReviewStatus status);

        void EditReviewTitle(RepositorySpec repSpec, long reviewId, string title);
        void EditMergeRequestDestinationBranch(RepositorySpec repSpec, long reviewId, long newMergeDestinationBranchId);
        /// <summary>
        /// mergeChangesetId is passed together with the new MergeRequestStatus.
        /// </summary>
        void EditMergeRequestStatus(RepositorySpec repSpec, long reviewId, MergeRequestStatus newStatus, long mergeChangesetId);

        bool IsCodeReviewEmailTriggerEnabled(RepositorySpec repSpec);

        /// <summary>
        /// Subscriptions are keyed by ObjectType, object id and user SEID. CreateOrUpdate and
        /// Update share the same parameters.
        /// </summary>
        ObjectSubscriptionInfo GetObjectSubscription(
                RepositorySpec repSpec, ObjectType objectType, long objectId, SEID user);
        ObjectSubscriptionInfo UpdateObjectSubscription(RepositorySpec repSpec, ObjectType objectType,
            long objectId, ObjectSubscriptionReason reason, SEID user);
        ObjectSubscriptionInfo CreateOrUpdateObjectSubscription(RepositorySpec repSpec, ObjectType objectType,
            long objectId, ObjectSubscriptionReason reason, SEID user);

        List<LockInfo> ListLocks(RepositorySpec repSpec);
        /// <summary>
        /// ReleaseLocks and RemoveLocks take identical arguments, so the name alone selects the
        /// operation.
        /// </summary>
        void ReleaseLocks(RepositorySpec repSpec, List<LockInfo> locks);
        void RemoveLocks(RepositorySpec repSpec, List<LockInfo> locks);
        /// <summary>
        /// Returns void and receives the ForWorkingBranchOnRepoByItem object as an argument, which
        /// is the only channel in this signature for results.
        /// </summary>
        void GetLocksForRepoByItemId(
            RepositorySpec repSpec, long workingBranchId, Codice.Client.Common.Locks.ServerLocks.ForWorkingBranchOnRepoByItem locksForWorkingBranchOnRepoByItem);

        // cloud drive
        List<WorkspaceInfo> GetAllCloudDriveWorkspaces();
        /// <summary>
        /// Returns the RepId of the new cloud-drive workspace. The sharing, share-listing and
        /// deletion members below all take a server plus such a RepId.
        /// </summary>
        RepId CreateCloudDriveWorkspace(string server, string repName);

        /// <summary>
        /// Share and DeleteCloudDriveShare take the same server, RepId and SEID collaborator list.
        /// </summary>
        void ShareCloudDriveWorkspace(
            string server,
            RepId repId,
            List<SEID> collaborators);

        void DeleteCloudDriveShare(
            string server,
            RepId repId,
            List<SEID> collaborators);

        /// <summary>
        /// Lists the shares of a RepId as WorkspaceShareInfo entries.
        /// </summary>
        List<Codice.CM.Common.Workspaces.WorkspaceShareInfo> GetWorkspaceShares(
            string server,
            RepId repId);

        void DeleteCloudDriveWorkspace(string server, RepId repId);
    }
}
