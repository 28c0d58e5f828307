// Stand-in for LineIndexedCodeReviewIcons of the product's diff viewer (Codice.CM.Client.Differences.CodeReview): the margin icons of each line.
using System.Collections.Generic;

namespace Codice.CM.Client.Differences.CodeReview
{
    public class LineIndexedCodeReviewIcons
    {
        public void Add(int line, List<CodeReviewIcon> icons)
        {
            mIcons[line] = icons;
        }

        public List<CodeReviewIcon> GetIcons(int line)
        {
            List<CodeReviewIcon> result;
            return mIcons.TryGetValue(line, out result) ? result : new List<CodeReviewIcon>();
        }

        readonly Dictionary<int, List<CodeReviewIcon>> mIcons = new Dictionary<int, List<CodeReviewIcon>>();
    }
}
