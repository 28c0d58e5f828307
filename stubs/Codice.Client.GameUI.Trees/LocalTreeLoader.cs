// Stand-in for LocalTreeLoader of the client core (Codice.Client.GameUI.Trees): the tree of the items a workspace has loaded.
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Mount;
using Codice.CM.Common.Tree;
using Codice.CM.WorkspaceServer;
using Codice.Client.Common.GameUI;

using Codice.CM.WorkspaceServer;

namespace Codice.Client.GameUI.Trees
{
    public static class LocalTreeLoader
    {
        public static TreeNode GetLocalTree(WorkspaceInfo wkInfo)
        {
            TreeNode result = new TreeNode();
            result.RevisionsByPath = WorkspaceContent.GetLoadedTree(wkInfo);
            return result;
        }

        public static ConfigurationTreeNode GetLocalConfigurationTree(WorkspaceInfo wkInfo)
        {
            return GetConfigurationTree(wkInfo, "/");
        }

        internal static ConfigurationTreeNode GetConfigurationTree(WorkspaceInfo wkInfo, string serverPath)
        {
            Dictionary<string, RevisionInfo> tree = WorkspaceContent.GetLoadedTree(wkInfo);
            return BuildNode(tree, serverPath, serverPath == "/" ?
                wkInfo.Name : serverPath.Substring(serverPath.LastIndexOf('/') + 1), BuildRootMount());
        }

        internal static MountPoint BuildRootMount()
        {
            MountPoint result = new MountPoint();
            result.Id = new MountPointId();
            return result;
        }

        internal static ConfigurationTreeNode BuildNode(
            Dictionary<string, RevisionInfo> tree, string serverPath, string name, MountPoint mount)
        {
            RevisionInfo revInfo = tree[serverPath];

            ConfigurationTreeNode result = new ConfigurationTreeNode();
            result.Name = name;
            result.RevInfo = revInfo;
            result.IsLoaded = true;
            result.IsDirectory = revInfo.Type == EnumRevisionType.Directory;
            result.Mount = mount;

            if (!result.IsDirectory)
                return result;

            result.Children = new List<ConfigurationTreeNode>();
            string prefix = serverPath == "/" ? "/" : serverPath + "/";

            foreach (string path in tree.Keys)
            {
                if (path == serverPath || !path.StartsWith(prefix) || path.IndexOf('/', prefix.Length) >= 0)
                    continue;

                result.Children.Add(BuildNode(tree, path, path.Substring(prefix.Length), mount));
            }

            result.Children.Sort((x, y) => string.CompareOrdinal(x.Name, y.Name));
            return result;
        }
    }
}
