// Stand-in for TreeLoader of the client core (Codice.Client.GameUI.Trees): the Gluon tree of the head of a workspace's branch.
using System;

using Codice.CM.Common;
using Codice.CM.Server;
using Codice.CM.WorkspaceServer;
using Codice.Client.Common.GameUI;
using Codice.Client.Common.Tree;

namespace Codice.Client.GameUI.Trees
{
    public static class TreeLoader
    {
        public static GameUITreeContent GetHeadTree(WorkspaceInfo wkInfo)
        {
            throw new NotSupportedException("tree loading is not stood in");
        }

        public static ConfigurationTreeNode GetHeadConfigurationTree(WorkspaceInfo wkInfo)
        {
            RepositorySpec repSpec = WorkspaceStore.GetRepositorySpec(wkInfo);
            RepositoryData repository = RepositoryServer.Get().GetRepository(repSpec.Server, repSpec.Name);
            BranchInfo branch = repository.GetBranch(WorkspaceStore.GetBranchName(wkInfo));

            return LocalTreeLoader.BuildNode(
                repository.GetTree(branch.Changeset).GetRevisionsByPath(), "/", wkInfo.Name,
                LocalTreeLoader.BuildRootMount());
        }
    }
}
