/*
 * Orders change-request rows of the comment summary by the column whose localized title is given
 * as the key. Text columns compare case-insensitively with the invariant culture, and dates
 * compare chronologically. Nulls sort before any change, and an unknown key leaves every pair
 * equal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Comments;

namespace PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Summary
{
    public class SummaryChangeComparer : IComparer<CommentSummaryData.Change>
    {
        public SummaryChangeComparer(string key)
        {
            mKey = key;
        }

        /// <summary>
        /// Null handling comes first, so a null sorts before any change and two nulls are equal.
        /// </summary>
        public int Compare(
            CommentSummaryData.Change x,
            CommentSummaryData.Change y)
        {
            if (x == null && y == null)
                return 0;

            if (x == null)
                return -1;

            if (y == null)
                return 1;

            // The key is matched against localized column titles, so it must be the same localized
            // text the UI uses as the header.
            if (mKey == PlasticLocalization.GetString(
                 PlasticLocalization.Name.ChangeColumn))
            {
                return mTextComparer.Compare(
                    x.ChangeText,
                    y.ChangeText);
            }

            if (mKey == PlasticLocalization.GetString(
                 PlasticLocalization.Name.StatusColumn))
            {
                // Status sorts by its display string, not by enum order, and Done and not-done
                // rows can differ by applied changeset.
                return mTextComparer.Compare(
                    GetChangeStatusString.Get(x.ChangeStatus, x.AppliedInChangesetId),
                    GetChangeStatusString.Get(y.ChangeStatus, y.AppliedInChangesetId));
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

            // A key that matches no column makes all pairs equal.
            return 0;
        }

        readonly string mKey;
        /// <summary>
        /// Compares text case-insensitively with the invariant culture.
        /// </summary>
        readonly IComparer mTextComparer = new CaseInsensitiveComparer(CultureInfo.InvariantCulture);
    }
}
