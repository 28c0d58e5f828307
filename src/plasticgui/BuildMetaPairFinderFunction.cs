/*
 * Builds lookup delegates that find a file's ".meta" companion, or the file that a ".meta" node
 * belongs to. ForTable scans a flat collection, and ForTree scans only the siblings under the
 * node's parent. Both read paths through a name function supplied by the caller and compare them
 * with exact string equality.
 */
using PlasticGui.WorkspaceWindow.PendingChanges;

using Codice.CM.Common;

using System.Collections.Generic;

using Codice.Client.Commands;

namespace PlasticGui.WorkspaceWindow
{
    public class BuildMetaPairFinderFunction
    {
        public static System.Func<
            IEnumerable<T>,
            T,
            T> ForTable<T>(
                System.Func<T, string> getNodeNameFunc) where T : class
        {
            return delegate(
                IEnumerable<T> nodes,
                T node)
            {
                string nodeName = getNodeNameFunc(node);

                // A node with no name, such as one the name function does not recognize, has no
                // pair.
                if (string.IsNullOrEmpty(nodeName))
                    return null;

                // Toggles the suffix: "Assets/a.png" becomes "Assets/a.png.meta", and
                // "Assets/a.png.meta" becomes "Assets/a.png".
                nodeName = GetNodeNameToFind(nodeName);

                foreach (T n in nodes)
                {
                    // String == is an ordinal, case-sensitive comparison, so "a.PNG.meta" does not
                    // pair with "a.png". Nodes named null never match because nodeName is not
                    // empty here.
                    if (nodeName == getNodeNameFunc(n))
                        return n;
                }

                return null;
            };
        }
        
        public static System.Func<IPlasticTreeNode, IPlasticTreeNode>ForTree(
            System.Func<IPlasticTreeNode, string> getNodeNameFunc)
        {
            return delegate(IPlasticTreeNode node)
            {
                // A root node has no siblings to search, so it never has a pair.
                if (node.GetParent() == null)
                    return null;

                string nodeName = getNodeNameFunc(node);

                if (string.IsNullOrEmpty(nodeName))
                    return null;

                nodeName = GetNodeNameToFind(nodeName);

                // Only siblings are searched, so a companion in a different folder is not found.
                foreach (IPlasticTreeNode n in node.GetParent().GetChildren())
                {
                    if (nodeName == getNodeNameFunc(n))
                        return n;
                }

                return null;
            };
        }

        static string GetNodeNameToFind(string nodeName)
        {
            return !nodeName.EndsWith(METAFILE_OBJECT_EXT) ?
                nodeName + METAFILE_OBJECT_EXT :
                nodeName.Substring(0, nodeName.Length - METAFILE_OBJECT_EXT.Length);
        }

        const string METAFILE_OBJECT_EXT = ".meta";
    }
}
