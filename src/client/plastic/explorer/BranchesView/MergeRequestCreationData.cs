/*
 * Holds the inputs for creating a merge request: source and destination branches, title,
 * description, reviewer ids and a draft flag. The reviewer list starts empty, not null.
 */
using System.Collections.Generic;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.QueryViews.Branches
{
    public class MergeRequestCreationData
    {
        public BranchInfo SourceBranch;
        public BranchInfo DestinationBranch;
        public string Title;
        public string Description;
        public List<SEID> Reviewers;
        public bool IsDraft;

        public MergeRequestCreationData()
        {
            Reviewers = new List<SEID>();
        }
    }
}
