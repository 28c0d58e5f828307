/*
 * Parses C source text into a tree, with a retry path for code libclang cannot handle as written.
 * Parse protects preprocessor directives, writes the code to a temporary .c file and parses it. If
 * that yields null, it asks the recoverer to protect more code, parses again, and maps the result
 * back to the original text. The CParser is held in a static field, created once with arguments
 * from the parser config, and shared by every instance.
 */
using System;
using System.IO;

using Codice.LogWrapper;
using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    public class CParserSyntaxTreeBuilder : IParser, IParserStats, ILocationDependantParser
    {
        public CParserSyntaxTreeBuilder()
        {
            // The config file is read only by the first instance constructed; later instances
            // reuse that parser and its arguments.
            if (mCParser == null)
                mCParser = new CParser(GetParserArguments());
        }

        public Codice.Tree.TreeNode Parse(string code)
        {
            return Parse(code, null);
        }

        public Codice.Tree.TreeNode Parse(string code, string location)
        {
            ClangIssuesRecoverer recoverer = new ClangIssuesRecoverer();
            code = recoverer.ProtectPreprocessorDirective(code);

            Codice.Tree.TreeNode tree = DoParse(code, location, recoverer);

            if (tree != null)
                return tree;

            code = recoverer.ProtectCode(code);

            // If the recoverer found nothing more to protect, a second attempt would parse the
            // same text, so the null result is returned.
            if (!recoverer.HasProtectedCode())
                return tree;

            tree = DoParse(code, location, recoverer);

            if (tree == null)
                return null;

            tree = recoverer.RestoreOriginalTree(tree);

            return tree;
        }

        public ParserStats GetParsingStats()
        {
            ParserStats stats = mCParser.GetStats();

            // Before any successful parse the CParser holds no statistics, so zeros are reported.
            if (stats == null)
                return new ParserStats(0, 0, 0, 0);

            return stats;
        }

        string[] GetParserArguments()
        {
            CParserConfig parserConfig = new CParserConfig();
            parserConfig.Load();

            return parserConfig.ToArguments();
        }

        Codice.Tree.TreeNode DoParse(
            string code, string location, ClangIssuesRecoverer recoverer)
        {
            SemanticTimer.Get().StartTimer(SemanticTimer.Type.CParserC_BuildSyntaxTrees);

            string expandedInputFile = null;

            try
            {
                // These static settings are assigned on every parse, replacing any values left
                // from an earlier use before the tree is built.
                Declaration.BEGIN_SEPARATOR = "{";
                Declaration.NOT_ALLOWED_MOVE_ALIASES = null;
                Declaration.NOT_ALLOWED_RENAME_ALIASES = null;
                Declaration.EQUAL_ALIASES = null;
                PropertyDeclaration.BODY_KEYWORDS = null;
                expandedInputFile = TmpFSHelper.GetTmpFilePathWithExtensionInLocation(".c", location);

                File.WriteAllText(expandedInputFile, code);

                // Any exception other than a missing native library, including a ClangException
                // from the range-extension pass, is logged and turned into null, which triggers
                // the retry in Parse.
                return mCParser.Parse(expandedInputFile, recoverer);
            }
            catch (DllNotFoundException ex)
            {
                mLog.ErrorFormat("Error loading the cparser: {0}", ex.Message);
                mLog.DebugFormat("Stack trace: {0}", ex.StackTrace);
                string libClangName = GetLibClangDllName(ex.Message);

                // When the message names neither library, the original exception is rethrown.
                if (libClangName == null)
                    throw ex;

                throw new Exception(string.Format(INIT_PARSER_ERROR, libClangName));
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat("Error parsing the code: {0}", ex.Message);
                mLog.DebugFormat("Stack trace: {0}", ex.StackTrace);

                return null;
            }
            finally
            {
                // Deletes the temporary file whether parsing succeeded or failed, and stops the
                // timer started above.
                TmpFSHelper.DeleteTmpFile(expandedInputFile);
                SemanticTimer.Get().StopTimer(SemanticTimer.Type.CParserC_BuildSyntaxTrees);
            }
        }

        string GetLibClangDllName(string message)
        {
            // The 64-bit name is checked first because "libclang" is a substring of "libclang64"
            // and would match both.
            if (message.Contains(LIBCLANG64_NAME))
                return LIBCLANG64_NAME;

            if (message.Contains(LIBCLANG_NAME))
                return LIBCLANG_NAME;

            return null;
        }

        private const string LIBCLANG_NAME = "libclang";
        private const string LIBCLANG64_NAME = "libclang64";

        private const string INIT_PARSER_ERROR =
            "{0} can't be loaded. This library is needed to parse C files to calculate semantic differences. " +
            "This usually happens when Microsoft C Runtime 2013 is not available, you can download it here: " +
            "http://www.microsoft.com/en-us/download/confirmation.aspx?id=40784";

        private static CParser mCParser;

        static ILog mLog = LogManager.GetLogger("CParserSyntaxTreeBuilder");
    }
}
