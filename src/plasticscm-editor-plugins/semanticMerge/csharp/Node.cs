/*
 * Represents one declaration or directive as a span of offsets into a translation unit's ASCII
 * source, with child nodes for the declarations it contains. A node is built either from a
 * libclang cursor, taking its extent offsets, or directly from an identifier, alias, offsets and
 * kind. In the second case those values stand in for the cursor's spelling, alias and kind. Other
 * code edits Start, End and the declaration bounds in place, and the optional container lengths
 * decide how much of the span Text, AsciiText and EndText return. Alias and LocationSpan are
 * worked out on each read, while Type is cached on first use.
 */
using System;
using System.Collections.Generic;

using ClangSharp;

namespace Codice.CM.SemanticMerge
{
    internal class Node
    {
        internal readonly string Accessibility;
        internal readonly Cursor Cursor;

        /// <summary>
        /// Offsets into the ASCII source. End is exclusive, as LocationSpan reads the last
        /// character at End - 1. Neither constructor sets DeclarationStart or DeclarationEnd, so
        /// they stay 0 until assigned.
        /// </summary>
        internal int Start;
        internal int DeclarationStart;
        internal int End;
        internal int DeclarationEnd;

        internal readonly List<Node> Children = new List<Node>();

        /// <summary>
        /// Both stay at -1 when unset, and any value of 0 or more counts as set.
        /// ContainerTextLength is counted forward from Start, and ContainerEndTextLength is counted
        /// back from End.
        /// </summary>
        internal int ContainerTextLength = DEFAULT_TEXT_LENGTH;
        internal int ContainerEndTextLength = DEFAULT_TEXT_LENGTH;

        /// <summary>
        /// Turns Start and the last character at End - 1 into a line and column pair each.
        /// </summary>
        internal Codice.Tree.LocationSpan LocationSpan
        {
            get
            {
                int startEndLine;
                int startEndColumn;
                int startEndPosition;
                mTranslationUnit.GetCharLocations(Start,
                    out startEndLine,
                    out startEndColumn,
                    out startEndPosition);

                int endStartLine;
                int endStartColumn;
                int endStartPosition;
                mTranslationUnit.GetCharLocations(End - 1,
                    out endStartLine,
                    out endStartColumn,
                    out endStartPosition);

                return new Codice.Tree.LocationSpan(
                    startEndLine,
                    startEndColumn,
                    endStartLine,
                    endStartColumn);
            }
        }

        internal string AsciiText
        {
            get
            {
                // With a container length set, only that many characters from Start are returned
                // instead of the whole span. Text does the same through GetText rather than
                // slicing AsciiSource.
                return mTranslationUnit.AsciiSource
                    .Substring(Start,
                        HasContainerTextLength() ?
                        ContainerTextLength :
                        End - Start);
            }
        }

        internal string Text
        {
            get
            {
                return mTranslationUnit.GetText(
                    Start,
                    HasContainerTextLength() ?
                        ContainerTextLength :
                        End - Start);
            }
        }

        internal string EndText
        {
            get
            {
                // Empty unless a trailing length is set; otherwise the last ContainerEndTextLength
                // characters before End, so End 200 and length 5 give the text at [195, 200).
                if (!HasContainerEndTextLength())
                    return string.Empty;

                return mTranslationUnit.GetText(
                    End - ContainerEndTextLength,
                    ContainerEndTextLength);
            }
        }

        internal CursorKind CursorKind
        {
            // A kind passed to SetCursorKind or to the second constructor takes precedence over
            // the cursor's own.
            get { return (mCursorKind != null) ? (CursorKind)mCursorKind : Cursor.Kind; }
        }

        internal string Identifier
        {
            // An explicitly set identifier takes precedence over the cursor's spelling.
            get { return mIdentifier ?? Cursor.Spelling; }

            set { mIdentifier = value; }
        }

        internal string Alias
        {
            get
            {
                // An explicit alias, such as the directive name Preprocessor passes, is returned
                // as is.
                if (mAlias != null)
                {
                    return mAlias;
                }

                string alias = string.Empty;
                // Otherwise the alias comes from the kind table, with ' declaration' appended for
                // a function that is not a definition, so a prototype reads 'function
                // declaration'. For a kind missing from the table, TryGetValue sets the out value
                // to null, and null is returned.
                if (mKindToAlias.TryGetValue(CursorKind, out alias)
                    && CursorKind == CursorKind.FunctionDecl
                    && !Cursor.IsDefinition)
                {
                    alias = alias + " declaration";
                }

                return alias;
            }
        }

        internal ClangSharp.Type Type
        {
            get
            {
                // Read from the cursor once and then reused.
                if (mType == null)
                    mType = Cursor.Type;

                return mType;
            }
        }

        internal bool HasChildren()
        {
            return Children.Count > 0;
        }

        internal bool HasContainerTextLength()
        {
            // -1 means unset, and other negative values are also treated as unset.
            if (ContainerTextLength == DEFAULT_TEXT_LENGTH)
                return false;

            return ContainerTextLength >= 0;
        }

        internal bool HasContainerEndTextLength()
        {
            if (ContainerEndTextLength == DEFAULT_TEXT_LENGTH)
                return false;

            return ContainerEndTextLength >= 0;
        }

        internal bool IsManuallyDetected()
        {
            return mIsManuallyDetected;
        }

        internal void SetAsManuallyDetected()
        {
            mIsManuallyDetected = true;
        }

        internal void SetCursorKind(CursorKind kind)
        {
            mCursorKind = kind;
        }

        internal Node(TranslationUnit tu, Cursor cursor, string accessibility)
        {
            mTranslationUnit = tu;

            Cursor = cursor;
            Accessibility = accessibility;
            // Offsets come from the cursor's extent, and callers may overwrite them afterwards, as
            // Tree does.
            Start = cursor.Extent.Start.Offset;
            End = cursor.Extent.End.Offset;
            mAlias = null;
        }

        /// <summary>
        /// Builds a node with no cursor. A null alias here makes Alias fall back to the kind table.
        /// </summary>
        internal Node(
            TranslationUnit tu,
            string identifier,
            string alias,
            int start,
            int end,
            CursorKind kind)
        {
            mTranslationUnit = tu;

            mIdentifier = identifier;
            mAlias = alias;
            Start = start;
            End = end;
            mCursorKind = kind;
        }

        const int DEFAULT_TEXT_LENGTH = -1;

        string mIdentifier;
        CursorKind? mCursorKind;
        ClangSharp.Type mType;
        readonly string mAlias;

        readonly TranslationUnit mTranslationUnit;

        bool mIsManuallyDetected = false;

        /// <summary>
        /// Display names per kind. Class and class template share 'class', and function and
        /// function template share 'function'.
        /// </summary>
        private static readonly Dictionary<CursorKind, string> mKindToAlias =
            new Dictionary<CursorKind, string>()
        {
            { CursorKind.UnknownDeclaration, "unknown" },
            { CursorKind.ClassDecl, "class" },
            { CursorKind.ClassTemplate, "class" },
            { CursorKind.Constructor, "constructor" },
            { CursorKind.ConversionFunction, "conversion function" },
            { CursorKind.CxxMethod, "method" },
            { CursorKind.Destructor, "destructor" },
            { CursorKind.EnumDecl, "enum" },
            { CursorKind.FieldDecl, "field" },
            { CursorKind.FunctionDecl, "function" },
            { CursorKind.FunctionTemplate, "function" },
            { CursorKind.Namespace, "namespace" },
            { CursorKind.MacroDefinition, "macro" },
            { CursorKind.MacroExpansion, "macro expansion" },
            { CursorKind.StructDecl, "struct" },
            { CursorKind.TypedefDecl, "typedef" },
            { CursorKind.UnionDecl, "union" },
            { CursorKind.InclusionDirective, "include" },
            { CursorKind.UsingDirective, "using" },
            { CursorKind.VarDecl, "var" },
        };
    }
}
