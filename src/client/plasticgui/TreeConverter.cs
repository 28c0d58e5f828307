/*
 * Converts Node objects built from a ClangSharp translation unit into Codice.Tree declarations,
 * choosing the declaration type from the node's CursorKind. Most fields come straight from the
 * node and return types come from Clang, while variable kinds, parameters, constructor initializer
 * lists, macro replacements and using-directive names are cut from the translation unit's ASCII
 * source at Clang's character offsets. Helpers scan that source for whitespace to find word
 * boundaries. A cursor kind without a case raises ClangException, and a class whose text starts
 * with "[" yields null instead of a declaration.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Codice.Tree;
using ClangSharp;

namespace Codice.CM.SemanticMerge
{
    internal class TreeConverter
    {
        /// <summary>
        /// The ASCII source is kept because every offset-based helper indexes into it.
        /// </summary>
        public TreeConverter(TranslationUnit tu)
        {
            _asciiSource = tu.AsciiSource;
            _tu = tu;
        }

        public Declaration ConvertNode(Node node)
        {
            var cursor = node.Cursor;
            var text = node.Text;
            var accessibility = node.Accessibility;
            var locationSpan = node.LocationSpan;

            switch (node.CursorKind)
            {
                case CursorKind.TranslationUnit:
                    return BuildFileDeclaration(node);

                case CursorKind.UnknownDeclaration:
                    return new IncompleteDeclaration(node.Identifier, node.Alias, null, null, null, locationSpan, text);

                // Inclusions whose text contains "#import" get the alias "import"; all others keep
                // the node's alias.
                case CursorKind.InclusionDirective:
                    return new UsingDeclaration(
                        node.Identifier, 
                        node.AsciiText.Contains("#import") ? "import" : node.Alias, 
                        null, null, null,
                        locationSpan, text, node.Start, node.End);

                case CursorKind.EnumDecl:
                    return new EnumDeclaration(
                        node.Identifier, node.Alias, null, null, null,
                        locationSpan, text, null, null, null);

                case CursorKind.StructDecl:
                case CursorKind.UnionDecl:
                    return new TypeDeclaration(
                        node.Identifier, node.Alias, null, null, null,
                        locationSpan, text, node.EndText, null, null, node.Start, node.End);

                case CursorKind.ClassDecl:
                case CursorKind.ClassTemplate:
                    // Returns null rather than a declaration when the text begins with "[".
                    if (text.StartsWith("[")) return null;

                    return new TypeDeclaration(
                        node.Identifier, node.Alias, null, null, null,
                        locationSpan, text, node.EndText, null, null, node.Start, node.End );

                case CursorKind.Namespace:
                    return new NamespaceDeclaration(
                        node.Identifier, node.Alias, null, null, null,
                        locationSpan, text, node.EndText, node.Start, node.End);

                case CursorKind.FieldDecl:
                case CursorKind.VarDecl:
                    // The kind is the first whitespace-delimited word at the start of the
                    // declaration, e.g. "int" for "int count;", and is emptied when that word
                    // begins with the identifier, as when the text starts with "count".
                    string varKind = GetWordStartingAt(cursor.Extent.Start);
                    if (varKind.StartsWith(node.Identifier))
                        varKind = string.Empty;

                    return new FieldDeclaration(
                        node.Identifier, node.Alias, null, null, null,
                        locationSpan, text, varKind, null, null, node.Start, node.End);

                // Destructors get the accessibility as their only modifier and no parameters.
                case CursorKind.Destructor:
                    return new MethodDeclaration(
                        node.Identifier, node.Alias, null, null, null,
                        locationSpan, text, 
                        returnType: null,
                        modifiers: new List<string>{accessibility},
                        parameters: null, initializer: null, body: null,
                        startOffset: node.Start, endOffset: node.End );

                // Constructors also carry the initializer list text cut from their declaration.
                case CursorKind.Constructor:
                    return new MethodDeclaration(
                        node.Identifier, node.Alias, null, null, null,
                        locationSpan, text,
                        returnType: null,
                        modifiers: new List<string>{accessibility},
                        parameters: FindParams(cursor),
                        initializer: RetrieveInitializerList(text),
                        body: null,
                        startOffset: node.Start, endOffset: node.End);

                case CursorKind.CxxMethod:
                    return new MethodDeclaration(
                        node.Identifier, node.Alias, null, null, null,
                        locationSpan, text,
                        returnType: cursor.ResultType.Spelling,
                        modifiers: new List<string>{accessibility},
                        parameters: FindParams(cursor),
                        initializer: null,
                        body: null,
                        startOffset: node.Start, endOffset: node.End);

                case CursorKind.FunctionDecl:
                case CursorKind.FunctionTemplate:
                    return new MethodDeclaration(
                        node.Identifier, node.Alias, null, null, null,
                        locationSpan, text, 
                        returnType: cursor.ResultType.Spelling,
                        modifiers: null,
                        parameters: FindParams(cursor),
                        initializer: null,
                        body: null,
                        startOffset: node.Start, endOffset: node.End);

                // The return type is the first whitespace-separated word of the cursor's source
                // text rather than Clang's result type.
                case CursorKind.ConversionFunction:
                    return new MethodDeclaration(
                        node.Identifier, node.Alias, null, null, null,
                        locationSpan, text,
                        returnType: GetFirstWord(cursor),
                        modifiers: null,
                        parameters: FindParams(cursor),
                        initializer: null,
                        body: null,
                        startOffset: node.Start, endOffset: node.End);

                case CursorKind.MacroDefinition:
                    return new MacroDeclaration(
                        node.Identifier, node.Alias, null, null, null,
                        locationSpan, text, RetrieveMacroReplacement(cursor),
                        node.Start, node.End);

                case CursorKind.UsingDirective:
                    // The name is the word at the cursor's location with trailing semicolons
                    // removed, e.g. "std;" becomes "std".
                    return new UsingDeclaration(
                        GetWordStartingAt(cursor.Location).TrimEnd(';'), node.Alias, null, null, null,
                        locationSpan, text, node.Start, node.End);

                case CursorKind.TypedefDecl:
                    return new TypedefDeclaration(
                        node.Identifier, node.Alias, null, null,
                        locationSpan, text, node.EndText, node.Start, node.End);

                case CursorKind.PreprocessingDirective:
                case CursorKind.MacroExpansion:
                    return new PreprocessorDirectiveDeclaration(
                        node.Identifier, node.Alias,
                        text, 
                        locationSpan,
                        node.Start, node.End);
            }

            // Reached for every cursor kind without a case above.
            throw new ClangException("Unexpected CursorKind: " + cursor.Kind);
        }

        private Declaration BuildFileDeclaration(Node node)
        {
            List<Error> errors = null;

            // Clang positions are one-based, so the end line and column drop by one; the span
            // always starts at (0,0) and no errors are attached.
            Declaration result = new FileDeclaration(
                Language.C, null,
                new LocationSpan( 0, 0, _tu.End.Line - 1, _tu.End.Column - 1 ),
                string.Empty, node.EndText, errors,
                node.Start, node.End);

            return result;
        }

        /// <summary>
        /// The replacement starts right after the macro name, found by adding the spelling's length
        /// to the extent start, and runs to the extent's end offset.
        /// </summary>
        string RetrieveMacroReplacement( Cursor cursor )
        {
            int startRepl = cursor.Extent.Start.Offset + cursor.Spelling.Length;
            return _asciiSource.Substring(
                startRepl,
                cursor.Extent.End.Offset - startRepl);
        }

        /// <summary>
        /// Example: for "A() : x(1) {}" the regex matches " : " at index 3, so the list starts at
        /// 5; the first '{' is at 11, giving "x(1)" after trimming. With no match Index is 0 and
        /// initStart 2, so the result is empty, as it is when no '{' follows the colon.
        /// </summary>
        string RetrieveInitializerList( string code )
        {
            int initStart = InitListMatch.Match( code ).Index + 2;
            int initEnd = code.IndexOf('{');

            string initText = initStart != 2 && initEnd != -1 && initStart < initEnd ?
                code.Substring( initStart, initEnd - initStart ).Trim() :
                string.Empty;
            return initText;
        }

        /// <summary>
        /// A text of at most one word, such as an unnamed "int", becomes the type with an empty
        /// name. Otherwise the type is the text before the name's location, e.g. "const int n"
        /// gives "const int"; when the spelled name is absent from the text, the text before its
        /// last word is used.
        /// </summary>
        ParameterDeclaration ProcessParameter(Cursor cursor)
        {
            string text = Util.Substring(_asciiSource, cursor.Extent);

            if (text.Trim().Split(WhiteSpace).Length <= 1)
                return new ParameterDeclaration(text, string.Empty);

            string name = cursor.Spelling;

            string type;
            if (text.Contains(name))
            {
                type = text == "" ? "" : text.Substring(0, cursor.Location.Offset - cursor.Extent.Start.Offset).Trim();
            }
            else
            {
                // read the text up until the last whitespace 
                type = GetAllExceptLastWord(cursor.Extent.Start, text.Length);
            }

            return new ParameterDeclaration(type, name);
        }

        /// <summary>
        /// Visits only direct children, because the visitor returns Continue, collecting ParmDecl
        /// cursors in the order they are visited.
        /// </summary>
        List<ParameterDeclaration> FindParams(Cursor cursor)
        {
            var result = new List<ParameterDeclaration>();
            cursor.VisitChildren( delegate( Cursor c, Cursor p )
            {
                if (c.Kind == CursorKind.ParmDecl )
                    result.Add( ProcessParameter(c));

                return Cursor.ChildVisitResult.Continue;
            } );
            return result;
        }

        /// <summary>
        /// Scans forward to the first whitespace character or the end of the source, so the word
        /// can include punctuation such as a trailing semicolon.
        /// </summary>
        string GetWordStartingAt( SourceLocation location )
        {
            int i = location.Offset;
            while (_asciiSource.Length > i && !WhiteSpace.Contains(_asciiSource[i]))
                i++;

            return _asciiSource.Substring(location.Offset, i - location.Offset);
        }

        /// <summary>
        /// Scans backward from the position just past the text to the nearest whitespace, so the
        /// result leaves out the last word and the whitespace before it.
        /// </summary>
        string GetAllExceptLastWord(SourceLocation location, int maxLength)
        {
            int i = location.Offset + maxLength;
            while (!WhiteSpace.Contains(_asciiSource[i]))
                i--;

            return _asciiSource.Substring(location.Offset, i - location.Offset);
        }

        string GetFirstWord( Cursor cursor )
        {
            return Util.Substring(_asciiSource, cursor.Extent).Split(WhiteSpace).First();
        }

        readonly string _asciiSource;
        readonly TranslationUnit _tu;

        public readonly IList<Declaration> Directives = new List<Declaration>();

        /// <summary>
        /// Matches a single colon with a non-colon on each side, so "::" scope operators never
        /// match.
        /// </summary>
        static readonly Regex InitListMatch = new Regex("[^:]:[^:]", RegexOptions.Compiled);
        /// <summary>
        /// Used both to split text into words and to find word boundaries in the scanning helpers.
        /// </summary>
        static char[] WhiteSpace = new [] {' ', '\t', '\r', '\n', '\v', '\f'};
    }
}
