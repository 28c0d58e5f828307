/*
 * Tree node contract for the pending changes view, extending IPlasticTreeNode with child counting,
 * sorting and filtering by comparer and filter, and collection of current changes, dependency
 * candidates, and checked changes with their candidates returned through two out lists.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public interface IPendingChangesNode : IPlasticTreeNode
    {
        int GetChildrenCount();
        void SortChildren(IComparer<PendingChangeInfo> comparer);
        void ApplyFilter(Filter filter, List<string> columnNames);
        List<PendingChangeInfo> GetCurrentChanges();
        List<ChangeInfo> GetDependenciesCandidates(
            HashSet<ChangeInfo> indexedSelectedChanges, bool bExcludePrivates);
        void GetCheckedChanges(
            bool bExcludePrivates,
            out List<ChangeInfo> changes,
            out List<ChangeInfo> dependenciesCandidates);
        IEnumerable<IPendingChangesNode> GetAllChildren();
    }
}
