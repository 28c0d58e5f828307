/*
 * Reorganises and flattens node trees by source offsets. SortByOffset runs on each container
 * through the visitor. It moves a child lying entirely inside a sibling container under that
 * container, drops children that only partly overlap one, and finally orders the children by
 * Start. GetDeclarationList collects every node below the root in pre-order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Codice.Tree;
using ClangSharp;

namespace Codice.CM.SemanticMerge
{
    internal class DeclarationsSorter
    {
        internal static void Sort(Node root)
        {
            Visitor.VisitContainerNodes(root, SortByOffset);
        }

        internal static List<Node> GetDeclarationList(Node root)
        {
            List<Node> declarations = new List<Node>();

            Visitor.VisitDeclarations(root, declarations.Add);
            // The root is the first node visited, so Remove takes it out and leaves only its
            // descendants.
            declarations.Remove(root);

            return declarations;
        }

        static List<Node> GetContainerNodeList(Node node)
        {
            List<Node> containers = new List<Node>();

            foreach (Node child in node.Children)
            {
                if (Tree.ContainerKinds.Contains(child.CursorKind))
                    containers.Add(child);
            }

            return containers;
        }

        static void SortByOffset(Node node)
        {
            // Iterates a copy because children are removed from, and moved out of, node.Children
            // inside the loop.
            List<Node> children = new List<Node>(node.Children);
            var containerNodes = GetContainerNodeList(node);

            foreach (Node child in children)
            {
                foreach (var containerNode in containerNodes)
                {
                    if (child == containerNode)
                        continue;

                    // Example: with a container at [100, 200], a child at [120, 150] is moved into
                    // it. A child at [180, 250] starts inside only and is removed, unless its own
                    // children include that container.
                    bool startInside = child.Start <= containerNode.End &&
                        child.Start >= containerNode.Start;
                    bool endInside = child.End <= containerNode.End &&
                             child.End >= containerNode.Start;

                    if (startInside && endInside) 
                    {
                        node.Children.Remove(child);
                        containerNode.Children.Add(child);
                        break;
                    }

                    if (startInside || endInside)
                    {
                        if (!child.Children.Contains(containerNode))
                            node.Children.Remove(child);
                    }
                }
            }

            node.Children.Sort(
                (left, right) => left.Start.CompareTo(right.Start));
        }
    }
}
