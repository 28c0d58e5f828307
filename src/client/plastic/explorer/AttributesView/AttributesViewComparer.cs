/*
 * Orders attribute rows for the attributes view by the column chosen when the comparer is built.
 * The key is matched against the localized column headers, so it must be the header text as
 * displayed. Text columns compare case-insensitively under the invariant culture, and the creation
 * date compares by local timestamp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.QueryViews.Attributes
{
    public class AttributesViewComparer : IComparer<object>
    {
        public AttributesViewComparer(string key, string server)
        {
            mKey = key;
            mServer = server;
        }

        public int Compare(object repx, object repy)
        {
            AttributeInfo attx = (AttributeInfo)repx;
            AttributeInfo atty = (AttributeInfo)repy;

            if (attx == null && atty == null) return 0;
            if (attx == null || atty == null) return 1;

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.NameColumn))
            {
                return mTextComparer.Compare(attx.Name, atty.Name);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.CreatedByColumn))
            {
                // Owners are resolved to user names on the server given at construction, two
                // lookups per comparison, so sorting by this column repeats those calls for every
                // compared pair.
                return mTextComparer.Compare(
                    Plastic.API.GetUserName(mServer, attx.Owner),
                    Plastic.API.GetUserName(mServer, atty.Owner));
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.CreationDateColumn))
            {
                return attx.LocalTimeStamp.CompareTo(atty.LocalTimeStamp);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.CommentColumn))
            {
                return mTextComparer.Compare(attx.Comment, atty.Comment);
            }

            // An unrecognized key makes every pair compare equal.
            return 0;
        }

        string mKey;
        readonly string mServer;

        IComparer mTextComparer = new CaseInsensitiveComparer(CultureInfo.InvariantCulture);
    }
}
