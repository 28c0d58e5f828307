// Stand-in for WkIgnoredFilesFilter of the client core (Codice.Client.Commands), which is not part of this project.
using System;

using Codice.CM.Common;
using Codice.Client.BaseCommands.Config;

namespace Codice.Client.Commands
{
    public class WkIgnoredFilesFilter
    {
        public static WkIgnoredFilesFilter CreateForWorkspace(GlobalConfig globalConfig, WorkspaceInfo wkInfo, bool bIncludeHiddenChanges)
        {
            throw new NotSupportedException("CreateForWorkspace is not stood in");
        }
    }
}
