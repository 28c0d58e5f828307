// Stand-in for CodeReviewIcon of the product's diff viewer (Codice.CM.Client.Differences.CodeReview): one icon in the diff margin.
namespace Codice.CM.Client.Differences.CodeReview
{
    public class CodeReviewIcon
    {
        public CodeReviewIconType IconType;
    }
}
