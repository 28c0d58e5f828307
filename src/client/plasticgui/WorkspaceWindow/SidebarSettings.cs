/*
 * Remembers which view each workspace had loaded. It stores the ViewType name under the workspace
 * id's section in a config file.
 */
using System;

using Codice.Utils;

namespace PlasticGui.WorkspaceWindow
{
    public static class SidebarSettings
    {
        public static ViewType GetLoadedView(string configFile, Guid wkId)
        {
            ConfigurationSection section = ConfigurationManager.GetSection(
                configFile, wkId.ToString());

            string setting = section.GetString(LoadedViewSetting);
            ViewType viewType;
            // A missing or unparsable value falls back to ItemsView. The value is written back by
            // name through ToString.
            return Enum.TryParse(setting, out viewType) ?
                 viewType : DEFAULT_VIEW;
        }

        public static void SaveLoadedView(string configFile, Guid wkId, ViewType view)
        {
            ConfigurationManager.SetEntry(configFile,
                wkId.ToString(),
                LoadedViewSetting,
                view.ToString());

            ConfigurationManager.Save(configFile);
        }

        const ViewType DEFAULT_VIEW = ViewType.ItemsView;
        const string LoadedViewSetting = "loadedview";
    }
}
