/*
 * Builds full paths for three fixed configuration file names by passing each name to
 * Config.GetConfigFileName.
 */
using Codice.CM.SemanticMerge;

namespace Codice.CM.SemanticMerge.Gui
{
    public static class ToolConfig
    {
        public static string GetPreferencesConfigFileName()
        {
            return Config.GetConfigFileName(PREFERENCES_CONFIG_FILE);
        }

        public static string GetSemanticMergeConfigFileName()
        {
            return Config.GetConfigFileName(SEMANTICMERGETOOL_CONFIG_FILE);
        }

        public static string GetSemanticMergeSettingsConfigFileName()
        {
            return Config.GetConfigFileName(SEMANTICMERGE_SETTINGS_CONFIG_FILE);
        }

        /// <summary>
        /// Only these bare file names are kept here; where each file is placed is left to
        /// Config.GetConfigFileName.
        /// </summary>
        const string PREFERENCES_CONFIG_FILE = "preferences.conf";
        const string SEMANTICMERGETOOL_CONFIG_FILE = "semanticmergetool.conf";
        const string SEMANTICMERGE_SETTINGS_CONFIG_FILE = "semanticmergewindow.conf";
    }
}
