/*
 * Holds the two-level tree model for the differences view. Each DifferenceCategory is a root node
 * with no parent, and its children are DifferenceNode leaves that point back to it. A category
 * must receive its list through SetDifferences before any child query, because until then the list
 * and the position index are null.
 */
using System.Collections.Generic;

using Codice.CM.SemanticMerge;
using Codice.Tree;
using Codice.Utils;

namespace XDiffGui.Semantic
{
    public class DifferenceCategory : ITreeViewNode
    {
        public DifferenceCategoryType Type
        {
            get { return mType; }
        }

        public List<DifferenceNode> Differences
        {
            get { return mDifferences; }
        }

        public DifferenceCategory(DifferenceCategoryType type)
        {
            mType = type;
        }

        /// <summary>
        /// Stores the caller's list itself rather than a copy. The position index is rebuilt from
        /// its current contents, so later edits to that list leave GetChildPosition out of step.
        /// </summary>
        public void SetDifferences(List<DifferenceNode> differences)
        {
            mDifferences = differences;
            mDifferencesHash = new Dictionary<DifferenceNode, int>();
            UpdateHash();
        }
       
        /// <summary>
        /// Category types outside the listed cases get an empty name.
        /// </summary>
        public static string GetCategoryName(DifferenceCategoryType type)
        {
            switch (type)
            {
                case DifferenceCategoryType.Added:
                    return XDiffLocalization.GetString(XDiffLocalization.Name.AddedCategory);
                case DifferenceCategoryType.MultiFileMoved:
                    return XDiffLocalization.GetString(XDiffLocalization.Name.MultiFileMovedCategory);
                case DifferenceCategoryType.Moved:
                    return XDiffLocalization.GetString(XDiffLocalization.Name.MovedCategory);
                case DifferenceCategoryType.Changed:
                    return XDiffLocalization.GetString(XDiffLocalization.Name.ChangedCategory);
                case DifferenceCategoryType.Deleted:
                    return XDiffLocalization.GetString(XDiffLocalization.Name.DeletedCategory);
                case DifferenceCategoryType.Renamed:
                    return XDiffLocalization.GetString(XDiffLocalization.Name.RenamedCategory);
                default:
                    return string.Empty;
            }
        }

        ITreeViewNode ITreeViewNode.GetParent()
        {
            return null;
        }

        int ITreeViewNode.GetChildrenCount()
        {
            return mDifferences.Count;
        }

        /// <summary>
        /// Returns a new list on each call, so callers can modify it without touching the category.
        /// </summary>
        public List<ITreeViewNode> GetChildren()
        {
            List<ITreeViewNode> children = new List<ITreeViewNode>();
            foreach (DifferenceNode diff in mDifferences)
                children.Add(diff);
            return children;
        }

        ITreeViewNode ITreeViewNode.GetChild(int position)
        {
            return mDifferences[position];
        }

        /// <summary>
        /// Looks up the position in the index built by UpdateHash. A child that is not in the
        /// current list throws KeyNotFoundException.
        /// </summary>
        int ITreeViewNode.GetChildPosition(ITreeViewNode child)
        {
            return mDifferencesHash[(DifferenceNode)child];
        }

        /// <summary>
        /// Positions follow list order, starting at 0. Adding the same node instance twice makes
        /// Dictionary.Add throw.
        /// </summary>
        void UpdateHash()
        {
            int position = 0;
            mDifferencesHash.Clear();
            foreach (DifferenceNode diff in mDifferences)
            {
                mDifferencesHash.Add(diff, position++);
            }
        }

        DifferenceCategoryType mType;
        List<DifferenceNode> mDifferences;
        Dictionary<DifferenceNode, int> mDifferencesHash;
    }

    /// <summary>
    /// Leaf node that wraps one difference: it has no children and reports its owning category as
    /// its parent.
    /// </summary>
    public class DifferenceNode : ITreeViewNode
    {
        public Difference Difference
        {
            get { return mDifference; }
        }

        public DifferenceNode(DifferenceCategory category, Difference difference)
        {
            mCategory = category;
            mDifference = difference;
        }

        ITreeViewNode ITreeViewNode.GetChild(int position)
        {
            return null;
        }

        int ITreeViewNode.GetChildPosition(ITreeViewNode child)
        {
            return 0;
        }

        int ITreeViewNode.GetChildrenCount()
        {
            return 0;
        }

        ITreeViewNode ITreeViewNode.GetParent()
        {
            return mCategory;
        }

        DifferenceCategory mCategory;
        Difference mDifference;
    }
}
