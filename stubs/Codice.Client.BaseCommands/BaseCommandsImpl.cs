// Stand-in for the product's client core (Codice.Client.BaseCommands): the client commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;
using Codice.CM.Common.Mount;
using Codice.CM.Common.Selectors;
using Codice.CM.Common.Update.Partial;
using Codice.Client.BaseCommands.Acl;
using Codice.Client.Commands;
using Codice.Client.Commands.CheckIn;
using Codice.Client.Commands.WkTree;
using Codice.Client.Commands.Xlinks;
using Codice.CM.Interfaces;
using Codice.CM.Server;
using Codice.CM.WorkspaceServer;

namespace Codice.Client.BaseCommands
{
    public class BaseCommandsImpl : IBaseCommands
    {
        public WorkspaceInfo GetWorkspaceFromPath(string wkPath)
        {
            return WorkspaceStore.FindFromPath(wkPath);
        }

        public WorkspaceInfo GetWorkspaceFromId(Guid wkId)
        {
            return WorkspaceStore.FindFromId(wkId);
        }

        public WorkspaceInfo[] GetWorkspaceList()
        {
            return WorkspaceStore.GetAll();
        }

        public WorkspaceInfo AddExistingWorkspace(string path)
        {
            throw new NotSupportedException("AddExistingWorkspace is not stood in");
        }

        public RepositoryInfo[] GetRepositoryList(string resolvedServer, RepositoryType repositoryType)
        {
            return RepositoryServer.Get().GetRepositoryList(resolvedServer);
        }

        public List<RepositoryInfo> GetAllRepositories(bool bFilterDeleted)
        {
            throw new NotSupportedException("GetAllRepositories is not stood in");
        }

        public bool CheckRepositoryExists(string repServer, string repName)
        {
            return RepositoryServer.Get().FindRepository(repServer, repName) != null;
        }

        public RepositoryInfo MkRepository(string repServer, string repName)
        {
            return RepositoryServer.Get().CreateRepository(repServer, repName);
        }

        public void AddRepository(string format, string name, string server)
        {
            throw new NotSupportedException("AddRepository is not stood in");
        }

        public RepositoryInfo RenameRepository(RepositoryInfo repInfo, string newName)
        {
            return RepositoryServer.Get().RenameRepository(repInfo, newName);
        }

        public void RemoveRepository(RepositoryInfo repInfo)
        {
            RepositoryServer.Get().RemoveRepository(repInfo);
        }

        public WorkspaceInfo MkWorkspace(string wkPath, string wkName, string repName, IUnityOrgResolver unityOrgResolver)
        {
            RepositorySpec repSpec = RepositorySpec.Parse(repName);
            RepositoryServer.Get().GetRepository(repSpec.Server, repSpec.Name);

            return WorkspaceStore.Create(wkPath, wkName, repSpec, RepositoryData.MAIN_BRANCH);
        }

        public WorkspaceInfo MkDynamicWorkspace(string wkPath, string wkName, string repName, IUnityOrgResolver unityOrgResolver)
        {
            throw new NotSupportedException("MkDynamicWorkspace is not stood in");
        }

        public WorkspaceInfo MkTemporaryWorkspace(RepositorySpec repSpec)
        {
            throw new NotSupportedException("MkTemporaryWorkspace is not stood in");
        }

        public WorkspaceInfo RenameWorkspace(WorkspaceInfo wkInfo, string newName)
        {
            throw new NotSupportedException("RenameWorkspace is not stood in");
        }

        public void RmWorkspace(WorkspaceInfo wkInfo, bool arg1)
        {
            throw new NotSupportedException("RmWorkspace is not stood in");
        }

        public QueryResult FindQuery(WorkspaceInfo wkInfo, string query, string dateFormat, IUnityOrgResolver unityOrgResolver)
        {
            string repSpec = QueryEvaluator.GetRepositorySpec(query);

            RepositorySpec spec = repSpec == null ?
                WorkspaceStore.GetRepositorySpec(wkInfo) : RepositorySpec.Parse(repSpec);

            return FindQuery(
                RepositoryServer.Get().GetRepository(spec.Server, spec.Name).Info, query, unityOrgResolver);
        }

        public QueryResult FindQuery(RepositoryInfo repInfo, string query, IUnityOrgResolver unityOrgResolver)
        {
            RepositoryServer server = RepositoryServer.Get();

            return QueryEvaluator.Run(
                server.GetRepository(repInfo.Server, repInfo.Id), query,
                server.GetUserName(server.GetCurrentUser()));
        }

        public string SwitchWorkspaceSelector(WorkspaceInfo wkInfo, SwitchToSelectorEntry[] entries)
        {
            throw new NotSupportedException("SwitchWorkspaceSelector is not stood in");
        }

        public void SetSelector(WorkspaceInfo wkInfo, string selector, SetSelectorFlags flags)
        {
            throw new NotSupportedException("SetSelector is not stood in");
        }

        public ICheckinOperation CreateCheckInOperation()
        {
            return new Codice.Client.BaseCommands.CheckIn.CheckinOperation();
        }

        public WkAddResult Add(WorkspaceInfo wkInfo, string[] paths, AddOptions options, object arg3, object arg4, out IList checkouts)
        {
            throw new NotSupportedException("Add is not stood in");
        }

        public WkCheckoutResult CheckOut(WorkspaceInfo wkInfo, string[] paths, bool arg2)
        {
            throw new NotSupportedException("CheckOut is not stood in");
        }

        public void UndoCheckout(WorkspaceInfo wkInfo, List<string> paths, List<string> skippedLocks, UndoCheckoutModifiers arg3)
        {
            WorkspaceOperations.Undo(wkInfo, paths);
        }

        public void SetNotifier(ICmdNotifier notifier)
        {
        }

        public void UndoCheckout(WorkspaceInfo wkInfo, string[] paths, IList<string> skippedLocks, UndoCheckoutModifiers flags, ICmdNotifier notifier)
        {
            Codice.CM.WorkspaceServer.WorkspaceOperations.Undo(wkInfo, paths);
        }

        public EnumRevisionType ChangeRevisionType(WorkspaceInfo wkInfo, string path, EnumRevisionType type)
        {
            throw new NotSupportedException("ChangeRevisionType is not stood in");
        }

        public List<ErrorMessage> ApplyPartialShelveset(WorkspaceInfo wkInfo, ChangesetInfo shelveInfo, object arg2, IToolLauncher xMergeLauncher, UpdateProgress updateProgress)
        {
            return WorkspaceOperations.ApplyShelve(wkInfo, shelveInfo.ChangesetId);
        }

        public List<string> UncoUnchanged(WorkspaceInfo wkInfo, List<string> paths, UncoUnchangedModifiers modifiers)
        {
            // Changes are found on disk, never checked out, so there is no unchanged checkout to undo.
            return new List<string>();
        }

        public WorkspaceTreeNode GetWorkspaceTree(WorkspaceInfo wkInfo, string path, bool arg2)
        {
            RevisionInfo revInfo;
            if (!WorkspaceContent.GetLoadedTree(wkInfo).TryGetValue(
                    WorkspaceContent.GetServerPath(wkInfo, path), out revInfo))
                return null;

            WorkspaceTreeNode result = new WorkspaceTreeNode();
            result.RevInfo = revInfo;
            result.RepSpec = WorkspaceStore.GetRepositorySpec(wkInfo);
            return result;
        }

        public WorkspaceTreeNode GetWorkspaceTreeNodeFromPath(WorkspaceInfo wkInfo, string path)
        {
            throw new NotSupportedException("GetWorkspaceTreeNodeFromPath is not stood in");
        }

        public IList<RevisionMerge> GetRevisionMerges(string serverName, RepId repId, long objId, ObjectType type, MergeChangeType changeType)
        {
            throw new NotSupportedException("GetRevisionMerges is not stood in");
        }

        public void MoveChangeset(RepositoryInfo arg0, ChangesetInfo csetInfo, BranchInfo brInfo)
        {
            throw new NotSupportedException("MoveChangeset is not stood in");
        }

        public MarkerInfo RenameLabel(RepositoryInfo arg0, long id, string trim)
        {
            throw new NotSupportedException("RenameLabel is not stood in");
        }

        public bool IsCopied(WorkspaceInfo wkInfo, string path, out bool bReplaced)
        {
            throw new NotSupportedException("IsCopied is not stood in");
        }

        public MarkerInfo MkLabel(RepositoryInfo repInfo, string labelName, long changeset, string comment)
        {
            RepositoryServer server = RepositoryServer.Get();

            return GetRepository(repInfo).CreateLabel(
                labelName, changeset, comment, server.GetUserName(server.GetCurrentUser()));
        }

        public IList MkLabelInAllXlinkedRepositories(string labelName, string comment, IList<ClientXlink> targetXlinks)
        {
            throw new NotSupportedException("MkLabelInAllXlinkedRepositories is not stood in");
        }

        public void LabelChangeset(RepositorySpec repSpec, WorkspaceInfo wkInfo, long id, int arg3)
        {
            throw new NotSupportedException("LabelChangeset is not stood in");
        }

        public void DeleteBranch(WorkspaceInfo wkInfo, RepositoryInfo repInfo, string branchSpec, DeleteBranchOptions deleteBranchOptions)
        {
            throw new NotSupportedException("DeleteBranch is not stood in");
        }

        public BranchInfo RenameBranch(WorkspaceInfo wkInfo, RepositoryInfo arg1, string branchSpec, string trim)
        {
            throw new NotSupportedException("RenameBranch is not stood in");
        }

        public BranchInfo GetBranch(string fullBranchName, RepositoryInfo repInfo)
        {
            return GetRepository(repInfo).GetBranch(fullBranchName);
        }

        public BranchInfo GetBranchInfo(RepositoryInfo repInfo, Guid brGuid)
        {
            return GetRepository(repInfo).GetBranch(brGuid);
        }

        public MarkerInfo GetMarkerInfo(RepositoryInfo arg0, long markerId)
        {
            throw new NotSupportedException("GetMarkerInfo is not stood in");
        }

        public MarkerInfo GetMarkerInfoByName(RepositoryInfo repInfo, string markerName)
        {
            return GetRepository(repInfo).GetLabel(markerName);
        }

        public ChangesetInfo GetChangesetInfo(RepositoryInfo repInfo, Guid csetGuid)
        {
            return GetRepository(repInfo).GetChangeset(csetGuid);
        }

        public BranchInfo CreateBranch(RepositoryInfo repInfo, string fullBranchName, long changeset, string comment)
        {
            RepositoryServer server = RepositoryServer.Get();

            return GetRepository(repInfo).CreateBranch(
                fullBranchName, changeset, comment, server.GetUserName(server.GetCurrentUser()));
        }

        public IUpdateResult Update(string path, object arg1, UpdateFlags flags, IRunMergeDuringUpdate mergeController)
        {
            WorkspaceInfo wkInfo = WorkspaceStore.FindFromPath(path);
            return WorkspaceOperations.Update(wkInfo, WorkspaceContent.GetRepository(wkInfo).GetBranch(
                WorkspaceStore.GetBranchName(wkInfo)).Changeset);
        }

        public IUpdateResult UpdateToLatest(WorkspaceInfo wkInfo, object arg1, object arg2, UpdateFlags flags, IRunMergeDuringUpdate mergeController, object arg5)
        {
            return Update(wkInfo.ClientPath, arg1, flags, mergeController);
        }

        public IList SelectiveUpdate(UpdateFlags flags, IList dirs, IList files, WorkspaceInfo wkInfo)
        {
            List<string> paths = new List<string>();
            foreach (string file in files)
                paths.Add(file);

            WorkspaceOperations.ForceUpdate(wkInfo, paths);
            return new ArrayList();
        }

        public List<ErrorMessage> PartialUpdate(WorkspaceInfo wkInfo, List<string> paths)
        {
            WorkspaceOperations.ForceUpdate(wkInfo, paths);

            RepositoryData repository = WorkspaceContent.GetRepository(wkInfo);
            Dictionary<string, RevisionInfo> head = repository.GetTree(repository.GetBranch(
                WorkspaceStore.GetBranchName(wkInfo)).Changeset).GetRevisionsByPath();

            foreach (string path in paths)
            {
                RevisionInfo revision;
                if (head.TryGetValue(WorkspaceContent.GetServerPath(wkInfo, path), out revision))
                    WorkspaceContent.SetPartialRevision(wkInfo, WorkspaceContent.GetServerPath(wkInfo, path), revision);
            }

            return new List<ErrorMessage>();
        }

        public IUpdateResult SwitchToBranch(WorkspaceInfo wkInfo, RepositoryInfo arg1, BranchInfo brInfo, UpdateFlags flags, object arg4, object arg5)
        {
            throw new NotSupportedException("SwitchToBranch is not stood in");
        }

        public IUpdateResult SwitchToChangeset(WorkspaceInfo wkInfo, RepositoryInfo arg1, BranchInfo brInfo, ChangesetInfo csInfo, UpdateFlags flags, object arg5, object arg6)
        {
            throw new NotSupportedException("SwitchToChangeset is not stood in");
        }

        public IUpdateResult SwitchToLabel(WorkspaceInfo wkInfo, RepositoryInfo arg1, MarkerInfo labelInfo, UpdateFlags flags, object arg4, object arg5)
        {
            throw new NotSupportedException("SwitchToLabel is not stood in");
        }

        public DiffInfo GetDiffInfo(string revspec1, string revspec2, string symbolicName1, string symbolicName2, string defaultPath1, string defaultPath2, string comparisonMethod, string encoding, string fileExtension, object arg9, WorkspaceInfo currrentWk)
        {
            throw new NotSupportedException("GetDiffInfo is not stood in");
        }

        public DiffInfo GetAddedDiffInfo(WorkspaceInfo wkInfo, DiffViewEntry entry, string comparisonMethod, string encoding, object extension)
        {
            throw new NotSupportedException("GetAddedDiffInfo is not stood in");
        }

        public DiffInfo GetDeletedDiffInfo(WorkspaceInfo wkInfo, DiffViewEntry entry, string comparisonMethod, string encoding, object extension)
        {
            throw new NotSupportedException("GetDeletedDiffInfo is not stood in");
        }

        public DiffInfo GetDiffInfo(WorkspaceInfo wkInfo, DiffViewEntry entry, string comparisonMethod, string encoding, object extension)
        {
            throw new NotSupportedException("GetDiffInfo is not stood in");
        }

        public void LaunchDifferences(DiffInfo diffInfo, IToolLauncher xDiffLauncher, bool arg2)
        {
            throw new NotSupportedException("LaunchDifferences is not stood in");
        }

        public List<ClientDiff> DiffChangeset(RepositoryInfo repInfo, long srcCsetId, long dstCsetId)
        {
            throw new NotSupportedException("DiffChangeset is not stood in");
        }

        public List<ClientDiff> DiffChangesetWithoutMergeTracking(RepositoryInfo repInfo, long baseCsetId, long csetId)
        {
            throw new NotSupportedException("DiffChangesetWithoutMergeTracking is not stood in");
        }

        public WorkspaceSelector GetWorkspaceSelector(WorkspaceInfo wkInfo)
        {
            throw new NotSupportedException("GetWorkspaceSelector is not stood in");
        }

        public void GetSelectorUserInformation(WorkspaceSelector selector, out string repSpec, out string branchName, out string labelName, out long changesetNumber, out long shelveNumber, bool bResolveRepSpec)
        {
            throw new NotSupportedException("GetSelectorUserInformation is not stood in");
        }

        public void UndeleteRevision(RepositorySpec repSpec, RevSpec revSpec, string restorePath)
        {
            throw new NotSupportedException("UndeleteRevision is not stood in");
        }

        public void Move(WorkspaceInfo wkInfo, string source, string destination, MoveModifiers options)
        {
            throw new NotSupportedException("Move is not stood in");
        }

        public void Delete(WorkspaceInfo wkInfo, List<string> paths, DeleteModifiers options, DeleteProgress progress)
        {
            throw new NotSupportedException("Delete is not stood in");
        }

        public bool IsOnChangedTree(string path, WorkspaceInfo wkInfo)
        {
            throw new NotSupportedException("IsOnChangedTree is not stood in");
        }

        public List<ClientXlink> GetXlinksInChangesetTree(RepositorySpec repSpec, long changesetId)
        {
            throw new NotSupportedException("GetXlinksInChangesetTree is not stood in");
        }

        public ItemHistory GetRevisionHistory(RepositoryInfo repInfo, long itemId)
        {
            ItemHistory result = new ItemHistory();
            result.Revisions = GetRepository(repInfo).GetItemHistory(itemId);
            return result;
        }

        public void Revert(string path, WorkspaceInfo wkInfo, object revInfo, RevisionInfo revToGet, object revisionSpec)
        {
            File.WriteAllBytes(path, WorkspaceContent.GetRepository(wkInfo).GetContent(revToGet.Id));
        }

        public void DownloadRevisionToFile(IItemHandler itemHandler, RepositorySpec repSpec, RevisionInfo revInfo, string file)
        {
            byte[] content = RepositoryServer.Get().GetRepository(repSpec.Server, repSpec.Name).GetContent(revInfo.Id);
            File.WriteAllBytes(file, content);
            ItemHandler.AddRecvBytes((ulong)content.Length);
        }

        public void GetRevisionDataToFile(RepositorySpec repSpec, RevisionInfo revInfo, string tmpFile)
        {
            File.WriteAllBytes(tmpFile, RepositoryServer.Get().GetRepository(
                repSpec.Server, repSpec.Name).GetContent(revInfo.Id));
        }

        public void GetRevisionDatasToFiles(RepositorySpec[] repSpecs, RevisionInfo[] revInfos, string[] tmpFiles)
        {
            throw new NotSupportedException("GetRevisionDatasToFiles is not stood in");
        }

        public DiffInfo GetAddedDiffInfo(object arg0, string arg1, string fileNameWithWorkspacePath, string comparisonMethod, string encoding, string extension, object arg6, WorkspaceInfo currrentWk)
        {
            throw new NotSupportedException("GetAddedDiffInfo is not stood in");
        }

        public TreeContent GetSelectorContent(RepositoryInfo arg0, long changesetId, string path, bool bRecurse)
        {
            throw new NotSupportedException("GetSelectorContent is not stood in");
        }

        public TreeContent GetSelectorContent(string selectorText, string path, bool bRecurse)
        {
            throw new NotSupportedException("GetSelectorContent is not stood in");
        }

        public OutOfDateItems PartialCalulateOutOfDateItems(WorkspaceInfo wkInfo)
        {
            throw new NotSupportedException("PartialCalulateOutOfDateItems is not stood in");
        }

        public RepositoryServerInfo GetRepositoryServerInfo(string server)
        {
            throw new NotSupportedException("GetRepositoryServerInfo is not stood in");
        }

        public void UpdateSecuredPath(RepositoryInfo arg0, SecuredPathInfo secPathInfo, long[] newBrIds, AclParams aclParams)
        {
            throw new NotSupportedException("UpdateSecuredPath is not stood in");
        }

        public SecuredPathInfo CreateSecuredPath(RepositoryInfo arg0, string path, string tag, long[] brIds, AclParams aclParams)
        {
            throw new NotSupportedException("CreateSecuredPath is not stood in");
        }

        public void DeleteSecuredPath(RepositoryInfo arg0, SecuredPathInfo secPathInfo)
        {
            throw new NotSupportedException("DeleteSecuredPath is not stood in");
        }

        public IList<SecuredPathInfo> GetAllSecuredPaths(RepositoryInfo repositoryInfo)
        {
            throw new NotSupportedException("GetAllSecuredPaths is not stood in");
        }

        public IList<SecuredPathInfo> GetSecuredPaths(RepositoryInfo repositoryInfo, string cmPath)
        {
            throw new NotSupportedException("GetSecuredPaths is not stood in");
        }

        public CheckinTree PartialCheckin(WorkspaceInfo wkInfo, List<string> paths, string comment)
        {
            throw new NotSupportedException("PartialCheckin is not stood in");
        }

        public CheckinResult CheckIn(WorkspaceInfo wkInfo, CheckinParams checkinParams)
        {
            throw new NotSupportedException("CheckIn is not stood in");
        }

        public DiffInfo GetDeletedDiffInfo(object arg0, string arg1, string fileNameWithWorkspacePath, string comparisonMethod, string encoding, string extension, object arg6, WorkspaceInfo currrentWk)
        {
            throw new NotSupportedException("GetDeletedDiffInfo is not stood in");
        }

        public List<AnnotatedLine> AnnotateWithExtendedInfo(WorkspaceInfo wkInfo, RepositorySpec repSpec, RevisionInfo revInfo, string extension, string arg4, string comparisonMethod, string encoding)
        {
            throw new NotSupportedException("AnnotateWithExtendedInfo is not stood in");
        }

        public void SetAttribute(RepositoryInfo repInfo, long attId, long objId, string attributeValue)
        {
            throw new NotSupportedException("SetAttribute is not stood in");
        }

        public ReviewInfo CreateCodeReview(RepositoryInfo arg0, ReviewInfo reviewInfo)
        {
            throw new NotSupportedException("CreateCodeReview is not stood in");
        }

        public void DeleteCodeReview(RepositoryInfo repInfo, long reviewId)
        {
            throw new NotSupportedException("DeleteCodeReview is not stood in");
        }

        public IList GetReviewComments(RepositoryInfo arg0, long reviewId)
        {
            throw new NotSupportedException("GetReviewComments is not stood in");
        }

        public CodeReviewCommentInfo GetReviewComment(RepositoryInfo arg0, long reviewId, long commentId)
        {
            throw new NotSupportedException("GetReviewComment is not stood in");
        }

        public IList GetReviewCommentsFromReviewIds(RepositoryInfo arg0, List<long> reviewIds)
        {
            throw new NotSupportedException("GetReviewCommentsFromReviewIds is not stood in");
        }

        public long CreateCodeReviewComment(RepositoryInfo repInfo, long reviewId, string comment, int type, long revisionId, string locationSpec, long changesetId)
        {
            throw new NotSupportedException("CreateCodeReviewComment is not stood in");
        }

        public long CreateCodeReviewCommentReply(RepositoryInfo repInfo, object parentCommentId, object comment, object type)
        {
            throw new NotSupportedException("CreateCodeReviewCommentReply is not stood in");
        }

        public ReviewCommentInfo EditReviewComment(RepositoryInfo arg0, long reviewId, CodeReviewCommentInfo editedComment)
        {
            throw new NotSupportedException("EditReviewComment is not stood in");
        }

        public void DeleteReviewComment(RepositoryInfo arg0, long commentId)
        {
            throw new NotSupportedException("DeleteReviewComment is not stood in");
        }

        public ReviewInfo GetCodeReviewInfo(RepositoryInfo repInfo, long reviewId)
        {
            throw new NotSupportedException("GetCodeReviewInfo is not stood in");
        }

        public List<CodeReviewerInfo> GetReviewers(RepositoryInfo arg0, long reviewId)
        {
            throw new NotSupportedException("GetReviewers is not stood in");
        }

        public CodeReviewerInfo AddReviewer(RepositoryInfo arg0, long reviewId, SEID reviewer)
        {
            throw new NotSupportedException("AddReviewer is not stood in");
        }

        public void RemoveReviewer(RepositoryInfo arg0, long reviewId, SEID reviewer)
        {
            throw new NotSupportedException("RemoveReviewer is not stood in");
        }

        public CodeReviewerInfo LegacyUpdateReviewer(RepositoryInfo arg0, long reviewId, SEID reviewer, CodeReviewStatus status, string statusChangeComment)
        {
            throw new NotSupportedException("LegacyUpdateReviewer is not stood in");
        }

        public CodeReviewerInfo UpdateReviewer(RepositoryInfo arg0, long reviewId, SEID reviewer, CodeReviewStatus status, string statusChangeComment)
        {
            throw new NotSupportedException("UpdateReviewer is not stood in");
        }

        public void EditReviewTitle(RepositoryInfo arg0, long reviewId, string title)
        {
            throw new NotSupportedException("EditReviewTitle is not stood in");
        }

        public void EditMergeRequestDestinationBranch(RepositoryInfo arg0, long reviewId, long newMergeDestinationBranchId)
        {
            throw new NotSupportedException("EditMergeRequestDestinationBranch is not stood in");
        }

        public void EditMergeRequestStatus(RepositoryInfo arg0, long reviewId, MergeRequestStatus newStatus, long mergeChangesetId)
        {
            throw new NotSupportedException("EditMergeRequestStatus is not stood in");
        }

        public List<ClientDiff> DiffChangeset(MountPointWithPath mount, long srcCsetId, long dstCsetId)
        {
            throw new NotSupportedException("DiffChangeset is not stood in");
        }

        public WkCheckoutResult CheckOut(WorkspaceInfo wkInfo, string[] paths, CheckoutModifiers options)
        {
            throw new NotSupportedException("CheckOut is not stood in");
        }

        public void UndoCheckout(WorkspaceInfo wkInfo, IList<string> paths, IList<string> skippedLocks, UndoCheckoutModifiers flags, ICmdNotifier notifier)
        {
            Codice.CM.WorkspaceServer.WorkspaceOperations.Undo(wkInfo, paths);
        }

        public BranchInfo GetBranchInfo(RepositoryInfo repInfo, long branchId)
        {
            return GetRepository(repInfo).GetBranch(branchId);
        }

        static RepositoryData GetRepository(RepositoryInfo repInfo)
        {
            return RepositoryServer.Get().GetRepository(repInfo.Server, repInfo.Id);
        }
    }
}
