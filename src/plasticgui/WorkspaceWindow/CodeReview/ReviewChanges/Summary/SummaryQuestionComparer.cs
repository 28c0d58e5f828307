/*
 * Orders question rows by question text, answer text or owner name, chosen by matching the key
 * against the localized column headers. Comparison ignores case using the invariant culture. Null
 * rows sort first, and an unknown key compares all pairs as equal.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Summary
{
    public class SummaryQuestionComparer : IComparer<CommentSummaryData.Question>
    {
        public SummaryQuestionComparer(string key)
        {
            mKey = key;
        }

        public int Compare(CommentSummaryData.Question x, CommentSummaryData.Question y)
        {
            if (x == null && y == null)
                return 0;

            if (x == null)
                return -1;

            if (y == null)
                return 1;

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.QuestionColumn))
                return mTextComparer.Compare(x.QuestionText, y.QuestionText);

            // Unanswered questions all carry the same pending placeholder, so they group together
            // at that text's alphabetical position.
            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.AnswerColumn))
                return mTextComparer.Compare(x.AnswerText, y.AnswerText);

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.OwnerColumn))
                return mTextComparer.Compare(x.Owner.Name, y.Owner.Name);

            return 0;
        }

        readonly string mKey;
        readonly IComparer mTextComparer = new CaseInsensitiveComparer(CultureInfo.InvariantCulture);
    }
}
