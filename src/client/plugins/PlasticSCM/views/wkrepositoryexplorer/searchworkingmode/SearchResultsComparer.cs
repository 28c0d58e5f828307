/*
 * Orders search results for the name and container-folder columns. The sort key is matched against
 * localized column titles. Each column compares its main text case-insensitively and breaks ties
 * with the other field. Descending order negates the result, and any other key makes every pair
 * compare equal.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using PlasticGui;
using Codice.Client.Common.GameUI;
using Codice.ThemeImages;
using Codice.Utils;
using PlasticGui.WorkspaceWindow.Diff;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Search
{
    public class SearchResultsComparer : IComparer<ConfigurationTreeSearchResult>
    {
        public SearchResultsComparer(string key, bool ascending)
        {
            mKey = key;
            mbAscending = ascending;
        }

        int IComparer<ConfigurationTreeSearchResult>.Compare(
            ConfigurationTreeSearchResult x,
            ConfigurationTreeSearchResult y)
        {
            // The key must be the same localized title the columns were created with; a string in
            // another language matches no branch.
            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.NameColumn))
                return AdjustSortDirection(CompareName(x, y));

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.ContainerFolderColumn))
            {
                return AdjustSortDirection(CompareFolder(x, y));
            }

            // For an unrecognized column, every pair compares equal.
            return 0;
        }

        int CompareName(
            ConfigurationTreeSearchResult x,
            ConfigurationTreeSearchResult y)
        {
            // A null result sorts before any non-null one.
            if (x == null)
                return -1;

            if (y == null)
                return 1;

            int result = mTextComparer.Compare(
                x.Name, y.Name);

            // In case of items with the same name (different revisions)
            // we need to use the 2nd criteria to sort: the container folder
            if (result != 0)
                return result;

            // Parameters[0] holds the container folder, the same value SearchResultsInfoView shows
            // for that column. When names tie, results without it sort first.
            if (x.Parameters == null ||
                x.Parameters.Length == 0)
                return -1;

            if (y.Parameters == null ||
                y.Parameters.Length == 0)
                return 1;

            return mTextComparer.Compare(
                x.Parameters[0], y.Parameters[0]);
        }

        int CompareFolder(
            ConfigurationTreeSearchResult x,
            ConfigurationTreeSearchResult y)
        {
            // Results lacking a folder sort first. For example, "b.txt" in "lib" comes before
            // "a.txt" in "src", because folders are compared before names.
            if (x == null || x.Parameters == null ||
                x.Parameters.Length == 0)
                return -1;

            if (y == null || y.Parameters == null ||
                y.Parameters.Length == 0)
                return 1;

            // First we sort by container folder
            int result = mTextComparer.Compare(
                x.Parameters[0], y.Parameters[0]);

            // In case the files are in the same container folder
            // we use the 2nd criteria to sort: the name
            if (result == 0)
                result = mTextComparer.Compare(
                    x.Name, y.Name);

            return result;
        }

        /// <summary>
        /// Applied after the column comparison, so a result of 3 becomes -3 when descending.
        /// </summary>
        int AdjustSortDirection(int comparisonResult)
        {
            return mbAscending ? comparisonResult : -comparisonResult;
        }

        string mKey;
        bool mbAscending;

        /// <summary>
        /// Invariant culture, case-insensitive: "README" and "readme" compare as 0, whatever the
        /// user's locale.
        /// </summary>
        IComparer mTextComparer = new CaseInsensitiveComparer(
            CultureInfo.InvariantCulture);
    }
}
