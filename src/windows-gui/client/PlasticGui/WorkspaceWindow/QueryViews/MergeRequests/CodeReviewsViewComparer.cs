/*
 * Sorts review rows for the review list view by the column whose localized header text matches the
 * key given to the constructor. Titles and owner names are compared case-insensitively with the
 * invariant culture; owner names are fetched from the server for each comparison. Status sorts by
 * status id and then by title, and creation date sorts by local timestamp. A key that matches no
 * column makes every pair equal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using Codice.CM.Common;
using Codice.Client.BaseCommands;

using PlasticGui;

namespace PlasticGui.WorkspaceWindow.QueryViews.MergeRequests
{
    public class CodeReviewsViewComparer : IComparer<object>
    {
        public CodeReviewsViewComparer(string key, string server)
        {
            mKey = key;
            mServer = server;
        }

        public int Compare(object repx, object repy)
        {
            // Each item must be a ReviewInfo or null; any other type throws an invalid cast here.
            ReviewInfo reviewX = (ReviewInfo)repx;
            ReviewInfo reviewY = (ReviewInfo)repy;

            if (reviewX == null && reviewY == null)
                return 0;

            if (reviewX == null && reviewY != null)
                return 1;

            if (reviewX != null && reviewY == null)
                return 1;

            // The key is matched against the localized column headers, so it must be the header
            // text in the current language.
            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.ReviewTitleColumn))
            {
                return mTextComparer.Compare(reviewX.Title, reviewY.Title);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.ReviewStatusColumn))
            {
                return CompareStatusId(reviewX, reviewY);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.CreatedByColumn))
            {
                return mTextComparer.Compare(Plastic.API.GetUserName(
                    mServer, reviewX.Owner), Plastic.API.GetUserName(
                    mServer, reviewY.Owner));
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.CreationDateColumn))
            {
                return reviewX.LocalTimeStamp.CompareTo(reviewY.LocalTimeStamp);
            }

            // An unknown key leaves the order unchanged by reporting every pair as equal.
            return 0;
        }

        /// <summary>
        /// Orders by status id first; for example, ids 1 and 2 give -1. Reviews with the same
        /// status fall back to a case-insensitive title comparison.
        /// </summary>
        int CompareStatusId(
            ReviewInfo x,
            ReviewInfo y)
        {
            if (x.StatusId < y.StatusId)
                return -1;

            if (x.StatusId > y.StatusId)
                return 1;

            return mTextComparer.Compare(x.Title, y.Title);
        }

        string mKey;
        readonly string mServer;

        /// <summary>
        /// Case-insensitive with the invariant culture, so "Fix" and "fix" compare as equal
        /// whatever the user's locale.
        /// </summary>
        IComparer mTextComparer = new CaseInsensitiveComparer(
            CultureInfo.InvariantCulture);
    }
}
