// Stand-in for DisplayOptions of the client core (Codice.Client.BaseCommands.BranchExplorer.Layout), which is not part of this project.
using System;

using Codice.Client.BaseCommands.LayoutFilters;

namespace Codice.Client.BaseCommands.BranchExplorer.Layout
{
    public class DisplayOptions
    {
        public UserFilter UserFilter;

        public BranchFilter BranchFilter;

        public bool DisplayOnlyPendingToMergeBranches;

        public bool ShowRelatedBranches;

        public int BranchLevel;
        public bool DisplayBranches;
        public bool DisplayFullBranchNames;
        public bool DisplayMergeLinks;
        public bool DisplayCrossBranchChangesetLinks;
        public bool DisplayLabels;
        public bool DisplayTaskInfoOnBranches;
        public bool DisplayChangesetComments;
        public bool DisplayChangesetNumbers;
        public bool DisplayOnlyRelevantChangesets;
        public bool ShowHiddenBranches;
        public bool DisplayUserAvatar;
        public bool DisplayDAGMergeLinks;
        public bool ShowParentToChildArrows;
        public bool ShowExcludedReplicationSources;
        public LayoutMode LayoutMode;
        public ChangesetColorMode ChangesetColorMode;
        public DateFilter DateFilter;

        public SinceTimeType SinceTimeType { set { GetDateFilter().SinceTimeType = value; } }
        public string DateFilterName { set { GetDateFilter().FilterName = value; } }
        public DateTime StartDate { set { GetDateFilter().StartDate = value; } }
        public DateTime EndDate { set { GetDateFilter().EndDate = value; } }
        public bool EndDateEnabled { set { GetDateFilter().EndDateEnabled = value; } }

        DateFilter GetDateFilter()
        {
            if (DateFilter == null)
                DateFilter = new DateFilter();

            return DateFilter;
        }
    }
}
