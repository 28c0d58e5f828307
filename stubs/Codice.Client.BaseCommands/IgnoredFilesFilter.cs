// Stand-in for IgnoredFilesFilter of the client core (Codice.Client.BaseCommands): tells whether a path is filtered by the Ignored rules of its workspace.
using Codice.Client.BaseCommands.Config;

namespace Codice.Client.BaseCommands
{
    public class IgnoredFilesFilter
    {
        public IgnoredFilesFilter(IGlobalConfig globalConfig, bool bUseCache)
        {
        }

        public bool IsIgnored(string fullPath)
        {
            return FilterRules.Matches(FilterTypes.Ignored, fullPath);
        }
    }
}
