/*
 * Orders BranchInfo objects for the branches view by the column whose localized header text was
 * given as the key. Compare casts both arguments to BranchInfo, handles nulls, and then matches
 * mKey against the localized name, created-by, creation-date and comment column titles. Text
 * columns compare case-insensitively with the invariant culture; an unmatched key makes every pair
 * compare equal.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.QueryViews.Branches
{
    public class BranchesViewComparer : IComparer<object>
    {
        public BranchesViewComparer(string key, string server)
        {
            mKey = key;
            mServer = server;
        }

        public int Compare(object repx, object repy)
        {
            var objXLabelInfo = (BranchInfo)repx;
            var objYLabelInfo = (BranchInfo)repy;

            if (objXLabelInfo == null && objYLabelInfo == null) return 0;
            // When exactly one side is null, the result is 1 whichever side it is.
            if (objXLabelInfo == null || objYLabelInfo == null) return 1;

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.NameColumn))
            {
                return mTextComparer.Compare(objXLabelInfo.BranchName, objYLabelInfo.BranchName);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.CreatedByColumn))
            {
                // The owner column sorts by user names fetched from the server for both branches,
                // and it does so on every comparison.
                return mTextComparer.Compare(
                    Plastic.API.GetUserName(mServer, objXLabelInfo.Owner),
                    Plastic.API.GetUserName(mServer, objYLabelInfo.Owner));
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.CreationDateColumn))
            {
                return objXLabelInfo.LocalTimeStamp.CompareTo(objYLabelInfo.LocalTimeStamp);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.CommentColumn))
            {
                return mTextComparer.Compare(objXLabelInfo.Comment, objYLabelInfo.Comment);
            }

            return 0;
        }

        string mKey;
        readonly string mServer;

        IComparer mTextComparer = new CaseInsensitiveComparer(CultureInfo.InvariantCulture);
    }
}
