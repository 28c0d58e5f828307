// Stand-in for CodeReviewerInfo of the client core (Codice.CM.Common): a reviewer of a review and the status they set.
namespace Codice.CM.Common
{
    public class CodeReviewerInfo
    {
        public SEID Reviewer;

        public CodeReviewStatus Status;
    }
}
