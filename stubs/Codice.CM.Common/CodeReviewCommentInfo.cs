// Stand-in for CodeReviewCommentInfo of the client core (Codice.CM.Common): a comment of a code review.
using System;

namespace Codice.CM.Common
{
    public class CodeReviewCommentInfo : RepObjectInfo
    {
        public long ReviewId;

        public long ParentCommentId;

        public CodeReviewCommentType Type;

        public long RevisionId;

        public string LocationSpec;

        public long ChangesetId;

        public long AppliedInChangesetId;

        public new SEID Owner;

        public DateTime UtcTimeStamp;

        public DateTime LocalModifiedTimeStamp;
    }
}
