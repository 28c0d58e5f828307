/*
 * Splits a workspace's branches into a main branch, recently used branches and all others,
 * optionally after a text filter. The constructor and ApplyFilter both end in ClassifyBranches,
 * which rebuilds the three groups from the filtered list when one is set and from the full list
 * otherwise. The visibility properties read that result. The exposed lists are the same instances
 * each time, cleared and refilled on every classification, so a caller holding one sees it change.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Topbar.WorkingObjectInfo.BranchesList
{
    public class ClassifiedBranchesList
    {
        public BranchInfo MainBranch
        {
            get { return mMainBranch; }
        }

        public bool IsMainBranchVisible
        {
            // False when the main branch is absent from the branches or has been filtered out.
            get { return mMainBranch != null; }
        }

        public List<BranchInfo> RecentBranches
        {
            get { return mRecentBranches; }
        }

        public bool AreRecentBranchesVisible
        {
            get { return mRecentBranches.Count > 0; }
        }

        public List<BranchInfo> OtherBranches
        {
            get { return mOtherBranches; }
        }

        public bool AreOtherBranchesVisible
        {
            get { return mOtherBranches.Count > 0; }
        }

        public ClassifiedBranchesList(
            List<BranchInfo> branches, List<Guid> recentBranchIds, Guid mainBranchId)
        {
            mAllBranches = branches;
            mRecentBranchIds = recentBranchIds;
            mMainBranchId = mainBranchId;

            ClassifyBranches();
        }

        /// <summary>
        /// An empty filter drops the previous filter and restores the full list. Otherwise a branch
        /// is kept when its name or its comment matches. The filter always runs over all branches,
        /// not over the previous filtered set.
        /// </summary>
        public void ApplyFilter(Filter filter)
        {
            if (filter.IsEmpty)
            {
                mFilteredBranches = null;
                ClassifyBranches();
                return;
            }

            mFilteredBranches = new List<BranchInfo>();

            foreach (BranchInfo branch in mAllBranches)
            {
                if (filter.MatchFull(branch.Name) || filter.MatchFull(branch.Comment))
                {
                    mFilteredBranches.Add(branch);
                }
            }

            ClassifyBranches();
        }

        void ClassifyBranches()
        {
            Dictionary<Guid, BranchInfo> currentBranchesById =
                IndexBranchesById(GetCurrentBranches());

            mMainBranch = null;
            mRecentBranches.Clear();
            mOtherBranches.Clear();

            // Remove sets mMainBranch to null when the id is absent. Taking the main branch out of
            // the index keeps it out of the other groups.
            currentBranchesById.Remove(mMainBranchId, out mMainBranch);

            // Recent branches keep the order of mRecentBranchIds. Ids of the main branch, or of
            // branches not in the current set, are skipped. Each match is removed from the index
            // so it is not listed again among the other branches.
            foreach (Guid recentBranchId in mRecentBranchIds)
            {
                BranchInfo recentBranch;

                if (recentBranchId == mMainBranchId)
                    continue;

                if (!currentBranchesById.TryGetValue(
                        recentBranchId,
                        out recentBranch))
                    continue;

                mRecentBranches.Add(recentBranch);
                currentBranchesById.Remove(recentBranchId);
            }

            foreach (BranchInfo otherBranch in currentBranchesById.Values)
            {
                mOtherBranches.Add(otherBranch);
            }

            mOtherBranches.Sort(mBranchInfoDateDescendingComparer);
        }

        List<BranchInfo> GetCurrentBranches()
        {
            if (mFilteredBranches != null)
                return mFilteredBranches;

            return mAllBranches;
        }

        /// <summary>
        /// Branch GUIDs must be unique, since Dictionary.Add throws ArgumentException on a
        /// duplicate key.
        /// </summary>
        static Dictionary<Guid, BranchInfo> IndexBranchesById(
            List<BranchInfo> branches)
        {
            Dictionary<Guid, BranchInfo> result =
                new Dictionary<Guid, BranchInfo>();

            foreach (BranchInfo branch in branches)
            {
                result.Add(branch.GUID, branch);
            }

            return result;
        }

        /// <summary>
        /// Sorts newest first by swapping the operands, so a branch stamped later compares lower
        /// than an earlier one. A null entry sorts ahead of any branch.
        /// </summary>
        class BranchInfoDateDescendingComparer : IComparer<BranchInfo>
        {
            public int Compare(BranchInfo x, BranchInfo y)
            {
                if (x == null && y == null)
                    return 0;

                if (x == null)
                    return -1;

                if (y == null)
                    return 1;

                DateTime xDate = x.LocalTimeStamp;

                return y.LocalTimeStamp.CompareTo(xDate);
            }
        }

        readonly List<BranchInfo> mRecentBranches = new List<BranchInfo>();
        readonly List<BranchInfo> mOtherBranches = new List<BranchInfo>();

        readonly List<BranchInfo> mAllBranches;
        readonly List<Guid> mRecentBranchIds;
        readonly Guid mMainBranchId;

        readonly BranchInfoDateDescendingComparer mBranchInfoDateDescendingComparer =
            new BranchInfoDateDescendingComparer();

        BranchInfo mMainBranch;
        List<BranchInfo> mFilteredBranches;
    }
}
