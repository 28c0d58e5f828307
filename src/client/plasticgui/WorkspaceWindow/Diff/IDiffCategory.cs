/*
 * Contract for a category of ClientDiffInfo children: count them, sort them with a comparer, and
 * filter them by column names.
 */
using System.Collections.Generic;

namespace PlasticGui.WorkspaceWindow.Diff
{
    public interface IDiffCategory
    {
        int GetChildrenCount();

        void SortChildren(IComparer<ClientDiffInfo> comparer);

        void ApplyFilter(Filter filter, List<string> columnNames);
    }
}
