/*
 * Contract with one call, RefreshAndSelect, taking a list of paths plus three help objects:
 * GuiHelpEvents, GuiHelp and a ShowHelp.IHelpPanel.
 */
using System.Collections.Generic;

using PlasticGui.Help;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer
{
    public interface IExplorerTreeRefreshableView
    {
        void RefreshAndSelect(
            List<string> paths,
            GuiHelpEvents guiHelpEvents,
            GuiHelp guiHelp,
            ShowHelp.IHelpPanel helpPanel);
    }
}
