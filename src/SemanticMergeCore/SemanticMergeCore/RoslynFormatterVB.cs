using System;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Formatting;
using Microsoft.CodeAnalysis.Options;
using Microsoft.CodeAnalysis.VisualBasic;

using Codice.LogWrapper;

namespace Codice.CM.SemanticMerge
{
    public class RoslynFormatterVB : BaseFormatter
    {
        /// <summary>
        /// Installs the resolver before any instance creates Roslyn objects that may request those
        /// assemblies.
        /// </summary>
        static RoslynFormatterVB()
        {
            RoslynAssemblyResolver.InstallAssemblyResolver();
        }

        public RoslynFormatterVB()
        {
            mWorkspace = new AdhocWorkspace();
            mRewriter = new VisualBasicEndOfLineRemover();
        }

        public override string FormatDocument(string code)
        {
            // Formats whitespace only and forces CRLF line endings. On any exception the input is
            // returned unchanged.
            try
            {
                SyntaxTree tree = VisualBasicSyntaxTree.ParseText(code);

                return Formatter.Format(
                    tree.GetRoot(),
                    mWorkspace,
                    mWorkspace.CurrentSolution.Options.WithChangedOption(
                        new OptionKey(FormattingOptions.NewLine, LanguageNames.VisualBasic),
                        "\r\n")).ToFullString();
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat("Error formatting document: {0}", ex.Message);
                mLog.DebugFormat("Stack trace: {0}", ex.StackTrace);
                return code;
            }
        }

        protected override string GetCommentLineMark()
        {
            return COMMENT_LINE_MARK;
        }

        protected override string FormatCode(string code)
        {
            try
            {
                SyntaxTree tree = VisualBasicSyntaxTree.ParseText(code);

                // Normalize, drop every line break, then normalize again. The layout is rebuilt
                // from tokens alone, not from the original line structure.
                SyntaxNode root1 = tree.GetRoot().NormalizeWhitespace();

                SyntaxNode root2 = ((SyntaxNode) mRewriter.Visit(root1)).NormalizeWhitespace();

                return Formatter.Format(root2, mWorkspace).ToFullString();
            }
            catch (Exception ex)
            {
                // On failure the raw code is returned, so the comparison goes on with unformatted
                // text.
                mLog.ErrorFormat("Error formatting the code: {0}", ex.Message);
                mLog.DebugFormat("Stack trace: {0}", ex.StackTrace);
                return code;
            }
        }

        /// <summary>
        /// Returning default removes end-of-line trivia. All other trivia is visited normally.
        /// </summary>
        class VisualBasicEndOfLineRemover : VisualBasicSyntaxRewriter
        {
            public override SyntaxTrivia VisitTrivia(SyntaxTrivia trivia)
            {
                if (trivia.Kind() == SyntaxKind.EndOfLineTrivia)
                    return default(SyntaxTrivia);

                return base.VisitTrivia(trivia);
            }
        }

        Workspace mWorkspace;
        VisualBasicEndOfLineRemover mRewriter;

        /// <summary>
        /// VB line comments start with an apostrophe. BaseFormatter prefixes the body mark with it.
        /// </summary>
        const string COMMENT_LINE_MARK = "'";

        static ILog mLog = LogManager.GetLogger("RoslynFormatterVB");
    }
}
