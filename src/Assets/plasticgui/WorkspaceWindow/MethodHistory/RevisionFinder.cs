/*
 * Builds the revision list for one file's method history. It loads the item's revision history and
 * wraps each revision with its branch name and the file's extension. It may add a synthetic local
 * entry for workspace changes, then links merge destinations to their sources. Entries are keyed
 * by revision id, and the local one uses LOCAL_CHECKEDOUT_ID. GetRevisions can also overwrite
 * mRevInfo.Id as a side effect.
 */
using System.IO;
using System.Collections.Generic;

using Codice.CM.Common;

using Codice.Client.BaseCommands;


namespace PlasticGui.WorkspaceWindow.MethodHistory
{
    internal class RevisionFinder
    {
        internal RevisionFinder(
            WorkspaceInfo wkInfo,
            string path,
            RepositoryInfo repInfo,
            RevisionInfo revInfo,
            bool bHasChanges)
        {
            mWkInfo = wkInfo;
            mPath = path;
            mRepInfo = repInfo;
            mbHasChanges = bHasChanges;
            mRevInfo = revInfo;
        }

        internal ICollection<MethodHistoryRevision> GetRevisions()
        {
            Codice.Client.Commands.ItemHistory itemHistory =
                Plastic.API.GetRevisionHistory(mRepInfo, mRevInfo.ItemId);

            // Sized to the history count; Add throws if two history revisions share an id.
            Dictionary<long, MethodHistoryRevision> result = 
                new Dictionary<long, MethodHistoryRevision>(itemHistory.Revisions.Count);

            foreach (HistoryRevision rev in itemHistory.Revisions)
            {
                RevisionInfo revInfo = GetRevisionInfoFromHistoryRevision(
                    mRevInfo.ItemId, rev);

                MethodHistoryRevision entry = new MethodHistoryRevision(
                    revInfo, 
                    itemHistory.Branches[revInfo.BranchId].Name,
                    Path.GetExtension(mPath));

                result.Add(revInfo.Id, entry);
            }

            Codice.Client.Commands.WkTree.WorkspaceTreeNode wkNode =
                Plastic.API.GetWorkspaceTreeNode(mWkInfo, mPath);

            // Must run after the history entries are added, since it may read them or collide with
            // their keys.
            AddWorkspaceRevisionIfNeeded(wkNode, result);

            IList<RevisionMerge> revisionMerges = Plastic.API.GetRevisionMerges(
                mRepInfo.Server, mRepInfo.Id, mRevInfo.ItemId,
                ObjectType.File,//as the path is from a file, we won't get directories here
                MergeChangeType.All);

            // Runs last so that both ends of a merge, including the local entry, can be found by
            // id.
            FillRevisionMerges(revisionMerges, result);

            return result.Values;
        }

        void AddWorkspaceRevisionIfNeeded(
            Codice.Client.Commands.WkTree.WorkspaceTreeNode wkNode,
            Dictionary<long, MethodHistoryRevision> result)
        {
            // A local entry is added only when the workspace node exists and is checked out or the
            // caller reported changes. Its branch name is "local".
            if (wkNode != null && (wkNode.RevInfo.CheckedOut || mbHasChanges))
            {
                MethodHistoryRevision wkEntry = new MethodHistoryRevision(
                    RevisionInfoCloner.CloneRevision(wkNode.RevInfo),
                    "local", Path.GetExtension(mPath));

                wkEntry.SetLocalData(mPath);
                // The parent is fixed before the id is replaced. For a node that is not checked
                // out, FixParentId returns the cloned revision's own id, which would already be -2
                // if the order were swapped.
                wkEntry.Revision.ParentId = FixParentId(wkEntry, wkNode);
                wkEntry.Revision.Id = LOCAL_CHECKEDOUT_ID;

                result.Add(LOCAL_CHECKEDOUT_ID, wkEntry);
                return;
            }

            // No local entry was made but the caller's revision still carries the local id. It is
            // then replaced by the id of the last entry enumerated; with no entries it stays -2.
            if (mRevInfo.Id != LOCAL_CHECKEDOUT_ID)
                return;

            foreach (MethodHistoryRevision entry in result.Values)
                mRevInfo.Id = entry.Revision.Id;
        }

        void FillRevisionMerges(
            IList<RevisionMerge> revisionMerges,
            Dictionary<long, MethodHistoryRevision> result)
        {
            if (revisionMerges == null || revisionMerges.Count == 0)
                return;

            // Self-merges and merges with an end outside this history are skipped. When several
            // merges share a destination, the last one processed sets RevisionMerge.
            foreach (RevisionMerge merge in revisionMerges)
            {
                if (merge.SrcRevId == merge.DstRevId)
                    continue;

                MethodHistoryRevision src;
                if (!result.TryGetValue(merge.SrcRevId, out src))
                    continue;

                MethodHistoryRevision dst;
                if (!result.TryGetValue(merge.DstRevId, out dst))
                    continue;

                dst.RevisionMerge = src;
            }
        }

        /// <summary>
        /// If the workspace loads the item from a different repository, the server maps the
        /// revision into this repository and that id becomes the parent. Otherwise, an entry that
        /// is not checked out takes its own revision id as parent, and a checked-out one keeps the
        /// cloned ParentId.
        /// </summary>
        long FixParentId(MethodHistoryRevision entry, Codice.Client.Commands.WkTree.WorkspaceTreeNode wkNode)
        {
            if (!wkNode.RepSpec.Equals(mRepInfo.GetRepSpec()))
            {
                RevisionInfo remoteRev =
                    Plastic.API.GetRemoteRevInfo(wkNode.RepSpec,
                    mRepInfo.GetRepSpec(), wkNode.RevInfo);
                return remoteRev.Id;
            }

            if (!wkNode.RevInfo.CheckedOut)
                return entry.Revision.Id;

            return entry.Revision.ParentId;
        }

        /// <summary>
        /// Copies the history fields into a new RevisionInfo; ItemId comes from the parameter
        /// rather than from the history revision.
        /// </summary>
        RevisionInfo GetRevisionInfoFromHistoryRevision(long itemId, HistoryRevision rev)
        {
            RevisionInfo revInfo = new RevisionInfo();
            revInfo.BranchId = rev.BranchId;
            revInfo.Changeset = rev.ChangeSet;
            revInfo.Comment = rev.Comment;
            revInfo.Id = rev.Id;
            revInfo.ItemId = itemId;
            revInfo.Owner = rev.Owner;
            revInfo.ParentId = rev.ParentRevisionId;
            revInfo.RepId = rev.RepId;
            revInfo.Type = rev.Type;
            revInfo.UtcTimeStamp = rev.UtcTimeStamp;
            revInfo.Hash = rev.Hash;
            revInfo.Size = rev.Size;
            return revInfo;
        }

        /// <summary>
        /// Marks the synthetic local revision; it serves both as its dictionary key and as the id
        /// written into the cloned revision.
        /// </summary>
        internal const long LOCAL_CHECKEDOUT_ID = -2;

        RepositoryInfo mRepInfo;
        RevisionInfo mRevInfo;

        string mPath;

        bool mbHasChanges = false;
        WorkspaceInfo mWkInfo;
    }
}
