// Stand-in for the workspace server's check-in, undo and shelve (Codice.CM.WorkspaceServer): they act on the
// pending changes (WorkspaceContent) under the given paths.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.CM.Common;
using Codice.CM.Common.Tree;
using Codice.CM.Server;

namespace Codice.CM.WorkspaceServer
{
    public static class WorkspaceOperations
    {
        public static ChangesetInfo Checkin(WorkspaceInfo wkInfo, IList<string> paths, string comment)
        {
            RepositoryData repository = WorkspaceContent.GetRepository(wkInfo);
            BranchInfo branch = repository.GetBranch(WorkspaceStore.GetBranchName(wkInfo));
            long loaded = WorkspaceContent.GetLoadedChangeset(wkInfo);

            if (branch.Changeset != loaded)
                throw new CmClientMergeNeededException(branch.Changeset);

            Dictionary<string, RevisionInfo> tree = WorkspaceContent.GetLoadedTree(wkInfo);
            Dictionary<string, byte[]> contents = new Dictionary<string, byte[]>();
            Dictionary<string, Xlink> xlinks = new Dictionary<string, Xlink>();
            List<string> removed = new List<string>();

            foreach (ChangeInfo change in GetChanges(wkInfo, paths))
            {
                string serverPath = WorkspaceContent.GetServerPath(wkInfo, change.Path);

                if (change.IsXlink)
                {
                    xlinks[serverPath] = NewXlink(change.ClientXLink);
                    AddParents(tree, contents, serverPath);
                    continue;
                }

                if (change.ChangeTypes == ChangeTypes.LocallyDeleted || change.ChangeTypes == ChangeTypes.Deleted)
                {
                    tree.Remove(serverPath);
                    removed.Add(serverPath);
                    continue;
                }

                if (change.ChangeTypes == ChangeTypes.MovedChanged)
                {
                    tree.Remove(WorkspaceContent.GetServerPath(wkInfo, change.OldPath));
                    tree[serverPath] = change.RevInfo;
                    AddParents(tree, contents, serverPath);

                    byte[] content = File.ReadAllBytes(change.Path);
                    if (!content.AsSpan().SequenceEqual(repository.GetContent(change.RevInfo.Id)))
                        contents[serverPath] = content;
                    continue;
                }

                contents[serverPath] = File.ReadAllBytes(change.Path);
                AddParents(tree, contents, serverPath);
            }

            AddRemovedParents(tree, contents, removed);

            if (contents.Count == 0 && xlinks.Count == 0 && tree.Count == WorkspaceContent.GetLoadedTree(wkInfo).Count)
                return null;

            WorkspaceContent.RemoveMoves(wkInfo, GetPaths(GetChanges(wkInfo, paths)));
            WorkspaceContent.RemoveAdded(wkInfo, GetPaths(GetChanges(wkInfo, paths)));

            ChangesetInfo result = repository.Checkin(
                branch, comment, RepositoryServer.Get().GetUserName(RepositoryServer.Get().GetCurrentUser()),
                tree, contents, xlinks);
            WorkspaceContent.SetLoadedChangeset(wkInfo, result.ChangesetId);
            new LockHandler(WorkspaceStore.GetRepositorySpec(wkInfo).Server).Checkin(
                repository.Info.Id, branch.Id, contents.Keys.Concat(removed).ToList());

            foreach (Codice.CM.Common.Merge.PendingMergeLink link in DataStore.Merge.PendingMergeLinks.Get(wkInfo))
            {
                if (link.MergeType == MergeType.Merge)
                    repository.AddMergeLink(result.ChangesetId, link.SourceChangesetId);
            }

            DataStore.Merge.PendingMergeLinks.Clear(wkInfo);
            return result;
        }

        // What the server keeps of an xlink: the target repository and the changeset by its GUID.
        static Xlink NewXlink(Codice.Client.Commands.Xlinks.ClientXlink clientXlink)
        {
            Xlink result = new Xlink();
            result.GUID = Guid.NewGuid();
            result.Root = clientXlink.Root;
            result.RepSpec = clientXlink.RepSpec;
            result.Writable = clientXlink.Writable;
            result.ChangesetGuid = RepositoryServer.Get().GetRepository(clientXlink.RepSpec.Server,
                clientXlink.RepSpec.Name).GetChangeset(clientXlink.ChangesetId).GUID;
            return result;
        }

        public static void Undo(WorkspaceInfo wkInfo, IList<string> paths)
        {
            RepositoryData repository = WorkspaceContent.GetRepository(wkInfo);
            List<ChangeInfo> changes = GetChanges(wkInfo, paths);
            ReleaseCheckoutLocks(wkInfo, GetPaths(changes));
            WorkspaceContent.RemoveMoves(wkInfo, GetPaths(changes));
            WorkspaceContent.RemoveAdded(wkInfo, GetPaths(changes));

            foreach (ChangeInfo change in changes)
            {
                if (change.ChangeTypes == ChangeTypes.Private || change.ChangeTypes == ChangeTypes.Added)
                    continue;

                string target = change.OldPath ?? change.Path;

                if (change.OldPath != null)
                    File.Delete(change.Path);

                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.WriteAllBytes(target, repository.GetContent(change.RevInfo.Id));
            }

            // A merge whose changes are all undone is undone too.
            if (GetChanges(wkInfo, new List<string> { wkInfo.ClientPath }).TrueForAll(
                    change => change.ChangeTypes == ChangeTypes.Private))
                DataStore.Merge.PendingMergeLinks.Clear(wkInfo);
        }

        // Undoes the checkouts under the given paths whose content is the loaded one; returns their paths.
        public static List<string> UndoUnchanged(WorkspaceInfo wkInfo, IList<string> paths)
        {
            List<string> result = GetChanges(wkInfo, paths).FindAll(
                change => change.ChangeTypes == ChangeTypes.CheckedOut).ConvertAll(change => change.Path);
            ReleaseCheckoutLocks(wkInfo, result);
            WorkspaceContent.RemoveMoves(wkInfo, result);
            return result;
        }

        // Undoing the checkout of a file releases the lock the checkout took.
        static void ReleaseCheckoutLocks(WorkspaceInfo wkInfo, IEnumerable<string> paths)
        {
            RepositoryData repository = WorkspaceContent.GetRepository(wkInfo);
            new LockHandler(WorkspaceStore.GetRepositorySpec(wkInfo).Server).UndoCheckout(repository.Info.Id,
                repository.GetBranch(WorkspaceStore.GetBranchName(wkInfo)).Id, paths.Select(path =>
                    WorkspaceContent.GetServerPath(wkInfo, path)).Where(cmPath =>
                    WorkspaceContent.IsCheckedOut(wkInfo, cmPath)).ToList());
        }

        public static ShelveData Shelve(WorkspaceInfo wkInfo, IList<string> paths, string comment)
        {
            Dictionary<string, byte[]> contents = new Dictionary<string, byte[]>();

            foreach (ChangeInfo change in GetChanges(wkInfo, paths))
            {
                if (change.OldPath != null)
                    contents[WorkspaceContent.GetServerPath(wkInfo, change.OldPath)] = null;

                contents[WorkspaceContent.GetServerPath(wkInfo, change.Path)] =
                    change.ChangeTypes == ChangeTypes.LocallyDeleted || change.ChangeTypes == ChangeTypes.Deleted ?
                    null : File.ReadAllBytes(change.Path);
            }

            if (contents.Count == 0)
                return null;

            return WorkspaceContent.GetRepository(wkInfo).CreateShelve(
                WorkspaceContent.GetLoadedChangeset(wkInfo), comment,
                RepositoryServer.Get().GetUserName(RepositoryServer.Get().GetCurrentUser()), contents);
        }

        // Loads the given changeset: files that changed between the loaded tree and its tree are written
        // (unless changed on disk: those are kept and reported), files it has not are deleted.
        public static UpdateResult Update(WorkspaceInfo wkInfo, long changesetId)
        {
            RepositoryData repository = WorkspaceContent.GetRepository(wkInfo);
            Dictionary<string, RevisionInfo> loaded = WorkspaceContent.GetLoadedTree(wkInfo);
            Dictionary<string, RevisionInfo> target = repository.GetTree(changesetId).GetRevisionsByPath();

            HashSet<string> changedOnDisk = new HashSet<string>();
            foreach (ChangeInfo change in WorkspaceContent.GetChanges(wkInfo,
                WorkspaceStatusOptions.FindChanged | WorkspaceStatusOptions.FindLocallyDeleted))
                changedOnDisk.Add(WorkspaceContent.GetServerPath(wkInfo, change.Path));

            UpdateResult result = new UpdateResult();

            foreach (KeyValuePair<string, RevisionInfo> item in loaded)
            {
                if ((item.Value.Type == EnumRevisionType.Directory && repository.GetXlink(item.Value.Id) == null) ||
                    target.ContainsKey(item.Key))
                    continue;

                if (changedOnDisk.Contains(item.Key))
                {
                    result.Messages.Add(NewReportLine(wkInfo, item.Key));
                    continue;
                }

                // An xlink's folder goes with the target repository's files it holds.
                if (Directory.Exists(WorkspaceContent.GetLocalPath(wkInfo, item.Key)))
                    Directory.Delete(WorkspaceContent.GetLocalPath(wkInfo, item.Key), true);

                File.Delete(WorkspaceContent.GetLocalPath(wkInfo, item.Key));
                result.UpdatedItems.Add(WorkspaceContent.GetLocalPath(wkInfo, item.Key));
            }

            foreach (KeyValuePair<string, RevisionInfo> item in target)
            {
                string localPath = WorkspaceContent.GetLocalPath(wkInfo, item.Key);
                RevisionInfo loadedRevision;
                bool bLoaded = loaded.TryGetValue(item.Key, out loadedRevision) && loadedRevision.Id == item.Value.Id;
                Xlink xlink = repository.GetXlink(item.Value.Id);

                // An xlink's folder gets the target repository's tree at the xlinked changeset.
                if (xlink != null && !(bLoaded && Directory.Exists(localPath)))
                {
                    XLinkCmdImpl.LoadTarget(localPath, xlink.RepSpec, Codice.Client.Common.Xlinks.XlinkResolver.Get()
                        .GetChangesetId(xlink, WorkspaceStore.GetRepositorySpec(wkInfo)));
                    result.UpdatedItems.Add(localPath);
                }

                if (item.Value.Type == EnumRevisionType.Directory)
                {
                    Directory.CreateDirectory(localPath);
                    continue;
                }

                if (bLoaded && File.Exists(localPath))
                    continue;

                if (changedOnDisk.Contains(item.Key))
                {
                    result.Messages.Add(NewReportLine(wkInfo, item.Key));
                    continue;
                }

                Directory.CreateDirectory(Path.GetDirectoryName(localPath));
                File.WriteAllBytes(localPath, repository.GetContent(item.Value.Id));
                result.UpdatedItems.Add(localPath);
            }

            WorkspaceContent.SetLoadedChangeset(wkInfo, changesetId);
            return result;
        }

        // Sets the workspace on the given branch and loads the given changeset of it.
        public static UpdateResult Switch(WorkspaceInfo wkInfo, string branchName, long changesetId)
        {
            WorkspaceStore.SetBranchName(wkInfo, branchName);
            return Update(wkInfo, changesetId);
        }

        // Writes the given files as they are on the head of the workspace's branch, over their changes on disk.
        public static void ForceUpdate(WorkspaceInfo wkInfo, IList<string> files)
        {
            RepositoryData repository = WorkspaceContent.GetRepository(wkInfo);
            Dictionary<string, RevisionInfo> head = repository.GetTree(repository.GetBranch(
                WorkspaceStore.GetBranchName(wkInfo)).Changeset).GetRevisionsByPath();

            foreach (string file in files)
            {
                RevisionInfo revision;
                if (head.TryGetValue(WorkspaceContent.GetServerPath(wkInfo, file), out revision))
                    File.WriteAllBytes(file, repository.GetContent(revision.Id));
            }
        }

        static ReportLine NewReportLine(WorkspaceInfo wkInfo, string serverPath)
        {
            ReportLine result = new ReportLine();
            result.ItemPath = WorkspaceContent.GetLocalPath(wkInfo, serverPath);
            result.Message = "The item has changes in the workspace: it was kept.";
            return result;
        }

        // Writes the shelved contents over the workspace (deleting the files the shelve deleted).
        public static List<ErrorMessage> ApplyShelve(WorkspaceInfo wkInfo, long shelveChangesetId)
        {
            ShelveData shelve = WorkspaceContent.GetRepository(wkInfo).GetShelve(shelveChangesetId);

            foreach (KeyValuePair<string, byte[]> content in shelve.Contents)
            {
                string localPath = WorkspaceContent.GetLocalPath(wkInfo, content.Key);

                if (content.Value == null)
                {
                    File.Delete(localPath);
                    continue;
                }

                Directory.CreateDirectory(Path.GetDirectoryName(localPath));
                File.WriteAllBytes(localPath, content.Value);
            }

            return new List<ErrorMessage>();
        }

        // A Gluon (partial) check-in: the changes under the given paths go on top of the branch head, and the
        // workspace loads the revisions it created item by item. An item the head changed since the workspace
        // loaded it is a conflict (a file conflict when it is a changed file), unless its item id is skipped.
        public static ChangesetInfo PartialCheckin(WorkspaceInfo wkInfo, IList<string> paths, string comment,
            ICollection<long> skippedItemIds, Codice.Client.GameUI.Checkin.CheckinProgress progress)
        {
            RepositoryData repository = WorkspaceContent.GetRepository(wkInfo);
            BranchInfo branch = repository.GetBranch(WorkspaceStore.GetBranchName(wkInfo));
            Dictionary<string, RevisionInfo> head = repository.GetTree(branch.Changeset).GetRevisionsByPath();
            Dictionary<string, RevisionInfo> loaded = WorkspaceContent.GetLoadedTree(wkInfo);
            Dictionary<string, byte[]> contents = new Dictionary<string, byte[]>();
            List<string> removed = new List<string>();
            List<ChangeInfo> changes = GetChanges(wkInfo, paths);
            Codice.CM.Common.Checkin.Partial.CheckinConflictsException conflicts =
                new Codice.CM.Common.Checkin.Partial.CheckinConflictsException();
            Codice.CM.Common.Mount.MountPointWithPath mount = Codice.CM.Common.Mount.MountPointWithPath
                .BuildWorkspaceRootMountPoint(WorkspaceStore.GetRepositorySpec(wkInfo));

            foreach (ChangeInfo change in changes)
            {
                string serverPath = WorkspaceContent.GetServerPath(wkInfo, change.Path);
                string oldServerPath = change.OldPath == null ?
                    serverPath : WorkspaceContent.GetServerPath(wkInfo, change.OldPath);
                RevisionInfo mine = loaded.ContainsKey(oldServerPath) ? loaded[oldServerPath] : null;
                RevisionInfo theirs = head.ContainsKey(oldServerPath) ? head[oldServerPath] : null;

                if ((mine == null) != (theirs == null) || (mine != null && mine.Id != theirs.Id))
                {
                    long itemId = (mine ?? theirs).ItemId;
                    if (skippedItemIds.Contains(itemId))
                        continue;

                    Codice.CM.Common.Checkin.Partial.CheckinConflict conflict =
                        new Codice.CM.Common.Checkin.Partial.CheckinConflict();
                    conflict.ItemId = itemId;
                    conflict.Mount = mount;
                    conflict.CmPath = oldServerPath;
                    conflicts.Conflicts.Add(conflict);

                    if ((change.ChangeTypes & ~ChangeTypes.CheckedOut) != ChangeTypes.Changed ||
                        mine == null || theirs == null)
                        continue;

                    Codice.CM.Common.Partial.GluonFileConflict fileConflict =
                        new Codice.CM.Common.Partial.GluonFileConflict();
                    fileConflict.CmPath = serverPath;
                    fileConflict.ItemId = itemId;
                    fileConflict.Mount = mount;
                    fileConflict.Base = mine;
                    fileConflict.Source = theirs;
                    conflicts.FileConflicts.Add(fileConflict);
                    continue;
                }

                if (change.ChangeTypes == ChangeTypes.LocallyDeleted || change.ChangeTypes == ChangeTypes.Deleted)
                {
                    head.Remove(serverPath);
                    removed.Add(serverPath);
                    continue;
                }

                if (change.OldPath != null)
                {
                    head.Remove(oldServerPath);
                    removed.Add(oldServerPath);
                    head[serverPath] = change.RevInfo;
                }

                contents[serverPath] = File.ReadAllBytes(change.Path);
                AddParents(head, contents, serverPath);
                progress.SizeToUpload += contents[serverPath].Length;
                progress.FilesToUpload++;
            }

            if (conflicts.Conflicts.Count > 0)
                throw conflicts;

            AddRemovedParents(head, contents, removed);

            if (contents.Count == 0 && removed.Count == 0)
                return null;

            WorkspaceContent.RemoveMoves(wkInfo, GetPaths(changes));
            WorkspaceContent.RemoveAdded(wkInfo, GetPaths(changes));

            ChangesetInfo result = repository.Checkin(
                branch, comment, RepositoryServer.Get().GetUserName(RepositoryServer.Get().GetCurrentUser()),
                head, contents);
            progress.UploadedSize = progress.SizeToUpload;
            new LockHandler(WorkspaceStore.GetRepositorySpec(wkInfo).Server).Checkin(
                repository.Info.Id, branch.Id, contents.Keys.Concat(removed).ToList());

            foreach (string serverPath in removed)
                WorkspaceContent.SetPartialRevision(wkInfo, serverPath, null);

            foreach (string serverPath in contents.Keys)
                WorkspaceContent.SetPartialRevision(wkInfo, serverPath, head[serverPath]);

            return result;
        }

        static List<ChangeInfo> GetChanges(WorkspaceInfo wkInfo, IList<string> paths)
        {
            List<ChangeInfo> result = new List<ChangeInfo>();

            foreach (ChangeInfo change in WorkspaceContent.GetChanges(wkInfo,
                WorkspaceStatusOptions.FindChanged | WorkspaceStatusOptions.FindLocallyDeleted |
                WorkspaceStatusOptions.FindPrivates | WorkspaceStatusOptions.CalculateLocalMoves))
            {
                if (IsUnder(change.Path, paths) || (change.OldPath != null && IsUnder(change.OldPath, paths)))
                    result.Add(change);
            }

            return result;
        }

        static HashSet<string> GetPaths(List<ChangeInfo> changes)
        {
            HashSet<string> result = new HashSet<string>();
            foreach (ChangeInfo change in changes)
            {
                result.Add(change.Path);
                if (change.OldPath != null)
                    result.Add(change.OldPath);
            }
            return result;
        }

        static bool IsUnder(string path, IList<string> paths)
        {
            foreach (string basePath in paths)
            {
                string fullBase = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar);
                if (path == fullBase || path.StartsWith(fullBase + Path.DirectorySeparatorChar))
                    return true;
            }

            return false;
        }

        // Removing an item makes a new revision of the folder that held it.
        static void AddRemovedParents(
            Dictionary<string, RevisionInfo> tree, Dictionary<string, byte[]> contents, List<string> removed)
        {
            foreach (string serverPath in removed)
            {
                string parent = serverPath.LastIndexOf('/') == 0 ? "/" : serverPath.Substring(0, serverPath.LastIndexOf('/'));
                if (tree.ContainsKey(parent))
                    contents[parent] = null;
            }
        }

        static void AddParents(
            Dictionary<string, RevisionInfo> tree, Dictionary<string, byte[]> contents, string serverPath)
        {
            for (int separator = serverPath.LastIndexOf('/'); separator > 0;
                separator = serverPath.LastIndexOf('/', separator - 1))
            {
                string parent = serverPath.Substring(0, separator);
                if (!tree.ContainsKey(parent))
                    contents[parent] = null;
            }
        }
    }
}
