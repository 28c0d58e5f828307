/*
 * Finds preprocessor directives by scanning the translation unit's libclang tokens and turns each
 * one into a Node that runs from the start of its line to its line end, backslash continuations
 * included. GetDirectives drives a single token enumerator. On a '#' punctuation token it reads
 * the directive name, and for define, undef and include also the name after it. It then builds the
 * node, skips every token inside the node's span and feeds the first token past it back into the
 * loop. The directive name becomes the node's alias, and the node's kind is InclusionDirective for
 * include and PreprocessingDirective for every other directive.
 */
using System;
using System.Text;
using System.Collections.Generic;

using ClangSharp;

namespace Codice.CM.SemanticMerge
{
    internal class Preprocessor
    {
        internal const string SHARP_CHAR = "#";

        internal const string DEFINE_DIRECTIVE = "define";
        internal const string INCLUDE_DIRECTIVE = "include";
        internal const string IF_DIRECTIVE = "if";
        internal const string IFNDEF_DIRECTIVE = "ifndef";
        internal const string IFDEF_DIRECTIVE = "ifdef";
        internal const string ELIF_DIRECTIVE = "elif";
        internal const string ELSE_DIRECTIVE = "else";
        internal const string ENDIF_DIRECTIVE = "endif";

        internal const string PRAGMA_DIRECTIVE = "pragma";
        const string UNDEF_DIRECTIVE = "undef";

        const string WARN_DIRECTIVE = "warning";
        const string ERROR_DIRECTIVE = "error";
        const string LINE_DIRECTIVE = "line";

        // Include directive delimiters
        const string LESS_THAN_SIGN = "<";
        const string GREATER_THAN_SIGN = ">";

        const char BACKSLASH = '\\';

        /// <summary>
        /// Directives whose following token is read as the directive's identifier.
        /// </summary>
        static readonly HashSet<string> mDirectivesWithIdentifiers = new HashSet<string>()
        {
            UNDEF_DIRECTIVE,
            DEFINE_DIRECTIVE,
            INCLUDE_DIRECTIVE,
        };

        /// <summary>
        /// Names recognised as directives; node aliases are also checked against this set
        /// elsewhere.
        /// </summary>
        internal static readonly HashSet<string> mDirectives = new HashSet<string>()
        {
            PRAGMA_DIRECTIVE,
            DEFINE_DIRECTIVE,
            INCLUDE_DIRECTIVE,
            IF_DIRECTIVE,
            IFNDEF_DIRECTIVE,
            IFDEF_DIRECTIVE,
            ELIF_DIRECTIVE,
            ELSE_DIRECTIVE,
            ENDIF_DIRECTIVE,
            UNDEF_DIRECTIVE,
            WARN_DIRECTIVE,
            ERROR_DIRECTIVE,
            LINE_DIRECTIVE
        };

        public Preprocessor(TranslationUnit tu)
        {
            mTranslationUnit = tu;
        }

        public List<Node> GetDirectives()
        {
            List<Node> directives = new List<Node>();

            var tokens = mTranslationUnit.Tokenize().GetEnumerator();
            bool tokenConsumed = false;
            Token token = null;
            // A token returned by ConsumeTokensUntilNextDeclaration has already been pulled from
            // the enumerator, so tokenConsumed makes the loop test that token instead of advancing
            // past it.
            while (tokenConsumed || (token = GetNextToken(tokens)) != null)
            {
                tokenConsumed = false;

                if (!IsSharpDelimiter(token))
                    continue;

                // The token after '#' is the directive name, and its spelling is normalised before
                // the lookup.
                token = GetNextToken(tokens);
                token.Spelling = GetSpellingDirectiveToken(token);

                if (!IsPreprocessorDirective(token))
                    continue;

                // This may pull more tokens off the shared enumerator, which is why the skip that
                // follows resumes from tokens.Current.
                string identifier = GetDirectiveIdentifier(token, tokens);

                Node directive = SlurpDirective(identifier, token);

                directives.Add(directive);

                // Skips every token that starts before the directive's end, such as a macro body,
                // so a '#' inside a #define body is not taken as a new directive.
                token = ConsumeTokensUntilNextDeclaration(tokens, directive.End);
                tokenConsumed = (token != null);
            }

            return directives;
        }

        /// <summary>
        /// A spelling without leading whitespace is returned unchanged. Otherwise the source is
        /// re-read from the token's offset: whitespace is skipped, and as many characters as the
        /// spelling holds are returned from the first non-whitespace one. If a line break comes
        /// first, the spelling is kept as it was.
        /// </summary>
        string GetSpellingDirectiveToken(Token token)
        {
            string spelling = token.Spelling;

            if (spelling.Length == spelling.TrimStart().Length)
                return spelling;

            int offset = token.Extent.Start.Offset;
            while (offset < mTranslationUnit.AsciiSource.Length - 1)
            {
                string result = mTranslationUnit.GetText(offset, 1);
                if (result == "\n" || result == "\r")
                    return spelling;

                if (!string.IsNullOrWhiteSpace(result))
                    break;

                ++offset;
            }

            return mTranslationUnit.GetText(offset, token.Spelling.Length);
        }

        Node SlurpDirective(string identifier, Token token)
        {
            // The span starts at the beginning of the line holding the directive name, so it
            // covers the '#' and any indentation.
            int start = token.Extent.Start.OffsetAtStartOfLine;
            int end = token.Extent.End.Offset - 1;

            int sourceLength = mTranslationUnit.AsciiSource.Length - 1;

            // Each pass looks for the end of the line from end. When none is found, the search
            // start just moves one character on. The loop goes on to another line only when the
            // character before the search position is a backslash, which joins continued lines
            // such as a multi-line #define.
            while (end < mTranslationUnit.AsciiSource.Length)
            {
                ++end;

                int positionToEndOfLine;
                bool searchResult = CharacterFinder.TryFindEndOfLine(
                    end,
                    sourceLength,
                    mTranslationUnit.AsciiSource,
                    out positionToEndOfLine);

                if (!searchResult)
                    continue;

                bool isPreviousCharacterBackslash = GetCharacterAt(end - 1) == BACKSLASH;

                end += positionToEndOfLine - 1;

                bool isBackslashNewLineContinuation =
                    end > 0 && isPreviousCharacterBackslash;

                if (!isBackslashNewLineContinuation)
                    break;
            }

            CursorKind kind = token.Spelling == INCLUDE_DIRECTIVE ?
                CursorKind.InclusionDirective : CursorKind.PreprocessingDirective;

            return new Node(mTranslationUnit, identifier, token.Spelling, start, end, kind);
        }

        string GetDirectiveIdentifier(Token token, IEnumerator<Token> tokens)
        {
            if (!mDirectivesWithIdentifiers.Contains(token.Spelling))
                return string.Empty;

            Token current = GetNextToken(tokens);
            if (current == null)
                return string.Empty;

            // Only an angle-bracket form is put back together. Tokens from '<' through '>' are
            // joined without spaces, so '<', 'vector', '>' gives '<vector>'. Any other first
            // token, such as a macro name, is returned as spelled.
            if (current.Spelling != LESS_THAN_SIGN)
                return current.Spelling;

            StringBuilder identifier = new StringBuilder();
            identifier.Append(current.Spelling);
            while ((current = GetNextToken(tokens)).Spelling != GREATER_THAN_SIGN)
            {
                identifier.Append(current.Spelling);
            }
            identifier.Append(current.Spelling);
            return identifier.ToString();
        }

        char GetCharacterAt(int index)
        {
            return mTranslationUnit.AsciiSource[index];
        }

        bool IsSharpDelimiter(Token token)
        {
            if (token.Kind != TokenKind.Punctuation)
                return false;

            return token.Spelling == SHARP_CHAR;
        }

        bool IsPreprocessorDirective(Token token)
        {
            return token != null && mDirectives.Contains(token.Spelling);
        }

        Token GetNextToken(IEnumerator<Token> tokens)
        {
            return tokens.MoveNext() ? tokens.Current : null;
        }

        Token ConsumeTokensUntilNextDeclaration(IEnumerator<Token> tokens, int offset)
        {
            // Starts from the current token rather than the next one, so a token read last by
            // GetDirectiveIdentifier is checked too. Returns the first token that starts at or
            // after offset, or null once the tokens run out.
            Token token = tokens.Current;
            for ( ; token != null; token = GetNextToken(tokens))
            {
                if (token.Extent.Start.Offset >= offset)
                    return token;
            }

            return token;
        }

        private readonly TranslationUnit mTranslationUnit;
    }
}
