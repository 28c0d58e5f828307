// Stand-in for BrExTree of the client core (Codice.Client.BaseCommands.BranchExplorer.ExplorerTree), which is not part of this project.
using System;
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.Client.BaseCommands.BranchExplorer.ExplorerTree
{
    public class BrExTree
    {
        public BrExTree(
            RepositoryInfo mainRepInfo,
            SortedList<Guid, BrExBranch> branches,
            Dictionary<Guid, BrExChangeset> indexedChangesets,
            List<BrExChangeset> changesets,
            List<BrExLabel> labels,
            List<BrExLink> links)
        {
            mMainRepInfo = mainRepInfo;
            mBranches = new List<BrExBranch>(branches.Values);
            mChangesets = changesets;
            mLabels = labels;
            mLinks = links;
        }

        public RepositoryInfo GetMainRepInfo()
        {
            return mMainRepInfo;
        }

        public List<BrExBranch> GetBranches()
        {
            return mBranches;
        }

        public int GetChangesetCount()
        {
            return mChangesets.Count;
        }

        public List<BrExChangeset> GetChangesetsSortedByDate()
        {
            return mChangesets;
        }

        public List<BrExLabel> GetLabels()
        {
            return mLabels;
        }

        public List<BrExLink> GetLinks()
        {
            return mLinks;
        }

        public void SetCurrentBranchAndChangeset(long changesetId, string branchName, out Guid remoteCurrentBranch)
        {
            CurrentChangesetId = changesetId;
            CurrentBranchName = branchName;
            remoteCurrentBranch = Guid.Empty;
        }

        public long CurrentChangesetId = -1;
        public string CurrentBranchName;

        readonly RepositoryInfo mMainRepInfo;
        readonly List<BrExBranch> mBranches;
        readonly List<BrExChangeset> mChangesets;
        readonly List<BrExLabel> mLabels;
        readonly List<BrExLink> mLinks;
    }
}
