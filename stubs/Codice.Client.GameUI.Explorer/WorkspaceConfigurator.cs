// Stand-in for WorkspaceConfigurator of the client core (Codice.Client.GameUI.Explorer): the check marks of a Gluon
// configuration. Loaded items start checked, and so do the new items of a directory loaded whole; checking a
// directory checks what it holds; an item with pending changes stays checked; a directory is checked while
// anything in it is.
using System.Collections.Generic;

using Codice.Client.Commands.Tree;
using Codice.Client.Common.GameUI;
using Codice.CM.Common.Partial;

namespace Codice.Client.GameUI.Explorer
{
    public class WorkspaceConfigurator
    {
        public WorkspaceConfigurator(ConfigurationTreeNode root, TreeChangedNode changesTree)
        {
            mRoot = root;
            mChangesTree = changesTree;
        }

        public List<ConfigurationTreeNode> CheckDefaultLoadedContent(
            bool bForceToLoadEverything, List<FullyCheckedDirectory> fullyCheckedDirectories)
        {
            HashSet<string> fullyChecked = new HashSet<string>();
            foreach (FullyCheckedDirectory directory in fullyCheckedDirectories)
                fullyChecked.Add(directory.Path);

            List<ConfigurationTreeNode> result = new List<ConfigurationTreeNode>();
            CheckDefault(mRoot, "/", bForceToLoadEverything, fullyChecked, result);
            return result;
        }

        public void UpdateChecks(List<ConfigurationTreeNode> configurationTreeNodes)
        {
            UpdateDirectoryChecks(mRoot);
        }

        public void Toggle(ConfigurationTreeNode configurationTreeNode)
        {
            SetChecked(configurationTreeNode, FindPath(mRoot, "/", configurationTreeNode),
                !configurationTreeNode.IsChecked);
            UpdateDirectoryChecks(mRoot);
        }

        static void CheckDefault(ConfigurationTreeNode node, string path, bool bCheckNew,
            HashSet<string> fullyChecked, List<ConfigurationTreeNode> result)
        {
            node.IsChecked = node.IsLoaded || bCheckNew;
            if (!node.IsLoaded && bCheckNew)
                result.Add(node);

            if (!node.HasChildren)
                return;

            foreach (ConfigurationTreeNode child in node.Children)
                CheckDefault(child, GetChildPath(path, child.Name),
                    bCheckNew || fullyChecked.Contains(path), fullyChecked, result);
        }

        void SetChecked(ConfigurationTreeNode node, string path, bool bChecked)
        {
            node.IsChecked = bChecked || mChangesTree.ChangedPaths.Contains(path);

            if (!node.HasChildren)
                return;

            foreach (ConfigurationTreeNode child in node.Children)
                SetChecked(child, GetChildPath(path, child.Name), bChecked);
        }

        static void UpdateDirectoryChecks(ConfigurationTreeNode node)
        {
            if (!node.HasChildren)
                return;

            bool bAnyChecked = false;
            foreach (ConfigurationTreeNode child in node.Children)
            {
                UpdateDirectoryChecks(child);
                bAnyChecked |= child.IsChecked;
            }

            node.IsChecked = bAnyChecked;
        }

        static string FindPath(ConfigurationTreeNode node, string path, ConfigurationTreeNode target)
        {
            if (node == target)
                return path;

            if (!node.HasChildren)
                return null;

            foreach (ConfigurationTreeNode child in node.Children)
            {
                string result = FindPath(child, GetChildPath(path, child.Name), target);
                if (result != null)
                    return result;
            }

            return null;
        }

        internal static string GetChildPath(string path, string name)
        {
            return path == "/" ? "/" + name : path + "/" + name;
        }

        readonly ConfigurationTreeNode mRoot;
        readonly TreeChangedNode mChangesTree;
    }
}
