/*
 * Searches a workspace's configuration tree for nodes whose name or path matches a
 * case-insensitive regular-expression pattern, and reports each match to a search notifier.
 * StartSearch gets the root through the overridable GetRoot and builds the matcher that IsMatch
 * later reads. It then walks the tree depth-first from the workspace client path, descending only
 * into directory nodes. Each match becomes a ConfigurationTreeSearchResult that carries the node,
 * its full path and its icon flags. The notifier's cancellation flag is polled between steps, so a
 * cancelled search reports nothing further.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.Common;
using Codice.Client.Common.GameUI;
using Codice.Client.Common.Threading;
using Codice.Client.GameUI.Trees;
using Codice.CM.Common;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Search
{
    /// <summary>
    /// Subclasses may override GetRoot and GetChildren to supply a different tree or different
    /// children, while the traversal and matching stay here.
    /// </summary>
    public class LocalConfigurationTreeNodeSearcher : ISearchProvider
    {
        protected WorkspaceInfo mWkInfo;

        public LocalConfigurationTreeNodeSearcher(WorkspaceInfo wkInfo)
        {
            if (wkInfo == null)
                throw new ArgumentNullException("wkInfo");

            mWkInfo = wkInfo;
        }

        public void StartSearch(string searchPattern, ISearchNotifier searchNotifier)
        {
            ConfigurationTreeNode root = GetRoot();

            // The matcher must be built before SearchRecurse runs, because IsMatch reads this
            // field; each new search replaces the previous matcher.
            mMatcher = new CaseInsensitiveRegExpMatcher( searchPattern );
            // The walk starts at the client path, so each child's full path is the client path
            // joined with the names of its ancestors and its own name.
            SearchRecurse( this.mWkInfo.ClientPath, root, searchNotifier );
        }

        protected virtual ConfigurationTreeNode GetRoot()
        {
            return LocalTreeLoader.GetLocalConfigurationTree(mWkInfo);
        }

        protected virtual List<ConfigurationTreeNode> GetChildren(string path, ConfigurationTreeNode node)
        {
            return node.Children;
        }

        void SearchRecurse( 
            string path, 
            ConfigurationTreeNode node, 
            ISearchNotifier searchNotifier)
        {
            // Cancellation is checked before loading children and again before each child, each
            // notification and each descent, so a cancel takes effect at the next node.
            if (searchNotifier.IsCancelled())
                return;

            if (node == null)
                return;
            
            List<ConfigurationTreeNode> children = GetChildren(path, node);

            // A node without a children list is treated as a leaf and ends this branch.
            if (children == null)
                return;

            foreach (ConfigurationTreeNode child in children)
            {
                if (searchNotifier.IsCancelled())
                    return;

                // Built before matching so a path pattern can test it, and reused as the parent
                // path when descending.
                string fullPath = Path.Combine(path, child.Name);
                
                if (IsMatch( fullPath, child.Name ))
                {
                    if (searchNotifier.IsCancelled())
                        return;

                    // The parent path is passed rather than fullPath; NotifySearchResult joins it
                    // with the node name again.
                    NotifySearchResult( path, child, searchNotifier );
                }

                if (searchNotifier.IsCancelled())
                    return;

                if (IsDirectory( child ))
                {
                    SearchRecurse( fullPath, child, searchNotifier );
                }
            }
        }

        static bool IsDirectory(ConfigurationTreeNode node)
        {
            return node.IsDirectory;
        }

        void NotifySearchResult( 
            string path, 
            ConfigurationTreeNode node, 
            ISearchNotifier searchNotifier)
        {
            string wkClientPath = mWkInfo.ClientPath;
            string workspaceRelativePath = WorkspacePath.GetWorkspaceRelativePath(wkClientPath, path);

            // The parameters array holds the parent directory relative to the workspace, followed
            // by the workspace client path.
            var result = new ConfigurationTreeSearchResult( 
                node.Name, 
                new string[] { workspaceRelativePath, wkClientPath}, 
                Path.Combine(path, node.Name),
                IsDirectory(node),
                node);

            result.IconImageFlags = ItemIcon.GetFlagsFromCalculatedProperties(result.Node);

            searchNotifier.NotifySearchResult(result);
        }

        bool IsMatch(string fullPath, string name)
        {
            if (IsPathMatch(mMatcher.Pattern))
            {
                if (IsFullPathMatch(mMatcher.Pattern))
                    return mMatcher.Matches(fullPath);

                return mMatcher.Matches(GetWorkspaceRelativePath(fullPath));
            }

            return mMatcher.Matches(name);
        }

        bool IsFullPathMatch(string match)
        {
            // Requires more than two characters, so "C:" on its own does not count as a full-path
            // pattern.
            return match.Length > 2 && match[1] == ':';
        }

        bool IsPathMatch(string match)
        {
            return match.Contains(Path.DirectorySeparatorChar.ToString());
        }

        string GetWorkspaceRelativePath(string fullPath)
        {
            return WorkspacePath.GetWorkspaceRelativePath(mWkInfo.ClientPath, fullPath);
        }

        CaseInsensitiveRegExpMatcher mMatcher;
    }

    public class ConfigurationTreeSearchResult : PathSearchResult
    {
        internal ConfigurationTreeSearchResult(
            string name,
            string[] parameters,
            string fullPath,
            bool isDirectory,
            ConfigurationTreeNode node)
            : base(name, parameters, fullPath, isDirectory)
        {
            mNode = node;    
        }

        public ConfigurationTreeNode Node
        {
            get { return mNode; }
            set { mNode = value; }
        }

        public Codice.ThemeImages.ItemIconImageType IconImageFlags
        {
            get { return mImageFlags; }
            set { mImageFlags = value; }
        }

        Codice.ThemeImages.ItemIconImageType mImageFlags;
        ConfigurationTreeNode mNode;
    }
}
