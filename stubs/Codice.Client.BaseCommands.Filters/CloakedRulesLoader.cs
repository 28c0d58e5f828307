// Stand-in for CloakedRulesLoader of the client core (Codice.Client.BaseCommands.Filters): the cloaked.conf rules of a
// workspace (FilterRules), which an incoming-changes merge does not download.
using Codice.Client.BaseCommands.Config;
using Codice.CM.Common;
using Codice.CM.WorkspaceServer;

namespace Codice.Client.BaseCommands.Filters
{
    public class CloakedRulesLoader : ICloakedRulesLoader
    {
        public CloakedRulesLoader(GlobalConfig globalConfig, WorkspaceInfo wkInfo, bool bUseCache)
        {
            mWkInfo = wkInfo;
        }

        public bool IsCloaked(string serverPath)
        {
            return FilterRules.Matches(FilterTypes.Cloaked, WorkspaceContent.GetLocalPath(mWkInfo, serverPath));
        }

        readonly WorkspaceInfo mWkInfo;
    }
}
