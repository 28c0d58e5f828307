// Stand-in for the product's client core (Codice.Client.BaseCommands): the client commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;
using Codice.CM.Common.Selectors;
using Codice.CM.Common.Update.Partial;
using Codice.CM.Server;
using Codice.CM.WorkspaceServer;
using Codice.Client.BaseCommands.Acl;
using Codice.Client.BaseCommands.Merge;
using Codice.Client.Commands;
using Codice.Client.Commands.CheckIn;
using Codice.Client.Commands.WkTree;
using Codice.Client.Commands.Xlinks;
using Codice.CM.Interfaces;
using Codice.CM.Server;
using Codice.Client.Common;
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
            return WorkspaceStore.AddExisting(path);
        }

        public RepositoryInfo[] GetRepositoryList(string resolvedServer, RepositoryType repositoryType)
        {
            return RepositoryServer.Get().GetRepositoryList(resolvedServer);
        }

        public List<RepositoryInfo> GetAllRepositories(bool bFilterDeleted)
        {
            // The repositories of the client.conf server.
            return new List<RepositoryInfo>(Array.FindAll(
                RepositoryServer.Get().GetRepositoryList(ClientConfig.Get().GetDefaultServer()),
                repInfo => !bFilterDeleted || !RepositoryInfo.IsDeleted(repInfo)));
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
            RepositoryServer.Get().UndeleteRepository(
                server, new RepId(int.Parse(format.Substring(format.IndexOf('_') + 1))), name);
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
            RepositorySpec repSpec = new SpecGenerator().GenRepositorySpec(false, repName, unityOrgResolver);
            RepositoryServer.Get().GetRepository(repSpec.Server, repSpec.Name);

            return WorkspaceStore.Create(wkPath, wkName, repSpec, RepositoryData.MAIN_BRANCH);
        }

        /// <summary>
        /// Dynamic workspaces always fail here with NotSupportedException, while the product
        /// creates one.
        /// </summary>
        public WorkspaceInfo MkDynamicWorkspace(string wkPath, string wkName, string repName, IUnityOrgResolver unityOrgResolver)
        {
            throw new NotSupportedException("MkDynamicWorkspace is not stood in");
        }

        public WorkspaceInfo MkTemporaryWorkspace(RepositorySpec repSpec)
        {
            string name = "tmp-" + Guid.NewGuid().ToString("N");
            RepositoryServer.Get().GetRepository(repSpec.Server, repSpec.Name);
            return WorkspaceStore.Create(
                Path.Combine(Path.GetTempPath(), name), name, repSpec, RepositoryData.MAIN_BRANCH);
        }

        public WorkspaceInfo RenameWorkspace(WorkspaceInfo wkInfo, string newName)
        {
            return WorkspaceStore.Rename(wkInfo, newName);
        }

        /// <summary>
        /// bDeleteFiles is ignored here: the workspace only leaves the store and its files stay on
        /// disk, while the product deletes the files when the flag is set.
        /// </summary>
        public void RmWorkspace(WorkspaceInfo wkInfo, bool bDeleteFiles)
        {
            WorkspaceStore.Remove(wkInfo);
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
            SwitchToSelectorEntry entry = entries[entries.Length - 1];
            string result = string.Format("repository \"{0}\"\n  path \"/\"\n", entry.RepInfo.GetRepSpec());

            if (entry is SwitchToLabelSelectorEntry)
                return result + string.Format("    label \"{0}\"\n", ((SwitchToLabelSelectorEntry)entry).LabelName);

            result += string.Format("    br \"{0}\"", ((SwitchToBranchSelectorEntry)entry).BranchName);

            if (entry is SwitchToChangesetSelectorEntry)
                result += string.Format(" changeset \"{0}\"", ((SwitchToChangesetSelectorEntry)entry).Changeset);

            return result + "\n";
        }

        public void SetSelector(WorkspaceInfo wkInfo, string selector, SetSelectorFlags flags)
        {
            WorkspaceStore.SetBranchName(wkInfo,
                new WorkspaceSelectorHandler().GetSelectorFromText(selector, true).BranchName);
        }

        public ICheckinOperation CreateCheckInOperation()
        {
            return new Codice.Client.BaseCommands.CheckIn.CheckinOperation();
        }

        // Adds private files (and, recursively, the private files under a directory) to version control.
        public WkAddResult Add(WorkspaceInfo wkInfo, string[] paths, AddOptions options, ICmdNotifier notifier, IList<string> skippedPaths, out IList checkouts)
        {
            checkouts = new ArrayList();
            return WorkspaceItemOperations.Add(wkInfo, paths, options.Recurse);
        }

        // A checkout records the files as checked out and takes the server's lock of each file that matches the lock
        // rules (lock.conf); the lock is held by the workspace's branch and is to be released when it reaches /main.
        public WkCheckoutResult CheckOut(WorkspaceInfo wkInfo, string[] paths, bool bRecursive)
        {
            // bRecursive is ignored and each path must be an existing file, so a directory throws
            // ITEM_NOT_FOUND here, while the product can check out directories.
            RepositorySpec repSpec = WorkspaceStore.GetRepositorySpec(wkInfo);
            RepositoryData repository = RepositoryServer.Get().GetRepository(repSpec.Server, repSpec.Name);
            BranchInfo branch = repository.GetBranch(WorkspaceStore.GetBranchName(wkInfo));
            BranchInfo main = repository.GetBranch(RepositoryData.MAIN_BRANCH);

            foreach (string path in paths)
            {
                if (!System.IO.File.Exists(path))
                    throw new CmException("ITEM_NOT_FOUND", new object[] { path });

                string cmPath = "/" + System.IO.Path.GetRelativePath(wkInfo.ClientPath, path).Replace('\\', '/');
                WorkspaceContent.AddCheckedOut(wkInfo, path);

                if (!LockRules.IsLockable(repSpec.Name, cmPath))
                    continue;

                new LockHandler(repSpec.Server).Lock(
                    repository.Info.Id, cmPath, RepositoryServer.Get().GetCurrentUser(), branch.Id, main.Id);
            }

            return new WkCheckoutResult();
        }

        public void UndoCheckout(WorkspaceInfo wkInfo, List<string> paths, List<string> skippedLocks, UndoCheckoutModifiers flags)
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

        // Changes the type of the revision the workspace has loaded at the path, on the server.
        public EnumRevisionType ChangeRevisionType(WorkspaceInfo wkInfo, string path, EnumRevisionType type)
        {
            WorkspaceContent.GetLoadedTree(wkInfo)[WorkspaceContent.GetServerPath(wkInfo, path)].Type = type;
            return type;
        }

        public List<ErrorMessage> ApplyPartialShelveset(WorkspaceInfo wkInfo, ChangesetInfo shelveInfo, MergeResolutionOptions resolutionOptions, IToolLauncher xMergeLauncher, UpdateProgress updateProgress)
        {
            return WorkspaceOperations.ApplyShelve(wkInfo, shelveInfo.ChangesetId);
        }

        public List<string> UncoUnchanged(WorkspaceInfo wkInfo, List<string> paths, UncoUnchangedModifiers modifiers)
        {
            return WorkspaceOperations.UndoUnchanged(wkInfo, paths);
        }

        public WorkspaceTreeNode GetWorkspaceTree(WorkspaceInfo wkInfo, string path, bool bRecurse)
        {
            Dictionary<string, RevisionInfo> tree = WorkspaceContent.GetLoadedTree(wkInfo);
            string cmPath = WorkspaceContent.GetServerPath(wkInfo, path);

            RevisionInfo revInfo;
            if (!tree.TryGetValue(cmPath, out revInfo))
                return null;

            WorkspaceTreeNode result = NewWorkspaceTreeNode(wkInfo, tree, cmPath, revInfo);

            // The direct children of a directory, each one knowing how many children it has.
            foreach (KeyValuePair<string, RevisionInfo> item in tree)
            {
                if (item.Key == "/" || WorkspacePath.GetParentDirectory(item.Key) != cmPath)
                    continue;

                WorkspaceTreeNode child = NewWorkspaceTreeNode(wkInfo, tree, item.Key, item.Value);
                child.Parent = result;
                result.Children.Add(child);
            }

            return result;
        }

        static WorkspaceTreeNode NewWorkspaceTreeNode(
            WorkspaceInfo wkInfo, Dictionary<string, RevisionInfo> tree, string cmPath, RevisionInfo revInfo)
        {
            RepositorySpec repSpec = WorkspaceStore.GetRepositorySpec(wkInfo);
            Codice.CM.Common.Tree.Xlink xlink = WorkspaceContent.GetRepository(wkInfo).GetXlink(revInfo.Id);
            WorkspaceTreeNode result = xlink == null ? new WorkspaceTreeNode() :
                new Codice.Client.Commands.WkTree.XlinkWorkspaceTreeNode { Xlink = NewClientXlink(xlink, repSpec) };
            result.Name = cmPath.Substring(cmPath.LastIndexOf('/') + 1);
            result.RevInfo = RevisionInfoCloner.CloneRevision(revInfo);
            result.RevInfo.CheckedOut = WorkspaceContent.IsCheckedOut(wkInfo, cmPath);
            result.RepSpec = repSpec;
            result.Children = new List<WorkspaceTreeNode>();

            foreach (string other in tree.Keys)
            {
                if (other != "/" && WorkspacePath.GetParentDirectory(other) == cmPath)
                    result.ChildrenCount++;
            }

            result.HasChildren = result.ChildrenCount > 0;

            // The workspace knows a loaded file's size and time only while its content is the loaded one.
            string localPath = WorkspaceContent.GetLocalPath(wkInfo, cmPath);
            if (revInfo.Type != EnumRevisionType.Directory && File.Exists(localPath) &&
                File.ReadAllBytes(localPath).AsSpan().SequenceEqual(
                    WorkspaceContent.GetRepository(wkInfo).GetContent(revInfo.Id)))
            {
                result.LocalInfo = new LocalInfo();
                result.LocalInfo.Size = new FileInfo(localPath).Length;
                result.LocalInfo.LastModifiedUtc = File.GetLastWriteTimeUtc(localPath);
            }

            return result;
        }

        public WorkspaceTreeNode GetWorkspaceTreeNodeFromPath(WorkspaceInfo wkInfo, string path)
        {
            if (!System.IO.Path.GetFullPath(path).StartsWith(
                    System.IO.Path.GetFullPath(wkInfo.ClientPath) + System.IO.Path.DirectorySeparatorChar))
                return null;

            return GetWorkspaceTree(wkInfo, path, false);
        }

        /// <summary>
        /// Always an empty list in this stub, while the product lists the merges the object took
        /// part in.
        /// </summary>
        public IList<RevisionMerge> GetRevisionMerges(string serverName, RepId repId, long objId, ObjectType type, MergeChangeType changeType)
        {
            return new List<RevisionMerge>();
        }

        public void MoveChangeset(RepositoryInfo repInfo, ChangesetInfo csetInfo, BranchInfo brInfo)
        {
            GetRepository(repInfo).MoveChangeset(csetInfo.ChangesetId, brInfo.Id);
        }

        public MarkerInfo RenameLabel(RepositoryInfo repInfo, long labelId, string newName)
        {
            return GetRepository(repInfo).RenameLabel(labelId, newName);
        }

        public bool IsCopied(WorkspaceInfo wkInfo, string path, out bool bReplaced)
        {
            ChangeInfo change = WorkspaceContent.GetChanges(wkInfo, WorkspaceStatusOptions.FindChanged)
                .Find(candidate => candidate.Path == Path.GetFullPath(path));
            ChangeTypes types = change == null ? ChangeTypes.None : change.ChangeTypes;

            bReplaced = (types & ChangeTypes.Replaced) != 0;
            return (types & ChangeTypes.Copy) != 0;
        }

        public MarkerInfo MkLabel(RepositoryInfo repInfo, string labelName, long changeset, string comment)
        {
            RepositoryServer server = RepositoryServer.Get();

            return GetRepository(repInfo).CreateLabel(
                labelName, changeset, comment, server.GetUserName(server.GetCurrentUser()));
        }

        public IList MkLabelInAllXlinkedRepositories(string labelName, string comment, IList<ClientXlink> targetXlinks)
        {
            RepositoryServer server = RepositoryServer.Get();
            List<MarkerInfo> result = new List<MarkerInfo>();

            foreach (ClientXlink xlink in targetXlinks)
                result.Add(server.GetRepository(xlink.RepSpec.Server, xlink.RepSpec.Name).CreateLabel(
                    labelName, xlink.ChangesetId, comment, server.GetUserName(server.GetCurrentUser())));

            return result;
        }

        public void LabelChangeset(RepositorySpec repSpec, WorkspaceInfo wkInfo, long labelId, int changesetId)
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(repSpec.Server, repSpec.Name);
            MarkerInfo label = (MarkerInfo)repository.FindObject(labelId);
            long changeset = changesetId == -1 ? WorkspaceContent.GetLoadedChangeset(wkInfo) : changesetId;

            repository.GetChangeset(changeset);
            label.Changeset = changeset;
        }

        public void DeleteBranch(WorkspaceInfo wkInfo, RepositoryInfo repInfo, string branchSpec, DeleteBranchOptions deleteBranchOptions)
        {
            RepositoryData repository = GetRepository(repInfo);
            repository.DeleteBranch(repository.GetBranch(branchSpec.Substring("br:".Length)).Id);
        }

        public BranchInfo RenameBranch(WorkspaceInfo wkInfo, RepositoryInfo repInfo, string branchSpec, string newName)
        {
            RepositoryData repository = GetRepository(repInfo);
            string oldName = branchSpec.Substring("br:".Length);
            BranchInfo result = repository.RenameBranch(repository.GetBranch(oldName).Id, newName);

            if (wkInfo != null && Codice.CM.WorkspaceServer.WorkspaceStore.GetBranchName(wkInfo) == oldName)
                Codice.CM.WorkspaceServer.WorkspaceStore.SetBranchName(wkInfo, result.Name);

            return result;
        }

        public BranchInfo GetBranch(string fullBranchName, RepositoryInfo repInfo)
        {
            return GetRepository(repInfo).GetBranch(fullBranchName);
        }

        public BranchInfo GetBranchInfo(RepositoryInfo repInfo, Guid brGuid)
        {
            return GetRepository(repInfo).GetBranch(brGuid);
        }

        public MarkerInfo GetMarkerInfo(RepositoryInfo repInfo, long markerId)
        {
            return GetRepository(repInfo).FindObject(markerId) as MarkerInfo;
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

        public IUpdateResult Update(string path, UpdateProgress progress, UpdateFlags flags, IRunMergeDuringUpdate mergeController)
        {
            WorkspaceInfo wkInfo = WorkspaceStore.FindFromPath(path);
            return WorkspaceOperations.Update(wkInfo, WorkspaceContent.GetRepository(wkInfo).GetBranch(
                WorkspaceStore.GetBranchName(wkInfo)).Changeset);
        }

        public IUpdateResult UpdateToLatest(WorkspaceInfo wkInfo, UpdateProgress progress, IList<string> paths, UpdateFlags flags, IRunMergeDuringUpdate mergeController, IToolLauncher xMergeLauncher)
        {
            return Update(wkInfo.ClientPath, progress, flags, mergeController);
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

        public IUpdateResult SwitchToBranch(WorkspaceInfo wkInfo, RepositoryInfo repInfo, BranchInfo brInfo, UpdateFlags flags, IRunMergeDuringUpdate mergeController, IToolLauncher xMergeLauncher)
        {
            return WorkspaceOperations.Switch(wkInfo, brInfo.Name,
                WorkspaceContent.GetRepository(wkInfo).GetBranch(brInfo.Name).Changeset);
        }

        public IUpdateResult SwitchToChangeset(WorkspaceInfo wkInfo, RepositoryInfo repInfo, BranchInfo brInfo, ChangesetInfo csInfo, UpdateFlags flags, IRunMergeDuringUpdate mergeController, IToolLauncher xMergeLauncher)
        {
            return WorkspaceOperations.Switch(wkInfo, brInfo.Name, csInfo.ChangesetId);
        }

        public IUpdateResult SwitchToLabel(WorkspaceInfo wkInfo, RepositoryInfo repInfo, MarkerInfo labelInfo, UpdateFlags flags, IRunMergeDuringUpdate mergeController, IToolLauncher xMergeLauncher)
        {
            RepositoryData repository = WorkspaceContent.GetRepository(wkInfo);
            return WorkspaceOperations.Switch(wkInfo,
                repository.GetBranch(repository.GetChangeset(labelInfo.Changeset).BranchId).Name,
                labelInfo.Changeset);
        }

        // The two revisions go to temp files (a revspec that is no revid: names a workspace file); without a left
        // revspec the left side is the previous revision (a workspace file's loaded revision, or the revision's
        // parent). The tool is the first diff tool of client.conf for the extension, or the built-in one.
        public DiffInfo GetDiffInfo(string revspec1, string revspec2, string symbolicName1, string symbolicName2, string defaultPath1, string defaultPath2, string comparisonMethod, string encoding, string fileExtension, IToolLauncher xDiffLauncher, WorkspaceInfo currrentWk)
        {
            string extension = fileExtension ?? Path.GetExtension(defaultPath2);

            DiffRevisionData right = GetDiffRevisionData(revspec2, symbolicName2, defaultPath2, extension);
            return NewDiffInfo(revspec1 != null ?
                GetDiffRevisionData(revspec1, symbolicName1, defaultPath1 ?? defaultPath2, extension) :
                GetPreviousDiffRevisionData(revspec2, symbolicName1, defaultPath2, extension),
                right, extension, comparisonMethod, encoding);
        }

        static DiffInfo NewDiffInfo(
            DiffRevisionData left, DiffRevisionData right, string extension, string comparisonMethod, string encoding)
        {
            DiffInfo result = new DiffInfo();
            result.Left = left;
            result.Right = right;
            result.Type = SupportedImageDiffFormats.IsSupportedExtension(extension, null) ?
                EnumRevisionType.Image : EnumRevisionType.Text;
            result.Tool = GetDiffTool(extension);
            result.ComparisonMethod = comparisonMethod;
            result.Encoding = encoding;
            return result;
        }

        static DiffRevisionData GetDiffRevisionData(string revspec, string symbolicName, string defaultPath, string extension)
        {
            RepositoryData repository;
            RevisionInfo revision = FindDiffRevision(revspec, out repository);

            if (revision != null)
                return WriteDiffRevisionData(repository.GetContent(revision.Id), symbolicName, defaultPath, extension);

            DiffRevisionData local = NewDiffRevisionData(symbolicName, extension);
            local.file = revspec;
            local.bLocal = true;
            return local;
        }

        static DiffRevisionData GetPreviousDiffRevisionData(string revspec, string symbolicName, string defaultPath, string extension)
        {
            RepositoryData repository;
            RevisionInfo revision = FindDiffRevision(revspec, out repository);

            if (revision == null)
            {
                WorkspaceInfo wkInfo = WorkspaceStore.FindFromPath(revspec);
                repository = WorkspaceContent.GetRepository(wkInfo);
                WorkspaceContent.GetLoadedTree(wkInfo).TryGetValue(
                    WorkspaceContent.GetServerPath(wkInfo, revspec), out revision);
            }
            else
            {
                revision = revision.ParentId == -1 ? null : repository.GetRevision(revision.ParentId);
            }

            return WriteDiffRevisionData(revision == null ? null : repository.GetContent(revision.Id),
                symbolicName, defaultPath, extension);
        }

        // "revid:N@rep:R@repserver:S" or "rev:<workspace path>#cs:N"; null for a workspace file.
        static RevisionInfo FindDiffRevision(string revspec, out RepositoryData repository)
        {
            repository = null;

            if (revspec.StartsWith("revid:"))
            {
                string[] parts = revspec.Split('@');
                repository = RepositoryServer.Get().GetRepository(
                    parts[2].Substring("repserver:".Length), parts[1].Substring("rep:".Length));
                return repository.GetRevision(long.Parse(parts[0].Substring("revid:".Length)));
            }

            if (!revspec.StartsWith("rev:"))
                return null;

            int changesetStart = revspec.LastIndexOf("#cs:");
            string path = revspec.Substring("rev:".Length, changesetStart - "rev:".Length);
            WorkspaceInfo wkInfo = WorkspaceStore.FindFromPath(path);
            repository = WorkspaceContent.GetRepository(wkInfo);
            return repository.GetTree(long.Parse(revspec.Substring(changesetStart + "#cs:".Length)))
                .GetRevision(WorkspaceContent.GetServerPath(wkInfo, path));
        }

        static DiffRevisionData WriteDiffRevisionData(byte[] content, string symbolicName, string defaultPath, string extension)
        {
            DiffRevisionData result = NewDiffRevisionData(symbolicName, extension);
            string folder = Path.Combine(Path.GetTempPath(), "plastic-diff", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            result.file = Path.Combine(folder, Path.GetFileName(defaultPath));
            result.IsEmptyRevision = content == null;
            File.WriteAllBytes(result.file, content ?? new byte[0]);
            return result;
        }

        static DiffRevisionData NewDiffRevisionData(string symbolicName, string extension)
        {
            DiffRevisionData result = new DiffRevisionData();
            result.symbolicName = symbolicName;
            result.fileExt = extension;
            return result;
        }

        static string GetDiffTool(string extension)
        {
            DiffToolData[] tools = ClientConfig.Get().GetClientConfigData().DiffTools ?? new DiffToolData[0];

            foreach (DiffToolData tool in tools)
            {
                if (tool.Tools == null || tool.Tools.Length == 0)
                    continue;

                if (tool.FileExtensions == "*" || Array.IndexOf(
                        (tool.FileExtensions ?? string.Empty).Split(';'), extension) >= 0)
                    return tool.Tools[0];
            }

            return "$internal_builtin_tool";
        }

        // The entries of a workspace's local changes: the workspace file against its revision (the entry's left
        // one, or the one the workspace has loaded).
        public DiffInfo GetAddedDiffInfo(WorkspaceInfo wkInfo, DiffViewEntry entry, string comparisonMethod, string encoding, string extension)
        {
            string localPath = GetEntryLocalPath(wkInfo, entry);
            return NewDiffInfo(WriteDiffRevisionData(null, null, localPath, extension),
                GetDiffRevisionData(localPath, localPath, localPath, extension), extension, comparisonMethod, encoding);
        }

        public DiffInfo GetDeletedDiffInfo(WorkspaceInfo wkInfo, DiffViewEntry entry, string comparisonMethod, string encoding, string extension)
        {
            string localPath = GetEntryLocalPath(wkInfo, entry);
            return NewDiffInfo(GetEntryRevisionData(wkInfo, entry, localPath, extension),
                WriteDiffRevisionData(null, null, localPath, extension), extension, comparisonMethod, encoding);
        }

        public DiffInfo GetDiffInfo(WorkspaceInfo wkInfo, DiffViewEntry entry, string comparisonMethod, string encoding, string extension)
        {
            string localPath = GetEntryLocalPath(wkInfo, entry);
            return NewDiffInfo(GetEntryRevisionData(wkInfo, entry, localPath, extension),
                GetDiffRevisionData(localPath, localPath, localPath, extension), extension, comparisonMethod, encoding);
        }

        static string GetEntryLocalPath(WorkspaceInfo wkInfo, DiffViewEntry entry)
        {
            return entry.Path.StartsWith(wkInfo.ClientPath) ?
                entry.Path : WorkspaceContent.GetLocalPath(wkInfo, entry.Path);
        }

        static DiffRevisionData GetEntryRevisionData(
            WorkspaceInfo wkInfo, DiffViewEntry entry, string localPath, string extension)
        {
            RevisionInfo revision = entry.Left == null ? null : entry.Left.Revision;
            if (revision == null)
                return GetPreviousDiffRevisionData(localPath, null, localPath, extension);

            return WriteDiffRevisionData(WorkspaceContent.GetRepository(wkInfo).GetContent(revision.Id),
                string.Format("{0}#cs:{1}", localPath, revision.Changeset), localPath, extension);
        }

        public void LaunchDifferences(DiffInfo diffInfo, IToolLauncher xDiffLauncher, bool bWaitForExit)
        {
            DiffToolLauncher.Launch(diffInfo, bWaitForExit);
        }

        public List<ClientDiff> DiffChangeset(RepositoryInfo repInfo, long srcCsetId, long dstCsetId)
        {
            MountPointWithPath mount = new MountPointWithPath();
            mount.RepSpec = repInfo.GetRepSpec();
            mount.Mount = MountPoint.BuildNotLoadedRootMountPoint(mount.RepSpec);
            return ChangesetTreeDiff.Calculate(GetRepository(repInfo), mount, srcCsetId, dstCsetId);
        }

        public List<ClientDiff> DiffChangesetWithoutMergeTracking(RepositoryInfo repInfo, long baseCsetId, long csetId)
        {
            return DiffChangeset(repInfo, baseCsetId, csetId);
        }

        public WorkspaceSelector GetWorkspaceSelector(WorkspaceInfo wkInfo)
        {
            WorkspaceSelector result = new WorkspaceSelector();
            result.RepSpec = WorkspaceStore.GetRepositorySpec(wkInfo).ToString();
            result.BranchName = WorkspaceStore.GetBranchName(wkInfo);
            return result;
        }

        /// <summary>
        /// Label, changeset and shelve always come back empty (null and -1) and bResolveRepSpec is
        /// ignored, whereas the product fills them in from a label, changeset or shelve selector.
        /// </summary>
        public void GetSelectorUserInformation(WorkspaceSelector selector, out string repSpec, out string branchName, out string labelName, out long changesetNumber, out long shelveNumber, bool bResolveRepSpec)
        {
            repSpec = selector.RepSpec;
            branchName = selector.BranchName;
            labelName = null;
            changesetNumber = -1;
            shelveNumber = -1;
        }

        public void UndeleteRevision(RepositorySpec repSpec, RevSpec revSpec, string restorePath)
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(repSpec.Server, repSpec.Name);

            foreach (RevisionInfo revInfo in repository.GetTree(revSpec.changesetNumber).GetRevisionsByPath().Values)
            {
                if (revInfo.ItemId != revSpec.itemId)
                    continue;

                if (System.IO.File.Exists(restorePath) || System.IO.Directory.Exists(restorePath))
                    throw new InvalidOperationException(string.Format(
                        "The path '{0}' already exists.", restorePath));

                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(restorePath));
                GetRevisionDataToFile(repSpec, revInfo, restorePath);
                return;
            }

            throw new InvalidOperationException(string.Format(
                "The item {0} is not in changeset {1}.", revSpec.itemId, revSpec.changesetNumber));
        }

        // Moves the item on disk; a moved controlled file is recorded as moved in the workspace.
        public void Move(WorkspaceInfo wkInfo, string source, string destination, MoveModifiers options)
        {
            WorkspaceItemOperations.Move(wkInfo, source, destination);
        }

        public void Delete(WorkspaceInfo wkInfo, List<string> paths, DeleteModifiers options, DeleteProgress progress)
        {
            WorkspaceItemOperations.Delete(wkInfo, paths, options, progress);
        }

        public bool IsOnChangedTree(string path, WorkspaceInfo wkInfo)
        {
            // A directory holding controlled items changed, deleted or moved on disk.
            return WorkspaceContent.GetChanges(wkInfo, WorkspaceStatusOptions.FindChanged |
                WorkspaceStatusOptions.FindLocallyDeleted | WorkspaceStatusOptions.CalculateLocalMoves).Exists(
                    change => PathHelper.IsParentOf(path, change.Path) ||
                        (change.OldPath != null && PathHelper.IsParentOf(path, change.OldPath)));
        }

        public List<ClientXlink> GetXlinksInChangesetTree(RepositorySpec repSpec, long changesetId)
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(repSpec.Server, repSpec.Name);
            List<ClientXlink> result = new List<ClientXlink>();

            foreach (RevisionInfo revision in repository.GetTree(changesetId).GetRevisionsByPath().Values)
            {
                Codice.CM.Common.Tree.Xlink xlink = repository.GetXlink(revision.Id);
                if (xlink != null)
                    result.Add(NewClientXlink(xlink, repSpec));
            }

            return result;
        }

        // The xlink as the client sees it: with the changeset id it points to.
        static ClientXlink NewClientXlink(Codice.CM.Common.Tree.Xlink xlink, RepositorySpec parentRepSpec)
        {
            ClientXlink result = new ClientXlink();
            result.GUID = xlink.GUID;
            result.Root = xlink.Root;
            result.RepSpec = xlink.RepSpec;
            result.Writable = xlink.Writable;
            result.ChangesetGuid = xlink.ChangesetGuid;
            result.ChangesetId = Codice.Client.Common.Xlinks.XlinkResolver.Get().GetChangesetId(xlink, parentRepSpec);
            return result;
        }

        public ItemHistory GetRevisionHistory(RepositoryInfo repInfo, long itemId)
        {
            ItemHistory result = new ItemHistory();
            RepositoryData repository = GetRepository(repInfo);
            result.Revisions = repository.GetItemHistory(itemId);
            foreach (HistoryRevision revision in result.Revisions)
                result.Branches[revision.BranchId] = repository.GetBranch(revision.BranchId);
            return result;
        }

        public void Revert(string path, WorkspaceInfo wkInfo, RevisionInfo revInfo, RevisionInfo revToGet, string revisionSpec)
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
            byte[] content = RepositoryServer.Get().GetRepository(repSpec.Server, repSpec.Name).GetContent(revInfo.Id);

            if (content == null)
                throw new InvalidOperationException(string.Format(
                    "The revision {0} has no data.", revInfo.Id));

            System.IO.File.WriteAllBytes(tmpFile, content);
        }

        public void GetRevisionDatasToFiles(RepositorySpec[] repSpecs, RevisionInfo[] revInfos, string[] tmpFiles)
        {
            for (int i = 0; i < revInfos.Length; i++)
                GetRevisionDataToFile(repSpecs[i], revInfos[i], tmpFiles[i]);
        }

        public DiffInfo GetAddedDiffInfo(string revSpec, string symbolicName, string fileNameWithWorkspacePath, string comparisonMethod, string encoding, string extension, IToolLauncher xDiffLauncher, WorkspaceInfo currrentWk)
        {
            return NewDiffInfo(WriteDiffRevisionData(null, null, fileNameWithWorkspacePath, extension),
                GetDiffRevisionData(revSpec, symbolicName, fileNameWithWorkspacePath, extension),
                extension, comparisonMethod, encoding);
        }

        public TreeContent GetSelectorContent(RepositoryInfo repInfo, long changesetId, string path, bool bRecurse)
        {
            RepositoryData repository = GetRepository(repInfo);
            Dictionary<string, RevisionInfo> tree = repository.GetTree(changesetId).GetRevisionsByPath();

            if (!tree.ContainsKey(path))
                throw new InvalidOperationException(string.Format(
                    "The path '{0}' is not in changeset {1}.", path, changesetId));

            return new SelectorContent(BuildTreeNode(repository, tree, path, string.Empty, bRecurse));
        }

        static Codice.CM.Common.Tree.TreeNode BuildTreeNode(RepositoryData repository,
            Dictionary<string, RevisionInfo> tree, string path, string name, bool bRecurse)
        {
            Codice.CM.Common.Tree.TreeNode result = NewTreeNode(repository, name, tree[path]);
            string prefix = path == "/" ? "/" : path + "/";

            List<string> childPaths = new List<string>();
            foreach (string childPath in tree.Keys)
            {
                if (childPath != path && childPath.StartsWith(prefix) && childPath.IndexOf('/', prefix.Length) < 0)
                    childPaths.Add(childPath);
            }
            childPaths.Sort(StringComparer.Ordinal);

            foreach (string childPath in childPaths)
            {
                string childName = childPath.Substring(prefix.Length);
                result.Children.Add(bRecurse ?
                    BuildTreeNode(repository, tree, childPath, childName, true) :
                    NewTreeNode(repository, childName, tree[childPath]));
            }

            return result;
        }

        static Codice.CM.Common.Tree.TreeNode NewTreeNode(RepositoryData repository, string name, RevisionInfo revInfo)
        {
            Codice.CM.Common.Tree.Xlink xlink = repository.GetXlink(revInfo.Id);
            return xlink == null ? new Codice.CM.Common.Tree.TreeNode(name, revInfo) :
                new Codice.CM.Common.Tree.XlinkTreeNode(name, revInfo, xlink);
        }

        public TreeContent GetSelectorContent(string selectorText, string path, bool bRecurse)
        {
            // A "repository ... smartbranch "name"" selector: the head of that branch.
            string[] quoted = selectorText.Split('"');
            RepositorySpec repSpec = RepositorySpec.Parse(quoted[1]);
            RepositoryData repository = RepositoryServer.Get().GetRepository(repSpec.Server, repSpec.Name);
            return GetSelectorContent(repository.Info, repository.GetBranch(quoted[5]).Changeset, path, bRecurse);
        }

        public OutOfDateItems PartialCalulateOutOfDateItems(WorkspaceInfo wkInfo)
        {
            return Codice.Client.GameUI.Update.OutOfDateCalculator.CalculateOutOfDateItems(
                wkInfo.ClientPath, WorkspaceStore.GetRepositorySpec(wkInfo),
                Codice.Client.GameUI.Trees.LocalTreeLoader.GetLocalTree(wkInfo),
                Codice.Client.GameUI.Trees.TreeLoader.GetHeadTree(wkInfo).Tree,
                WorkspaceTreeLoader.UnsafeGetInternalChangedTree(wkInfo),
                PartialUpdateCmdImpl.CalculateFullyCheckedDirsBasedOnWkMode(wkInfo),
                new List<ErrorMessage>(), new Codice.Client.GameUI.Update.OutOfDateCalculator.InvolvedChangedItems(),
                Codice.Client.GameUI.Update.OutOfDateCalculator.Options.None,
                PathHelper.GetPathComparison(), PathHelper.GetPathSorter());
        }

        public RepositoryServerInfo GetRepositoryServerInfo(string server)
        {
            RepositoryServerInfo result = new RepositoryServerInfo(server);
            result.Owner = AclStore.Get().GetOwner(server, result);
            return result;
        }

        public void UpdateSecuredPath(RepositoryInfo repInfo, SecuredPathInfo secPathInfo, long[] newBrIds, AclParams aclParams)
        {
            AclStore.Get().UpdateSecuredPath(repInfo.Server, secPathInfo, newBrIds);
        }

        public SecuredPathInfo CreateSecuredPath(RepositoryInfo repInfo, string path, string tag, long[] brIds, AclParams aclParams)
        {
            return AclStore.Get().CreateSecuredPath(repInfo.Server, repInfo.Id, path, tag, brIds);
        }

        public void DeleteSecuredPath(RepositoryInfo repInfo, SecuredPathInfo secPathInfo)
        {
            AclStore.Get().DeleteSecuredPath(repInfo.Server, secPathInfo);
        }

        public IList<SecuredPathInfo> GetAllSecuredPaths(RepositoryInfo repositoryInfo)
        {
            return AclStore.Get().GetSecuredPaths(repositoryInfo.Server, repositoryInfo.Id);
        }

        public IList<SecuredPathInfo> GetSecuredPaths(RepositoryInfo repositoryInfo, string cmPath)
        {
            return AclStore.Get().GetSecuredPaths(repositoryInfo.Server, repositoryInfo.Id).FindAll(
                p => cmPath == p.Path || cmPath.StartsWith(p.Path.TrimEnd('/') + "/", StringComparison.Ordinal));
        }

        public CheckinTree PartialCheckin(WorkspaceInfo wkInfo, List<string> paths, string comment)
        {
            string issueTrackerMessage = null;
            return new Codice.Client.BaseCommands.CheckIn.CheckinOperation(
                wkInfo, new Codice.Client.GameUI.Checkin.CheckinProgress(), false, false).Checkin(
                    paths.ToArray(), comment, null, null, null, ref issueTrackerMessage);
        }

        // Nothing to check in: no changeset (-1).
        public CheckinResult CheckIn(WorkspaceInfo wkInfo, CheckinParams checkinParams)
        {
            CheckinResult result = new Codice.Client.BaseCommands.CheckIn.CheckinOperation().Run(wkInfo, checkinParams);
            return result ?? new CheckinResult { LastCreatedChangesetId = -1 };
        }

        public DiffInfo GetDeletedDiffInfo(string revSpec, string symbolicName, string fileNameWithWorkspacePath, string comparisonMethod, string encoding, string extension, IToolLauncher xDiffLauncher, WorkspaceInfo currrentWk)
        {
            return NewDiffInfo(GetDiffRevisionData(revSpec, symbolicName, fileNameWithWorkspacePath, extension),
                WriteDiffRevisionData(null, null, fileNameWithWorkspacePath, extension),
                extension, comparisonMethod, encoding);
        }

        public List<AnnotatedLine> AnnotateWithExtendedInfo(WorkspaceInfo wkInfo, RepositorySpec repSpec, RevisionInfo revInfo, string extension, string localPath, string comparisonMethod, string encoding)
        {
            return AnnotateCmdImpl.Annotate(repSpec, revInfo, localPath);
        }

        public void SetAttribute(RepositoryInfo repInfo, long attId, long objId, string attributeValue)
        {
            RepositoryServer.Get().GetRepository(repInfo.Server, repInfo.Id).
                SetAttributeValue(attId, objId, attributeValue);
        }

        public ReviewInfo CreateCodeReview(RepositoryInfo repInfo, ReviewInfo reviewInfo)
        {
            return CodeReviewStore.Get().CreateReview(repInfo, reviewInfo);
        }

        public void DeleteCodeReview(RepositoryInfo repInfo, long reviewId)
        {
            CodeReviewStore.Get().DeleteReview(repInfo, reviewId);
        }

        public IList GetReviewComments(RepositoryInfo repInfo, long reviewId)
        {
            CodeReviewStore.Get().GetReview(repInfo, reviewId);
            return CodeReviewStore.Get().GetComments(reviewId);
        }

        public CodeReviewCommentInfo GetReviewComment(RepositoryInfo repInfo, long reviewId, long commentId)
        {
            return CodeReviewStore.Get().GetComment(commentId);
        }

        public IList GetReviewCommentsFromReviewIds(RepositoryInfo repInfo, List<long> reviewIds)
        {
            List<CodeReviewCommentInfo> result = new List<CodeReviewCommentInfo>();
            foreach (long reviewId in reviewIds)
                result.AddRange(CodeReviewStore.Get().GetComments(reviewId));
            return result;
        }

        public long CreateCodeReviewComment(RepositoryInfo repInfo, long reviewId, string comment, CodeReviewCommentType type, long revisionId, string locationSpec, long changesetId)
        {
            return CodeReviewStore.Get().CreateComment(repInfo, reviewId, -1, comment, type, revisionId, locationSpec, changesetId);
        }

        public long CreateCodeReviewCommentReply(RepositoryInfo repInfo, long parentCommentId, string comment, CodeReviewCommentType type)
        {
            return CodeReviewStore.Get().ReplyComment(repInfo, parentCommentId, comment, type);
        }

        public ReviewCommentInfo EditReviewComment(RepositoryInfo repInfo, long reviewId, CodeReviewCommentInfo editedComment)
        {
            return CodeReviewStore.Get().EditComment(editedComment);
        }

        public void DeleteReviewComment(RepositoryInfo repInfo, long commentId)
        {
            CodeReviewStore.Get().DeleteComment(commentId);
        }

        public ReviewInfo GetCodeReviewInfo(RepositoryInfo repInfo, long reviewId)
        {
            return CodeReviewStore.Get().GetReview(repInfo, reviewId);
        }

        public List<CodeReviewerInfo> GetReviewers(RepositoryInfo repInfo, long reviewId)
        {
            return CodeReviewStore.Get().GetReviewers(repInfo, reviewId);
        }

        public CodeReviewerInfo AddReviewer(RepositoryInfo repInfo, long reviewId, SEID reviewer)
        {
            return CodeReviewStore.Get().AddReviewer(repInfo, reviewId, reviewer);
        }

        public void RemoveReviewer(RepositoryInfo repInfo, long reviewId, SEID reviewer)
        {
            CodeReviewStore.Get().RemoveReviewer(repInfo, reviewId, reviewer);
        }

        public CodeReviewerInfo LegacyUpdateReviewer(RepositoryInfo repInfo, long reviewId, SEID reviewer, CodeReviewStatus status, string statusChangeComment)
        {
            return CodeReviewStore.Get().UpdateReviewer(repInfo, reviewId, reviewer, status);
        }

        public CodeReviewerInfo UpdateReviewer(RepositoryInfo repInfo, long reviewId, SEID reviewer, CodeReviewStatus status, string statusChangeComment)
        {
            return CodeReviewStore.Get().UpdateReviewer(repInfo, reviewId, reviewer, status);
        }

        public void EditReviewTitle(RepositoryInfo repInfo, long reviewId, string title)
        {
            CodeReviewStore.Get().EditTitle(repInfo, reviewId, title);
        }

        public void EditMergeRequestDestinationBranch(RepositoryInfo repInfo, long reviewId, long newMergeDestinationBranchId)
        {
            CodeReviewStore.Get().EditDestination(repInfo, reviewId, newMergeDestinationBranchId);
        }

        public void EditMergeRequestStatus(RepositoryInfo repInfo, long reviewId, MergeRequestStatus newStatus, long mergeChangesetId)
        {
            CodeReviewStore.Get().EditStatus(repInfo, reviewId, newStatus, mergeChangesetId);
        }

        public List<ClientDiff> DiffChangeset(MountPointWithPath mount, long srcCsetId, long dstCsetId)
        {
            return ChangesetTreeDiff.Calculate(RepositoryServer.Get().GetRepository(
                mount.RepSpec.Server, mount.RepSpec.Name), mount, srcCsetId, dstCsetId);
        }

        // Files locked on another branch or by another user fail all the checkout, or are left out when told so.
        public WkCheckoutResult CheckOut(WorkspaceInfo wkInfo, string[] paths, CheckoutModifiers options)
        {
            RepositorySpec repSpec = WorkspaceStore.GetRepositorySpec(wkInfo);
            RepositoryData repository = RepositoryServer.Get().GetRepository(repSpec.Server, repSpec.Name);
            long branchId = repository.GetBranch(WorkspaceStore.GetBranchName(wkInfo)).Id;
            string user = RepositoryServer.Get().GetCurrentUser().Data;

            List<string> free = new List<string>();
            string failed = "Some items are locked:";

            foreach (string path in paths)
            {
                string cmPath = WorkspaceContent.GetServerPath(wkInfo, path);
                LockInfo held = new LockHandler(repSpec.Server).ListLocks(repository.Info.Id, -1, ListLockOptions.Private)
                    .Find(l => l.CmPath == cmPath && (l.SEIDData != user || l.HolderBranchId != branchId));

                if (held == null)
                    free.Add(path);
                else
                    failed += string.Format("\n{0} (wk:branch {1} owner:{2})", cmPath, held.HolderBranchId, held.SEIDData);
            }

            if (free.Count < paths.Length && (options & CheckoutModifiers.IgnoreFailedLocks) == 0)
                throw new CmException("ITEMS_ALREADY_LOCKED", failed);

            return CheckOut(wkInfo, free.ToArray(), false);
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
