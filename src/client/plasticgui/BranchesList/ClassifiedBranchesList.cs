/*
 * Splits a branch list into the main branch, an ordered group of secondary branches, and the
 * remaining other branches, and splits it again after text filtering. The constructor can drop one
 * branch by numeric id, sorts all branches newest first, and classifies them. ApplyFilter and
 * ResetFilter switch the working set between a filtered subset and the full list, then classify
 * again. ClassifyBranches rebuilds the three groups from scratch each time and removes each
 * assigned branch from its index, so no branch lands in two groups.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.BranchesList
{
    public class ClassifiedBranchesList
    {
        public BranchInfo MainBranch { get { return mMainBranch; } }
        public bool IsMainBranchVisible { get { return mMainBranch != null; } }
        public List<BranchInfo> SecondaryBranches { get { return mSecondaryBranches; } }
        public bool AreSecondaryBranchesVisible { get { return mSecondaryBranches.Count > 0; } }
        public List<BranchInfo> OtherBranches { get { return mOtherBranches; } }
        public bool AreOtherBranchesVisible { get { return mOtherBranches.Count > 0; } }
        public bool IsEmpty { get { return
            !IsMainBranchVisible &&
            !AreSecondaryBranchesVisible &&
            !AreOtherBranchesVisible; } }

        /// <summary>
        /// This is the caller's list itself, which the constructor changes by removing the skipped
        /// branch and sorting it.
        /// </summary>
        readonly List<BranchInfo> mAllBranches;
        readonly List<Guid> mOrderedSecondaryBranchGuids;

        readonly Guid mMainBranchId;

        readonly List<BranchInfo> mSecondaryBranches = new List<BranchInfo>();
        readonly List<BranchInfo> mOtherBranches = new List<BranchInfo>();

        /// <summary>
        /// Null means no filter is active, and GetCurrentBranches then falls back to mAllBranches.
        /// </summary>
        List<BranchInfo> mFilteredBranches;
        BranchInfo mMainBranch;

        readonly BranchInfoDateDescendingComparer mBranchInfoDateDescendingComparer =
            new BranchInfoDateDescendingComparer();

        public ClassifiedBranchesList(
            List<BranchInfo> branches,
            List<Guid> orderedSecondaryBranchGuids,
            Guid mainBranchId,
            long sourceBranchIdToSkip = -1)
        {
            // The default -1 skips nothing. Otherwise the branch is removed from the caller's list
            // in place, before it is stored.
            if (sourceBranchIdToSkip != -1)
            {
                branches.RemoveAll(delegate (BranchInfo b) {
                    return b.Id == sourceBranchIdToSkip; });
            }

            mAllBranches = branches;
            mOrderedSecondaryBranchGuids = orderedSecondaryBranchGuids;
            mMainBranchId = mainBranchId;

            // Sorted only once here. Filtered lists keep this newest-first order because they are
            // built by walking mAllBranches.
            mAllBranches.Sort(mBranchInfoDateDescendingComparer);

            ClassifyBranches();
        }

        public void ApplyFilter(Filter filter)
        {
            // An empty filter is handled the same way as ResetFilter.
            if (filter.IsEmpty)
            {
                mFilteredBranches = null;
                ClassifyBranches();
                return;
            }

            mFilteredBranches = new List<BranchInfo>();

            foreach (BranchInfo branch in mAllBranches)
            {
                // A branch is kept when the filter fully matches either its name or its comment.
                if (!filter.MatchFull(branch.Name) &&
                    !filter.MatchFull(branch.Comment))
                    continue;

                mFilteredBranches.Add(branch);
            }

            ClassifyBranches();
        }

        public void ResetFilter()
        {
            mFilteredBranches = null;
            ClassifyBranches();
        }


        void ClassifyBranches()
        {
            Dictionary<Guid, BranchInfo> otherBranchIndex = IndexBranchesById(
                GetCurrentBranches());

            mMainBranch = null;
            mSecondaryBranches.Clear();
            mOtherBranches.Clear();

            // The main branch is taken out of the index first, so it cannot also appear as a
            // secondary or other branch. If it is absent, for example because it was filtered out,
            // mMainBranch stays null and IsMainBranchVisible is false.
            if (otherBranchIndex.TryGetValue(mMainBranchId, out mMainBranch))
                otherBranchIndex.Remove(mMainBranchId);
            else
                mMainBranch = null;

            // Secondary branches follow the order of this Guid list, not date order. Guids that
            // are not in the current set are skipped, and a Guid equal to the main branch is
            // ignored.
            foreach (Guid orderedSecondaryBranchGuid in mOrderedSecondaryBranchGuids)
            {
                if (orderedSecondaryBranchGuid == mMainBranchId)
                    continue;

                BranchInfo secondaryBranch;
                if (!otherBranchIndex.TryGetValue(orderedSecondaryBranchGuid, out secondaryBranch))
                    continue;

                mSecondaryBranches.Add(secondaryBranch);
                otherBranchIndex.Remove(orderedSecondaryBranchGuid);
            }

            foreach (BranchInfo otherBranch in otherBranchIndex.Values)
                mOtherBranches.Add(otherBranch);
        }

        List<BranchInfo> GetCurrentBranches()
        {
            if (mFilteredBranches != null)
                return mFilteredBranches;

            return mAllBranches;
        }

        static Dictionary<Guid, BranchInfo> IndexBranchesById(List<BranchInfo> branches)
        {
            var result = new Dictionary<Guid, BranchInfo>();

            // Dictionary.Add throws if two branches share a GUID.
            foreach (BranchInfo branch in branches)
                result.Add(branch.GUID, branch);

            return result;
        }

        /// <summary>
        /// Example: with UtcTicks of 100 for x and 200 for y, Compare returns 200.CompareTo(100) =
        /// 1, so y, the later branch, sorts first. A null sorts before any branch, and the same
        /// reference compares equal.
        /// </summary>
        class BranchInfoDateDescendingComparer : IComparer<BranchInfo>
        {
            public int Compare(BranchInfo x, BranchInfo y)
            {
                if (x == y)
                    return 0;

                if (x == null)
                    return -1;

                if (y == null)
                    return 1;

                return y.UtcTicks.CompareTo(x.UtcTicks);
            }
        }
    }
}
