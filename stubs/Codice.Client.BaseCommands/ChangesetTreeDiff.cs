// Stand-in for the client core's differences of two changesets (Codice.Client.BaseCommands): their trees (a shelve's is
// its base's with the shelved contents) compared by item: items added, changed and removed, and items whose id is in
// both trees under another path that is not just their parent's move (moved, and also changed when the data differs).
// An xlink changed to another target is a DiffXlinkChanged with the xlink it now points to.
using System.Collections.Generic;

using Codice.Client.BaseCommands.Merge;
using Codice.Client.Commands;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;
using Codice.CM.Server;

namespace Codice.Client.BaseCommands
{
    static class ChangesetTreeDiff
    {
        internal static List<ClientDiff> Calculate(
            RepositoryData repository, MountPointWithPath mount, long srcCsetId, long dstCsetId)
        {
            Dictionary<string, RevisionInfo> srcTree = FindMerge.GetTree(repository, srcCsetId);
            Dictionary<string, RevisionInfo> dstTree = FindMerge.GetTree(repository, dstCsetId);
            Dictionary<long, string> srcPaths = GetPathsByItem(srcTree);
            Dictionary<long, string> dstPaths = GetPathsByItem(dstTree);

            List<ClientDiff> result = new List<ClientDiff>();
            foreach (KeyValuePair<string, RevisionInfo> dst in dstTree)
            {
                string srcPath;
                RevisionInfo src = srcPaths.TryGetValue(dst.Value.ItemId, out srcPath) ? srcTree[srcPath] : null;

                if (src != null && srcPath != dst.Key && IsMovedItself(srcPath, dst.Key, srcTree, dstTree))
                    result.Add(NewMoved(mount, srcPath, dst.Key, src, dst.Value));

                if (src != null && src.Id == dst.Value.Id)
                    continue;

                result.Add(NewClientDiff(mount, dst.Key, dst.Value, src, src == null ?
                    Difference.DiffNodeStatus.Added : Difference.DiffNodeStatus.Changed,
                    src == null || repository.GetXlink(src.Id) == null ? null : repository.GetXlink(dst.Value.Id)));
            }

            foreach (KeyValuePair<string, RevisionInfo> src in srcTree)
            {
                if (!dstPaths.ContainsKey(src.Value.ItemId))
                    result.Add(NewClientDiff(mount, src.Key, src.Value, src.Value, Difference.DiffNodeStatus.Removed, null));
            }

            foreach (ClientDiff diff in result)
            {
                diff.RepId = repository.Info.Id;
                diff.ChangesetId = srcCsetId;
                diff.DstChangesetId = dstCsetId;
            }

            return result;
        }

        static Dictionary<long, string> GetPathsByItem(Dictionary<string, RevisionInfo> tree)
        {
            Dictionary<long, string> result = new Dictionary<long, string>();
            foreach (KeyValuePair<string, RevisionInfo> item in tree)
                result[item.Value.ItemId] = item.Key;
            return result;
        }

        // Renamed, or under another directory item.
        static bool IsMovedItself(string srcPath, string dstPath,
            Dictionary<string, RevisionInfo> srcTree, Dictionary<string, RevisionInfo> dstTree)
        {
            int srcSeparator = srcPath.LastIndexOf('/');
            int dstSeparator = dstPath.LastIndexOf('/');
            if (srcPath.Substring(srcSeparator) != dstPath.Substring(dstSeparator))
                return true;

            RevisionInfo srcParent;
            RevisionInfo dstParent;
            return !srcTree.TryGetValue(srcSeparator == 0 ? "/" : srcPath.Substring(0, srcSeparator), out srcParent) ||
                !dstTree.TryGetValue(dstSeparator == 0 ? "/" : dstPath.Substring(0, dstSeparator), out dstParent) ||
                srcParent.ItemId != dstParent.ItemId;
        }

        static ClientDiff NewMoved(
            MountPointWithPath mount, string srcPath, string dstPath, RevisionInfo src, RevisionInfo dst)
        {
            DiffMoved moved = new DiffMoved();
            moved.Path = dstPath;
            moved.SrcPath = srcPath;
            moved.DstPath = dstPath;
            moved.RevInfo = dst;
            moved.DstRevInfo = dst;
            moved.Base = src;
            moved.SrcRevInfo = src;
            moved.Status = Difference.DiffNodeStatus.RelocatedFrom;
            moved.ParentItemId = -1;
            moved.ItemId = dst.ItemId;

            ClientDiff result = new ClientDiff();
            result.Mount = mount;
            result.Diff = moved;
            return result;
        }

        static ClientDiff NewClientDiff(
            MountPointWithPath mount, string path, RevisionInfo revInfo, RevisionInfo baseRevInfo,
            Difference.DiffNodeStatus status, Codice.CM.Common.Tree.Xlink xlink)
        {
            ClientDiff result = new ClientDiff();
            result.Mount = mount;
            result.Diff = xlink == null ? new DiffChanged(revInfo, 0, path, -1, status, baseRevInfo, 0) :
                new DiffXlinkChanged { Xlink = xlink, RevInfo = revInfo, Path = path, ParentItemId = -1,
                    Status = status, Base = baseRevInfo };
            result.Diff.ItemId = revInfo.ItemId;
            return result;
        }
    }
}
