/*
 * Describes a two-column table of security members (name and type) for the GUI table widget:
 * column definitions, comparers for sorting, a cell renderer and a text filter. Columns are keyed
 * by the localized header strings held in mColumnNames. Type-column sorting, cell text and filter
 * text all come from SecurityMemberView.GetColumnText, so they stay consistent with each other.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;

using PlasticGui;

namespace PlasticGui.WorkspaceWindow.Security
{
    public static class SecurityMembersTableDefinition
    {
        public static PlasticTableColumn[] BuildColumns(int nameWidth, int typeWidth)
        {
            // The order follows mColumnNames: index 0 is the name column with an icon, and index 1
            // is the text-only type column.
            return new PlasticTableColumn[] {
                new PlasticTableColumn(
                    mColumnNames[0], nameWidth, PlasticTableColumn.Render.IconAndText),
                new PlasticTableColumn(
                    mColumnNames[1], typeWidth, PlasticTableColumn.Render.Text)
            };
        }

        public static Dictionary<string, IComparer<SecurityMember>> BuildColumnComparers()
        {
            Dictionary<string, IComparer<SecurityMember>> columnComparers =
                new Dictionary<string, IComparer<SecurityMember>>();

            // The name column sorts the member objects themselves, using the comparer built for
            // SecurityMember-typed columns.
            columnComparers.Add(
                PlasticLocalization.GetString(PlasticLocalization.Name.NameColumn),
                BuildPlasticTableComparer<SecurityMember>.Build(
                    PlasticTableColumn.Type.SecurityMember,
                    r => r));

            // The type column sorts by its displayed text, so special groups and users sort under
            // their localized labels.
            columnComparers.Add(
                PlasticLocalization.GetString(PlasticLocalization.Name.TypeColumn),
                BuildPlasticTableComparer<SecurityMember>.Build(
                    PlasticTableColumn.Type.String,
                    r => SecurityMemberView.GetColumnText(PlasticLocalization.GetString(PlasticLocalization.Name.TypeColumn), r)));

            return columnComparers;
        }

        public static Func<string, int, IList<SecurityMember>, PlasticTableCell> BuildCellRenderFunction()
        {
            return (columnName, row, entries) =>
            {
                SecurityMember view = entries[row];

                // Only the name column gets an icon and the normal style; the type column gets no
                // image and the other style.
                bool isNameColumn = columnName == mColumnNames[0];

                return new PlasticTableCell(
                    GetColumnText(columnName, view),
                    GetImageType(isNameColumn, view),
                    isNameColumn ? PlasticTableCell.StyleType.Normal : PlasticTableCell.StyleType.Resaltado);
            };
        }

        static PlasticTableCell.ImageType GetImageType(bool isNameColumn, SecurityMember securityMember)
        {
            if (!isNameColumn)
                return PlasticTableCell.ImageType.None;

            // The owner name is checked before IsGroup, so a member named as the owner always gets
            // the owner icon.
            if (securityMember.Name.Equals(SEIDConsts.OWNER_SEID_NAME))
                return PlasticTableCell.ImageType.Owner;

            return securityMember.IsGroup ? PlasticTableCell.ImageType.Group : PlasticTableCell.ImageType.User;
        }

        static string GetColumnText(
            string columnName, 
            SecurityMember securityMember)
        {
            return SecurityMemberView.GetColumnText(columnName, securityMember);
        }

        public static class TableFilter
        {
            public static IList<SecurityMember> Filter(
                string filterText,
                IList<SecurityMember> securityMembers)
            {
                // A null or empty filter returns the input list itself, not a new list.
                if (string.IsNullOrEmpty(filterText))
                    return securityMembers;

                var filter = new Filter(filterText);

                List<SecurityMember> result = new List<SecurityMember>();
                // One adapter is reused for every row; SetSecurityMemberToCheck repoints it before
                // each match.
                FilterableSecurityMember row = new FilterableSecurityMember();

                foreach (SecurityMember securityMember in securityMembers)
                {
                    row.SetSecurityMemberToCheck(securityMember);

                    // Both column headers are passed, so the filter can read the text of each
                    // column through the adapter.
                    if(filter.IsMatch(row, mColumnNames))
                        result.Add(securityMember);
                }

                return result;
            }

            internal class FilterableSecurityMember : Filter.IFilterableRow
            {
                internal void SetSecurityMemberToCheck(SecurityMember securityMember)
                {
                    mSecurityMember = securityMember;
                }

                string Filter.IFilterableRow.GetColumnText(string columnName)
                {
                    return GetColumnText(columnName, mSecurityMember);
                }

                SecurityMember mSecurityMember;
            }
        }

        /// <summary>
        /// Built once when the type initializes, so the headers use the localization active at that
        /// moment.
        /// </summary>
        static readonly List<string> mColumnNames = new List<string> {
            PlasticLocalization.GetString(PlasticLocalization.Name.NameColumn),
            PlasticLocalization.GetString(PlasticLocalization.Name.TypeColumn)
        };
    }
}
