/*
 * Collects the entries of a diff view and sorts each one into a list by kind: changed, added,
 * moved, deleted, merged or protection-only. Entries tied to a merge link go into a
 * MergedDifferenceSet instead. Every Add method also appends the entry to one raw list in arrival
 * order. That raw list drives Count, enumeration, GetFirstRepositorySpec and
 * CalculateReplaceMoved, so entries pushed straight into the public lists are invisible to them.
 * The adapter built in the constructor turns Difference objects into entries and later supplies
 * the changed sides for moved entries.
 */
using System.Collections;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;
using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Config;
using Codice.Client.BaseCommands.Differences;
using Codice.Client.Common;

namespace PlasticGui.Diff
{
    public partial class DiffViewDifferencesSet : IEnumerable
    {
        /// <summary>
        /// Enumerates the per-merge groups in dictionary order; they are filled only by the
        /// overloads that take a LinkRealizationInfo.
        /// </summary>
        public IEnumerable<MergedDifferenceSet> Merges { get { return mMergedDiffs.Values; } }
        /// <summary>
        /// Counts every entry added through any Add method, merge entries included, not the number
        /// of lists.
        /// </summary>
        public int Count { get { return mRawListOfChanges.Count; } }

        /// <summary>
        /// wkInfo may be null, as CreateCopy passes it, in which case the adapter gets a null
        /// client path.
        /// </summary>
        public DiffViewDifferencesSet(WorkspaceInfo wkInfo, BranchResolver brResolver)
        {
            Merged = new List<DiffViewEntry>();
            Changed = new List<DiffViewEntry>();
            Added = new List<DiffViewEntry>();
            Moved = new List<DiffViewEntry>();
            Deleted = new List<DiffViewEntry>();
            FsProtectionChanged = new List<DiffViewEntry>();
            RefactorGroups = new List<RefactorDifferencesSet>();
            mRawListOfChanges = new List<DiffViewEntry>();

            mAdapter = new DiffViewEntryClientDiffAdapter(
                brResolver,
                new FileTypeChecker(GlobalConfig.Instance, wkInfo, true),
                wkInfo == null ? null : wkInfo.ClientPath);
        }

        /// <summary>
        /// Builds an entry from a raw Difference and stamps it with its mount and source
        /// difference; the entry is not put in any list, so the caller still passes it to an Add
        /// method.
        /// </summary>
        public DiffViewEntry CreateCodeReviewEntryFromDiff(
            MountPointWithPath mountPointWithPath, Difference diff)
        {
            DiffViewEntry entry = mAdapter.Adapt(mountPointWithPath.Mount, diff);
            entry.MountPointWithPath = mountPointWithPath;
            entry.Difference = diff;

            return entry;
        }

        /// <summary>
        /// An entry whose revision is unchanged but whose file-system protection differs goes to
        /// FsProtectionChanged, and any other goes to Changed; both paths also record it in the raw
        /// list.
        /// </summary>
        public void AddChanged(DiffViewEntry entry)
        {
            if (OnlyFsProtectionChanged(entry))
            {
                FsProtectionChanged.Add(entry);
                mRawListOfChanges.Add(entry);
                return;
            }

            Changed.Add(entry);
            mRawListOfChanges.Add(entry);
        }

        public void AddAdded(DiffViewEntry entry)
        {
            Added.Add(entry);
            mRawListOfChanges.Add(entry);
        }

        public void AddDeleted(DiffViewEntry entry)
        {
            Deleted.Add(entry);
            mRawListOfChanges.Add(entry);
        }

        public void AddMoved(DiffViewEntry entry)
        {
            Moved.Add(entry);
            mRawListOfChanges.Add(entry);
        }

        public void AddMerged(DiffViewEntry entry)
        {
            Merged.Add(entry);
            mRawListOfChanges.Add(entry);
        }

        public void AddMergeAdded(LinkRealizationInfo link, DiffViewEntry entry, string branchName)
        {
            MergedDifferenceSet diffSet = GetMergedDiffSet(link, entry.RepSpec, branchName);
            diffSet.MergeAdded.Add(entry);
            mRawListOfChanges.Add(entry);
        }

        /// <summary>
        /// Call after all entries are added. For each MovedCodeReviewEntry it asks the adapter for
        /// a changed entry at the same mount and right revision, and if one exists copies that
        /// entry's Left and Right sides over. The entry object is changed in place, so the same
        /// entry held in Moved or in a merge group shows the new sides too; entries with no match
        /// keep their sides.
        /// </summary>
        public void CalculateReplaceMoved()
        {
            for (int i = 0; i < mRawListOfChanges.Count; i++)
            {
                if (!(mRawListOfChanges[i] is MovedCodeReviewEntry))
                    continue;

                DiffViewEntry changedEntry =
                    mAdapter.GetChanged(mRawListOfChanges[i].Mount, mRawListOfChanges[i].Right.Revision);
                if (changedEntry == null) continue;

                mRawListOfChanges[i].Left = changedEntry.Left;
                mRawListOfChanges[i].Right = changedEntry.Right;
            }
        }

        public void AddMergeChanged(LinkRealizationInfo link, DiffViewEntry entry, string branchName)
        {
            MergedDifferenceSet diffSet = GetMergedDiffSet(link, entry.RepSpec, branchName);
            diffSet.MergeChanged.Add(entry);
            mRawListOfChanges.Add(entry);
        }

        public void AddMerged(LinkRealizationInfo link, DiffViewEntry entry, string branchName)
        {
            MergedDifferenceSet diffSet = GetMergedDiffSet(link, entry.RepSpec, branchName);
            diffSet.Merged.Add(entry);
            mRawListOfChanges.Add(entry);
        }

        public void AddMergeMoved(LinkRealizationInfo link, DiffViewEntry entry, string branchName)
        {
            MergedDifferenceSet diffSet = GetMergedDiffSet(link, entry.RepSpec, branchName);
            diffSet.MergeMoved.Add(entry);
            mRawListOfChanges.Add(entry);
        }

        public void AddMergeDeleted(LinkRealizationInfo link, DiffViewEntry entry, string branchName)
        {
            MergedDifferenceSet diffSet = GetMergedDiffSet(link, entry.RepSpec, branchName);
            diffSet.MergeDeleted.Add(entry);
            mRawListOfChanges.Add(entry);
        }

        /// <summary>
        /// Returns the repository of the first entry added, or null when nothing has been added.
        /// </summary>
        public RepositorySpec GetFirstRepositorySpec()
        {
            if (mRawListOfChanges.Count == 0)
                return null;

            DiffViewEntry diffEntry = mRawListOfChanges[0];
            return diffEntry.RepSpec;
        }

        /// <summary>
        /// Makes a shallow copy: each list and the merge dictionary are new, so adding to the copy
        /// leaves the original's lists unchanged. The entries, refactor groups, MergedDifferenceSet
        /// objects and the adapter are shared, so changes made to them show in both sets.
        /// </summary>
        public DiffViewDifferencesSet CreateCopy()
        {
            DiffViewDifferencesSet newSet = new DiffViewDifferencesSet(null, null);
            newSet.Merged = new List<DiffViewEntry>(Merged);
            newSet.Changed = new List<DiffViewEntry>(Changed);
            newSet.Added = new List<DiffViewEntry>(Added);
            newSet.Moved = new List<DiffViewEntry>(Moved);
            newSet.Deleted = new List<DiffViewEntry>(Deleted);
            newSet.FsProtectionChanged = new List<DiffViewEntry>(FsProtectionChanged);
            newSet.RefactorGroups = new List<RefactorDifferencesSet>(RefactorGroups);
            newSet.mAdapter = mAdapter;
            newSet.mMergedDiffs = new Dictionary<string, MergedDifferenceSet>(mMergedDiffs);
            newSet.mRawListOfChanges = new List<DiffViewEntry>(mRawListOfChanges);

            return newSet;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return mRawListOfChanges.GetEnumerator();
        }

        /// <summary>
        /// True only when the two protections differ, both revisions exist and both have the same
        /// id. For example, left and right both at revision 42 with different protection give true,
        /// while revisions 42 and 43 give false, so that entry counts as Changed. Left and Right
        /// must be non-null.
        /// </summary>
        bool OnlyFsProtectionChanged(DiffViewEntry entry)
        {
            if (entry.Left.FsProtection == entry.Right.FsProtection)
                return false;

            if (entry.Left.Revision == null || entry.Right.Revision == null)
                return false;

            return entry.Left.Revision.Id == entry.Right.Revision.Id;
        }

        /// <summary>
        /// Merge groups by string key; the values back Merges, and CreateCopy copies them by
        /// reference.
        /// </summary>
        Dictionary<string, MergedDifferenceSet> mMergedDiffs = new Dictionary<string, MergedDifferenceSet>();

        public List<DiffViewEntry> Merged;
        public List<DiffViewEntry> Changed;
        public List<DiffViewEntry> Added;
        public List<DiffViewEntry> Moved;
        public List<DiffViewEntry> Deleted;
        public List<DiffViewEntry> FsProtectionChanged;

        public List<RefactorDifferencesSet> RefactorGroups;

        DiffViewEntryClientDiffAdapter mAdapter;
        /// <summary>
        /// Every added entry in insertion order, whatever its kind; this is the source for Count,
        /// enumeration and CalculateReplaceMoved.
        /// </summary>
        List<DiffViewEntry> mRawListOfChanges;
    }
}
