// Stand-in for CodeReviewCommentInfo of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public class CodeReviewCommentInfo
    {
        public int ParentCommentId;

        public string Comment;

        public int Type;

        public long RevisionId;

        public string LocationSpec;

        public long ChangesetId;
    }
}
