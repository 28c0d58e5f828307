/*
 * Carries the outcome of a file search: the selected paths and the chosen action. The action
 * defaults to Cancel, since that member is zero.
 */
using System.Collections.Generic;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Search
{
    public class SearchFilesResult
    {
        public List<string> SelectedPaths;
        public Action ResultAction;

        public enum Action
        {
            Cancel = 0,
            SelectItem = 1,
            CheckinItems = 2
        }
    }
}
