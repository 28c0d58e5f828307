/*
 * Moves using declarations that appear after the first contiguous run of usings up to just below
 * that run, keeping their relative order. All other children keep their relative order too. For
 * example, [U1, U2, C, U3, D, U4] becomes [U1, U2, U3, U4, C, D].
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    public static class UsingDeclarationGrouping
    {
        public static void EnsureGroupedAbove(List<TreeNode> children)
        {
            int lastGroupedUsingDeclarationIndex =
                FindLastGroupedUsingDeclarationIndex(children);

            // Nothing to do when there are no usings, or when the first run of usings reaches the
            // end of the list.
            if (lastGroupedUsingDeclarationIndex == -1 ||
                lastGroupedUsingDeclarationIndex == children.Count - 1)
                return;

            List<TreeNode> nonGroupedUsings =
                FindNonGroupedUsings(children, lastGroupedUsingDeclarationIndex);

            // Each using is inserted at the same index just after the run, which pushes earlier
            // inserts down. Reversing first restores the order: U4 is inserted, then U3 is
            // inserted in front of it.
            nonGroupedUsings.Reverse();

            foreach (TreeNode nonGroupedUsing in nonGroupedUsings)
            {
                children.Remove(nonGroupedUsing);
                children.Insert(lastGroupedUsingDeclarationIndex + 1, nonGroupedUsing);
            }
        }

        static List<TreeNode> FindNonGroupedUsings(
            List<TreeNode> children, int lastGroupedUsingDeclarationIndex)
        {
            return children.Skip(lastGroupedUsingDeclarationIndex + 1).Where(
                child => IsUsingDeclaration(child)).ToList();
        }

        /// <summary>
        /// FirstOrDefault picks the using that ends the first run. Usings further down that also
        /// end a run are ignored.
        /// </summary>
        static int FindLastGroupedUsingDeclarationIndex(List<TreeNode> children)
        {
            if (children == null)
                return -1;

            TreeNode lastGroupedUsingDeclaration =
                children.Where((child, index) =>
                    IsLastGroupedUsingDeclaration(children, child, index))
                        .FirstOrDefault();

            if (lastGroupedUsingDeclaration == null)
                return -1;

            return children.IndexOf(lastGroupedUsingDeclaration);
        }

        static bool IsLastGroupedUsingDeclaration(
            List<TreeNode> children, TreeNode current, int currentIndex)
        {
            if (!IsUsingDeclaration(current))
                return false;

            if (currentIndex == children.Count - 1)
                return true;

            return !IsUsingDeclaration(children[currentIndex + 1]);
        }

        static bool IsUsingDeclaration(TreeNode node)
        {
            if (node == null || node.Declaration == null)
                return false;

            return node.Declaration is UsingDeclaration;
        }
    }
}
