/*
 * Describes a one-column table of security identities for the GUI table widget: the column
 * definition, a comparer for sorting and a cell renderer. The server is passed in so the comparer
 * and the cell text can resolve a printable name for each identity. The icon depends only on the
 * identity itself.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.BaseCommands;
using Codice.Client.Common;

using PlasticGui;

namespace PlasticGui.WorkspaceWindow.Security
{
    public static class UsersGroupsTableDefinition
    {
        public static PlasticTableColumn[] BuildColumns(int nameWidth)
        {
            return new PlasticTableColumn[] {
                new PlasticTableColumn(
                    mColumnNames[0], nameWidth, PlasticTableColumn.Render.IconAndText) };
        }

        public static Dictionary<string, IComparer<SEID>> BuildColumnComparers(string server)
        {
            Dictionary<string, IComparer<SEID>> columnComparers =
                new Dictionary<string, IComparer<SEID>>();

            columnComparers.Add(
                PlasticLocalization.GetString(PlasticLocalization.Name.UsersAndGroups),
                BuildPlasticTableComparer<SEID>.BuildSeidComparer(
                    server, s => s));

            return columnComparers;
        }

        public static Func<string, int, IList<SEID>, PlasticTableCell> BuildCellRenderFunction(string server)
        {
            // The column name is ignored because the table has one column; every cell shows the
            // printable name in the normal style.
            return (columnName, row, entries) =>
            {
                SEID seid = entries[row];

                return new PlasticTableCell(
                    GetText(server, seid),
                    GetImageType(seid),
                    PlasticTableCell.StyleType.Normal);
            };
        }

        static PlasticTableCell.ImageType GetImageType(SEID seid)
        {
            // The everybody identity gets the group icon and the owner identity its own icon, both
            // checked before IsGroup.
            if(seid.Equals(SEIDConsts.EVERYBODY_SEID))
                return PlasticTableCell.ImageType.Group;

            if (seid.Equals(SEIDConsts.OWNER_SEID))
                return PlasticTableCell.ImageType.Owner;

            return seid.IsGroup ? PlasticTableCell.ImageType.Group : PlasticTableCell.ImageType.User;
        }

        static string GetText(
            string server, 
            SEID seid)
        {
            return AclSeidName.GetPrintableSeidName(server, seid);
        }

        /// <summary>
        /// Built once when the type initializes; its single header must match the comparer key
        /// added in BuildColumnComparers.
        /// </summary>
        static readonly List<string> mColumnNames = new List<string> {
            PlasticLocalization.GetString(PlasticLocalization.Name.UsersAndGroups),
        };
    }
}
