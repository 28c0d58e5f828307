/*
 * Widens the source ranges of declarations so that, inside each container, consecutive children
 * cover the body without gaps, and the container's header and footer text are measured. For every
 * node with children, ExtendDecls computes an end limit: the start of the container's closing
 * text, or the end of the last declaration's line for the translation unit. ExtendChildren then
 * walks the children backwards, giving each one the range from the end of the line after its
 * predecessor's terminator up to that limit. Original ranges are kept in
 * DeclarationStart/DeclarationEnd. All offsets are positions in the translation unit's ASCII
 * source.
 */
using System;
using System.Linq;

using ClangSharp;

namespace Codice.CM.SemanticMerge
{
    internal class DeclarationExtender
    {
        /// <summary>
        /// Carries the offset where the last child must end and the length of the container's
        /// trailing text; ExtendChildren lowers Offset as each child is placed.
        /// </summary>
        class EndLimiter
        {
            internal int Offset = 0;
            internal int ContainerEndTextLength = 0;
        }

        private const char SEMICOLON_CHAR = ';';
        private const char OPEN_BRACE_CHAR = '{';
        private const char CLOSE_BRACE_CHAR = '}';

        internal DeclarationExtender(TranslationUnit tu)
        {
            mTranslationUnit = tu;
        }

        internal void ExtendDeclarations(Node root)
        {
            if (root.HasChildren())
                Visitor.VisitContainerNodes(root, ExtendDecls);
            else
                ExtendUnitTranslation(root);

            // The root's Start is set back from its End by its trailing-text length, i.e. to the
            // end limit computed for it, and its header length is cleared.
            root.Start = root.End - root.ContainerEndTextLength;
            root.ContainerTextLength = 0;
        }

        void ExtendDecls(Node node)
        {
            bool isRootNode = node.CursorKind == CursorKind.TranslationUnit;

            var endLimiter = isRootNode ?
                ExtendUnitTranslation(node) : ExtendDeclaration(node);
            if (endLimiter == null)
                return;

            ExtendChildren(node, endLimiter);
        }

        EndLimiter ExtendDeclaration(Node node)
        {
            string declarationText = node.AsciiText;
            int bodyEnd;
            int bodyStart;

            // Declarations without a brace pair have no body to divide, so their children are
            // collapsed to zero-length ranges and left unextended.
            if (!CharacterFinder.FindBraces(declarationText, out bodyStart, out bodyEnd))
            {
                ConcatChildrenEndStart(node);
                return null;
            }

            EndLimiter endLimiter = new EndLimiter();

            if (node.HasChildren())
            {
                // With children, the body end is moved to a line start computed from the
                // closing-brace position and the last child's end, both relative to the
                // declaration start.
                bodyEnd = CharacterFinder.FindStartOfLine(
                    bodyEnd,
                    node.Children.Last().End - node.Start,
                    declarationText);
            }

            // Example: a declaration starting at 100 with 50 characters of text and bodyEnd 48
            // gets a footer length of 2 and an end limit of 148.
            endLimiter.ContainerEndTextLength = declarationText.Length - bodyEnd;
            endLimiter.Offset = bodyEnd + node.Start;

            // The header runs from the declaration start to the end of the line holding the first
            // '{', searched up to the first child's start.
            int bodyEndLine = CharacterFinder.FindEndOfLine(
                mTranslationUnit,
                node.Start + declarationText.IndexOf(OPEN_BRACE_CHAR),
                node.HasChildren() ? node.Children[0].Start : 0);

            node.ContainerTextLength = bodyEndLine - node.Start;

            // If the children would overrun the footer, or the header would overlap the first
            // child, the ranges cannot be divided, so the children are collapsed instead.
            if (endLimiter.Offset < node.Children[node.Children.Count - 1].End ||
                (node.Start + node.ContainerTextLength) > node.Children[0].Start)
            {
                ConcatChildrenEndStart(node);
                return null;
            }

            // This equals Start plus the declaration text length, since Offset and the footer
            // length add back up to it (148 + 2 = 150 in the example above).
            node.End = endLimiter.Offset + endLimiter.ContainerEndTextLength;
            node.ContainerEndTextLength = endLimiter.ContainerEndTextLength;

            return endLimiter;
        }

        EndLimiter ExtendUnitTranslation(Node node)
        {
            EndLimiter endLimiter = new EndLimiter();

            endLimiter.Offset = GetUnitTranslationOffset(node);

            node.End = mTranslationUnit.AsciiSource.Length;
            node.ContainerEndTextLength = mTranslationUnit.AsciiSource.Length - endLimiter.Offset;

            return endLimiter;
        }

        int GetUnitTranslationOffset(Node node)
        {
            if (!node.HasChildren())
                return 0;

            Node lastChild = node.Children[node.Children.Count - 1];

            // For a last child not marked as manually detected, the limit is the end of the line
            // at its End. A manually detected one is first pushed to the next ';' outside
            // comments, falling back to its End when there is none.
            if (!lastChild.IsManuallyDetected())
                return CharacterFinder.FindEndOfLine(
                    mTranslationUnit, lastChild.End, mTranslationUnit.AsciiSource.Length);

            int offset = CharacterFinder.FindOutsideCommentsInRange(
                mTranslationUnit, lastChild.End,
                mTranslationUnit.AsciiSource.Length, SEMICOLON_CHAR);

            if (offset == -1)
                offset = lastChild.End;

            return CharacterFinder.FindEndOfLine(
                mTranslationUnit, offset, mTranslationUnit.AsciiSource.Length);
        }

        void ExtendChildren(Node node, EndLimiter endLimiter)
        {
            if (!node.HasChildren())
                return;

            // Walking backwards lets each child end where the next child starts, since Offset is
            // lowered to each child's new Start.
            for (int i = node.Children.Count - 1; i >= 0; i--)
            {
                var child = node.Children[i];

                child.DeclarationStart = child.Start;
                child.DeclarationEnd = child.End;

                if (i > 0)
                {
                    // Example: the previous child ends at 20 and this one starts at 30; if a '}'
                    // or ';' lies in between, the child starts at the end of that character's
                    // line, otherwise at the end of the line from 20.
                    var endOfPreviousDeclaration = 
                        FindEndOfLastDeclaration(node.Children[i - 1].End, child.Start);
                    child.Start = CharacterFinder.FindEndOfLine(
                        mTranslationUnit, endOfPreviousDeclaration, child.Start);
                }
                else
                {
                    // The first child starts right after the container header; Math.Max keeps a
                    // negative header length from moving it before the container start.
                    child.Start = node.Start + Math.Max(0, node.ContainerTextLength);
                }

                // A start past the limit means the ranges cannot cover the container in order, and
                // the ClangException aborts the parse.
                if (endLimiter.Offset < child.Start) {
                    throw new ClangException();
                }

                child.End = endLimiter.Offset;
                endLimiter.Offset = child.Start;
            }
        }

        int FindEndOfLastDeclaration(int endPreviousDeclaration, int startDeclaration)
        {
            int endOfPreviousDeclaration = CharacterFinder.FindOutsideCommentsInRange(
                mTranslationUnit, endPreviousDeclaration, startDeclaration, CLOSE_BRACE_CHAR);
            if (endOfPreviousDeclaration != -1)
                return endOfPreviousDeclaration;

            endOfPreviousDeclaration = CharacterFinder.FindOutsideCommentsInRange(
                mTranslationUnit, endPreviousDeclaration, startDeclaration, SEMICOLON_CHAR);
            // Falls back to a ';' between the two declarations; Max turns a -1 result into the
            // previous declaration's end.
            return Math.Max(endPreviousDeclaration, endOfPreviousDeclaration);
        }

        void ConcatChildrenEndStart(Node node)
        {
            foreach (var child in node.Children)
                child.End = child.Start;
        }

        TranslationUnit mTranslationUnit;
    }
}
