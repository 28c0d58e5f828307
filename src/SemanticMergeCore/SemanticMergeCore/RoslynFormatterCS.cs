using System;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Formatting;
using Microsoft.CodeAnalysis.Options;

using Codice.LogWrapper;

namespace Codice.CM.SemanticMerge
{
    public class RoslynFormatterCS : BaseFormatter
    {
        /// <summary>
        /// Installs the resolver before any instance creates Roslyn objects that may request those
        /// assemblies.
        /// </summary>
        static RoslynFormatterCS()
        {
            RoslynAssemblyResolver.InstallAssemblyResolver();
        }

        public RoslynFormatterCS()
        {
            SemanticTimer.Get().StartTimer(SemanticTimer.Type.RoslynFormatter_CreateCustomWorkspace);
            // One workspace per formatter, reused by every call. Its creation is timed.
            mWorkspace = new AdhocWorkspace();
            SemanticTimer.Get().StopTimer(SemanticTimer.Type.RoslynFormatter_CreateCustomWorkspace);
            mRewriter = new CSharpEndOfLineRemover();
        }

        public override string FormatDocument(string code)
        {
            // Formats whitespace only and forces CRLF line endings. On any exception the input is
            // returned unchanged.
            try
            {
                SyntaxTree tree = CSharpSyntaxTree.ParseText(code);

                return Formatter.Format(
                    tree.GetRoot(),
                    mWorkspace,
                    mWorkspace.CurrentSolution.Options.WithChangedOption(
                        new OptionKey(FormattingOptions.NewLine, LanguageNames.CSharp),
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
                SyntaxTree tree = CSharpSyntaxTree.ParseText(code);

                // Normalize, drop every line break, then normalize again. The layout is rebuilt
                // from tokens alone, so the original line structure does not matter.
                SyntaxNode root1 = tree.GetRoot().NormalizeWhitespace();

                SyntaxNode root2 = ((SyntaxNode)mRewriter.Visit(root1)).NormalizeWhitespace();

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
        class CSharpEndOfLineRemover : CSharpSyntaxRewriter
        {
            public override SyntaxTrivia VisitTrivia(SyntaxTrivia trivia)
            {
                if (trivia.Kind() == SyntaxKind.EndOfLineTrivia)
                    return default(SyntaxTrivia);

                return base.VisitTrivia(trivia);
            }
        }

        Workspace mWorkspace;
        CSharpEndOfLineRemover mRewriter;

        /// <summary>
        /// BaseFormatter prefixes the body mark with this so Roslyn reads it as a comment.
        /// </summary>
        const string COMMENT_LINE_MARK = "//";

        static ILog mLog = LogManager.GetLogger("RoslynFormatterCS");
    }
}
