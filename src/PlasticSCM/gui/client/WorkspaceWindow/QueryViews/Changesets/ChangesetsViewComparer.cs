/*
 * Orders changeset rows for the column whose localized title was given as key, comparing
 * ChangesetExtendedInfo values. Ids use a numeric comparer, and branch, owner and comment use a
 * case-insensitive invariant comparer. Dates and GUIDs use their own CompareTo, and any unmatched
 * key makes all rows equal.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Codice.CM.Common;
using PlasticGui;

namespace PlasticGui.WorkspaceWindow.QueryViews.Changesets
{
    /// <summary>
    /// Used as an IComparer&lt;object&gt;, but each argument must be a ChangesetExtendedInfo or
    /// null, or the cast throws.
    /// </summary>
    public class ChangesetsViewComparer : IComparer<object>
    {
        /// <summary>
        /// The key is matched against localized column titles, so it must be the title text of the
        /// current language.
        /// </summary>
        public ChangesetsViewComparer(string key, string server)
        {
            mKey = key;
            mServer = server;
        }

        public int Compare(object repx, object repy)
        {
            ChangesetExtendedInfo csetX = (ChangesetExtendedInfo)repx;
            ChangesetExtendedInfo csetY = (ChangesetExtendedInfo)repy;

            if (csetX == null && csetY == null) return 0;
            // With a single null, either argument order returns 1, so the result is not symmetric.
            if (csetX == null || csetY == null) return 1;

            // For numeric values
            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.NameColumn))
            {
                return mNumericComparer.Compare((object)csetX.ChangesetId, (object)csetY.ChangesetId);
            }

            // For text values
            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.BranchColumn))
            {
                return mTextComparer.Compare(csetX.BranchName, csetY.BranchName);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.CreatedByColumn))
            {
                // Owners are resolved to user names on every comparison, so each comparison makes
                // two GetUserName calls.
                string xOwner = Plastic.API.GetUserName(mServer, csetX.Owner);
                string yOwner = Plastic.API.GetUserName(mServer, csetY.Owner);

                return mTextComparer.Compare(xOwner, yOwner);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.CreationDateColumn))
            {
                return csetX.LocalTimeStamp.CompareTo(csetY.LocalTimeStamp);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.CommentColumn))
            {
                return mTextComparer.Compare(csetX.Comment, csetY.Comment);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.GuidColumn))
            {
                return csetX.GUID.CompareTo(csetY.GUID);
            }

            // For generics values
            return 0;
        }

        private string mKey;
        private readonly string mServer;

        /// <summary>
        /// Case-insensitive with invariant culture, so "main" and "Main" compare equal.
        /// </summary>
        System.Collections.IComparer mTextComparer =
            new System.Collections.CaseInsensitiveComparer(
                System.Globalization.CultureInfo.InvariantCulture);

        System.Collections.IComparer mNumericComparer =
            new PositiveLongComparer();
    }
}
