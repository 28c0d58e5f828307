/*
 * View that refreshes itself, optionally selecting the given paths afterwards.
 */
using System.Collections.Generic;

namespace PlasticGui.WorkspaceWindow.Items
{
    public interface IItemsRefreshableView
    {
        void RefreshAndSelect();
        void RefreshAndSelect(List<string> paths);
    }
}
