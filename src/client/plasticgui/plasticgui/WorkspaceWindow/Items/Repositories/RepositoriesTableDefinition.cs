/*
 * Defines the repository table's two columns, name and server: their headers, sort comparers, cell
 * rendering and text filtering. Every part identifies a column by its localized header string, so
 * the comparer keys, mColumnNames and the checks in RepositoryInfoView must stay identical. Cell
 * text and filter matching both come from RepositoryInfoView.GetColumnText, so the filter matches
 * what is shown.
 */
using System.Collections.Generic;

using Codice.Client.Common;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Home.Repositories
{
    public static class RepositoriesTableDefinition
    {
        /// <summary>
        /// The caller passes in the widths; the name column draws an icon plus text, and the server
        /// column draws text only.
        /// </summary>
        public static PlasticTableColumn[] BuildColumns(int columnNameWidth, int serverNameWidth)
        {
            return new PlasticTableColumn[]
            {
                new PlasticTableColumn(mColumnNames[0],
                    columnNameWidth,
                    PlasticTableColumn.Render.IconAndText),
                new PlasticTableColumn(mColumnNames[1],
                    serverNameWidth,
                    PlasticTableColumn.Render.Text),
            };
        }

        public static Dictionary<string, IComparer<RepositoryInfo>> BuildColumnComparers()
        {
            Dictionary<string, IComparer<RepositoryInfo>> result = new Dictionary<string, IComparer<RepositoryInfo>>();

            // The name column compares whole RepositoryInfo objects with the repository name
            // comparer type, while the server column compares the raw Server string, not its
            // display form.
            result.Add(PlasticLocalization.GetString(PlasticLocalization.Name.NameColumn),
                BuildPlasticTableComparer<RepositoryInfo>.Build(PlasticTableColumn.Type.RepositoryName,
                    (repInfo) => repInfo));

            result.Add(PlasticLocalization.GetString(PlasticLocalization.Name.ServerColumn),
                BuildPlasticTableComparer<RepositoryInfo>.Build(PlasticTableColumn.Type.String,
                    (repInfo) => repInfo.Server));

            return result;
        }

        public static System.Func<string, int, IList<RepositoryInfo>, PlasticTableCell> BuildCellRenderFunction()
        {
            return (columnName, row, entries) =>
            {
                RepositoryInfo repInfo = entries[row];

                // Ordinal equality with the localized header decides the column; any other column
                // is drawn in normal style with no icon.
                bool bIsNameColumn = string.Equals(columnName, mColumnNames[0]);
                // A deleted repository is greyed out in both columns and gets its own icon in the
                // name column.
                bool bIsDeletedRepository = RepositoryInfo.IsDeleted(repInfo);

                return new PlasticTableCell(
                    GetColumnText(columnName, repInfo),
                    GetImageType(bIsNameColumn, bIsDeletedRepository),
                    bIsNameColumn ? PlasticTableCell.StyleType.Bold : PlasticTableCell.StyleType.Normal,
                    bIsDeletedRepository ? PlasticTableCell.ColorType.Disabled : PlasticTableCell.ColorType.Default);
            };
        }

        static PlasticTableCell.ImageType GetImageType(
            bool isNameColumn, bool isDeletedRepository)
        {
            if (!isNameColumn)
                return PlasticTableCell.ImageType.None;

            return isDeletedRepository ?
                PlasticTableCell.ImageType.DeletedRepository :
                PlasticTableCell.ImageType.Repository;
        }

        static string GetColumnText(
            string columnName, RepositoryInfo repInfo)
        {
            return RepositoryInfoView.GetColumnText(columnName, repInfo);
        }

        /// <summary>
        /// The header strings are computed once when the class initializes; index 0 is the name
        /// column and index 1 the server column, and both the cell renderer and the filter rely on
        /// that order.
        /// </summary>
        static readonly List<string> mColumnNames = new List<string>()
        {
            PlasticLocalization.GetString(PlasticLocalization.Name.NameColumn),
            PlasticLocalization.GetString(PlasticLocalization.Name.ServerColumn),
        };

        public static class TableFilter
        {
            public static IList<RepositoryInfo> Filter(string filterText, IList<RepositoryInfo> reps)
            {
                // An empty or null filter returns the same list instance, not a copy.
                if (string.IsNullOrEmpty(filterText))
                    return reps;

                Filter filter = new Filter(filterText);

                List<RepositoryInfo> result = new List<RepositoryInfo>();

                // One wrapper is reused for every row and pointed at each repository before its
                // match, instead of being allocated per row.
                FilterableRepo repoToCheck = new FilterableRepo();

                foreach (RepositoryInfo repInfo in reps)
                {
                    repoToCheck.SetRepositoryToCheck(repInfo);

                    // Each row is tested against the displayed text of the columns listed in
                    // mColumnNames.
                    if (filter.IsMatch(repoToCheck, mColumnNames))
                        result.Add(repInfo);
                }

                return result;
            }

            /// <summary>
            /// Adapts the current RepositoryInfo to the filter, answering requests for column text
            /// with the same text the table shows.
            /// </summary>
            internal class FilterableRepo : Filter.IFilterableRow
            {
                internal void SetRepositoryToCheck(RepositoryInfo repInfo)
                {
                    mRepInfo = repInfo;
                }

                string Filter.IFilterableRow.GetColumnText(string columnName)
                {
                    return GetColumnText(columnName, mRepInfo);
                }

                RepositoryInfo mRepInfo;
            }
        }
    }
}
