/*
 * Orders shelve rows for the sorted column, chosen by comparing the key with localized column
 * headers. Each row is cast to ChangesetInfo; two nulls compare equal, and an unknown key makes
 * every pair equal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.QueryViews.Shelves
{
    public class ShelvesViewComparer : IComparer<object>
    {
        public ShelvesViewComparer(string key, string server)
        {
            mKey = key;
            mServer = server;
        }

        public int Compare(object repx, object repy)
        {
            // Direct casts throw InvalidCastException for rows that are not ChangesetInfo; null
            // passes through to the checks below.
            ChangesetInfo xChangeSetInfo = (ChangesetInfo)repx;
            ChangesetInfo yChangeSetInfo = (ChangesetInfo)repy;

            if (xChangeSetInfo == null && yChangeSetInfo == null)
                return 0;

            if (xChangeSetInfo == null || yChangeSetInfo == null)
                return 1;

            // Ids are compared by magnitude: -3 and -10 compare as 3 and 10.
            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.NameColumn))
            {
                return mNumericComparer.Compare(
                    Math.Abs(xChangeSetInfo.ChangesetId), Math.Abs(yChangeSetInfo.ChangesetId));
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.CommentColumn))
            {
                return mTextComparer.Compare(
                    xChangeSetInfo.Comment, yChangeSetInfo.Comment);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.CreationDateColumn))
            {
                return xChangeSetInfo.LocalTimeStamp.CompareTo(yChangeSetInfo.LocalTimeStamp);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.CreatedByColumn))
            {
                // Each comparison resolves two user names through the API on mServer, so sorting n
                // rows makes roughly n log n such calls.
                return mTextComparer.Compare(
                    Plastic.API.GetUserName(mServer, xChangeSetInfo.Owner),
                    Plastic.API.GetUserName(mServer, yChangeSetInfo.Owner));
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.GuidColumn))
            {
                return xChangeSetInfo.GUID.CompareTo(yChangeSetInfo.GUID);
            }

            return 0;
        }

        string mKey;
        readonly string mServer;
        /// <summary>
        /// Comments and user names compare case-insensitively under the invariant culture, so "Fix"
        /// and "fix" are equal.
        /// </summary>
        IComparer mTextComparer = new CaseInsensitiveComparer(CultureInfo.InvariantCulture);
        IComparer mNumericComparer = new PositiveLongComparer();
    }
}
