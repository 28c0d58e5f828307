/*
 * Orders the rows of the labels view by the column whose localized header text was passed in as
 * the key. Text is compared case-insensitively in the invariant culture, changesets numerically
 * and creation dates by local timestamp. The server is used only to turn owners into user names
 * for the created-by column.
 */
using System.Collections;
using System.Collections.Generic;

using Codice.CM.Common;

using PlasticGui;

namespace PlasticGui.WorkspaceWindow.QueryViews.Labels
{
    public class LabelsViewComparer : IComparer<object>
    {
        public LabelsViewComparer(string key, string server)
        {
            mKey = key;
            mServer = server;
        }

        public int Compare(
            object repx,
            object repy)
        {
            // Both arguments must be MarkerExtendedInfo or null, because any other type throws
            // InvalidCastException here.
            MarkerExtendedInfo markerExtInfoX = (MarkerExtendedInfo) repx;
            MarkerExtendedInfo markerExtInfoY = (MarkerExtendedInfo) repy;

            if (markerExtInfoX == null && markerExtInfoY == null)
                return 0;

            // When exactly one side is null the result is 1, whichever side it is.
            if (markerExtInfoX == null || markerExtInfoY == null)
                return 1;

            // Keys are matched against the localized column headers, so the key must come from the
            // same localization as the headers.
            if (mKey == PlasticLocalization.GetString(
                PlasticLocalization.Name.NameColumn))
            {
                return mTextComparer.Compare(
                    markerExtInfoX.Name,
                    markerExtInfoY.Name);
            }

            if (mKey == PlasticLocalization.GetString(
                PlasticLocalization.Name.BranchColumn))
            {
                return mTextComparer.Compare(
                    markerExtInfoX.BranchName,
                    markerExtInfoY.BranchName);
            }

            if (mKey == PlasticLocalization.GetString(
                PlasticLocalization.Name.ChangesetColumn))
            {
                return mNumericComparer.Compare(
                    markerExtInfoX.Changeset,
                    markerExtInfoY.Changeset);
            }

            if (mKey == PlasticLocalization.GetString(
                PlasticLocalization.Name.CreatedByColumn))
            {
                // Owners are resolved on the server at each comparison, so sorting by this column
                // makes two API calls per comparison.
                return mTextComparer.Compare(
                    Plastic.API.GetUserName(mServer, markerExtInfoX.Owner),
                    Plastic.API.GetUserName(mServer, markerExtInfoY.Owner));
            }

            if (mKey == PlasticLocalization.GetString(
                PlasticLocalization.Name.CreationDateColumn))
            {
                return markerExtInfoX.LocalTimeStamp.CompareTo(
                    markerExtInfoY.LocalTimeStamp);
            }

            if (mKey == PlasticLocalization.GetString(
                PlasticLocalization.Name.CommentColumn))
            {
                return mTextComparer.Compare(
                    markerExtInfoX.Comment,
                    markerExtInfoY.Comment);
            }

            // An unknown key makes every pair compare as equal, which leaves the order to the sort
            // algorithm.
            return 0;
        }

        string mKey;
        readonly string mServer;

        IComparer mTextComparer =
            new System.Collections.CaseInsensitiveComparer(
                System.Globalization.CultureInfo.InvariantCulture);

        IComparer mNumericComparer=new PositiveLongComparer();
    }
}
