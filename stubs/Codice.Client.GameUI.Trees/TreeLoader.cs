// Stand-in for TreeLoader of the client core (Codice.Client.GameUI.Trees): the Gluon tree of the head of a workspace's branch.
using System;

using Codice.CM.Common;
using Codice.CM.Server;
using Codice.CM.WorkspaceServer;
using Codice.Client.Common.GameUI;
using Codice.Client.Common.Tree;

using Codice.CM.WorkspaceServer;

namespace Codice.Client.GameUI.Trees
{
    public static class TreeLoader
    {
        public static GameUITreeContent GetHeadTree(WorkspaceInfo wkInfo)
        {
            Codice.CM.Server.RepositoryData repository = WorkspaceContent.GetRepository(wkInfo);

            GameUITreeContent result = new GameUITreeContent();
            result.RootRepInfo = repository.Info;
            result.Tree = new Codice.CM.Common.Tree.TreeNode();
            result.Tree.RevisionsByPath = repository.GetTree(repository.GetBranch(
                WorkspaceStore.GetBranchName(wkInfo)).Changeset).GetRevisionsByPath();
            return result;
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
