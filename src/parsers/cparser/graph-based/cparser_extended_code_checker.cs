/*
 * Recursive pre-order walks over a Node tree. One walk applies an action to every node from the
 * root down; the other applies it only to nodes with children, skipping leaves.
 */
using System;
using System.Linq;

using ClangSharp;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    internal class Visitor
    {
        internal static void VisitContainerNodes(Node node, Action<Node> action)
        {
            if (!node.Children.Any())
                return;

            action.Invoke(node);

            foreach (var child in node.Children)
            {
                VisitContainerNodes(child, action);
            }
        }

        internal static void VisitDeclarations(Node root, Action<Node> action)
        {
            action.Invoke(root);

            foreach (var child in root.Children)
            {
                VisitDeclarations(child, action);
            }
        }
    }
}
