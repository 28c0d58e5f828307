/*
 * Orders report lines by the column whose localized header text was given as the key. Path,
 * severity and problem compare as case-insensitive text under the invariant culture, and timestamp
 * uses its own ordering.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using Codice.Client.Commands;

namespace PlasticGui.WorkspaceWindow.Update
{
    public class ReportLineComparer : IComparer<ReportLine>
    {
        public ReportLineComparer(string key)
        {
            mKey = key;
        }

        public int Compare(ReportLine x, ReportLine y)
        {
            if (x == null && y == null)
                return 0;

            // Exactly one null returns 1 whichever argument is null.
            if (x == null || y == null)
                return 1;

            // The key must equal the localized header string exactly; any other key falls through
            // to 0, leaving every pair equal.
            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.PathColumn))
            {
                return mTextComparer.Compare(x.ItemPath, y.ItemPath);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.SeverityColumn))
            {
                // Severities sort by their text form, so alphabetically, not by underlying value.
                return mTextComparer.Compare(x.Severity.ToString(), y.Severity.ToString());
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.TimestampColumn))
            {
                return x.TimeStamp.CompareTo(y.TimeStamp);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.ProblemColumn))
            {
                return mTextComparer.Compare(x.Message, y.Message);
            }

            return 0;
        }

        string mKey;
        IComparer mTextComparer = new CaseInsensitiveComparer(CultureInfo.InvariantCulture);
    }
}
