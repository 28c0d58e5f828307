/*
 * Turns merge Difference objects into DiffViewEntry values for the diff viewer and caches them per
 * Difference. It also describes an entry by its item, revision and repository ids.
 * GetDiffViewEntry first checks the cache under a lock. On a miss it adapts the difference through
 * the adapter, and it marks the right side as a merge when the client diff list given to
 * SetClientDiffs holds a matching merged item. SetClientDiffs does not clear the cache, so entries
 * built earlier keep their merge marking until Clear drops both this cache and the adapter's
 * state.
 */
using System.Collections.Generic;

namespace PlasticGui.Diff
{
    public class DiffViewEntryClientDiffCache
    {
        /// <summary>
        /// Null until SetClientDiffs is called, and IsMergedDifference then reports false. It is
        /// written without taking the cache lock.
        /// </summary>
        private List<Codice.Client.Commands.ClientDiff> mDiffs;
        private readonly Codice.Client.BaseCommands.Differences.DiffViewEntryClientDiffAdapter mAdapter;

        /// <summary>
        /// Keyed by the Difference alone, so lookups depend on Difference equality and hashing. The
        /// mount is not part of the key, so a difference first seen under one mount returns that
        /// same entry when asked for under another.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<Codice.CM.Common.Merge.Difference, Codice.CM.Common.DiffViewEntry> mDiffViewEntriesCache;

        public DiffViewEntryClientDiffCache(Codice.Client.Common.BranchResolver brResolver, string wkPath)
        {
            // The workspace path may be null, since the provider passes null when it has no
            // workspace.
            mAdapter = new Codice.Client.BaseCommands.Differences.DiffViewEntryClientDiffAdapter(brResolver, null, wkPath);
            mDiffViewEntriesCache = new System.Collections.Generic.Dictionary<Codice.CM.Common.Merge.Difference, Codice.CM.Common.DiffViewEntry>();
        }

        public Codice.CM.Common.DiffViewEntry GetDiffViewEntry(Codice.CM.Common.Mount.MountPoint mount, Codice.CM.Common.Merge.Difference diff)
        {
            lock (mDiffViewEntriesCache)
            {
                Codice.CM.Common.DiffViewEntry entry;

                if (mDiffViewEntriesCache.TryGetValue(diff, out entry))
                    return entry;

                entry = AdaptDifference(mount, diff);
                // The merge flag is decided once, when the entry is built, from whatever client
                // diffs are set at that moment.
                if (IsMergedDifference(mount, diff, mDiffs))
                    entry.Right.SetAsMergeType();

                mDiffViewEntriesCache.Add(diff, entry);
                return entry;
            }
        }

        public void SetClientDiffs(System.Collections.Generic.List<Codice.Client.Commands.ClientDiff> diffs)
        {
            mDiffs = diffs;
        }

        internal void Clear()
        {
            lock (mDiffViewEntriesCache)
            {
                mDiffViewEntriesCache.Clear();
                mAdapter.Clear();
            }
        }

        internal void SetFileTypeChecker(Codice.Client.BaseCommands.FileTypeChecker fileTypeChecker)
        {
            mAdapter.SetFileTypeChecker(fileTypeChecker);
        }

        /// <summary>
        /// Differences with no revision info, with no status, or with Added status go straight to
        /// the adapter. For the rest, an existing changed entry for the same revision is reused
        /// first. If there is none, a moved-and-changed difference is swapped for its changed
        /// counterpart before it is adapted.
        /// </summary>
        Codice.CM.Common.DiffViewEntry AdaptDifference(
            Codice.CM.Common.Mount.MountPoint mount,
            Codice.CM.Common.Merge.Difference diff)
        {
            if (diff.RevInfo == null || diff.Status == Codice.CM.Common.Merge.Difference.DiffNodeStatus.None
                || diff.Status == Codice.CM.Common.Merge.Difference.DiffNodeStatus.Added)
                return mAdapter.Adapt(mount, diff);

            Codice.CM.Common.DiffViewEntry entry = mAdapter.GetChanged(mount, diff.RevInfo);

            if (entry != null)
                return entry;

            if (Plastic.API.IsMovedChangedDifference(diff))
                diff = Plastic.API.GetChangedForMovedDifference(diff);

            return mAdapter.Adapt(mount, diff);
        }

        /// <summary>
        /// Scans the list linearly, and the first client diff matching both the difference and the
        /// mount decides the result. A match with no ItemMerge counts as not merged. Otherwise it
        /// counts as merged when the item is merged, modified on the branch or replaced.
        /// </summary>
        static bool IsMergedDifference(
            Codice.CM.Common.Mount.MountPoint mount,
            Codice.CM.Common.Merge.Difference diff,
            List<Codice.Client.Commands.ClientDiff> clientDiffs)
        {
            if (clientDiffs == null)
                return false;

            foreach (Codice.Client.Commands.ClientDiff clientDiff in clientDiffs)
            {
                if (!clientDiff.Diff.Equals(diff))
                    continue;

                if (!clientDiff.Mount.Mount.Equals(mount))
                    continue;

                if (clientDiff.ItemMerge == null)
                   return false;

                return clientDiff.ItemMerge.IsMerged
                    || clientDiff.ItemMerge.IsModifiedOnBranch
                    || clientDiff.ItemMerge.IsReplaced;
            }

            return false;
        }
    }

    public class DiffViewEntryDescriptor
    {
        /// <summary>
        /// Reads the left revision when the entry type is Left and the right revision otherwise. It
        /// returns null when both sides are missing or when the chosen side has no revision.
        /// </summary>
        public static DiffViewEntryDescriptor FromDiffViewEntry(Codice.CM.Common.DiffViewEntry entry)
        {
            if (entry.Left == null && entry.Right == null)
                return null;

            Codice.CM.Common.RevisionInfo revInfo = entry.Type
                == Codice.CM.Common.EnumCodeReviewEntryType.Left ? entry.Left.Revision : entry.Right.Revision;

            if (revInfo == null)
                return null;

            return new DiffViewEntryDescriptor
            {
                ItemId = revInfo.ItemId,
                RevId = revInfo.Id,
                RepId = revInfo.RepId
            };
        }

        /// <summary>
        /// An overload rather than an override of object.Equals. It compares only ItemId, RevId and
        /// RepId, ignoring both changeset ids, and other must not be null.
        /// </summary>
        public bool Equals(DiffViewEntryDescriptor other)
        {
            return ItemId == other.ItemId
                && RevId == other.RevId
                && RepId.Equals(other.RepId);
        }

        /// <summary>
        /// -1 marks an id that was never filled in.
        /// </summary>
        public long ItemId = -1;
        public long RevId = -1;
        public Codice.CM.Common.RepId RepId;
        public long ChangesetId = -1;
        public long DstChangesetId = -1;
    }

    public class DiffViewXlinkEntryDescriptor : DiffViewEntryDescriptor
    {
        /// <summary>
        /// GetItemDescriptorFromEntry fills only this GUID and the mount, so the inherited ids keep
        /// their -1 defaults.
        /// </summary>
        public System.Guid XlinkGUID;
        public Codice.CM.Common.Mount.MountPoint Mount;
    }
}
