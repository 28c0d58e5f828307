/*
 * Orders ReviewInfo rows in a reviews list by the column whose localized header text is passed as
 * the key. Title and creator compare case-insensitively using the invariant culture. Status
 * compares by numeric id and then by title, and creation date compares local timestamps, oldest
 * first. An unrecognized key makes every pair compare equal.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.QueryViews.CodeReviews
{
    public class CodeReviewsViewComparer : IComparer<object>
    {
        string mKey;
        readonly string mServer;

        IComparer mTextComparer = new CaseInsensitiveComparer(CultureInfo.InvariantCulture);

        public CodeReviewsViewComparer(string key, string server)
        {
            mKey = key;
            mServer = server;
        }

        public int Compare(object repx, object repy)
        {
            ReviewInfo revx = (ReviewInfo)repx;
            ReviewInfo revy = (ReviewInfo)repy;

            if (revx == null && revy == null)
                return 0;

            // When only one side is null, the result is 1 whichever side it is.
            if (revx == null || revy == null)
                return 1;

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.ReviewTitleColumn))
                return mTextComparer.Compare(revx.Title, revy.Title);

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.ReviewStatusColumn))
                return CompareStatusId(revx, revy);

            // The owner is turned into a user name on mServer inside the comparison, so each
            // comparison calls GetUserName twice.
            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.CreatedByColumn))
                return mTextComparer.Compare(
                        Plastic.API.GetUserName(mServer, revx.Owner),
                        Plastic.API.GetUserName(mServer, revy.Owner));

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.CreationDateColumn))
                return revx.LocalTimeStamp.CompareTo(revy.LocalTimeStamp);

            return 0;
        }

        int CompareStatusId(ReviewInfo x, ReviewInfo y)
        {
            if (x.StatusId < y.StatusId)
                return -1;

            if (x.StatusId > y.StatusId)
                return 1;

            // Equal status ids fall back to the title; for example, two reviews with the same
            // status sort "Alpha" before "beta".
            return mTextComparer.Compare(x.Title, y.Title);
        }
    }
}
