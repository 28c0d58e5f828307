/*
 * Defines a one-column table of BranchInfo rows that shows each branch's name. It supplies the
 * column definition, a string comparer on Name keyed by the column title, and a cell renderer.
 */
using System.Collections.Generic;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Security
{
    public static class BranchGroupTableDefinition
    {
        public static PlasticTableColumn[] BuildColumns(int nameWidth)
        {
            // A single text column whose width is chosen by the caller.
            return new PlasticTableColumn[]
            {
                new PlasticTableColumn(
                    mColumnNames[0],
                    nameWidth,
                    new PlasticTableColumn.Render[] { PlasticTableColumn.Render.Text })
            };
        }

        public static Dictionary<string, IComparer<BranchInfo>> BuildColumnComparers()
        {
            Dictionary<string, IComparer<BranchInfo>> result =
                new Dictionary<string, IComparer<BranchInfo>>();

            // The key is built from the same localized string as the column title in mColumnNames,
            // so a lookup by column name finds this comparer.
            result.Add(PlasticLocalization.GetString(PlasticLocalization.Name.Branch),
                BuildPlasticTableComparer<BranchInfo>.Build(
                    PlasticTableColumn.Type.String,
                    delegate(BranchInfo s) { return s.Name; }));

            return result;
        }

        public static System.Func<string, int,
            IList<BranchInfo>,
            PlasticTableCell> BuildCellRenderFunction()
        {
            return delegate(string columnName, int row,
                IList<BranchInfo> entries)
            {
                // columnName is ignored, so every column renders Name. row must index into
                // entries.
                BranchInfo branchGroup = entries[row];

                return new PlasticTableCell(branchGroup.Name);
            };
        }

        /// <summary>
        /// Localized once, when the class is initialized.
        /// </summary>
        static readonly List<string> mColumnNames = new List<string>()
        {
            PlasticLocalization.GetString(PlasticLocalization.Name.Branch)
        };
    }
}
