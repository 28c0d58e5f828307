/*
 * Builds the summary header text. When the summary is empty it returns the localized title alone.
 * Otherwise it appends the counts in parentheses in the order changes, questions, comments,
 * leaving out any group with no entries.
 */
using System.Collections.Generic;

namespace PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Summary
{
    public static class BuildHeaderTitle
    {
        public static string For(CommentSummaryData data)
        {
            string title = PlasticLocalization.GetString(
                PlasticLocalization.Name.ReviewCommentsSummaryTitle);

            if (data.IsEmpty())
                return title;

            // Holds at most one entry per group that has a non-zero count.
            List<string> details = new List<string>(3);

            if (data.Changes.Count > 0)
                details.Add(GetDetailFor(
                    PlasticLocalization.Name.ChangesLabelSingular,
                    PlasticLocalization.Name.ChangesLabelPlural,
                    data.Changes.Count));

            if (data.Questions.Count > 0)
                details.Add(GetDetailFor(
                    PlasticLocalization.Name.QuestionsLabelSingular,
                    PlasticLocalization.Name.QuestionsLabelPlural,
                    data.Questions.Count));

            if (data.Comments.Count > 0)
                details.Add(GetDetailFor(
                    PlasticLocalization.Name.CommentsLabelSingular,
                    PlasticLocalization.Name.CommentsLabelPlural,
                    data.Comments.Count));

            // For example, 1 change and 3 comments give "title (1 change, 3 comments)", using the
            // lowercase localized labels.
            return string.Format("{0} ({1})", title, string.Join(", ", details));
        }

        static string GetDetailFor(
            PlasticLocalization.Name label,
            PlasticLocalization.Name labelPlural,
            int count)
        {
            // The singular label is used only when the count is exactly 1, so a count of 0 or 2
            // uses the plural. ToLower applies the current culture's casing rules.
            string labelValue = PlasticLocalization.GetString(count == 1 ? label : labelPlural).ToLower();

            return string.Format("{0} {1}", count, labelValue);
        }
    }
}
