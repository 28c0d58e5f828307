/*
 * Builds the declaration tree for one source file from libclang's cursor tree. Build visits the
 * translation unit's top-level cursors into Root. ParseAst keeps only cursors located in the given
 * file, of a kind in _parsed and not seen before, sets each node's span, and recurses only into
 * container kinds such as namespaces, classes, structs, unions and typedefs. A running
 * _accessibility string follows access specifiers and the default of the enclosing class or
 * struct. It is saved and restored around each node, so settings made inside a container do not
 * carry over to what follows it.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using ClangSharp;

namespace Codice.CM.SemanticMerge
{
    internal class Tree
    {
        public readonly Node Root;

        /// <summary>
        /// Kinds whose cursor children are visited and attached below their node.
        /// </summary>
        public static readonly HashSet<CursorKind> ContainerKinds = new HashSet<CursorKind>
        {
            CursorKind.TypedefDecl,
            CursorKind.Namespace,
            CursorKind.ClassDecl,
            CursorKind.ClassTemplate,
            CursorKind.UnionDecl,
            CursorKind.StructDecl,
        };

        public static Tree Build(TranslationUnit tu, string path)
        {
            Tree tree = new Tree(tu, path);
            tree.VisitAll();
            return tree;
        }

        private Tree(TranslationUnit tu, string path)
        {
            _tu = tu;
            _file = tu.GetFile(path);
            _accessibility = string.Empty;

            // The root takes its span from the translation unit cursor and is the parent of every
            // top-level declaration.
            Root = new Node(_tu, _tu.Cursor, _accessibility);
        }

        private void VisitAll()
        {
            _tu.Cursor.VisitChildren((c, p) => ParseAst(c, Root));
        }

        private Cursor.ChildVisitResult ParseAst(Cursor cursor, Node parent)
        {
            // An access specifier does not become a node; it only changes the accessibility given
            // to the members visited after it in the same container.
            if (cursor.Kind == CursorKind.CxxAccessSpecifier)
            {
                CheckAccessibility(cursor);
                return Cursor.ChildVisitResult.Continue;
            }

            if (!IsValidCursor(cursor))
                return Cursor.ChildVisitResult.Continue;

            int startOffset;
            int endOffset;

            if (!GetCursorLocation(cursor, out startOffset, out endOffset))
                return Cursor.ChildVisitResult.Continue;

            // Extends the end over a ';' that directly follows clang's extent.
            endOffset = GetFixedEndOffset(endOffset, parent);

            // A cursor whose span reaches outside its parent is dropped, and its children are
            // never visited.
            if (parent != null && (parent.Start > startOffset || parent.End < endOffset))
                return Cursor.ChildVisitResult.Continue;

            // The cursor's own kind may reset accessibility before its node is built, so a class
            // node records private and a struct node public. The saved value comes back once its
            // children are done.
            string previousAccessibility = _accessibility;
            CheckAccessibility(cursor);

            Node node = new Node(_tu, cursor, _accessibility);
            node.Start = startOffset;
            node.End = endOffset;

            parent.Children.Add(node);

            if (ContainerKinds.Contains(cursor.Kind))
                cursor.VisitChildren((c, p) => ParseAst(c, node));

            _accessibility = previousAccessibility;

            return Cursor.ChildVisitResult.Continue;
        }

        int GetFixedEndOffset(int endOffset, Node parent)
        {
            // From endOffset, characters inside comments are skipped. If the first other character
            // before parent.End is ';', the end moves just past it; otherwise it stays. Example:
            // an extent ending at 40 with ';' at 40 gives 41, but a space at 40 leaves 40.
            for (int currentOffset = endOffset; currentOffset < parent.End;)
            {
                if (CommentsChecker.IsWithinComment(_tu, currentOffset))
                {
                    currentOffset++;
                    continue;
                }

                string endOffsetChar = _tu.GetText(currentOffset, 1);
                if (endOffsetChar == SEMICOLON_CHAR)
                    return currentOffset + 1;

                break;
            }

            return endOffset;
        }

        private bool IsValidCursor(Cursor cursor)
        {
            if (!cursor.Location.IsValid || cursor.Location.File != _file)
                return false;

            if (!_parsed.Contains(cursor.Kind))
                return false;

            if (cursor.Spelling == null)
                return false;

            // Runs last because it records the cursor as seen whenever it returns false.
            if (IsCursorAlreadyParsed(cursor))
                return false;

            return true;
        }

        private bool IsCursorAlreadyParsed(Cursor cursor)
        {
            // Cursors are grouped by spelling up to the first '<', so 'Foo<T>' and 'Foo' share a
            // key. A cursor counts as already parsed when one with the same key sits at the same
            // offset; otherwise it is recorded and passes.
            string identifier = new string(cursor.Spelling.TakeWhile(c => c != TEMPLATE_OPEN).ToArray());

            ICollection<Cursor> cursors;
            bool found = _alreadyDeclared.TryGetValue(identifier, out cursors);

            if (found)
            {
                bool alreadyDeclared = cursors.Any(c => c.Location.Offset == cursor.Location.Offset);

                if (alreadyDeclared)
                {
                    return true;
                }

                cursors.Add(cursor);
                return false;
            }

            _alreadyDeclared[identifier] = new List<Cursor> { cursor };
            return false;
        }

        private bool GetCursorLocation(Cursor cursor, out int startOffset, out int endOffset)
        {
            // The extent is preferred. Without a usable extent, the span falls back to the
            // cursor's location plus the length of its spelling, and is rejected if that location
            // is invalid or the span runs past the end of the source. The out values are assigned
            // before the checks because C# requires them on every return path.
            if (IsValidCursorExtentLocation(cursor))
            {
                startOffset = cursor.Extent.Start.Offset;
                endOffset = cursor.Extent.End.Offset;
                return true;
            }

            startOffset = cursor.Location.Offset;
            endOffset = startOffset + cursor.Spelling.Length;

            if (!cursor.Location.IsValid)
                return false;

            if (endOffset < startOffset || endOffset > _tu.AsciiSource.Length)
                return false;

            return true;
        }

        private bool IsValidCursorExtentLocation(Cursor cursor)
        {
            SourceLocation extentStart = cursor.Extent.Start;
            SourceLocation extentEnd = cursor.Extent.End;

            if (!extentStart.IsValid || !extentEnd.IsValid)
                return false;

            if (extentEnd.Offset < extentStart.Offset || extentEnd.Offset > _tu.AsciiSource.Length)
                return false;

            return true;
        }

        private void CheckAccessibility(Cursor cursor)
        {
            if (cursor.Kind == CursorKind.CxxAccessSpecifier)
            {
                // A spelling such as 'public:' loses its colon and surrounding spaces.
                _accessibility = cursor.Spelling.Replace(":", "").Trim();
                return;
            }

            // Classes and class templates default to private, and structs, unions and enums to
            // public. Other kinds keep the accessibility of their context.
            if (_privateDefault.Contains(cursor.Kind))
            {
                _accessibility = PRIVATE;
                return;
            }

            if (_publicDefault.Contains(cursor.Kind))
            {
                _accessibility = PUBLIC;
                return;
            }
        }

        private const char TEMPLATE_OPEN = '<';
        private const string PRIVATE = "private";
        private const string PUBLIC = "public";
        private const string SEMICOLON_CHAR = ";";

        TranslationUnit _tu;
        string _accessibility;
        readonly File _file;

        /// <summary>
        /// Cursors seen so far, keyed by spelling without template arguments and shared across the
        /// whole visit.
        /// </summary>
        readonly IDictionary<string, ICollection<Cursor>> _alreadyDeclared = new Dictionary<string, ICollection<Cursor>>();

        /// <summary>
        /// Kinds turned into nodes; any other cursor is skipped along with everything under it.
        /// </summary>
        private static readonly HashSet<CursorKind> _parsed = new HashSet<CursorKind>
        {
            CursorKind.TypedefDecl,
            CursorKind.Namespace,
            CursorKind.ClassDecl,
            CursorKind.UnionDecl,
            CursorKind.StructDecl,
            CursorKind.Constructor,
            CursorKind.Destructor,
            CursorKind.CxxMethod,
            CursorKind.FieldDecl,
            CursorKind.VarDecl,
            CursorKind.FunctionDecl,
            CursorKind.ClassTemplate,
            CursorKind.FunctionTemplate,
            CursorKind.ConversionFunction,
            CursorKind.EnumDecl,
            CursorKind.UsingDirective,
            CursorKind.MacroExpansion
        };

        private static readonly HashSet<CursorKind> _publicDefault = new HashSet<CursorKind>
        {
            CursorKind.UnionDecl,
            CursorKind.EnumDecl,
            CursorKind.StructDecl
        };

        private static readonly HashSet<CursorKind> _privateDefault = new HashSet<CursorKind>
        {
            CursorKind.ClassDecl,
            CursorKind.ClassTemplate
        };
    }
}
