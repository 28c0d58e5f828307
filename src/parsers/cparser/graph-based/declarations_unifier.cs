/*
 * Repairs the clang declaration tree where one source statement produced several overlapping or
 * duplicated nodes. UnifyOverlappedDeclarations removes nodes with identical spans and merges
 * adjacent variable or field declarations that overlap. UnifyDeclarationWithUnknownComplexType
 * drops a type or function node that overlaps a following variable, field or function, and marks
 * declarations of that variable's type as manually detected.
 * ResolveFunctionVariableAmbiguousDeclarations reclassifies top-level variables whose text looks
 * like a call with no return type as functions. Both tree walks use an explicit stack rather than
 * recursion.
 */
using System;

using System.Collections.Generic;
using ClangSharp;

namespace Codice.CM.SemanticMerge
{
    class DeclarationsUnifier
    {
        public void UnifyDeclarationWithUnknownComplexType(Node node)
        {
            // Shared across the whole walk, so a type found in one container also marks
            // declarations of that type met later in other containers.
            HashSet<ClangSharp.Type> unknownTypes = new HashSet<ClangSharp.Type>();

            Stack<Node> nodesToProcess = new Stack<Node>();
            nodesToProcess.Push(node);

            while (nodesToProcess.Count > 0)
            {
                node = nodesToProcess.Pop();

                UnifyDeclarationWithUnknownComplexTypeInChildren(
                    node.Children, nodesToProcess, unknownTypes);
            }
        }

        void UnifyDeclarationWithUnknownComplexTypeInChildren(
            List<Node> children, Stack<Node> nodesToProcess,
            HashSet<ClangSharp.Type> unknownTypes)
        {
            List<int> childrenToRemove = new List<int>();
            int i = 0;

            while (i < children.Count)
            {
                var child = children[i];

                // Pushed before the child may be removed below, so the subtree of a removed node
                // is still processed.
                if (child.HasChildren())
                    nodesToProcess.Push(child);

                if (IsVariableOrFieldOrFunctionDeclaration(child) && 
                    unknownTypes.Contains(child.Type))
                {
                    // The variable found by an overlap check sits later in the same list. When the
                    // loop reaches it here, its type is already in the set, so it is marked.
                    child.SetAsManuallyDetected();
                }

                // The last child has no following sibling to overlap, so only the marking above
                // applies to it.
                if (i == children.Count - 1)
                    break;

                if (!IsTypeDeclaration(child) && !IsFunctionDeclaration(child))
                {
                    i++;
                    continue;
                }

                Node variable;
                if (!IsTypeOverlappedWithTheNextVariableDeclaration(i, child, children, out variable))
                {
                    i++;
                    continue;
                }

                // Example: a struct node ending at 30 followed by a variable starting at 0
                // overlaps (30 > 0), so the struct is scheduled for removal and the variable's
                // type is recorded.
                unknownTypes.Add(variable.Type);

                childrenToRemove.Add(i);

                i++;
            }

            // Indices were collected in ascending order and are removed from last to first, so the
            // earlier indices stay valid.
            RemoveChildrenFromList(children, childrenToRemove);
        }

        public void ResolveFunctionVariableAmbiguousDeclarations(Node node)
        {
            // Only the node's direct children are examined; nested declarations are not
            // reclassified.
            foreach(Node child in node.Children)
            {
                if (!IsVariableDeclaration(child))
                    continue;

                if(!IsConvertibleToFunctionDeclaration(child))
                    continue;

                child.SetCursorKind(CursorKind.FunctionDecl);
            }
        }

        bool IsConvertibleToFunctionDeclaration(Node node)
        {
            string text = CutToSemicolon(node.AsciiText);

            if (ContainsPossibleComment(text))
                return false;

            if (ContainsAssignation(text))
                return false;

            // Example: "foo(a, b);" is cut to "foo(a, b)", has no comment markers or '=', and
            // "foo" before '(' has no whitespace, so it becomes a function; "int x(3)" has a space
            // before '(' and stays a variable.
            return IsMethodWithoutReturnType(text);
        }

        public void UnifyOverlappedDeclarations(Node node)
        {
            Stack<Node> nodesToProcess = new Stack<Node>();
            nodesToProcess.Push(node);

            while (nodesToProcess.Count > 0)
            {
                node = nodesToProcess.Pop();

                UnifyOverlappedDeclarationsInChildren(node.Children, nodesToProcess);
            }
        }

        void UnifyOverlappedDeclarationsInChildren(List<Node> children, Stack<Node> nodesToProcess)
        {
            Dictionary<string, Node> positionDeclarations = new Dictionary<string, Node>();

            // Walking from the end means merges and removals only touch indices at or above i, so
            // the remaining indices stay valid.
            int i = children.Count - 1;
            while (i >= 0)
            {
                if (children[i].HasChildren())
                    nodesToProcess.Push(children[i]);

                // A node with the same start and end as one at a higher index (visited earlier)
                // replaces it: the recorded node is removed and this one is kept.
                TryRemoveDeclarationsInSamePosition(children[i], children, positionDeclarations);

                if (i == 0)
                    return;

                Node previous = children[i - 1];
                Node current = children[i];

                if(!IsVariableDeclaration(previous) && !IsFieldDeclaration(previous))
                {
                    i--;
                    continue;
                }

                if (!IsVariableDeclaration(current) && !IsFieldDeclaration(current))
                {
                    i--;
                    continue;
                }

                if (!AreDeclarationsOverlapped(previous, current))
                {
                    i--;
                    continue;
                }

                // Merging works right to left: for a, b, c overlapping in turn, b first absorbs c
                // as "b, c", then a absorbs that as "a, b, c", taking c's End.
                previous.Identifier = previous.Identifier + ", " + current.Identifier;
                previous.End = current.End;

                children.RemoveAt(i);

                i--;
            }
        }

        void TryRemoveDeclarationsInSamePosition(Node child, List<Node> children, Dictionary<string, Node> positionDeclarations)
        {
            // Example: a node spanning 40 to 55 is keyed "40:55".
            string pos = string.Format("{0}:{1}", child.Start, child.End);
            if (!positionDeclarations.ContainsKey(pos))
            {
                positionDeclarations.Add(pos, child);
                return;
            }

            children.Remove(positionDeclarations[pos]);
            positionDeclarations[pos] = child;
        }

        bool IsTypeOverlappedWithTheNextVariableDeclaration(int index, Node type, List<Node> children,  out Node variable)
        {
            variable = null;

            int i = index + 1;
            while (i < children.Count)
            {
                Node child = children[i];

                if (IsTypeDeclaration(child))
                {
                    i++;
                    continue;
                }

                if (!IsVariableOrFieldOrFunctionDeclaration(children[i]))
                    return false;

                if (!AreDeclarationsOverlapped(type, child))
                    return false;

                variable = child;
                return true;
            }

            return false;
        }

        bool IsTypeDeclaration(Node node)
        {
            return
                node.CursorKind == CursorKind.StructDecl ||
                node.CursorKind == CursorKind.UnionDecl ||
                node.CursorKind == CursorKind.EnumConstantDecl ||
                node.CursorKind == CursorKind.EnumDecl;
        }

        bool IsFunctionDeclaration(Node node)
        {
            return node.CursorKind == CursorKind.FunctionDecl;
        }

        bool IsVariableDeclaration(Node node)
        {
            return node.CursorKind == CursorKind.VarDecl;
        }

        bool IsFieldDeclaration(Node node)
        {
            return node.CursorKind == CursorKind.FieldDecl;
        }

        bool IsVariableOrFieldOrFunctionDeclaration(Node node)
        {
            return IsVariableDeclaration(node) ||
                IsFieldDeclaration(node) || IsFunctionDeclaration(node);
        }

        bool AreDeclarationsOverlapped(Node node, Node container)
        {
            // Only checks that the first node ends after the second starts; callers pass the nodes
            // in list order.
            return node.End > container.Start;
        }

        bool ContainsPossibleComment(string text)
        {
            return text.Contains("//") || text.Contains("/*");
        }

        bool ContainsAssignation(string text)
        {
            return text.Contains('=');
        }

        bool IsMethodWithoutReturnType(string text)
        {
            int parameterStart = text.IndexOf('(');
            if (parameterStart == -1)
                return false;

            int parameterEnd = text.IndexOf(')');
            // Also rejects text whose first ')' comes before its first '('.
            if (parameterStart >= parameterEnd)
                return false;

            string beforeParameters = text.Substring(0, parameterStart);

            // Any space, tab or line break before '(' means another word precedes the name, such
            // as a return type.
            return beforeParameters.IndexOfAny(new char[] { ' ', '\t', '\n', '\r' }) == -1;
        }

        string CutToSemicolon(string text)
        {
            int semicolonIndex = text.IndexOf(';');

            if (semicolonIndex == -1)
                return text;

            return text.Substring(0, semicolonIndex);
        }

        void RemoveChildrenFromList(List<Node> children, List<int> nodesToRemove)
        {
            if (nodesToRemove.Count == 0)
                return;

            for (int i = nodesToRemove.Count - 1; i >= 0; i--)
                children.RemoveAt(nodesToRemove[i]);
        }
    }
}
