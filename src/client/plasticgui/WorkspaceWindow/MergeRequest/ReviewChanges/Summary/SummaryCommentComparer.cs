/*
 * Orders plain-comment rows of the comment summary by the column whose localized title is the key:
 * comment text or owner name, compared case-insensitively with the invariant culture, or modified
 * date. Nulls sort first, and an unknown key makes all rows equal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Summary
{
    public class SummaryCommentComparer : IComparer<CommentSummaryData.Comment>
    {
        public SummaryCommentComparer(string key)
        {
            mKey = key;
        }

        /// <summary>
        /// A null sorts before any comment; the key is then matched against localized column
        /// titles.
        /// </summary>
        public int Compare(
            CommentSummaryData.Comment x,
            CommentSummaryData.Comment y)
        {
            if (x == null && y == null)
                return 0;

            if (x == null)
                return -1;

            if (y == null)
                return 1;

            if (mKey == PlasticLocalization.GetString(
                PlasticLocalization.Name.CommentColumn))
            {
                return mTextComparer.Compare(
                    x.CommentText,
                    y.CommentText);
            }

            if (mKey == PlasticLocalization.GetString(
                PlasticLocalization.Name.OwnerColumn))
            {
                return mTextComparer.Compare(x.Owner.Name, y.Owner.Name);
            }

            if (mKey == PlasticLocalization.GetString(
                PlasticLocalization.Name.DateModifiedColumn))
            {
                return DateTime.Compare(x.ModifiedDate, y.ModifiedDate);
            }

            // No matching column: every pair compares equal.
            return 0;
        }

        readonly string mKey;
        readonly IComparer mTextComparer = new CaseInsensitiveComparer(CultureInfo.InvariantCulture);
    }
}
