// Stand-in for CloakedFilesFilter of the client core (Codice.Client.BaseCommands): the cloaked rules of a workspace.
using Codice.Client.BaseCommands.Config;

namespace Codice.Client.BaseCommands
{
    public class CloakedFilesFilter
    {
        public CloakedFilesFilter(IGlobalConfig globalConfig, bool bUseCache)
        {
        }

        public bool IsCloaked(string fullPath)
        {
            return FilterRules.Matches(FilterTypes.Cloaked, fullPath);
        }
    }
}
