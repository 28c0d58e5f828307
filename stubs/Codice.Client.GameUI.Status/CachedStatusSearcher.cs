// Stand-in for CachedStatusSearcher of the client core (Codice.Client.GameUI.Status), which is not part of this project.
using System;

using Codice.CM.Common;
using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.Client.Common.GameUI;
using Codice.Utils;

namespace Codice.Client.GameUI.Status
{
    public class CachedStatusSearcher
    {
        public LocalConfigurationNodeStatus GetStatus(ConfigurationTreeNode node)
        {
            throw new NotSupportedException("GetStatus is not stood in");
        }

        public static CachedStatusSearcher Build(WorkspaceInfo wkInfo, ConfigurationTreeNode cpTree, ConfigurationTreeNode localTree, StatusChangedCache statusChangedCache, bool bSkipPrivate, FsReader fsReader, WkIgnoredFilesFilter ignoredFilesFilter, CancelToken cancelToken)
        {
            throw new NotSupportedException("Build is not stood in");
        }
    }
}
