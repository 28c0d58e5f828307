/*
 * Parses C++ code through an external Java parser jar into the shared tree form, after pointing
 * the process-wide Declaration settings at C++ rules. The static constructor builds, once, the
 * lists of kinds that may not be moved or renamed. Each Parse call installs those lists and times
 * itself.
 */
using System.Collections.Generic;

using Codice.Tree;

using Codice.LogWrapper;

namespace Codice.CM.SemanticMerge
{
    public class CDTSyntaxTreeBuilder : ExternalSyntaxTreeBuilder
    {
        static CDTSyntaxTreeBuilder()
        {
            mLog = LogManager.GetLogger("CDTSyntaxTreeBuilder");

            mNotAllowedMoveAliases = new List<string>();
            mNotAllowedMoveAliases.Add("include");
            mNotAllowedMoveAliases.AddRange(CPlusPlusDeclarationAlias.UsingAliases);
            mNotAllowedMoveAliases.Add("namespace");
            mNotAllowedMoveAliases.AddRange(CPlusPlusDeclarationAlias.FieldAliases);
            mNotAllowedMoveAliases.AddRange(CPlusPlusDeclarationAlias.MacroAliases);

            // The rename rules leave out namespaces and fields, so those kinds can be renamed even
            // though they cannot be moved.
            mNotAllowedRenameAliases = new List<string>();
            mNotAllowedRenameAliases.Add("include");
            mNotAllowedRenameAliases.AddRange(CPlusPlusDeclarationAlias.UsingAliases);
            mNotAllowedRenameAliases.AddRange(CPlusPlusDeclarationAlias.MacroAliases);
        }

        public CDTSyntaxTreeBuilder(
            bool isParserLogEnabled) : base(isParserLogEnabled)
        {
            mParserRunner = new JParserRunner(CPP_PARSER_JAR);
        }

        public override TreeNode Parse(string code, FileDescriptor descriptor)
        {
            SemanticTimer.Get().StartTimer(SemanticTimer.Type.CDT_BuildPlasticTrees);
            mLog.DebugFormat("Obtaining the syntax tree from the descriptor file");
            try
            {
                // These settings are static on Declaration and PropertyDeclaration, so they are
                // written at the start of every parse rather than once. The settings this parser
                // does not use are set to null.
                Declaration.BEGIN_SEPARATOR = "{";
                Declaration.NOT_ALLOWED_MOVE_ALIASES = mNotAllowedMoveAliases;
                Declaration.NOT_ALLOWED_RENAME_ALIASES = mNotAllowedRenameAliases;
                Declaration.EQUAL_ALIASES = null;
                PropertyDeclaration.BODY_KEYWORDS = null;

                return GetProcessFile(Language.CPlusPlus, code, descriptor, mIsParserLogEnabled);
            }
            catch (System.Exception ex)
            {
                mLog.DebugFormat("Error obtaining the syntax tree from the descriptor file: {0}", ex.Message);
                mLog.DebugFormat("Stack trace: {0}", ex.StackTrace);
                return null;
            }
            finally
            {
                SemanticTimer.Get().StopTimer(SemanticTimer.Type.CDT_BuildPlasticTrees);
            }
        }

        const string CPP_PARSER_JAR = "cplusplusparser.jar";

        private static ILog mLog;

        private static readonly List<string> mNotAllowedMoveAliases;

        private static readonly List<string> mNotAllowedRenameAliases;
    }
}
