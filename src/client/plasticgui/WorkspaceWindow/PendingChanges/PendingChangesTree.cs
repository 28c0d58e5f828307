/*
 * Builds the root node list of the pending changes view from a flat change list or from
 * changelists. Changes can be grouped into category nodes in a fixed order and can be nested as a
 * directory tree, where directories without their own change become name-only nodes. Checked
 * changes are gathered by asking each root node and concatenating the results.
 */
using System.Collections.Generic;
using System.IO;

using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Changelist;
using PlasticGui.WorkspaceWindow.PendingChanges.Changelists;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    /// <summary>
    /// Holds the root nodes built once by either constructor.
    /// </summary>
    public class PendingChangesTree
    {
        /// <summary>
        /// Flat variant: roots are category nodes, or the change nodes themselves when not
        /// grouping.
        /// </summary>
        public PendingChangesTree(
            string wkPath,
            List<ChangeInfo> changes,
            PendingChangesViewCheckedStateManager checkedStateManager,
            bool groupInCategories,
            bool viewAsATree)
        {
            mNodes = BuildNodes(wkPath, changes, checkedStateManager, groupInCategories, viewAsATree);
        }

        /// <summary>
        /// One changelist node per changelist, in input order, each holding nodes built from its
        /// own changes with the same grouping and tree settings.
        /// </summary>
        public PendingChangesTree(
            string wkPath,
            List<ChangeList> changeLists,
            PendingChangesViewCheckedStateManager checkedStateManager,
            bool groupInCategories,
            bool viewAsATree)
        {
            mNodes = new List<IPendingChangesNode>();

            foreach (ChangeList changeList in changeLists)
            {
                ChangelistNode node = new ChangelistNode(changeList.Info);
                node.SetChanges(BuildNodes(
                    wkPath, changeList.Changes, checkedStateManager, groupInCategories, viewAsATree));
                mNodes.Add(node);
            }
        }

        /// <summary>
        /// Returns the stored list itself, not a copy.
        /// </summary>
        public List<IPendingChangesNode> GetNodes()
        {
            return mNodes;
        }

        public void GetCheckedChanges(
            bool bExcludePrivates,
            out List<ChangeInfo> changes,
            out List<ChangeInfo> dependenciesCandidates)
        {
            // Results follow root order, and both lists are always non-null.
            changes = new List<ChangeInfo>();
            dependenciesCandidates = new List<ChangeInfo>();

            foreach (IPendingChangesNode node in mNodes)
            {
                List<ChangeInfo> nodeChanges;
                List<ChangeInfo> nodeDependenciesCandidates;
                node.GetCheckedChanges(bExcludePrivates, out nodeChanges, out nodeDependenciesCandidates);

                changes.AddRange(nodeChanges);
                dependenciesCandidates.AddRange(nodeDependenciesCandidates);
            }
        }

        static List<IPendingChangesNode> BuildNodes(
            string wkPath,
            List<ChangeInfo> changes,
            PendingChangesViewCheckedStateManager checkedStateManager,
            bool groupInCategories,
            bool viewAsATree)
        {
            List<IPendingChangesNode> result = new List<IPendingChangesNode>();

            // Without categories the change nodes become roots themselves, built with a null
            // parent.
            if (!groupInCategories)
            {
                foreach (PendingChangeInfo node in BuildChildren(
                        wkPath, null, changes, checkedStateManager, viewAsATree))
                    result.Add(node);
                return result;
            }

            // Categories are added in the fixed order Changed, Deleted, Moved, Added; e.g. only
            // adds and deletes yield two roots, Deleted then Added.
            CategorizedChanges categorized = GetCategorizedChanges.ForChanges(changes);

            AddCategory(result, PendingChangeCategory.Type.Changed, categorized.Changed,
                wkPath, checkedStateManager, viewAsATree);
            AddCategory(result, PendingChangeCategory.Type.Deleted, categorized.Deleted,
                wkPath, checkedStateManager, viewAsATree);
            AddCategory(result, PendingChangeCategory.Type.Moved, categorized.Moved,
                wkPath, checkedStateManager, viewAsATree);
            AddCategory(result, PendingChangeCategory.Type.Added, categorized.Added,
                wkPath, checkedStateManager, viewAsATree);

            return result;
        }

        static void AddCategory(
            List<IPendingChangesNode> nodes,
            PendingChangeCategory.Type type,
            List<ChangeInfo> changes,
            string wkPath,
            PendingChangesViewCheckedStateManager checkedStateManager,
            bool viewAsATree)
        {
            // An empty category produces no node at all.
            if (changes.Count == 0)
                return;

            // The category is created before its children so they can receive it as their parent.
            PendingChangeCategory category = new PendingChangeCategory(type);
            category.SetChildren(BuildChildren(
                wkPath, category, changes, checkedStateManager, viewAsATree));
            nodes.Add(category);
        }

        static List<PendingChangeInfo> BuildChildren(
            string wkPath,
            IPlasticTreeNode parent,
            List<ChangeInfo> changes,
            PendingChangesViewCheckedStateManager checkedStateManager,
            bool viewAsATree)
        {
            List<PendingChangeInfo> result = new List<PendingChangeInfo>();

            // Flat listing: one node per change, in input order, all under the given parent.
            if (!viewAsATree)
            {
                foreach (ChangeInfo change in changes)
                    result.Add(new PendingChangeInfo(wkPath, parent, change, null, checkedStateManager));
                return result;
            }

            // Later duplicates of a path overwrite earlier ones here, so a duplicated path ends up
            // as one node holding the last change.
            Dictionary<string, ChangeInfo> changesByPath = new Dictionary<string, ChangeInfo>();
            foreach (ChangeInfo change in changes)
                changesByPath[change.Path] = change;

            // nodesByPath memoises nodes so shared parent directories are built once;
            // childrenByNode collects each node's children until they are attached.
            Dictionary<string, PendingChangeInfo> nodesByPath = new Dictionary<string, PendingChangeInfo>();
            Dictionary<PendingChangeInfo, List<PendingChangeInfo>> childrenByNode =
                new Dictionary<PendingChangeInfo, List<PendingChangeInfo>>();

            // Each change path is resolved, creating any missing ancestor nodes along the way.
            foreach (ChangeInfo change in changes)
                GetNode(wkPath, change.Path, parent, changesByPath, nodesByPath,
                    childrenByNode, result, checkedStateManager);

            // Children are attached in one pass at the end; every created node gets a list,
            // possibly empty.
            foreach (KeyValuePair<PendingChangeInfo, List<PendingChangeInfo>> children in childrenByNode)
                children.Key.SetChildren(children.Value);

            return result;
        }

        static PendingChangeInfo GetNode(
            string wkPath,
            string path,
            IPlasticTreeNode rootParent,
            Dictionary<string, ChangeInfo> changesByPath,
            Dictionary<string, PendingChangeInfo> nodesByPath,
            Dictionary<PendingChangeInfo, List<PendingChangeInfo>> childrenByNode,
            List<PendingChangeInfo> rootNodes,
            PendingChangesViewCheckedStateManager checkedStateManager)
        {
            PendingChangeInfo result;
            // A path already built, as a change or as an ancestor, is reused as is.
            if (nodesByPath.TryGetValue(path, out result))
                return result;

            // Recursion stops when a path has no directory or its directory is the workspace path,
            // both sides normalised with GetFullPath; e.g. workspace C:\wk and change
            // C:\wk\src\a.cs make C:\wk\src a root node and a.cs its child.
            string parentPath = Path.GetDirectoryName(path);
            bool isRootChild = parentPath == null || Path.GetFullPath(parentPath) == Path.GetFullPath(wkPath);

            // The parent is built first, so every ancestor exists before this node is registered.
            PendingChangeInfo parent = isRootChild ? null : GetNode(
                wkPath, parentPath, rootParent, changesByPath, nodesByPath,
                childrenByNode, rootNodes, checkedStateManager);

            ChangeInfo change;
            // A directory with no change of its own leaves change null; the node then gets its
            // last path segment as name, while change nodes get a null name.
            changesByPath.TryGetValue(path, out change);

            // Root nodes get the caller's parent, a category or null, rather than a directory
            // node.
            result = new PendingChangeInfo(
                wkPath, parent == null ? rootParent : parent, change,
                change == null ? Path.GetFileName(path) : null, checkedStateManager);
            // Add would throw on a duplicate path; the memo check above keeps that from happening.
            nodesByPath.Add(path, result);
            childrenByNode.Add(result, new List<PendingChangeInfo>());

            // Root nodes go into the caller's list immediately, in the order they are first
            // reached.
            if (parent == null)
                rootNodes.Add(result);
            else
                childrenByNode[parent].Add(result);

            return result;
        }

        readonly List<IPendingChangesNode> mNodes;
    }
}
