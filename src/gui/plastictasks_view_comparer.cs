/*
 * Orders issue-tracker tasks by a column, chosen by comparing the key to localized column titles.
 * The task ID column compares IDs as longs when both parse, and as case-insensitive invariant text
 * otherwise. Title and assignee compare the column text case-insensitively and fall back to the ID
 * on ties. Null tasks sort first, and any other key leaves every pair equal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using Codice.Client.Common;
using Codice.Client.IssueTracker;

namespace PlasticGui.WorkspaceWindow.IssueTrackers
{
    public class PlasticTaskViewComparer : IComparer<PlasticTask>
    {
        public PlasticTaskViewComparer(string key)
        {
            mKey = key;
        }
        public int Compare(PlasticTask x, PlasticTask y)
        {
            if (x == null && y == null)
                return 0;

            if (x == null)
                return -1;

            if (y == null)
                return 1;

            // The key must equal the localized title text, so the matching follows the UI
            // language.
            if (mKey == PlasticLocalization.GetString(
                    PlasticLocalization.Name.TaskIdColumn))
            {
                return mPlasticTaskIdComparer.Compare(x, y);
            }

            if (mKey == PlasticLocalization.GetString(
                    PlasticLocalization.Name.TaskTitleColumn) ||
                    mKey == PlasticLocalization.GetString(PlasticLocalization.Name.AssigneeColumn))
            {
                int res = mTextComparer.Compare(
                    PlasticTaskView.GetColumnText(x, mKey),
                    PlasticTaskView.GetColumnText(y, mKey));

                // Tasks with equal titles or assignees are ordered by ID, so their relative order
                // is deterministic.
                return res == 0 ? mPlasticTaskIdComparer.Compare(x, y) : res;
            }

            return 0;
        }

        string mKey;

        static IComparer<PlasticTask> mPlasticTaskIdComparer =
            new PlasticTaskIdComparer();

        static IComparer mTextComparer =
            new CaseInsensitiveComparer(CultureInfo.InvariantCulture);

        class PlasticTaskIdComparer : IComparer<PlasticTask>
        {
            public int Compare(PlasticTask x, PlasticTask y)
            {
                long xLongId;
                long yLongId;

                // Both IDs must parse as long for the PositiveLongComparer path. For example, "12"
                // against "ABC-3" falls back to text comparison.
                if (Int64.TryParse(x.Id, out xLongId) &&
                    Int64.TryParse(y.Id, out yLongId))
                    return mNumericComparer.Compare(
                        xLongId,
                        yLongId);

                return mTextComparer.Compare(x.Id, y.Id);
            }

            static IComparer mNumericComparer = new PositiveLongComparer();
        }
    }
}
