// Stand-in for BrExCmdImpl of the client core (Codice.Client.BaseCommands.BranchExplorer), which is not part of this project.
using System;

using Codice.CM.Common;
using Codice.Client.BaseCommands.BranchExplorer.ExplorerTree;
using Codice.Client.BaseCommands.BranchExplorer.Layout;
using Codice.Client.Commands;

namespace Codice.Client.BaseCommands.BranchExplorer
{
    public class BrExCmdImpl
    {
        public BrExTree GetExplorerTree(WorkspaceInfo wkInfo, RepositoryInfo repInfo, FilterCollection filters, DisplayOptions options, bool bIncludeHidden)
        {
            throw new NotSupportedException("GetExplorerTree is not stood in");
        }

        public BrExTree GetExplorerTree(WorkspaceInfo wkInfo, RepositoryInfo repInfo, FilterCollection filters, DisplayOptions options, long dstCset, string branchName, BrExWorkspaceCheckoutInfo workingObjectInfo)
        {
            throw new NotSupportedException("GetExplorerTree is not stood in");
        }

        public BrExLayout GetLayoutFromExplorerTree(RepositoryInfo repInfo, BrExTree explorerTree, DisplayOptions options, bool bIncludeHidden)
        {
            throw new NotSupportedException("GetLayoutFromExplorerTree is not stood in");
        }

        public BrExCmdImpl(ICmdNotifier notifier)
        {
        }
    }
}
