// Stand-in for ReviewInfo of the client core (Codice.CM.Common), which is not part of this project.
using System;
using System.Collections.Generic;

namespace Codice.CM.Common
{
    public class ReviewInfo : RepObjectInfo
    {
        public string Title;

        public int StatusId;

        public MergeRequestStatus MergeRequestStatus;

        public SEID Assignee;

        public List<CodeReviewerInfo> Reviewers;

        public DateTime LocalModifiedTimeStamp;
    }
}
