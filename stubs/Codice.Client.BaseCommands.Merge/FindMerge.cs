// Stand-in for FindMerge of the client core (Codice.Client.BaseCommands.Merge): the merge of a source changeset
// into a workspace. Items are compared by item id in the source's tree, the common ancestor's tree (the first
// parent of the destination that is also a parent of the source, unless the source names it) and the workspace's
// loaded tree with the files changed on disk: items changed only on the source are applied, files changed on both
// sides are file conflicts, and clashes of adds, deletes and moves are directory conflicts. A source that is the
// ancestor, or already merged (a pending merge link of the workspace), leaves nothing to merge.
using System.Collections.Generic;

using Codice.Client.BaseCommands.Filters;
using Codice.Client.Commands;
using Codice.Client.Commands.Tree;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;
using Codice.CM.Interfaces;
using Codice.CM.Server;
using Codice.CM.WorkspaceServer;
using Codice.CM.WorkspaceServer.DataStore.Merge;

namespace Codice.Client.BaseCommands.Merge
{
    public static class FindMerge
    {
        public static MergeResult FindWithSolvedConflicts(
            WorkspaceInfo wkInfo,
            MergeSource mergeSource,
            MountPoint mount,
            TreeChangedNode changedTree,
            StoreMergeProgress storeMergeProgress,
            MergeConflictArray solvedConflicts,
            bool bIsIncomingMerge,
            IOperationsHandler opHandler,
            IWorkspaceTreeHandler treeHandler,
            ICloakedRulesLoader cloakedRulesLoader)
        {
            MergeResult result = Calculate(wkInfo, mergeSource, cloakedRulesLoader);

            if (result.ResultConflicts == null)
                return result;

            foreach (DirectoryConflict conflict in result.ResultConflicts.DirectoryConflicts)
            {
                int solved = solvedConflicts == null ? -1 : solvedConflicts.IndexOf(conflict);
                if (solved == -1)
                    continue;

                DirectoryConflict solvedConflict = (DirectoryConflict)solvedConflicts[solved];
                conflict.IsSolved = solvedConflict.IsSolved;
                conflict.Resolution = solvedConflict.Resolution;
                conflict.NewName = solvedConflict.NewName;
            }

            return result;
        }

        public static bool HasIncomingMergeFileConflictsInServer(
            WorkspaceInfo wkInfo,
            MergeSource mergeSource,
            MountPoint mount,
            TreeChangedNode workspaceTree,
            StoreMergeProgress storeMergeProgress,
            IOperationsHandler opHandler,
            IWorkspaceTreeHandler treeHandler)
        {
            MergeTreeResult result = Calculate(wkInfo, mergeSource, null).ResultConflicts;
            return result != null && result.FileConflicts.Count > 0;
        }

        internal static Dictionary<string, RevisionInfo> GetTree(RepositoryData repository, long changesetId)
        {
            if (changesetId >= 0)
                return repository.GetTree(changesetId).GetRevisionsByPath();

            ShelveData shelve = repository.GetShelve(changesetId);
            Dictionary<string, RevisionInfo> result = repository.GetTree(shelve.BaseChangeset).GetRevisionsByPath();

            foreach (KeyValuePair<string, byte[]> content in shelve.Contents)
            {
                if (content.Value == null)
                {
                    result.Remove(content.Key);
                    continue;
                }

                RevisionInfo revision = new RevisionInfo();
                revision.Id = changesetId;
                revision.ItemId = result.ContainsKey(content.Key) ? result[content.Key].ItemId : -content.Key.GetHashCode();
                revision.Changeset = changesetId;
                revision.Type = EnumRevisionType.Text;
                revision.Hash = content.Key;
                result[content.Key] = revision;
            }

            return result;
        }

        static MergeResult Calculate(
            WorkspaceInfo wkInfo, MergeSource source, ICloakedRulesLoader cloakedRulesLoader)
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(
                source.repInfo.Server, source.repInfo.Name);

            long ancestorId = source.ancestorCsetId >= 0 &&
                (source.mergeOptions & MergeOptions.Updateworkspace) == 0 ?
                    source.ancestorCsetId : FindAncestor(repository, source.srcCsetId, source.dstCsetId);

            MergeResult result = new MergeResult();
            // This stub records only one ancestor, the first common changeset that the
            // breadth-first walk in FindAncestor reaches. The client core's merge can find several
            // common ancestors and merge them recursively; that is why AncestorCsetIds is an
            // array.
            result.AncestorCsetIds = new long[] { ancestorId };
            result.ResultStatus = MergeResultStatus.OK;

            if (ancestorId == source.srcCsetId || (wkInfo != null &&
                    PendingMergeLinks.Get(wkInfo).Exists(link => link.SourceChangesetId == source.srcCsetId)))
                return result;

            result.ResultConflicts = new MergeTreeResult();

            Dictionary<long, KeyValuePair<string, RevisionInfo>> baseItems =
                ByItem(repository.GetTree(ancestorId).GetRevisionsByPath());
            Dictionary<long, KeyValuePair<string, RevisionInfo>> srcItems =
                ByItem(GetTree(repository, source.srcCsetId));
            Dictionary<string, RevisionInfo> dstTree =
                wkInfo != null && WorkspaceContent.GetLoadedChangeset(wkInfo) == source.dstCsetId ?
                WorkspaceContent.GetLoadedTree(wkInfo) : repository.GetTree(source.dstCsetId).GetRevisionsByPath();
            if (wkInfo != null && WorkspaceContent.GetLoadedChangeset(wkInfo) == source.dstCsetId)
                ApplyLocalChanges(wkInfo, dstTree);

            Dictionary<long, KeyValuePair<string, RevisionInfo>> dstItems = ByItem(dstTree);

            HashSet<long> itemIds = new HashSet<long>(baseItems.Keys);
            itemIds.UnionWith(srcItems.Keys);

            foreach (long itemId in itemIds)
            {
                KeyValuePair<string, RevisionInfo> b, s, d;
                baseItems.TryGetValue(itemId, out b);
                srcItems.TryGetValue(itemId, out s);
                dstItems.TryGetValue(itemId, out d);

                // In this stub, any item that is a directory on the base or on the source is
                // skipped, so adding, moving or deleting a directory gives no change and no
                // conflict. The client core versions directories as items and merges them too.
                if (IsDirectory(b) || IsDirectory(s) || Same(b, s))
                    continue;

                if (cloakedRulesLoader != null && cloakedRulesLoader.IsCloaked(s.Key ?? b.Key))
                    continue;

                AddChange(result.ResultConflicts, b, s, d, dstTree);
            }

            return result;
        }

        static void AddChange(
            MergeTreeResult result,
            KeyValuePair<string, RevisionInfo> b,
            KeyValuePair<string, RevisionInfo> s,
            KeyValuePair<string, RevisionInfo> d,
            Dictionary<string, RevisionInfo> dstTree)
        {
            Difference srcDiff = NewDiff(s, b);
            Difference dstDiff = NewDiff(d, b);

            if (Same(s, d))
                return;

            if (s.Value == null && d.Value == null)
            {
                result.DeleteDeleteWarnings.Add(new DeleteDeleteWarning {
                    SrcDelete = (DiffChanged)srcDiff, DstDelete = (DiffChanged)dstDiff });
                return;
            }

            if (b.Value == null)
            {
                RevisionInfo twin;
                if (dstTree.TryGetValue(s.Key, out twin))
                {
                    result.DirectoryConflicts.Add(new EvilTwinConflict(srcDiff, NewDiff(
                        new KeyValuePair<string, RevisionInfo>(s.Key, twin), b)));
                    return;
                }

                result.AddsToApply.Add((DiffChanged)srcDiff);
                return;
            }

            if (Same(b, d))
            {
                if (s.Value == null)
                    result.DeletesToApply.Add(srcDiff);
                else if (s.Key != b.Key && dstTree.ContainsKey(s.Key))
                    result.DirectoryConflicts.Add(new EvilTwinConflict(srcDiff, NewDiff(
                        new KeyValuePair<string, RevisionInfo>(s.Key, dstTree[s.Key]), b)));
                else if (s.Value.Id == b.Value.Id)
                    result.MovesToApply.Add((DiffMoved)srcDiff);
                else
                    result.FilesModifiedOnSource.Add(new FileConflict((DiffChanged)srcDiff, null, b.Value));
                return;
            }

            if (s.Value == null || d.Value == null)
            {
                bool bMoved = s.Value != null ? s.Key != b.Key : d.Key != b.Key;
                if (bMoved)
                {
                    result.DirectoryConflicts.Add(new MoveDeleteConflict(srcDiff, dstDiff));
                    return;
                }

                ChangeDeleteConflict conflict = new ChangeDeleteConflict(srcDiff, dstDiff);
                result.DirectoryConflicts.Add(conflict);
                (conflict.IsChangeDelete ? result.ChangeDeleteConflicts : result.DeleteChangeConflicts).Add(conflict);
                return;
            }

            if (s.Key != b.Key && d.Key != b.Key && s.Key != d.Key)
            {
                result.DirectoryConflicts.Add(new DivergentMoveConflict(srcDiff, dstDiff));
                return;
            }

            if (s.Value.Id == b.Value.Id || s.Value.Id == d.Value.Id)
            {
                result.FilesModifiedOnSource.Add(new FileConflict((DiffChanged)srcDiff, null, b.Value));
                return;
            }

            result.FileConflicts.Add(new FileConflict((DiffChanged)srcDiff, (DiffChanged)dstDiff, b.Value));
        }

        // Files changed on disk are changed on the destination (the merge reads them there); deleted ones are deleted.
        static void ApplyLocalChanges(WorkspaceInfo wkInfo, Dictionary<string, RevisionInfo> dstTree)
        {
            foreach (ChangeInfo change in WorkspaceContent.GetChanges(wkInfo,
                WorkspaceStatusOptions.FindChanged | WorkspaceStatusOptions.FindLocallyDeleted))
            {
                string serverPath = WorkspaceContent.GetServerPath(wkInfo, change.Path);

                if (change.ChangeTypes == ChangeTypes.LocallyDeleted)
                {
                    dstTree.Remove(serverPath);
                    continue;
                }

                RevisionInfo local = new RevisionInfo();
                local.Id = -1;
                local.ItemId = change.RevInfo.ItemId;
                local.Type = change.RevInfo.Type;
                local.Changeset = -1;
                dstTree[serverPath] = local;
            }
        }

        // The nearest changeset of the destination's parents (and merged sources) that is also one of the source's.
        internal static long FindAncestor(RepositoryData repository, long srcCsetId, long dstCsetId)
        {
            HashSet<long> srcParents = new HashSet<long>(GetParents(repository, ToChangeset(repository, srcCsetId)));

            foreach (long cset in GetParents(repository, dstCsetId))
            {
                if (srcParents.Contains(cset))
                    return cset;
            }

            return 0;
        }

        static List<long> GetParents(RepositoryData repository, long csetId)
        {
            List<long> result = new List<long>();
            Queue<long> pending = new Queue<long>();
            pending.Enqueue(csetId);

            while (pending.Count > 0)
            {
                long cset = pending.Dequeue();
                if (cset < 0 || result.Contains(cset))
                    continue;

                result.Add(cset);
                pending.Enqueue(repository.GetChangeset(cset).ParentId);

                foreach (long source in repository.GetMergeSources(cset))
                    pending.Enqueue(source);
            }

            return result;
        }

        static long ToChangeset(RepositoryData repository, long csetId)
        {
            return csetId < 0 ? repository.GetShelve(csetId).BaseChangeset : csetId;
        }

        static Dictionary<long, KeyValuePair<string, RevisionInfo>> ByItem(Dictionary<string, RevisionInfo> tree)
        {
            Dictionary<long, KeyValuePair<string, RevisionInfo>> result =
                new Dictionary<long, KeyValuePair<string, RevisionInfo>>();

            foreach (KeyValuePair<string, RevisionInfo> item in tree)
                result[item.Value.ItemId] = item;

            return result;
        }

        static bool Same(KeyValuePair<string, RevisionInfo> x, KeyValuePair<string, RevisionInfo> y)
        {
            if (x.Value == null || y.Value == null)
                return x.Value == y.Value;

            return x.Key == y.Key && x.Value.Id == y.Value.Id && x.Value.Hash == y.Value.Hash;
        }

        static bool IsDirectory(KeyValuePair<string, RevisionInfo> item)
        {
            return item.Value != null && item.Value.Type == EnumRevisionType.Directory;
        }

        static Difference NewDiff(KeyValuePair<string, RevisionInfo> item, KeyValuePair<string, RevisionInfo> baseItem)
        {
            if (item.Value == null && baseItem.Value == null)
                return null;

            Difference.DiffNodeStatus status = item.Value == null ? Difference.DiffNodeStatus.Removed :
                baseItem.Value == null ? Difference.DiffNodeStatus.Added : Difference.DiffNodeStatus.Changed;

            DiffChanged result = item.Key != baseItem.Key && item.Value != null && baseItem.Value != null ?
                new DiffMoved { SrcPath = baseItem.Key, DstPath = item.Key, SrcRevInfo = baseItem.Value, DstRevInfo = item.Value } :
                new DiffChanged();

            result.RevInfo = item.Value;
            result.Base = baseItem.Value;
            result.Path = item.Key ?? baseItem.Key;
            result.Status = status;
            result.ItemId = (item.Value ?? baseItem.Value).ItemId;
            return result;
        }
    }
}
