// Stand-in for HiddenChangesFilesFilter of the client core (Codice.Client.BaseCommands): tells whether a path is filtered by the HiddenChanges rules of its workspace.
using Codice.Client.BaseCommands.Config;

namespace Codice.Client.BaseCommands
{
    public class HiddenChangesFilesFilter
    {
        public HiddenChangesFilesFilter(IGlobalConfig globalConfig, bool bUseCache)
        {
        }

        public bool IsHiddenChanged(string fullPath)
        {
            return FilterRules.Matches(FilterTypes.HiddenChanges, fullPath);
        }
    }
}
