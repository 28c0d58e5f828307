/*
 * Contract for a view's filter settings: a current filter that can be read, replaced or renamed,
 * and a list of saved filters that can be added, removed or renamed, held in a workspace UI
 * configuration.
 */
using System.Collections.Generic;

using PlasticGui.WorkspaceWindow.Configuration;

namespace PlasticGui.WorkspaceWindow.Filters
{
    public interface IFilterConfig<T>
    {
        void SetWorkspaceUIConfiguration(WorkspaceUIConfiguration config);
        T GetCurrentFilter();
        void SetCurrentFilter(T newFilter);
        void RenameCurrentFilter(string newName);
        void SaveFilter(T filter);
        void RemoveSavedFilter(T filter);
        void RenameSavedFilter(T filter, string newName);
        List<T> GetSavedFilters();
    }
}
