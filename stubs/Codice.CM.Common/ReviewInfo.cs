// Stand-in for ReviewInfo of the client core (Codice.CM.Common): a code review or merge request.
using System;
using System.Collections.Generic;

namespace Codice.CM.Common
{
    public class ReviewInfo : RepObjectInfo
    {
        public string Title;

        public int StatusId;

        public long TargetId;

        public ObjectType TargetType;

        public SEID Assignee;

        public MergeRequestStatus MergeRequestStatus = MergeRequestStatus.None;

        public long MergeDestinationBranchId = -1;

        public long MergeChangesetId = -1;

        public List<CodeReviewerInfo> Reviewers;

        public DateTime UtcModifiedTimeStamp;

        public DateTime LocalModifiedTimeStamp;

        public bool IsMergeRequest
        {
            get { return MergeRequestStatus != MergeRequestStatus.None; }
        }

        public void SetLegacyAssignee(SEID assignee)
        {
            Assignee = assignee;
        }
    }
}
