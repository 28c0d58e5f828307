// Stand-in for WkIgnoredFilesFilter of the client core (Codice.Client.Commands): the ignore rules of a workspace.
using System;

using Codice.CM.Common;
using Codice.Client.BaseCommands.Config;

namespace Codice.Client.Commands
{
    public class WkIgnoredFilesFilter
    {
        public static WkIgnoredFilesFilter CreateForWorkspace(GlobalConfig globalConfig, WorkspaceInfo wkInfo, bool bIncludeHiddenChanges)
        {
            return new WkIgnoredFilesFilter();
        }

        public bool IsIgnored(string path)
        {
            return Codice.Client.BaseCommands.FilterRules.Matches(Codice.Client.BaseCommands.FilterTypes.Ignored, path);
        }
    }
}
