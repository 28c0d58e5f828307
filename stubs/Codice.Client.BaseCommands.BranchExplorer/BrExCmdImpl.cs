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
        public BrExTree GetExplorerTree(WorkspaceInfo wkInfo, RepositoryInfo repInfo, FilterCollection filters, DisplayOptions options, bool arg4)
        {
            throw new NotSupportedException("GetExplorerTree is not stood in");
        }

        public BrExTree GetExplorerTree(WorkspaceInfo wkInfo, RepositoryInfo repInfo, FilterCollection arg2, DisplayOptions options, long dstCset, object name, BrExWorkspaceCheckoutInfo workingObjectInfo)
        {
            throw new NotSupportedException("GetExplorerTree is not stood in");
        }

        public BrExLayout GetLayoutFromExplorerTree(RepositoryInfo repInfo, BrExTree explorerTree, DisplayOptions options, bool arg3)
        {
            throw new NotSupportedException("GetLayoutFromExplorerTree is not stood in");
        }

        public BrExCmdImpl(ICmdNotifier notifier)
        {
        }
    }
}
