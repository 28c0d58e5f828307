// Stand-in for CodeReviewerInfo of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public class CodeReviewerInfo
    {
        public SEID Reviewer;
    }
}
