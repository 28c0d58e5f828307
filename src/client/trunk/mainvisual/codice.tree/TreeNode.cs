/*
 * Tree node that owns one declaration and an ordered child list, created only when the first child
 * is added. Children can hold null placeholders when positions are filled out of order.
 * GetFullText rebuilds source text recursively: a container's own text, then each child's full
 * text, then the container's EndText. Any null placeholders met on the way are removed from the
 * real list.
 */
using System;
using System.Collections.Generic;

namespace Codice.Tree
{
    public class TreeNode
    {
        public Declaration Declaration { get; private set; }
        /// <summary>
        /// Stays null until a child is added, and ClearChildren sets it back to null. Callers that
        /// check for children should use HasChildren.
        /// </summary>
        public List<TreeNode> Children { get; private set; }

        public TreeNode(Declaration declaration)
        {
            Declaration = declaration;
        }

        public bool HasChildren
        {
            get
            {
                var children = Children;

                if (children == null ||
                    children.Count == 0)
                    return false;

                return true;
            }
        }

        public void AddChild(TreeNode node)
        {
            if (Children == null)
                Children = new List<TreeNode>();

            Children.Add(node);
        }

        /// <summary>
        /// Inserts within range and appends otherwise. With 3 children, index 1 inserts before the
        /// second child, and index 5 lands at position 3.
        /// </summary>
        public void AddChild(TreeNode node, int index)
        {
            if (Children == null)
                Children = new List<TreeNode>();

            if (index < Children.Count)
            {
                Children.Insert(index, node);
                return;
            }

            AddChild(node);
        }

        /// <summary>
        /// Used when children arrive by target position. An index past the end pads with nulls
        /// first. With 2 children and index 4, two nulls bring the count to 4 and the node is
        /// inserted at 4. A null slot inside the range is filled in place. An occupied slot shifts
        /// later children right.
        /// </summary>
        public void AddChildCompletingMissingPositionsIfNeeded(
            TreeNode node,
            int index)
        {
            if (Children == null)
                Children = new List<TreeNode>();

            //fill with null children in the empty adds positions
            if (index > Children.Count)
            {
                CompleteMissingPositions(index);
                Children.Insert(index, node);
                return;
            }

            //we are already there? Just set it. It can happen in the middle of complex merges
            if (index < Children.Count &&
                Children[index] == null)
            {
                Children[index] = node;
                return;
            }

            Children.Insert(index, node);
        }

        public void AddChild(Declaration declaration)
        {
            AddChild(new TreeNode(declaration));
        }

        public void AddChildren(List<TreeNode> nodes)
        {
            foreach(TreeNode node in nodes)
            {
                AddChild(node);
            }
        }

        public void ClearChildren()
        {
            Children = null;
        }

        public void RemoveChild(TreeNode child)
        {
            Children.Remove(child);
        }

        public void SetDeclaration(Declaration declaration)
        {
            Declaration = declaration;
        }

        public string GetFullText()
        {
            return GetFullText(false);
        }

        /// <summary>
        /// Non-container declarations return only their own Text, so any children they have are not
        /// included.
        /// </summary>
        public string GetFullText(bool appendNewLine)
        {
            if (!ContainerDeclaration.IsContainer(Declaration))
                return Declaration.Text;

            ContainerDeclaration container = Declaration as ContainerDeclaration;

            return Declaration.Text +
                GetChildrenText(appendNewLine) +
                container.EndText;
        }

        string GetChildrenText(bool appendNewLine)
        {
            if (!HasChildren)
                return string.Empty;

            string result = string.Empty;

            //for each child calling getfulltext could change the child count 
            //(for example if the node has added children added as unmatched)
            //so we iterate over a copy, not the original List
            List<TreeNode> childrenCopy = new List<TreeNode>(Children);
            // Null placeholders are dropped from the real Children list as a side effect of
            // building the text.
            foreach (TreeNode child in childrenCopy)
            {
                if (child == null)
                {
                    Children.Remove(child);
                    continue;
                }

                result += child.GetFullText(appendNewLine);
            }

            // With appendNewLine, a newline is added only if the joined children text does not
            // already end with one. An empty child list returns an empty string either way.
            if (!appendNewLine)
                return result;

            if (result.EndsWith(Environment.NewLine, StringComparison.Ordinal))
                return result;

            return result + Environment.NewLine;
        }

        void CompleteMissingPositions(int index)
        {
            while (index > Children.Count)
            {
                Children.Add(null);
            }
        }
    }
}
